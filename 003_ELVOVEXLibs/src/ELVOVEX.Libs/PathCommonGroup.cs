/*
 * Holds the path settings that carry no process-method tag: path precision, rapid feed, start and
 * end code strings, the flag for omitting codes on the same path, and two per-path code strings
 * hidden from the dialog.
 */
namespace ELVOVEX.Libs;

/// <summary>
/// PathData2 の共通属性グループ。
/// </summary>
[GuiTab("TpPathOption")]
public class PathCommonGroup
{
    /// <summary>パス精度。</summary>
    public PrecisionParams PathPrec { get; set; }

    public double RapidFeed { get; set; } = 0.0;

    public string StartCode { get; set; } = "";

    public string EndCode { get; set; } = "";

    public bool OmitCodeOnSamePath { get; set; } = false;

    // GUI 非表示フィールド: パスごとの始点/終点コード挿入用。
    [GuiHidden]
    public string PathStartCode { get; set; } = "";

    [GuiHidden]
    public string PathEndCode { get; set; } = "";

    /// <summary>コピーを作成します。</summary>
    public PathCommonGroup CreateCopy() => (PathCommonGroup)MemberwiseClone();

    /// <summary>指定インスタンスから全フィールドをコピーします。</summary>
    public void CopyFrom(PathCommonGroup src)
    {
        // PathPrec is assigned by reference, as it is in CreateCopy's MemberwiseClone, so when
        // PrecisionParams is a class both groups end up sharing one object.
        PathPrec = src.PathPrec;
        RapidFeed = src.RapidFeed;
        StartCode = src.StartCode;
        EndCode = src.EndCode;
        OmitCodeOnSamePath = src.OmitCodeOnSamePath;
        PathStartCode = src.PathStartCode;
        PathEndCode = src.PathEndCode;
    }
}
