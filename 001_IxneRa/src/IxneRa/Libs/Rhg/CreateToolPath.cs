/*
 * Breaks curves into simple segments and offsets them for tool-path building, and holds the labels
 * for the cutter side. ComplexCurve_SimplifyToList turns a curve into lines, arcs or smooth NURBS
 * pieces and appends them to the caller's list. OffsetCrv offsets a curve in the active
 * construction plane and passes each result through that simplifier into a polycurve.
 * GetPoint_CurveSide compares its side text against the G40/G41/G42 strings by value.
 * ObjectsToLayer moves document objects onto a named layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Collections;
using Rhino;
using Rhino.FileIO;
using Rhino.Geometry;
using ELVOVEX.Libs;


namespace IxneRa
{
    static public class CreateToolPath
    {
        

        /// <summary>
        /// Side labels for on the curve, left (downcut) and right (upcut). IsClimb checks for the
        /// exact G41 text, so editing one of these strings changes every comparison made against
        /// it.
        /// </summary>
        static public string G40 = "G40 ( 曲線上 )";
        static public string G41 = "G41 ( 左 / Downcut )";
        static public string G42 = "G42 ( 右 / Upcut )";




        /// <summary>
        /// Appends simple pieces to simpleCrvListToAdd and keeps any entries already in the list.
        /// Returns true if the curve was handled. Cases are tried in this order: polycurve,
        /// polyline curve with at least two points, any curve that reports itself as a polyline,
        /// line, arc, and then any other type split at its tangent breaks. Null input, an empty
        /// explode or a failed NURBS conversion returns false.
        /// </summary>
        static public bool ComplexCurve_SimplifyToList(
        // -------------------------
        CurveList simpleCrvListToAdd, Curve may_complex_crv)
        {
            if (may_complex_crv == null)
                return false;

            var polyCrv = may_complex_crv as PolyCurve;
            if (polyCrv != null)
            {
                // Removing nesting first means Explode gives leaf segments rather than inner
                // polycurves, and each leaf is then handled by the recursive call.
                polyCrv.RemoveNesting();
                var crvArray = polyCrv.Explode();

                if (!(crvArray != null && crvArray.Length > 0))
                    return false;

                foreach (var crv_item in crvArray)
                {
                    ComplexCurve_SimplifyToList( simpleCrvListToAdd, crv_item);
                }

                return true;
            }

            var polyLineCrv = may_complex_crv as PolylineCurve;
            if (polyLineCrv != null
                && polyLineCrv.PointCount > 1
                )
            {
                var pl1 = polyLineCrv.ToPolyline();
                // A polyline with n points gives n-1 LineCurve segments. For example, a closed
                // square stored as 5 points gives 4 lines.
                simpleCrvListToAdd.AddRange( pl1.GetSegments().Select(line => new LineCurve(line)) );

                return true;
            }

            if (may_complex_crv.TryGetPolyline(out Polyline polyLine))
            {
                for (int i = 0; i < polyLine.Count - 1; i++)
                {
                    simpleCrvListToAdd.Add( new LineCurve(polyLine[i], polyLine[i + 1]));
                }

                return true;
            }

            var lineCrv = may_complex_crv as LineCurve;
            if (lineCrv != null)
            {
                // Duplicates are added so the caller's list does not share the input curve object.
                simpleCrvListToAdd.Add(lineCrv.DuplicateCurve());
                return true;
            }

            var arcCrv = may_complex_crv as ArcCurve;
            if (arcCrv != null)
            {
                simpleCrvListToAdd.Add(arcCrv.DuplicateCurve());
                return true;
            }

            var nurbsCurve = may_complex_crv.ToNurbsCurve();

            if (nurbsCurve == null)
                return false;

            double tmin = nurbsCurve.Domain.Min;
            double tmax = nurbsCurve.Domain.Max;
            double t0 = tmin;
            double t1;
            // The count is saved here so the code below can tell whether the discontinuity loop
            // added anything.
            int iInitCount = simpleCrvListToAdd.Count;
            // Each call finds the next parameter after t0 where the tangent breaks. The piece from
            // t0 to that break is trimmed from a fresh duplicate, because Trim returns a new
            // curve.
            while (nurbsCurve.GetNextDiscontinuity(Continuity.C1_locus_continuous, t0, tmax, out t1))
            {
                var interval = new Interval(t0, t1);
                // Discontinuity finder can return pairs of close discontinuities - check for this
                if (interval.Length < 1e-10)
                {
                    t0 = t1;
                    continue;
                }
                Curve crv = nurbsCurve.DuplicateCurve();
                crv = crv.Trim(interval);
                if (crv.IsValid)
                    simpleCrvListToAdd.Add(crv);

                t0 = t1;
            }

            // A curve with no tangent break, or whose pieces were all skipped, is added whole in
            // its NURBS form.
            if (simpleCrvListToAdd.Count == iInitCount)
                simpleCrvListToAdd.Add(nurbsCurve);

            return true;
        }


        /// <summary>
        /// Returns a unit vector perpendicular to the tangent in the plane of normal. It points
        /// right of travel, seen down the normal, for upcut and left otherwise. Example: tangent +X
        /// and normal +Z give X×Z = -Y, which is kept for upcut and flipped to +Y for downcut. A
        /// tangent parallel to the normal gives a zero cross product, so the result is zero.
        /// </summary>
        static internal Vector3d OffsetOutward(
        // -------------
            Vector3d tangent, Vector3d normal, bool edgeUpcut)
        {
            var offDir = Vector3d.CrossProduct(tangent, normal);
            if (!edgeUpcut)
                offDir.Reverse();
            offDir.Unitize();
            return offDir;
        }


        /// <summary>
        /// Appends segments to RefPolycurve, which the caller must already have created. A positive
        /// aOffsetLength offsets toward the side holding aOffsetPoint, in the active view's
        /// construction plane, at the page absolute tolerance, with round corners. A zero or
        /// negative length appends the simplified original curve instead.
        /// </summary>
        static internal void OffsetCrv(
        // -------------
            Curve aCurve, Point3d aOffsetPoint, double aOffsetLength, ref PolyCurve RefPolycurve)
        {
           
            Curve[] curvesOffset;
            CurveList curvesSimplified = new CurveList();

            if (aOffsetLength > 0.0)
            {
                Vector3d vDir = RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.ConstructionPlane().ZAxis;
                double dTol = RhinoDoc.ActiveDoc.PageAbsoluteTolerance;
                curvesOffset = aCurve.Offset(aOffsetPoint, vDir, aOffsetLength, dTol, CurveOffsetCornerStyle.Round);

                if (curvesOffset != null)
                {
                    foreach (Curve crv in curvesOffset)
                    {
                        // Cleared for each offset result so that segments from earlier results are
                        // not appended again.
                        curvesSimplified.Clear();

                        if (ComplexCurve_SimplifyToList(curvesSimplified, crv))
                        {
                            
                            foreach (Curve crv2 in curvesSimplified)
                                RefPolycurve.Append(crv2);
                        }
                    }
                }


            }
            else
            {
                if (ComplexCurve_SimplifyToList(curvesSimplified, aCurve))
                {
                    foreach (Curve crv2 in curvesSimplified)
                        RefPolycurve.Append(crv2);
                }
            }
            

        }


        /// <summary>
        /// Looks up each id in the document and passes the object and the layer name to
        /// RhUtils.SetObjectLayer.
        /// </summary>
        static internal void ObjectsToLayer(
        // --------------------
            RhinoDoc doc, List<Guid> ObjectIDs, string LayerName
            )
        {
            foreach (Guid id in ObjectIDs)
            {
                var rhObj = doc.Objects.Find(id);
                RhUtils.SetObjectLayer(doc, rhObj, LayerName);
            }
        }

    }
}
