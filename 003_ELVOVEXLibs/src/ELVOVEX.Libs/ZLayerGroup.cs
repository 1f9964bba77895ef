/*
 * Holds the Z-direction settings: start and end heights with their pick flags, the step, approach
 * and retract heights, outer and inner rapid heights, and start/end code strings. All are values
 * or strings, so CreateCopy's shallow clone is an independent copy, and CopyFrom assigns all
 * eleven properties.
 */
namespace ELVOVEX.Libs;

/// <summary>
/// PathData2 の Z 制御グループ。
/// </summary>
[UsedBy(ProcessMethod.DirectMultiCurves, ProcessMethod.OffsetDir, ProcessMethod.Pocket,
        ProcessMethod.PointDrill, ProcessMethod.AxisSrfNormal, ProcessMethod.AxisSrfUV,
        ProcessMethod.AxisRefProject, ProcessMethod.AxisDrill, ProcessMethod.AxisXYNormal,
        ProcessMethod.AxisCurveNormal, ProcessMethod.SolidRough)]
[GuiTab("TpZOption")]
public class ZLayerGroup
{
    /// <summary>開始高さ。</summary>
    public double ZStart { get; set; } = 0.0;

    public bool ZStartPick { get; set; } = true;

    public double ZStep { get; set; } = 0.0;

    public double ZEnd { get; set; } = 0.0;

    /// <summary>
    /// ZEndPick is copied by CopyFrom but has no mapping in PathData2Converter, so it does not
    /// survive a round trip through the legacy record.
    /// </summary>
    public bool ZEndPick { get; set; } = false;

    public double ZApr { get; set; } = 0.0;

    public double ZRtr { get; set; } = 0.0;

    public double ZOuterRapid { get; set; } = 0.0;

    public double ZInnerRapid { get; set; } = 0.0;

    // 開始時コード。空文字は出力なし
    public string ZStartCode { get; set; } = "";

    // 終了時コード。空文字は出力なし
    public string ZEndCode { get; set; } = "";

    /// <summary>コピーを作成します。</summary>
    public ZLayerGroup CreateCopy() => (ZLayerGroup)MemberwiseClone();

    /// <summary>指定インスタンスから全フィールドをコピーします。</summary>
    public void CopyFrom(ZLayerGroup src)
    {
        ZStart = src.ZStart;
        ZStartPick = src.ZStartPick;
        ZStep = src.ZStep;
        ZEnd = src.ZEnd;
        ZEndPick = src.ZEndPick;
        ZApr = src.ZApr;
        ZRtr = src.ZRtr;
        ZOuterRapid = src.ZOuterRapid;
        ZInnerRapid = src.ZInnerRapid;
        ZStartCode = src.ZStartCode;
        ZEndCode = src.ZEndCode;
    }
}
