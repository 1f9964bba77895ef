using System;
using System.Collections.Generic;

namespace ELVOVEX.Libs {
	/// <summary>
	/// 軌跡曲線に沿った弧長区間を走査し、送り倍率の切替イベントを組み立てる純計算。
	/// 曲線の分類は呼び出し側が渡す <c>classify</c> デリゲートで行うため、本クラスは曲線に依存せず単体テスト可能。
	/// </summary>
	public static class FeedRegionPlanner {
		/// <summary>
		/// 境界アーク長（<c>knotCoord - blendLength</c>・<c>knotCoord</c>・<c>knotCoord + blendLength</c>）を列挙して返す。
		/// 重複チェックはせず、ノットの順に並べる。
		/// </summary>
		/// <param name="knotCoords">境界点のアーク長。</param>
		/// <param name="blendLength">ブレンド幅。1e-9 以下なら境界アーク長はノット位置のみ。</param>
		/// <returns>境界アーク長のリスト（入力が空ならば空）。</returns>
		public static List<double> BoundaryArcLengths(IEnumerable<double> knotCoords, double blendLength) {
			var list = new List<double>();
			foreach (var kc in knotCoords) {
				// Knots {10, 20} with blend 2 give {8, 10, 12, 18, 20, 22}. The values may overlap
				// or fall outside the contour, and MergeBoundaryArcLengths filters them.
				if (blendLength > 1e-9) list.Add(kc - blendLength);
				list.Add(kc);
				if (blendLength > 1e-9) list.Add(kc + blendLength);
			}
			return list;
		}

		/// <summary>
		/// バーテックス終端アーク長列に境界アーク長を挿入した分割点のリストを返す。
		/// 既存の点と <paramref name="tol"/> 以内で重なる境界や、両端から <paramref name="tol"/> 以内にある境界は挿入しない。
		/// </summary>
		/// <param name="vertexArcLengths">バーテックス終端アーク長の昇順リスト（末端は輪郭終端）。長さ 2 未満ならそのまま返す。</param>
		/// <param name="boundaries"><see cref="BoundaryArcLengths"/> の出力。</param>
		/// <param name="tol">端帯判定・重複判定の許容誤差。</param>
		/// <returns>境界込みの昇順分割アーク長リスト。</returns>
		public static List<double> MergeBoundaryArcLengths(IReadOnlyList<double> vertexArcLengths, IEnumerable<double> boundaries, double tol) {
			var merged = new List<double>(vertexArcLengths);
			if (merged.Count < 2) return merged;

			var start = merged[0];
			var end = merged[merged.Count - 1];
			var sorted = new List<double>(boundaries);
			sorted.Sort();

			foreach (var b in sorted) {
				// Boundaries within tol of either end are dropped, so the first and last arc
				// lengths are never duplicated.
				if (b <= start + tol || b >= end - tol) continue;

				var idx = merged.BinarySearch(b);
				// BinarySearch needs merged to be ascending. That holds only if vertexArcLengths
				// is ascending, and each insert at ~idx keeps the order.
				if (idx >= 0) continue;
				var insertAt = ~idx;
				var nearPrev = insertAt > 0 && b - merged[insertAt - 1] <= tol;
				var nearNext = insertAt < merged.Count && merged[insertAt] - b <= tol;
				// With merged {0, 5, 10} and tol 0.1, b = 5.05 is skipped and b = 7 is inserted at
				// index 2.
				if (nearPrev || nearNext) continue;

				merged.Insert(insertAt, b);
			}

			return merged;
		}

		/// <summary>
		/// 送り倍率の切替イベント列を構築する。
		/// 隣接する点の中間アーク長でリージョンを判定し（Blend→<paramref name="blendPercent"/>、
		/// Transition→<paramref name="transitionPercent"/>、それ以外→100）、
		/// 開始時の送り倍率（<paramref name="initialPercent"/>）から始めて
		/// 実質変化点のみを積む（直前と同じ倍率は出力しない）。
		/// Blend・Transition の倍率がともに 100 なら空を返す。
		/// </summary>
		/// <param name="pointArcLengths">AxisPosList 点 i ↔ アーク長。</param>
		/// <param name="classify">弧長 → リージョン種別。</param>
		/// <param name="blendPercent">Blend 区間の送り倍率(1..100の範囲外は<see cref="ClampPercent"/>で丸められる)。</param>
		/// <param name="transitionPercent">Transition 区間の送り倍率(1..100の範囲外は<see cref="ClampPercent"/>で丸められる)。</param>
		/// <param name="initialPercent">開始時点の送り倍率。</param>
		/// <returns>送り倍率が変わる点のリスト。</returns>
		public static List<FeedPercentChange> BuildFeedChanges(
				IReadOnlyList<double> pointArcLengths, System.Func<double, NormalChangeRegion> classify,
				int blendPercent, int transitionPercent, int initialPercent = 100) {
			var result = new List<FeedPercentChange>();
			var bp = ClampPercent(blendPercent);
			var tp = ClampPercent(transitionPercent);
			// When both percents are 100 no events are produced, even if initialPercent differs
			// from 100.
			if (bp == 100 && tp == 100) return result;

			// An event is emitted for the first segment only when its percent differs from the
			// clamped initial value.
			var lastPercent = ClampPercent(initialPercent);
			for (var i = 1; i < pointArcLengths.Count; i++) {     // AxisPosList 点境界の中間区画（指令ステップの近似）ごとに分類する
				// Points at arc lengths 0 and 4 are classified at 2. Event index i then applies to
				// the segment ending at point i.
				double arcMid = 0.5 * (pointArcLengths[i - 1] + pointArcLengths[i]);
				var percent = classify(arcMid) switch {
					NormalChangeRegion.Blend => bp,
					NormalChangeRegion.Transition => tp,
					_ => 100,
				};
				if (percent != lastPercent) {
					result.Add(new FeedPercentChange(i, percent));
					lastPercent = percent;
				}
			}
			return result;
		}

		/// <summary>末端アプローチ専用の先出し送り倍率を返す。Blend 領域内なら <paramref name="blendPercent"/>、それ以外は 100。
		/// </summary>
		/// <param name="classify">弧長 → リージョン種別。</param>
		/// <param name="arcLengthBeyondEnd">判定する弧長</param>
		/// <param name="blendPercent">Blend 領域の送り倍率</param>
		/// <seealso cref="BuildFeedChanges(IReadOnlyList{double}, System.Func{double, NormalChangeRegion}, int, int, int)"/>
		public static int LeadArcPercent(System.Func<double, NormalChangeRegion> classify, double arcLengthBeyondEnd, int blendPercent) {
			// Only Blend lowers the feed here. Transition returns 100.
			return (classify(arcLengthBeyondEnd) == NormalChangeRegion.Blend) ? ClampPercent(blendPercent) : 100;
		}

		/// <summary>
		/// 送り倍率を 1..100 の範囲にクランプする。
		/// </summary>
		/// <param name="percent">送り倍率</param>
		/// <returns>倍率値</returns>
		public static int ClampPercent(int percent) {
			// Zero or negative values become 1, and 150 becomes 100.
			return Math.Clamp(percent, 1, 100);
		}
	}
}
