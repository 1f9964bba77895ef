// Managed wrapper over the native cavalier_contours_ffi polyline library (CallNormalFFI), written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// ポリライン頂点（X, Y, 次の頂点までの円弧の Bulge）
    /// </summary>
    public struct CVPoint
    {
        public double X;
        public double Y;
        public double Bg;

        public CVPoint(double x, double y, double bg)
        {
            X = x;
            Y = y;
            Bg = bg;
        }

        public override string ToString() => $"X={X}, Y={Y}, Bg={Bg}";
    }

    /// <summary>
    /// OffsetRepeatWithLevel の 1 輪郭：Level は 0 始まりのオフセット段、IsCcw は外形側（CCW）か島側（CW）か
    /// </summary>
    public sealed class CVPolylineOffsetRepeatResult
    {
        public CVPolyline Polyline { get; }
        public int Level { get; }
        public bool IsCcw { get; }

        public CVPolylineOffsetRepeatResult(CVPolyline polyline, int level, bool isCcw)
        {
            Polyline = polyline;
            Level = level;
            IsCcw = isCcw;
        }
    }

    /// <summary>
    /// cavalier_contours_ffi のポリライン（CallNormalFFI 経由）。正のオフセットは進行方向の左側（CCW は内側、CW は外側）。
    /// </summary>
    public sealed class CVPolyline : IDisposable
    {
        /// <summary>
        /// Operation codes passed to cavc_pline_boolean. OpOr merges overlapping islands and OpNot
        /// subtracts an island from an outline piece in OffsetShape.
        /// </summary>
        const uint OpOr = 0, OpNot = 2;
        /// <summary>
        /// Native polyline handle owned by this instance. Dispose frees it, or the finalizer does
        /// if Dispose was never called.
        /// </summary>
        IntPtr _pline;

        public List<CVPoint> Points { get; }

        public CVPolyline(List<CVPoint> points, bool closed)
        {
            // Points is a managed copy taken at construction. Editing it later does not change the
            // native polyline.
            Points = new List<CVPoint>(points);
            var v = Points.Select(p => new CavcVertex { X = p.X, Y = p.Y, Bulge = p.Bg }).ToArray();
            // Each vertex's Bg becomes the bulge of the segment to the next vertex. A nonzero
            // native return code raises an exception through Check.
            Check(CallNormalFFI.cavc_pline_create(v, (uint)v.Length, (byte)(closed ? 1 : 0), out _pline));
        }

        // 所有権を受け取る（native のポリラインを包む）
        CVPolyline(IntPtr pline)
        {
            // The handle is adopted as is, so the caller must not free it. Points is filled by
            // reading the vertices back from native memory.
            _pline = pline;
            Check(CallNormalFFI.cavc_pline_get_vertex_count(pline, out uint n));
            var v = new CavcVertex[n];
            // The data call is skipped for an empty polyline, which leaves Points empty.
            if (n > 0) Check(CallNormalFFI.cavc_pline_get_vertex_data(pline, v));
            Points = v.Select(x => new CVPoint(x.X, x.Y, x.Bulge)).ToList();
        }

        public double Area
        {
            get { Check(CallNormalFFI.cavc_pline_eval_area(_pline, out double a)); return a; }
        }

        public double PathLength
        {
            get { Check(CallNormalFFI.cavc_pline_eval_path_length(_pline, out double l)); return l; }
        }

        public void Dispose()
        {
            CallNormalFFI.cavc_pline_f(_pline);
            _pline = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        ~CVPolyline()
        {
            if (_pline != IntPtr.Zero)
                CallNormalFFI.cavc_pline_f(_pline);
        }

        /// <summary>
        /// 外形（CCW）と島（CW）をまとめて 1 回オフセットする。Item1 = CCW の輪郭、Item2 = CW の輪郭（残った島）。
        /// </summary>
        public static (List<CVPolyline> Ccw, List<CVPolyline> Cw) OffsetOnce(List<CVPolyline> loops, double distance)
        {
            // Each returned native handle is wrapped, so the caller owns the results and releases
            // them through Dispose.
            var (pieces, holes) = OffsetShape(loops, distance);
            return (pieces.Select(p => new CVPolyline(p)).ToList(), holes.Select(p => new CVPolyline(p)).ToList());
        }

        /// <summary>
        /// 内側へ initialGap + distance*(k+1)（k = 0..count-1）でオフセットを繰り返し、各段の輪郭を段番号 k と向き付きで返す。
        /// 何も残らなくなった段で止める。
        /// </summary>
        public static List<CVPolylineOffsetRepeatResult> OffsetRepeatWithLevel(List<CVPolyline> loops, double distance, int count, double initialGap)
        {
            var result = new List<CVPolylineOffsetRepeatResult>();
            for (int k = 0; k < count; k++)
            {
                // Each level offsets the original loops, not the previous level's result. With
                // initialGap 1 and distance 2, levels 0, 1 and 2 use offsets 3, 5 and 7.
                var (pieces, holes) = OffsetShape(loops, initialGap + distance * (k + 1));
                // The first level that yields neither an outline nor a hole ends the loop, even if
                // count would allow more levels.
                if (pieces.Count == 0 && holes.Count == 0)
                    break;
                result.AddRange(pieces.Select(p => new CVPolylineOffsetRepeatResult(new CVPolyline(p), k, true)));
                result.AddRange(holes.Select(p => new CVPolylineOffsetRepeatResult(new CVPolyline(p), k, false)));
            }
            return result;
        }

        // 外形を d だけ縮め、島を d だけ広げ（CCW に反転して和集合）、外形から差し引く。戻り値は native ハンドル。
        static (List<IntPtr> Pieces, List<IntPtr> Holes) OffsetShape(List<CVPolyline> loops, double d)
        {
            var pieces = new List<IntPtr>();
            var islands = new List<IntPtr>();
            foreach (CVPolyline l in loops)
            {
                // Loops with fewer than two points take no part in the offset.
                if (l.Points.Count < 2)
                    continue;
                // A positive area marks a counter-clockwise outline. Every other loop is treated
                // as an island.
                bool outer = l.Area > 0;
                foreach (IntPtr p in ParallelOffset(l._pline, d))
                {
                    if (outer)
                    {
                        // An outline offset is kept as a piece only if it is closed,
                        // counter-clockwise and larger than 1e-6 in area. Anything else is freed.
                        Keep(pieces, p, true);
                        continue;
                    }
                    // The island offset is turned counter-clockwise so it can pass the same Keep
                    // test and be unioned with the other islands.
                    Check(CallNormalFFI.cavc_pline_invert_direction(p));
                    if (!Keep(null, p, true))
                        continue;
                    // 重なる島同士を和集合にまとめる
                    IntPtr cur = p;
                    // A union with exactly one positive result means the two islands overlapped.
                    // Both inputs are freed and the merged island replaces cur. Setting i to -1
                    // restarts the scan at 0, because the larger shape may now touch islands
                    // already checked. Otherwise the union results are freed and the islands stay
                    // separate.
                    for (int i = 0; i < islands.Count; i++)
                    {
                        var (pos, neg) = Boolean(islands[i], cur, OpOr);
                        neg.ForEach(CallNormalFFI.cavc_pline_f);
                        if (pos.Count == 1)
                        {
                            CallNormalFFI.cavc_pline_f(islands[i]);
                            CallNormalFFI.cavc_pline_f(cur);
                            islands.RemoveAt(i);
                            cur = pos[0];
                            i = -1;
                        }
                        else
                            pos.ForEach(CallNormalFFI.cavc_pline_f);
                    }
                    islands.Add(cur);
                }
            }

            // Each merged island is subtracted from every current piece. Positive results become
            // the next pieces. Clockwise negative results, which appear when an island lies inside
            // a piece, are collected as holes.
            var holes = new List<IntPtr>();
            foreach (IntPtr island in islands)
            {
                var next = new List<IntPtr>();
                foreach (IntPtr piece in pieces)
                {
                    var (pos, neg) = Boolean(piece, island, OpNot);
                    // The piece is freed right after its subtraction, because next replaces pieces
                    // entirely.
                    CallNormalFFI.cavc_pline_f(piece);
                    pos.ForEach(p => Keep(next, p, true));
                    neg.ForEach(p => Keep(holes, p, false));
                }
                pieces = next;
                CallNormalFFI.cavc_pline_f(island);
            }
            return (pieces, holes);
        }

        // 向きが合い面積のある閉じた輪郭だけを list に残す（不要なものは解放）
        static bool Keep(List<IntPtr> list, IntPtr p, bool ccw)
        {
            Check(CallNormalFFI.cavc_pline_get_is_closed(p, out byte closed));
            Check(CallNormalFFI.cavc_pline_eval_area(p, out double a));
            // Example: a closed loop with area -0.5 passes only when ccw is false, and one with
            // area 1e-7 passes in neither case.
            bool ok = closed != 0 && (ccw ? a > 1e-6 : a < -1e-6);
            if (!ok)
                CallNormalFFI.cavc_pline_f(p);
            else
                list?.Add(p);
            return ok;
        }

        static List<IntPtr> ParallelOffset(IntPtr pline, double d)
        {
            // IntPtr.Zero passes no options to the native offset.
            Check(CallNormalFFI.cavc_pline_parallel_offset(pline, d, IntPtr.Zero, out IntPtr list));
            return TakeAll(list);
        }

        static (List<IntPtr> Pos, List<IntPtr> Neg) Boolean(IntPtr a, IntPtr b, uint op)
        {
            Check(CallNormalFFI.cavc_pline_boolean(a, b, op, IntPtr.Zero, out IntPtr pos, out IntPtr neg));
            return (TakeAll(pos), TakeAll(neg));
        }

        static List<IntPtr> TakeAll(IntPtr list)
        {
            var result = new List<IntPtr>();
            Check(CallNormalFFI.cavc_plinelist_get_count(list, out uint n));
            for (uint i = 0; i < n; i++)
            {
                // Index 0 is taken n times, each take moving the first remaining polyline out of
                // the list to the caller. The emptied list is then freed.
                Check(CallNormalFFI.cavc_plinelist_take(list, 0, out IntPtr p));
                result.Add(p);
            }
            CallNormalFFI.cavc_plinelist_f(list);
            return result;
        }

        static void Check(int rc)
        {
            // Any nonzero native return code becomes an InvalidOperationException that carries the
            // code.
            if (rc != 0)
                throw new InvalidOperationException($"cavalier_contours_ffi error {rc}");
        }
    }
}
