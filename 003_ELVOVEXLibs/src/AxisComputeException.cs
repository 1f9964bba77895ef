/*
 * Exception for a failed axis computation; it records the machining point where the failure
 * happened.
 */
using Rhino.Geometry;

namespace ELVOVEX.Libs;

/// <summary>軸計算の失敗（到達不能・特異姿勢など）。Location は失敗した加工点</summary>
public class AxisComputeException : ElvovexException
{
    public Point3d Location { get; }

    public AxisComputeException(string msg, Point3d location) : base(msg)
    {
        Location = location;
    }
}
