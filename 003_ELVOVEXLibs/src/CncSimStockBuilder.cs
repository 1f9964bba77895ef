/*
 * Turns CAD geometry into closed meshes and flat mesh data for a CNC stock simulation.
 * TryCreateClosedMesh accepts a closed mesh, an extrusion or a solid brep and returns a
 * closed-mesh result. TryClampToLocalZ cuts a brep, extrusion or mesh stock down to a Z band
 * measured in a reference plane, by boolean intersection with a box. TryCreateStockMesh welds a
 * closed mesh, orients it outward and flattens it into millimetre coordinates and triangle indices
 * in a CncSimStockMesh. Each method reports failure by returning false with a message in error,
 * leaving its out geometry null.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    public static class CncSimStockBuilder
    {
        /// <summary>
        /// Dispatches on the runtime type. A mesh must already be closed. An extrusion is converted
        /// and handled as a brep. A brep must be solid, and is then meshed with render-quality
        /// parameters. Any other type fails with an error.
        /// </summary>
        public static bool TryCreateClosedMesh(GeometryBase geo, out Mesh mesh, out string error)
        {
            mesh = null;
            error = "";

            switch (geo)
            {
                case Mesh m:
                    if (!m.IsClosed)
                    {
                        error = "閉じていないメッシュです。";
                        return false;
                    }
                    // The input is duplicated, so later welding or flipping of the result cannot
                    // change the caller's mesh.
                    mesh = m.DuplicateMesh();
                    return true;

                case Extrusion e:
                    // Extrusion is not a Brep subtype, so it is converted and re-dispatched into
                    // the Brep case with the same out parameters.
                    return TryCreateClosedMesh(e.ToBrep(), out mesh, out error);

                case Brep brep:
                    if (!brep.IsSolid)
                    {
                        error = "閉じたソリッドではありません（ポリサーフェスが閉じていません）。";
                        return false;
                    }
                    // CreateFromBrep can return several meshes for one brep. A null or empty
                    // result is treated as a failure.
                    Mesh[] meshes = Mesh.CreateFromBrep(brep, MeshingParameters.QualityRenderMesh);
                    if (meshes == null || meshes.Length == 0)
                    {
                        error = "ソリッドをメッシュ化できませんでした。";
                        return false;
                    }
                    Mesh joined = new Mesh();
                    // Append copies the pieces in without welding, so vertices on seams between
                    // pieces stay duplicated here. TryCreateStockMesh welds coordinate-identical
                    // vertices before it checks IsClosed.
                    foreach (Mesh mm in meshes) joined.Append(mm);
                    mesh = joined;
                    return true;

                default:
                    error = "ソリッドまたはメッシュではありません。";
                    return false;
            }
        }

        /// <summary>
        /// Keeps only the part of the stock whose Z, in refPlane coordinates, lies between
        /// zBottomLocal and zTopLocal. Breps and extrusions use a brep boolean with tolerance tol;
        /// meshes use a mesh boolean. The result must come out closed, or the call fails.
        /// </summary>
        public static bool TryClampToLocalZ(
            GeometryBase stock,
            Plane refPlane,
            double zBottomLocal,
            double zTopLocal,
            double tol,
            out GeometryBase clamped,
            out string error)
        {
            clamped = null;
            error = "";

            // Rejects a zero or inverted band. For example, bottom 5 and top 5 give a height of 0,
            // which fails.
            if (zTopLocal - zBottomLocal <= 1e-9)
            {
                error = "Z範囲の高さが0以下です。";
                return false;
            }

            // An extrusion is converted first so it reaches the Brep branch below.
            if (stock is Extrusion ex) stock = ex.ToBrep();

            // The box is aligned to refPlane, so its X and Y intervals are the stock's extents in
            // local coordinates.
            stock.GetBoundingBox(refPlane, out Box localBox);
            if (!localBox.IsValid)
            {
                error = "ストックの外接箱を求められませんでした。";
                return false;
            }

            // The clamp box is widened in X and Y so that only its top and bottom faces cut the
            // stock. A 100 × 50 footprint gives a margin of 10 + 5 = 15, and a 3 × 2 footprint
            // gives 0.5, which is raised to the minimum of 1.0.
            double margin = Math.Max(1.0, localBox.X.Length * 0.1 + localBox.Y.Length * 0.1);
            // The box uses refPlane as its frame, so its Z interval is exactly the requested local
            // band.
            Box clampBox = new Box(
                refPlane,
                new Interval(localBox.X.Min - margin, localBox.X.Max + margin),
                new Interval(localBox.Y.Min - margin, localBox.Y.Max + margin),
                new Interval(zBottomLocal, zTopLocal));

            if (stock is Brep stockBrep)
            {
                Brep boxBrep = clampBox.ToBrep();
                Brep[] parts = boxBrep == null ? null
                    : Brep.CreateBooleanIntersection(stockBrep, boxBrep, tol);
                if (parts == null || parts.Length == 0)
                {
                    error = "ソリッドをZ範囲で切り出せませんでした。";
                    return false;
                }

                // A single part is used as is. Several parts are joined first, and whatever
                // joining returns is appended into the first brep. That brep must then pass
                // IsSolid.
                Brep[] pieces = parts.Length == 1 ? parts : Brep.JoinBreps(parts, tol);
                Brep joined = null;
                if (pieces != null && pieces.Length > 0)
                {
                    joined = pieces[0];
                    for (int i = 1; i < pieces.Length; i++) joined.Append(pieces[i]);
                }
                if (joined == null || !joined.IsSolid)
                {
                    error = "Z範囲で切り出した結果が閉じたソリッドになりませんでした。";
                    return false;
                }

                clamped = joined;
                return true;
            }

            if (stock is Mesh stockMesh)
            {
                // The box is meshed with one face per side, which is enough for a boolean cutter.
                Mesh clampMesh = Mesh.CreateFromBox(clampBox, 1, 1, 1);
                Mesh[] parts = clampMesh == null ? null
                    : Mesh.CreateBooleanIntersection(new[] { stockMesh }, new[] { clampMesh });
                if (parts == null || parts.Length == 0)
                {
                    error = "メッシュをZ範囲で切り出せませんでした。";
                    return false;
                }

                Mesh merged = new Mesh();
                foreach (Mesh part in parts) merged.Append(part);
                // Pieces from the boolean are appended without welding, so coordinate-identical
                // vertices are combined before the closed check.
                merged.Vertices.CombineIdentical(true, true);

                if (!merged.IsClosed)
                {
                    error = "Z範囲で切り出した結果が閉じたメッシュになりませんでした。";
                    return false;
                }

                clamped = merged;
                return true;
            }

            // This is reached only when the input is neither a brep, an extrusion nor a mesh.
            error = "ソリッドまたはメッシュではありません。";
            return false;
        }

        /// <summary>
        /// The source is not modified, because all edits happen on a duplicate. Vertex positions
        /// are scaled by unitScaleToMm; the triangle indices refer to the compacted vertex list.
        /// </summary>
        public static bool TryCreateStockMesh(
            Mesh source,
            double unitScaleToMm,
            out CncSimStockMesh result,
            out string error)
        {
            result = null;
            error = "";

            Mesh mesh = source.DuplicateMesh();

            // 1. ハードエッジ保持のため、座標が完全一致する頂点だけを結合する
            mesh.Vertices.CombineIdentical(true, true);
            // Compact drops vertices that welding left unused, so the flattened arrays hold only
            // referenced vertices with dense indices.
            mesh.Compact();

            if (!mesh.IsValid || mesh.Faces.Count == 0)
            {
                error = "素材のメッシュを作成できませんでした。";
                return false;
            }

            if (!mesh.IsClosed)
            {
                error = "素材のメッシュが閉じていません（穴や隙間があります）。";
                return false;
            }

            // 2. 法線が外向きになるよう統一する
            if (mesh.SolidOrientation() < 0)
                mesh.Flip(true, true, true);

            // 3. 頂点座標を mm に換算して平坦化
            double[] vertices = new double[mesh.Vertices.Count * 3];
            // Stores three doubles per vertex at 3i, 3i+1 and 3i+2. With unitScaleToMm 10, a
            // vertex at (1, 2, 3) is stored as 10, 20, 30.
            for (int i = 0; i < mesh.Vertices.Count; i++)
            {
                Point3f v = mesh.Vertices[i];
                vertices[i * 3] = v.X * unitScaleToMm;
                vertices[i * 3 + 1] = v.Y * unitScaleToMm;
                vertices[i * 3 + 2] = v.Z * unitScaleToMm;
            }

            // 4. 三角形インデックスを平坦化（四角面は2枚に分割）
            List<int> triangles = new List<int>(mesh.Faces.Count * 3);
            // A quad A,B,C,D is split along its A–C diagonal into A,B,C and A,C,D, which keeps the
            // winding. Quad 0,1,2,3 gives 0,1,2 and 0,2,3; a triangle adds just its three indices.
            foreach (MeshFace f in mesh.Faces)
            {
                triangles.Add(f.A); triangles.Add(f.B); triangles.Add(f.C);
                if (f.IsQuad)
                {
                    triangles.Add(f.A); triangles.Add(f.C); triangles.Add(f.D);
                }
            }

            result = new CncSimStockMesh
            {
                Vertices = vertices,
                Triangles = triangles.ToArray()
            };
            return true;
        }
    }
}
