/*
 * Decides whether closed planar curves are nested, using Rhino's region relationship test. When
 * that test reports Disjoint, it falls back to checking whether one curve's area centroid, or its
 * start point when no centroid exists, lies inside or on the other curve.
 */
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
	/// <summary>平面上の閉曲線どうしの包含判定</summary>
	public static class CurveContainment
	{
		/// <summary>並べ替え・包含判定の代表点: 面積重心（求まらなければ始点）</summary>
		public static Point3d GetCurveSortPoint(Curve curve)
		{
			var amp = AreaMassProperties.Compute(curve);
			return amp != null ? amp.Centroid : curve.PointAtStart;
		}

		/// <summary>どちらかがもう一方を含むか（交差は false、Disjoint 判定は代表点で救済）</summary>
		public static bool AreNested(Curve a, Curve b, Plane plane, double tolerance)
		{
			RegionContainment rel = Curve.PlanarClosedCurveRelationship(a, b, plane, tolerance);
			if (rel == RegionContainment.AInsideB || rel == RegionContainment.BInsideA)
				return true;
			if (rel == RegionContainment.MutualIntersection)
				return false;
			// Only Disjoint reaches this line. Nesting is then accepted if either curve contains
			// the other's centroid.
			return ContainsSortPoint(a, b, plane, tolerance) || ContainsSortPoint(b, a, plane, tolerance);
		}

		/// <summary>outer が inner を含むか</summary>
		public static bool IsOuterThan(Curve outer, Curve inner, Plane plane, double tolerance)
		{
			RegionContainment rel = Curve.PlanarClosedCurveRelationship(outer, inner, plane, tolerance);
			if (rel == RegionContainment.BInsideA)
				return true;
			if (rel != RegionContainment.Disjoint)
				return false;
			// Containment must hold one way only. When each centroid lies inside the other curve,
			// neither curve is treated as the outer one.
			return ContainsSortPoint(outer, inner, plane, tolerance) && !ContainsSortPoint(inner, outer, plane, tolerance);
		}

		private static bool ContainsSortPoint(Curve container, Curve target, Plane plane, double tolerance)
		{
			PointContainment pc = container.Contains(GetCurveSortPoint(target), plane, tolerance);
			return pc == PointContainment.Inside || pc == PointContainment.Coincident;
		}
	}
}
