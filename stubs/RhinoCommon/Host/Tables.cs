// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using System.Collections;
using Rhino.Display;

namespace Rhino.DocObjects.Tables
{
    /// <summary>The document's objects, kept in add order (deleted ones stay, marked, so serial numbers hold).</summary>
    public sealed class ObjectTable : IEnumerable<RhinoObject>
    {
        /// <summary>
        /// Deleted objects stay in this list, so an object's RuntimeSerialNumber is always its
        /// place in add order plus one, and FindBySerial reads it back by that position.
        /// </summary>
        private readonly List<RhinoObject> m_all = new List<RhinoObject>();
        private readonly Dictionary<Guid, RhinoObject> m_byId = new Dictionary<Guid, RhinoObject>();

        internal ObjectTable(RhinoDoc doc) { Document = doc; }
        public RhinoDoc Document { get; }

        public RhinoObject Find(Guid objectId) => m_byId.TryGetValue(objectId, out var o) && !o.IsDeleted ? o : null;
        internal RhinoObject FindBySerial(long n) => n >= 1 && n <= m_all.Count && !m_all[(int)n - 1].IsDeleted ? m_all[(int)n - 1] : null;

        public Guid Add(GeometryBase geometry) => Add(geometry, null);
        public Guid Add(GeometryBase geometry, ObjectAttributes attributes) =>
            geometry is InstanceReferenceGeometry r ? AddInstanceObject(Document.InstanceDefinitions.FirstOrDefault(d => d.Id == r.ParentIdefId)?.Index ?? -1, r.Xform, attributes) :
            geometry == null || !geometry.IsValid ? Guid.Empty : AddObject(new RhinoObject(geometry.Duplicate()), attributes, Guid.Empty).Id;

        public Guid AddPoint(Point3d point) => AddPoint(point, null);
        public Guid AddPoint(Point3d point, ObjectAttributes attributes) => point.IsValid ? Add(new Rhino.Geometry.Point(point), attributes) : Guid.Empty;
        public Guid AddLine(Point3d from, Point3d to) => AddLine(new Line(from, to), null);
        public Guid AddLine(Point3d from, Point3d to, ObjectAttributes attributes) => AddLine(new Line(from, to), attributes);
        public Guid AddLine(Line line) => AddLine(line, null);
        public Guid AddLine(Line line, ObjectAttributes attributes) => line.IsValid ? Add(new LineCurve(line), attributes) : Guid.Empty;
        public Guid AddPolyline(IEnumerable<Point3d> points) => AddPolyline(points, null);
        public Guid AddPolyline(IEnumerable<Point3d> points, ObjectAttributes attributes) => Add(new PolylineCurve(points), attributes);
        public Guid AddArc(Arc arc) => AddArc(arc, null);
        public Guid AddArc(Arc arc, ObjectAttributes attributes) => arc.IsValid ? Add(new ArcCurve(arc), attributes) : Guid.Empty;
        public Guid AddCurve(Curve curve) => Add(curve, null);
        public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);
        public Guid AddSurface(Surface surface) => Add(surface, null);
        public Guid AddSurface(Surface surface, ObjectAttributes attributes) => Add(surface, attributes);
        public Guid AddLeader(Leader leader) => Add(leader, null);
        public Guid AddLeader(Leader leader, ObjectAttributes attributes) => Add(leader, attributes);

        public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform) => AddInstanceObject(instanceDefinitionIndex, instanceXform, null);
        public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform, ObjectAttributes attributes)
        {
            var def = Document.InstanceDefinitions[instanceDefinitionIndex];
            return def == null || def.IsDeleted ? Guid.Empty : AddObject(new InstanceObject(def, instanceXform), attributes, Guid.Empty).Id;
        }

        /// <summary>Adds an object; without attributes it goes on the current layer. A given free id is kept.</summary>
        internal RhinoObject AddObject(RhinoObject obj, ObjectAttributes attributes, Guid id)
        {
            obj.Document = Document;
            obj.Attributes = attributes?.Duplicate() ?? new ObjectAttributes { LayerIndex = Document.Layers.CurrentLayerIndex };
            obj.Id = id == Guid.Empty || m_byId.ContainsKey(id) ? Guid.NewGuid() : id;
            m_all.Add(obj);
            obj.RuntimeSerialNumber = (uint)m_all.Count;
            m_byId[obj.Id] = obj;
            return obj;
        }

        public bool Delete(Guid objectId, bool quiet) => Delete(Find(objectId), quiet);
        public bool Delete(ObjRef objref, bool quiet) => objref != null && Delete(objref.ObjectId, quiet);
        public bool Delete(RhinoObject obj, bool quiet)
        {
            if (obj == null || obj.IsDeleted || obj.Document != Document) return false;
            obj.IsDeleted = true;
            obj.Selected = false;
            return true;
        }

        public int Delete(IEnumerable<Guid> objectIds, bool quiet) => objectIds.Count(id => Delete(id, quiet));

        public bool Replace(ObjRef objref, TextDot dot) => ReplaceGeometry(objref?.ObjectId ?? Guid.Empty, dot);

        internal bool ReplaceGeometry(Guid id, GeometryBase geometry)
        {
            var obj = Find(id);
            if (obj == null || obj is InstanceObject || geometry == null || !geometry.IsValid) return false;
            obj.Geometry = geometry.Duplicate();
            return true;
        }

        /// <summary>Transforms in place (keeping the id) or adds a transformed copy.</summary>
        public Guid Transform(RhinoObject obj, Transform xform, bool deleteOriginal)
        {
            if (obj == null || obj.IsDeleted) return Guid.Empty;
            if (obj is InstanceObject io)
            {
                if (deleteOriginal) { io.InstanceXform = xform * io.InstanceXform; return io.Id; }
                return AddInstanceObject(io.InstanceDefinition.Index, xform * io.InstanceXform, io.Attributes);
            }
            var g = obj.Geometry?.Duplicate();
            if (g == null || !g.Transform(xform)) return Guid.Empty;
            if (!deleteOriginal) return Add(g, obj.Attributes);
            obj.Geometry = g;
            return obj.Id;
        }

        public bool ModifyAttributes(RhinoObject obj, ObjectAttributes newAttributes, bool quiet)
        {
            if (obj == null || obj.IsDeleted || newAttributes == null) return false;
            obj.Attributes = newAttributes.Duplicate();
            return true;
        }

        /// <summary>
        /// ignoreLayerMode is ignored here, and hiding only clears Attributes.Visible and
        /// deselects; Rhino's Hide puts the object into its hidden object mode instead.
        /// </summary>
        public bool Hide(Guid objectId, bool ignoreLayerMode) => SetVisible(Find(objectId), false);
        public bool Show(Guid objectId, bool ignoreLayerMode) => SetVisible(Find(objectId), true);

        private static bool SetVisible(RhinoObject obj, bool visible)
        {
            if (obj == null) return false;
            obj.Attributes.Visible = visible;
            if (!visible) obj.Selected = false;
            return true;
        }

        public bool Select(Guid objectId) => Find(objectId)?.Select(true) == 1;
        public int UnselectAll() => this.Where(o => o.Selected).Count(o => o.Select(false) == 1);
        /// <summary>
        /// Both flags are ignored here, so every selected object is returned; Rhino leaves lights
        /// and grips out unless these flags ask for them.
        /// </summary>
        public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) => this.Where(o => o.Selected).ToList();
        public IEnumerable<RhinoObject> GetObjectList(ObjectType typeFilter) => this.Where(o => ObjectTypes.Matches(o, typeFilter)).ToList();
        public RhinoObject[] FindByLayer(Layer layer) => layer == null ? new RhinoObject[0] : this.Where(o => o.Attributes.LayerIndex == layer.Index).ToArray();

        public IEnumerator<RhinoObject> GetEnumerator() => m_all.Where(o => !o.IsDeleted).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Layers by index; a new document has the layer "Default" (index 0, current).</summary>
    public sealed class LayerTable : IEnumerable<Layer>
    {
        private readonly List<Layer> m_layers = new List<Layer>();
        private int m_current;

        internal LayerTable(RhinoDoc doc) { Document = doc; Add(new Layer { Name = "Default" }); }
        public RhinoDoc Document { get; }
        public int Count => m_layers.Count;
        public Layer this[int index] => index >= 0 && index < m_layers.Count ? m_layers[index] : null;
        public int CurrentLayerIndex => m_current;

        public bool SetCurrentLayerIndex(int layerIndex, bool quiet)
        {
            if (this[layerIndex] == null || this[layerIndex].IsDeleted) return false;
            m_current = layerIndex;
            return true;
        }

        /// <summary>Adds a copy of the layer; -1 when the name is empty, the parent unknown or a sibling has the name.</summary>
        public int Add(Layer layer)
        {
            if (layer == null || string.IsNullOrEmpty(layer.Name) || !NameFree(layer.Name, layer.ParentLayerId, -1)) return -1;
            if (layer.ParentLayerId != Guid.Empty && FindId(layer.ParentLayerId) == null) return -1;
            var l = layer.Clone();
            l.Doc = Document;
            l.Index = m_layers.Count;
            l.IsDeleted = false;
            if (l.Id == Guid.Empty || FindId(l.Id) != null) l.Id = Guid.NewGuid();
            m_layers.Add(l);
            return l.Index;
        }

        private bool NameFree(string name, Guid parentId, int exceptIndex) => !m_layers.Any(l =>
            !l.IsDeleted && l.Index != exceptIndex && l.ParentLayerId == parentId && string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));

        public Layer FindId(Guid layerId) => m_layers.FirstOrDefault(l => l.Id == layerId && !l.IsDeleted);
        public Layer FindName(string layerName) => m_layers.FirstOrDefault(l => !l.IsDeleted && string.Equals(l.Name, layerName, StringComparison.OrdinalIgnoreCase));

        public int FindByFullPath(string layerPath, int notFoundReturnValue) =>
            m_layers.FirstOrDefault(l => !l.IsDeleted && string.Equals(l.FullPath, layerPath, StringComparison.OrdinalIgnoreCase))?.Index ?? notFoundReturnValue;

        public bool Modify(Layer newSettings, int layerIndex, bool quiet)
        {
            var l = this[layerIndex];
            // Only the name, color, visibility and parent below are taken from newSettings in this
            // stub; Rhino's Modify applies all of the layer's settings.
            if (l == null || l.IsDeleted || newSettings == null || !NameFree(newSettings.Name, newSettings.ParentLayerId, layerIndex)) return false;
            l.Name = newSettings.Name;
            l.Color = newSettings.Color;
            l.IsVisible = newSettings.IsVisible;
            l.ParentLayerId = newSettings.ParentLayerId;
            return true;
        }

        /// <summary>Deletes the layer, its sub-layers and every object on them (not the current layer).</summary>
        public bool Purge(int layerIndex, bool quiet)
        {
            var l = this[layerIndex];
            if (l == null || l.IsDeleted || layerIndex == m_current) return false;
            foreach (var child in m_layers.Where(c => !c.IsDeleted && c.ParentLayerId == l.Id).ToList())
                if (!Purge(child.Index, quiet)) return false;
            foreach (var o in Document.Objects.FindByLayer(l)) Document.Objects.Delete(o, true);
            l.IsDeleted = true;
            return true;
        }

        /// <summary>Replaces all layers by those read from a file (indices and ids kept).</summary>
        internal void Restore(List<Layer> layers, int current)
        {
            m_layers.Clear();
            foreach (var l in layers) { l.Doc = Document; l.Index = m_layers.Count; m_layers.Add(l); }
            m_current = this[current] != null && !this[current].IsDeleted ? current : 0;
        }

        public IEnumerator<Layer> GetEnumerator() => m_layers.Where(l => !l.IsDeleted).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Groups by index; membership is kept in each object's attributes, as in Rhino.</summary>
    public sealed class GroupTable
    {
        internal readonly List<string> Names = new List<string>();
        internal readonly HashSet<int> Deleted = new HashSet<int>();

        internal GroupTable(RhinoDoc doc) { Document = doc; }
        public RhinoDoc Document { get; }
        public int Count => Names.Count;

        /// <summary>Adds an empty group; -1 when another group has the name.</summary>
        public int Add(string groupName)
        {
            if (!string.IsNullOrEmpty(groupName) && Names.Where((n, i) => !Deleted.Contains(i)).Any(n => string.Equals(n, groupName, StringComparison.OrdinalIgnoreCase)))
                return -1;
            Names.Add(groupName ?? "");
            return Names.Count - 1;
        }

        public int Add(IEnumerable<Guid> objectIds)
        {
            int index = Add((string)null);
            foreach (var id in objectIds) AddToGroup(index, id);
            return index;
        }

        public bool AddToGroup(int groupIndex, Guid objectId)
        {
            var obj = Document.Objects.Find(objectId);
            if (obj == null || groupIndex < 0 || groupIndex >= Names.Count || Deleted.Contains(groupIndex)) return false;
            obj.Attributes.AddToGroup(groupIndex);
            return true;
        }

        public RhinoObject[] GroupMembers(int groupIndex) =>
            Document.Objects.Where(o => o.Attributes.GetGroupList()?.Contains(groupIndex) == true).ToArray();

        public bool Delete(int groupIndex)
        {
            if (groupIndex < 0 || groupIndex >= Names.Count || !Deleted.Add(groupIndex)) return false;
            foreach (var o in GroupMembers(groupIndex)) o.Attributes.RemoveFromGroup(groupIndex);
            return true;
        }
    }

    /// <summary>Block definitions; their objects live in the definition, not in the object table.</summary>
    public sealed class InstanceDefinitionTable : IEnumerable<InstanceDefinition>
    {
        private readonly List<InstanceDefinition> m_defs = new List<InstanceDefinition>();

        internal InstanceDefinitionTable(RhinoDoc doc) { Document = doc; }
        public RhinoDoc Document { get; }
        public int Count => m_defs.Count;
        public InstanceDefinition this[int index] => index >= 0 && index < m_defs.Count ? m_defs[index] : null;

        public InstanceDefinition Find(string instanceDefinitionName) =>
            m_defs.FirstOrDefault(d => !d.IsDeleted && string.Equals(d.Name, instanceDefinitionName, StringComparison.OrdinalIgnoreCase));

        /// <summary>Adds a definition from copies of the geometry, moved so basePoint becomes the origin.</summary>
        public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
        {
            if (string.IsNullOrEmpty(name) || Find(name) != null) return -1;
            var def = new InstanceDefinition { Doc = Document, Name = name, Description = description ?? "", Id = Guid.NewGuid(), Index = m_defs.Count };
            if (!SetGeometry(def, geometry, attributes, basePoint)) return -1;
            m_defs.Add(def);
            return def.Index;
        }

        public bool ModifyGeometry(int idefIndex, IEnumerable<GeometryBase> newGeometry, IEnumerable<ObjectAttributes> newAttributes)
        {
            var def = this[idefIndex];
            return def != null && !def.IsDeleted && SetGeometry(def, newGeometry, newAttributes, Point3d.Origin);
        }

        public bool Delete(int idefIndex, bool deleteReferences, bool quiet)
        {
            var def = this[idefIndex];
            if (def == null || def.IsDeleted) return false;
            var refs = def.GetReferences(0);
            if (refs.Length > 0 && !deleteReferences) return false;
            foreach (var r in refs) Document.Objects.Delete(r, true);
            def.IsDeleted = true;
            return true;
        }

        private static bool SetGeometry(InstanceDefinition def, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes, Point3d basePoint)
        {
            var geoms = geometry?.Where(g => g != null).ToList();
            if (geoms == null || geoms.Count == 0) return false;
            var attrs = attributes?.ToList() ?? new List<ObjectAttributes>();
            var move = Transform.Translation(Point3d.Origin - basePoint);
            def.Objects = geoms.Select((g, i) =>
            {
                var dup = g.Duplicate();
                if (basePoint != Point3d.Origin) dup.Transform(move);
                var obj = dup is InstanceReferenceGeometry r ? new InstanceObject(def.Doc.InstanceDefinitions.FirstOrDefault(d => d.Id == r.ParentIdefId), r.Xform) : new RhinoObject(dup);
                obj.Document = def.Doc;
                obj.Id = Guid.NewGuid();
                obj.Attributes = i < attrs.Count && attrs[i] != null ? attrs[i].Duplicate() : new ObjectAttributes();
                return obj;
            }).ToList();
            return true;
        }

        internal void AddRestored(InstanceDefinition def) { def.Doc = Document; def.Index = m_defs.Count; m_defs.Add(def); }

        public IEnumerator<InstanceDefinition> GetEnumerator() => m_defs.Where(d => !d.IsDeleted).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The standard views; nothing is drawn, a redraw only runs the enabled conduits.</summary>
    public sealed class ViewTable
    {
        private readonly List<RhinoView> m_views;

        internal ViewTable(RhinoDoc doc)
        {
            Document = doc;
            m_views = new List<RhinoView>
            {
                new RhinoView("Top", Plane.WorldXY), new RhinoView("Front", new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.ZAxis)),
                new RhinoView("Right", new Plane(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis)), new RhinoView("Perspective", Plane.WorldXY),
            };
            ActiveView = m_views[3];
        }

        public RhinoDoc Document { get; }
        public RhinoView ActiveView { get; set; }
        public bool RedrawEnabled { get; set; } = true;

        public void Redraw()
        {
            // Only the active view's conduits run here, and nothing else is redrawn; Rhino's
            // Redraw redraws every view of the document.
            if (RedrawEnabled) DisplayConduit.DrawEnabled(ActiveView.ActiveViewport);
        }

        public RhinoView Find(string mainViewportName, bool compareCaseSensitive) => m_views.FirstOrDefault(v =>
            string.Equals(v.ActiveViewport.Name, mainViewportName, compareCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
    }

    public sealed class NamedConstructionPlaneTable : IEnumerable<ConstructionPlane>
    {
        private readonly List<ConstructionPlane> m_planes = new List<ConstructionPlane>();

        internal NamedConstructionPlaneTable(RhinoDoc doc) { Document = doc; }
        public RhinoDoc Document { get; }
        /// <summary>Adds or replaces the named construction plane; returns its index.</summary>
        public int Add(string name, Plane plane)
        {
            int i = m_planes.FindIndex(c => c.Name == name);
            if (i < 0) { m_planes.Add(new ConstructionPlane()); i = m_planes.Count - 1; }
            m_planes[i].Name = name;
            m_planes[i].Plane = plane;
            return i;
        }

        public IEnumerator<ConstructionPlane> GetEnumerator() => m_planes.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
