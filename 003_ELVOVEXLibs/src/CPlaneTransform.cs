/*
 * Resolves named construction planes from the Rhino document into Plane values and converts
 * points, lines, arcs and curves between world coordinates and a plane's local coordinates. The
 * base plane (Pofs) comes from TryResolveBasePlane, where a blank name or *WORLD* means WorldXY.
 * TryComputeWorkOffset builds on it to turn the plane into machine axis values through
 * AxisCompute. TryResolveIndexedRefPlane builds on it to choose the plane that indexed machining
 * is calculated in. The Try methods report failure through a false return plus an error message
 * rather than exceptions, and the arc and curve converters work on copies of their input.
 */
using System;
using Rhino;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// 平面と座標の変換
    /// CPlane⇔WorldPlaneの変換。CPlaneによってジオメトリを平行移動、回転できる。
    /// </summary>
    public static class CPlaneTransform
    {
        /// <summary>
        /// 名前付き CPlane 名→Plane。見つからなければ WorldXY を返して false。
        /// </summary>
        public static bool TryGetNamedCPlane(RhinoDoc doc, string name, out Plane plane)
        {
            // Linear search in document order, so if several named planes share a name the first
            // one wins. The comparison is exact and case-sensitive, so the caller must pass an
            // already trimmed name.
            foreach (var cplane in doc.NamedConstructionPlanes)
            {
                if (cplane.Name == name)
                {
                    plane = cplane.Plane;
                    return true;
                }
            }
            // On a miss the out value is still set to WorldXY, so a caller that ignores the return
            // value still gets a usable plane.
            plane = Plane.WorldXY;
            return false;
        }

        /// <summary>ワーク基準面名（空または *WORLD* は WorldXY）から Pofs。図面に無ければ false。</summary>
        public static bool TryResolveBasePlane(RhinoDoc doc, string offsetPlaneName, out Plane pofs)
        {
            // Null becomes empty and surrounding spaces are dropped, so " *WORLD* " also selects
            // WorldXY. The *WORLD* match itself is case-sensitive.
            string pofsName = offsetPlaneName?.Trim() ?? "";
            if (pofsName == "" || pofsName == "*WORLD*")
            {
                pofs = Plane.WorldXY;
                return true;
            }
            return TryGetNamedCPlane(doc, pofsName, out pofs);
        }

        /// <summary>
        /// ワーク基準面(Pofs)の姿勢へこの機械の軸をアラインさせた軸位置を求め、offset とする。
        /// 空または *WORLD* はゼロ。
        /// </summary>
        public static bool TryComputeWorkOffset(
            RhinoDoc doc, string offsetPlaneName, AxisCompute axisCompute,
            out double[] offset, out bool hasOffset, out string error)
        {
            error = null;
            hasOffset = false;
            // The default axis position serves as the template. offset gets one zero per axis, and
            // that zero array is what a blank or *WORLD* name returns.
            AxisPos tmpl = axisCompute.DefaultAxisPos();
            offset = new double[tmpl.AxisCount];

            string pofsName = offsetPlaneName?.Trim() ?? "";
            if (pofsName == "" || pofsName == "*WORLD*")
                return true;

            // Blank and *WORLD* names were already handled above, so this is effectively a lookup
            // of the named plane.
            if (!TryResolveBasePlane(doc, pofsName, out Plane pofs))
            {
                error = $"ワーク基準面(Pofs) '{pofsName}' が図面内に見つかりません。";
                return false;
            }

            var targetPv3 = new PV3(pofs.Origin, pofs.XAxis, pofs.ZAxis, pofs.YAxis, "");
            AxisPos solution = (AxisPos)tmpl.Clone();
            // DoCalc fills solution starting from the template. A false return means the mechanism
            // cannot reach the plane's orientation, and offset then stays all zeros.
            if (!axisCompute.DoCalc(targetPv3, solution, tmpl))
            {
                error = $"ワーク基準面(Pofs) '{pofsName}' の姿勢へ、この機械の機構ではアライン（到達）できません。";
                return false;
            }

            // Copies only as many values as both arrays hold, so a solution with a different axis
            // count neither throws nor fills extra slots.
            for (int i = 0; i < offset.Length && i < solution.Pos.Length; i++)
                offset[i] = solution.Pos[i];
            hasOffset = true;
            return true;
        }

        /// <summary>
        /// 割出加工の計算平面<br/>
        /// Pidx の法線が Pofs と異なる場合、その法線に合わせた割出平面を機械軸から構築する。
        /// Pidx が空または Pofs と同じ法線のときは Pofs をそのまま返す。
        /// </summary>
        public static bool TryResolveIndexedRefPlane(
            RhinoDoc doc, PathData path, MachineAxis axis,
            out Plane refPlane, out string error)
        {
            error = null;
            refPlane = Plane.WorldXY;

            // World-based methods ignore both Pofs and Pidx and always calculate in WorldXY.
            if (PathData.IsWorldBasedMethod(path.Method))
                return true;

            if (!TryResolveBasePlane(doc, path.OffsetPlaneName, out Plane pofs))
            {
                error = $"ワーク基準面(Pofs) '{path.OffsetPlaneDisplayName}' が図面内に見つかりません。";
                return false;
            }

            // With no Pidx the work is not indexed, and Pofs itself becomes the calculation plane.
            string pidxName = path.IndexedPlaneName?.Trim() ?? "";
            if (string.IsNullOrEmpty(pidxName))
            {
                refPlane = pofs;
                return true;
            }

            if (!TryGetNamedCPlane(doc, pidxName, out Plane pidx))
            {
                error = $"割出加工平面(Pidx) '{pidxName}' が図面内に見つかりません。";
                return false;
            }

            var zPidx = pidx.ZAxis;
            // Unitize fails for a zero-length normal, which would make the parallel test below
            // meaningless.
            if (!zPidx.Unitize())
            {
                error = $"割出加工平面(Pidx) '{pidxName}' の法線が縮退しています。";
                return false;
            }

            var zPofs = pofs.ZAxis;
            zPofs.Unitize();
            // Both normals are unit length, so the dot product is the cosine of the angle between
            // them. It must exceed 0.999999 (about 0.08 degrees) for the planes to count as
            // parallel. Opposite normals give -1 and go on to indexing.
            if (zPidx * zPofs > 1.0 - IndexParallelDotTol)
            {
                refPlane = pofs;
                return true;
            }

            // Otherwise the indexed plane is built from the machine's axes so that its normal is
            // zPidx, starting from Pofs. Pidx's own X/Y axes and origin are not used here.
            var comp = AxisCompute.CreateForIndexing(axis);
            if (!comp.TryBuildIndexedPlaneForNormal(pofs, zPidx, out refPlane, out _, out error))
            {
                // Reset so that a failure always hands back WorldXY together with the error text.
                refPlane = Plane.WorldXY;
                return false;
            }
            return true;
        }

        /// <summary>出力上の割出加工平面 Pout：Pidx の軸を持ち、原点は Pofs.Origin を Pidx の軸で写した点</summary>
        public static Plane BuildIndexedOutputPlane(Plane pofs, Plane pidx)
        {
            Point3d org = pofs.Origin;
            // The origin is not projected onto Pidx; each world coordinate of Pofs.Origin weights
            // one Pidx axis. Example: Pofs.Origin (10,0,5) and Pidx rotated 90° about world Y (X
            // axis (0,0,-1), Z axis (1,0,0)) give 10·(0,0,-1) + 5·(1,0,0) = (5,0,-10).
            Vector3d w = org.X * pidx.XAxis + org.Y * pidx.YAxis + org.Z * pidx.ZAxis;
            Plane pout = pidx;
            pout.Origin = new Point3d(w.X, w.Y, w.Z);
            return pout;
        }

        /// <summary>
        /// Dot-product tolerance that TryResolveIndexedRefPlane uses to treat the Pidx and Pofs
        /// normals as parallel.
        /// </summary>
        private const double IndexParallelDotTol = 1e-6;

        /// <summary>
        /// World-to-local and local-to-world are inverse pairs. Points use RemapToPlaneSpace or an
        /// explicit axis sum, while arcs and curves use these ChangeBasis transforms.
        /// </summary>
        public static Transform GetWorldToLocalTransform(Plane cplane) => Transform.ChangeBasis(Plane.WorldXY, cplane);
        public static Point3d WorldToLocal(Plane cplane, Point3d worldPt)
        {
            // Local coordinates are distances along the plane's X, Y and Z axes measured from its
            // origin.
            cplane.RemapToPlaneSpace(worldPt, out Point3d localPt);
            return localPt;
        }
        public static Line WorldToLocal(Plane cplane, Line worldLine) => new Line(WorldToLocal(cplane, worldLine.From), WorldToLocal(cplane, worldLine.To));
        public static Arc WorldToLocal(Plane cplane, Arc worldArc)
        {
            Transform xform = GetWorldToLocalTransform(cplane);
            // Arc is a struct, so this copy is transformed and the caller's arc is left untouched.
            Arc localArc = worldArc;
            localArc.Transform(xform);
            return localArc;
        }
        public static Curve WorldToLocal(Plane cplane, Curve worldCrv)
        {
            Transform xform = GetWorldToLocalTransform(cplane);
            // Duplicated first because Curve.Transform changes the curve in place.
            Curve localCrv = worldCrv.DuplicateCurve();
            localCrv.Transform(xform);
            return localCrv;
        }

        public static Transform GetLocalToWorldTransform(Plane cplane) => Transform.ChangeBasis(cplane, Plane.WorldXY);
        /// <summary>
        /// Rebuilds the world point as origin plus weighted axes. With plane origin (1,2,0) and
        /// world-aligned axes, local (3,0,0) maps to (4,2,0).
        /// </summary>
        public static Point3d LocalToWorld(Plane cplane, Point3d localPt) => cplane.Origin + localPt.X * cplane.XAxis + localPt.Y * cplane.YAxis + localPt.Z * cplane.ZAxis;
        public static Line LocalToWorld(Plane cplane, Line localLine) => new Line(LocalToWorld(cplane, localLine.From), LocalToWorld(cplane, localLine.To));
        public static Arc LocalToWorld(Plane cplane, Arc localArc)
        {
            Transform xform = GetLocalToWorldTransform(cplane);
            Arc worldArc = localArc;
            worldArc.Transform(xform);
            return worldArc;
        }
        public static Curve LocalToWorld(Plane cplane, Curve localCrv)
        {
            Transform xform = GetLocalToWorldTransform(cplane);
            Curve worldCrv = localCrv.DuplicateCurve();
            worldCrv.Transform(xform);
            return worldCrv;
        }
    }
}
