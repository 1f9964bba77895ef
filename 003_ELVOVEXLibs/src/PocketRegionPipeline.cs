/*
 * Turns one pocket region, an outer curve with islands in plane-local coordinates, into an ordered
 * list of tagged toolpath curves. ProcessRegion gets offset loops and diagnostics from
 * PocketOffsetEngine and reverses loops in place to set the cut direction. It can then merge
 * neighbouring loops through a corridor from PocketLinkJoiner. When ramping is on, it puts
 * PocketRampBuilder segments in front of each loop. The engine's diagnostics are returned
 * unchanged, together with an empty list when no offsets come back.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace ELVOVEX.Libs;

public static class PocketRegionPipeline
{
    /// <summary>
    /// Ramp settings passed on to PocketRampBuilder; when Enabled is false the other values are not
    /// read.
    /// </summary>
    public readonly struct RampParams
    {
        public RampParams(bool enabled, double topZ, double cutZ, double deg)
        {
            Enabled = enabled;
            TopZ = topZ;
            CutZ = cutZ;
            Deg = deg;
        }

        public bool Enabled { get; }
        public double TopZ { get; }
        public double CutZ { get; }
        public double Deg { get; }
    }

    /// <summary>
    /// One output curve: IsRamp separates ramp segments from cutting loops, and Marker is set only
    /// for ramp segments whose builder result has a marker.
    /// </summary>
    public readonly struct TaggedCurve
    {
        public TaggedCurve(Curve curve, bool isRamp, CamGeomAttributes.RampArcMarker? marker)
        {
            Curve = curve;
            IsRamp = isRamp;
            Marker = marker;
        }

        public Curve Curve { get; }
        public bool IsRamp { get; }
        public CamGeomAttributes.RampArcMarker? Marker { get; }
    }

    public static (List<TaggedCurve> Items, PocketOffsetOrderDiagnostics Diagnostics) ProcessRegion(
        Curve outerLocal,
        List<Curve> islandsLocal,
        Plane plane,
        double offsetDistance,
        double initialGap,
        int offsetCount,
        double tol,
        PocketOuterCurve outerStockMode,
        double outerPreOffset,
        bool edgeUpcut,
        bool linkIfPossible,
        double linkOffsetAmt,
        double linkMaxLen,
        RampParams ramp,
        double? linkOuterOffsetAmt = null)
    {
        var items = new List<TaggedCurve>();

        var gen = PocketOffsetEngine.GeneratePocketProcessCurvesWithDiagnostics(
            outerLocal, islandsLocal, plane,
            offsetDistance, initialGap, offsetCount, tol,
            outerStockMode, outerPreOffset);
        var offsetCurves = gen.Curves;
        var diag = gen.Diagnostics;
        if (offsetCurves.Count == 0)
            return (items, diag);

        // Apply cut-direction flip per curve. XOR of "user wants UPCUT" with "this is a
        // Stock-mode outer root".
        var rootFlags = diag.CurveIsOuterRootFlags;
        for (int i = 0; i < offsetCurves.Count; i++)
        {
            // A curve with no entry in the root flag list counts as not a root. For example,
            // edgeUpcut true on a Stock outer root gives true XOR true, so that curve keeps its
            // direction.
            bool isStockOuterRoot = i < rootFlags.Count && rootFlags[i]
                                    && outerStockMode == PocketOuterCurve.Stock;
            bool reversed = edgeUpcut ^ isStockOuterRoot;
            // Reverse changes the curves held in offsetCurves, so the later loop lookup for ramps
            // sees the flipped directions.
            if (reversed)
                offsetCurves[i].Reverse();
        }

        // Link adjacent loops if requested (uses corridor only, not full outer).
        List<Curve> final = offsetCurves;
        if (linkIfPossible)
        {
            var corridor = PocketLinkJoiner.BuildCorridor(
                outerLocal, islandsLocal, linkOffsetAmt, tol, linkOuterOffsetAmt);
            final = PocketLinkJoiner.JoinLinkableLoops(offsetCurves, corridor, linkMaxLen, tol);
        }

        if (ramp.Enabled)
        {
            foreach (var loopCurve in final)
            {
                var rampStart = loopCurve;
                // A joined path is open, so the ramp is built on the closed offset loop whose
                // start matches the path start; if none matches, the open path itself is used.
                if (!loopCurve.IsClosed)
                {
                    var closedLoop = FindLoopStartingAt(offsetCurves, loopCurve.PointAtStart, tol);
                    if (closedLoop != null && closedLoop.IsClosed)
                        rampStart = closedLoop;
                }

                foreach (var segment in PocketRampBuilder.BuildRampSegments(
                             rampStart, ramp.TopZ, ramp.CutZ, ramp.Deg, tol))
                {
                    items.Add(new TaggedCurve(segment.Curve, isRamp: true, marker: segment.HasMarker ? segment.Marker : null));
                }

                // Each loop comes after its own ramp segments, so items run as ramp group, loop,
                // ramp group, loop.
                items.Add(new TaggedCurve(loopCurve, isRamp: false, marker: null));
            }
        }
        else
        {
            foreach (var c in final)
                items.Add(new TaggedCurve(c, isRamp: false, marker: null));
        }

        return (items, diag);
    }

    private static Curve? FindLoopStartingAt(IEnumerable<Curve> loops, Point3d start, double tol)
    {
        Curve? best = null;
        double bestDist = double.MaxValue;
        foreach (var loop in loops)
        {
            if (loop is null) continue;
            double d = loop.PointAtStart.DistanceTo(start);
            if (d < bestDist) { bestDist = d; best = loop; }
        }
        // The nearest start wins, but only within max(tol, 1e-6); with tol 0, a start 1e-5 away is
        // rejected and null is returned.
        return bestDist <= Math.Max(tol, 1e-6) ? best : null;
    }
}
