#nullable enable
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace ELVOVEX.Libs {
    /// <summary>
    /// Pocket RoughOnly corridor-safe joiner.
    /// <para>
    /// Builds a safe-corridor curve set (outer offset INWARD by the cutter's
    /// reach + islands offset OUTWARD by the cutter's reach). Consecutive loops
    /// are joined by a straight link only where that link stays inside this
    /// corridor. Where no safe link exists between two adjacent loops, they
    /// become separate chains.
    /// </para>
    /// <para>
    /// Kept API-neutral (no Document/schema/UI dependencies).
    /// </para>
    /// </summary>
    public static class PocketLinkJoiner {

        /// <summary>
        /// Max link length as a fraction of toolDiameter.
        /// </summary>
        public const double LinkMaxFactor = 1.5;

        /// <summary>
        /// Synthesise a safe corridor from an outer boundary minus, and optional
        /// islands plus, the cutter's reach. Each offset sign is auto-detected
        /// by area change so the caller does not have to know the pocket's
        /// CCW/CW convention.
        /// </summary>
        public static List<Curve>? BuildCorridor(
            Curve? outerLocal, IReadOnlyList<Curve>? islandsLocal,
            double offsetAmt, double tol, double? outerOffsetAmt = null) {

            // A null return means no corridor. JoinLinkableLoops then keeps every loop separate,
            // so a non-positive offset disables joining rather than throwing.
            if (outerLocal == null || offsetAmt <= 0) return null;

            // outerOffsetAmt overrides only the outer wall's offset; islands always use offsetAmt.
            Curve? oIn = OffsetClosed(outerLocal, outerOffsetAmt ?? offsetAmt, inward: true, tol);
            if (oIn == null) return null;

            // The outer curve must stay at index 0, because IsSafeDepthLink treats corridor[0] as
            // the outer curve and every later entry as an island.
            var result = new List<Curve> { oIn };
            if (islandsLocal != null) {
                foreach (var isl in islandsLocal) {
                    Curve? out2 = OffsetClosed(isl, offsetAmt, inward: false, tol);
                    // One failed island offset drops the whole corridor. A corridor missing an
                    // island would let links pass straight through it.
                    if (out2 == null) return null;
                    result.Add(out2);
                }
            }
            return result;
        }

        /// <summary>
        /// Split input loops into one-or-more joinable chains based on safe
        /// links. Each returned chain is either:
        ///  - a single passthrough loop (when no safe link exists either side),
        ///  - or a PolyCurve of K loops in their input order with K-1
        ///    connector segments that pass IsSafeDepthLink.
        /// </summary>
        public static List<Curve> JoinLinkableLoops(
            IReadOnlyList<Curve> loops,
            IReadOnlyList<Curve>? corridor,
            double maxLen, double tol) {

            var result = new List<Curve>();
            if (loops == null || loops.Count == 0) return result;

            // No corridor or unworkable maxLen: keep every loop separate
            // (caller decides whether to retract between them and emit G00
            // approach plunges).
            bool canJoin = corridor != null && corridor.Count >= 1 && maxLen > 0;

            int i = 0;
            while (i < loops.Count) {
                var chain = new List<Curve> { loops[i] };
                int j = i;
                // Greedy extension: the first unsafe link ends this chain, and the next chain
                // starts at loop j+1.
                while (canJoin && j + 1 < loops.Count) {
                    Point3d ae = loops[j].PointAtEnd;
                    Point3d bs = loops[j + 1].PointAtStart;
                    if (!IsSafeDepthLink(ae, bs, corridor!, maxLen, tol)) {
                        break;
                    }
                    chain.Add(loops[j + 1]);
                    j++;
                }

                if (chain.Count == 1) {
                    // Loops are always duplicated, so returned curves never share instances with
                    // the input list.
                    result.Add(loops[i].DuplicateCurve());
                } else {
                    PolyCurve? joined = BuildChainPolyCurve(chain, tol);
                    if (joined != null) {
                        result.Add(joined);
                    } else {
                        // Fallback: separate loops if join fails (shouldn't
                        // happen with valid input, but never lose geometry).
                        foreach (var l in chain) result.Add(l.DuplicateCurve());
                    }
                }
                // Every loop is consumed exactly once and i strictly increases, even when no link
                // succeeds.
                i = j + 1;
            }
            return result;
        }

        /// <summary>
        /// True when the straight line ae-&gt;bs fits within maxLen, does not
        /// cross any corridor curve away from its endpoints, and its midpoint
        /// lies inside the outer corridor curve and outside every island
        /// corridor curve.
        /// </summary>
        public static bool IsSafeDepthLink(
            Point3d ae, Point3d bs,
            IReadOnlyList<Curve> corridor,
            double maxLen, double tol) {

            if (corridor == null || corridor.Count == 0) return false;
            // maxLen bounds the straight chord length, not any path along the corridor.
            if (ae.DistanceTo(bs) > maxLen) return false;

            var line = new Line(ae, bs);
            // The midpoint test covers a chord that crosses no curve but lies wholly on the wrong
            // side. The crossing test alone misses this, because it ignores hits near the
            // endpoints.
            Point3d mid = line.PointAt(0.5);
            var outer = corridor[0];

            // 1) The chord must not cross the outer corridor curve, and its
            // midpoint must lie inside it.
            if (SegmentCrossesCurve(outer, line, ae, bs, tol)) return false;
            // A midpoint that is Coincident with the outer curve within tol is rejected, not
            // treated as inside.
            if (outer.Contains(mid, Plane.WorldXY, tol) != PointContainment.Inside)
                return false;

            // 2) Islands: the chord must not cross any island corridor curve,
            // and its midpoint must lie outside each of them.
            for (int i = 1; i < corridor.Count; i++) {
                var island = corridor[i];
                if (SegmentCrossesCurve(island, line, ae, bs, tol)) return false;
                // Only a strict Outside passes; a midpoint lying on the island curve fails.
                if (island.Contains(mid, Plane.WorldXY, tol) != PointContainment.Outside)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Build a single Rhino PolyCurve from an ordered loop chain. Each
        /// adjacent loop pair is connected by a STRAIGHT LINE segment before
        /// concatenation — IsSafeDepthLink already validated that the line
        /// stays inside the corridor.
        /// </summary>
        private static PolyCurve? BuildChainPolyCurve(List<Curve> chain, double tol) {
            var pc = new PolyCurve();
            Point3d? prevEnd = null;
            foreach (var loop in chain) {
                if (prevEnd.HasValue) {
                    Point3d thisStart = loop.PointAtStart;
                    // Gaps no longer than tol get no connector, which avoids appending a
                    // near-zero-length line.
                    if (prevEnd.Value.DistanceTo(thisStart) > tol) {
                        if (!pc.Append(new Line(prevEnd.Value, thisStart))) return null;
                    }
                }
                foreach (var seg in loop.DuplicateSegments()) {
                    if (!pc.Append(seg)) return null;
                }
                prevEnd = loop.PointAtEnd;
            }
            // An empty PolyCurve returns null, which sends the caller to the separate-loops
            // fallback.
            return pc.SegmentCount > 0 ? pc : null;
        }

        /// <summary>
        /// True when the straight segment A-B crosses the curve at one or more
        /// points away from the line's endpoints. Intersections within
        /// 10 × tol of A or B are ignored.
        /// </summary>
        private static bool SegmentCrossesCurve(
            Curve curve, Line line, Point3d a, Point3d b, double tol) {

            using var lc = new LineCurve(line);
            CurveIntersections? cx = Intersection.CurveCurve(curve, lc, tol, tol);
            if (cx == null) return false;
            // With tol = 0.01, hits within 0.1 of A or B are ignored. Loop ends may lie on or near
            // a corridor curve, and such touches must not count as crossings.
            double endpointGap = tol * 10.0;
            foreach (IntersectionEvent ex in cx) {
                // PointB lies on the second curve passed, here the link line.
                Point3d p = ex.PointB;
                if (p.DistanceTo(a) <= endpointGap || p.DistanceTo(b) <= endpointGap) continue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Offset a closed curve by `dist` perpendicular and return the
        /// offset that is BOTH closed AND whose abs-area DELTA from the
        /// input has the requested sign (negative for inward, positive
        /// for outward). Rhino's Curve.Offset does not guarantee the
        /// side, so we try both signs and return whichever matches the
        /// requested area behaviour.
        /// </summary>
        private static Curve? OffsetClosed(Curve c, double dist, bool inward, double tol) {
            if (c == null || !c.IsClosed) return null;

            double inputArea = ClosedArea(c);
            // Zero also means the area computation failed, so an unverifiable input yields no
            // offset.
            if (inputArea <= 0) return null;

            // Both signs are tried in order, and the first closed candidate whose area moved the
            // requested way wins.
            foreach (double sign in new[] { dist, -dist }) {
                Curve?[]? result = c.Offset(
                    Plane.WorldXY,
                    sign,
                    tol,
                    CurveOffsetCornerStyle.Sharp);
                // An offset that splits into several pieces, or none, is rejected for this sign.
                if (result == null || result.Length != 1) continue;
                var cand = result[0];
                if (cand == null || !cand.IsClosed) continue;
                double aC = ClosedArea(cand);
                if (aC <= 0) continue;
                bool match = inward ? aC < inputArea : aC > inputArea;
                if (match) return cand;
            }
            return null;
        }

        /// <summary>
        /// Closed-curve absolute area in WorldXY. Returns 0 on any failure —
        /// callers treat 0 as "could not verify closure/area", not "tiny region".
        /// </summary>
        private static double ClosedArea(Curve c) {
            AreaMassProperties? amp = AreaMassProperties.Compute(c);
            return amp?.Area ?? 0.0;
        }
    }
}
