// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using Rhino.DocObjects.Tables;

namespace Rhino
{
    public class DocumentEventArgs : EventArgs
    {
        internal DocumentEventArgs(RhinoDoc doc) { Document = doc; }
        public RhinoDoc Document { get; }
    }

    public class DocumentOpenEventArgs : DocumentEventArgs
    {
        internal DocumentOpenEventArgs(RhinoDoc doc, string fileName) : base(doc) { FileName = fileName; }
        public string FileName { get; }
        public bool Merge => false;
        public bool Reference => false;
    }

    public class DocumentSaveEventArgs : DocumentEventArgs
    {
        internal DocumentSaveEventArgs(RhinoDoc doc, string fileName) : base(doc) { FileName = fileName; }
        public string FileName { get; }
    }

    /// <summary>The in-memory model; one is active at a time. Save/Open are in DocumentFile.cs.</summary>
    public sealed partial class RhinoDoc
    {
        private static RhinoDoc s_active;

        private RhinoDoc()
        {
            Objects = new ObjectTable(this);
            Layers = new LayerTable(this);
            Groups = new GroupTable(this);
            InstanceDefinitions = new InstanceDefinitionTable(this);
            Views = new ViewTable(this);
            NamedConstructionPlanes = new NamedConstructionPlaneTable(this);
        }

        /// <summary>The active document; the first read creates one (raising NewDocument).</summary>
        public static RhinoDoc ActiveDoc { get => s_active ?? Create(null); set => s_active = value; }

        public ObjectTable Objects { get; }
        public LayerTable Layers { get; }
        public GroupTable Groups { get; }
        public InstanceDefinitionTable InstanceDefinitions { get; }
        public ViewTable Views { get; }
        public NamedConstructionPlaneTable NamedConstructionPlanes { get; }

        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public double ModelAngleToleranceRadians { get; set; } = Math.PI / 180.0;
        public double ModelAngleToleranceDegrees { get => RhinoMath.ToDegrees(ModelAngleToleranceRadians); set => ModelAngleToleranceRadians = RhinoMath.ToRadians(value); }
        public double PageAbsoluteTolerance { get; set; } = 0.001;
        public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Millimeters;

        /// <summary>Full path of the document file; empty while untitled.</summary>
        public string Path { get; private set; } = "";
        public string Name => string.IsNullOrEmpty(Path) ? "" : System.IO.Path.GetFileName(Path);

        public static event EventHandler<DocumentEventArgs> NewDocument;
        public static event EventHandler<DocumentEventArgs> CloseDocument;
        public static event EventHandler<DocumentOpenEventArgs> BeginOpenDocument;
        public static event EventHandler<DocumentOpenEventArgs> EndOpenDocument;
        public static event EventHandler<DocumentSaveEventArgs> BeginSaveDocument;
        public static event EventHandler<DocumentSaveEventArgs> EndSaveDocument;

        /// <summary>Closes the active document and makes a new empty one active.</summary>
        public static RhinoDoc Create(string modelTemplateFileName)
        {
            var doc = Replace();
            NewDocument?.Invoke(null, new DocumentEventArgs(doc));
            return doc;
        }

        // Closes the active document (raising CloseDocument while it is still active) and activates a new one.
        private static RhinoDoc Replace()
        {
            if (s_active != null) CloseDocument?.Invoke(null, new DocumentEventArgs(s_active));
            return s_active = new RhinoDoc();
        }

        public override string ToString() => string.IsNullOrEmpty(Name) ? "Untitled" : Name;
    }
}
