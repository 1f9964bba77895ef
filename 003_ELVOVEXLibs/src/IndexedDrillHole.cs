/*
 * Plain holder that pairs one Plane with a list of ListGuid collections.
 */
using Rhino.Geometry;
using System.Collections.Generic;

namespace ELVOVEX.Libs
{
    public class IndexedDrillHole
    {
        public Plane HolePlane { get; set; }
        public List<ListGuid> Layers { get; set; } = new List<ListGuid>();
    }
}
