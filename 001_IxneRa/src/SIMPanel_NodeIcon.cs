/*
 * Lists icon kinds numbered from 0; each member shares its name with an icon resource.
 */
using Rhino.FileIO;

namespace IxneRa
{
    internal enum NodeIcon
    {
        PROP = 0,
        CAMOUT,
        CNC,
        TOOL,
        PATH,
        TOOLPATH,
        GCODE,
        PATHS,
        PVLINE,
        ZLAYER,
        REFPL,
    }
}
