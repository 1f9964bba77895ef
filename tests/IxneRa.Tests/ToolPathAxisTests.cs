using System.Drawing;
using ELVOVEX.Libs;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;

namespace IxneRa.Tests;

/// <summary>
/// Multi-axis PV paths through the plug-in's commands: ElvovexAxisSrfUV / SrfNormal / RefProject / XYNormal / CurveNormal /
/// PointDrill, and ElvovexCreatePath with a PV method and with the axis drill method.
/// </summary>
public class ToolPathAxisTests
{
    /// <summary>
    /// Srf(doc, 10, 5, 5) rules along (0,5,5); unitized that is (0, 0.7071, 0.7071), a 45° tilt
    /// from Z toward +Y.
    /// </summary>
    static readonly Vector3d Tilt45 = U(0, 1, 1);      // ruling of the sheared surface
    /// <summary>
    /// Srf(doc, 10, 10, 10) spans u = (1,0,0) and v = (0,1,1); u × v = (0,-1,1), so the sign
    /// follows the corner order in Srf.
    /// </summary>
    static readonly Vector3d PlaneN = U(0, -1, 1);     // normal of the plane z = y

    static IxneRaPlugin Plugin
    {
        get
        {
            // The plug-in is loaded on first use and then shared by every test, so its settings
            // and lists carry over between tests.
            if (IxneRaPlugin.Instance == null)
            {
                StandInHost.ReadLine = () => null;   // answers run out → cancel
                Assert.True(StandInHost.LoadPlugIn(typeof(IxneRaPlugin).Assembly, out string err) != null, err);
            }
            return IxneRaPlugin.Instance;
        }
    }

    /// <summary>A new document and the current machine, tool and path the commands read (points every 2.5 mm on lines).</summary>
    static (RhinoDoc doc, PathData path) Start(ProcessMethod method, MachineAxis axis = MachineAxis.XYZ)
    {
        var p = Plugin;
        // Set on every start because the config lives on the shared plug-in.
        p.Config!.ConfirmCAMPropertyBeforeGenerate = false;
        var doc = RhinoDoc.Create(null);
        var m = MachineData.GetDefault();
        m.Name = "M" + axis; m.MachineAxis = axis;
        var tool = ToolData.GetDefault();
        tool.Name = "B6"; tool.Shape.ToolShape = ToolShape.Ball;
        var path = PathData.GetDefault();
        path.Name = "PV"; path.Method = method; path.ZStartPick = false;
        // MaxLength 2.5 fixes the point spacing that the index checks rely on: a 10 mm line gives
        // 5 points (x = 0, 2.5, 5, 7.5, 10), a 20 mm line gives 9.
        path.PathPrec = new PrecisionParams { Position = 0.01, AngleDeg = 10, MaxLength = 2.5 };
        // Items pile up across tests; making each new one current points the commands at this
        // test's machine, tool and path.
        p.CamProperty.Machines.Items.Add(m); p.CamProperty.Machines.SetCurrentItem(m);
        p.CamProperty.Tools.Items.Add(tool); p.CamProperty.Tools.SetCurrentItem(tool);
        p.CamProperty.Paths.Items.Add(path); p.CamProperty.Paths.SetCurrentItem(path);
        // Emptied so Single() and Empty() below see only what this test's command produced.
        p.CamPathResult_PV_Continuous.Clear();
        return (doc, path);
    }

    /// <summary>Runs a typed command line and returns what it wrote.</summary>
    static string Run(string script) => TestHost.ConsoleOf(() => RhinoApp.RunScript(script, true));

    static Vector3d U(double x, double y, double z) { var v = new Vector3d(x, y, z); v.Unitize(); return v; }
    /// <summary>
    /// A difference below 1e-6 means equal directions only when both vectors are unit length, hence
    /// U for expected values.
    /// </summary>
    static void Near(Vector3d expected, Vector3d actual) => Assert.True((expected - actual).Length < 1e-6, $"{expected} != {actual}");
    /// <summary>
    /// The corners come in the order (0,0,0), (x1,0,0), (x1,y3,z3), (0,y3,z3): edge 0 runs along X
    /// and the rulings are (0,y3,z3).
    /// </summary>
    static Guid Srf(RhinoDoc doc, double x1, double y3, double z3) =>
        doc.Objects.AddSurface(NurbsSurface.CreateFromCorners(new Point3d(0, 0, 0), new Point3d(x1, 0, 0), new Point3d(x1, y3, z3), new Point3d(0, y3, z3)));
    static Guid Line(RhinoDoc doc, double x0, double y0, double z0, double x1, double y1, double z1) =>
        doc.Objects.AddCurve(new LineCurve(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1)));

    [Fact]
    public void SrfUVTakesTheAxisAlongTheSurfaceAwayFromThePickedEdgeWithLeadArcsAndReverse()
    {
        var (doc, path) = Start(ProcessMethod.AxisSrfUV);
        path.PVLeadArcRadius = 2; path.PVLeadArcAngleDeg = 90;
        Srf(doc, 10, 5, 5);                                              // sheared sheet: edge 0 along X, rulings (0,5,5)
        Run("ElvovexAxisSrfUV #1 #1/e0 9,0,0");                           // picked near the edge's end: reversed

        // drawn PV line: the edge from x=10 to x=0 between a lead-in and a lead-out arc of radius 2 (axis kept)
        var pl = ((PolylineCurve)doc.Objects.Single(o => o.Attributes.LayerIndex == RhUtils.ToolPathCalcLayerId).Geometry).ToPolyline();
        // The path runs reversed, so the x = 10 end comes before the origin.
        int i0 = pl.FindIndex(p => p.DistanceTo(new Point3d(10, 0, 0)) < 1e-6), i1 = pl.FindIndex(p => p.DistanceTo(Point3d.Origin) < 1e-6);
        // Points before i0 and after i1 are the lead-in and lead-out arcs; neither may be missing.
        Assert.True(i0 > 0 && i1 > i0 && i1 < pl.Count - 1, $"{i0} {i1} {pl.Count}");
        Assert.All(pl.Skip(i0).Take(i1 - i0 + 1), p => Assert.True(Math.Abs(p.Y) + Math.Abs(p.Z) < 1e-9));
        // A 90° arc of radius 2 has a chord of 2·2·sin 45° ≈ 2.83, so every arc point lies within
        // 4 of the edge end; 0.1 keeps a repeat of the end point out.
        Assert.All(pl.Take(i0), p => Assert.InRange(p.DistanceTo(pl[i0]), 0.1, 4.0));
        Assert.All(pl.Skip(i1 + 1), p => Assert.InRange(p.DistanceTo(pl[i1]), 0.1, 4.0));
        // Tool axes are drawn as blue curves; each is checked by its direction from start to end.
        var axes = doc.Objects.Where(o => o.Attributes.ObjectColor == Color.Blue).Select(o => (Curve)o.Geometry).ToList();
        Assert.NotEmpty(axes);
        Assert.All(axes, a => Near(Tilt45, U(a.PointAtEnd.X - a.PointAtStart.X, a.PointAtEnd.Y - a.PointAtStart.Y, a.PointAtEnd.Z - a.PointAtStart.Z)));
        Assert.Empty(Plugin.CamPathResult_PV_Continuous);                 // kept only when ElvovexCreatePath runs it
    }

    [Fact]
    public void SrfNormalGivesThePlaneNormalAndOnFiveAxisBuffKeepsTheTypedDirectionWithRAngleHints()
    {
        var (doc, _) = Start(ProcessMethod.AxisSrfNormal, MachineAxis.BF6Ax);
        Srf(doc, 10, 10, 10);                                            // plane z = y
        // The line lies in z = y and is √54 ≈ 7.35 long, so the 2.5 spacing gives at least 3
        // points.
        Line(doc, 2, 3, 3, 8, 6, 6);
        Run("ElvovexAxisSrfNormal #1 #2 _Enter KeepDirection 0,0,0 1,0,0 10 30 _Enter");

        var pv = Plugin.CamPathResult_PV_Continuous.Single();
        Assert.True(pv.Points.Count >= 3);
        // The tangent is X, not the curve's own direction (6,3,3), because KeepDirection took the
        // typed 0,0,0 → 1,0,0.
        Assert.All(pv.Points, p => { Assert.Equal(p.Pt.Y, p.Pt.Z, 9); Near(PlaneN, p.ToolAxis); Near(Vector3d.XAxis, p.Tangent); });
        Assert.Equal(new Point3d(2, 3, 3), pv.Points[0].Pt);
        var hints = pv.Hints.Cast<RedundantHint_BF6x>().ToList();     // buff R contact angle from 10° to 30° along the curve
        // There is one hint per point, running from the first typed angle to the second.
        Assert.Equal(pv.Points.Count, hints.Count);
        Assert.Equal(10, hints[0].BuffRAngle_deg, 9);
        Assert.Equal(30, hints[^1].BuffRAngle_deg, 9);
    }

    [Fact]
    public void XYNormalInterpolatesTheGroupedNormalLinesAlongX()
    {
        var (doc, _) = Start(ProcessMethod.AxisXYNormal);
        Line(doc, 0, 5, 0, 10, 5, 0);
        // The normal lines stand at y = 0, off the path at y = 5; only their X positions, 0 and
        // 10, place them along the path.
        doc.Groups.Add(new[] { Line(doc, 0, 0, 0, 0, 0, 1), Line(doc, 10, 0, 0, 10, 1, 1) });
        Run("ElvovexAxisXYNormal #1 _Enter _Enter #2 _Enter");          // one member picks the whole group

        var pts = Plugin.CamPathResult_PV_Continuous.Single().Points;
        Assert.Equal(5, pts.Count);
        Assert.All(pts, p => Assert.Equal(5, p.Pt.Y, 9));
        Near(Vector3d.ZAxis, pts[0].ToolAxis);
        // x = 5 lies half way between Z at x = 0 and the 45° normal at x = 10, which gives a tilt
        // of 22.5° = π/8 toward +Y.
        Near(U(0, Math.Sin(Math.PI / 8), Math.Cos(Math.PI / 8)), pts[2].ToolAxis);
        Near(Tilt45, pts[4].ToolAxis);
    }

    [Fact]
    public void CurveNormalBlendsNormalsByArcLengthWithFeedRegionsFollowingLeadArcsZPickAndLeaderHints()
    {
        var (doc, path) = Start(ProcessMethod.AxisCurveNormal, MachineAxis.BF6Ax);
        path.ZStartPick = true;
        path.PVLeadArcRadius = 2; path.PVLeadArcAngleDeg = 90; path.IsArcFollowPV = true;
        path.NormalBlendLength = 5; path.BlendFeedPercent = 50; path.TransitionFeedPercent = 80;
        Line(doc, 0, 0, 0, 20, 0, 0);
        Line(doc, 0, 0, 0, 0, 0, 1);
        Line(doc, 20, 0, 0, 20, -1, 1);
        // The leader's first point (10, 0.2, 0) is nearest the curve point at x = 10, index n + 4.
        doc.Objects.Add(Leader.Create("XW30&R10", Plane.WorldXY, new[] { new Point3d(10, 0.2, 0), new Point3d(12, 3, 0) }));
        // The answers are the curve, the two normal lines, the picked start 0,0,5 (ZStartPick is
        // on) and the leader.
        Run("ElvovexAxisCurveNormal #1 _Enter #2,#3 _Enter 0,0,5 #4 _Enter");

        var pv = Plugin.CamPathResult_PV_Continuous.Single();
        int n = pv.Points.FindIndex(p => p.Pt.DistanceTo(Point3d.Origin) < 1e-9);          // lead-in arc before the curve
        Assert.True(n > 0);
        // Points n to n + 8 are the curve at x = 0, 2.5, …, 20; the points after them form the
        // lead-out arc.
        Assert.Equal(new Point3d(20, 0, 0), pv.Points[n + 8].Pt);
        Assert.True(pv.Points.Count > n + 9);
        Near(U(0, -Math.Sin(Math.PI / 8), Math.Cos(Math.PI / 8)), pv.Points[n + 4].ToolAxis);  // half way: half the turn
        // The end axis is tilted more than 0.4 rad yet stays short of the end normal's 45° (π/4).
        Assert.InRange(Vector3d.VectorAngle(Vector3d.ZAxis, pv.Points[n + 8].ToolAxis), 0.4, Math.PI / 4 - 0.01);  // blended end
        Assert.True(Vector3d.VectorAngle(pv.Points[n].ToolAxis, pv.Points[0].ToolAxis) > 1e-6);  // arc axes follow the normals
        // feed % per region (blend ±5 around the normals, transition between), indices after the lead-in arc
        Assert.Equal(new[] { (n + 1, 50), (n + 3, 80), (n + 7, 50), (n + 9, 100) }, pv.FeedChanges.Select(c => (c.Index, c.Percent)));
        // ZStart is taken from the picked 0,0,5, which is 5 above the curve at z = 0.
        Assert.Equal(5.0, path.ZStart);
        // 6-DoF machine and ball tool: the leader's text becomes a pose hint at the nearest point
        var hint = (RedundantHint_ToolPose)pv.Hints.Single();
        // The test expects World mode, X 30° and R 10° from the leader text.
        Assert.Equal((n + 4, ToolXRefMode.World, 30.0, 10.0), (hint.IndexForPV3, hint.XMode!.Value, hint.XAngleDeg!.Value, hint.RAngleDeg!.Value));
        Assert.Contains(doc.Objects, o => o.Geometry is TextDot d && d.Text == "XW30&R10");
    }

    [Fact]
    public void AxisPointDrillPutsHolesOnTheSurfaceWithItsNormal()
    {
        var (doc, _) = Start(ProcessMethod.AxisDrill);
        Srf(doc, 10, 10, 10);
        doc.Objects.AddPoint(new Point3d(7, 2, 1));
        doc.Objects.AddPoint(new Point3d(3, 4, 5));
        Run("ElvovexAxisPointDrill #1 #2,#3 _Enter");

        var holes = Plugin.CamPathResult_DrillHoles!;
        // Projecting onto z = y averages y and z: (7,2,1) → (7,1.5,1.5) and (3,4,5) → (3,4.5,4.5);
        // the second point added comes first.
        Assert.Equal(new[] { new Point3d(3, 4.5, 4.5), new Point3d(7, 1.5, 1.5) },                  // closest points, sorted by X
            holes.Select(h => Round(((Rhino.Geometry.Point)doc.Objects.Find(h.Item1).Geometry).Location)));
        Assert.All(holes, h => Near(PlaneN, h.Item2));
    }

    /// <summary>
    /// Rounds to 9 places so projection noise doesn't break exact Point3d equality.
    /// </summary>
    static Point3d Round(Point3d p) => new Point3d(Math.Round(p.X, 9), Math.Round(p.Y, 9), Math.Round(p.Z, 9));

    [Fact]
    public void CreatePathWithAPVMethodBuildsZLayersRetractsOneBlockAndANamedToolPath()
    {
        var (doc, path) = Start(ProcessMethod.AxisRefProject);
        // ZStart 2, ZEnd 0 and ZStep 1 give three cut layers at 2, 1 and 0.
        path.ZStart = 2; path.ZEnd = 0; path.ZStep = 1; path.ZApr = 1; path.ZInnerRapid = 5; path.ZOuterRapid = 20;
        Srf(doc, 10, 5, 5);
        // The reference line lies off the surface at y = -2, z = 1; its points keep that position
        // and take the surface's ruling as their axis.
        Line(doc, 0, -2, 1, 10, -2, 1);
        int before = Plugin.CamOutputData.ToolPaths.Count;
        Run("ElvovexCreatePath #1 #1/e0 #2 _Enter RefPV");

        var tp = Plugin.CamOutputData.ToolPaths.Last();
        Assert.Equal((before + 1, "RefPV"), (Plugin.CamOutputData.ToolPaths.Count, tp.Name));
        var src = tp.SourcePVLines!.Single();
        Assert.All(src.Points, p => { Assert.Equal(-2, p.Pt.Y, 9); Assert.Equal(1, p.Pt.Z, 9); Near(Tilt45, p.ToolAxis); });
        // entry retract, one cut line per Z layer (2, 1, 0 along the axis), exit retract
        var z = tp.ZLayerPVLines!;
        // The 5 lines are the 3 layers plus an entry and an exit retract.
        Assert.Equal(5, z.Count);
        Assert.True(z[0].IsReturnPath && z[4].IsReturnPath);
        for (int k = 0; k < 3; k++)
            Assert.Equal(src.Points[0].Pt + Tilt45 * (2 - k), z[k + 1].Points[0].Pt);
        Assert.Equal(20, z[0].Points[0].Pt.Z, 6);                                        // retract to machine Z 20
        Assert.Equal(z[1].Points[0].Pt + Tilt45 * 1, z[0].Points[1].Pt);                    // approach ZApr above the cut
        Assert.Equal(20, z[4].Points[1].Pt.Z, 6);
        // cut geometry in one block instance, retract link lines beside it, all in one group
        Assert.IsType<InstanceObject>(doc.Objects.Find(tp.PvBlockInstanceId));
        Assert.True(z[0].LinkLineId != Guid.Empty && z[4].LinkLineId != Guid.Empty);
        Assert.Equal(new[] { tp.PvBlockInstanceId, z[0].LinkLineId, z[4].LinkLineId }, tp.GeometryIds);
        // Group member order is not fixed, so both sides are sorted.
        Assert.Equal(new[] { tp.PvBlockInstanceId, z[0].LinkLineId, z[4].LinkLineId, tp.OrderDotId }.OrderBy(g => g),
            doc.Groups.GroupMembers(tp.GroupIndex).Select(o => o.Id).OrderBy(g => g));                  // and the order dot
    }

    [Fact]
    public void CreatePathWithTheCurveNormalMethodMakesAPVToolPath()
    {
        var (doc, path) = Start(ProcessMethod.AxisCurveNormal);
        path.ZStart = 1; path.ZEnd = 0; path.ZStep = 1; path.ZApr = 1; path.ZInnerRapid = 5; path.ZOuterRapid = 20;
        Line(doc, 0, 0, 0, 20, 0, 0);
        Line(doc, 0, 0, 0, 0, 0, 1);
        Line(doc, 20, 0, 0, 20, -1, 1);
        int before = Plugin.CamOutputData.ToolPaths.Count;
        Run("ElvovexCreatePath #1 _Enter #2,#3 _Enter CurvePV");

        var tp = Plugin.CamOutputData.ToolPaths.Last();
        Assert.Equal((before + 1, "CurvePV", ProcessMethod.AxisCurveNormal), (Plugin.CamOutputData.ToolPaths.Count, tp.Name, tp.Path!.Method));
        var src = tp.SourcePVLines!.Single();                                   // along the curve, the axis turning from Z to the end normal
        Assert.Equal((new Point3d(0, 0, 0), new Point3d(20, 0, 0)), (src.Points[0].Pt, src.Points[^1].Pt));
        Near(Vector3d.ZAxis, src.Points[0].ToolAxis);
        Near(U(0, -1, 1), src.Points[^1].ToolAxis);
        Assert.Equal(4, tp.ZLayerPVLines!.Count);                               // entry retract, two Z layers, exit retract
        Assert.IsType<InstanceObject>(doc.Objects.Find(tp.PvBlockInstanceId));
        // A tool path made by ElvovexCreatePath leaves no continuous PV result behind.
        Assert.Empty(Plugin.CamPathResult_PV_Continuous);

        // the tool path keeps its own path record: editing the property list's path changes neither its method nor its G-code
        string GCode()
        {
            var g = new StringWriter();
            // Emits this tool path alone on the current machine; the second writer's output is not
            // compared.
            Assert.True(new CamOutput(Plugin.CamProperty.Machines.GetCurrentItem()!, new List<NamedToolPathData> { tp }).OutputToolPath(doc, true, g, new StringWriter()));
            return g.ToString();
        }
        string gcode = GCode();
        // This changes the property list's current path, the same object Start returned.
        path.Method = ProcessMethod.DirectMultiCurves; path.ZStart = 5;
        Assert.Equal(ProcessMethod.AxisCurveNormal, tp.Path.Method);
        Assert.Equal(gcode, GCode());
    }

    [Fact]
    public void CreatePathWithTheCurveNormalMethodStartsAtThePickedZ()
    {
        var (doc, path) = Start(ProcessMethod.AxisCurveNormal);
        path.ZStart = 10; path.ZEnd = 0; path.ZStep = 2; path.ZApr = 1; path.ZInnerRapid = 15; path.ZOuterRapid = 20;
        path.ZStartPick = true;
        Line(doc, 0, 0, 0, 20, 0, 0);
        Line(doc, 0, 0, 0, 0, 0, 1);
        Run("ElvovexCreatePath #1 _Enter #2 _Enter 0,0,3 Picked");

        var z = Plugin.CamOutputData.ToolPaths.Last().ZLayerPVLines!;               // picked 3 above the curve: passes at 3, 1, 0
        Assert.Equal(5, z.Count);
        // From the picked 3 the passes go down by ZStep 2: 3, then 1. The next step, −1, passes
        // ZEnd 0, so the last pass is at 0.
        Assert.Equal(new[] { 3.0, 1.0, 0.0 }, z.Skip(1).Take(3).Select(l => Math.Round(l.Points[0].Pt.Z, 9)));
    }

    [Fact]
    public void CreatePathWithTheAxisDrillMethodIndexesEachHoleToItsNormal()
    {
        var (doc, path) = Start(ProcessMethod.AxisDrill, MachineAxis.XYZA);
        // ZStart 0 to ZEnd −2 in steps of 1 gives the three layers 0, −1 and −2.
        path.ZStart = 0; path.ZEnd = -2; path.ZStep = 1; path.ZApr = 1; path.ZInnerRapid = 5; path.ZOuterRapid = 20;
        Srf(doc, 10, 10, 10);
        doc.Objects.AddPoint(new Point3d(3, 4, 5));
        Run("ElvovexCreatePath #1 #2 _Enter Drill");

        var tp = Plugin.CamOutputData.ToolPaths.Last();
        Assert.Equal("Drill", tp.Name);
        var hole = tp.IndexedDrillHoles!.Single();
        Near(PlaneN, hole.HolePlane.ZAxis);
        Assert.Equal(3, hole.Layers.Count);
        // one drill point per Z layer along the normal; the marker ElvovexAxisPointDrill put at the hole is gone
        Assert.Equal(new[] { 0, -1, -2 }.Select(d => Round(new Point3d(3, 4.5, 4.5) + PlaneN * d)),
            doc.Objects.Where(o => tp.GeometryIds!.Contains(o.Id) && o.Geometry is Rhino.Geometry.Point).Select(o => Round(((Rhino.Geometry.Point)o.Geometry).Location)));
        // The source point (3,4,5) plus the three drill points make 4; a marker left at the hole
        // would make 5.
        Assert.Equal(4, doc.Objects.Count(o => o.Geometry is Rhino.Geometry.Point));
    }

    [Fact]
    public void HarmlessMistakesEndInTheirMessages()
    {
        var (doc, path) = Start(ProcessMethod.AxisSrfUV);
        // A closed box, which AxisSrfUV rejects.
        doc.Objects.Add(Brep.CreateFromBox(new Box(Plane.WorldXY, new Interval(0, 5), new Interval(0, 5), new Interval(0, 5))));
        Assert.Contains("無効なサーフェス/ポリサーフェスが選択されました。", Run("ElvovexAxisSrfUV #1"));

        Line(doc, 0, 5, 0, 10, 5, 0);
        Line(doc, 0, 0, 0, 0, 0, 1);
        // Only one normal line (#3) is given, so the command stops without a result.
        Assert.Contains("有効な法線ベクトルが2本以上必要です。", Run("ElvovexAxisXYNormal #2 _Enter _Enter #3 _Enter"));
        Assert.Empty(Plugin.CamPathResult_PV_Continuous);

        // It starts at (0,0,0) like #3, the other normal line picked with it.
        Line(doc, 0, 0, 0, 0, 1, 1);                                  // a second normal line at the same place
        Assert.Contains("同じ位置", Run("ElvovexAxisCurveNormal #2 _Enter #3,#4 _Enter"));
        Assert.Empty(Plugin.CamPathResult_PV_Continuous);
    }
}
