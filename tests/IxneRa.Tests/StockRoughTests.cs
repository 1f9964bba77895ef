using System.Text.Json;
using System.Windows.Forms;
using ELVOVEX.Forms;
using ELVOVEX.Libs;
using Rhino.Geometry;

namespace IxneRa.Tests;

/// <summary>
/// Stock and roughing through the plug-in's commands as the host runs them: ElvovexSolidRough, ElvovexSetStock and
/// ElvovexCncSimExport, which starts the outside simulator (its stand-in, stubs/CncSim).
/// </summary>
public class StockRoughTests
{
    /// <summary>A new document with a 100×60×20 stock box and a finished box; the current tool (φ6, T97) and path are this class's own.</summary>
    static (RhinoDoc doc, PathData path, Guid stock, Guid finished) Start(string finishedCorners = "30,20,0 70,40,15")
    {
                // Each test gets a fresh document, so ids and object counts start from this
                // document alone.
                var doc = RhinoDoc.Create(null);
        var prop = TestHost.Prop;
        var tool = prop.Tools.GetDataByName("SR6") ?? ToolData.GetDefault();
        // The tool is looked up by name so repeated runs reuse one SR6 entry. Diameter and number
        // are set every time because tests share the tool table and may change it.
        if (tool.Name != "SR6") { tool.Name = "SR6"; prop.Tools.Items.Add(tool); }
        tool.Dia = 6; tool.ToolNo = "97";
        var path = PathData.GetDefault();
        path.Name = "SR"; path.Method = ProcessMethod.SolidRough;
        path.ZStep = 5; path.ZApr = 1; path.ZInnerRapid = 30; path.ZOuterRapid = 50;
        path.ZLayer.ZStartPick = path.ZLayer.ZEndPick = false;
        path.PocketRough.ZStockArea = true; path.PocketRough.ApprRampDeg = 15;
        // Dropping earlier "SR" entries keeps exactly one path of this name however often Start
        // runs.
        prop.Paths.Items.RemoveAll(x => x.Name == "SR");
        prop.Paths.Items.Add(path);
        prop.Tools.SetCurrentItem(tool);
        prop.Paths.SetCurrentItem(path);
        // These plug-in fields outlive a command. They are cleared here so a result left by an
        // earlier test cannot satisfy this one's asserts.
        P.ExecutingCreateCamPath = false;
        P.CamPathResult_LayeredIds_AtOwnZ = null;
        P.StockMesh = null;
        return (doc, path, Box("0,0,0 100,60,20"), Box(finishedCorners));
    }

    static Guid Box(string corners)
    {
        TestHost.Run("Box " + corners);
        // The id is taken as the last object, so the box command must add exactly one object.
        return RhinoDoc.ActiveDoc.Objects.Last().Id;
    }

    static IxneRaPlugin P => TestHost.PlugIn;
    static string Type(RhinoDoc doc, Guid id) => CamGeomAttributes.GetTypeValue(doc.Objects.Find(id).Attributes)!;

    /// <summary>Distance from (x, y) to the finished box's outline 30..70 × 20..40 (0 inside it).</summary>
    static double ToFinished(Point3d p) => Math.Sqrt(Math.Pow(Math.Max(Math.Max(30 - p.X, p.X - 70), 0), 2) + Math.Pow(Math.Max(Math.Max(20 - p.Y, p.Y - 40), 0), 2));

    /// <summary>Mesh bounding box [mm]: (min, max) per axis.</summary>
    static (double[] min, double[] max) Bounds(CncSimStockMesh m) =>
        (Enumerable.Range(0, 3).Select(k => m.Vertices.Where((_, i) => i % 3 == k).Min()).ToArray(),
         Enumerable.Range(0, 3).Select(k => m.Vertices.Where((_, i) => i % 3 == k).Max()).ToArray());

    [Fact]
    public void SolidRough_CutsRingsBetweenStockAndFinishedPerZStep_WithRampsFromCreatePath()
    {
        var (doc, _, stock, fin) = Start();
        int n = doc.Objects.Count();
        TestHost.Run($"ElvovexSolidRough 5 {stock} {fin}");
        var layers = P.CamPathResult_LayeredIds_AtOwnZ!;
        // The levels run from the stock top at 20 down in ZStep 5 steps: 20, 15, 10, 5.
        Assert.Equal(new[] { 20.0, 15, 10, 5 }, layers.Select(l => l.z));
        // Every object added is one of the layered ids; the command adds nothing else.
        Assert.Equal(n + layers.Sum(l => l.ids.Count), doc.Objects.Count());
        foreach (var (z, ids) in layers)
        {
            var curves = ids.Select(id => (Curve)doc.Objects.Find(id).Geometry).ToList();
            Assert.All(ids, id => Assert.Equal("CUT", Type(doc, id)));
            Assert.All(ids, id => Assert.Equal("ELVOVEX_TP_CALC", doc.Layers[doc.Objects.Find(id).Attributes.LayerIndex].Name));
            Assert.All(curves, c => Assert.True(c.IsClosed));
            // the tool centre (φ6) stays inside the stock wall and, below the finished top (15), a radius off the finished box
            var pts = curves.SelectMany(c => Enumerable.Range(0, 100).Select(k => c.PointAt(c.Domain.ParameterAt(k / 100.0)))).ToList();
            // The tool radius is 3, so the centre stays in 3..97 × 3..57 of the 100×60 stock. Each
            // point lies exactly at its layer's Z.
            Assert.All(pts, p => Assert.True(p.X >= 3 - 1e-6 && p.X <= 97 + 1e-6 && p.Y >= 3 - 1e-6 && p.Y <= 57 + 1e-6 && Math.Abs(p.Z - z) < 1e-9, p.ToString()));
            // The outer ring's box starts at (3, 3), one radius inside the stock corner.
            Assert.Contains(curves, c => c.GetBoundingBox(true).Min.DistanceTo(new Point3d(3, 3, z)) < 1e-6);
            if (z > 15) { Assert.Contains(pts, p => ToFinished(p) == 0); continue; }   // above the finished top: cut over it
            Assert.All(pts, p => Assert.True(ToFinished(p) >= 3 - 1e-6, p.ToString()));
            // The finished outline 30..70 × 20..40 less the radius 3 gives the ring's corner at
            // (27, 17).
            Assert.Contains(curves, c => c.GetBoundingBox(true).Min.DistanceTo(new Point3d(27, 17, z)) < 1e-6);   // the ring hugging the finished box
        }
        // A box mesh has 6 faces of 2 triangles each, so 12.
        Assert.Equal(12, P.StockMesh!.TriangleCount);                                                                 // the stock for the simulator

        // run as ElvovexCreatePath runs it (ZStep from the path): each loop starts with a ramp from ZApr above its layer
        P.ExecutingCreateCamPath = true;
        // The flag is reset even if the command throws, so later tests run without it.
        try { TestHost.Run($"ElvovexSolidRough {stock} {fin}"); }
        finally { P.ExecutingCreateCamPath = false; }
        foreach (var (z, ids) in P.CamPathResult_LayeredIds_AtOwnZ!)
        {
            var ramps = ids.Where(id => Type(doc, id) == "RAMP").Select(id => (Curve)doc.Objects.Find(id).Geometry).ToList();
            // There is one ramp per cut loop.
            Assert.Equal(ids.Count(id => Type(doc, id) == "CUT"), ramps.Count);
            // The ramp starts ZApr (1) above the layer and ends on it.
            Assert.All(ramps, r => Assert.Equal(z + 1, r.PointAtStart.Z, 6));
            Assert.All(ramps, r => Assert.Equal(z, r.PointAtEnd.Z, 6));
        }
    }

    /// <summary>XY length that G-code cuts (G1 / G2 / G3) at each Z it stays on; an arc back to its start is a full circle.</summary>
    static Dictionary<double, double> CutLengthPerZ(string gcode)
    {
        var len = new Dictionary<double, double>();
        double x = 0, y = 0, z = 0;
        int g = 0;
        foreach (var line in gcode.Split('\n'))
        {
            // Anything after ';' is a comment. Each letter-number word is kept, and the lookup
            // allows several G words on one line.
            var w = System.Text.RegularExpressions.Regex.Matches(line.Split(';')[0], @"([GXYZIJ])(-?[\d.]+)").Cast<System.Text.RegularExpressions.Match>()
                .ToLookup(m => m.Groups[1].Value[0], m => double.Parse(m.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture));
            // Only motion codes G0..G3 change the modal mode, so G90 or G54 on the same line do
            // not.
            foreach (var v in w['G'].Where(v => v <= 3)) g = (int)v;
            // An axis missing from a line keeps its last value, as modal G-code does.
            double nx = w['X'].DefaultIfEmpty(x).Last(), ny = w['Y'].DefaultIfEmpty(y).Last(), nz = w['Z'].DefaultIfEmpty(z).Last();
            // Only feed moves (G1..G3) that keep Z are counted. Plunges and rapids add nothing.
            if (g > 0 && nz == z)
            {
                double d = Math.Sqrt((nx - x) * (nx - x) + (ny - y) * (ny - y));
                if (g > 1)
                {
                    double cx = x + w['I'].Single(), cy = y + w['J'].Single();
                    // G2 runs clockwise, so its angle is negated to make travel positive. For
                    // example, G3 from (5,0) to (0,5) about (0,0) gives π/2.
                    double a = (Math.Atan2(ny - cy, nx - cx) - Math.Atan2(y - cy, x - cx)) * (g == 2 ? -1 : 1);
                    // An angle of at most 1e-9 is wrapped by 2π, so an arc ending at its start
                    // counts 2π·r. With r = 2.5 that is about 15.71.
                    d = (a > 1e-9 ? a : a + 2 * Math.PI) * Math.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy));
                }
                // Lengths are keyed by the exact parsed Z, so each level must be written with the
                // same number.
                len[z] = (len.TryGetValue(z, out double l) ? l : 0) + d;
            }
            (x, y, z) = (nx, ny, nz);
        }
        return len;
    }

    [Fact]
    public void CreatePath_SolidRoughMakesOneZLayerPerRoughLevelAndTheGCodeCutsEachWholeLoop()
    {
        var (doc, _, stock, fin) = Start();
        // Turning the confirmation off lets the command run without a dialog.
        TestHost.Config.ConfirmCAMPropertyBeforeGenerate = false;
        var cam = TestHost.Cam;
        int n = cam.ToolPaths.Count;
        TestHost.Run($"ElvovexCreatePath {stock} {fin} Rough");
        var tp = Assert.Single(cam.ToolPaths.Skip(n));
        Assert.Equal(("Rough", ProcessMethod.SolidRough), (tp.Name, tp.Path!.Method));
        // After ElvovexCreatePath the layered result is left null.
        Assert.Null(P.CamPathResult_LayeredIds_AtOwnZ);

        // the layers with cut loops: one per rough level, each at its own Z, approached by a ramp
        var cuts = tp.ZLayers.Select(l => l.Where(id => Type(doc, id) == "CUT").Select(id => (Curve)doc.Objects.Find(id).Geometry).ToList()).Where(c => c.Count > 0).ToList();
        // Z is rounded to 9 digits so that floating noise cannot split one level into several.
        Assert.Equal(new[] { 20.0, 15, 10, 5 }, cuts.Select(c => Assert.Single(c.Select(l => Math.Round(l.PointAtStart.Z, 9)).Distinct())));
        Assert.All(cuts.SelectMany(c => c), c => Assert.True(c.IsClosed));
        Assert.Contains(tp.GeometryIds, id => Type(doc, id) == "RAMP");

        // the G-code cuts every loop of every level in full, rounded corners included
        var m = MachineData.GetDefault();
        // With XYZ axes and empty start and end codes, the output holds only the moves that
        // CutLengthPerZ reads.
        m.MachineAxis = MachineAxis.XYZ; m.StartCode = m.EndCode = "";
        var g = new StringWriter();
        Assert.True(new CamOutput(m, new List<NamedToolPathData> { tp }).OutputToolPath(doc, false, g, new StringWriter()));
        var cut = CutLengthPerZ(g.ToString());
        foreach (var level in cuts)
            Assert.Equal(level.Sum(c => c.GetLength()), cut[level[0].PointAtStart.Z], 0);
    }

    [Fact]
    public void SolidRough_CancelInTheProgressFormStopsCleanly()
    {
        var (doc, _, stock, fin) = Start();
        int n = doc.Objects.Count();
        bool clicked = false;
        // A WinForms timer ticks on the UI thread while the progress form pumps messages, which
        // lets it press Cancel mid-run.
        using var timer = new System.Windows.Forms.Timer { Interval = 20 };
        timer.Tick += (s, e) =>
        {
            // The form may not be open yet, in which case the timer keeps ticking.
            if (Application.OpenForms.OfType<ProgressCancelForm>().FirstOrDefault() is not { } f) return;
            TestHost.Find<Button>(f, "BtnCancel").PerformClick();
            clicked = true;
        };
        timer.Start();
        // A 20 mm stock at 0.01 per step gives 2000 layers.
        TestHost.Run($"ElvovexSolidRough 0.01 {stock} {fin}");   // 2000 layers: cancelled long before the end
        timer.Stop();
        Assert.True(clicked);
        // After a cancel the document, result, progress form and stock mesh are all as before the
        // run.
        Assert.Equal(n, doc.Objects.Count());
        Assert.Null(P.CamPathResult_LayeredIds_AtOwnZ);
        Assert.Empty(Application.OpenForms.OfType<ProgressCancelForm>());
        Assert.Null(P.StockMesh);
    }

    [Fact]
    public void SolidRough_PickedZStartAndEndLimitTheLayersAndClampTheSimStock()
    {
        var (doc, path, stock, fin) = Start();
        // With the stock area off, the picked Z range bounds the layers.
        path.PocketRough.ZStockArea = false;
        path.ZLayer.ZStartPick = path.ZLayer.ZEndPick = true;
        var typed = (path.ZStart, path.ZEnd);
        // The picks are ZStart 12 and ZEnd 6.
        TestHost.Run($"ElvovexSolidRough 5 {stock} {fin} 0,0,12 0,0,6");
        var layers = P.CamPathResult_LayeredIds_AtOwnZ!;
        // 12, then 12 − 5 = 7; the next step would reach 2, so the last layer is held at ZEnd 6.
        Assert.Equal(new[] { 12.0, 7, 6 }, layers.Select(l => l.z));
        // the finished top above the range is still kept out: every layer rings the finished box
        Assert.All(layers, l => Assert.Contains(l.ids, id => ((Curve)doc.Objects.Find(id).Geometry).GetBoundingBox(true).Min.DistanceTo(new Point3d(27, 17, l.z)) < 1e-6));
        var (min, max) = Bounds(P.StockMesh!);
        // The simulator stock is cut to the picked range, Z 6..12.
        Assert.Equal(new[] { 0.0, 0, 6 }, min);
        Assert.Equal(new[] { 100.0, 60, 12 }, max);
        Assert.Equal(typed, (path.ZStart, path.ZEnd));   // the picks hold for this run only: the path keeps its values
    }

    [Fact]
    public void SolidRough_MistakesEndInTheirMessage()
    {
        // The finished box overhangs the stock on every side.
        var (doc, path, stock, fin) = Start("-10,-10,-5 110,70,30");   // the finished solid covers the stock: nothing to cut
        int n = doc.Objects.Count();
        Assert.Contains("クリア領域が生成されませんでした", TestHost.Run($"ElvovexSolidRough 5 {stock} {fin}"));
        // The inner rapid Z equals the stock top of 20, and it must be higher.
        path.ZInnerRapid = 20;
        Assert.Contains("パス内側高速移動Z(20.000)はストック上端Z(20.000)より高く設定してください", TestHost.Run($"ElvovexSolidRough 5 {stock} {fin}"));
        Assert.Equal(n, doc.Objects.Count());
        Assert.Null(P.CamPathResult_LayeredIds_AtOwnZ);
    }

    [Fact]
    public void SetStock_MakesTheClosedStockMeshInMillimetres_EnterClearsIt()
    {
        var (doc, _, _, _) = Start();
        // In centimetres the 10×6×2 box is 100×60×20 mm in the stock mesh.
        doc.ModelUnitSystem = UnitSystem.Centimeters;
        var box = Box("0,0,0 10,6,2");
        TestHost.Run($"ElvovexSetStock {box} _Enter");
        var m = P.StockMesh!;
        var (min, max) = Bounds(m);
        Assert.Equal(new[] { 0.0, 0, 0 }, min);
        Assert.Equal(new[] { 100.0, 60, 20 }, max);
        // closed and facing out: every edge is shared by two triangles, and the enclosed volume is the box's
        var t = m.Triangles;
        // i − i % 3 is the triangle's first corner and (i + 1) % 3 the next, so each edge runs to
        // its successor. Min and max make the edge undirected.
        var edges = Enumerable.Range(0, t.Length).Select(i => (Math.Min(t[i], t[i - i % 3 + (i + 1) % 3]), Math.Max(t[i], t[i - i % 3 + (i + 1) % 3])));
        Assert.All(edges.GroupBy(e => e), g => Assert.Equal(2, g.Count()));
        Point3d V(int i) => new Point3d(m.Vertices[3 * i], m.Vertices[3 * i + 1], m.Vertices[3 * i + 2]);
        // This sums signed tetrahedra from the origin. The total is +120000 only if the triangles
        // face outward.
        double volume = Enumerable.Range(0, m.TriangleCount).Sum(k => (Vector3d)V(t[3 * k]) * Vector3d.CrossProduct((Vector3d)V(t[3 * k + 1]), (Vector3d)V(t[3 * k + 2])) / 6);
        Assert.Equal(100 * 60 * 20, volume, 6);

        // Enter with nothing picked clears the stock.
        Assert.Contains("素材をクリアしました", TestHost.Run("ElvovexSetStock _Enter"));
        Assert.Null(P.StockMesh);
    }

    [Fact]
    public void CncSimExport_WritesTheJobFolderAndStartsTheSimulator()
    {
        var (doc, _, stock, _) = Start();
        TestHost.Run($"ElvovexSetStock {stock} _Enter");
        // Eight hex characters keep job folders from different runs apart.
        string name = "ixnera-cncsim-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        string gcodeFile = Path.Combine(Path.GetTempPath(), name + ".nc");
        string gcode = "G90 G54\r\nT97 M6\r\nG0 X0 Y0 Z50\r\nG1 Z10 F500\r\nG1 X100\r\nM30\r\n";
        File.WriteAllText(gcodeFile, gcode);
        string jobDir = Path.Combine(ElvovexDataStore.SimWorkFolder(), name);
        var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (!File.Exists(Path.Combine(root.FullName, "IxneRa.sln"))) root = root.Parent!;
        TestHost.Config.CncSimExePath = Path.Combine(root.FullName, "stubs", "CncSim", "bin", "Debug", "net48", "CncSim.exe");
        // the folder dialog is answered OK on its default, the simulation work folder
        using var timer = new System.Windows.Forms.Timer { Interval = 50 };
        // Every modal form is answered OK, the folder dialog included.
        timer.Tick += (s, e) => { foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.DialogResult = DialogResult.OK; };
        timer.Start();
        var machine = TestHost.Prop.Machines.GetCurrentItem()!;
        var axis = machine.MachineAxis;
        machine.MachineAxis = MachineAxis.XYZ;   // the axes the licence allows without a server
        // The standard offset's X is kept so the finally block can restore it.
        int std = machine.WorkOffsetTable.DetectSameOffsetCode(WorkOffsetTable.StdCode);
        double stdX = machine.WorkOffsetTable.GetOffsetSystem(std)!.GetOffset(0);
        try
        {
            P.PresetCncSimExportRunAfterFromCAMPanel = true;   // as the CAM panel asks: start the simulator after the export
            TestHost.Run($"ElvovexCncSimExport {gcodeFile}");
            // The preset is used up by the export and left null.
            Assert.Null(P.PresetCncSimExportRunAfterFromCAMPanel);

            // the five files, their contents consistent with the G-code, the tool and the stock
            string nc = Path.Combine(jobDir, name + ".nc"), stl = Path.Combine(jobDir, "stock", name + ".stl");
            Assert.Equal(gcode, File.ReadAllText(nc));
            // Binary STL is an 80-byte header, a 4-byte count and 50 bytes per triangle: 80 + 4 +
            // 600 = 684.
            Assert.Equal(80 + 4 + 12 * 50, new FileInfo(stl).Length);
            using (var json = JsonDocument.Parse(File.ReadAllText(Path.Combine(jobDir, "cncsim.settings.json"))))
            {
                var st = json.RootElement.GetProperty("job").GetProperty("stock");
                Assert.Equal(("mesh", "stock/" + name + ".stl"), (st.GetProperty("shape").GetString(), st.GetProperty("meshPath").GetString()));
                Assert.Equal("tools.csv", json.RootElement.GetProperty("settings").GetProperty("machine").GetProperty("toolTablePath").GetString());
            }
            var tools = File.ReadAllLines(Path.Combine(jobDir, "tools.csv")).Where(l => !l.StartsWith("#")).ToList();
            Assert.Equal(2, tools.Count);
            // The row reads number, name, shape, diameter: T97, SR6, flat, 6.
            Assert.StartsWith("97,SR6,flat,6,", tools[1]);
            var report = File.ReadAllText(Path.Combine(jobDir, "export_report.txt"));
            Assert.Contains("機械: " + machine.Name, report);
            Assert.Contains("エラー 0 件", report);

            // the simulator stand-in was started with the settings and the NC file, and read them
            string run = Path.Combine(jobDir, "cncsim.run.txt");
            // The wait lasts up to 200 × 50 ms = 10 s for the stub's file, then 100 ms more so it
            // is fully written.
            for (int i = 0; i < 200 && !File.Exists(run); i++) Thread.Sleep(50);
            Thread.Sleep(100);
            var sim = File.ReadAllText(run);
            Assert.Contains("tools: 1 T97", sim);
            Assert.Contains("stock: mesh triangles=12 size=100,60,20", sim);
            // The G-code has 6 CRLF-ended lines.
            Assert.Contains($"nc: {name}.nc lines=6", sim);

            // without a set stock the picked box is the stock: the NC header centres it as the settings do (CAD frame)
            machine.WorkOffsetTable.SetOffset(std, 0, 100);
            P.StockMesh = null;
            TestHost.Run($"ElvovexCncSimExport {gcodeFile} {stock} _Enter");
            // The centre 50,30,10 is half the box size 100,60,20.
            Assert.StartsWith("; SCS STOCK size=100,60,20 center=50,30,10\r\n", File.ReadAllText(nc));

            // a G-code file with nothing in it is refused with its message and writes no job
            File.WriteAllText(gcodeFile, " \r\n");
            // The job folder is removed first, so its absence afterwards shows the refused export
            // wrote nothing.
            Directory.Delete(jobDir, true);
            Assert.Contains("Gコードが空です。", TestHost.Run($"ElvovexCncSimExport {gcodeFile}"));
            Assert.False(Directory.Exists(jobDir));
        }
        finally
        {
            // The machine's axis and offset, the NC file and the job folder are put back whatever
            // failed.
            timer.Stop();
            machine.MachineAxis = axis;
            machine.WorkOffsetTable.SetOffset(std, 0, stdX);
            File.Delete(gcodeFile);
            if (Directory.Exists(jobDir)) Directory.Delete(jobDir, true);
        }
    }
}
