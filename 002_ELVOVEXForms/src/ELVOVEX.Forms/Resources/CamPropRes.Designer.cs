namespace ELVOVEX.Forms;

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
internal class CamPropRes {
    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal CamPropRes() {
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager {
        get {
            if ((resourceMan == null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ELVOVEX.Forms.Resources.CamPropRes", typeof(CamPropRes).Assembly);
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

    internal static string BtnCopy {
        get {
            return ResourceManager.GetString("BtnCopy", resourceCulture);
        }
    }

    internal static string BtnCurrent {
        get {
            return ResourceManager.GetString("BtnCurrent", resourceCulture);
        }
    }

    internal static string BtnDelFromList {
        get {
            return ResourceManager.GetString("BtnDelFromList", resourceCulture);
        }
    }

    internal static string BtnEditCancel {
        get {
            return ResourceManager.GetString("BtnEditCancel", resourceCulture);
        }
    }

    internal static string BtnEditFinish {
        get {
            return ResourceManager.GetString("BtnEditFinish", resourceCulture);
        }
    }

    internal static string BtnEditStart {
        get {
            return ResourceManager.GetString("BtnEditStart", resourceCulture);
        }
    }

    internal static string BtnManageAll {
        get {
            return ResourceManager.GetString("BtnManageAll", resourceCulture);
        }
    }

    internal static string BtnSitei {
        get {
            return ResourceManager.GetString("BtnSitei", resourceCulture);
        }
    }

    internal static string CamPropText {
        get {
            return ResourceManager.GetString("CamPropText", resourceCulture);
        }
    }

    internal static string CbxToolTipControl {
        get {
            return ResourceManager.GetString("CbxToolTipControl", resourceCulture);
        }
    }

    internal static string LblMaxOutputFeed {
        get {
            return ResourceManager.GetString("LblMaxOutputFeed", resourceCulture);
        }
    }

    internal static string ChkFixFirstAnyC {
        get {
            return ResourceManager.GetString("ChkFixFirstAnyC", resourceCulture);
        }
    }

    internal static string GroupToolType {
        get {
            return ResourceManager.GetString("GroupToolType", resourceCulture);
        }
    }

    internal static string GrpAxisType {
        get {
            return ResourceManager.GetString("GrpAxisType", resourceCulture);
        }
    }

    internal static string GrpPathMethod {
        get {
            return ResourceManager.GetString("GrpPathMethod", resourceCulture);
        }
    }

    internal static string GrpXYOffset {
        get {
            return ResourceManager.GetString("GrpXYOffset", resourceCulture);
        }
    }

    internal static string GrpZ_Normal_Dir {
        get {
            return ResourceManager.GetString("GrpZ_Normal_Dir", resourceCulture);
        }
    }

    internal static string LblAddZApr {
        get {
            return ResourceManager.GetString("LblAddZApr", resourceCulture);
        }
    }

    internal static string LblAddZEnd {
        get {
            return ResourceManager.GetString("LblAddZEnd", resourceCulture);
        }
    }

    internal static string LblAddZStart {
        get {
            return ResourceManager.GetString("LblAddZStart", resourceCulture);
        }
    }

    internal static string LblAprSpeedXY {
        get {
            return ResourceManager.GetString("LblAprSpeedXY", resourceCulture);
        }
    }

    internal static string LblAprSpeedZ {
        get {
            return ResourceManager.GetString("LblAprSpeedZ", resourceCulture);
        }
    }

    internal static string LblArcPrec {
        get {
            return ResourceManager.GetString("LblArcPrec", resourceCulture);
        }
    }

    internal static string LblCodeType {
        get {
            return ResourceManager.GetString("LblCodeType", resourceCulture);
        }
    }

    internal static string LblConvertPrec {
        get {
            return ResourceManager.GetString("LblConvertPrec", resourceCulture);
        }
    }

    internal static string LblPrecTab {
        get {
            return ResourceManager.GetString("LblPrecTab", resourceCulture);
        }
    }

    internal static string LblPrecPosition {
        get {
            return ResourceManager.GetString("LblPrecPosition", resourceCulture);
        }
    }

    internal static string LblPrecAngleDeg {
        get {
            return ResourceManager.GetString("LblPrecAngleDeg", resourceCulture);
        }
    }

    internal static string LblPrecMinLen {
        get {
            return ResourceManager.GetString("LblPrecMinLen", resourceCulture);
        }
    }

    internal static string LblPrecMaxLen {
        get {
            return ResourceManager.GetString("LblPrecMaxLen", resourceCulture);
        }
    }

    internal static string LblPrecPlanarDev {
        get {
            return ResourceManager.GetString("LblPrecPlanarDev", resourceCulture);
        }
    }

    internal static string Tooltip_PrecPosition {
        get {
            return ResourceManager.GetString("Tooltip_PrecPosition", resourceCulture);
        }
    }

    internal static string Tooltip_PrecAngleDeg {
        get {
            return ResourceManager.GetString("Tooltip_PrecAngleDeg", resourceCulture);
        }
    }

    internal static string Tooltip_PrecMinLen {
        get {
            return ResourceManager.GetString("Tooltip_PrecMinLen", resourceCulture);
        }
    }

    internal static string Tooltip_PrecMaxLen {
        get {
            return ResourceManager.GetString("Tooltip_PrecMaxLen", resourceCulture);
        }
    }

    internal static string Tooltip_PrecPlanarDev {
        get {
            return ResourceManager.GetString("Tooltip_PrecPlanarDev", resourceCulture);
        }
    }

    internal static string LblEnd {
        get {
            return ResourceManager.GetString("LblEnd", resourceCulture);
        }
    }

    internal static string LblExecFileName {
        get {
            return ResourceManager.GetString("LblExecFileName", resourceCulture);
        }
    }

    internal static string LblExecFileNote {
        get {
            return ResourceManager.GetString("LblExecFileNote", resourceCulture);
        }
    }

    internal static string LblFixD {
        get {
            return ResourceManager.GetString("LblFixD", resourceCulture);
        }
    }

    internal static string LblFixH {
        get {
            return ResourceManager.GetString("LblFixH", resourceCulture);
        }
    }

    internal static string LblG00Speed {
        get {
            return ResourceManager.GetString("LblG00Speed", resourceCulture);
        }
    }

    internal static string LblGCode {
        get {
            return ResourceManager.GetString("LblGCode", resourceCulture);
        }
    }

    internal static string LblInitialPos {
        get {
            return ResourceManager.GetString("LblInitialPos", resourceCulture);
        }
    }

    internal static string LblInitialPosNote {
        get {
            return ResourceManager.GetString("LblInitialPosNote", resourceCulture);
        }
    }

    internal static string LblInnerZRapid {
        get {
            return ResourceManager.GetString("LblInnerZRapid", resourceCulture);
        }
    }

    internal static string LblMachineEndCode {
        get {
            return ResourceManager.GetString("LblMachineEndCode", resourceCulture);
        }
    }

    internal static string LblMachineSimFile {
        get {
            return ResourceManager.GetString("LblMachineSimFile", resourceCulture);
        }
    }

    internal static string LblMachineStartCode {
        get {
            return ResourceManager.GetString("LblMachineStartCode", resourceCulture);
        }
    }

    internal static string LblOuterZRapid {
        get {
            return ResourceManager.GetString("LblOuterZRapid", resourceCulture);
        }
    }

    internal static string LblOver4Axis {
        get {
            return ResourceManager.GetString("LblOver4Axis", resourceCulture);
        }
    }

    internal static string LblOver5Axis {
        get {
            return ResourceManager.GetString("LblOver5Axis", resourceCulture);
        }
    }

    internal static string LblPathEndCode {
        get {
            return ResourceManager.GetString("LblPathEndCode", resourceCulture);
        }
    }

    internal static string LblPathMoveSpeed {
        get {
            return ResourceManager.GetString("LblPathMoveSpeed", resourceCulture);
        }
    }

    internal static string LblPathStartCode {
        get {
            return ResourceManager.GetString("LblPathStartCode", resourceCulture);
        }
    }

    internal static string LblProcess {
        get {
            return ResourceManager.GetString("LblProcess", resourceCulture);
        }
    }

    internal static string LblRecoverAddZ {
        get {
            return ResourceManager.GetString("LblRecoverAddZ", resourceCulture);
        }
    }

    internal static string LblRetract {
        get {
            return ResourceManager.GetString("LblRetract", resourceCulture);
        }
    }

    internal static string LblRetractDeg {
        get {
            return ResourceManager.GetString("LblRetractDeg", resourceCulture);
        }
    }

    internal static string LblRetractZ {
        get {
            return ResourceManager.GetString("LblRetractZ", resourceCulture);
        }
    }

    internal static string LblSaveFileName {
        get {
            return ResourceManager.GetString("LblSaveFileName", resourceCulture);
        }
    }

    internal static string LblSaveFileNote {
        get {
            return ResourceManager.GetString("LblSaveFileNote", resourceCulture);
        }
    }

    internal static string LblStart {
        get {
            return ResourceManager.GetString("LblStart", resourceCulture);
        }
    }

    internal static string LblStartCode {
        get {
            return ResourceManager.GetString("LblStartCode", resourceCulture);
        }
    }

    internal static string LblStep {
        get {
            return ResourceManager.GetString("LblStep", resourceCulture);
        }
    }

    internal static string LblStopCode {
        get {
            return ResourceManager.GetString("LblStopCode", resourceCulture);
        }
    }

    internal static string LblSubdivide {
        get {
            return ResourceManager.GetString("LblSubdivide", resourceCulture);
        }
    }

    internal static string LblSubdivideMaxDepth {
        get {
            return ResourceManager.GetString("LblSubdivideMaxDepth", resourceCulture);
        }
    }

    internal static string LblSubdivideRotDeg {
        get {
            return ResourceManager.GetString("LblSubdivideRotDeg", resourceCulture);
        }
    }

    internal static string LblToolDia {
        get {
            return ResourceManager.GetString("LblToolDia", resourceCulture);
        }
    }

    internal static string LblToolFeed {
        get {
            return ResourceManager.GetString("LblToolFeed", resourceCulture);
        }
    }

    internal static string LblFeedZ {
        get {
            return ResourceManager.GetString("LblFeedZ", resourceCulture);
        }
    }

    internal static string LblToolInfo {
        get {
            return ResourceManager.GetString("LblToolInfo", resourceCulture);
        }
    }

    internal static string LblToolNo {
        get {
            return ResourceManager.GetString("LblToolNo", resourceCulture);
        }
    }

    internal static string LblToolPos {
        get {
            return ResourceManager.GetString("LblToolPos", resourceCulture);
        }
    }

    internal static string LblToolSpin {
        get {
            return ResourceManager.GetString("LblToolSpin", resourceCulture);
        }
    }

    internal static string LblToolStartNote {
        get {
            return ResourceManager.GetString("LblToolStartNote", resourceCulture);
        }
    }

    internal static string LblZStep {
        get {
            return ResourceManager.GetString("LblZStep", resourceCulture);
        }
    }

    internal static string RbAxisRefProject {
        get {
            return ResourceManager.GetString("RbAxisRefProject", resourceCulture);
        }
    }

    internal static string RbAxisXYNormal {
        get {
            return ResourceManager.GetString("RbAxisXYNormal", resourceCulture);
        }
    }

    internal static string RbAxisSrfNormal {
        get {
            return ResourceManager.GetString("RbAxisSrfNormal", resourceCulture);
        }
    }

    internal static string RbAxisSrfUV {
        get {
            return ResourceManager.GetString("RbAxisSrfUV", resourceCulture);
        }
    }

    internal static string RbBall {
        get {
            return ResourceManager.GetString("RbBall", resourceCulture);
        }
    }

    internal static string RbBuff {
        get {
            return ResourceManager.GetString("RbBuff", resourceCulture);
        }
    }

    internal static string RbCenter {
        get {
            return ResourceManager.GetString("RbCenter", resourceCulture);
        }
    }

    internal static string rbDirectCurve {
        get {
            return ResourceManager.GetString("rbDirectCurve", resourceCulture);
        }
    }

    internal static string rbDrill {
        get {
            return ResourceManager.GetString("rbDrill", resourceCulture);
        }
    }

    internal static string RbToolCenter {
        get {
            return ResourceManager.GetString("RbToolCenter", resourceCulture);
        }
    }

    internal static string RbToolLeft {
        get {
            return ResourceManager.GetString("RbToolLeft", resourceCulture);
        }
    }

    internal static string RbToolRight {
        get {
            return ResourceManager.GetString("RbToolRight", resourceCulture);
        }
    }

    internal static string LblRDesc_Drill {
        get {
            return ResourceManager.GetString("LblRDesc_Drill", resourceCulture);
        }
    }

    internal static string LblRDesc_Pocket {
        get {
            return ResourceManager.GetString("LblRDesc_Pocket", resourceCulture);
        }
    }

    internal static string rbOffset {
        get {
            return ResourceManager.GetString("rbOffset", resourceCulture);
        }
    }

    internal static string rbOffsetAddCurve {
        get {
            return ResourceManager.GetString("rbOffsetAddCurve", resourceCulture);
        }
    }

    internal static string rbPocket {
        get {
            return ResourceManager.GetString("rbPocket", resourceCulture);
        }
    }

    internal static string RbStraight {
        get {
            return ResourceManager.GetString("RbStraight", resourceCulture);
        }
    }

    internal static string StrDataBrowse {
        get {
            return ResourceManager.GetString("StrDataBrowse", resourceCulture);
        }
    }

    internal static string StrDataEdit {
        get {
            return ResourceManager.GetString("StrDataEdit", resourceCulture);
        }
    }

    internal static string TabPageBasic {
        get {
            return ResourceManager.GetString("TabPageBasic", resourceCulture);
        }
    }

    internal static string TabPageGSim {
        get {
            return ResourceManager.GetString("TabPageGSim", resourceCulture);
        }
    }

    internal static string TabPageRotation {
        get {
            return ResourceManager.GetString("TabPageRotation", resourceCulture);
        }
    }

    internal static string CbxAcceptUnknownCode {
        get {
            return ResourceManager.GetString("CbxAcceptUnknownCode", resourceCulture);
        }
    }

    internal static string LblAPCCode {
        get {
            return ResourceManager.GetString("LblAPCCode", resourceCulture);
        }
    }

    internal static string LblATCCode {
        get {
            return ResourceManager.GetString("LblATCCode", resourceCulture);
        }
    }

    internal static string LblLimitMinus {
        get {
            return ResourceManager.GetString("LblLimitMinus", resourceCulture);
        }
    }

    internal static string LblLimitPlus {
        get {
            return ResourceManager.GetString("LblLimitPlus", resourceCulture);
        }
    }

    internal static string LblATCPos {
        get {
            return ResourceManager.GetString("LblATCPos", resourceCulture);
        }
    }

    internal static string LblATCPosNote {
        get {
            return ResourceManager.GetString("LblATCPosNote", resourceCulture);
        }
    }

    internal static string TpSimBasic {
        get {
            return ResourceManager.GetString("TpSimBasic", resourceCulture);
        }
    }

    internal static string GrpR_XY_25D {
        get {
            return ResourceManager.GetString("GrpR_XY_25D", resourceCulture);
        }
    }

    internal static string LblWorkCoord {
        get {
            return ResourceManager.GetString("LblWorkCoord", resourceCulture);
        }
    }

    internal static string LblR_XY_SideOnly {
        get {
            return ResourceManager.GetString("LblR_XY_SideOnly", resourceCulture);
        }
    }

    internal static string LblZEndCode {
        get {
            return ResourceManager.GetString("LblZEndCode", resourceCulture);
        }
    }

    internal static string LblZStartCode {
        get {
            return ResourceManager.GetString("LblZStartCode", resourceCulture);
        }
    }

    internal static string LblGeomEndCode {
        get {
            return ResourceManager.GetString("LblGeomEndCode", resourceCulture);
        }
    }

    internal static string LblGeomStartCode {
        get {
            return ResourceManager.GetString("LblGeomStartCode", resourceCulture);
        }
    }

    internal static string LblSync3Axis {
        get {
            return ResourceManager.GetString("LblSync3Axis", resourceCulture);
        }
    }

    internal static string LblNoteMoveZ {
        get {
            return ResourceManager.GetString("LblNoteMoveZ", resourceCulture);
        }
    }

    internal static string LblNoteAllValid {
        get {
            return ResourceManager.GetString("LblNoteAllValid", resourceCulture);
        }
    }

    internal static string LblNoteStartPos {
        get {
            return ResourceManager.GetString("LblNoteStartPos", resourceCulture);
        }
    }

    internal static string LblNoteSideValid {
        get {
            return ResourceManager.GetString("LblNoteSideValid", resourceCulture);
        }
    }

    internal static string LblNoteRotManual {
        get {
            return ResourceManager.GetString("LblNoteRotManual", resourceCulture);
        }
    }

    internal static string LblIndexedPlaneName {
        get {
            return ResourceManager.GetString("LblIndexedPlaneName", resourceCulture);
        }
    }

    internal static string LblOffsetPlaneName {
        get {
            return ResourceManager.GetString("LblOffsetPlaneName", resourceCulture);
        }
    }

    internal static string SameAsOffsetPlaneDisplay {
        get {
            return ResourceManager.GetString("SameAsOffsetPlaneDisplay", resourceCulture);
        }
    }

    internal static string RbSrfNormalDrill {
        get {
            return ResourceManager.GetString("RbSrfNormalDrill", resourceCulture);
        }
    }

    internal static string CommonOk {
        get {
            return ResourceManager.GetString("CommonOk", resourceCulture);
        }
    }

    internal static string CommonCancel {
        get {
            return ResourceManager.GetString("CommonCancel", resourceCulture);
        }
    }

    internal static string CommonClose {
        get {
            return ResourceManager.GetString("CommonClose", resourceCulture);
        }
    }

    internal static string CfgSimAutoSelectAll {
        get {
            return ResourceManager.GetString("CfgSimAutoSelectAll", resourceCulture);
        }
    }

    internal static string CfgConfirmCAMProperty {
        get {
            return ResourceManager.GetString("CfgConfirmCAMProperty", resourceCulture);
        }
    }

    internal static string CfgCAMDebugInfo {
        get {
            return ResourceManager.GetString("CfgCAMDebugInfo", resourceCulture);
        }
    }

    internal static string CfgGCodeOutput {
        get {
            return ResourceManager.GetString("CfgGCodeOutput", resourceCulture);
        }
    }

    internal static string CfgSemicolonToNewline {
        get {
            return ResourceManager.GetString("CfgSemicolonToNewline", resourceCulture);
        }
    }

    internal static string CfgOutputCharSet {
        get {
            return ResourceManager.GetString("CfgOutputCharSet", resourceCulture);
        }
    }

    internal static string CfgCharSetClassic {
        get {
            return ResourceManager.GetString("CfgCharSetClassic", resourceCulture);
        }
    }

    internal static string CfgCharSetSjis {
        get {
            return ResourceManager.GetString("CfgCharSetSjis", resourceCulture);
        }
    }

    internal static string CfgCharSetUtf8 {
        get {
            return ResourceManager.GetString("CfgCharSetUtf8", resourceCulture);
        }
    }

    internal static string CfgLang {
        get {
            return ResourceManager.GetString("CfgLang", resourceCulture);
        }
    }

    internal static string CfgPropertyMgmt {
        get {
            return ResourceManager.GetString("CfgPropertyMgmt", resourceCulture);
        }
    }

    internal static string CfgAll {
        get {
            return ResourceManager.GetString("CfgAll", resourceCulture);
        }
    }

    internal static string CfgSaveAll {
        get {
            return ResourceManager.GetString("CfgSaveAll", resourceCulture);
        }
    }

    internal static string CfgLoadAll {
        get {
            return ResourceManager.GetString("CfgLoadAll", resourceCulture);
        }
    }

    internal static string CfgMachines {
        get {
            return ResourceManager.GetString("CfgMachines", resourceCulture);
        }
    }

    internal static string CfgSaveMachines {
        get {
            return ResourceManager.GetString("CfgSaveMachines", resourceCulture);
        }
    }

    internal static string CfgLoadMachines {
        get {
            return ResourceManager.GetString("CfgLoadMachines", resourceCulture);
        }
    }

    internal static string CfgTools {
        get {
            return ResourceManager.GetString("CfgTools", resourceCulture);
        }
    }

    internal static string CfgSaveTools {
        get {
            return ResourceManager.GetString("CfgSaveTools", resourceCulture);
        }
    }

    internal static string CfgLoadTools {
        get {
            return ResourceManager.GetString("CfgLoadTools", resourceCulture);
        }
    }

    internal static string CfgPaths {
        get {
            return ResourceManager.GetString("CfgPaths", resourceCulture);
        }
    }

    internal static string CfgSavePaths {
        get {
            return ResourceManager.GetString("CfgSavePaths", resourceCulture);
        }
    }

    internal static string CfgLoadPaths {
        get {
            return ResourceManager.GetString("CfgLoadPaths", resourceCulture);
        }
    }

    internal static string CfgPropertyFolder {
        get {
            return ResourceManager.GetString("CfgPropertyFolder", resourceCulture);
        }
    }

    internal static string CfgPropertyProfile {
        get {
            return ResourceManager.GetString("CfgPropertyProfile", resourceCulture);
        }
    }

    internal static string CfgTitle {
        get {
            return ResourceManager.GetString("CfgTitle", resourceCulture);
        }
    }

    internal static string CfgPVListPlotInterval {
        get {
            return ResourceManager.GetString("CfgPVListPlotInterval", resourceCulture);
        }
    }

    internal static string CfgPVListPlotIntervalHint {
        get {
            return ResourceManager.GetString("CfgPVListPlotIntervalHint", resourceCulture);
        }
    }

    internal static string CfgPVListVectorLength {
        get {
            return ResourceManager.GetString("CfgPVListVectorLength", resourceCulture);
        }
    }

    internal static string CfgPVListVectorLengthHint {
        get {
            return ResourceManager.GetString("CfgPVListVectorLengthHint", resourceCulture);
        }
    }

    internal static string CfgSimWork {
        get {
            return ResourceManager.GetString("CfgSimWork", resourceCulture);
        }
    }

    internal static string CfgSimWorkSize {
        get {
            return ResourceManager.GetString("CfgSimWorkSize", resourceCulture);
        }
    }

    internal static string CfgOpenSimFolder {
        get {
            return ResourceManager.GetString("CfgOpenSimFolder", resourceCulture);
        }
    }

    internal static string CfgSimWorkClear {
        get {
            return ResourceManager.GetString("CfgSimWorkClear", resourceCulture);
        }
    }

    internal static string MsgConfirm {
        get {
            return ResourceManager.GetString("MsgConfirm", resourceCulture);
        }
    }

    internal static string MsgNameExists {
        get {
            return ResourceManager.GetString("MsgNameExists", resourceCulture);
        }
    }

    internal static string MsgSubdivideRotDegPositive {
        get {
            return ResourceManager.GetString("MsgSubdivideRotDegPositive", resourceCulture);
        }
    }

    internal static string MsgConfirmDelete {
        get {
            return ResourceManager.GetString("MsgConfirmDelete", resourceCulture);
        }
    }

    internal static string MsgConfirmSimWorkClear {
        get {
            return ResourceManager.GetString("MsgConfirmSimWorkClear", resourceCulture);
        }
    }

    internal static string MsgConvertError {
        get {
            return ResourceManager.GetString("MsgConvertError", resourceCulture);
        }
    }

    internal static string MsgAtLeastOneMachine {
        get {
            return ResourceManager.GetString("MsgAtLeastOneMachine", resourceCulture);
        }
    }

    internal static string MsgAtLeastOneTool {
        get {
            return ResourceManager.GetString("MsgAtLeastOneTool", resourceCulture);
        }
    }

    internal static string MsgAtLeastOnePath {
        get {
            return ResourceManager.GetString("MsgAtLeastOnePath", resourceCulture);
        }
    }

    internal static string MsgDupOffsetCode {
        get {
            return ResourceManager.GetString("MsgDupOffsetCode", resourceCulture);
        }
    }

    internal static string MsgStdPoseMissing {
        get {
            return ResourceManager.GetString("MsgStdPoseMissing", resourceCulture);
        }
    }

    internal static string MsgDupCheckErrorTitle {
        get {
            return ResourceManager.GetString("MsgDupCheckErrorTitle", resourceCulture);
        }
    }

    internal static string MsgMaxMachineCount {
        get {
            return ResourceManager.GetString("MsgMaxMachineCount", resourceCulture);
        }
    }

    internal static string MsgMaxMachineCountTitle {
        get {
            return ResourceManager.GetString("MsgMaxMachineCountTitle", resourceCulture);
        }
    }

    internal static string MsgMachineAxisNotAllowed {
        get {
            return ResourceManager.GetString("MsgMachineAxisNotAllowed", resourceCulture);
        }
    }

    internal static string MsgMachineAxisNotAllowedTitle {
        get {
            return ResourceManager.GetString("MsgMachineAxisNotAllowedTitle", resourceCulture);
        }
    }

    internal static string MsgZStepPositive {
        get {
            return ResourceManager.GetString("MsgZStepPositive", resourceCulture);
        }
    }

    internal static string MsgZAprPositive {
        get {
            return ResourceManager.GetString("MsgZAprPositive", resourceCulture);
        }
    }

    internal static string MsgStartZGEEndZ {
        get {
            return ResourceManager.GetString("MsgStartZGEEndZ", resourceCulture);
        }
    }

    internal static string MsgZCountExceeded {
        get {
            return ResourceManager.GetString("MsgZCountExceeded", resourceCulture);
        }
    }

    internal static string MsgZHeightError {
        get {
            return ResourceManager.GetString("MsgZHeightError", resourceCulture);
        }
    }

    internal static string MsgOuterStepPositive {
        get {
            return ResourceManager.GetString("MsgOuterStepPositive", resourceCulture);
        }
    }

    internal static string MsgOuterStartGEEnd {
        get {
            return ResourceManager.GetString("MsgOuterStartGEEnd", resourceCulture);
        }
    }

    internal static string MsgDirectCurveNeedsToolCenter {
        get {
            return ResourceManager.GetString("MsgDirectCurveNeedsToolCenter", resourceCulture);
        }
    }

    internal static string MsgOffsetNeedsToolSide {
        get {
            return ResourceManager.GetString("MsgOffsetNeedsToolSide", resourceCulture);
        }
    }

    internal static string MsgCenterNeedsZeroLeadRadius {
        get {
            return ResourceManager.GetString("MsgCenterNeedsZeroLeadRadius", resourceCulture);
        }
    }

    internal static string MsgSelectSaveFile {
        get {
            return ResourceManager.GetString("MsgSelectSaveFile", resourceCulture);
        }
    }

    internal static string MsgSelectExecFile {
        get {
            return ResourceManager.GetString("MsgSelectExecFile", resourceCulture);
        }
    }

    internal static string MsgSelectMachineDefFile {
        get {
            return ResourceManager.GetString("MsgSelectMachineDefFile", resourceCulture);
        }
    }

    internal static string MsgSelectSaveDestFile {
        get {
            return ResourceManager.GetString("MsgSelectSaveDestFile", resourceCulture);
        }
    }

    internal static string MsgSaveDataTitle {
        get {
            return ResourceManager.GetString("MsgSaveDataTitle", resourceCulture);
        }
    }

    internal static string MsgLoadDataTitle {
        get {
            return ResourceManager.GetString("MsgLoadDataTitle", resourceCulture);
        }
    }

    internal static string FilterDat {
        get {
            return ResourceManager.GetString("FilterDat", resourceCulture);
        }
    }

    internal static string FilterGCode {
        get {
            return ResourceManager.GetString("FilterGCode", resourceCulture);
        }
    }

    internal static string FilterExe {
        get {
            return ResourceManager.GetString("FilterExe", resourceCulture);
        }
    }

    internal static string Filter3dm {
        get {
            return ResourceManager.GetString("Filter3dm", resourceCulture);
        }
    }

    internal static string FilterTxt {
        get {
            return ResourceManager.GetString("FilterTxt", resourceCulture);
        }
    }

    internal static string Tooltip_MachineName {
        get {
            return ResourceManager.GetString("Tooltip_MachineName", resourceCulture);
        }
    }

    internal static string Tooltip_MachineCodeType {
        get {
            return ResourceManager.GetString("Tooltip_MachineCodeType", resourceCulture);
        }
    }

    internal static string Tooltip_MachineStartCode {
        get {
            return ResourceManager.GetString("Tooltip_MachineStartCode", resourceCulture);
        }
    }

    internal static string Tooltip_MachineEndCode {
        get {
            return ResourceManager.GetString("Tooltip_MachineEndCode", resourceCulture);
        }
    }

    internal static string Tooltip_SaveFileName {
        get {
            return ResourceManager.GetString("Tooltip_SaveFileName", resourceCulture);
        }
    }

    internal static string Tooltip_ExecFileName {
        get {
            return ResourceManager.GetString("Tooltip_ExecFileName", resourceCulture);
        }
    }

    internal static string Tooltip_ArcPrec {
        get {
            return ResourceManager.GetString("Tooltip_ArcPrec", resourceCulture);
        }
    }

    internal static string Tooltip_MachineAxis {
        get {
            return ResourceManager.GetString("Tooltip_MachineAxis", resourceCulture);
        }
    }

    internal static string Tooltip_G00Feed {
        get {
            return ResourceManager.GetString("Tooltip_G00Feed", resourceCulture);
        }
    }

    internal static string Tooltip_InitialPos {
        get {
            return ResourceManager.GetString("Tooltip_InitialPos", resourceCulture);
        }
    }

    internal static string Tooltip_ATCPos {
        get {
            return ResourceManager.GetString("Tooltip_ATCPos", resourceCulture);
        }
    }

    internal static string Tooltip_ATCCode {
        get {
            return ResourceManager.GetString("Tooltip_ATCCode", resourceCulture);
        }
    }

    internal static string Tooltip_APCCode {
        get {
            return ResourceManager.GetString("Tooltip_APCCode", resourceCulture);
        }
    }

    internal static string Tooltip_LimitPlus {
        get {
            return ResourceManager.GetString("Tooltip_LimitPlus", resourceCulture);
        }
    }

    internal static string Tooltip_LimitMinus {
        get {
            return ResourceManager.GetString("Tooltip_LimitMinus", resourceCulture);
        }
    }

    internal static string Tooltip_ToolTipControl {
        get {
            return ResourceManager.GetString("Tooltip_ToolTipControl", resourceCulture);
        }
    }

    internal static string Tooltip_MaxOutputFeed {
        get {
            return ResourceManager.GetString("Tooltip_MaxOutputFeed", resourceCulture);
        }
    }

    internal static string Tooltip_FixFirstAnyC {
        get {
            return ResourceManager.GetString("Tooltip_FixFirstAnyC", resourceCulture);
        }
    }

    internal static string Tooltip_RetractDetectDeg {
        get {
            return ResourceManager.GetString("Tooltip_RetractDetectDeg", resourceCulture);
        }
    }

    internal static string Tooltip_RetractZAbsPos {
        get {
            return ResourceManager.GetString("Tooltip_RetractZAbsPos", resourceCulture);
        }
    }

    internal static string Tooltip_RetractApproachAdd {
        get {
            return ResourceManager.GetString("Tooltip_RetractApproachAdd", resourceCulture);
        }
    }

    internal static string Tooltip_SubdivideRotDeg {
        get {
            return ResourceManager.GetString("Tooltip_SubdivideRotDeg", resourceCulture);
        }
    }

    internal static string Tooltip_SubdivideMaxDepth {
        get {
            return ResourceManager.GetString("Tooltip_SubdivideMaxDepth", resourceCulture);
        }
    }

    internal static string Tooltip_SimFileName_Machine {
        get {
            return ResourceManager.GetString("Tooltip_SimFileName_Machine", resourceCulture);
        }
    }

    internal static string Tooltip_SimFileName_Tool {
        get {
            return ResourceManager.GetString("Tooltip_SimFileName_Tool", resourceCulture);
        }
    }

    internal static string Tooltip_SimPreModal {
        get {
            return ResourceManager.GetString("Tooltip_SimPreModal", resourceCulture);
        }
    }

    internal static string Tooltip_SemicolonToNewline {
        get {
            return ResourceManager.GetString("Tooltip_SemicolonToNewline", resourceCulture);
        }
    }

    internal static string Tooltip_OutputCharSet {
        get {
            return ResourceManager.GetString("Tooltip_OutputCharSet", resourceCulture);
        }
    }

    internal static string Tooltip_AcceptUnknownCode {
        get {
            return ResourceManager.GetString("Tooltip_AcceptUnknownCode", resourceCulture);
        }
    }

    internal static string Tooltip_ToolShape {
        get {
            return ResourceManager.GetString("Tooltip_ToolShape", resourceCulture);
        }
    }

    internal static string Tooltip_TxtDia {
        get {
            return ResourceManager.GetString("Tooltip_TxtDia", resourceCulture);
        }
    }

    internal static string Tooltip_TxtZPos {
        get {
            return ResourceManager.GetString("Tooltip_TxtZPos", resourceCulture);
        }
    }

    internal static string Tooltip_TxtSpin {
        get {
            return ResourceManager.GetString("Tooltip_TxtSpin", resourceCulture);
        }
    }

    internal static string Tooltip_TxtFeed {
        get {
            return ResourceManager.GetString("Tooltip_TxtFeed", resourceCulture);
        }
    }

    internal static string Tooltip_TxtFeedZ {
        get {
            return ResourceManager.GetString("Tooltip_TxtFeedZ", resourceCulture);
        }
    }

    internal static string Tooltip_TxtAprZFeed {
        get {
            return ResourceManager.GetString("Tooltip_TxtAprZFeed", resourceCulture);
        }
    }

    internal static string Tooltip_TxtAprXYFeed {
        get {
            return ResourceManager.GetString("Tooltip_TxtAprXYFeed", resourceCulture);
        }
    }

    internal static string Tooltip_TxtToolNo {
        get {
            return ResourceManager.GetString("Tooltip_TxtToolNo", resourceCulture);
        }
    }

    internal static string Tooltip_TxtFixD {
        get {
            return ResourceManager.GetString("Tooltip_TxtFixD", resourceCulture);
        }
    }

    internal static string Tooltip_TxtFixH {
        get {
            return ResourceManager.GetString("Tooltip_TxtFixH", resourceCulture);
        }
    }

    internal static string Tooltip_ToolStartCode {
        get {
            return ResourceManager.GetString("Tooltip_ToolStartCode", resourceCulture);
        }
    }

    internal static string Tooltip_ToolStopCode {
        get {
            return ResourceManager.GetString("Tooltip_ToolStopCode", resourceCulture);
        }
    }

    internal static string Tooltip_ChkOmitCodeOnSameTool {
        get {
            return ResourceManager.GetString("Tooltip_ChkOmitCodeOnSameTool", resourceCulture);
        }
    }

    internal static string Tooltip_rbDirectCurve {
        get {
            return ResourceManager.GetString("Tooltip_rbDirectCurve", resourceCulture);
        }
    }

    internal static string Tooltip_rbOffset {
        get {
            return ResourceManager.GetString("Tooltip_rbOffset", resourceCulture);
        }
    }

    internal static string Tooltip_rbOffsetAddCurve {
        get {
            return ResourceManager.GetString("Tooltip_rbOffsetAddCurve", resourceCulture);
        }
    }

    internal static string Tooltip_rbPocket {
        get {
            return ResourceManager.GetString("Tooltip_rbPocket", resourceCulture);
        }
    }

    internal static string Tooltip_rbDrill {
        get {
            return ResourceManager.GetString("Tooltip_rbDrill", resourceCulture);
        }
    }

    internal static string Tooltip_RbAxisSrfNormal {
        get {
            return ResourceManager.GetString("Tooltip_RbAxisSrfNormal", resourceCulture);
        }
    }

    internal static string Tooltip_RbAxisSrfUV {
        get {
            return ResourceManager.GetString("Tooltip_RbAxisSrfUV", resourceCulture);
        }
    }

    internal static string Tooltip_RbAxisRefProject {
        get {
            return ResourceManager.GetString("Tooltip_RbAxisRefProject", resourceCulture);
        }
    }

    internal static string Tooltip_RbAxisXYNormal {
        get {
            return ResourceManager.GetString("Tooltip_RbAxisXYNormal", resourceCulture);
        }
    }

    internal static string Tooltip_ChkPocketLink {
        get {
            return ResourceManager.GetString("Tooltip_ChkPocketLink", resourceCulture);
        }
    }

    internal static string Tooltip_ChkPVLineReverseReturn {
        get {
            return ResourceManager.GetString("Tooltip_ChkPVLineReverseReturn", resourceCulture);
        }
    }

    internal static string Tooltip_ChkDrillHelical {
        get {
            return ResourceManager.GetString("Tooltip_ChkDrillHelical", resourceCulture);
        }
    }

    internal static string ChkLeadArcPlanarize {
        get {
            return ResourceManager.GetString("ChkLeadArcPlanarize", resourceCulture);
        }
    }

    internal static string Tooltip_ChkLeadArcPlanarize {
        get {
            return ResourceManager.GetString("Tooltip_ChkLeadArcPlanarize", resourceCulture);
        }
    }

    internal static string LblPVLeadArc {
        get {
            return ResourceManager.GetString("LblPVLeadArc", resourceCulture);
        }
    }

    internal static string LblPVLeadArcRadius {
        get {
            return ResourceManager.GetString("LblPVLeadArcRadius", resourceCulture);
        }
    }

    internal static string LblPVLeadArcAngle {
        get {
            return ResourceManager.GetString("LblPVLeadArcAngle", resourceCulture);
        }
    }

    internal static string Tooltip_PVLeadArc {
        get {
            return ResourceManager.GetString("Tooltip_PVLeadArc", resourceCulture);
        }
    }

    internal static string ChkAddArc {
        get {
            return ResourceManager.GetString("ChkAddArc", resourceCulture);
        }
    }

    internal static string Tooltip_ChkAddArc {
        get {
            return ResourceManager.GetString("Tooltip_ChkAddArc", resourceCulture);
        }
    }

    internal static string LblArcACoef {
        get {
            return ResourceManager.GetString("LblArcACoef", resourceCulture);
        }
    }

    internal static string Tooltip_TxtArcACoef {
        get {
            return ResourceManager.GetString("Tooltip_TxtArcACoef", resourceCulture);
        }
    }

    internal static string Tooltip_TxtOuterZRapid {
        get {
            return ResourceManager.GetString("Tooltip_TxtOuterZRapid", resourceCulture);
        }
    }

    internal static string Tooltip_TxtInnerZRapid {
        get {
            return ResourceManager.GetString("Tooltip_TxtInnerZRapid", resourceCulture);
        }
    }

    internal static string Tooltip_TxtZApr {
        get {
            return ResourceManager.GetString("Tooltip_TxtZApr", resourceCulture);
        }
    }

    internal static string Tooltip_TxtZStart {
        get {
            return ResourceManager.GetString("Tooltip_TxtZStart", resourceCulture);
        }
    }

    internal static string Tooltip_TxtZStep {
        get {
            return ResourceManager.GetString("Tooltip_TxtZStep", resourceCulture);
        }
    }

    internal static string Tooltip_TxtZEnd {
        get {
            return ResourceManager.GetString("Tooltip_TxtZEnd", resourceCulture);
        }
    }

    internal static string Tooltip_TxtOffsetRange {
        get {
            return ResourceManager.GetString("Tooltip_TxtOffsetRange", resourceCulture);
        }
    }

    internal static string Tooltip_TxtHelicalRetractTurns {
        get {
            return ResourceManager.GetString("Tooltip_TxtHelicalRetractTurns", resourceCulture);
        }
    }

    internal static string Tooltip_TxtApprRampDeg {
        get {
            return ResourceManager.GetString("Tooltip_TxtApprRampDeg", resourceCulture);
        }
    }

    internal static string Tooltip_TxtRapidFeed {
        get {
            return ResourceManager.GetString("Tooltip_TxtRapidFeed", resourceCulture);
        }
    }

    internal static string Tooltip_TxtCNCWorkSystem {
        get {
            return ResourceManager.GetString("Tooltip_TxtCNCWorkSystem", resourceCulture);
        }
    }

    internal static string Tooltip_CbxIndexedPlaneName {
        get {
            return ResourceManager.GetString("Tooltip_CbxIndexedPlaneName", resourceCulture);
        }
    }

    internal static string Tooltip_CbxOffsetPlaneName {
        get {
            return ResourceManager.GetString("Tooltip_CbxOffsetPlaneName", resourceCulture);
        }
    }

    internal static string Tooltip_TxtMaxNormalDeviationDeg {
        get {
            return ResourceManager.GetString("Tooltip_TxtMaxNormalDeviationDeg", resourceCulture);
        }
    }

    internal static string Tooltip_PathStartCode {
        get {
            return ResourceManager.GetString("Tooltip_PathStartCode", resourceCulture);
        }
    }

    internal static string Tooltip_PathEndCode {
        get {
            return ResourceManager.GetString("Tooltip_PathEndCode", resourceCulture);
        }
    }

    internal static string Tooltip_ZStartCode {
        get {
            return ResourceManager.GetString("Tooltip_ZStartCode", resourceCulture);
        }
    }

    internal static string Tooltip_ZEndCode {
        get {
            return ResourceManager.GetString("Tooltip_ZEndCode", resourceCulture);
        }
    }

    internal static string BasePlaneNoneDisplay {
        get {
            return ResourceManager.GetString("BasePlaneNoneDisplay", resourceCulture);
        }
    }

    // ConfigCameraForm・Cam_UI_Machine2（URDF）・CamPropertyIo が読むキー
    internal static string BtnImportUrdf => ResourceManager.GetString("BtnImportUrdf", resourceCulture);
    internal static string CamCfgBBoxColor => ResourceManager.GetString("CamCfgBBoxColor", resourceCulture);
    internal static string CamCfgBBoxDraw => ResourceManager.GetString("CamCfgBBoxDraw", resourceCulture);
    internal static string CamCfgBBoxDrawTip => ResourceManager.GetString("CamCfgBBoxDrawTip", resourceCulture);
    internal static string CamCfgBBoxLineWidth => ResourceManager.GetString("CamCfgBBoxLineWidth", resourceCulture);
    internal static string CamCfgBBoxNameDupConfirm => ResourceManager.GetString("CamCfgBBoxNameDupConfirm", resourceCulture);
    internal static string CamCfgBBoxNameInvalid => ResourceManager.GetString("CamCfgBBoxNameInvalid", resourceCulture);
    internal static string CamCfgBBoxNameRequired => ResourceManager.GetString("CamCfgBBoxNameRequired", resourceCulture);
    internal static string CamCfgBBoxNoDoc => ResourceManager.GetString("CamCfgBBoxNoDoc", resourceCulture);
    internal static string CamCfgBBoxObjectNameCaption => ResourceManager.GetString("CamCfgBBoxObjectNameCaption", resourceCulture);
    internal static string CamCfgBBoxPickMsg => ResourceManager.GetString("CamCfgBBoxPickMsg", resourceCulture);
    internal static string CamCfgBBoxTrack => ResourceManager.GetString("CamCfgBBoxTrack", resourceCulture);
    internal static string CamCfgBBoxTrackTip => ResourceManager.GetString("CamCfgBBoxTrackTip", resourceCulture);
    internal static string CamCfgBrowse => ResourceManager.GetString("CamCfgBrowse", resourceCulture);
    internal static string CamCfgContainer => ResourceManager.GetString("CamCfgContainer", resourceCulture);
    internal static string CamCfgDisplayModeName => ResourceManager.GetString("CamCfgDisplayModeName", resourceCulture);
    internal static string CamCfgFfmpegMissing => ResourceManager.GetString("CamCfgFfmpegMissing", resourceCulture);
    internal static string CamCfgFfmpegOk => ResourceManager.GetString("CamCfgFfmpegOk", resourceCulture);
    internal static string CamCfgFfmpegPath => ResourceManager.GetString("CamCfgFfmpegPath", resourceCulture);
    internal static string CamCfgFilePrefix => ResourceManager.GetString("CamCfgFilePrefix", resourceCulture);
    internal static string CamCfgFps => ResourceManager.GetString("CamCfgFps", resourceCulture);
    internal static string CamCfgFramesFolder => ResourceManager.GetString("CamCfgFramesFolder", resourceCulture);
    internal static string CamCfgGrpBBox => ResourceManager.GetString("CamCfgGrpBBox", resourceCulture);
    internal static string CamCfgGrpCapture => ResourceManager.GetString("CamCfgGrpCapture", resourceCulture);
    internal static string CamCfgGrpFolders => ResourceManager.GetString("CamCfgGrpFolders", resourceCulture);
    internal static string CamCfgGrpImage => ResourceManager.GetString("CamCfgGrpImage", resourceCulture);
    internal static string CamCfgGrpTrigger => ResourceManager.GetString("CamCfgGrpTrigger", resourceCulture);
    internal static string CamCfgGrpVideo => ResourceManager.GetString("CamCfgGrpVideo", resourceCulture);
    internal static string CamCfgHeight => ResourceManager.GetString("CamCfgHeight", resourceCulture);
    internal static string CamCfgLens => ResourceManager.GetString("CamCfgLens", resourceCulture);
    internal static string CamCfgModeDisplay => ResourceManager.GetString("CamCfgModeDisplay", resourceCulture);
    internal static string CamCfgModeRender => ResourceManager.GetString("CamCfgModeRender", resourceCulture);
    internal static string CamCfgModeRenderDisabled => ResourceManager.GetString("CamCfgModeRenderDisabled", resourceCulture);
    internal static string CamCfgMovieFolder => ResourceManager.GetString("CamCfgMovieFolder", resourceCulture);
    internal static string CamCfgNeedOneCamera => ResourceManager.GetString("CamCfgNeedOneCamera", resourceCulture);
    internal static string CamCfgOffsetBack => ResourceManager.GetString("CamCfgOffsetBack", resourceCulture);
    internal static string CamCfgOpenFolder => ResourceManager.GetString("CamCfgOpenFolder", resourceCulture);
    internal static string CamCfgOpenFolderAfter => ResourceManager.GetString("CamCfgOpenFolderAfter", resourceCulture);
    internal static string CamCfgPersCamera => ResourceManager.GetString("CamCfgPersCamera", resourceCulture);
    internal static string CamCfgPickBBoxObject => ResourceManager.GetString("CamCfgPickBBoxObject", resourceCulture);
    internal static string CamCfgRaytracePasses => ResourceManager.GetString("CamCfgRaytracePasses", resourceCulture);
    internal static string CamCfgRaytracePassesTip => ResourceManager.GetString("CamCfgRaytracePassesTip", resourceCulture);
    internal static string CamCfgResetDefaults => ResourceManager.GetString("CamCfgResetDefaults", resourceCulture);
    internal static string CamCfgStartIndex => ResourceManager.GetString("CamCfgStartIndex", resourceCulture);
    internal static string CamCfgStartMCode => ResourceManager.GetString("CamCfgStartMCode", resourceCulture);
    internal static string CamCfgStartMCodeTip => ResourceManager.GetString("CamCfgStartMCodeTip", resourceCulture);
    internal static string CamCfgStopMCode => ResourceManager.GetString("CamCfgStopMCode", resourceCulture);
    internal static string CamCfgStopMCodeTip => ResourceManager.GetString("CamCfgStopMCodeTip", resourceCulture);
    internal static string CamCfgTextColor => ResourceManager.GetString("CamCfgTextColor", resourceCulture);
    internal static string CamCfgTextHeight => ResourceManager.GetString("CamCfgTextHeight", resourceCulture);
    internal static string CamCfgTextInfo => ResourceManager.GetString("CamCfgTextInfo", resourceCulture);
    internal static string CamCfgTextInfoTip => ResourceManager.GetString("CamCfgTextInfoTip", resourceCulture);
    internal static string CamCfgTitle => ResourceManager.GetString("CamCfgTitle", resourceCulture);
    internal static string CamCfgToolCamera => ResourceManager.GetString("CamCfgToolCamera", resourceCulture);
    internal static string CamCfgValidate => ResourceManager.GetString("CamCfgValidate", resourceCulture);
    internal static string CamCfgWidth => ResourceManager.GetString("CamCfgWidth", resourceCulture);
    internal static string MsgIoCount => ResourceManager.GetString("MsgIoCount", resourceCulture);
    internal static string MsgIoFile => ResourceManager.GetString("MsgIoFile", resourceCulture);
    internal static string MsgIoLoadDoneTitle => ResourceManager.GetString("MsgIoLoadDoneTitle", resourceCulture);
    internal static string MsgIoLoadFailedTitle => ResourceManager.GetString("MsgIoLoadFailedTitle", resourceCulture);
    internal static string MsgIoSaveDoneTitle => ResourceManager.GetString("MsgIoSaveDoneTitle", resourceCulture);
    internal static string MsgIoSaveFailedTitle => ResourceManager.GetString("MsgIoSaveFailedTitle", resourceCulture);
    internal static string MsgUrdfImportFailedTitle => ResourceManager.GetString("MsgUrdfImportFailedTitle", resourceCulture);
    internal static string MsgUrdfImportSucceeded => ResourceManager.GetString("MsgUrdfImportSucceeded", resourceCulture);
    internal static string MsgUrdfImportSucceededTitle => ResourceManager.GetString("MsgUrdfImportSucceededTitle", resourceCulture);
}
