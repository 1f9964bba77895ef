using ELVOVEX.Libs;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace IxneRa.Tests;

/// <summary>2D tool paths through the plug-in's commands: ElvovexPocket, ElvovexPointDrill2D, ElvovexProfile2D and ElvovexCreatePath.</summary>
public class ToolPath2DTests
{
    /// <summary>A new document; the current tool (φ5) and path are this class's own, set afresh.</summary>
    static (RhinoDoc doc, PathData path) Start(ProcessMethod method)
    {
        // Touching the plug-in loads it before its config is changed.
        _ = TestHost.PlugIn;
        TestHost.Config.ConfirmCAMPropertyBeforeGenerate = false;
        var doc = RhinoDoc.Create(null);
        var prop = TestHost.Prop;
        var tool = prop.Tools.GetDataByName("E5") ?? ToolData.GetDefault();
        if (tool.Name != "E5") { tool.Name = "E5"; prop.Tools.Items.Add(tool); }
        var path = PathData.GetDefault();
        path.Name = "P2D"; path.Method = method;
        path.ZStart = 0; path.ZEnd = -4; path.ZStep = 2; path.ZApr = 1; path.ZInnerRapid = 10; path.ZOuterRapid = 20; path.ApprRampDeg = 15;
        prop.Paths.Items.RemoveAll(x => x.Name == "P2D");
        prop.Paths.Items.Add(path);
        // Diameter is reset every time because the profile test sets the current tool's diameter
        // to 0.
        tool.Dia = 5;
        prop.Tools.SetCurrentItem(tool);
        prop.Paths.SetCurrentItem(path);
        return (doc, path);
    }

    static string Run(string script) => TestHost.Run(script);

    /// <summary>Draws with the host's own command and returns the new object's id.</summary>
    static Guid Draw(string script)
    {
        Run(script);
        return RhinoDoc.ActiveDoc.Objects.Last().Id;
    }

    static Guid Rect() => Draw("Polyline 0,0,0 60,0,0 60,40,0 0,40,0 Close");
    static Guid Island() => Draw("Circle 30,20,0 6");
    static List<RhinoObject> Added(RhinoDoc doc, int before) => doc.Objects.Skip(before).ToList();

    [Fact]
    public void PocketOffsetsOuterAndIslandWithTheTypedOptionsInsideOut()
    {
        var (doc, _) = Start(ProcessMethod.Pocket);
        Guid o = Rect(), i = Island();
        int n = doc.Objects.Count();
        // The trailing 1 selects up-cut.
        string log = Run($"ElvovexPocket {o} {i} _Enter Count=3 Distance=4 Initial_Gap=3 Tolerance=0.01 _Enter 1");
        var loops = Added(doc, n).Select(r => (Curve)r.Geometry).ToList();

        // first ring 3+4 from the walls, the second splits in two around the island, the third vanishes
        Assert.Equal(4, loops.Count);
        Assert.All(loops, c => Assert.True(c.IsClosed));
        var boxes = loops.Select(c => c.GetBoundingBox(true)).ToList();
        Assert.Contains(boxes, b => b.Min.DistanceTo(new Point3d(7, 7, 0)) < 1e-6 && b.Max.DistanceTo(new Point3d(53, 33, 0)) < 1e-6);
        Assert.Contains(boxes, b => b.Min.DistanceTo(new Point3d(17, 7, 0)) < 1e-6 && b.Max.DistanceTo(new Point3d(43, 33, 0)) < 1e-6);
        Assert.Equal(2, boxes.Count(b => Math.Abs(b.Min.Y - 11) < 1e-6 && Math.Abs(b.Max.Y - 29) < 1e-6));
        // the split pieces are cut before the ring around them (inside out); up-cut (1) reverses the loops; one group
        Assert.True(boxes.FindIndex(b => Math.Abs(b.Min.X - 7) < 1e-6) > boxes.FindLastIndex(b => Math.Abs(b.Min.Y - 11) < 1e-6));
        // The island ring's box starts at X 30 − 13 = 17.
        Assert.All(loops, c => Assert.Equal(Math.Abs(c.GetBoundingBox(true).Min.X - 17) < 1e-6 ? CurveOrientation.CounterClockwise : CurveOrientation.Clockwise,
            c.ClosedCurveOrientation(Plane.WorldXY)));   // the ring around the island runs the other way
        int group = Assert.Single(Added(doc, n).SelectMany(r => r.Attributes.GetGroupList()).Distinct());
        // The typed count is saved in the plug-in settings.
        Assert.Equal(3, TestHost.PlugIn.Settings.GetInteger("ElvovexPocket_OffsetCount", 0));
        Assert.Contains("Count=3  Distance=4  Initial_Gap=3  Tolerance=0.01", log);

        // a second pocket in the same document (the options kept from the last run) gets a group of its own
        n = doc.Objects.Count();
        // The log shows the options kept from the last run (Count=3) before the newly typed
        // Count=1.
        Assert.Contains("Count=3  Distance=4", Run($"ElvovexPocket {o} _Enter Count=1 _Enter 0"));
        Assert.NotEqual(group, Assert.Single(Added(doc, n).SelectMany(r => r.Attributes.GetGroupList()).Distinct()));

        // an open curve is no pocket outline: it cannot be picked, nothing is made
        n = doc.Objects.Count();
        var open = Draw("Line 0,0,0 10,0,0");
        log = Run($"ElvovexPocket {open}");
        Assert.Contains("cannot be picked here", log);
        // Only the drawn line is added.
        Assert.Equal(n + 1, doc.Objects.Count());
    }

    [Fact]
    public void ProfileOffsetsByToolRadiusWithLeadArcsAndTagsTheSide()
    {
        var (doc, path) = Start(ProcessMethod.OffsetDir);
        path.PVLeadArcRadius = 3; path.PVLeadArcAngleDeg = 90;
        var l = Draw("Polyline 0,0,0 40,0,0 40,30,0 _Enter");
        // Two lead arcs of radius 3 over 90° each: 2 × 3 × π/2 = 3π.
        double leads = 2 * 3 * Math.PI / 2;

        // G41 (down-cut): left of the picked direction
        int n = doc.Objects.Count();
        Run($"ElvovexProfile2D _Enter {l} 10,-3,0");
        var g41 = Assert.Single(Added(doc, n));
        var c41 = (Curve)g41.Geometry;
        Assert.Equal("41", CamGeomAttributes.GetRadiusCompSide(g41.Attributes));
        Assert.Equal("ELVOVEX_TP_CALC", doc.Layers[g41.Attributes.LayerIndex].Name);
        // The tool radius is 2.5. Offsetting left shortens the legs at the inside corner: 40 − 2.5
        // = 37.5 and 30 − 2.5 = 27.5.
        Assert.Equal(37.5 + 27.5 + leads, c41.GetLength(), 6);
        Assert.True(c41.ClosestPoint(new Point3d(20, 2.5, 0), out double t) && c41.PointAt(t).DistanceTo(new Point3d(20, 2.5, 0)) < 1e-6);
        Assert.True(c41.PointAtStart.DistanceTo(new Point3d(0, 2.5, 0)) > 1);   // starts on the lead-in arc

        // G42 (up-cut) on a closed outline: outside, round corners, the lead arcs around the whole loop
        path.ToolLoc.ToolLoc = ToolLocation.Right_G42;
        var r = Rect();
        n = doc.Objects.Count();
        Run($"ElvovexProfile2D Method=OffsetDirWithArc _Enter {r} 30,5,0");
        var g42 = Assert.Single(Added(doc, n));
        Assert.Equal("42", CamGeomAttributes.GetRadiusCompSide(g42.Attributes));
        // Outside the 60×40 rectangle the offset adds a quarter circle of r 2.5 at each corner:
        // 200 + 2π·2.5 + leads.
        Assert.Equal(200 + 2 * Math.PI * 2.5 + leads, ((Curve)g42.Geometry).GetLength(), 6);

        // a method that is no profile, and a tool that cannot offset, end in their messages
        Assert.Contains("未対応の加工方法が選択されました。:AxisDrill", Run("ElvovexProfile2D Method=AxisDrill _Enter"));
        TestHost.Prop.Tools.GetCurrentItem()!.Dia = 0;
        Assert.Contains("オフセットできません", Run($"ElvovexProfile2D _Enter {l}"));
        // Only the rectangle was added since n; the failed runs add nothing.
        Assert.Equal(n + 1, doc.Objects.Count());
    }

    [Fact]
    public void PointDrillTakesThePickedPointsAtTheFixedPlane()
    {
        var (doc, _) = Start(ProcessMethod.PointDrill);
        Guid a = Draw("Point 10,10,0"), b = Draw("Point 20,15,0");
        int n = doc.Objects.Count();
        Run($"ElvovexPointDrill2D {a},{b} _Enter");
        // The picked points are read from the plug-in's result field.
        var ids = TestHost.Get<List<Guid>>("CamPathResult_Ids_AtFixedPlane");
        Assert.Equal(2, ids.Count);
        Assert.Equal(new Point3d(20, 15, 0), ((Point)doc.Objects.Find(ids[1]).Geometry).Location);
        Assert.Equal(n + 2, doc.Objects.Count());

        Assert.Contains("加工点", Run("ElvovexPointDrill2D _Enter"));   // no selection
        Assert.Equal(n + 2, doc.Objects.Count());
    }

    [Theory]
    [InlineData(ProcessMethod.Pocket, "{o} {i} _Enter", 3)]
    [InlineData(ProcessMethod.PointDrill, "{p} _Enter", 3)]
    [InlineData(ProcessMethod.DirectMultiCurves, "{o},{i} _Enter", 6)]
    [InlineData(ProcessMethod.OffsetDir, "{o} 30,-5,0", 3)]
    [InlineData(ProcessMethod.OffsetDirWithArc, "{i} 30,30,0", 3)]
    public void CreatePathStepsThe2DMethodThroughTheZLayersIntoCamOutput(ProcessMethod method, string picks, int layers)
    {
        var (doc, path) = Start(method);
        path.ROffsetStart = 4; path.ROffsetStep = 2;   // profiles: three offsets, 2 apart
        // With the tool radius 2.5, rings sit at 2.5 + 1 = 3.5 and 3.5 + 3 = 6.5, the latter also
        // radius + 4.
        path.PocketInnerGap = 1; path.PocketOuterGap = 4; path.PocketRough.PocketOffsetStep = 3;   // pocket tab: rings 3 apart, radius + 1 to radius + 4
        Guid o = Rect(), i = Island(), p = Draw("Point 5,5,0");
        var cam = TestHost.Cam;
        int n = cam.ToolPaths.Count;
        Run("ElvovexCreatePath " + picks.Replace("{o}", o.ToString()).Replace("{i}", i.ToString()).Replace("{p}", p.ToString()) + " Named2D");

        var tp = Assert.Single(cam.ToolPaths.Skip(n));
        Assert.Equal("Named2D", tp.Name);
        Assert.Equal(method, tp.Path!.Method);
        Assert.True(tp.ZLayers.Count >= layers, $"{tp.ZLayers.Count} Z layers");
        Assert.All(tp.GeometryIds, id => Assert.NotNull(doc.Objects.Find(id)));
        var loops = tp.ZLayers.SelectMany(l => l).Select(id => doc.Objects.Find(id)?.Geometry).OfType<Curve>().Where(c => c.IsClosed).ToList();
        if (method != ProcessMethod.PointDrill)
            Assert.Equal(new[] { 0.0, -2, -4 }, loops.Select(c => Math.Round(c.PointAtStart.Z, 6)).Distinct().OrderByDescending(z => z));
        if (method == ProcessMethod.Pocket)   // two rings, at 3.5 and 6.5 from the walls and the island, each entered on a ramp
        {
            // The island r6 at X 30 puts the rings at 30 − 6 − 6.5 = 17.5 and 30 − 6 − 3.5 = 20.5.
            Assert.Equal(new[] { 3.5, 6.5, 17.5, 20.5 },
                loops.Where(c => c.PointAtStart.Z == 0).Select(c => Math.Round(c.GetBoundingBox(true).Min.X, 6)).OrderBy(x => x));
            Assert.Contains(tp.GeometryIds, id => CamGeomAttributes.GetTypeValue(doc.Objects.Find(id).Attributes) == "RAMP");
        }
        Assert.True(TestHost.Get<bool>("CAMDataUpdated"));

        // the CAM panel's tree lists it under the tool paths
        var tree = TestHost.Find<System.Windows.Forms.TreeView>(TestHost.ShowCamPanel(), "TreeView");
        Assert.Contains("Named2D", tree.Nodes.Find("toolpaths", true).SelectMany(g => g.Nodes.Cast<System.Windows.Forms.TreeNode>()).Select(t => t.Text));

        // no selection: nothing is added
        Run("ElvovexCreatePath _Enter");
        // The count stays at n + 1, so the empty run adds no tool path.
        Assert.Equal(n + 1, cam.ToolPaths.Count);
    }
}
