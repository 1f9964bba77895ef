/*
 * Holds the tool-axis settings for one path condition: the normal-deviation limit, automatic axis
 * reversal, the normal blending length with its two feed percentages, and the reverse-return
 * switch for PointVector lines. The UsedBy attributes list the process methods that each value is
 * tagged for, and GuiTab names the dialog tab for the whole group. Every property is a value type,
 * so the MemberwiseClone in CreateCopy already gives an independent copy. CopyFrom overwrites this
 * instance in place, so any reference to it held elsewhere sees the new values.
 */
namespace ELVOVEX.Libs;

/// <summary>
/// PathData2 の工具軸グループ。
/// </summary>
[UsedBy(ProcessMethod.AxisSrfNormal, ProcessMethod.AxisSrfUV, ProcessMethod.AxisRefProject,
        ProcessMethod.AxisDrill, ProcessMethod.AxisXYNormal, ProcessMethod.AxisCurveNormal)]
[GuiTab("TpProcessMethod")]
public class AxisGroup
{
    /// <summary>5軸法線系：最大法線ズレ角（度）。</summary>
    [UsedBy(ProcessMethod.AxisSrfNormal, ProcessMethod.AxisSrfUV, ProcessMethod.AxisRefProject,
            ProcessMethod.AxisDrill, ProcessMethod.AxisXYNormal, ProcessMethod.AxisCurveNormal)]
    public double MaxNormalDeviationDeg { get; set; } = 0.0;

    /// <summary>5軸法線系：工具軸の自動反転。</summary>
    [UsedBy(ProcessMethod.AxisSrfNormal, ProcessMethod.AxisDrill, ProcessMethod.AxisCurveNormal)]
    public bool AutoReverseToolAxis { get; set; } = false;

    /// <summary>曲線法線：法線を補間する長さ (mm)。</summary>
    [UsedBy(ProcessMethod.AxisCurveNormal)]
    public double NormalBlendLength { get; set; } = 0.0;

    /// <summary>曲線法線：補間区間の送り（%）。</summary>
    [UsedBy(ProcessMethod.AxisCurveNormal)]
    public int BlendFeedPercent { get; set; } = 100;

    /// <summary>曲線法線：遷移区間の送り（%）。</summary>
    [UsedBy(ProcessMethod.AxisCurveNormal)]
    public int TransitionFeedPercent { get; set; } = 100;

    /// <summary>PointVector ラインを逆向きに戻るか。</summary>
    [UsedBy(ProcessMethod.AxisSrfNormal, ProcessMethod.AxisSrfUV, ProcessMethod.AxisRefProject,
            ProcessMethod.AxisXYNormal, ProcessMethod.AxisCurveNormal)]
    public bool IsPVLineReverseReturn { get; set; } = false;

    /// <summary>コピーを作成します。</summary>
    public AxisGroup CreateCopy() => (AxisGroup)MemberwiseClone();

    /// <summary>指定インスタンスから全フィールドをコピーします。</summary>
    public void CopyFrom(AxisGroup src)
    {
        // All six properties are assigned one by one, so a property added to the class stays
        // unchanged by CopyFrom until it is also listed here; a null src throws
        // NullReferenceException.
        MaxNormalDeviationDeg = src.MaxNormalDeviationDeg;
        AutoReverseToolAxis = src.AutoReverseToolAxis;
        NormalBlendLength = src.NormalBlendLength;
        BlendFeedPercent = src.BlendFeedPercent;
        TransitionFeedPercent = src.TransitionFeedPercent;
        IsPVLineReverseReturn = src.IsPVLineReverseReturn;
    }
}
