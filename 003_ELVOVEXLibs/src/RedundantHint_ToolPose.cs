/*
 * Optional tool pose values a redundant hint can carry; null means unset.
 */
using Rhino.Geometry;

namespace ELVOVEX.Libs;

public class RedundantHint_ToolPose : RedundantHint
{
    public ToolXRefMode? XMode { get; set; }
    public double? XAngleDeg { get; set; }
    public double? RAngleDeg { get; set; }
    public Vector3d? FixedTangentAtHint { get; set; }
}
