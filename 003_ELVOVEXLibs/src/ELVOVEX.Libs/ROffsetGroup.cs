namespace ELVOVEX.Libs;

/// <summary>
/// PathData2 の R 方向オフセットグループ。
/// </summary>
[UsedBy(ProcessMethod.OffsetDir, ProcessMethod.PointDrill, ProcessMethod.AxisDrill)]
[GuiTab("TpROption")]
public class ROffsetGroup
{
    /// <summary>Step 未指定時の「工具半径 × この比率」の既定値。</summary>
    public const double DefaultStepRadiusRatio = 0.4;

    /// <summary>開始半径。</summary>
    public double ROffsetStart { get; set; } = 0.0;

    // Step 量。負値は工具径に対する % 指定
    public double ROffsetStep { get; set; } = 0.0;

  /// <summary>有効な Step 値を返す。
  /// ROffsetStep が負なら toolDia × ROffsetStep%、0.001 以下（負を除く）なら
  /// 工具半径 × DefaultStepRadiusRatio を返す。</summary>
  public double ResolveROffsetStep(double toolDia)
  {
      // Shared with PocketRoughGroup. Changing DefaultStepRadiusRatio moves both defaults.
      // Example, toolDia 8: step -25 gives 2, step 0 gives 8 × 0.5 × 0.4 = 1.6, step 0.0005 also
      // gives 1.6.
      if (ROffsetStep > 0.001)
          return ROffsetStep;
      else if (ROffsetStep < 0)
          return toolDia * -ROffsetStep / 100.0;
      else
          // 指定なしのデフォルトは工具半径 × DefaultStepRadiusRatio。
          return toolDia * 0.5 * DefaultStepRadiusRatio;
  }

    /// <summary>終了半径。</summary>
    public double ROffsetEnd { get; set; } = 0.0;

    /// <summary>コピーを作成します。</summary>
    public ROffsetGroup CreateCopy() => (ROffsetGroup)MemberwiseClone();

    /// <summary>指定インスタンスから全フィールドをコピーします。</summary>
    public void CopyFrom(ROffsetGroup src)
    {
        // LinkBottomIfPossible is declared below the method but included here. Keep this list
        // matching all properties.
        ROffsetStart = src.ROffsetStart;
        ROffsetStep = src.ROffsetStep;
        ROffsetEnd = src.ROffsetEnd;
        LinkBottomIfPossible = src.LinkBottomIfPossible;
    }

    /// <summary>
    /// 底をつなげて加工を行うか。
    /// </summary>
    [UsedByAttribute(ProcessMethod.OffsetDir)]
    public bool LinkBottomIfPossible { get; set; } = false;
}
