/*
 * Carries the single drilling setting, the number of helical retract turns, where zero means none;
 * because that setting is an int, the shallow clone in CreateCopy is a complete copy.
 */
namespace ELVOVEX.Libs;

/// <summary>
/// ドリル工程詳細（HelicalRetractTurns のみ）。
/// </summary>
[UsedBy(ProcessMethod.PointDrill, ProcessMethod.AxisDrill)]
[GuiTab("TpROption")]
public class DrillGroup
{
    /// <summary>
    /// 螺旋戻しの回数（0 は螺旋戻しなし）。
    /// </summary>
    public int HelicalRetractTurns { get; set; } = 0;

    /// <summary>コピーを作成します。</summary>
    public DrillGroup CreateCopy() => (DrillGroup)MemberwiseClone();

    /// <summary>指定インスタンスから全フィールドをコピーします。</summary>
    public void CopyFrom(DrillGroup src)
    {
        HelicalRetractTurns = src.HelicalRetractTurns;
    }
}
