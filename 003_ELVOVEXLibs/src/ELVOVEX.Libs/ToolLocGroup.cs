/*
 * Holds the tool-location settings: the G41/G42 compensation side and a nested LeadArcGroup of
 * lead-in/lead-out arc values. EdgeUpcut derives a boolean from the side and throws
 * InvalidOperationException for any side other than Left_G41 or Right_G42, so callers must check
 * ToolLoc first. HasLeadArc is true only when both the radius and the angle exceed 1e-6, and both
 * computed properties are left out of the XML. The implicit conversion lets code that expects a
 * ToolLocation take the group and receive its ToolLoc.
 */
using System;
using System.Xml.Serialization;

namespace ELVOVEX.Libs;

/// <summary>
/// PathData2 の工具位置・導入/退却アーク情報群。
/// 導入/退却アークは <see cref="LeadArcGroup"/> として保有する。
/// </summary>
[UsedBy(ProcessMethod.OffsetDir, ProcessMethod.Pocket, ProcessMethod.SolidRough,
        ProcessMethod.AxisSrfNormal, ProcessMethod.AxisSrfUV,
        ProcessMethod.AxisRefProject, ProcessMethod.AxisXYNormal, ProcessMethod.AxisCurveNormal)]
[GuiTab("TpToolLead")]
public class ToolLocGroup
{
    /// <summary>
    /// 上向き切りなら true（Right_G42 で true、Left_G41 で false、それ以外は例外）。
    /// </summary>
    [XmlIgnore]
    public bool EdgeUpcut => ToolLoc switch
    {
        ToolLocation.Right_G42 => true,
        ToolLocation.Left_G41 => false,
        _ => throw new InvalidOperationException(
            $"EdgeUpcut は ToolLoc={ToolLoc} では定義されません（Left_G41/Right_G42 のみ有効）。")
    };

    /// <summary>工具位置補正選択（G41/G42）。</summary>
    public ToolLocation ToolLoc { get; set; } = ToolLocation.Left_G41;

    /// <summary>
    /// 導入/退却アーク情報群。
    /// </summary>
    public LeadArcGroup LeadArc { get; set; } = new();

    /// <summary>旧 PathData.ToolLoc（ToolLocation）として読む呼び出し側のための変換。</summary>
    public static implicit operator ToolLocation(ToolLocGroup g) => g.ToolLoc;

    /// <summary>コピーを作成します。LeadArc も複製します。</summary>
    public ToolLocGroup CreateCopy()
    {
        // MemberwiseClone copies the LeadArc reference, so that reference is replaced with a copy;
        // otherwise an edit to either instance's arcs would show in both.
        ToolLocGroup copy = (ToolLocGroup)MemberwiseClone();
        copy.LeadArc = LeadArc.CreateCopy();
        return copy;
    }

    /// <summary>
    /// 指定インスタンスから全フィールドをコピーします。
    /// </summary>
    public void CopyFrom(ToolLocGroup src)
    {
        // LeadArc.CopyFrom writes into this instance's existing arc group, so a reference obtained
        // earlier from LeadArc still reflects this instance.
        ToolLoc = src.ToolLoc;
        LeadArc.CopyFrom(src.LeadArc);
    }
}

/// <summary>
/// 導入/退却アーク情報群（ToolLocGroup 配下）。
/// </summary>
[UsedBy(ProcessMethod.OffsetDir,
        ProcessMethod.AxisSrfNormal, ProcessMethod.AxisSrfUV,
        ProcessMethod.AxisRefProject, ProcessMethod.AxisXYNormal, ProcessMethod.AxisCurveNormal)]
[GuiTab("TpToolLead")]
public class LeadArcGroup
{
    /// <summary>円弧係数。</summary>
    [UsedBy(ProcessMethod.OffsetDir,
            ProcessMethod.AxisSrfNormal, ProcessMethod.AxisSrfUV,
            ProcessMethod.AxisRefProject, ProcessMethod.AxisXYNormal, ProcessMethod.AxisCurveNormal)]
    public double ArcA_Coef { get; set; } = 100;

    /// <summary>導入/退却アークの半径。</summary>
    public double LeadArcRadius { get; set; } = 0.0;

    /// <summary>導入/退却アークの角度（度）。</summary>
    public double LeadArcAngleDeg { get; set; } = 0.0;

    /// <summary>半径・角度がともに正なら true。</summary>
    [XmlIgnore]
    public bool HasLeadArc => LeadArcRadius > 1e-6 && LeadArcAngleDeg > 1e-6;

    /// <summary>
    /// アークを PointVector に沿わせるか。
    /// </summary>
    [UsedBy(ProcessMethod.AxisSrfNormal, ProcessMethod.AxisSrfUV,
            ProcessMethod.AxisRefProject, ProcessMethod.AxisXYNormal, ProcessMethod.AxisCurveNormal)]
    public bool IsArcFollowPV { get; set; } = false;

    /// <summary>PointVector アークの密度。</summary>
    [UsedBy(ProcessMethod.AxisSrfNormal, ProcessMethod.AxisSrfUV,
            ProcessMethod.AxisRefProject, ProcessMethod.AxisXYNormal, ProcessMethod.AxisCurveNormal)]
    public double ArcDensityPV { get; set; } = 1.0;

    /// <summary>コピーを作成します。</summary>
    public LeadArcGroup CreateCopy() => (LeadArcGroup)MemberwiseClone();

    /// <summary>
    /// 指定インスタンスから全フィールドをコピーします。
    /// </summary>
    public void CopyFrom(LeadArcGroup src)
    {
        // All five stored arc values are copied; HasLeadArc is computed from the radius and angle,
        // so it needs no copy.
        ArcA_Coef = src.ArcA_Coef;
        LeadArcRadius = src.LeadArcRadius;
        LeadArcAngleDeg = src.LeadArcAngleDeg;
        IsArcFollowPV = src.IsArcFollowPV;
        ArcDensityPV = src.ArcDensityPV;
    }
}
