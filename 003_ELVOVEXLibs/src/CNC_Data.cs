namespace ELVOVEX.Libs;

/// <summary>
/// Marks a 2D feed percentage change (C21) at a specific cut path index.
/// </summary>
public struct FeedPercentChange
{
    /// <summary>
    /// Position in the cut path where this feed percentage takes effect.
    /// </summary>
    public int Index;
    public int Percent;
    public FeedPercentChange(int index, int percent) { Index = index; Percent = percent; }
}
