/*
 * Runs the plug-in's tool-path upkeep through the shared TestHost. Each test starts from NewDoc,
 * which loads the plug-in, empties the shared CAM tool-path list and creates a fresh document.
 * Path2D and PathPV add tool paths to that list, and the tests then run commands by name or click
 * CAM panel buttons. Modal dialogs opened by those calls are answered by Answer, which must be
 * armed before the call that opens the dialog. The one test that changes machine settings restores
 * them in a finally block.
 */
using System.Windows.Forms;
using ELVOVEX.Libs;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace IxneRa.Tests;

/// <summary>Tool path upkeep from the host: clear, connection lines, the CAM panel's PV list files and user-string view, and the test commands.</summary>
public class UpkeepTests
{
    /// <summary>
    /// Walks the control tree depth-first and yields each control before its descendants, so
    /// lookups also find controls nested inside panels.
    /// </summary>
    static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k)));

    /// <summary>Answers the next modal dialog from inside its modal loop: a file dialog gets the path, a message box the button; read sees it first.</summary>
    static void Answer(string pathOrButton, Action<Form>? read = null)
    {
        // Answer returns before the dialog exists, so a 50 ms timer polls for it; the caller's
        // next call then blocks in the modal loop, and WinForms timers keep ticking there on the
        // UI thread.
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // If no modal form is open yet, the tick returns and the timer tries again on the next
            // interval.
            var dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
            if (dlg == null) return;
            // Disposing the timer stops further ticks, so each Answer call handles exactly one
            // dialog.
            timer.Dispose();
            read?.Invoke(dlg);
            // The exact type check skips combo box subclasses, and the last plain ComboBox is
            // taken as the file name box; a message box has none, so name stays null.
            var name = All(dlg).OfType<ComboBox>().LastOrDefault(c => c.GetType() == typeof(ComboBox));
            if (name != null) name.Text = pathOrButton;
            // With a name box it clicks Save or Open; otherwise it clicks the button whose text
            // equals the argument, such as "Yes". If no button matches, as with "" in the
            // user-string test, the dialog is closed.
            if (All(dlg).OfType<Button>().FirstOrDefault(b => name != null ? b.Text is "Save" or "Open" : b.Text == pathOrButton) is Button b) b.PerformClick();
            else dlg.Close();
        };
        timer.Start();
    }

    /// <summary>A 2D tool path along a line at Z -1 (geometry on the tool-path layer), added to the CAM output.</summary>
    static NamedToolPathData Path2D(RhinoDoc doc, Point3d a, Point3d b)
    {
        var path = PathData.GetDefault();
        // ZStart = ZEnd with ZStep 0 gives one pass at Z -1; ZOuterRapid 20 is the height the
        // connection test expects, as in (30,0,20).
        path.ZStart = path.ZEnd = -1; path.ZStep = 0; path.ZOuterRapid = 20; path.ZInnerRapid = 5; path.ZApr = 1;
        var id = doc.Objects.AddLine(new Line(a, b));
        var tp = new ZLayerToolPath(doc, ToolData.GetDefault(), path).ToolPath_AddZ_IntoGroup(ProcessMethod.DirectMultiCurves, new List<Guid> { id })!;
        // The line is only the source curve, so it is deleted and the document keeps just the
        // tool-path geometry.
        doc.Objects.Delete(id, true);
        TestHost.Cam.ToolPaths.Add(tp);
        return tp;
    }

    /// <summary>
    /// Builds a two-point PV tool path whose points share the tangent X, the given tool axis and Y,
    /// and adds it to the CAM output without using the document.
    /// </summary>
    static NamedToolPathData PathPV(Point3d a, Point3d b, Vector3d axis)
    {
        var line = new PVLine();
        line.Points.Add(new PV3(a, Vector3d.XAxis, axis, Vector3d.YAxis));
        line.Points.Add(new PV3(b, Vector3d.XAxis, axis, Vector3d.YAxis));
        var tp = new NamedToolPathData("pv", ToolData.GetDefault(), PathData.GetDefault(), Plane.WorldXY, null, line);
        TestHost.Cam.ToolPaths.Add(tp);
        return tp;
    }

    static RhinoDoc NewDoc()
    {
        // Reading PlugIn first ensures the plug-in is loaded; the CAM list is shared across tests,
        // so it is cleared here.
        _ = TestHost.PlugIn;
        TestHost.Cam.Clear();
        return RhinoDoc.Create(null);
    }

    [Fact]
    public void ClearToolPaths_YesClearsOutputLayersAndGCode_NoKeepsThem()
    {
        var doc = NewDoc();
        var tp = Path2D(doc, new Point3d(0, 0, 0), new Point3d(30, 0, 0));
        TestHost.PlugIn.GCodeText = "G0 X0";
        int n = doc.Objects.Count();
        Assert.True(n > 0);

        // "No" must leave the tool path, the G-code text and the object count unchanged; "Yes"
        // must also remove the tool-path layer, so its index lookup returns -1.
        Answer("No");
        TestHost.Run("ElvovexClearToolPaths");
        Assert.Same(tp, TestHost.Cam.ToolPaths.Single());
        Assert.Equal(("G0 X0", n), (TestHost.PlugIn.GCodeText, doc.Objects.Count()));

        Answer("Yes");
        TestHost.Run("ElvovexClearToolPaths");
        Assert.Empty(TestHost.Cam.ToolPaths);
        Assert.Equal("", TestHost.PlugIn.GCodeText);
        Assert.Empty(doc.Objects);
        Assert.Equal(-1, RhUtils.FindLayerIndex(doc, BaseUtils.ELVOVEX_LAYER_TP));
    }

    [Fact]
    public void UpdateConnections_DrawsLinesBetweenEnabledPathsAndReplacesTheOld()
    {
        var doc = NewDoc();
        Path2D(doc, new Point3d(0, 0, 0), new Point3d(30, 0, 0));
        // The disabled PV path sits between the two 2D paths, so the single connection skips it
        // and runs from the first path's end (30,0) to the third path's start (30,20).
        PathPV(new Point3d(40, 10, 2), new Point3d(50, 10, 2), Vector3d.ZAxis).OutputEnabled = false;
        Path2D(doc, new Point3d(30, 20, 0), new Point3d(0, 20, 0));
        TestHost.Run("ElvovexUpdateToolPathConnections");
        int layer = RhUtils.FindLayerIndex(doc, "ELVOVEX_CAM::ELVOVEX_TP_CONNECT");
        var first = Assert.Single(doc.Objects.FindByLayer(doc.Layers[layer]));
        var c = (Curve)first.Geometry;
        Assert.Equal((new Point3d(30, 0, 20), new Point3d(30, 20, 20)), (c.PointAtStart, c.PointAtEnd));   // at the outer rapid height
        // A second run replaces the line instead of adding one: there is still one object, it has
        // a new id, and Cam tracks only that id.
        TestHost.Run("ElvovexUpdateToolPathConnections");
        var again = Assert.Single(doc.Objects.FindByLayer(doc.Layers[layer]));
        Assert.NotEqual(first.Id, again.Id);
        Assert.Equal(again.Id, TestHost.Cam.ConnectionLineIds.Single());
    }

    [Fact]
    public void UpdateConnections_RotatedOrientationsGiveTheRapidPolyline()
    {
        var doc = NewDoc();
        var m = TestHost.Prop.Machines.GetCurrentItem()!;
        var keep = (m.MachineAxis, m.SubDivideParams.MaxRotDeg);
        (m.MachineAxis, m.SubDivideParams.MaxRotDeg) = (MachineAxis.XYZAC, 5);
        try
        {
            PathPV(new Point3d(0, 0, 10), new Point3d(10, 0, 10), Vector3d.ZAxis);
            PathPV(new Point3d(10, 20, 10), new Point3d(0, 20, 10), new Vector3d(0, -1, 1));
            TestHost.Run("ElvovexUpdateToolPathConnections");
            var c = (Curve)doc.Objects.Find(TestHost.Cam.ConnectionLineIds.Single()).Geometry;
            Assert.True(c.TryGetPolyline(out var pl) && pl.Count > 2, pl.Count.ToString());
            Assert.Equal((new Point3d(10, 0, 10), new Point3d(10, 20, 10)), (pl[0], pl[pl.Count - 1]));
        }
        finally { (m.MachineAxis, m.SubDivideParams.MaxRotDeg) = keep; }
    }

    [Fact]
    public void PVListOutputThenInput_ReadsBackTheSameLines()
    {
        var doc = NewDoc();
        var panel = TestHost.ShowCamPanel();
        // The axis (0,0.6,0.8) is a unit vector. Path b adds a return flag, a G41 tool location, a
        // hint and a feed change, so the round trip covers each of these.
        var a = PathPV(new Point3d(1, 2, 3), new Point3d(4, 5, 6), new Vector3d(0, 0.6, 0.8)).PVLine;
        var b = PathPV(new Point3d(-1, 0.125, 7), new Point3d(9, 8, 7), Vector3d.ZAxis).PVLine;
        b.IsReturnPath = true;
        b.Points[1].ToolLoc = ToolLocation.Left_G41;
        b.Hints.Add(new RedundantHint_BF6x(1, 30));
        b.FeedChanges.Add(new FeedPercentChange(1, 50));
        // A GUID in the temp file name keeps runs from colliding; the file is deleted once it has
        // been read back.
        string file = Path.Combine(Path.GetTempPath(), "upkeep-" + Guid.NewGuid().ToString("N") + ".cvp");
        Answer(file);
        TestHost.Find<Button>(panel, "BtnPVOutput").PerformClick();
        // Clearing the list between output and input ensures that the paths read back come only
        // from the file.
        TestHost.Cam.Clear();
        Answer(file);
        TestHost.Find<Button>(panel, "BtnPVInput").PerformClick();
        File.Delete(file);
        var back = TestHost.Cam.ToolPaths.Select(t => t.PVLine).ToList();
        Assert.Equal(2, back.Count);
        // Flattens points, vectors, tool locations, hints, feed changes and the return flag into
        // one string per line, so equal strings mean equal content in the same order.
        string Text(PVLine l) => string.Join(";", l.Points.Select(p => $"{p.Pt}|{p.Tangent}|{p.ToolAxis}|{p.ToolLoc}"))
            + string.Join(";", l.Hints.Select(h => $"{h.GetType().Name}{h.IndexForPV3}{(h as RedundantHint_BF6x)?.BuffRAngle_deg}"))
            + string.Join(";", l.FeedChanges.Select(f => $"{f.Index}:{f.Percent}")) + l.IsReturnPath;
        Assert.Equal(new[] { a, b }.Select(Text), back.Select(Text));
        Assert.True(doc.Objects.Count() >= 2);   // drawn in the document
    }

    [Fact]
    public void UserStringView_ShowsTheCamUserStringsOfTheSelectedToolPath()
    {
        var doc = NewDoc();
        var panel = TestHost.ShowCamPanel();
        var tp = Path2D(doc, new Point3d(0, 0, 0), new Point3d(30, 0, 0));
        // ZLayers[0][0] is the first drawn object of the first Z layer; it is selected so the
        // button reports its user strings.
        var obj = doc.Objects.Find(tp.ZLayers[0][0]);
        obj.Select(true);
        string shown = "";
        // The read callback captures the single TextBox before the unmatched "" answer closes the
        // dialog.
        Answer("", f => shown = All(f).OfType<TextBox>().Single().Text);
        TestHost.Find<Button>(panel, "BtnDebugUserString").PerformClick();
        Assert.Contains($"ID={obj.Id}", shown);
        Assert.Contains("[ELVOVEX_TYPE] = " + obj.Attributes.GetUserString("ELVOVEX_TYPE"), shown);
    }

    [Fact]
    public void Sandbox_JoinsTwoTouchingCurves()
    {
        var doc = NewDoc();
        TestHost.Run("Line 0,0,0 10,0,0");
        var a = doc.Objects.Last().Id;
        TestHost.Run("Line 10,5,0 10,0,0");
        var b = doc.Objects.Last().Id;
        // Both lines touch at (10,0,0), so the joined curve runs from (0,0,0) to (10,5,0) with
        // length 10 + 5 = 15; a count of 3 means both inputs are kept and one curve is added.
        TestHost.Run($"ElvovexSandbox {a} {b}");
        var c = (Curve)doc.Objects.Last().Geometry;
        Assert.Equal(3, doc.Objects.Count());
        Assert.Equal(15, c.GetLength(), 9);
        Assert.Equal((new Point3d(0, 0, 0), new Point3d(10, 5, 0)), (c.PointAtStart, c.PointAtEnd));
    }

    [Fact]
    public void TestConvert_TurnsANurbsCurveIntoArcsAndLinesWithinTheTolerance()
    {
        var doc = NewDoc();
        var src = new PolyCurve();
        src.Append(new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0)));
        // The arc through (10,0), (15,5) and (20,0) is a half circle of radius 5; 51 evenly spaced
        // samples of the result must lie within model tolerance of the source.
        src.Append(new Arc(new Point3d(10, 0, 0), new Point3d(15, 5, 0), new Point3d(20, 0, 0)));
        var id = doc.Objects.AddCurve(src.ToNurbsCurve());
        TestHost.Run($"TestConvert {id}");
        var c = (Curve)doc.Objects.Last().Geometry;
        var segs = c.DuplicateSegments();
        Assert.Equal(new[] { typeof(LineCurve), typeof(ArcCurve) }, segs.Select(s => s.GetType()));
        for (int i = 0; i <= 50; i++)
        {
            var p = c.PointAtNormalizedLength(i / 50.0);
            Assert.True(src.ClosestPoint(p, out double t) && src.PointAt(t).DistanceTo(p) <= doc.ModelAbsoluteTolerance);
        }
    }

    [Fact]
    public void TestPocketRh_OffsetsInwardsAtTheDistanceWithTheChosenCorners()
    {
        var doc = NewDoc();
        TestHost.Run("Polyline 0,0,0 40,0,0 40,20,0 20,20,0 20,40,0 0,40,0 Close");   // L shape: one concave corner
        var outer = doc.Objects.Last();
        TestHost.Run("Circle 10,10,0 2");
        var island = doc.Objects.Last().Id;
        var src = (Curve)outer.Geometry;
        double On(Curve c, Point3d p) => c.ClosestPoint(p, out double t) ? c.PointAt(t).DistanceTo(p) : double.MaxValue;
        // the concave corner (20,20): Sharp meets at (17,17), Round goes around it at the distance
        foreach (var (style, corner) in new[] { ("Sharp", new Point3d(17, 17, 0)), ("Round", new Point3d(20 - 3 / Math.Sqrt(2), 20 - 3 / Math.Sqrt(2), 0)) })
        {
            int n = doc.Objects.Count();
            TestHost.Run($"TestPocketRh {outer.Id} {island} _Enter Distance=3 CornerStyle={style} _Enter");
            var made = doc.Objects.Skip(n).Select(o => (Curve)o.Geometry).ToList();
            // The first two new objects are the copies of the outline and the island, so index 2
            // is the first offset curve.
            Assert.True(made.Count > 3, made.Count.ToString());
            var first = made[2];                                                                   // after the outer and island copies
            var d = Enumerable.Range(0, 40).Select(i => On(src, first.PointAtNormalizedLength(i / 40.0))).ToList();
            // Every sample must be at least 3 from the outline; Round must stay at exactly 3, but
            // Sharp may be farther, since (17,17) is 3√2 ≈ 4.24 from the corner (20,20).
            Assert.All(d, x => Assert.True(x > 3 - 1e-6 && (style == "Sharp" || x < 3 + 1e-6), x.ToString()));
            Assert.True(src.Contains(first.PointAtStart, Plane.WorldXY, 1e-6) == PointContainment.Inside);
            Assert.True(On(first, corner) < 1e-6);
        }
    }
}
