// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using System.Xml.Linq;
using Rhino.DocObjects;

namespace Rhino
{
    public sealed partial class RhinoDoc
    {
        /// <summary>Writes a model file (the stand-in's format) with the selected objects, the layers and the blocks (nested ones too) they use; no plug-in data.</summary>
        public bool ExportSelected(string filePath)
        {
            var selected = Objects.GetSelectedObjects(false, false).ToList();
            if (selected.Count == 0) return false;
            var ids = new HashSet<string>(selected.Select(o => o.Id.ToString()));
            var used = new HashSet<int>();
            foreach (var o in selected)
                for (var l = Layers[o.Attributes.LayerIndex]; l != null && used.Add(l.Index); l = Layers.FindId(l.ParentLayerId)) { }
            var blocks = new HashSet<int>();
            void Use(RhinoObject o) { if (o is InstanceObject io && blocks.Add(io.InstanceDefinition.Index)) foreach (var c in io.InstanceDefinition.GetObjects()) Use(c); }
            foreach (var o in selected) Use(o);
            try
            {
                var root = DocumentFile.Write(this, new FileIO.FileWriteOptions());
                root.Elements().Where(e => e.Name == "plugin" || (e.Name == "object" && !ids.Contains((string)e.Attribute("id")))).Remove();
                int i = 0;
                foreach (var e in root.Elements("layer")) if (!used.Contains(i++)) e.SetAttributeValue("deleted", true);   // indices kept
                i = 0;
                foreach (var e in root.Elements("block")) if (!blocks.Contains(i++)) { e.SetAttributeValue("deleted", true); e.RemoveNodes(); }
                new XDocument(root).Save(filePath);
                return true;
            }
            catch (Exception ex)
            {
                RhinoApp.WriteLine($"Cannot export {filePath}: {ex.Message}");
                return false;
            }
        }
    }
}
