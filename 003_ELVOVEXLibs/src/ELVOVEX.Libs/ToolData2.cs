/*
 * Describes one tool as a name plus five sub-groups (shape, geometry, feed, post codes and TCP),
 * each holding its own values. CreateCopy clones the object and then replaces each sub-group
 * reference with that group's own copy. CopyFrom keeps the existing sub-group objects and copies
 * values into them, so references to those groups held elsewhere stay valid. InitDefault fills a
 * fresh instance with fixed default values and is generic, so a derived type can reuse it and get
 * its own type back.
 */
namespace ELVOVEX.Libs;

/// <summary>
/// PathData2 で使用する工具情報のクラス
/// </summary>
/// <remarks>
/// <para>
/// 工具情報は <see cref="ToolShapeGroup"/> / <see cref="ToolGeometryGroup"/> /
/// <see cref="ToolFeedGroup"/> / <see cref="ToolPostCodeGroup"/> /
/// <see cref="ToolTcpGroup"/> のサブグループで保持する。
/// </para>
/// </remarks>
public class ToolData2
{
    /// <summary>
    /// 工具名称。
    /// </summary>
    public string Name { get; set; } = "";

    /// <summary>工具形状。</summary>
    public ToolShapeGroup Shape { get; set; } = new ToolShapeGroup();

    /// <summary>工具寸法。</summary>
    public ToolGeometryGroup Geometry { get; set; } = new ToolGeometryGroup();

    /// <summary>回転数・送り。</summary>
    public ToolFeedGroup Feed { get; set; } = new ToolFeedGroup();

    /// <summary>工具番号・補正番号・開始/停止コード。</summary>
    public ToolPostCodeGroup PostCode { get; set; } = new ToolPostCodeGroup();

    /// <summary>TCP 設定。</summary>
    public ToolTcpGroup Tcp { get; set; } = new ToolTcpGroup();

    /// <summary>コピーを作成します。各サブグループも複製します。</summary>
    public ToolData2 CreateCopy()
    {
        // MemberwiseClone alone would leave the copy sharing all five sub-group objects with this
        // instance; the lines below give it its own.
        ToolData2 copy = (ToolData2)MemberwiseClone();
        copy.Shape = Shape.CreateCopy();
        copy.Geometry = Geometry.CreateCopy();
        copy.Feed = Feed.CreateCopy();
        copy.PostCode = PostCode.CreateCopy();
        copy.Tcp = Tcp.CreateCopy();
        return copy;
    }

    /// <summary>指定インスタンスから全フィールドをコピーします。</summary>
    public void CopyFrom(ToolData2 src)
    {
        Name = src.Name;
        // Copying into the existing groups, instead of assigning src's groups, keeps this instance
        // from sharing objects with src.
        Shape.CopyFrom(src.Shape);
        Geometry.CopyFrom(src.Geometry);
        Feed.CopyFrom(src.Feed);
        PostCode.CopyFrom(src.PostCode);
        Tcp.CopyFrom(src.Tcp);
    }

    /// <summary>既定値の工具情報を返します。</summary>
    public static ToolData2 GetDefault() => InitDefault(new ToolData2());

    /// <summary>既定値を設定して返します（派生の旧 ToolData.GetDefault と共用）。</summary>
    protected static T InitDefault<T>(T tool) where T : ToolData2
    {
        // Only the listed values are set; shape, TCP and any other fields keep what the new
        // instance was built with. The resulting default tool has diameter 5.0, spin 3000, feed
        // 1000, Z feed 300, and tool, D and H numbers all "99".
        tool.Name = "Default";
        tool.Geometry.Dia = 5.0;
        tool.Geometry.ZAddPos = 0.0;
        tool.Feed.Spin = 3000.0;
        tool.Feed.Feed = 1000.0;
        tool.Feed.FeedZ = 300.0;
        tool.Feed.AprZFeed = 300.0;
        tool.Feed.AprXYFeed = 400.0;
        tool.PostCode.ToolNo = "99";
        tool.PostCode.FixD = "99";
        tool.PostCode.FixH = "99";
        tool.PostCode.StartCode = "M03";
        tool.PostCode.StopCode = "M05";
        return tool;
    }

    /// <summary>
    /// XML 文字列表現を返します。
    /// </summary>
    public override string ToString()
    {
        // ToString returns the full XML serialization rather than a short label, so it writes the
        // entire tool wherever it is used.
        return XmlHelper.SerializeToXmlString(this);
    }
}
