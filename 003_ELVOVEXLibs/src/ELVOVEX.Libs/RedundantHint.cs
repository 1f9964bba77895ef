/*
 * Base hint type; XmlInclude lets XmlSerializer handle the two listed subclasses.
 */
using System.Xml.Serialization;

namespace ELVOVEX.Libs;

[XmlInclude(typeof(RedundantHint_BF6x))]
[XmlInclude(typeof(RedundantHint_ToolPose))]
public class RedundantHint
{
    public int IndexForPV3;

    public RedundantHint()
    {
    }
}
