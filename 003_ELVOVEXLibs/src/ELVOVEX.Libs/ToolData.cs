/*
 * Lays flat legacy properties over the grouped ToolData2 storage: each getter and setter forwards
 * to Geometry, Feed or PostCode, so a value written under either name is read back under the
 * other. OmitCodeOnSameTool is the only state this type adds itself. ToolDataList loads these
 * items through the shared NamedDataList loader and can be handed to code expecting a
 * ToolData2List, which then wraps the same tool objects.
 */
using System.Xml.Serialization;

namespace ELVOVEX.Libs;

/// <summary>
/// 旧形式（フラット）の工具情報。ToolData2 そのものに旧名のプロパティを載せたもので、値は ToolData2 の各グループに持つ
/// （XML にはグループだけを保存）。Feed は ToolData2.Feed（ToolFeedGroup）で、double として読むと切削送り。
/// </summary>
public class ToolData : ToolData2
{
    [XmlIgnore] public double Dia { get => Geometry.Dia; set => Geometry.Dia = value; }
    [XmlIgnore] public double FeedZ { get => Feed.FeedZ; set => Feed.FeedZ = value; }
    [XmlIgnore] public double Spin { get => Feed.Spin; set => Feed.Spin = value; }
    [XmlIgnore] public string ToolNo { get => PostCode.ToolNo; set => PostCode.ToolNo = value; }
    [XmlIgnore] public string FixD { get => PostCode.FixD; set => PostCode.FixD = value; }
    [XmlIgnore] public string FixH { get => PostCode.FixH; set => PostCode.FixH = value; }
    [XmlIgnore] public string StartCode { get => PostCode.StartCode; set => PostCode.StartCode = value; }
    [XmlIgnore] public string StopCode { get => PostCode.StopCode; set => PostCode.StopCode = value; }

    /// <summary>前後のパスが同じ工具なら工具の開始/停止コードを省く。</summary>
    public bool OmitCodeOnSameTool { get; set; }

    /// <summary>
    /// The cast holds only if base.CreateCopy builds its copy as a ToolData, otherwise it throws
    /// InvalidCastException; because new hides rather than overrides, a call through a ToolData2
    /// reference runs the base method instead.
    /// </summary>
    public new ToolData CreateCopy() => (ToolData)base.CreateCopy();
    public static new ToolData GetDefault() => InitDefault(new ToolData());
    public override string ToString() => XmlHelper.SerializeToXmlString(this);
}

/// <summary>旧形式の工具リスト。ファイルが無ければ既定の工具 1 件で作る。</summary>
public class ToolDataList : NamedDataList<ToolData>
{
    protected override string NameOf(ToolData item) => item.Name;

    public static ToolDataList Load(string fileName) => LoadFile<ToolDataList>(fileName, ToolData.GetDefault);

    /// <summary>ToolData2List を受ける処理（CNC シミュレーション出力等）へ渡すための変換（同じ工具を参照）。</summary>
    public static implicit operator ToolData2List?(ToolDataList? list)
        => list == null ? null : new ToolData2List { Items = list.Items.ConvertAll(t => (ToolData2)t) };
}
