/*
 * Builds the per-layer 2D regions that stock slicing cuts. BuildLayerZsTopDown gives descending Z
 * levels. AccumulateTopDown carries a growing union of excluded regions down those layers and
 * subtracts it from each layer's stock section. ComputeExcludedAccumForRangeAbove seeds that union
 * from layers above a range, while ComputeLayerCut subtracts a single layer's finished section,
 * expanded by the allowance. BuildAreaClearPaths turns a cut region into inward offset loops
 * ordered by level.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// StockSlice 用の層ごとの断面計算補助関数。
    ///
    /// 各層のストック断面から、完成断面（仕上げ代ぶん外向きにオフセットしたもの）と
    /// 上の層までに累積した除外対象を差し引いて、その層の切除対象断面を求める。
    /// 平面図上の2D断面ループを扱い、単位換算は行わない（単位は呼出し元と同じ）。
    /// </summary>
    public static class StockLayerRegion
    {
        /// <summary>
        /// Argument order does not matter, because top and bottom are taken by max and min. Equal
        /// values give one level, and a non-positive step gives just top and bottom. Top 10, bottom
        /// 0 and step 3 give 10, 7, 4, 1, 0; with step 5 they give 10, 5, 0.
        /// </summary>
        public static List<double> BuildLayerZsTopDown(double topLocalZ, double bottomLocalZ, double zStep)
        {
            List<double> zs = new List<double>();
            double top = Math.Max(topLocalZ, bottomLocalZ);
            double bottom = Math.Min(topLocalZ, bottomLocalZ);
            if (top - bottom <= 1e-9)
            {
                zs.Add(top);
                return zs;
            }
            if (zStep <= 1e-9) { zs.Add(top); zs.Add(bottom); return zs; }
            double z = top;
            // The 1e-9 slack stops a level from landing on the bottom through rounding, such as
            // one 1e-12 above it. The bottom itself is appended next.
            while (z > bottom + 1e-9)
            {
                zs.Add(z);
                z -= zStep;
            }
            if (zs.Count == 0 || zs[zs.Count - 1] > bottom + 1e-9) zs.Add(bottom);
            return zs;
        }

        /// <summary>
        /// ストック断面から完成断面（仕上げ代ぶん外向きオフセット）を差し引いた層の切除対象断面。
        /// </summary>
        public static List<Curve> ComputeLayerCut(
            IReadOnlyList<Curve> stockLoops,
            IReadOnlyList<Curve> finishedLoops,
            double finishAllowance,
            double tol)
        {
            // Empty stock leaves nothing to cut, and with no finished section the whole stock
            // section is returned as copies.
            if (stockLoops == null || stockLoops.Count == 0) return new List<Curve>();
            if (finishedLoops == null || finishedLoops.Count == 0) return CloneAll(stockLoops);

            // Allowances of 1e-9 or less are treated as zero, and the finished loops are copied
            // unchanged.
            List<Curve> subtractors = finishAllowance > 1e-9
                ? OffsetOutward(finishedLoops, finishAllowance, tol)
                : CloneAll(finishedLoops);

            Curve[] subArr = ToArray(subtractors);
            List<Curve> result = new List<Curve>();
            foreach (Curve s in stockLoops)
            {
                // Each stock loop is differenced against all subtractors at once. An empty result
                // is logged, and that loop then contributes nothing to the cut.
                Curve[] parts = Curve.CreateBooleanDifference(s, subArr, tol);
                if (parts != null && parts.Length > 0)
                {
                    result.AddRange(parts);
                }
                else if (Log.IsCategoryEnabled(LogCategory.CmdPocket))
                {
                    Log.DebugRaw(LogCategory.CmdPocket,
                        $"ComputeLayerCut: CreateBooleanDifference が空を返しました（完成断面が覆い尽くしたか、ブーリアン縮退の可能性）。subtractors数={subArr.Length}");
                }
            }
            return result;
        }

        /// <summary>
        /// 上から下への累積 Union（初期除外対象・スキャン断面なし）。
        /// </summary>
        public static List<List<Curve>> AccumulateTopDown(
            IReadOnlyList<List<Curve>> stockLoops,
            IReadOnlyList<List<Curve>> perLayerFinished,
            double tol)
            => AccumulateTopDown(stockLoops, perLayerFinished, null, tol);

        /// <summary>
        /// 上から下への累積 Union。
        /// initialExcludedAccum を渡すと、除外対象の初期値として使われる。
        /// </summary>
        public static List<List<Curve>> AccumulateTopDown(
            IReadOnlyList<List<Curve>> stockLoops,
            IReadOnlyList<List<Curve>> perLayerFinished,
            IReadOnlyList<Curve> initialExcludedAccum,
            double tol)
            => AccumulateTopDown(stockLoops, perLayerFinished, initialExcludedAccum, null, tol);

        /// <summary>
        /// 上から下への累積 Union。
        /// perLayerScanBetween[k] は層 k の切削前に除外対象へ加えるスキャン断面（無い層は null）。
        /// 各層のストック断面から、その層までに累積した除外対象を差し引く。
        /// </summary>
        public static List<List<Curve>> AccumulateTopDown(
            IReadOnlyList<List<Curve>> stockLoops,
            IReadOnlyList<List<Curve>> perLayerFinished,
            IReadOnlyList<Curve> initialExcludedAccum,
            IReadOnlyList<List<List<Curve>>> perLayerScanBetween,
            double tol)
        {
            // Has one entry per stock layer at the same index k, including empty entries, so
            // callers can index by layer.
            List<List<Curve>> result = new List<List<Curve>>(stockLoops.Count);
            // This union only grows across iterations, so a region excluded on one layer stays
            // excluded on every layer below it.
            List<Curve> accum = initialExcludedAccum != null
                ? CloneAll(initialExcludedAccum)
                : new List<Curve>();

            for (int k = 0; k < stockLoops.Count; k++)
            {
                // 層kの切削前のスキャン断面を先に除外対象へ加える
                List<List<Curve>> scans = perLayerScanBetween != null && k < perLayerScanBetween.Count
                    ? perLayerScanBetween[k] : null;
                // The scans for layer k are merged before its finished section, and both are
                // merged before layer k is subtracted.
                if (scans != null)
                {
                    foreach (List<Curve> scanK in scans)
                        accum = UnionInto(accum, scanK, tol, $"層{k}直前の仮スキャン");
                }

                List<Curve> finishedK = perLayerFinished != null && k < perLayerFinished.Count
                    ? perLayerFinished[k] : null;
                // Layer k's own finished section is excluded from layer k and from all lower
                // layers. A finished area on layer 0 is therefore still left uncut on layer 3,
                // even where layer 3's finished section is smaller.
                if (finishedK != null && finishedK.Count > 0)
                    accum = UnionInto(accum, finishedK, tol, $"層{k}");

                // An empty list keeps the index alignment for layers that have no stock.
                if (stockLoops[k] == null || stockLoops[k].Count == 0)
                {
                    result.Add(new List<Curve>());
                    continue;
                }
                // With nothing excluded yet, the whole stock section is cut, so copies are
                // returned.
                if (accum.Count == 0)
                {
                    result.Add(CloneAll(stockLoops[k]));
                    continue;
                }

                Curve[] subArr2 = ToArray(accum);
                List<Curve> r = new List<Curve>();
                foreach (Curve s in stockLoops[k])
                {
                    // perLayerFinished is used as given, without the allowance offset that
                    // ComputeLayerCut applies. Loops whose difference is empty are dropped
                    // silently.
                    Curve[] parts = Curve.CreateBooleanDifference(s, subArr2, tol);
                    if (parts != null && parts.Length > 0) r.AddRange(parts);
                }
                result.Add(r);
            }
            return result;
        }

        /// <summary>
        /// Returns accum itself for an empty addition and a copy of the addition when accum is
        /// empty. Otherwise it returns the boolean union of both. If the union fails, it falls back
        /// to the plain concatenation, which holds the addition's own curve instances and may
        /// contain overlapping loops.
        /// </summary>
        private static List<Curve> UnionInto(List<Curve> accum, IReadOnlyList<Curve> addition, double tol, string logContext)
        {
            if (addition == null || addition.Count == 0) return accum;
            if (accum.Count == 0) return CloneAll(addition);

            // A new list, so the caller's accum list is not mutated.
            List<Curve> merged = new List<Curve>(accum);
            merged.AddRange(addition);
            Curve[] unionParts = Curve.CreateBooleanUnion(ToArray(merged), tol);
            if (unionParts != null && unionParts.Length > 0)
                return new List<Curve>(unionParts);

            // Union に失敗した場合は結合前のループをそのまま返す
            if (Log.IsCategoryEnabled(LogCategory.CmdPocket))
                Log.WarnRaw(LogCategory.CmdPocket,
                    $"AccumulateTopDown: {logContext}でCreateBooleanUnionが失敗/空。mergedへフォールバック（重複ループの可能性あり）。merged数={merged.Count}");
            return merged;
        }

        /// <summary>
        /// 範囲より上の層の完成断面をすべて Union して、除外対象の初期値を求める。
        /// </summary>
        public static List<Curve> ComputeExcludedAccumForRangeAbove(
            IReadOnlyList<List<Curve>> perLayerFinishedAboveRange,
            double tol)
        {
            // Unions the finished sections of every layer above the range into one set; a null
            // list gives an empty set.
            List<Curve> accum = new List<Curve>();
            if (perLayerFinishedAboveRange == null) return accum;
            foreach (List<Curve> finished in perLayerFinishedAboveRange)
                accum = UnionInto(accum, finished, tol, "ComputeExcludedAccumForRangeAbove");
            return accum;
        }

        /// <summary>
        /// 領域ループを内側へ繰り返しオフセットして、レベル順に並べた領域加工パスを作る。
        /// </summary>
        public static List<Curve> BuildAreaClearPaths(
            IReadOnlyList<Curve> regionLoops,
            double offsetDistance,
            double initialGap,
            int maxCount,
            double tol)
        {
            // An empty input or a non-positive offset distance yields no paths.
            List<Curve> result = new List<Curve>();
            if (regionLoops == null || regionLoops.Count == 0 || offsetDistance <= 1e-9)
                return result;

            List<Curve> startCurves = new List<Curve>(regionLoops.Count);
            foreach (Curve c in regionLoops)
                startCurves.Add(c.DuplicateCurve());
            // The loops are copied first, so normalizing orientation and dividing arcs leave the
            // caller's curves untouched.
            StockSliceEngine.NormalizeOrientation(startCurves, tol);

            List<CVPolyline> polys = new List<CVPolyline>();
            try
            {
                foreach (Curve c in startCurves)
                {
                    Curve bc = CVPolylineRhinoUtils.DivideArc_LessThan90(c);
                    polys.Add(CVPolylineRhinoUtils.CreateCVPolylineFromCurve(null, bc, RhUtils.ToolPathCalcLayerId));
                }

                // Each offset result carries a Level. Sorting by Level outputs the paths level by
                // level, but List.Sort is unstable, so the order within one level is not kept.
                List<CVPolylineOffsetRepeatResult> offsets = CVPolyline.OffsetRepeatWithLevel(
                    polys, offsetDistance, maxCount, initialGap);
                try
                {
                    offsets.Sort((a, b) => a.Level.CompareTo(b.Level));

                    foreach (var o in offsets)
                    {
                        // A polyline that cannot be converted back to a Rhino curve is skipped.
                        Curve raw = CVPolylineRhinoUtils.NewRhCurveFromPolyline(o.Polyline);
                        if (raw != null) result.Add(raw);
                    }
                }
                finally
                {
                    // The offset polylines are IDisposable and are not returned, so they are
                    // released even if conversion throws. The outer finally then releases the
                    // input polylines.
                    foreach (var o in offsets) o.Polyline.Dispose();
                }
            }
            finally
            {
                foreach (CVPolyline p in polys) p.Dispose();
            }

            return result;
        }

        /// <summary>
        /// 完成断面を仕上げ代ぶん外向きにオフセットする。仕上げ代がない場合は複製を返す。
        /// </summary>
        public static List<Curve> ExpandFinishedOutward(
            IReadOnlyList<Curve> finishedLoops,
            double finishAllowance,
            double tol)
        {
            // A null or empty input gives an empty list. Otherwise it behaves as in
            // ComputeLayerCut.
            if (finishedLoops == null || finishedLoops.Count == 0) return new List<Curve>();
            return finishAllowance > 1e-9
                ? OffsetOutward(finishedLoops, finishAllowance, tol)
                : CloneAll(finishedLoops);
        }

        /// <summary>
        /// 各ループを面積が増える側（外向き）にオフセットする。
        /// 失敗時は元ループの複製を使う。
        /// </summary>
        private static List<Curve> OffsetOutward(IReadOnlyList<Curve> loops, double distance, double tol)
        {
            List<Curve> result = new List<Curve>();
            foreach (Curve c in loops)
            {
                // Clockwise orientation in WorldXY is used only to tag the log message as a hole.
                bool wasHole = c.ClosedCurveOrientation(Plane.WorldXY) == CurveOrientation.Clockwise;
                // Null means neither offset direction produced a larger closed loop. A copy of the
                // original loop is then used instead.
                Curve offsetOutward = OffsetClosedOutward(c, distance, tol);
                if (offsetOutward == null && Log.IsCategoryEnabled(LogCategory.CmdPocket))
                    Log.WarnRaw(LogCategory.CmdPocket,
                        $"ExpandFinishedOutward: 完成断面ループのオフセットに失敗（両方向とも面積増の結果なし）。元ループのまま使用。穴(CW)判定={wasHole}, distance={distance}");
                else if (wasHole && Log.IsCategoryEnabled(LogCategory.CmdPocket))
                {
                    Log.DebugRaw(LogCategory.CmdPocket,
                        $"ExpandFinishedOutward: 穴(CW)ループを外向きオフセットしました（穴が広がる方向。既知の未確証課題の追跡用ログ）。distance={distance}");
                }
                result.Add(offsetOutward ?? c.DuplicateCurve());
            }
            return result;
        }

        private static Curve OffsetClosedOutward(Curve loop, double distance, double tol)
        {
            // Offsets by both +distance and −distance, because which sign grows the loop depends
            // on its orientation. It keeps the closed piece with the largest area that beats the
            // original. For a 10 × 10 square of area 100 at distance 1, the two sides give 144 and
            // 64, so the 12 × 12 loop wins; sharp corners keep that area exact.
            double area0 = SignedArea(loop);
            Curve best = null;
            double bestArea = double.NegativeInfinity;
            foreach (double sign in new[] { 1.0, -1.0 })
            {
                Curve[] parts = loop.Offset(Plane.WorldXY, sign * distance, tol, CurveOffsetCornerStyle.Sharp);
                if (parts == null) continue;
                foreach (Curve p in parts)
                {
                    if (p == null || !p.IsClosed) continue;
                    double a = Math.Abs(SignedArea(p));
                    // 向きに依存せず、面積が増える側を採用する
                    if (a > Math.Abs(area0) && a > bestArea)
                    {
                        bestArea = a;
                        best = p;
                    }
                }
            }
            return best;
        }

        private static double SignedArea(Curve closed)
        {
            // When area properties cannot be computed, the value is 0, so any closed offset with
            // positive area will count as larger.
            AreaMassProperties amp = AreaMassProperties.Compute(closed);
            return amp != null ? amp.Area : 0.0;
        }

        private static List<Curve> CloneAll(IReadOnlyList<Curve> curves)
        {
            List<Curve> result = new List<Curve>(curves.Count);
            foreach (Curve c in curves) result.Add(c.DuplicateCurve());
            return result;
        }

        /// <summary>
        /// Copies the references into an array for the Rhino boolean calls, which take Curve[].
        /// </summary>
        private static Curve[] ToArray(IReadOnlyList<Curve> curves)
        {
            Curve[] arr = new Curve[curves.Count];
            for (int i = 0; i < curves.Count; i++) arr[i] = curves[i];
            return arr;
        }
    }
}
