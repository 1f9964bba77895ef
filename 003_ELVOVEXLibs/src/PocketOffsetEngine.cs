/*
 * Turns a pocket's outer boundary and its inner loops into an ordered list of machining curves.
 * The boundaries are converted to CVPolylines, optionally pre-offset, offset repeatedly by
 * CVPolyline.OffsetRepeatWithLevel, and converted back to Rhino curves tagged with offset level
 * and direction. Ordering builds a parent/child tree between curves one level apart that
 * CurveContainment.AreNested reports as nested, then walks it depth-first, emitting children
 * before parents and moving each closed curve's seam to the point nearest the previous curve's
 * end. The walk threads a shared current point and hasCurrent flag by ref, and stores tree links
 * in ParentIndex/ChildIndexes on the info objects. Diagnostics and optional JSON debug output are
 * derived after ordering.
 */
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELVOVEX.Libs
{
	public static class PocketOffsetEngine
	{
		/// <summary>
		/// GeneratePocketProcessCurves 함수는 2개 이상 입력된 커브들을 오프셋하고 오프셋 된 커브로 가공커브를 제작합니다.
		/// 오프셋된 각 커브위에 가공경로를 탐색하여 가공경로에 맞춰 커브를 정렬하고 방향을 조정해줍니다.
		/// </summary>
		/// <param name="ccwCurve">가공할 최외곽 커브</param>
		/// <param name="cwCurves">최외곽 커브 안에 있는 카운터 커브들</param>
		/// <param name="plane"> Rhino Plane</param>
		/// <param name="distance">offset할 거리 </param>
		/// <param name="initial_gap">initial_gap</param>
		/// <param name="count">count</param>
		/// <param name="tolerance">tolerance</param>
		/// <param name="outerStockMode">Stock을 outer offset의 기준으로 쓸지 여부. Stock이 아니면 Use Pocket Angle로 동작합니다.</param>
		/// <param name="outerPreOffset">Outer Wall 커브에서 outer offset 기준 커브를 추가로 만들기 위한 거리. 0이면 기준 커브를 추가하지 않습니다.</param>
		public static List<Curve> GeneratePocketProcessCurves(Curve ccwCurve, List<Curve> cwCurves, Plane plane, double distance, double initial_gap, int count, double tolerance, PocketOuterCurve outerStockMode = PocketOuterCurve.Wall, double outerPreOffset = 0.0)
			=> GeneratePocketProcessCurvesWithDiagnostics(ccwCurve, cwCurves, plane, distance, initial_gap, count, tolerance, outerStockMode, outerPreOffset).Item1;

		/// <summary>
		/// Returns the ordered curves and diagnostics computed from them. Every returned curve is a
		/// duplicate made during ordering, so callers own new geometry.
		/// </summary>
		public static (List<Curve> Curves, PocketOffsetOrderDiagnostics Diagnostics) GeneratePocketProcessCurvesWithDiagnostics(Curve ccwCurve, List<Curve> cwCurves, Plane plane, double distance, double initial_gap, int count, double tolerance, PocketOuterCurve outerStockMode = PocketOuterCurve.Wall, double outerPreOffset = 0.0)
		{
			if (ElvovexConfig.IsCamGCodeExtraInfoEnabled) RhinoApp.WriteLine($"GenerateOffsetCurves distance={distance}, count={count}");

			Curve ccwArcLessThan90 = CVPolylineRhinoUtils.DivideArc_LessThan90(ccwCurve);
			var input_cvpolyline = new List<CVPolyline>();
			CVPolyline curveCCW = CVPolylineRhinoUtils.CreateCVPolylineFromCurve(null, ccwArcLessThan90, RhUtils.ToolPathCalcLayerId);

			// A non-zero outerPreOffset shifts only the outer loop once before the repeated
			// offset. The inner loops are never pre-offset.
			if (Math.Abs(outerPreOffset) > 1e-09)
			{
				// The original polyline is disposed before curveCCW is replaced.
				var preList = CVPolyline.OffsetOnce(new List<CVPolyline> { curveCCW }, outerPreOffset).Item1;
				curveCCW.Dispose();
				// The pre-offset is kept only when it yields exactly one loop. Zero loops or a
				// split into several loops fall back to a fresh polyline built from the
				// undivided-arc outer curve.
				if (preList.Count == 1)
					curveCCW = preList[0];
				else
				{
					foreach (var p in preList)
						p.Dispose();
					curveCCW = CVPolylineRhinoUtils.CreateCVPolylineFromCurve(null, ccwArcLessThan90, RhUtils.ToolPathCalcLayerId);
				}
			}

			input_cvpolyline.Add(curveCCW);
			foreach (Curve curveCW in cwCurves)
			{
				Curve arcLessThan90 = CVPolylineRhinoUtils.DivideArc_LessThan90(curveCW);
				input_cvpolyline.Add(CVPolylineRhinoUtils.CreateCVPolylineFromCurve(null, arcLessThan90, RhUtils.ToolPathCalcLayerId));
			}
			List<CVPoint[]>? inputPoints = null;
			// Input points are copied here because every input polyline is disposed in the finally
			// block, before the debug log is written.
			if (Log.IsCategoryEnabled(LogCategory.CmdPocket))
			{
				inputPoints = new List<CVPoint[]>(input_cvpolyline.Count);
				foreach (var cv in input_cvpolyline)
					inputPoints.Add(cv.Points.ToArray());
			}
			// Each result carries the polyline, its offset Level and IsCcw. The later ordering
			// groups and nests curves by these two values.
			List<CVPolylineOffsetRepeatResult> res = CVPolyline.OffsetRepeatWithLevel(input_cvpolyline, distance, count, initial_gap);
			var offsetCurves = new List<PocketProcessCurveInfo>();
			try
			{
				foreach (CVPolylineOffsetRepeatResult polyResult in res)
				{
					Curve? offsetCurve = CVPolylineRhinoUtils.NewRhCurveFromPolyline(polyResult.Polyline);
					// Polylines that cannot become a Rhino curve are dropped, so offsetCurves can
					// be shorter than res.
					if (offsetCurve == null)
						continue;
					offsetCurves.Add(new PocketProcessCurveInfo(offsetCurve, polyResult.Level, polyResult.IsCcw));
				}
			}
			finally
			{
				// Runs even if curve conversion throws. The Rhino curves already created stay
				// alive in offsetCurves.
				foreach (CVPolylineOffsetRepeatResult polyResult in res)
					polyResult.Polyline.Dispose();
				foreach (CVPolyline polyline in input_cvpolyline)
					polyline.Dispose();
			}

			// Stock mode emits the outer CCW levels first, then the rest. Otherwise CCW and CW
			// curves are ordered as two groups picked by distance.
			var optimizedCurves = outerStockMode == PocketOuterCurve.Stock
				? OptimizeOuterOffsetCurveOrder(offsetCurves, plane, tolerance)
				: OptimizePocketProcessCurveOrder(offsetCurves, plane, tolerance);
			// Must run after ordering: ParentIndex is written onto these same info objects by
			// BuildPocketContainmentTree during ordering. Indices reported here are positions in
			// offsetCurves.
			var orphans = FindOrphanRoots(offsetCurves);
			var valley = PocketOffsetDebugLog.IsLevelSequenceMonotonicValley(optimizedCurves.Select(info => info.Level));
			// -1 signals an empty result.
			int maxLevel = optimizedCurves.Count == 0 ? -1 : optimizedCurves.Max(info => info.Level);
			var outerRootSet = optimizedCurves.Select(info => info.IsOuterRoot).ToList();
			var diagnostics = new PocketOffsetOrderDiagnostics(orphans, valley, count, maxLevel, outerRootSet);

			if (Log.IsCategoryEnabled(LogCategory.CmdPocket) && inputPoints != null)
			{
				var resultCurves = new List<PocketOffsetDebugResultCurve>(optimizedCurves.Count);
				foreach (PocketProcessCurveInfo info in optimizedCurves)
				{
					using (CVPolyline outCm = CVPolylineRhinoUtils.CreateCVPolylineFromCurve(null, info.Curve, RhUtils.ToolPathCalcLayerId))
					{
						// If AreaMassProperties cannot be computed (for example on an open curve),
						// the area is logged as 0.
						double area = AreaMassProperties.Compute(info.Curve)?.Area ?? 0.0;
						double diag = info.Curve.GetBoundingBox(true).Diagonal.Length;
						resultCurves.Add(new PocketOffsetDebugResultCurve(
							info.Level, info.IsCcw, outCm.Points.ToArray(), info.IsOuterRoot, area, diag));
					}
				}
				var debug = PocketOffsetDebugLog.FromPocketData(
					inputPoints, distance, initial_gap, count, tolerance, resultCurves, orphans, outerStockMode.ToString());
				Log.DebugRaw(LogCategory.CmdPocket, "PocketOffsetOrder: " + debug.ToJson());
			}

			var result = new List<Curve>(optimizedCurves.Count);
			foreach (PocketProcessCurveInfo info in optimizedCurves)
				result.Add(info.Curve);
			return (result, diagnostics);
		}

		/// <summary>
		/// A curve is an orphan when its level is above 0 but no curve one level lower contained
		/// it, so it got no parent in the containment tree. Level-0 curves are expected to be roots
		/// and are not reported.
		/// </summary>
		private static List<PocketOffsetDebugOrphanRoot> FindOrphanRoots(List<PocketProcessCurveInfo> curves)
		{
			var result = new List<PocketOffsetDebugOrphanRoot>();
			for (int i = 0; i < curves.Count; i++)
			{
				if (curves[i].ParentIndex < 0 && curves[i].Level > 0)
					result.Add(new PocketOffsetDebugOrphanRoot(i, curves[i].Level, curves[i].IsCcw));
			}
			return result;
		}

		/// <summary>
		/// GroupBy keeps groups in order of first appearance, so there are at most two groups: CCW
		/// and CW.
		/// </summary>
		private static List<PocketProcessCurveInfo> OptimizePocketProcessCurveOrder(List<PocketProcessCurveInfo> curves, Plane plane, double tolerance)
		{
			var result = new List<PocketProcessCurveInfo>();
			if (curves.Count == 0)
				return result;

			// Initial groups: CCW and CW stay in their own thread groups.
			var initialGroups = curves
				.GroupBy(c => c.IsCcw)
				.Select(g => g.ToList())
				.ToList();

			// The seed point is unused until hasCurrent becomes true, which happens only after the
			// first curve is emitted.
			Point3d current = CurveContainment.GetCurveSortPoint(curves[0].Curve);
			bool hasCurrent = false;

			var remainingGroups = new List<List<PocketProcessCurveInfo>>(initialGroups);

			while (remainingGroups.Count > 0)
			{
				// Choose the group whose closest curve is nearest to the current toolpath.
				int nearestGroupIndex = 0;
				double nearestDistance = double.MaxValue;

				for (int g = 0; g < remainingGroups.Count; g++)
				{
					double groupDist = 0;
					// On the first pass every group scores 0, and the strict < below keeps group
					// 0, which holds the kind of curves[0]. Later passes pick the group with any
					// curve closest to the last emitted end point.
					if (hasCurrent)
					{
						groupDist = double.MaxValue;
						foreach (var candidate in remainingGroups[g])
						{
							double d = GetClosestCurveDistance(candidate.Curve, current, tolerance);
							if (d < groupDist)
								groupDist = d;
						}
					}
					if (groupDist < nearestDistance)
					{
						nearestDistance = groupDist;
						nearestGroupIndex = g;
					}
				}

				var groupCurves = remainingGroups[nearestGroupIndex];
				remainingGroups.RemoveAt(nearestGroupIndex);

				OrderGroupByContainmentTree(groupCurves, plane, tolerance, result, ref current, ref hasCurrent);
			}

			return result;
		}

		/// <summary>
		/// Links the group into a containment tree, then empties it root by root. Each root's
		/// subtree is emitted post-order, and current advances after every curve.
		/// </summary>
		private static void OrderGroupByContainmentTree(List<PocketProcessCurveInfo> groupCurves, Plane plane, double tolerance,
			List<PocketProcessCurveInfo> result, ref Point3d current, ref bool hasCurrent)
		{
			BuildPocketContainmentTree(groupCurves, plane, tolerance);

			bool[] done = new bool[groupCurves.Count];
			int processed = 0;

			while (processed < groupCurves.Count)
			{
				int rootIndex = FindNextRoot(groupCurves, done, current, hasCurrent, tolerance);
				// No eligible root left. Any unprocessed curves stay out of the result instead of
				// looping forever.
				if (rootIndex < 0)
					break;

				int before = result.Count;
				AddPocketSubtreePostOrder(rootIndex, groupCurves, done, result, ref current, ref hasCurrent, tolerance);
				processed += result.Count - before;
			}
		}

		/// <summary>
		/// CCW curves are always emitted before CW curves, regardless of distance.
		/// </summary>
		private static List<PocketProcessCurveInfo> OptimizeOuterOffsetCurveOrder(List<PocketProcessCurveInfo> curves, Plane plane, double tolerance)
		{
			var result = new List<PocketProcessCurveInfo>();
			if (curves.Count == 0)
				return result;

			var ccwCurves = curves.Where(c => c.IsCcw).ToList();
			var cwCurves = curves.Where(c => !c.IsCcw).ToList();
			Point3d current = CurveContainment.GetCurveSortPoint(curves[0].Curve);
			bool hasCurrent = false;

			if (ccwCurves.Count > 0)
				OrderCcwGroup_OuterAreaFirst_MiddleAreasGrouped(ccwCurves, plane, tolerance, result, ref current, ref hasCurrent);

			if (cwCurves.Count > 0)
				OrderGroupByContainmentTree(cwCurves, plane, tolerance, result, ref current, ref hasCurrent);

			return result;
		}

		/// <summary>
		/// Emits the "outer area" first: every level below the first level that holds more than one
		/// curve, in ascending level order, flagged IsOuterRoot. The remaining CCW curves are then
		/// emitted one connected subtree at a time, each subtree post-order.
		/// </summary>
		private static void OrderCcwGroup_OuterAreaFirst_MiddleAreasGrouped(List<PocketProcessCurveInfo> groupCurves, Plane plane, double tolerance,
			List<PocketProcessCurveInfo> result, ref Point3d current, ref bool hasCurrent)
		{
			if (groupCurves.Count == 0)
				return;

			BuildPocketContainmentTree(groupCurves, plane, tolerance);

			// maxLevel is a slot count, not a level: levels 0..3 give 4 slots. Levels must be
			// non-negative to index levelCounts.
			int maxLevel = groupCurves.Count == 0 ? 0 : groupCurves.Max(c => c.Level) + 1;
			int[] levelCounts = new int[maxLevel];
			foreach (PocketProcessCurveInfo info in groupCurves)
				levelCounts[info.Level]++;

			// outer 영역은 처음으로 커브가 2개 이상 나오는 level 이전까지의 level들이다.
			int outerLevelCount = maxLevel;
			// Example: counts per level [1,1,2,3] give outerLevelCount = 2, so levels 0 and 1 are
			// outer. If no level has two curves, every curve is outer.
			for (int level = 0; level < maxLevel; level++)
			{
				if (levelCounts[level] > 1)
				{
					outerLevelCount = level;
					break;
				}
			}

			bool[] isOuterArea = new bool[groupCurves.Count];
			for (int i = 0; i < groupCurves.Count; i++)
				isOuterArea[i] = groupCurves[i].Level < outerLevelCount;

			var outerIndices = Enumerable.Range(0, groupCurves.Count)
				.Where(i => isOuterArea[i])
				.OrderBy(i => groupCurves[i].Level)
				.ToList();

			// The outer curves are not marked in any done array; the middle pass excludes them
			// through isOuterArea.
			foreach (int i in outerIndices)
			{
				Curve ordered = DuplicateCurveWithNearestSeam(groupCurves[i].Curve, current, hasCurrent, tolerance);
				result.Add(new PocketProcessCurveInfo(ordered, groupCurves[i].Level, groupCurves[i].IsCcw) { IsOuterRoot = true });
				current = ordered.PointAtEnd;
				hasCurrent = true;
			}

			var middleRemaining = new List<int>();
			for (int i = 0; i < groupCurves.Count; i++)
				if (!isOuterArea[i])
					middleRemaining.Add(i);

			// 서브트리 단위로 마스크를 구성해 FindNextRoot/AddPocketSubtreePostOrder에 전달한다.
			while (middleRemaining.Count > 0)
			{
				int rootCandidate = -1;
				double rootDist = double.MaxValue;
				foreach (int candidate in middleRemaining)
				{
					int parentIdx = groupCurves[candidate].ParentIndex;
					// A middle curve counts as a root when its parent is missing, in the outer
					// area, or already consumed. Among those roots, the one closest to current
					// wins; on the first pick all score 0, so the lowest index wins.
					bool parentInRemaining = parentIdx >= 0 && !isOuterArea[parentIdx] && middleRemaining.Contains(parentIdx);
					if (parentInRemaining)
						continue;

					double dist = hasCurrent ? GetClosestCurveDistance(groupCurves[candidate].Curve, current, tolerance) : 0.0;
					if (dist < rootDist)
					{
						rootDist = dist;
						rootCandidate = candidate;
					}
				}

				// No root candidate can be found only if the parent links form a cycle; the
				// remaining curves are then dropped.
				if (rootCandidate < 0)
					return;

				var component = new List<int>();
				CollectSubtree(rootCandidate, groupCurves, middleRemaining, component);

				// Marking everything outside the component as done lets FindNextRoot treat the
				// component's top node as a root even though its parent is an outer curve.
				bool[] componentDone = new bool[groupCurves.Count];
				for (int i = 0; i < groupCurves.Count; i++)
					componentDone[i] = !component.Contains(i);

				int subRemaining = component.Count;
				while (subRemaining > 0)
				{
					int rootIndex = FindNextRoot(groupCurves, componentDone, current, hasCurrent, tolerance);
					if (rootIndex < 0)
						break;

					int before = result.Count;
					AddPocketSubtreePostOrder(rootIndex, groupCurves, componentDone, result, ref current, ref hasCurrent, tolerance);
					// subRemaining drops by the number of curves actually emitted.
					subRemaining -= result.Count - before;
				}

				foreach (int consumed in component)
					middleRemaining.Remove(consumed);
			}
		}

		/// <summary>
		/// Depth-first collection of root and its descendants, limited to candidateSet. The
		/// component check stops revisiting nodes.
		/// </summary>
		private static void CollectSubtree(int root, List<PocketProcessCurveInfo> curves, List<int> candidateSet, List<int> component)
		{
			if (!candidateSet.Contains(root) || component.Contains(root))
				return;

			component.Add(root);
			foreach (int child in curves[root].ChildIndexes)
				CollectSubtree(child, curves, candidateSet, component);
		}

		/// <summary>
		/// Each curve gets as parent the curve exactly one level lower that AreNested accepts and
		/// whose nearest point is closest to the child's sort point. The first such curve wins a
		/// tie. Level-0 curves never get a parent. Calling this twice on the same objects would
		/// duplicate ChildIndexes entries.
		/// </summary>
		private static void BuildPocketContainmentTree(List<PocketProcessCurveInfo> curves, Plane plane, double tolerance)
		{
			for (int i = 0; i < curves.Count; i++)
			{
				int bestParent = -1;
				double bestDistance = double.MaxValue;
				PocketProcessCurveInfo curve = curves[i];

				for (int j = 0; j < curves.Count; j++)
				{
					if (j == i)
						continue;

					var candidate = curves[j];
					if (candidate.Level != curve.Level - 1)
						continue;
					if (!CurveContainment.AreNested(candidate.Curve, curve.Curve, plane, tolerance))
						continue;

					double d = GetClosestCurveDistance(candidate.Curve, CurveContainment.GetCurveSortPoint(curve.Curve), tolerance);
					if (d >= bestDistance)
						continue;

					bestDistance = d;
					bestParent = j;
				}

				if (bestParent < 0)
					continue;

				curve.ParentIndex = bestParent;
				// ParentIndex and ChildIndexes are positions in this list, so they are valid only
				// against the same group list.
				curves[bestParent].ChildIndexes.Add(i);
			}
		}

		/// <summary>
		/// Eligible roots are curves not yet done whose parent is absent or done. The root whose
		/// unfinished subtree reaches the highest level wins, and ties go to the nearest one.
		/// Returns -1 when nothing is eligible.
		/// </summary>
		private static int FindNextRoot(List<PocketProcessCurveInfo> curves, bool[] done, Point3d current, bool hasCurrent, double tolerance)
		{
			int root = -1;
			int bestLevel = int.MinValue;
			double bestDist = double.MaxValue;

			for (int i = 0; i < curves.Count; i++)
			{
				if (done[i])
					continue;
				if (curves[i].ParentIndex >= 0 && !done[curves[i].ParentIndex])
					continue;

				int level = GetSubtreeMaxLevel(i, curves, done);
				double dist = hasCurrent ? GetClosestSubtreeDistance(i, curves, done, current, tolerance) : 0.0;
				// Example: subtree A reaches level 3 at distance 50, and subtree B reaches level 2
				// at distance 5. A is chosen, because depth outranks distance.
				if (level > bestLevel || (level == bestLevel && dist < bestDist))
				{
					bestLevel = level;
					bestDist = dist;
					root = i;
				}
			}

			return root;
		}

		/// <summary>
		/// Recursively emits every unfinished child subtree, chosen by FindNextChild's rule, and
		/// only then the node itself. Deeper offset levels are therefore cut before the level that
		/// encloses them.
		/// </summary>
		private static void AddPocketSubtreePostOrder(int index, List<PocketProcessCurveInfo> curves, bool[] done, List<PocketProcessCurveInfo> result,
			ref Point3d current, ref bool hasCurrent, double tolerance)
		{
			while (true)
			{
				int child = FindNextChild(index, curves, done, current, hasCurrent, tolerance);
				if (child < 0)
					break;
				AddPocketSubtreePostOrder(child, curves, done, result, ref current, ref hasCurrent, tolerance);
			}

			// Guards against emitting a node twice when this is reached for a node already done.
			if (done[index])
				return;

			Curve ordered = DuplicateCurveWithNearestSeam(curves[index].Curve, current, hasCurrent, tolerance);
			result.Add(new PocketProcessCurveInfo(ordered, curves[index].Level, curves[index].IsCcw));
			done[index] = true;
			// For a closed curve the end equals the relocated seam, so the next curve is chosen
			// relative to where this one finishes.
			current = ordered.PointAtEnd;
			hasCurrent = true;
		}


		private static int FindNextChild(int index, List<PocketProcessCurveInfo> curves, bool[] done, Point3d current, bool hasCurrent, double tolerance)
		{
			int result = -1;
			int bestLevel = int.MinValue;
			double bestDist = double.MaxValue;

			foreach (int child in curves[index].ChildIndexes)
			{
				if (done[child])
					continue;
				int level = GetSubtreeMaxLevel(child, curves, done);
				double dist = hasCurrent ? GetClosestSubtreeDistance(child, curves, done, current, tolerance) : 0.0;
				if (level > bestLevel || (level == bestLevel && dist < bestDist))
				{
					bestLevel = level;
					bestDist = dist;
					result = child;
				}
			}

			return result;
		}

		/// <summary>
		/// Done nodes contribute int.MinValue, but their children are still searched, so a finished
		/// node does not hide unfinished descendants.
		/// </summary>
		private static int GetSubtreeMaxLevel(int index, List<PocketProcessCurveInfo> curves, bool[] done)
		{
			int result = done[index] ? int.MinValue : curves[index].Level;
			foreach (int child in curves[index].ChildIndexes)
			{
				int childLevel = GetSubtreeMaxLevel(child, curves, done);
				if (childLevel > result)
					result = childLevel;
			}
			return result;
		}

		/// <summary>
		/// Smallest distance from point to any unfinished curve in the subtree; double.MaxValue if
		/// all are done.
		/// </summary>
		private static double GetClosestSubtreeDistance(int index, List<PocketProcessCurveInfo> curves, bool[] done, Point3d point, double tolerance)
		{
			double result = done[index] ? double.MaxValue : GetClosestCurveDistance(curves[index].Curve, point, tolerance);
			foreach (int child in curves[index].ChildIndexes)
			{
				double childDist = GetClosestSubtreeDistance(child, curves, done, point, tolerance);
				if (childDist < result)
					result = childDist;
			}
			return result;
		}

		/// <summary>
		/// Distance to the nearest point on the curve. If ClosestPoint fails, the distance to the
		/// curve's sort point is used instead.
		/// </summary>
		private static double GetClosestCurveDistance(Curve curve, Point3d point, double tolerance)
		{
			if (curve.ClosestPoint(point, out double t))
				return curve.PointAt(t).DistanceTo(point);
			return CurveContainment.GetCurveSortPoint(curve).DistanceTo(point);
		}


		/// <summary>
		/// Always returns a copy. The seam moves only for closed curves and only once a previous
		/// end point exists.
		/// </summary>
		private static Curve DuplicateCurveWithNearestSeam(Curve curve, Point3d point, bool hasPoint, double tolerance)
		{
			Curve result = curve.DuplicateCurve();
			if (!hasPoint || !result.IsClosed)
				return result;

			if (result.ClosestPoint(point, out double seamT))
				result.ChangeClosedCurveSeam(seamT);

			return result;
		}

		/// <summary>
		/// Per-curve ordering record. ParentIndex stays -1 for tree roots.
		/// </summary>
		internal class PocketProcessCurveInfo
		{
			public Curve Curve;
			public int Level;
			public bool IsCcw;
			public bool IsOuterRoot;
			public int ParentIndex = -1;
			public List<int> ChildIndexes = new List<int>();

			public PocketProcessCurveInfo(Curve curve, int level, bool isCcw)
			{
				Curve = curve;
				Level = level;
				IsCcw = isCcw;
			}
		}
	}
}
