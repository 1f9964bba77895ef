/*
 * Splits a set of closed loops into regions, each with one outer loop and its islands, using
 * planar containment from CurveContainment.IsOuterThan. A loop with no container becomes an outer,
 * and each contained loop is attached to one of the outers that contains it. Every returned curve
 * is a duplicate oriented CCW for outers and CW for islands.
 */
using Rhino.Geometry;
using System.Collections.Generic;

namespace ELVOVEX.Libs
{
	public static class PocketRegionGrouping
	{
		/// <summary>
		/// 플래너 포함 관계 기반으로 closed loop 그룹화. 부모 = 자신을 포함하는 최외곽 루프.
		/// 부모 없는 = outer foot, 그 아래 자식은 직계 walls & currents. 레벨/방향/단일성 가정 없음.
		/// outer는 CCW, 자식은 CW orientation으로 맞춘다.
		/// </summary>
		public static List<RegionGroup> GroupByContainment(IReadOnlyList<Curve> loops, Plane plane, double tol)
		{
			var result = new List<RegionGroup>();
			if (loops == null || loops.Count == 0)
				return result;

			int n = loops.Count;
			// containerCount[i] is the number of loops that IsOuterThan reports as lying outside
			// loop i. It is 0 exactly for outers.
			int[] containerCount = new int[n];
			List<int>[] containers = new List<int>[n];
			for (int i = 0; i < n; i++)
			{
				containers[i] = new List<int>();
				for (int j = 0; j < n; j++)
				{
					if (i == j) continue;
					if (CurveContainment.IsOuterThan(loops[j], loops[i], plane, tol))
						containers[i].Add(j);
				}
				containerCount[i] = containers[i].Count;
			}

			var outers = new List<int>();
			for (int i = 0; i < n; i++)
				if (containerCount[i] == 0) outers.Add(i);

			var childrenOf = new Dictionary<int, List<Curve>>();
			foreach (int outer in outers)
				childrenOf[outer] = new List<Curve>();

			for (int i = 0; i < n; i++)
			{
				if (containerCount[i] == 0)
					continue;

				int bestParent = -1;
				int bestParentContainerCount = -1;
				// Only outers are keys in childrenOf, and every outer has containerCount 0. So the
				// first outer in containers[i], which is the lowest index, always wins. A loop
				// inside an island is therefore attached to the same outer as another island.
				foreach (int cand in containers[i])
				{
					if (!childrenOf.ContainsKey(cand))
						continue;
					int candCount = containerCount[cand];
					if (candCount > bestParentContainerCount)
					{
						bestParentContainerCount = candCount;
						bestParent = cand;
					}
				}
				// A loop whose containers include no outer is left out of every group.
				if (bestParent < 0)
					continue;

				childrenOf[bestParent].Add(loops[i]);
			}

			foreach (int outerIdx in outers)
			{
				Curve outer = PrepareOriented(loops[outerIdx], plane, CurveOrientation.CounterClockwise);
				var islands = new List<Curve>();
				foreach (Curve island in childrenOf[outerIdx])
					islands.Add(PrepareOriented(island, plane, CurveOrientation.Clockwise));
				result.Add(new RegionGroup(outer, islands));
			}

			return result;
		}

		/// <summary>
		/// Open curves are duplicated unchanged, because orientation only applies to closed curves.
		/// </summary>
		private static Curve PrepareOriented(Curve curve, Plane plane, CurveOrientation desired)
		{
			var dup = curve.DuplicateCurve();
			if (dup.IsClosed && dup.ClosedCurveOrientation(plane) != desired)
				dup.Reverse();
			return dup;
		}

		public readonly struct RegionGroup
		{
			public RegionGroup(Curve outer, List<Curve> islands)
			{
				Outer = outer;
				Islands = islands;
			}

			public Curve Outer { get; }
			public List<Curve> Islands { get; }
		}
	}
}
