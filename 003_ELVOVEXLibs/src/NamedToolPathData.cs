/*
 * Holds one named toolpath: tool, path settings, an optional reference plane, Z-layer object IDs
 * and PV point lines. It writes the toolpath to the Rhino document as text dots.
 * BuildUserString_WithAnnotation labels each Z-layer object, or, when there are no Z layers, puts
 * a single order dot at the first PV point. It then groups the dots through
 * AddDotsToToolPathGroup, which joins an existing group only if GroupIndex was set beforehand.
 * SourcePVLines and GroupIndex are excluded from XML serialization, so they are lost on save and
 * reload.
 */
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using static ELVOVEX.Libs.CamGeomAttributes;

namespace ELVOVEX.Libs
{
    public class NamedToolPathData
    {
        public string Name { get; set; }

        public ToolData Tool { get; set; }
        public PathData Path { get; set; }

        /// <summary>基準平面（このパス単体）。</summary>
        public Plane?             RefPlane          { get; set; }
        public List<ListGuid>     ZLayers           { get; set; }
        public List<IndexedDrillHole>? IndexedDrillHoles { get; set; }
        public List<Guid>? GeometryIds { get; set; }
        public ToolPathState State { get; set; } = ToolPathState.Normal;
        public bool OutputEnabled { get; set; } = true;

        // ── PV / ZLayer パスポイント生成データ ────────────────────────────
        public PVLine             PVLine            { get; set; }
        public List<PVLine>?      ZLayerPVLines     { get; set; }
        [XmlIgnore]
        public List<PVLine>?      SourcePVLines     { get; set; }
        public Guid PvBlockInstanceId { get; set; } = Guid.Empty;

        /// <summary>
        /// -1 means no existing group, and AddDotsToToolPathGroup then creates a new group instead
        /// of adding to one.
        /// </summary>
        [XmlIgnore]
        public int GroupIndex { get; set; } = -1;
        public Guid OrderDotId { get; set; } = Guid.Empty;

        /// <summary>
        /// Fills every reference member except RefPlane with an empty object; XmlSerializer needs
        /// this parameterless constructor to create instances.
        /// </summary>
        public NamedToolPathData()
        {
            Name = "";
            Tool = new ToolData();
            Path = new PathData();
            ZLayers = new List<ListGuid>();
            PVLine = new PVLine();
            RefPlane = null;
        }

        /// <summary>
        /// パス名、工具、パス、座標系、Zリスト、PVリストを初期化付きで構築する
        /// </summary>
        public NamedToolPathData(string name, ToolData tool, PathData path, Plane refPlane, List<ListGuid> zLayers = null, PVLine pvList = null)
        {
            Name = name;
            Tool = tool;
            Path = path;
            RefPlane = refPlane;
            // ZLayers and PVLine are stored as given, so here they may be null, unlike after the
            // parameterless constructor.
            ZLayers  = zLayers;
            PVLine   = pvList;
        }
        public bool Output(StreamWriter sw)
        {
            sw.WriteLine("--- ToolPathData START ---");
            // RefPlane is nullable, so a missing plane prints as an empty value; Path and Tool
            // must be non-null.
            sw.WriteLine("RefPlane=" + RefPlane.ToString());
            sw.WriteLine("Path=" + Path.ToString());
            sw.WriteLine("TOOL=" + Tool.ToString());
            if (ZLayers?.Count > 0)
            {
                sw.WriteLine("ZLayers");
                for (int i = 0; i < ZLayers.Count; i++)
                {
                    sw.Write($"[{i}]:");
                    ZLayers[i].DebugWrite(sw);
                }
            }
            if (PVLine?.Points.Count > 0)
            {
                sw.WriteLine("PVLine");
                for(int i = 0; i < PVLine.Points.Count; i++)
                {
                    sw.Write($"[{i}]:");
                    PVLine.Points[i].DebugWrite(sw);
                }
            }

            sw.WriteLine("--- ToolPathData END ---");
            return true;
        }
        /// <summary>
        /// Example: label "3", Name "Pocket1", CNCWorkSystem "G54" and display name "Top" give "(3)
        /// Pocket1 --G54:Top". A null Path leaves both parts empty.
        /// </summary>
        public string BuildOrderDotText(string orderLabel)
            => $"({orderLabel}) {Name} --{Path?.CNCWorkSystem}:{Path?.EffectiveIndexedPlaneDisplayName}";
        public void BuildUserString_WithAnnotation(RhinoDoc aDoc, int toolPathDataOrder)
        {
            if (ZLayers != null && ZLayers.Count > 0)
            {
                Guid orderDotId = Guid.Empty;
                List<string> guidList = new List<string>();
                List<string> subGuidList = new List<string>();

                RhinoObject orderDotSourceObject = null;
                int order = 0;
                var dotIds = new List<Guid>();

                for (int zi = 0; zi < ZLayers.Count; zi++)
                {
                    ListGuid zl = ZLayers[zi];
                    subGuidList.Clear();

                    for (int ri = 0; ri < zl.Count; ri++)
                    {

                        // Build annotation text based on layer/index
                        string str = "";

                        if (ri == 0 && zi == 0)
                            str += $"Tool:{Tool.Name}  Path:{Path.Name} ";

                        // order advances for every ID, even ones skipped below when the object is
                        // missing. For layers [[a,b],[c]] the labels read Order=0, 1 and 2, and
                        // only the first label has the tool and path prefix.
                        str += $"Zi:{zi} Ri:{ri} Order={order}";
                        order++;

                        Guid objId = zl[ri];


                        RhinoObject tgtObj = aDoc.Objects.Find(objId);
                        if (tgtObj == null) continue;

                        if (ri == 0)
                        {
                            orderDotSourceObject = tgtObj;
                            guidList.Add(objId.ToString());
                        }
                        else
                        {
                            subGuidList.Add(objId.ToString());
                        }

                        var infoDotId = RhUtils.AddTextDot(aDoc, tgtObj, str, BaseUtils.ELVOVEX_LAYER_INFO);
                        dotIds.Add(infoDotId);
                        // The order dot is created only when the very first ID resolves. If that
                        // object is missing, no order dot is added and OrderDotId keeps its old
                        // value.
                        if (zi == 0 && ri == 0)
                        {
                            str = BuildOrderDotText(toolPathDataOrder.ToString());
                            Point3d p3;
                            // The dot sits at a curve's start or a point's location. Any other
                            // geometry throws after this object's info dot has already been added.
                            var curve = (tgtObj.Geometry) as Curve;
                            var point = (tgtObj.Geometry) as Point;
                            if (curve != null) p3 = curve.PointAtStart;
                            else if (point != null) p3 = point.Location;
                            else throw new ElvovexException("Geometry 型エラー");

                            orderDotId = RhUtils.AddTextDot(aDoc,p3,str, BaseUtils.ELVOVEX_LAYER_ORDER);
                            OrderDotId = orderDotId;
                            dotIds.Add(orderDotId);
                        }
                    }
                }
                var orderDot = aDoc.Objects.Find(orderDotId);
                orderDot?.CommitChanges();

                AddDotsToToolPathGroup(aDoc, dotIds);
            }
            else
            {
                Point3d? orderAnchor = null;
                // The anchor comes from the first ZLayerPVLines line when that list is non-empty,
                // and from PVLine only when it is empty. An empty first line gives no anchor and
                // no dot.
                if (ZLayerPVLines?.Count > 0)
                    orderAnchor = ZLayerPVLines[0].Points.Count > 0 ? ZLayerPVLines[0].Points[0].Pt : (Point3d?)null;
                else if (PVLine?.Points.Count > 0)
                    orderAnchor = PVLine.Points[0].Pt;
                if (orderAnchor.HasValue)
                {
                    var str = BuildOrderDotText(toolPathDataOrder.ToString());
                    OrderDotId = RhUtils.AddTextDot(aDoc, orderAnchor.Value, str, BaseUtils.ELVOVEX_LAYER_ORDER);
                    AddDotsToToolPathGroup(aDoc, new List<Guid> { OrderDotId });
                }
            }

        }

        private void AddDotsToToolPathGroup(RhinoDoc aDoc, List<Guid> dotIds)
        {
            if (dotIds == null || dotIds.Count == 0) return;
            // With an existing group, each non-empty ID is added to it; otherwise one new group is
            // made from the whole list.
            if (GroupIndex >= 0)
            {
                foreach (var dotId in dotIds)
                    if (dotId != Guid.Empty)
                        aDoc.Groups.AddToGroup(GroupIndex, dotId);
            }
            else
            {
                aDoc.Groups.Add(dotIds);
            }
        }

        /// <summary>
        /// Maps RPZ to G00 and APZ and CUT to G01. RAMP, like any other value, gives GNone here,
        /// whereas CamGeomAttributes.GetGCodeType maps RAMP to G01.
        /// </summary>
        internal static GCodeType GetCodeType(ObjectAttributes attributes)
        {
            var typeValue = attributes.GetUserString("ELVOVEX_TYPE");

            switch (typeValue)
            {
                case BaseUtils.ELVOVEX_VALUE_TYPE_RPZ:
                    return GCodeType.G00;

                case BaseUtils.ELVOVEX_VALUE_TYPE_APZ:
                case BaseUtils.ELVOVEX_VALUE_TYPE_CUT:
                    return GCodeType.G01;
                default:
                    return GCodeType.GNone;
            }
        }
    }
}
