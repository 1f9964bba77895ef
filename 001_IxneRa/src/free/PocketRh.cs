/*
 * Builds a pocket fill from concentric offset rings: the outer boundary is offset again and again,
 * and each island is offset in its own list, one ring per pass. Each pass offsets the current
 * rings and keeps the island rings that start inside the outer boundary without touching it. It
 * then splits outer rings where they cross the new island rings, rejoins the pieces and makes the
 * survivors the current rings. The result lists copies of the input curves first, then each pass's
 * outer rings followed by its island rings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace ELVOVEX.Forms.CmdTest
{
    public class PocketRh
    {
        // Configuration for the offset filling
        public class FillSettings
        {
            /// <summary>
            /// Spacing between rings. The sign is set per curve from its winding, so only the
            /// magnitude matters.
            /// </summary>
            public double OffsetDistance { get; set; } = 1.0;
            public double Tolerance { get; set; } = 0.001;
            public CurveOffsetCornerStyle CornerStyle { get; set; } = CurveOffsetCornerStyle.Sharp;
            /// <summary>
            /// Caps the passes of the main loop, not the number of result curves.
            /// </summary>
            public int MaxIterations { get; set; } = 1000;
        }

        public static List<Curve> FillWithOffsetCurves(Curve outerBoundary, 
            IEnumerable<Curve> islands, 
            FillSettings settings)
        {
            var resultCurves = new List<Curve>();
            // The inputs are copied into the result, so callers get their boundary and islands
            // back along with the rings.
            resultCurves.Add(outerBoundary.DuplicateCurve());

            // Handle multiple islands
            var islandsList = islands?.ToList() ?? new List<Curve>();
            foreach (var island in islandsList)
            {
                resultCurves.Add(island.DuplicateCurve());
            }

            // The originals, not copies, seed the loop; Offset builds new curves from them.
            var activeCurves = new List<Curve> { outerBoundary };
            // Holds one ring list per island, kept index-aligned with islandsList so that each
            // island's offsets are checked against its own source.
            var inwardCurvesMultiple = new List<List<Curve>>();
            foreach (var island in islandsList)
            {
                inwardCurvesMultiple.Add(new List<Curve> { island });
            }

            var iterations = 0;
            // Ends when the outer list and all island lists are empty, or after MaxIterations
            // passes. A pass can empty the outer list while the island lists keep going.
            while ((activeCurves.Any() || inwardCurvesMultiple.Any(x => x.Any())) && 
                   iterations < settings.MaxIterations)
            {
                var nextOuterCurves = new List<Curve>();
                
                // Offset outer curves
                foreach (var curve in activeCurves)
                {
                    var dist = settings.OffsetDistance;
                    // Counter-clockwise outer curves get a negative distance and all others a
                    // positive one, so an undefined orientation falls to the positive branch.
                    // Islands below use the opposite signs.
                    if (curve.ClosedCurveOrientation(Plane.WorldXY) == CurveOrientation.CounterClockwise)
                    {
                        dist = -Math.Abs(dist);
                    }
                    else
                    {
                        dist = Math.Abs(dist);
                    }

                    var offset = curve.Offset(Plane.WorldXY, 
                        dist,
                        settings.Tolerance,
                        settings.CornerStyle);

                    if (offset != null)
                    {
                        foreach (var offsetCurve in offset)
                        {
                            // IsValidOffsetCurve and IsValidIslandOffsetCurve return true for
                            // every curve, so each offset piece is kept.
                            if (IsValidOffsetCurve(offsetCurve, outerBoundary, islandsList, settings.Tolerance))
                            {
                                nextOuterCurves.Add(offsetCurve);
                            }
                        }
                    }
                }

                // Handle offset curves for each island
                var nextInwardCurvesMultiple = new List<List<Curve>>();
                for (var i = 0; i < inwardCurvesMultiple.Count; i++)
                {
                    var nextInwardCurves = new List<Curve>();
                    foreach (var curve in inwardCurvesMultiple[i])
                    {
                        var dist = settings.OffsetDistance;
                        if (curve.ClosedCurveOrientation(Plane.WorldXY) == CurveOrientation.CounterClockwise)
                        {
                            dist = Math.Abs(dist);
                        }
                        else
                        {
                            dist = -Math.Abs(dist);
                        }

                        var offset = curve.Offset(Plane.WorldXY,
                            dist,
                            settings.Tolerance,
                            settings.CornerStyle);

                        if (offset != null)
                        {
                            foreach (var offsetCurve in offset)
                            {
                                if (IsValidIslandOffsetCurve(offsetCurve, islandsList[i], settings.Tolerance))
                                {
                                    nextInwardCurves.Add(offsetCurve);
                                }
                            }
                        }
                    }
                    // Added even when empty, so the list stays aligned with islandsList.
                    nextInwardCurvesMultiple.Add(nextInwardCurves);
                }

                // Remove curves that intersect with other island curves or each other
                var validOuterCurves = new List<Curve>();
                // An island ring survives only if its start point lies strictly inside the
                // original outer boundary (not on it within tolerance) and it does not cross that
                // boundary. A null intersection result counts as no crossing.
                var validInwardCurvesMultiple = nextInwardCurvesMultiple.Select(x => x.Where(c =>
                    outerBoundary.Contains(c.PointAtStart, Plane.WorldXY, settings.Tolerance) == PointContainment.Inside
                    && !(Intersection.CurveCurve(c, outerBoundary, settings.Tolerance, settings.Tolerance)?.Count > 0)).ToList()).ToList();

                foreach (var outerCurve in nextOuterCurves)
                {
                    var isValid = true;
                    var currentCurve = outerCurve.DuplicateCurve();

                    // Check against islands
                    for (var i = 0; i < nextInwardCurvesMultiple.Count; i++)
                    {
                        // Outer rings are split against this pass's unfiltered island rings, not
                        // the filtered ones.
                        foreach (var inwardCurve in nextInwardCurvesMultiple[i])
                        {
                            var events = Intersection.CurveCurve(currentCurve, inwardCurve, 
                                settings.Tolerance, settings.Tolerance);
                            if (events != null && events.Count > 0)
                            {
                                // Split curve at intersection points
                                var splits = currentCurve.Split(events.Select(x => x.ParameterA).ToArray());
                                if (splits != null && splits.Length > 0)
                                {
                                    // Check split segments
                                    var validSegments = new List<Curve>();
                                    foreach (var segment in splits)
                                    {
                                        var segmentMid = segment.PointAt(segment.Domain.Mid);
                                        // Every piece passes this check, so all the pieces go on
                                        // to the join.
                                        if (IsValidOffsetCurve(segment, outerBoundary, islandsList, settings.Tolerance))
                                        {
                                            validSegments.Add(segment);
                                        }
                                    }

                                    if (validSegments.Count > 0)
                                    {
                                        // Join the valid segments
                                        currentCurve = Curve.JoinCurves(validSegments, settings.Tolerance).FirstOrDefault();
                                        if (currentCurve == null)
                                        {
                                            isValid = false;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        isValid = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // A ring with no crossings is kept as its unchanged duplicate.
                    if (isValid && currentCurve != null)
                    {
                        validOuterCurves.Add(currentCurve);
                    }
                }

                // Add valid curves to results
                resultCurves.AddRange(validOuterCurves);
                for (var i = 0; i < validInwardCurvesMultiple.Count; i++)
                {
                    resultCurves.AddRange(validInwardCurvesMultiple[i]);
                }

                // Update for next iteration
                activeCurves = validOuterCurves;
                // This pass's surviving outer and island rings are the only curves offset next, so
                // each ring comes from the previous ring and not from the input.
                inwardCurvesMultiple = validInwardCurvesMultiple;
                iterations++;
            }

            return resultCurves;
        }

        /// <summary>
        /// Returns true for any input.
        /// </summary>
        private static bool IsValidOffsetCurve(Curve curve, Curve outerBoundary, 
            List<Curve> islands, double tolerance)
        {
            var midPoint = curve.PointAtNormalizedLength(0.5);

            return true;
        }

        /// <summary>
        /// Returns true for any input.
        /// </summary>
        private static bool IsValidIslandOffsetCurve(Curve curve, Curve originalIsland, double tolerance)
        {
            return true;
        }

        // Helper method to offset with density
        public static List<Curve> FillWithDensity(Curve outerBoundary, 
            IEnumerable<Curve> islands,
            double density,
            double tolerance = 0.001,
            CurveOffsetCornerStyle cornerStyle = CurveOffsetCornerStyle.Sharp)
        {
            // Uses density as the ring spacing and derives the pass cap from the boundary size
            // instead of the default 1000.
            var settings = new FillSettings
            {
                OffsetDistance = density,
                Tolerance = tolerance,
                CornerStyle = cornerStyle
            };

            // Calculate maximum iterations based on boundary size and density
            var bbox = outerBoundary.GetBoundingBox(true);
            // Uses only the X and Y extents of the bounding box, matching offsets made in the
            // world XY plane.
            var maxDim = Math.Max(bbox.Diagonal.X, bbox.Diagonal.Y);
            // Example: a 100 by 60 boundary with density 2 gives 100 / 4 = 25 passes. When density
            // is more than half the larger extent, the cast yields 0, the loop never runs and only
            // the copied inputs are returned.
            settings.MaxIterations = (int)(maxDim / (2 * density));

            return FillWithOffsetCurves(outerBoundary, islands, settings);
        }
    }
}
