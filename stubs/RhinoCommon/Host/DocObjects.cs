// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using System.Collections.Specialized;
using System.Drawing;

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType : uint
    {
        None = 0, Point = 1, Curve = 4, Surface = 8, Brep = 0x10, Mesh = 0x20, Annotation = 0x200,
        InstanceReference = 0x1000, TextDot = 0x2000, PolysrfFilter = 0x200000, EdgeFilter = 0x400000,
        Extrusion = 0x40000000, AnyObject = 0xFFFFFFFF,
    }

    public enum ObjectColorSource { ColorFromLayer = 0, ColorFromObject = 1, ColorFromMaterial = 2, ColorFromParent = 3 }

    internal static class ObjectTypes
    {
        /// <summary>The object's type; surfaces count as breps (Rhino adds them as breps).</summary>
        internal static ObjectType Of(RhinoObject obj) => obj is InstanceObject ? ObjectType.InstanceReference : obj.Geometry switch
        {
            Rhino.Geometry.Point => ObjectType.Point,
            Curve => ObjectType.Curve,
            Extrusion => ObjectType.Extrusion,
            Brep or Surface => ObjectType.Brep,
            Mesh => ObjectType.Mesh,
            TextDot => ObjectType.TextDot,
            AnnotationBase => ObjectType.Annotation,
            _ => ObjectType.None,
        };

        /// <summary>Filter match, lenient: curves pass as edges, breps and extrusions as surfaces and polysurfaces.</summary>
        internal static bool Matches(RhinoObject obj, ObjectType filter)
        {
            if (filter == ObjectType.None || filter == ObjectType.AnyObject) return true;
            var t = Of(obj);
            if (t == ObjectType.Curve) t |= ObjectType.EdgeFilter;
            if (t == ObjectType.Brep || t == ObjectType.Extrusion) t |= ObjectType.Surface | ObjectType.PolysrfFilter;
            return (t & filter) != 0;
        }
    }

    public class ObjectAttributes
    {
        private Dictionary<string, string> m_strings = new Dictionary<string, string>();
        private List<int> m_groups = new List<int>();

        public int LayerIndex { get; set; }
        public string Name { get; set; } = "";
        public Color ObjectColor { get; set; } = Color.Black;
        public ObjectColorSource ColorSource { get; set; } = ObjectColorSource.ColorFromLayer;
        public bool Visible { get; set; } = true;

        /// <summary>Sets a user string; a null value removes the key.</summary>
        public bool SetUserString(string key, string value)
        {
            if (string.IsNullOrEmpty(key)) return false;
            if (value == null) m_strings.Remove(key);
            else m_strings[key] = value;
            return true;
        }

        public string GetUserString(string key) => key != null && m_strings.TryGetValue(key, out var v) ? v : null;

        public NameValueCollection GetUserStrings()
        {
            var c = new NameValueCollection();
            foreach (var kv in m_strings) c.Add(kv.Key, kv.Value);
            return c;
        }

        /// <summary>Indices of the groups the object belongs to, or null when none.</summary>
        public int[] GetGroupList() => m_groups.Count == 0 ? null : m_groups.ToArray();
        public void AddToGroup(int groupIndex) { if (groupIndex >= 0 && !m_groups.Contains(groupIndex)) m_groups.Add(groupIndex); }
        public void RemoveFromGroup(int groupIndex) => m_groups.Remove(groupIndex);

        public ObjectAttributes Duplicate()
        {
            var a = (ObjectAttributes)MemberwiseClone();
            a.m_strings = new Dictionary<string, string>(m_strings);
            a.m_groups = new List<int>(m_groups);
            return a;
        }
    }

    /// <summary>An object of the document: geometry plus attributes, with a Guid and an add-order serial number.</summary>
    public class RhinoObject
    {
        internal RhinoObject(GeometryBase geometry) { Geometry = geometry; }

        public RhinoDoc Document { get; internal set; }
        public Guid Id { get; internal set; }
        /// <summary>1-based add order in the document (0 for objects inside block definitions).</summary>
        public uint RuntimeSerialNumber { get; internal set; }
        public virtual GeometryBase Geometry { get; internal set; }
        public ObjectAttributes Attributes { get; set; } = new ObjectAttributes();
        public string Name { get => Attributes.Name; set => Attributes.Name = value; }
        public ObjectType ObjectType => ObjectTypes.Of(this);
        public bool IsDeleted { get; internal set; }
        public bool IsHidden => !Attributes.Visible;
        /// <summary>
        /// Always false because the stub keeps no lock state, whereas Rhino reports objects that
        /// are locked.
        /// </summary>
        public bool IsLocked => false;
        internal bool Selected;

        /// <summary>
        /// ignoreGripsState and ignoreLayerLocking have no effect here, since no grips or locks are
        /// kept, whereas Rhino takes both into account.
        /// </summary>
        public bool IsSelectable(bool ignoreSelectionState, bool ignoreGripsState, bool ignoreLayerLocking, bool ignoreLayerVisibility) =>
            !IsDeleted && !IsHidden && (ignoreSelectionState || !Selected)
            && (ignoreLayerVisibility || Document?.Layers[Attributes.LayerIndex]?.IsVisible != false);

        /// <summary>Selects or unselects; returns 1 when the object is in the asked state.</summary>
        public int Select(bool on)
        {
            if (on && !IsSelectable(true, true, true, false)) return 0;
            // Unselecting also returns 1 here, whereas Rhino returns the selection state
            // afterwards (0 not selected, 1 selected, 2 selected persistently), so unselecting
            // gives 0.
            Selected = on;
            return 1;
        }

        /// <summary>
        /// Nothing is written back, and the result only tells whether the object is not deleted,
        /// whereas Rhino commits pending attribute and geometry edits to the document.
        /// </summary>
        public bool CommitChanges() => !IsDeleted;
        public GeometryBase DuplicateGeometry() => Geometry?.Duplicate();
        public override string ToString() => $"#{RuntimeSerialNumber} {ObjectType} {Id}";
    }

    /// <summary>A block instance: a definition placed by a transform.</summary>
    public class InstanceObject : RhinoObject
    {
        internal InstanceObject(InstanceDefinition definition, Transform xform) : base(null) { InstanceDefinition = definition; InstanceXform = xform; }
        public InstanceDefinition InstanceDefinition { get; internal set; }
        public Transform InstanceXform { get; internal set; }
        public override GeometryBase Geometry => new InstanceReferenceGeometry(InstanceDefinition.Id, InstanceXform);
    }

    /// <summary>Reference to a document object, or to a sub-object (an edge) of it.</summary>
    public class ObjRef : IDisposable
    {
        private readonly RhinoDoc m_doc;
        private readonly GeometryBase m_sub;

        public ObjRef(RhinoDoc doc, Guid id) { m_doc = doc; ObjectId = id; }
        public ObjRef(RhinoObject rhinoObject) { m_doc = rhinoObject?.Document; ObjectId = rhinoObject?.Id ?? Guid.Empty; }
        internal ObjRef(RhinoObject rhinoObject, GeometryBase subObject) : this(rhinoObject) { m_sub = subObject; }

        public Guid ObjectId { get; }
        public RhinoObject Object() => m_doc?.Objects.Find(ObjectId);
        public GeometryBase Geometry() => m_sub ?? Object()?.Geometry;
        public Curve Curve() => Geometry() as Curve;
        public Surface Surface() => Geometry() as Surface ?? HostGeometry.SingleFace(Geometry());
        public Brep Brep() => HostGeometry.ToBrep(Geometry());
        public void Dispose() { }
        public override string ToString() => ObjectId.ToString();
    }

    public abstract class ModelComponent : Rhino.Runtime.CommonObject
    {
        public virtual string Name { get; set; } = "";
        public Guid Id { get; set; }
        public int Index { get; set; } = -1;
        public bool IsDeleted { get; internal set; }
    }

    public sealed class Layer : ModelComponent
    {
        internal RhinoDoc Doc;
        public Color Color { get; set; } = Color.Black;
        public bool IsVisible { get; set; } = true;
        public Guid ParentLayerId { get; set; }

        /// <summary>Name with its parents' names, "Parent::Child".</summary>
        public string FullPath
        {
            get
            {
                var parent = ParentLayerId == Guid.Empty ? null : Doc?.Layers.FindId(ParentLayerId);
                return parent == null || parent == this ? Name : parent.FullPath + "::" + Name;
            }
        }

        internal Layer Clone() => (Layer)MemberwiseClone();
        public override string ToString() => FullPath;
    }

    public sealed class InstanceDefinition : ModelComponent
    {
        internal RhinoDoc Doc;
        internal List<RhinoObject> Objects = new List<RhinoObject>();
        public string Description { get; set; } = "";
        public RhinoObject[] GetObjects() => Objects.ToArray();

        /// <summary>Instances of this definition placed in the document.</summary>
        public InstanceObject[] GetReferences(int wheretoLook) =>
            Doc == null ? new InstanceObject[0] : Doc.Objects.OfType<InstanceObject>().Where(i => i.InstanceDefinition == this).ToArray();
    }

    public class ConstructionPlane
    {
        public string Name { get; set; } = "";
        public Plane Plane { get; set; } = Plane.WorldXY;
    }
}

namespace Rhino.Geometry
{
    /// <summary>A block instance's geometry: its definition's id and placing transform; the document adds it as a new instance.</summary>
    public class InstanceReferenceGeometry : GeometryBase
    {
        public InstanceReferenceGeometry(Guid instanceDefinitionId, Transform transform) { ParentIdefId = instanceDefinitionId; Xform = transform; }
        public Guid ParentIdefId { get; }
        public Transform Xform { get; }
    }
}
