/*
 * Declares the seven-value LogCategory enumeration, numbered from General as zero.
 */
namespace ELVOVEX.Libs;

public enum LogCategory
{
    General,
    GCode,
    Gui,
    Simulation,
    CmdPocket,
    RhinoOperation,
    Toolpath,
}
