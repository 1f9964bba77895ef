/*
 * Holds the pocket and solid roughing settings and turns them, for a given tool diameter, into a
 * step width, a first offset value and an offset count. ResolvePocketOffsetStep chooses the step.
 * ComputePocketOffsetParams combines that step with the inner gap and with EffectiveOuterGap,
 * which adjusts the outer gap for the outer-stock mode, and returns the three numbers in a
 * readonly struct. ZStockArea is also read by PathData2Rules when it decides whether the Z range
 * comes from the stock.
 */
namespace ELVOVEX.Libs;

/// <summary>
/// PathData2 のポケット荒取り / ラフ加工グループ。
/// </summary>
[UsedBy(ProcessMethod.Pocket, ProcessMethod.SolidRough)]
[GuiTab("TpPocketRough")]
public class PocketRoughGroup
{
    /// <summary>
    /// 進入部の傾斜角（°）。
    /// </summary>
    public double ApprRampDeg { get; set; } = 0.0;

    /// <summary>底をつなげて加工を行うか。</summary>
    public bool LinkBottomIfPossible { get; set; }

    /// <summary>同一 XY の層をつなげて加工を行うか。</summary>
    [UsedBy(ProcessMethod.Pocket, ProcessMethod.SolidRough)]
    public bool LinkSameXYLayer { get; set; } = false;

    /// <summary>
    /// 外周ストックの扱い。
    /// </summary>
    public PocketOuterCurve OuterStockMode { get; set; } = PocketOuterCurve.Wall;

    /// <summary>
    /// Z 方向の走査ピッチ。
    /// </summary>
    [UsedBy(ProcessMethod.SolidRough)]
    public double ZScanPitch { get; set; } = 0.0;

    /// <summary>
    /// 素材領域から Z 範囲を自動で決めるか（<see cref="PathData2Rules.IsZRangeAutoFromStock"/> で参照）。
    /// </summary>
    [UsedBy(ProcessMethod.SolidRough)]
    public bool ZStockArea { get; set; } = true;

    /// <summary>外周ギャップ。</summary>
    public double PocketOuterGap { get; set; }

    /// <summary>内周ギャップ。</summary>
    public double PocketInnerGap { get; set; }

    /// <summary>オフセット回数の上限。</summary>
    public int MaxPocketStepCount { get; set; } = 100;

    /// <summary>ポケット荒取りのオフセット刻み幅。負値は工具径に対する % 指定。</summary>
    public double PocketOffsetStep { get; set; } = 0.0;

  /// <summary>有効なポケット Step 値を返す。</summary>
  public double ResolvePocketOffsetStep(double toolDia)
  {
      // There are three cases. A value above 0.001 is a length used as is. A negative value is a
      // percentage of the tool diameter, so -30 with a 10 mm tool gives 3.0. Zero up to 0.001
      // falls back to the tool radius times ROffsetGroup.DefaultStepRadiusRatio (0.4), so a 10 mm
      // tool gives 2.0.
      if (PocketOffsetStep > 0.001)
          return PocketOffsetStep;
      else if (PocketOffsetStep < 0)
          return toolDia * -PocketOffsetStep / 100.0;
      else
          // 指定なしは工具半径 × DefaultStepRadiusRatio（ROffsetStep と共有値）。
          return toolDia * 0.5 * ROffsetGroup.DefaultStepRadiusRatio;
  }

    /// <summary>
    /// ポケット荒取りのオフセットパラメータを構築する。
    /// offsetDistance（実 Step 幅）・initialGap（初回オフセット値）・offsetCount（オフセット回数）を求める。
    /// </summary>
    public PocketOffsetParams ComputePocketOffsetParams(double toolDia)
    {
        double offsetDistance = ResolvePocketOffsetStep(toolDia);

        // 初回オフセット：工具半径 + PocketInnerGap − Step 幅
        double baseRadius = toolDia / 2.0;
        // Example: tool 10, PocketInnerGap 1, step 2 gives initialGap 5 + 1 - 2 = 4, so initialGap
        // plus one step equals the tool radius plus the inner gap.
        double initialGap = baseRadius + PocketInnerGap - offsetDistance;

        // 外周ギャップと内周ギャップの差から回数を求める
        int offsetCount;
        // Continuing with PocketOuterGap 20 in Wall mode: travel 20 - 1 = 19, 19 / 2 = 9.5,
        // ceiling 10, plus one gives 11 offsets. In Stock mode the outer gap becomes 20 - 5 = 15,
        // the travel 14, and the count 7 + 1 = 8.
        double expectedTravel = EffectiveOuterGap(toolDia) - PocketInnerGap;
        // If the step is not above 0.001 (for example with a zero tool diameter), or the outer gap
        // does not exceed the inner gap, no count can be derived and MaxPocketStepCount is used. A
        // MaxPocketStepCount of zero or less counts as 1, both here and in the cap that follows.
        if (offsetDistance > 0.001 && expectedTravel > 0)
        {
            // 自動算出
            offsetCount = (int)System.Math.Round(System.Math.Ceiling(expectedTravel / offsetDistance)) + 1;
        }
        else
        {
            // 算出できないときは上限値
            offsetCount = System.Math.Max(1, MaxPocketStepCount);
        }
        // MaxPocketStepCount を上限とする
        offsetCount = System.Math.Min(offsetCount, System.Math.Max(1, MaxPocketStepCount));

        // After the cap, OffsetCount lies between 1 and max(1, MaxPocketStepCount). OffsetDistance
        // and InitialGap are returned unclamped, so InitialGap is negative whenever the step
        // exceeds the tool radius plus the inner gap.
        return new PocketOffsetParams(offsetDistance, initialGap, offsetCount);
    }

    /// <summary>オフセットパラメータ（offsetDistance/initialGap/offsetCount）。</summary>
    public readonly struct PocketOffsetParams
    {
        public PocketOffsetParams(double offsetDistance, double initialGap, int offsetCount)
        {
            OffsetDistance = offsetDistance;
            InitialGap = initialGap;
            OffsetCount = offsetCount;
        }

        /// <summary>オフセットの実 Step 幅。</summary>
        public double OffsetDistance { get; }

        /// <summary>初回オフセット値。</summary>
        public double InitialGap { get; }

        /// <summary>オフセット回数。</summary>
        public int OffsetCount { get; }
    }

    /// <summary>
    /// 外周ギャップを <see cref="OuterStockMode"/> で補正して返す。
    /// Stock のときは工具半径を差し引く。
    /// </summary>
    public double EffectiveOuterGap(double toolDia)
        => OuterStockMode == PocketOuterCurve.Stock ? PocketOuterGap - toolDia / 2.0 : PocketOuterGap;

    /// <summary>
    /// 仕上げ代。
    /// </summary>
    [UsedBy(ProcessMethod.SolidRough)]
    public double FinishAllowance { get; set; } = 0.0;

    /// <summary>コピーを作成します。</summary>
    public PocketRoughGroup CreateCopy() => (PocketRoughGroup)MemberwiseClone();

    /// <summary>指定インスタンスから全フィールドをコピーします。</summary>
    public void CopyFrom(PocketRoughGroup src)
    {
        // Every settable property is copied, PocketOffsetStep included, though not in declaration
        // order; all of them are value types, so CreateCopy's shallow clone is already complete.
        LinkSameXYLayer = src.LinkSameXYLayer;
        ApprRampDeg = src.ApprRampDeg;
        FinishAllowance = src.FinishAllowance;
        ZStockArea = src.ZStockArea;
        ZScanPitch = src.ZScanPitch;
        LinkBottomIfPossible = src.LinkBottomIfPossible;
        PocketOuterGap = src.PocketOuterGap;
        PocketInnerGap = src.PocketInnerGap;
        PocketOffsetStep = src.PocketOffsetStep;
        MaxPocketStepCount = src.MaxPocketStepCount;
        OuterStockMode = src.OuterStockMode;
    }
}
