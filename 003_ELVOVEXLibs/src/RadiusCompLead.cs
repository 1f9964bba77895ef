using System;
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// Owns the CNC radius-compensation lead-in/lead-out pairing state:
    ///  - which curve IDs are descend (lead-in) vs retract (lead-out)
    ///  - lead arc distance for tagged curves
    ///  - safety check for lead segments crossing geometry
    /// </summary>
    public sealed class RadiusCompLead
    {
        /// <summary>True iff radius compensation applies for this run (CAM method
        /// is Offset Dir / Offset Dir With Arc AND the tool has a positive FixD
        /// number).</summary>
        public bool Applies { get; }

        /// <summary>FixD as int.</summary>
        public int DNum { get; }

        /// <summary>Taken from ToolLoc.LeadArc.HasLeadArc — when true, use the actual arc
        /// radius at the curve endpoint instead of Dia.</summary>
        public bool UseArcRadius { get; }

        /// <summary>
        /// Sets, so registering the same ID twice has no effect.
        /// </summary>
        private readonly HashSet<Guid> _descendIds = new HashSet<Guid>();
        private readonly HashSet<Guid> _retractIds = new HashSet<Guid>();

        private RadiusCompLead(bool applies, int dNum, bool useArcRadius)
        {
            Applies = applies;
            DNum = dNum;
            UseArcRadius = useArcRadius;
        }

        /// <summary>
        /// Build state from CAM properties. Returns a disabled state when
        /// either of the two conditions (method, FixD) fails.
        /// </summary>
        /// <param name="pm">Current CAM method.</param>
        /// <param name="tool">Selected tool — for FixD-as-D number.</param>
        /// <param name="path">Selected path — for ToolLoc.LeadArc.HasLeadArc.</param>
        public static RadiusCompLead Prepare(ProcessMethod pm, ToolData2 tool, PathData2 path)
        {
            // Only valid for Offset Dir methods.
            if (pm != ProcessMethod.OffsetDir && pm != ProcessMethod.OffsetDirWithArc)
                return new RadiusCompLead(false, 0, false);

            // A null or blank FixD fails TryParse, and so does a non-integer. Either way, as with
            // zero or negative values, compensation is disabled.
            string fixD = (tool.PostCode.FixD ?? "").Trim();
            if (!int.TryParse(fixD, out int d) || d <= 0)
                return new RadiusCompLead(false, 0, false);

            bool useArcRadius = path.ToolLoc.LeadArc.HasLeadArc;
            return new RadiusCompLead(true, d, useArcRadius);
        }

        /// <summary>
        /// Per-curve attribute reader. Returns true only when the curve is tagged
        /// with radius-comp side 41 or 42.
        /// side is the tagged side, or "" when none is present.
        /// dist is the lead arc distance (ArcA_Coef percent of the tool diameter or
        /// of the segment arc radius), or 0.
        /// </summary>
        public bool TryGetLeadParams(PathData2 path,
                                     ToolData2 tool,
                                     ObjectAttributes attr,
                                     Curve crv,
                                     bool useLastSegment,
                                     out string side,
                                     out double dist)
        {
            // A missing side becomes "" so the 41/42 check below fails cleanly.
            side = CamGeomAttributes.GetRadiusCompSide(attr) ?? "";
            dist = 0.0;

            if (side != "41" && side != "42") return false;

            // Tool diameter is the default. It also stays in use when UseArcRadius is set but no
            // arc radius can be read from the curve.
            double arcRadius = tool.Geometry.Dia;
            if (UseArcRadius
                && ZLayerGeom.TryGetSegmentArcRadius(crv, useLastSegment, out double r))
            {
                arcRadius = r;
            }

            // ArcA_Coef is a percentage: 50 with radius 10 gives dist 5.
            dist = path.ToolLoc.LeadArc.ArcA_Coef / 100.0 * arcRadius;
            return true;
        }

        /// <summary>Mark a curve as a radius-comp descend lead-in.</summary>
        public void RegisterDescend(Guid id) => _descendIds.Add(id);

        /// <summary>Mark a curve as a radius-comp retract lead-out.</summary>
        public void RegisterRetract(Guid id) => _retractIds.Add(id);

        /// <summary>True iff the curve was registered as a descend lead-in.</summary>
        public bool IsDescendId(Guid id) => _descendIds.Contains(id);

        /// <summary>True iff the curve was registered as a retract lead-out.</summary>
        public bool IsRetractId(Guid id) => _retractIds.Contains(id);

        /// <summary>
        /// True iff the radius-comp lead segment [prime → next] doesn't intersect any
        /// geometry curve on the reference plane.
        /// </summary>
        public static bool IsLinkSafe(RhinoDoc doc, Plane refPlane, Point3d aPrimeCut, Point3d aNextCut,
                                      List<Guid> idGeomList)
        {
            Point3d pLocal = CPlaneTransform.WorldToLocal(refPlane, aPrimeCut);
            Point3d nLocal = CPlaneTransform.WorldToLocal(refPlane, aNextCut);
            double dx = pLocal.X - nLocal.X;
            double dy = pLocal.Y - nLocal.Y;
            // Points are compared in plane-local XY only. A lead with no in-plane movement, such
            // as a pure Z move, cannot cross geometry, so it passes.
            if (Math.Sqrt(dx * dx + dy * dy) < 1e-6) return true;

            var segment = new LineCurve(aPrimeCut, aNextCut);
            var segProjected = Curve.ProjectToPlane(segment, refPlane);
            // If the lead cannot be projected, it is reported as unsafe.
            if (segProjected == null) return false;

            // Falls back to 1e-6 when the document tolerance is zero or negative.
            double tol = doc.ModelAbsoluteTolerance > 0 ? doc.ModelAbsoluteTolerance : 1e-6;

            foreach (var geomId in idGeomList)
            {
                var rhObj = doc.Objects.Find(geomId);
                // IDs that no longer resolve, or that are not curves, are ignored.
                if (rhObj?.Geometry is not Curve geomCrv) continue;

                var geomProjected = Curve.ProjectToPlane(geomCrv, refPlane);
                // A geometry curve that fails to project makes the link unsafe.
                if (geomProjected == null) return false;

                var inter = Intersection.CurveCurve(segProjected, geomProjected, tol, tol);
                // Any hit, including a touch within tolerance, rejects the lead.
                if (inter != null && inter.Count > 0) return false;
            }

            return true;
        }

        /// <summary>Disabled state.</summary>
        public static RadiusCompLead NotApplied { get; } = new RadiusCompLead(false, 0, false);
    }
}
