/*
 * Holds string constants for GUI tab keys in three static classes; the values keep mixed prefixes
 * ("TabPage" and "Tp"). Because these are const, their values are compiled into any calling
 * assembly, so a changed value reaches dependents only after they are rebuilt.
 */
namespace ELVOVEX.Libs;

public static class MachineGuiTabKeys
{
    public const string Basic        = "TabPageBasic";
    public const string GCodeOutput  = "TabPageGCodeOutput";
    public const string Rotation     = "TabPageRotation";
    public const string Precision    = "TabPagePrecision";
    public const string SimBasic     = "TpSimBasic";
    public const string SimTable     = "TpSimTable";
    public const string ToolH        = "TpToolH";
    public const string WorkSystem   = "TpWorkSystem";
}

public static class GuiTabKeys
{
    public const string ProcessMethod = "TpProcessMethod";
    public const string ROption       = "TpROption";
    public const string ZOption       = "TpZOption";
    public const string PathOption    = "TpPathOption";
    public const string ToolLead      = "TpToolLead";
    public const string PocketRough       = "TpPocketRough";
}

public static class ToolGuiTabKeys
{
    public const string Basic = "TpBasic";
}
