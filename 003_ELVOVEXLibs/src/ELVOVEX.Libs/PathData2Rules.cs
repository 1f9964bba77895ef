namespace ELVOVEX.Libs;

/// <summary>
/// PathData2 から参照する判定ルール。
/// </summary>
public static class PathData2Rules
{
    /// <summary>
    /// 螺旋穴あけが有効か判定する（ドリル系の加工方式で ROffsetEnd が正のとき）。
    /// </summary>
    public static bool IsHelicalActive(PathData2 p)
    {
        // The 1e-6 tolerance treats ROffsetEnd of 0 or tiny rounding noise as off. A negative
        // value is also off.
        return (p.Method == ProcessMethod.PointDrill || p.Method == ProcessMethod.AxisDrill)
            && p.ROffset.ROffsetEnd > 1e-6;
    }

    /// <summary>
    /// Z 範囲を素材領域から自動で決めるか判定する。
    /// </summary>
    public static bool IsZRangeAutoFromStock(PathData2 p)
    {
        // ZStockArea defaults to true, so the method check is what keeps every method except
        // SolidRough off.
        return IsZStockAreaRelevant(p.Method) && p.PocketRough.ZStockArea;
    }

    /// <summary>
    /// ZStockArea が作用する加工方式か判定する（SolidRough のみ）。
    /// </summary>
    public static bool IsZStockAreaRelevant(ProcessMethod m)
    {
        return m == ProcessMethod.SolidRough;
    }
}
