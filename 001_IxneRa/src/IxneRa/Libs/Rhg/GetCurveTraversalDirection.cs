/*
 * Lets the user choose, by where the cursor rests, which end of a set of curves the traversal
 * starts from. On each redraw, ComputeReversedAt finds the curve nearest the cursor and asks
 * CurveDirectionMath whether the projected parameter means reversal. The single Reversed flag that
 * results is then applied to every curve in the preview, which moves the entry dots and flips the
 * direction arrows.
 */
using Rhino.Geometry;
using Rhino.Input.Custom;
using ELVOVEX.Libs;
using System;
using System.Collections.Generic;

namespace IxneRa
{
    /// <summary>
    /// Tracks the traversal direction of one or more Curves interactively.
    ///
    /// <see cref="Reversed"/> is updated on every OnDynamicDraw pass by evaluating
    /// where the cursor projects onto the nearest supplied curve.  Callers read
    /// <see cref="Reversed"/> after GetPoint.Get() has returned.
    /// </summary>
    internal sealed class GetCurveTraversalDirection : GetPoint
    {
        /// <summary>
        /// Stored as given. Null entries are allowed and are skipped everywhere.
        /// </summary>
        private readonly IReadOnlyList<Curve> _curves;
        /// <summary>
        /// Number of direction arrows drawn along each curve.
        /// </summary>
        private const int SampleCount = 6;

        public bool Reversed { get; private set; }

        public GetCurveTraversalDirection(IReadOnlyList<Curve> curves)
        {
            _curves = curves;
        }

        /// <summary>
        /// Determines whether the active traversal is reversed at a world point
        /// without requiring a new GetPoint pass.
        /// </summary>
        public bool ComputeReversedAt(Point3d pt)
        {
            // With no curves there is nothing to reverse, so the flag is cleared.
            if (_curves == null || _curves.Count == 0)
            {
                Reversed = false;
                return false;
            }

            var closestPoints = new List<Point3d>(_curves.Count);
            var closestParams = new List<double>(_curves.Count);
            foreach (var crv in _curves)
            {
                if (crv == null)
                {
                    // These placeholders keep both lists index-aligned with _curves, so nearestIdx
                    // can index all three.
                    closestPoints.Add(Point3d.Unset);
                    closestParams.Add(0);
                }
                else
                {
                    crv.ClosestPoint(pt, out double param);
                    closestPoints.Add(crv.PointAt(param));
                    closestParams.Add(param);
                }
            }

            int nearestIdx = CurveDirectionMath.IndexOfNearest(closestPoints, pt);
            // A negative index, or a null curve at that index, counts as not reversed.
            if (nearestIdx < 0 || _curves[nearestIdx] == null)
            {
                Reversed = false;
                return false;
            }

            Reversed = CurveDirectionMath.IsReversedForPick(_curves[nearestIdx].Domain,
                                                            closestParams[nearestIdx]);
            return Reversed;
        }

        protected override void OnDynamicDraw(GetPointDrawEventArgs e)
        {
            base.OnDynamicDraw(e);

            ComputeReversedAt(e.CurrentPoint);

            var col = Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor;
            foreach (var crv in _curves)
            {
                if (crv == null) continue;

                var domain = crv.Domain;

                // When reversed, the entry dot moves to the curve end.
                var entryPt = Reversed ? crv.PointAtEnd : crv.PointAtStart;
                e.Display.DrawPoint(entryPt, col);

                for (int i = 0; i < SampleCount; i++)
                {
                    // Arrows sit at the midpoints of equal slices. With SampleCount 6 the
                    // fractions are 1/12, 3/12 … 11/12, so no arrow lands on an endpoint where the
                    // entry dot is drawn.
                    double frac = (i + 0.5) / SampleCount;
                    double t = domain.ParameterAt(frac);

                    var pt  = crv.PointAt(t);
                    var tan = crv.TangentAt(t);
                    if (Reversed) tan.Reverse();
                    // The arrow is skipped where the tangent cannot be unitized.
                    if (!tan.Unitize()) continue;

                    e.Display.DrawDirectionArrow(pt, tan, col);
                }
            }
        }
    }
}
