/*
 * Declares the operations SIMPanel exposes: importing and linking a machine, loading G-code with
 * or without an explicit MachineData, importing a simulation package, toggling animation, deleting
 * the machine instance, applying resource strings, and preparing for save or shutdown.
 */
using Rhino;
using ELVOVEX.Libs;

namespace IxneRa
{
    public interface SIMPanelIntf
    {
        void ImportMachine(RhinoDoc doc);
        bool LoadGCode(string fileName);
        bool LoadGCode(string fileName, MachineData machine);
        void ApplyOutputMachine(MachineData machine);
        MachineData GetSimMachine();
        bool ImportSimPackage(string filePath, bool mergeLayers, bool autoEnable);
        bool IsSimulatorReady { get; }
        bool IsMachineLinked(RhinoDoc doc);
        bool LinkMachine();
        void UnlinkMachine();
        bool SimAnimationEnable { get; set; }
        void DeleteMachineInstance(RhinoDoc doc);
        void SetResourceStringToForm();
        void CleanupForShutdown();
        void PrepareForSave();
    }
}
