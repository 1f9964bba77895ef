/*
 * Collects per-point axis-limit violations for a tool path; the result is valid exactly when no
 * violation has been added.
 */
using Rhino.Geometry;

namespace ELVOVEX.Libs;

public sealed class AxisPosListReachabilityResult
{
    public bool IsValid => Violations.Count == 0;

    public List<Violation> Violations { get; } = new List<Violation>();

    public sealed record Violation(
        int PointIndex,
        Point3d WorldPoint,
        string ToolPathName,
        string AxisName,
        double Deg,
        double Min,
        double Max);
}
