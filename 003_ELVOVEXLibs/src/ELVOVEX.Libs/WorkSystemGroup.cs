/*
 * Holds three coordinate-system names and derives display and effective names from two of them.
 * Each derived property trims the stored name and treats a null, empty or whitespace-only name as
 * the world system, shown as *WORLD*. EffectiveIndexedPlaneName falls back from the indexed plane
 * to the offset plane. The derived properties are XmlIgnore, so only the three stored names are
 * serialized and copied.
 */
using System.Xml.Serialization;

namespace ELVOVEX.Libs;

/// <summary>
/// PathData2 の座標系グループ。
/// </summary>
[GuiTab("TpPathOption")]
public class WorkSystemGroup
{
    /// <summary>
    /// 工作機械座標系（G54～G59 等）。
    /// </summary>
    public string CNCWorkSystem { get; set; } = "";

    /// <summary>
    /// オフセット面の座標系名。
    /// </summary>
    public string OffsetPlaneName { get; set; } = "";

    /// <summary>
    /// 割り出し面の座標系名。
    /// </summary>
    [UsedBy(ProcessMethod.DirectMultiCurves, ProcessMethod.OffsetDir,
            ProcessMethod.Pocket, ProcessMethod.PointDrill, ProcessMethod.SolidRough)]
    public string IndexedPlaneName { get; set; } = "";

    // --- 表示用 ---

    /// <summary>座標系名が空のときの表示名（世界座標）。</summary>
    public const string WORLD_CPLANE_DISPLAY = "*WORLD*";

    /// <summary>
    /// OffsetPlaneName の表示名。空は世界座標。
    /// </summary>
    [XmlIgnore]
    public string OffsetPlaneDisplayName =>
        string.IsNullOrEmpty(OffsetPlaneName?.Trim())
            ? WORLD_CPLANE_DISPLAY
            : OffsetPlaneName.Trim();

    /// <summary>
    /// IndexedPlaneName の表示名。空は世界座標。
    /// </summary>
    [XmlIgnore]
    public string IndexedPlaneDisplayName =>
        string.IsNullOrEmpty(IndexedPlaneName?.Trim())
            ? WORLD_CPLANE_DISPLAY
            : IndexedPlaneName.Trim();

    /// <summary>
    /// 割り出し面として使う座標系名（空なら OffsetPlaneName）。
    /// </summary>
    [XmlIgnore]
    public string EffectiveIndexedPlaneName
    {
        get
        {
            // Example: IndexedPlaneName "  " with OffsetPlaneName " Top " gives "Top"; when both
            // are blank the result is empty, which EffectiveIndexedPlaneDisplayName shows as the
            // world label.
            if (!string.IsNullOrEmpty(IndexedPlaneName?.Trim()))
                return IndexedPlaneName.Trim();
            // The ?? covers a null OffsetPlaneName, so this property never returns null.
            return OffsetPlaneName?.Trim() ?? "";
        }
    }

    /// <summary>EffectiveIndexedPlaneName の表示名。空は世界座標。</summary>
    [XmlIgnore]
    public string EffectiveIndexedPlaneDisplayName =>
        string.IsNullOrEmpty(EffectiveIndexedPlaneName)
            ? WORLD_CPLANE_DISPLAY
            : EffectiveIndexedPlaneName;

    /// <summary>コピーを作成します。</summary>
    public WorkSystemGroup CreateCopy() => (WorkSystemGroup)MemberwiseClone();

    /// <summary>指定インスタンスから全フィールドをコピーします。</summary>
    public void CopyFrom(WorkSystemGroup src)
    {
        CNCWorkSystem = src.CNCWorkSystem;
        OffsetPlaneName = src.OffsetPlaneName;
        IndexedPlaneName = src.IndexedPlaneName;
    }
}
