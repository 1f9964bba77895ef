// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using System.Drawing;
using System.Globalization;
using System.Xml.Linq;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.PlugIns;

namespace Rhino
{
    public sealed partial class RhinoDoc
    {
        /// <summary>Closes the active document and opens the file (the stand-in's own XML model format).</summary>
        public static RhinoDoc Open(string filePath, out bool wasAlreadyOpen)
        {
            // wasAlreadyOpen is always false in this stub, and a file that is already open is read
            // again; Rhino sets it to true when the file is already the open document.
            wasAlreadyOpen = false;
            var root = DocumentFile.Load(filePath, "open");
            if (root == null) return null;
            var doc = Replace();
            doc.Path = System.IO.Path.GetFullPath(filePath);
            BeginOpenDocument?.Invoke(null, new DocumentOpenEventArgs(doc, doc.Path));
            DocumentFile.Read(doc, root);
            EndOpenDocument?.Invoke(null, new DocumentOpenEventArgs(doc, doc.Path));
            return doc;
        }

        /// <summary>Adds the file's layers (merged by full path), groups, blocks (kept when the name exists) and objects (new ids).</summary>
        public bool Import(string filePath)
        {
            // Only the stub's XML model is read here, whereas Rhino's Import also takes .3dm and
            // other formats, chosen by the file's extension.
            var root = DocumentFile.Load(filePath, "import");
            if (root != null) DocumentFile.Import(this, root);
            return root != null;
        }

        public bool Save() => !string.IsNullOrEmpty(Path) && SaveAs(Path);

        public bool SaveAs(string file3dmPath)
        {
            // The file written is the stub's XML model whatever its extension, where Rhino's
            // SaveAs writes a .3dm file.
            if (!WriteFile(file3dmPath, new FileWriteOptions())) return false;
            Path = System.IO.Path.GetFullPath(file3dmPath);
            return true;
        }

        /// <summary>Writes objects, layers, groups, blocks, named construction planes and the plug-ins' data.</summary>
        public bool WriteFile(string path, FileWriteOptions options)
        {
            path = System.IO.Path.GetFullPath(path);
            BeginSaveDocument?.Invoke(null, new DocumentSaveEventArgs(this, path));
            bool ok;
            try
            {
                // Entitize keeps "\r" in plug-in strings (G-code text) through the round trip.
                using (var w = System.Xml.XmlWriter.Create(path, new System.Xml.XmlWriterSettings { Indent = true, NewLineHandling = System.Xml.NewLineHandling.Entitize }))
                    new XDocument(DocumentFile.Write(this, options)).Save(w);
                ok = true;
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine($"Cannot save {path}: {ex.Message}");
                ok = false;
            }
            EndSaveDocument?.Invoke(null, new DocumentSaveEventArgs(this, path));
            return ok;
        }
    }

    /// <summary>
    /// The stand-in's model file: XML with the document settings, layers, groups, named construction planes, block
    /// definitions, objects (attributes, user strings, geometry) and one string list per plug-in. Geometry kinds are
    /// written by WriteGeometry / read by ReadGeometry; an unknown kind is reported and left out.
    /// </summary>
    internal static class DocumentFile
    {
        internal static readonly XName RootName = "rhino-standin-model";
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static XElement Load(string filePath, string verb)
        {
            XElement root;
            try { root = XDocument.Load(filePath).Root; }
            catch (Exception ex) { RhinoApp.WriteLine($"Cannot {verb} {filePath}: {ex.Message}"); return null; }
            if (root?.Name == RootName) return root;
            RhinoApp.WriteLine($"{filePath} is not a model file of the Rhino stand-in.");
            return null;
        }

        /// <summary>
        /// options reach only the plug-ins' CallShouldWrite and CallWrite; settings that Rhino
        /// honours, such as WriteSelectedObjectsOnly, change nothing in what this stub writes.
        /// </summary>
        internal static XElement Write(RhinoDoc doc, FileWriteOptions options)
        {
            var root = new XElement(RootName, new XAttribute("version", 1),
                new XAttribute("units", doc.ModelUnitSystem), new XAttribute("abstol", F(doc.ModelAbsoluteTolerance)),
                new XAttribute("angtol", F(doc.ModelAngleToleranceRadians)), new XAttribute("pagetol", F(doc.PageAbsoluteTolerance)),
                new XAttribute("currentlayer", doc.Layers.CurrentLayerIndex));
            for (int i = 0; i < doc.Layers.Count; i++)
            {
                var l = doc.Layers[i];
                root.Add(new XElement("layer", new XAttribute("name", l.Name ?? ""), new XAttribute("id", l.Id), new XAttribute("parent", l.ParentLayerId),
                    new XAttribute("color", l.Color.ToArgb()), new XAttribute("visible", l.IsVisible), new XAttribute("deleted", l.IsDeleted)));
            }
            for (int i = 0; i < doc.Groups.Count; i++)
                root.Add(new XElement("group", new XAttribute("name", doc.Groups.Names[i]), new XAttribute("deleted", doc.Groups.Deleted.Contains(i))));
            foreach (var c in doc.NamedConstructionPlanes)
                root.Add(new XElement("cplane", new XAttribute("name", c.Name ?? ""), new XAttribute("plane", Pl(c.Plane))));
            for (int i = 0; i < doc.InstanceDefinitions.Count; i++)
            {
                var d = doc.InstanceDefinitions[i];
                root.Add(new XElement("block", new XAttribute("name", d.Name ?? ""), new XAttribute("id", d.Id), new XAttribute("description", d.Description ?? ""),
                    new XAttribute("deleted", d.IsDeleted), d.GetObjects().Select(WriteObject)));
            }
            foreach (var o in doc.Objects) root.Add(WriteObject(o));
            foreach (var p in PlugIn.Loaded)
            {
                try
                {
                    if (!p.CallShouldWrite(options)) continue;
                    var archive = new BinaryArchiveWriter();
                    p.CallWrite(doc, archive, options);
                    root.Add(new XElement("plugin", new XAttribute("id", p.Id), new XAttribute("name", p.Name), archive.Strings.Select(s => new XElement("s", s))));
                }
                catch (Exception ex) { RhinoApp.WriteLine($"Plug-in {p.Name} did not write its data: {ex.Message}"); }
            }
            return root;
        }

        internal static void Read(RhinoDoc doc, XElement root)
        {
            doc.ModelUnitSystem = Enum.TryParse((string)root.Attribute("units"), out UnitSystem u) ? u : UnitSystem.Millimeters;
            doc.ModelAbsoluteTolerance = D(root, "abstol", doc.ModelAbsoluteTolerance);
            doc.ModelAngleToleranceRadians = D(root, "angtol", doc.ModelAngleToleranceRadians);
            doc.PageAbsoluteTolerance = D(root, "pagetol", doc.PageAbsoluteTolerance);
            var layers = root.Elements("layer").Select(e => new Layer
            {
                Name = (string)e.Attribute("name"), Id = (Guid)e.Attribute("id"), ParentLayerId = (Guid)e.Attribute("parent"),
                Color = Color.FromArgb((int)e.Attribute("color")), IsVisible = (bool)e.Attribute("visible"),
                IsDeleted = (bool)e.Attribute("deleted"),
            }).ToList();
            if (layers.Count > 0) doc.Layers.Restore(layers, (int?)root.Attribute("currentlayer") ?? 0);
            foreach (var e in root.Elements("group"))
            {
                doc.Groups.Names.Add((string)e.Attribute("name"));
                if ((bool)e.Attribute("deleted")) doc.Groups.Deleted.Add(doc.Groups.Names.Count - 1);
            }
            foreach (var e in root.Elements("cplane")) doc.NamedConstructionPlanes.Add((string)e.Attribute("name"), ParsePl((string)e.Attribute("plane")));
            foreach (var e in root.Elements("block"))
            {
                var def = new InstanceDefinition { Name = (string)e.Attribute("name"), Id = (Guid)e.Attribute("id"), Description = (string)e.Attribute("description"), IsDeleted = (bool)e.Attribute("deleted") };
                def.Objects = e.Elements("object").Select(x => ReadObject(doc, x)).Where(o => o != null).ToList();
                doc.InstanceDefinitions.AddRestored(def);
            }
            foreach (var e in root.Elements("object"))
            {
                var obj = ReadObject(doc, e);
                if (obj != null) doc.Objects.AddObject(obj, obj.Attributes, obj.Id);
            }
            foreach (var e in root.Elements("plugin"))
            {
                var p = PlugIn.Loaded.FirstOrDefault(x => x.Id == (Guid)e.Attribute("id"));
                if (p == null) { RhinoApp.WriteLine($"Data of plug-in {(string)e.Attribute("name")} kept out: the plug-in is not loaded."); continue; }
                try { p.CallRead(doc, new BinaryArchiveReader(e.Elements("s").Select(s => s.Value).ToList()), new FileReadOptions()); }
                catch (Exception ex) { RhinoApp.WriteLine($"Plug-in {p.Name} did not read its data: {ex.Message}"); }
            }
        }

        internal static void Import(RhinoDoc doc, XElement root)
        {
            var layers = root.Elements("layer").ToList();
            var layerMap = new int[layers.Count];
            var layerIds = new Dictionary<Guid, int>();
            for (int i = 0; i < layers.Count; i++)
            {
                var e = layers[i];
                layerMap[i] = doc.Layers.CurrentLayerIndex;
                if ((bool)e.Attribute("deleted")) continue;
                var parent = layerIds.TryGetValue((Guid)e.Attribute("parent"), out int p) ? doc.Layers[p] : null;
                string name = (string)e.Attribute("name");
                int idx = doc.Layers.FindByFullPath(parent == null ? name : parent.FullPath + "::" + name, -1);
                if (idx < 0) idx = doc.Layers.Add(new Layer { Name = name, ParentLayerId = parent?.Id ?? Guid.Empty, Color = Color.FromArgb((int)e.Attribute("color")), IsVisible = (bool)e.Attribute("visible") });
                if (idx >= 0) layerIds[(Guid)e.Attribute("id")] = layerMap[i] = idx;
            }
            var groupMap = root.Elements("group").Select(e => doc.Groups.Add((string)e.Attribute("name")) is int g && g >= 0 ? g : doc.Groups.Add((string)null)).ToArray();
            RhinoObject Remap(RhinoObject o)
            {
                if (o == null) return null;
                var a = o.Attributes;
                a.LayerIndex = a.LayerIndex >= 0 && a.LayerIndex < layerMap.Length ? layerMap[a.LayerIndex] : doc.Layers.CurrentLayerIndex;
                var groups = a.GetGroupList() ?? new int[0];
                foreach (var g in groups) a.RemoveFromGroup(g);
                foreach (var g in groups) if (g < groupMap.Length) a.AddToGroup(groupMap[g]);
                return o;
            }
            var blocks = new List<InstanceDefinition>();
            foreach (var e in root.Elements("block"))
            {
                var def = (bool)e.Attribute("deleted") ? null : doc.InstanceDefinitions.Find((string)e.Attribute("name"));
                if (def == null && !(bool)e.Attribute("deleted"))
                {
                    def = new InstanceDefinition { Name = (string)e.Attribute("name"), Id = Guid.NewGuid(), Description = (string)e.Attribute("description") };
                    def.Objects = e.Elements("object").Select(x => Remap(ReadObject(doc, x, blocks))).Where(o => o != null).ToList();
                    doc.InstanceDefinitions.AddRestored(def);
                }
                blocks.Add(def);
            }
            foreach (var e in root.Elements("object"))
            {
                var obj = Remap(ReadObject(doc, e, blocks));
                if (obj != null) doc.Objects.AddObject(obj, obj.Attributes, Guid.Empty);
            }
        }

        private static XElement WriteObject(RhinoObject o)
        {
            var a = o.Attributes;
            var e = new XElement("object", new XAttribute("id", o.Id), new XAttribute("layer", a.LayerIndex), new XAttribute("name", a.Name ?? ""),
                new XAttribute("color", a.ObjectColor.ToArgb()), new XAttribute("colorsource", a.ColorSource), new XAttribute("visible", a.Visible),
                new XAttribute("groups", string.Join(" ", a.GetGroupList() ?? new int[0])));
            foreach (var kv in a.GetUserStrings().AllKeys) e.Add(new XElement("user", new XAttribute("key", kv), new XAttribute("value", a.GetUserString(kv))));
            if (o is InstanceObject io)
            {
                var x = io.InstanceXform;
                e.Add(new XAttribute("block", io.InstanceDefinition.Index), new XAttribute("xform", string.Join(" ",
                    new[] { x.M00, x.M01, x.M02, x.M03, x.M10, x.M11, x.M12, x.M13, x.M20, x.M21, x.M22, x.M23, x.M30, x.M31, x.M32, x.M33 }.Select(F))));
                return e;
            }
            var g = WriteGeometry(o.Geometry);
            if (g == null) { RhinoApp.WriteLine($"Object {o.Id} ({o.Geometry?.GetType().Name}) is not saved: that geometry is not in the file format."); return null; }
            e.Add(g);
            return e;
        }

        /// <summary>blocks: the file's block definitions by file index (import); null = the document's own.</summary>
        private static RhinoObject ReadObject(RhinoDoc doc, XElement e, IList<InstanceDefinition> blocks = null)
        {
            var a = new ObjectAttributes
            {
                LayerIndex = (int)e.Attribute("layer"), Name = (string)e.Attribute("name"), ObjectColor = Color.FromArgb((int)e.Attribute("color")),
                ColorSource = Enum.TryParse((string)e.Attribute("colorsource"), out ObjectColorSource cs) ? cs : ObjectColorSource.ColorFromLayer,
                Visible = (bool)e.Attribute("visible"),
            };
            foreach (var g in ((string)e.Attribute("groups") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) a.AddToGroup(int.Parse(g, Inv));
            foreach (var s in e.Elements("user")) a.SetUserString((string)s.Attribute("key"), (string)s.Attribute("value"));
            RhinoObject obj;
            if (e.Attribute("block") != null)
            {
                var m = ((string)e.Attribute("xform")).Split(' ').Select(s => double.Parse(s, Inv)).ToArray();
                var x = new Transform
                {
                    M00 = m[0], M01 = m[1], M02 = m[2], M03 = m[3], M10 = m[4], M11 = m[5], M12 = m[6], M13 = m[7],
                    M20 = m[8], M21 = m[9], M22 = m[10], M23 = m[11], M30 = m[12], M31 = m[13], M32 = m[14], M33 = m[15],
                };
                int b = (int)e.Attribute("block");
                var def = blocks == null ? doc.InstanceDefinitions[b] : b < blocks.Count ? blocks[b] : null;
                if (def == null) return null;
                obj = new InstanceObject(def, x);
            }
            else
            {
                var geom = e.Elements().Where(x => x.Name != "user").Select(ReadGeometry).FirstOrDefault();
                if (geom == null) { RhinoApp.WriteLine($"Object {(string)e.Attribute("id")} is left out: its geometry could not be read."); return null; }
                obj = new RhinoObject(geom);
            }
            obj.Document = doc;
            obj.Id = (Guid)e.Attribute("id");
            obj.Attributes = a;
            return obj;
        }

        /// <summary>One element per geometry kind (curves keep their domain); null when the kind is not in the format.</summary>
        private static XElement WriteGeometry(GeometryBase g)
        {
            var e = WriteShape(g);
            if (e != null && g is Curve c) e.Add(new XAttribute("domain", F(c.Domain.T0) + " " + F(c.Domain.T1)));
            return e;
        }

        private static XElement WriteShape(GeometryBase g)
        {
            switch (g)
            {
                case Rhino.Geometry.Point p: return new XElement("point", new XAttribute("at", P(p.Location)));
                case TextDot t: return new XElement("dot", new XAttribute("at", P(t.Point)), new XAttribute("text", t.Text ?? ""));
                case Leader l: return new XElement("leader", new XAttribute("plane", Pl(l.Plane)), new XAttribute("text", l.PlainText ?? ""),
                    new XAttribute("points", string.Join(" ", l.Points2D.Select(q => F(q.X) + "," + F(q.Y)))));
                case LineCurve lc: return new XElement("line", new XAttribute("from", P(lc.Line.From)), new XAttribute("to", P(lc.Line.To)));
                case ArcCurve ac: return new XElement("arc", new XAttribute("plane", Pl(ac.Arc.Plane)), new XAttribute("radius", F(ac.Arc.Radius)),
                    new XAttribute("angles", F(ac.Arc.AngleDomain.T0) + " " + F(ac.Arc.AngleDomain.T1)));
                case PolyCurve pc: return new XElement("polycurve", Enumerable.Range(0, pc.SegmentCount).Select(i => WriteGeometry(pc.SegmentCurve(i))));
                // A NURBS curve is written only as its segments, so the control points, weights
                // and knots that a .3dm file stores are not kept.
                case NurbsCurve n: return new XElement("nurbs", n.DuplicateSegments().Select(WriteGeometry));
                case Curve c when c.TryGetPolyline(out Polyline pl): return new XElement("polyline", new XAttribute("points", string.Join(" ", pl.Select(P))));
                case Curve c: return new XElement("polycurve", c.DuplicateSegments().Select(WriteGeometry));
                // Only vertex positions and faces are written; the normals, texture coordinates
                // and vertex colours that a .3dm file keeps are dropped.
                case Mesh m: return new XElement("mesh", new XAttribute("vertices", string.Join(" ", m.Vertices.P.Select(P))),
                    new XAttribute("faces", string.Join(" ", m.Faces.Select(f => $"{f.A},{f.B},{f.C},{f.D}"))));
                // An extrusion is written as a brep and reads back as a Brep, not as the Extrusion
                // that Rhino's files keep.
                case Extrusion x: return WriteGeometry(x.ToBrep());
                // Each face is written as its untrimmed underlying surface, so trims and edges are
                // lost, unlike a .3dm file, which keeps the trimmed brep.
                case Brep b: return new XElement("brep", b.Faces.Select(f => WriteGeometry(f.UnderlyingSurface())));
                // Only the four corner points are kept and read back through
                // NurbsSurface.CreateFromCorners, so any surface returns as the patch spanned by
                // its corners, where Rhino's files store the surface exactly.
                case Surface s:
                    Interval u = s.Domain(0), v = s.Domain(1);
                    return new XElement("surface", new XAttribute("corners", string.Join(" ",
                        new[] { s.PointAt(u.T0, v.T0), s.PointAt(u.T1, v.T0), s.PointAt(u.T1, v.T1), s.PointAt(u.T0, v.T1) }.Select(P))));
                default: return null;
            }
        }

        private static GeometryBase ReadGeometry(XElement e)
        {
            var g = ReadShape(e);
            var d = ((string)e.Attribute("domain"))?.Split(' ').Select(s => double.Parse(s, Inv)).ToArray();
            if (g is Curve c && d != null) c.Domain = new Interval(d[0], d[1]);
            return g;
        }

        private static GeometryBase ReadShape(XElement e)
        {
            string A(string n) => (string)e.Attribute(n);
            Point3d[] Pts(string n) => A(n).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(ParseP).ToArray();
            switch (e.Name.LocalName)
            {
                case "point": return new Rhino.Geometry.Point(ParseP(A("at")));
                case "dot": return new TextDot(A("text"), ParseP(A("at")));
                case "leader":
                    return new Leader
                    {
                        Plane = ParsePl(A("plane")), PlainText = A("text"),
                        Points2D = A("points").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(s => s.Split(',')).Select(s => new Point2d(double.Parse(s[0], Inv), double.Parse(s[1], Inv))).ToArray(),
                    };
                case "line": return new LineCurve(new Line(ParseP(A("from")), ParseP(A("to"))));
                case "arc":
                    var t = A("angles").Split(' ').Select(s => double.Parse(s, Inv)).ToArray();
                    return new ArcCurve(new Arc(new Circle(ParsePl(A("plane")), double.Parse(A("radius"), Inv)), new Interval(t[0], t[1])));
                case "polyline": return new PolylineCurve(Pts("points"));
                case "polycurve":
                    var pc = new PolyCurve();
                    foreach (var s in e.Elements()) if (ReadGeometry(s) is Curve c) pc.Append(c);
                    return pc;
                case "nurbs":
                    var parts = e.Elements().Select(ReadGeometry).OfType<Curve>().ToList();
                    if (parts.Count == 1) return new NurbsCurve(parts[0]);
                    var joined = new PolyCurve();
                    foreach (var part in parts) joined.Append(part);
                    return new NurbsCurve(joined);
                case "mesh":
                    var m = new Mesh();
                    foreach (var p in Pts("vertices")) m.Vertices.Add(p);
                    foreach (var f in A("faces").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Split(',').Select(int.Parse).ToArray()))
                        m.Faces.AddFace(new MeshFace(f[0], f[1], f[2], f[3]));
                    return m;
                case "surface":
                    var k = Pts("corners");
                    return NurbsSurface.CreateFromCorners(k[0], k[1], k[2], k[3]);
                case "brep":
                    var b = new Brep();
                    foreach (var s in e.Elements()) if (ReadGeometry(s) is Surface srf) b.AddFace(srf);
                    return b;
                default: return null;
            }
        }

        private static string F(double d) => d.ToString("R", Inv);
        private static double D(XElement e, string name, double fallback) => double.TryParse((string)e.Attribute(name), NumberStyles.Float, Inv, out double d) ? d : fallback;
        private static string P(Point3d p) => F(p.X) + "," + F(p.Y) + "," + F(p.Z);
        private static string V(Vector3d v) => F(v.X) + "," + F(v.Y) + "," + F(v.Z);

        private static Point3d ParseP(string s)
        {
            var v = s.Split(',').Select(x => double.Parse(x, Inv)).ToArray();
            return new Point3d(v[0], v[1], v[2]);
        }

        private static string Pl(Plane p) => P(p.Origin) + " " + V(p.XAxis) + " " + V(p.YAxis);

        private static Plane ParsePl(string s)
        {
            var p = s.Split(' ').Select(ParseP).ToArray();
            return new Plane(p[0], p[1] - Point3d.Origin, p[2] - Point3d.Origin);
        }
    }
}

namespace Rhino.DocObjects
{
    /// <summary>Brep views of picked geometry for ObjRef, and sub-objects (#n/e2 = edge 2, #n/f0 = face 0).</summary>
    internal static class HostGeometry
    {
        internal static Surface SingleFace(GeometryBase g) => g is Brep b && b.Faces.Count == 1 ? b.Faces[0] : null;

        internal static Brep ToBrep(GeometryBase g) => g switch
        {
            Brep b => b,
            Extrusion x => x.ToBrep(),
            BrepFace f => f.Brep,
            Surface s => Brep.CreateFromSurface(s),
            _ => null,
        };

        internal static GeometryBase Edge(GeometryBase g, string sub)
        {
            var b = ToBrep(g);
            if (b == null || sub.Length < 2 || !int.TryParse(sub.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return null;
            if (sub[0] == 'e' && i >= 0 && i < b.Edges.Count) return b.Edges[i];
            if (sub[0] == 'f' && i >= 0 && i < b.Faces.Count) return b.Faces[i];
            return null;
        }
    }
}
