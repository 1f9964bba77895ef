// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    /// <summary>
    /// Boundary representation made of untrimmed four-corner faces (boxes, four-corner surfaces). Edges are found by
    /// matching face sides at the same positions; a brep is solid when every edge has two faces.
    /// Booleans are kernel work the stand-in does not do: they report failure like Rhino (null).
    /// </summary>
    public class Brep : GeometryBase
    {
        readonly List<BrepFace> faces = new List<BrepFace>();
        List<BrepEdge> edges;

        public Brep()
        {
            Faces = new BrepFaceList(faces);
        }

        public BrepFaceList Faces { get; }
        public BrepEdgeList Edges => new BrepEdgeList(BuildEdges());
        /// <summary>
        /// Any brep with at least one face counts as valid in this stub, whereas Rhino checks the
        /// brep's topology and geometry before calling it valid.
        /// </summary>
        public override bool IsValid => faces.Count > 0;
        public bool IsSolid => faces.Count > 0 && BuildEdges().TrueForAll(e => e.Faces.Count == 2);

        internal void AddFace(Surface srf)
        {
            faces.Add(new BrepFace(this, faces.Count, srf));
            edges = null;
        }

        /// <summary>Adds the other brep's faces to this one (disjoint parts stay apart).</summary>
        public void Append(Brep other)
        {
            foreach (var f in other.faces) AddFace((Surface)f.UnderlyingSurface().Duplicate());
        }

        internal void RemoveCaps()
        {
            faces.RemoveRange(4, faces.Count - 4); // box faces: 4 walls, then bottom and top
            edges = null;
        }

        /// <summary>
        /// Edges are rebuilt from face corners on demand and cached until faces are added, removed
        /// or moved. Two face sides share an edge only when their end points match exactly, with no
        /// tolerance, unlike Rhino, which keeps edges as stored brep topology.
        /// </summary>
        List<BrepEdge> BuildEdges()
        {
            if (edges != null) return edges;
            var byKey = new Dictionary<(Point3d, Point3d), BrepEdge>();
            edges = new List<BrepEdge>();
            foreach (var f in faces)
            {
                var c = Corners(f);
                for (int k = 0; k < 4; k++)
                {
                    Point3d a = Key(c[k]), b = Key(c[(k + 1) % 4]);
                    if (a == b) continue;
                    var key = Compare(a, b) < 0 ? (a, b) : (b, a);
                    if (!byKey.TryGetValue(key, out var e))
                    {
                        byKey[key] = e = new BrepEdge(c[k], c[(k + 1) % 4]);
                        edges.Add(e);
                    }
                    e.Faces.Add(f.FaceIndex);
                }
            }
            return edges;
        }

        static Point3d[] Corners(Surface f)
        {
            Interval u = f.Domain(0), v = f.Domain(1);
            return new[] { f.PointAt(u.T0, v.T0), f.PointAt(u.T1, v.T0), f.PointAt(u.T1, v.T1), f.PointAt(u.T0, v.T1) };
        }

        static Point3d Key(Point3d p) => new Point3d(p.X + 0.0, p.Y + 0.0, p.Z + 0.0);
        static int Compare(Point3d a, Point3d b) => a.X != b.X ? a.X.CompareTo(b.X) : a.Y != b.Y ? a.Y.CompareTo(b.Y) : a.Z.CompareTo(b.Z);

        public static Brep CreateFromSurface(Surface surface)
        {
            if (surface is Extrusion ex) return ex.ToBrep();
            if (surface is BrepFace bf) surface = bf.UnderlyingSurface();
            if (surface == null) return null;
            var b = new Brep();
            b.AddFace((Surface)surface.Duplicate());
            return b;
        }

        /// <summary>Six outward-facing faces: four walls (front, right, back, left), then bottom and top.</summary>
        public static Brep CreateFromBox(Box box)
        {
            if (!box.IsValid || box.X.Length == 0 || box.Y.Length == 0 || box.Z.Length == 0) return null;
            var pl = box.Plane;
            var c = new Box(pl, new Interval(box.X.Min, box.X.Max), new Interval(box.Y.Min, box.Y.Max), new Interval(box.Z.Min, box.Z.Max)).GetCorners();
            var b = new Brep();
            foreach (var q in new[] { new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 }, new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 } })
                b.AddFace(NurbsSurface.CreateFromCorners(c[q[0]], c[q[1]], c[q[2]], c[q[3]]));
            return b;
        }

        /// <summary>Closest point over the faces with its face, face parameters and the face normal; false when farther than maxDistance (> 0).</summary>
        public bool ClosestPoint(Point3d testPoint, out Point3d closestPoint, out ComponentIndex ci, out double s, out double t,
            double maxDistance, out Vector3d normal)
        {
            closestPoint = Point3d.Unset; ci = ComponentIndex.Unset; s = t = RhinoMath.UnsetValue; normal = Vector3d.Unset;
            double best = double.MaxValue;
            foreach (var f in faces)
            {
                if (!f.ClosestPoint(testPoint, out double u, out double v)) continue;
                var p = f.PointAt(u, v);
                double d = p.DistanceTo(testPoint);
                if (d >= best) continue;
                best = d; closestPoint = p; s = u; t = v;
                // The component index here always names a face, even when the closest point lies
                // on a face's side or corner; Rhino can report a brep edge or vertex there
                // instead.
                ci = new ComponentIndex(ComponentIndexType.BrepFace, f.FaceIndex);
                normal = f.NormalAt(u, v);
            }
            return best < double.MaxValue && (maxDistance <= 0 || best <= maxDistance);
        }

        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var bb = BoundingBox.Empty;
            foreach (var f in faces) bb.Union(f.GetBoundingBox(accurate));
            return bb;
        }

        public override bool Transform(Transform xform)
        {
            foreach (var f in faces) f.UnderlyingSurface().Transform(xform);
            edges = null;
            return true;
        }

        public override GeometryBase Duplicate()
        {
            var b = new Brep();
            foreach (var f in faces) b.AddFace((Surface)f.UnderlyingSurface().Duplicate());
            return b;
        }

        /// <summary>
        /// Sharp (extended) offset of a closed brep of flat faces where three faces meet at each corner (boxes, prisms):
        /// each face plane moves along its normal and corners are re-solved from their three planes. Other breps: null.
        /// </summary>
        public static Brep[] CreateOffsetBrep(Brep brep, double distance, bool solid, bool extend, double tolerance, out Brep[] outBlends, out Brep[] outWalls)
        {
            // The solid, extend and tolerance arguments are not read, so corners always come out
            // sharp and no blend or wall breps are made, whereas Rhino fills the corners with
            // blends when extend is false.
            outBlends = new Brep[0];
            outWalls = new Brep[0];
            if (brep == null || !brep.IsSolid || !brep.faces.TrueForAll(f => f.IsFlatQuad())) return null;
            var corners = brep.faces.Select(Corners).ToList();
            var normals = brep.faces.Select(f => f.NormalAt(f.Domain(0).Mid, f.Domain(1).Mid)).ToList();
            var at = new Dictionary<Point3d, List<int>>();
            for (int i = 0; i < corners.Count; i++)
                foreach (var p in corners[i])
                {
                    if (!at.TryGetValue(Key(p), out var l)) at[Key(p)] = l = new List<int>();
                    if (!l.Contains(i)) l.Add(i);
                }
            var moved = new Dictionary<Point3d, Point3d>();
            foreach (var kv in at)
            {
                if (kv.Value.Count != 3) return null;
                var n = kv.Value.Select(i => normals[i]).ToArray();
                var d = kv.Value.Select(i => normals[i] * (Vector3d)corners[i][0] + distance).ToArray();
                var c12 = Vector3d.CrossProduct(n[1], n[2]);
                double det = n[0] * c12;
                if (Math.Abs(det) < 1e-9) return null;
                moved[kv.Key] = (Point3d)((d[0] * c12 + d[1] * Vector3d.CrossProduct(n[2], n[0]) + d[2] * Vector3d.CrossProduct(n[0], n[1])) / det);
            }
            var r = new Brep();
            foreach (var c in corners)
            {
                var f = NurbsSurface.CreateFromCorners(moved[Key(c[0])], moved[Key(c[1])], moved[Key(c[2])], moved[Key(c[3])]);
                if (f == null) return null;
                r.AddFace(f);
            }
            return new[] { r };
        }

        /// <summary>Two boxes with parallel sides: their common box (none when apart). Other booleans are out of the stand-in's reach: null as Rhino reports failure.</summary>
        public static Brep[] CreateBooleanIntersection(Brep firstBrep, Brep secondBrep, double tolerance)
        {
            if (firstBrep == null || firstBrep.faces.Count != 6) return null;
            var c = Corners(firstBrep.faces[0]);
            var frame = new Plane(c[0], c[1] - c[0], c[3] - c[0]);
            if (!firstBrep.IsBoxIn(frame, tolerance, out var a) || secondBrep == null || !secondBrep.IsBoxIn(frame, tolerance, out var b)) return null;
            Interval Common(double a0, double a1, double b0, double b1) => new Interval(Math.Max(a0, b0), Math.Min(a1, b1));
            Interval x = Common(a.Min.X, a.Max.X, b.Min.X, b.Max.X), y = Common(a.Min.Y, a.Max.Y, b.Min.Y, b.Max.Y), z = Common(a.Min.Z, a.Max.Z, b.Min.Z, b.Max.Z);
            if (x.Length <= tolerance || y.Length <= tolerance || z.Length <= tolerance) return new Brep[0];
            return new[] { new Box(frame, x, y, z).ToBrep() };
        }

        /// <summary>True when this is a solid of six flat faces whose corners all sit on the corners of its box in frame (local box out).</summary>
        bool IsBoxIn(Plane frame, double tolerance, out BoundingBox local)
        {
            local = GetBoundingBox(frame, out _);
            if (faces.Count != 6 || !IsSolid || !faces.TrueForAll(f => f.IsFlatQuad())) return false;
            var bb = local;
            bool On(double v, double min, double max) => Math.Abs(v - min) <= tolerance || Math.Abs(v - max) <= tolerance;
            return faces.SelectMany(Corners).All(p => frame.RemapToPlaneSpace(p, out var q)
                && On(q.X, bb.Min.X, bb.Max.X) && On(q.Y, bb.Min.Y, bb.Max.Y) && On(q.Z, bb.Min.Z, bb.Max.Z));
        }

        /// <summary>Puts faces that share edges (same corner positions) into one brep per connected group.</summary>
        public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
        {
            // The tolerance argument is ignored: faces group only when their sides match corner
            // positions exactly, unlike Rhino, which joins naked edges that lie within tolerance.
            var all = new Brep();
            foreach (var b in brepsToJoin ?? Enumerable.Empty<Brep>())
                if (b != null) foreach (var f in b.faces) all.AddFace((Surface)f.UnderlyingSurface().Duplicate());
            if (all.faces.Count == 0) return null;
            var group = Enumerable.Range(0, all.faces.Count).ToArray();
            int Root(int i) => group[i] == i ? i : group[i] = Root(group[i]);
            foreach (var e in all.BuildEdges())
                foreach (int f in e.Faces) group[Root(f)] = Root(e.Faces[0]);
            return all.faces.GroupBy(f => Root(f.FaceIndex)).Select(g =>
            {
                var b = new Brep();
                foreach (var f in g) b.AddFace(f.UnderlyingSurface());
                return b;
            }).ToArray();
        }
    }

    /// <summary>Face of a brep: evaluates as its (untrimmed) surface.</summary>
    public class BrepFace : Surface
    {
        readonly Surface srf;
        internal BrepFace(Brep owner, int index, Surface surface) { Brep = owner; FaceIndex = index; srf = surface; }

        public Brep Brep { get; }
        public int FaceIndex { get; }
        public Surface UnderlyingSurface() => srf;

        public override Interval Domain(int direction) => srf.Domain(direction);
        public override Point3d PointAt(double u, double v) => srf.PointAt(u, v);
        internal override void Derivatives(double u, double v, out Vector3d du, out Vector3d dv) => srf.Derivatives(u, v, out du, out dv);
        internal override bool IsFlatQuad() => srf.IsFlatQuad();
        public override BoundingBox GetBoundingBox(bool accurate) => srf.GetBoundingBox(accurate);
        public override bool Transform(Transform xform) => false;
        public override GeometryBase Duplicate() => srf.Duplicate();
    }

    /// <summary>Edge of a brep: the straight side shared by its faces.</summary>
    public class BrepEdge : LineCurve
    {
        internal BrepEdge(Point3d from, Point3d to) : base(from, to) { }
        internal readonly List<int> Faces = new List<int>();
    }
}

namespace Rhino.Geometry.Collections
{
    public class BrepFaceList : IEnumerable<BrepFace>
    {
        readonly List<BrepFace> items;
        internal BrepFaceList(List<BrepFace> list) { items = list; }
        public int Count => items.Count;
        public BrepFace this[int index] => items[index];
        public IEnumerator<BrepFace> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class BrepEdgeList : IEnumerable<BrepEdge>
    {
        readonly List<BrepEdge> items;
        internal BrepEdgeList(List<BrepEdge> list) { items = list; }
        public int Count => items.Count;
        public BrepEdge this[int index] => items[index];
        public IEnumerator<BrepEdge> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Rhino.Geometry
{
    public partial struct Box
    {
        public Brep ToBrep() => Brep.CreateFromBox(this);
    }
}
