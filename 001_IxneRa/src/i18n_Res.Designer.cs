namespace IxneRa {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class i18n_Res {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal i18n_Res() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("IxneRa.i18n_Res", typeof(i18n_Res).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string BtnA {
            get {
                return ResourceManager.GetString("BtnA", resourceCulture);
            }
        }

        internal static string BtnAdd {
            get {
                return ResourceManager.GetString("BtnAdd", resourceCulture);
            }
        }
        
        internal static string BtnAddAsBase {
            get {
                return ResourceManager.GetString("BtnAddAsBase", resourceCulture);
            }
        }
        
        internal static string BtnB {
            get {
                return ResourceManager.GetString("BtnB", resourceCulture);
            }
        }
        
        internal static string BtnC {
            get {
                return ResourceManager.GetString("BtnC", resourceCulture);
            }
        }
        
        internal static string BtnChangeMachine {
            get {
                return ResourceManager.GetString("BtnChangeMachine", resourceCulture);
            }
        }
        
        internal static string BtnClearMachineInstance {
            get {
                return ResourceManager.GetString("BtnClearMachineInstance", resourceCulture);
            }
        }
        
        internal static string BtnConf {
            get {
                return ResourceManager.GetString("BtnConf", resourceCulture);
            }
        }

        internal static string BtnDebugUserString {
            get {
                return ResourceManager.GetString("BtnDebugUserString", resourceCulture);
            }
        }

        internal static string BtnDel {
            get {
                return ResourceManager.GetString("BtnDel", resourceCulture);
            }
        }

        internal static string BtnDelMachineLayer {
            get {
                return ResourceManager.GetString("BtnDelMachineLayer", resourceCulture);
            }
        }

        internal static string BtnDelPath {
            get {
                return ResourceManager.GetString("BtnDelPath", resourceCulture);
            }
        }

        internal static string BtnDisable {
            get {
                return ResourceManager.GetString("BtnDisable", resourceCulture);
            }
        }
        
        internal static string BtnDown {
            get {
                return ResourceManager.GetString("BtnDown", resourceCulture);
            }
        }
        
        internal static string BtnEdit {
            get {
                return ResourceManager.GetString("BtnEdit", resourceCulture);
            }
        }

        internal static string BtnEnable {
            get {
                return ResourceManager.GetString("BtnEnable", resourceCulture);
            }
        }
        
        internal static string BtnGeneratePath {
            get {
                return ResourceManager.GetString("BtnGeneratePath", resourceCulture);
            }
        }
        
        internal static string BtnUpdateConnection {
            get {
                return ResourceManager.GetString("BtnUpdateConnection", resourceCulture);
            }
        }
        
        internal static string BtnHideMachine {
            get {
                return ResourceManager.GetString("BtnHideMachine", resourceCulture);
            }
        }
        
        internal static string BtnImportFile {
            get {
                return ResourceManager.GetString("BtnImportFile", resourceCulture);
            }
        }

        internal static string BtnLIC {
            get {
                return ResourceManager.GetString("BtnLIC", resourceCulture);
            }
        }
        
        internal static string BtnLoad {
            get {
                return ResourceManager.GetString("BtnLoad", resourceCulture);
            }
        }
        
        internal static string BtnLoadMachineCfg {
            get {
                return ResourceManager.GetString("BtnLoadMachineCfg", resourceCulture);
            }
        }

        internal static string BtnMinus {
            get {
                return ResourceManager.GetString("BtnMinus", resourceCulture);
            }
        }

        internal static string BtnOutput {
            get {
                return ResourceManager.GetString("BtnOutput", resourceCulture);
            }
        }

        internal static string BtnOverride {
            get {
                return ResourceManager.GetString("BtnOverride", resourceCulture);
            }
        }
        
        internal static string BtnPause {
            get {
                return ResourceManager.GetString("BtnPause", resourceCulture);
            }
        }
        
        internal static string BtnPlay {
            get {
                return ResourceManager.GetString("BtnPlay", resourceCulture);
            }
        }
        
        internal static string BtnPlus {
            get {
                return ResourceManager.GetString("BtnPlus", resourceCulture);
            }
        }

        internal static string BtnPVInput {
            get {
                return ResourceManager.GetString("BtnPVInput", resourceCulture);
            }
        }

        internal static string BtnPVOutput {
            get {
                return ResourceManager.GetString("BtnPVOutput", resourceCulture);
            }
        }
        
        internal static string BtnReset {
            get {
                return ResourceManager.GetString("BtnReset", resourceCulture);
            }
        }

        internal static string BtnResume {
            get {
                return ResourceManager.GetString("BtnResume", resourceCulture);
            }
        }
        
        internal static string BtnSave {
            get {
                return ResourceManager.GetString("BtnSave", resourceCulture);
            }
        }
        
        internal static string BtnSaveMachineCfg {
            get {
                return ResourceManager.GetString("BtnSaveMachineCfg", resourceCulture);
            }
        }
        
        internal static string BtnShowMachine {
            get {
                return ResourceManager.GetString("BtnShowMachine", resourceCulture);
            }
        }

        internal static string BtnELVOVEX {
            get {
                return ResourceManager.GetString("BtnELVOVEX", resourceCulture);
            }
        }
        
        internal static string BtnToggleCalcLayer {
            get {
                return ResourceManager.GetString("BtnToggleCalcLayer", resourceCulture);
            }
        }
        
        internal static string BtnU {
            get {
                return ResourceManager.GetString("BtnU", resourceCulture);
            }
        }

        internal static string BtnUndefBase {
            get {
                return ResourceManager.GetString("BtnUndefBase", resourceCulture);
            }
        }

        internal static string BtnUndefWork {
            get {
                return ResourceManager.GetString("BtnUndefWork", resourceCulture);
            }
        }
        
        internal static string BtnUp {
            get {
                return ResourceManager.GetString("BtnUp", resourceCulture);
            }
        }
        
        internal static string BtnUse {
            get {
                return ResourceManager.GetString("BtnUse", resourceCulture);
            }
        }

        internal static string BtnV {
            get {
                return ResourceManager.GetString("BtnV", resourceCulture);
            }
        }
        
        internal static string BtnW {
            get {
                return ResourceManager.GetString("BtnW", resourceCulture);
            }
        }
        
        internal static string BtnWork {
            get {
                return ResourceManager.GetString("BtnWork", resourceCulture);
            }
        }
        
        internal static string BtnX {
            get {
                return ResourceManager.GetString("BtnX", resourceCulture);
            }
        }
        
        internal static string BtnY {
            get {
                return ResourceManager.GetString("BtnY", resourceCulture);
            }
        }
        
        internal static string BtnZ {
            get {
                return ResourceManager.GetString("BtnZ", resourceCulture);
            }
        }
        
        internal static string CbJog {
            get {
                return ResourceManager.GetString("CbJog", resourceCulture);
            }
        }

        internal static string CbxCheckCollision {
            get {
                return ResourceManager.GetString("CbxCheckCollision", resourceCulture);
            }
        }
        
        internal static string cbxOutputInfo {
            get {
                return ResourceManager.GetString("cbxOutputInfo", resourceCulture);
            }
        }
        
        internal static string CbxTrackPerspective {
            get {
                return ResourceManager.GetString("CbxTrackPerspective", resourceCulture);
            }
        }
        
        internal static string ChkCalcLayer {
            get {
                return ResourceManager.GetString("ChkCalcLayer", resourceCulture);
            }
        }
        
        internal static string ChkGSimLoad {
            get {
                return ResourceManager.GetString("ChkGSimLoad", resourceCulture);
            }
        }
        
        internal static string ChkGSimTransfer {
            get {
                return ResourceManager.GetString("ChkGSimTransfer", resourceCulture);
            }
        }
        
        internal static string GbxAxisSelect {
            get {
                return ResourceManager.GetString("GbxAxisSelect", resourceCulture);
            }
        }
        
        internal static string GbxStep {
            get {
                return ResourceManager.GetString("GbxStep", resourceCulture);
            }
        }
        
        internal static string LblAPos {
            get {
                return ResourceManager.GetString("LblAPos", resourceCulture);
            }
        }
        
        internal static string LblBPos {
            get {
                return ResourceManager.GetString("LblBPos", resourceCulture);
            }
        }
        
        internal static string LblCPos {
            get {
                return ResourceManager.GetString("LblCPos", resourceCulture);
            }
        }

        internal static string LblDurationSec {
            get {
                return ResourceManager.GetString("LblDurationSec", resourceCulture);
            }
        }

        internal static string LblGradeFinal {
            get {
                return ResourceManager.GetString("LblGradeFinal", resourceCulture);
            }
        }

        internal static string LblLicense {
            get {
                return ResourceManager.GetString("LblLicense", resourceCulture);
            }
        }
        
        internal static string LblLineNo {
            get {
                return ResourceManager.GetString("LblLineNo", resourceCulture);
            }
        }

        internal static string LblOverride {
            get {
                return ResourceManager.GetString("LblOverride", resourceCulture);
            }
        }

        internal static string LblTitle {
            get {
                return ResourceManager.GetString("LblTitle", resourceCulture);
            }
        }
        
        internal static string LblUPos {
            get {
                return ResourceManager.GetString("LblUPos", resourceCulture);
            }
        }
        
        internal static string LblVPos {
            get {
                return ResourceManager.GetString("LblVPos", resourceCulture);
            }
        }
        
        internal static string LblWPos {
            get {
                return ResourceManager.GetString("LblWPos", resourceCulture);
            }
        }
        
        internal static string LblXPos {
            get {
                return ResourceManager.GetString("LblXPos", resourceCulture);
            }
        }
        
        internal static string LblYPos {
            get {
                return ResourceManager.GetString("LblYPos", resourceCulture);
            }
        }
        
        internal static string LblZPos {
            get {
                return ResourceManager.GetString("LblZPos", resourceCulture);
            }
        }
        
        internal static string Rb1 {
            get {
                return ResourceManager.GetString("Rb1", resourceCulture);
            }
        }
        
        internal static string Rb10 {
            get {
                return ResourceManager.GetString("Rb10", resourceCulture);
            }
        }

        internal static string Rb100 {
            get {
                return ResourceManager.GetString("Rb100", resourceCulture);
            }
        }

        internal static string Rb1000 {
            get {
                return ResourceManager.GetString("Rb1000", resourceCulture);
            }
        }
        
        internal static string RbA {
            get {
                return ResourceManager.GetString("RbA", resourceCulture);
            }
        }
        
        internal static string RbAuto {
            get {
                return ResourceManager.GetString("RbAuto", resourceCulture);
            }
        }
        
        internal static string RbB {
            get {
                return ResourceManager.GetString("RbB", resourceCulture);
            }
        }
        
        internal static string RbC {
            get {
                return ResourceManager.GetString("RbC", resourceCulture);
            }
        }
        
        internal static string RbConfig {
            get {
                return ResourceManager.GetString("RbConfig", resourceCulture);
            }
        }
        
        internal static string RbEdit {
            get {
                return ResourceManager.GetString("RbEdit", resourceCulture);
            }
        }
        
        internal static string RbManual {
            get {
                return ResourceManager.GetString("RbManual", resourceCulture);
            }
        }
        
        internal static string RbU {
            get {
                return ResourceManager.GetString("RbU", resourceCulture);
            }
        }
        
        internal static string RbV {
            get {
                return ResourceManager.GetString("RbV", resourceCulture);
            }
        }
        
        internal static string RbW {
            get {
                return ResourceManager.GetString("RbW", resourceCulture);
            }
        }
        
        internal static string RbX {
            get {
                return ResourceManager.GetString("RbX", resourceCulture);
            }
        }
        
        internal static string RbY {
            get {
                return ResourceManager.GetString("RbY", resourceCulture);
            }
        }
        
        internal static string RbZ {
            get {
                return ResourceManager.GetString("RbZ", resourceCulture);
            }
        }
        
        internal static string TabAuto {
            get {
                return ResourceManager.GetString("TabAuto", resourceCulture);
            }
        }
        
        internal static string TabConfig {
            get {
                return ResourceManager.GetString("TabConfig", resourceCulture);
            }
        }

        internal static string TabGCode {
            get {
                return ResourceManager.GetString("TabGCode", resourceCulture);
            }
        }

        internal static string TabManual {
            get {
                return ResourceManager.GetString("TabManual", resourceCulture);
            }
        }
        
        internal static string TabToolLength {
            get {
                return ResourceManager.GetString("TabToolLength", resourceCulture);
            }
        }

        internal static string RefPlaneNodeFmt {
            get {
                return ResourceManager.GetString("RefPlaneNodeFmt", resourceCulture);
            }
        }

        internal static string BasePlaneNoneDisplay {
            get {
                return ResourceManager.GetString("BasePlaneNoneDisplay", resourceCulture);
            }
        }
    }
}
