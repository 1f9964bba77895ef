// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    /// <summary>Triangle or quad (C == D for a triangle) of vertex indices.</summary>
    [Serializable]
    public struct MeshFace
    {
        public MeshFace(int a, int b, int c) : this(a, b, c, c) { }
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
        public int A { get; set; }
        public int B { get; set; }
        public int C { get; set; }
        public int D { get; set; }
        public bool IsQuad => C != D;
        public MeshFace Flip() => IsQuad ? new MeshFace(A, D, C, B) : new MeshFace(A, C, B);
        internal int[] Corners => IsQuad ? new[] { A, B, C, D } : new[] { A, B, C };
    }

    /// <summary>Meshing density is chosen by the stand-in (flat faces: one quad); the presets exist for the calls.</summary>
    public class MeshingParameters
    {
        /// <summary>
        /// The returned object holds no settings and CreateFromBrep does not read it, whereas in
        /// Rhino the QualityRenderMesh preset sets the meshing density.
        /// </summary>
        public static MeshingParameters QualityRenderMesh => new MeshingParameters();
    }

    /// <summary>Mesh data for real (double-precision vertices, faces); booleans are not available (null).</summary>
    public class Mesh : GeometryBase
    {
        public Mesh()
        {
            Vertices = new MeshVertexList(this);
            Faces = new MeshFaceList();
        }

        public MeshVertexList Vertices { get; }
        public MeshFaceList Faces { get; }

        public override bool IsValid
        {
            get
            {
                int n = Vertices.Count;
                return Faces.Count > 0 && Vertices.P.TrueForAll(p => p.IsValid)
                    && Faces.F.TrueForAll(f => Array.TrueForAll(f.Corners, i => i >= 0 && i < n));
            }
        }

        /// <summary>True when every edge (vertices matched by position) has two or more faces.</summary>
        public bool IsClosed
        {
            get
            {
                if (Faces.Count == 0) return false;
                var ids = PositionIds();
                var count = new Dictionary<long, int>();
                foreach (var f in Faces.F)
                {
                    var c = f.Corners;
                    for (int k = 0; k < c.Length; k++)
                    {
                        long key = EdgeKey(ids[c[k]], ids[c[(k + 1) % c.Length]]);
                        count[key] = count.TryGetValue(key, out int m) ? m + 1 : 1;
                    }
                }
                foreach (var m in count.Values) if (m < 2) return false;
                return true;
            }
        }

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Vertices.P);

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < Vertices.P.Count; i++) Vertices.P[i] = xform * Vertices.P[i];
            return true;
        }

        public override GeometryBase Duplicate()
        {
            var m = new Mesh();
            m.Append(this);
            return m;
        }

        public Mesh DuplicateMesh() => (Mesh)Duplicate();

        public void Append(Mesh other)
        {
            if (other == null) return;
            int off = Vertices.Count;
            Vertices.P.AddRange(other.Vertices.P);
            foreach (var f in other.Faces.F) Faces.F.Add(new MeshFace(f.A + off, f.B + off, f.C + off, f.D + off));
        }

        /// <summary>Drops faces with bad indices and vertices no face uses.</summary>
        public bool Compact()
        {
            int n = Vertices.Count;
            Faces.F.RemoveAll(f => Array.Exists(f.Corners, i => i < 0 || i >= n));
            var used = new bool[n];
            foreach (var f in Faces.F) foreach (int i in f.Corners) used[i] = true;
            Remap(i => used[i] ? i : -1);
            return true;
        }

        public bool Flip(bool vertexNormals, bool faceNormals, bool faceOrientation)
        {
            // Only faceOrientation has an effect. The stub keeps no normals, so vertexNormals and
            // faceNormals are ignored, whereas Rhino reverses the stored vertex and face normals
            // when those flags are true.
            if (faceOrientation) for (int i = 0; i < Faces.F.Count; i++) Faces.F[i] = Faces.F[i].Flip();
            return true;
        }

        /// <summary>+1 when the closed mesh's faces point outward, -1 inward, 0 when not closed.</summary>
        public int SolidOrientation()
        {
            if (!IsClosed) return 0;
            double vol = 0.0;
            var p = Vertices.P;
            foreach (var f in Faces.F)
            {
                vol += Triple(p[f.A], p[f.B], p[f.C]);
                if (f.IsQuad) vol += Triple(p[f.A], p[f.C], p[f.D]);
            }
            return vol > 0 ? 1 : vol < 0 ? -1 : 0;
        }

        /// <summary>Six outward-facing grids; points on shared edges are computed the same way, so the mesh is closed.</summary>
        public static Mesh CreateFromBox(Box box, int xCount, int yCount, int zCount)
        {
            if (!box.IsValid || box.X.Length == 0 || box.Y.Length == 0 || box.Z.Length == 0) return null;
            var n = new[] { Math.Max(1, xCount), Math.Max(1, yCount), Math.Max(1, zCount) };
            var iv = new[] { box.X, box.Y, box.Z }.Select(i => new Interval(i.Min, i.Max)).ToArray();
            var mesh = new Mesh();
            for (int a = 0; a < 3; a++)
                for (int side = 0; side < 2; side++)
                {
                    int b = (a + 1) % 3, c = (a + 2) % 3; // b x c points along +a
                    if (side == 0) (b, c) = (c, b);
                    mesh.AddGrid((s, t) =>
                    {
                        var w = new double[3];
                        w[a] = side == 0 ? iv[a].T0 : iv[a].T1;
                        w[b] = iv[b].ParameterAt(s);
                        w[c] = iv[c].ParameterAt(t);
                        return box.Plane.PointAt(w[0], w[1], w[2]);
                    }, n[b], n[c]);
                }
            return mesh;
        }

        /// <summary>One mesh per face: a flat four-corner face becomes one quad, a twisted one a grid.</summary>
        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
        {
            if (brep == null || brep.Faces.Count == 0) return null;
            var result = new Mesh[brep.Faces.Count];
            for (int i = 0; i < result.Length; i++)
            {
                var face = brep.Faces[i];
                // meshingParameters is never read. Each face gets a fixed 1 by 1 grid when flat
                // and an 8 by 8 grid otherwise, whereas Rhino derives the density from the
                // parameters.
                int k = face.IsFlatQuad() ? 1 : 8;
                result[i] = new Mesh();
                Interval du = face.Domain(0), dv = face.Domain(1);
                result[i].AddGrid((s, t) => face.PointAt(du.ParameterAt(s), dv.ParameterAt(t)), k, k);
            }
            return result;
        }

        /// <summary>Mesh booleans are kernel work the stand-in does not do: reports failure like Rhino (null).</summary>
        public static Mesh[] CreateBooleanIntersection(IEnumerable<Mesh> firstSet, IEnumerable<Mesh> secondSet) => null;

        /// <summary>Adds an nu x nv grid of quads over point(s, t), s and t in [0, 1]; the quads turn counter-clockwise in (s, t).</summary>
        void AddGrid(Func<double, double, Point3d> point, int nu, int nv)
        {
            int off = Vertices.Count;
            for (int j = 0; j <= nv; j++)
                for (int i = 0; i <= nu; i++) Vertices.P.Add(point((double)i / nu, (double)j / nv));
            for (int j = 0; j < nv; j++)
                for (int i = 0; i < nu; i++)
                {
                    int a = off + j * (nu + 1) + i;
                    Faces.F.Add(new MeshFace(a, a + 1, a + nu + 2, a + nu + 1));
                }
        }

        /// <summary>Keeps vertex i as map(i) (-1 drops it); map must keep order and send kept vertices to themselves or earlier kept ones.</summary>
        internal void Remap(Func<int, int> map)
        {
            var p = Vertices.P;
            var newIndex = new int[p.Count];
            var kept = new List<Point3d>();
            for (int i = 0; i < p.Count; i++)
            {
                int m = map(i);
                if (m == i) { newIndex[i] = kept.Count; kept.Add(p[i]); }
                else newIndex[i] = m < 0 ? -1 : newIndex[m];
            }
            p.Clear();
            p.AddRange(kept);
            for (int i = 0; i < Faces.F.Count; i++)
            {
                var f = Faces.F[i];
                Faces.F[i] = new MeshFace(newIndex[f.A], newIndex[f.B], newIndex[f.C], newIndex[f.D]);
            }
        }

        /// <summary>For each vertex, the first vertex index with exactly the same position.</summary>
        internal int[] PositionIds()
        {
            var p = Vertices.P;
            var ids = new int[p.Count];
            var first = new Dictionary<Point3d, int>();
            for (int i = 0; i < p.Count; i++)
            {
                var key = new Point3d(p[i].X + 0.0, p[i].Y + 0.0, p[i].Z + 0.0); // -0 → +0 for hashing
                if (!first.TryGetValue(key, out ids[i])) first[key] = ids[i] = i;
            }
            return ids;
        }

        internal static long EdgeKey(int a, int b) => a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;

        static double Triple(Point3d a, Point3d b, Point3d c) => (Vector3d)a * Vector3d.CrossProduct((Vector3d)b, (Vector3d)c);

        /// <summary>Section polylines of the mesh with a plane (closed ones end on their first point); vertices on the plane count as above it.</summary>
        internal List<Polyline> Section(Plane plane)
        {
            var ids = PositionIds();
            var p = Vertices.P;
            var d = new double[p.Count];
            for (int i = 0; i < p.Count; i++) d[i] = (p[ids[i]] - plane.Origin) * plane.ZAxis;
            var pts = new Dictionary<long, Point3d>();
            var segs = new List<(long a, long b)>();
            var cross = new List<long>(4);
            foreach (var f in Faces.F)
            {
                var c = f.Corners;
                cross.Clear();
                for (int k = 0; k < c.Length; k++)
                {
                    int i = ids[c[k]], j = ids[c[(k + 1) % c.Length]];
                    if (i == j || (d[i] >= 0) == (d[j] >= 0)) continue;
                    long key = EdgeKey(i, j);
                    if (i > j) (i, j) = (j, i);
                    if (!pts.ContainsKey(key)) pts[key] = p[i] + d[i] / (d[i] - d[j]) * (p[j] - p[i]);
                    cross.Add(key);
                }
                for (int k = 0; k + 1 < cross.Count; k += 2)
                    if (cross[k] != cross[k + 1]) segs.Add((cross[k], cross[k + 1]));
            }
            var at = new Dictionary<long, List<int>>();
            for (int s = 0; s < segs.Count; s++)
                foreach (var key in new[] { segs[s].a, segs[s].b })
                {
                    if (!at.TryGetValue(key, out var l)) at[key] = l = new List<int>();
                    l.Add(s);
                }
            var used = new bool[segs.Count];
            var result = new List<Polyline>();
            // open chains start at odd-degree points, then the closed loops
            var starts = at.Where(kv => kv.Value.Count % 2 == 1).Select(kv => kv.Key).Concat(segs.Select(s => s.a)).ToList();
            foreach (long start in starts)
            {
                var pl = new Polyline { pts[start] };
                long cur = start;
                while (true)
                {
                    int s = at[cur].FindIndex(x => !used[x]);
                    if (s < 0) break;
                    s = at[cur][s];
                    used[s] = true;
                    cur = segs[s].a == cur ? segs[s].b : segs[s].a;
                    pl.Add(cur == start ? pl[0] : pts[cur]);
                }
                if (pl.Count >= 2) result.Add(pl);
            }
            return result;
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList : IEnumerable<Point3f>
    {
        readonly Mesh mesh;
        internal readonly List<Point3d> P = new List<Point3d>();
        internal MeshVertexList(Mesh owner) { mesh = owner; }

        public int Count => P.Count;
        public Point3f this[int index]
        {
            get => (Point3f)P[index];
            set => P[index] = value;
        }

        public int Add(double x, double y, double z) => Add(new Point3d(x, y, z));
        public int Add(Point3d vertex)
        {
            P.Add(vertex);
            return P.Count - 1;
        }

        /// <summary>Merges vertices at exactly the same position (faces re-indexed).</summary>
        public bool CombineIdentical(bool ignoreNormals, bool ignoreAdditional)
        {
            // Both flags are ignored and vertices merge on exact position alone, whereas Rhino
            // also requires matching normals and other vertex data unless the flags say to ignore
            // them.
            var ids = mesh.PositionIds();
            mesh.Remap(i => ids[i]);
            return true;
        }

        public IEnumerator<Point3f> GetEnumerator() => P.Select(p => (Point3f)p).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MeshFaceList : IEnumerable<MeshFace>
    {
        internal readonly List<MeshFace> F = new List<MeshFace>();
        internal MeshFaceList() { }

        public int Count => F.Count;
        public MeshFace this[int index]
        {
            get => F[index];
            set => F[index] = value;
        }

        public int AddFace(MeshFace face)
        {
            F.Add(face);
            return F.Count - 1;
        }
        public int AddFace(int vertex1, int vertex2, int vertex3) => AddFace(new MeshFace(vertex1, vertex2, vertex3));
        public int AddFace(int vertex1, int vertex2, int vertex3, int vertex4) => AddFace(new MeshFace(vertex1, vertex2, vertex3, vertex4));

        public IEnumerator<MeshFace> GetEnumerator() => F.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
