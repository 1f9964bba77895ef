/*
 * Drives CamOutput end to end. Each test builds a machine, a tool and a path in memory, turns
 * geometry into a tool path, writes G-code to a StringWriter and compares the lines. Output is the
 * shared entry point: it requires OutputToolPath to succeed and normalises line ends. The 2D test
 * also passes its result through GCodePostFormatter to check statement splitting and character
 * sets. The PV theory checks axis conversion for each machine kind, and the last test checks
 * tool-change omission and the refusal when work offsets are inconsistent.
 */
using ELVOVEX.Libs;
using Rhino.Geometry;

namespace IxneRa.Tests;

/// <summary>G-code written by CamOutput (behind the licence check) from 2.5D and PV tool paths, and its post formatting.</summary>
public class CamOutputTests
{
    /// <summary>
    /// Collects the G-code and the info text in separate writers; the info comes back through the
    /// out parameter so a test can check its comma-separated summary.
    /// </summary>
    static string Output(RhinoDoc doc, MachineData m, NamedToolPathData tp, out string info)
    {
        var g = new StringWriter();
        var inf = new StringWriter();
        Assert.True(new CamOutput(m, new List<NamedToolPathData> { tp }).OutputToolPath(doc, true, g, inf));
        info = inf.ToString();
        // CRLF becomes "\n" so the expected text, written as lines joined with "\n", matches
        // character for character.
        return g.ToString().Replace("\r\n", "\n");
    }

    [Fact]
    public void TwoDToolPathIsPostedWithMachineAndToolCodes()
    {
        var doc = RhinoDoc.Create(null);
        var crv = new PolyCurve();
        crv.Append(new Line(new Point3d(0, 0, 0), new Point3d(40, 0, 0)));
        // The arc starts at (40,0) heading +X and ends at (50,10), a counter-clockwise quarter
        // around (40,10). That is why G3 is expected with I0 J10, the centre's offset from the
        // start point.
        crv.Append(new Arc(new Point3d(40, 0, 0), new Vector3d(1, 0, 0), new Point3d(50, 10, 0)));   // CCW quarter, centre (40,10)
        var id = doc.Objects.AddCurve(crv);

        var tool = ToolData.GetDefault();
        // With the TOOL_T:2 placeholder, ToolNo "3" is expected as "T03", padded to two digits.
        // FeedZ 200 appears on the Z moves and Feed 600 on the cutting moves.
        tool.Name = "E6"; tool.ToolNo = "3"; tool.Spin = 8000; tool.Feed.Feed = 600; tool.FeedZ = 200;
        tool.StartCode = "T<TOOL_T:2> M06;S<TOOL_S> M03"; tool.StopCode = "M05";
        var path = PathData.GetDefault();
        path.Name = "Prof"; path.StartCode = "(<PATH_NAME>)"; path.ZStartCode = "(Z)";
        // ZStart 0 to ZEnd -1 in steps of 1 gives two layers, at Z0 and Z-1. ZOuterRapid 20 is the
        // first and last rapid height and ZInnerRapid 5 the height between layers. Each layer is
        // entered from 2 above its depth (Z2, then Z1).
        path.ZStart = 0; path.ZEnd = -1; path.ZStep = 1; path.ZOuterRapid = 20; path.ZInnerRapid = 5; path.ZApr = 1;
        var tp = new ZLayerToolPath(doc, tool, path).ToolPath_AddZ_IntoGroup(ProcessMethod.DirectMultiCurves, new List<Guid> { id });
        var m = MachineData.GetDefault();
        m.Name = "Mill3"; m.MachineAxis = MachineAxis.XYZ;
        // StartCode keeps its ';' separators in the raw output, which stays on one line; only the
        // post formatter splits it.
        m.StartCode = "%;O1000;(<MACHINE_NAME> 開始);G90 G21"; m.EndCode = "M30;%";

        string g = Output(doc, m, tp!, out string info);
        Assert.Equal(string.Join("\n",
            "( WorkOffset G54<STD+rel> Pofs=*WORLD* = [0.000,0.000,0.000,0.000,0.000,0.000,0.000,0.000,0.000] )",
            "%;O1000;(Mill3 開始);G90 G21", "T03 M06;S8000 M03", "(Prof)",
            "(Z)", "G0 X0.000 Y0.000 Z20.000", " Z5.000", " Z2.000", "G1 Z0.000 F200", " X40.000 F600",
            "G17 G3 X50.000 Y10.000 Z0.000 I0.000 J10.000", "G1 Z2.000 F200", "G0 Z5.000",
            "(Z)", "G0 X50.000 Y10.000 Z5.000", " X0.000 Y0.000",                          // link between the layers
            "(Z)", "G0 X0.000 Y0.000 Z5.000", " Z1.000", "G1 Z-1.000 F200", " X40.000 F600",
            "G17 G3 X50.000 Y10.000 Z-1.000 I0.000 J10.000", "G1 Z1.000 F200", "G0 Z5.000", " Z20.000",
            "M05", "M30;%", ""), g);
        // The info fields here are path order 1, tool number 3, diameter 5 from the default tool,
        // and spin 8000.
        Assert.Contains("1,3,5,8000,", info);                                                // PathOrder,ToolNo,ToolDia,ToolSpin

        // post formatting: ';' splits statements, text that is no G/M statement becomes a comment; Shift-JIS bytes
        string post = GCodePostFormatter.Format(g, true, GCodeCharSet.ShiftJis);
        Assert.StartsWith("( WorkOffset", post);
        // After formatting, each ';' statement stands on its own CRLF line, and the Japanese
        // comment text is kept under Shift-JIS.
        Assert.Contains("\r\n%\r\nO1000\r\n(Mill3 開始)\r\nG90 G21\r\nT03 M06\r\nS8000 M03\r\n", post);
        var sjis = GCodePostFormatter.GetEncoding(GCodeCharSet.ShiftJis);
        Assert.Equal(932, sjis.CodePage);
        // The encoding round trip leaves the text unchanged, so every character of the formatted
        // output exists in code page 932.
        Assert.Equal(post, sjis.GetString(sjis.GetBytes(post)));
        // A kanji takes two bytes in code page 932.
        Assert.Equal(2, sjis.GetByteCount("開"));
        // Classic: upper-case letters, digits and - . ( ) % # only, one byte a character
        Assert.Equal("(MILL3)\r\nG90G21", GCodePostFormatter.Format("(Mill3 開始);g90 G21", true, GCodeCharSet.Classic));
        // The Classic call above upper-cases, drops characters outside its set and removes spaces
        // inside statements: "(Mill3 開始)" becomes "(MILL3)" and "g90 G21" becomes "G90G21". With
        // the second argument false, the text comes back unchanged, ';' included.
        Assert.Equal("T03 M06;S8000 M03", GCodePostFormatter.Format("T03 M06;S8000 M03", false, GCodeCharSet.Utf8));
        // UTF-8 output carries no byte-order mark.
        Assert.Equal(0, GCodePostFormatter.GetEncoding(GCodeCharSet.Utf8).GetPreamble().Length);
    }

    // one PV line (two points, tool axis tilted 30°) on each machine: rotary angles and machine linear moves worked out by hand
    // from each AxisCompute: XYZA A=-30 (tilt towards +Y), Y'=Y·cos30-Z·sin30, Z'=Y·sin30+Z·cos30; XYZB B=30 (tilt towards +X);
    // BF6Ax: table turned -45° about Z, U=-30 about the table X, buff radius 50 added to Z.
    [Theory]
    [InlineData(MachineAxis.XYZ, 0, 0.5, 1, 0, "G0 X0.000 Y0.000 Z100.000| Z30.000|G1 Z10.000 F500| X20.000|G0 Z100.000")]
    [InlineData(MachineAxis.XYZA, 0, 0.5, 1, 0, "G0 X0.000 Y-5.000 Z100.000 A-30.000| Z28.660|G1 Z8.660 F500| X20.000|G0 Z100.000")]
    [InlineData(MachineAxis.XYZB, 0.5, 0, 0, 1, "G0 X-5.000 Y0.000 Z100.000 A0.000 B30.000| Z28.660|G1 Z8.660 F500| Y20.000|G0 Z100.000")]
    [InlineData(MachineAxis.XYZAC, 0, 0.5, 1, 0, "G0 X0.000 Y-5.000 Z100.000 A-30.000 B0.000 C0.000| Z28.660|G1 Z8.660 F500| X20.000|G0 Z100.000")]
    [InlineData(MachineAxis.BF6Ax, 0.35355339059327373, -0.35355339059327373, 0.70710678118654757, 0.70710678118654757,
        "G0 X-3.536 Y3.536 Z100.000 A0.000 B0.000 C0.000 U-30.000 V0.000 W0.000| Z78.660|G1 Z58.660 F500| X10.607 Y17.678|G0 Z100.000")]
    public void PVLineGivesRotaryAnglesAndLinearMoves(MachineAxis axis, double nx, double ny, double tx, double ty, string expected)
    {
        // With nz = √0.75 ≈ 0.866 and |(nx, ny)| = 0.5, every case's normal has length 1 and is
        // tilted 30° from Z.
        var n = new Vector3d(nx, ny, Math.Sqrt(0.75));
        var t = new Vector3d(tx, ty, 0);
        var p0 = new Point3d(0, 0, 10);
        var line = new PVLine();
        // The fourth vector is n × t, which completes the frame each PV point carries.
        line.Points.Add(new PV3(p0, t, n, Vector3d.CrossProduct(n, t)));
        // The second point lies 20 along t: (20,0,10) for t = +X, giving X20.000 on XYZ. On XYZA,
        // X20 is kept while Y and Z rotate: 0·cos30 − 10·sin30 = −5 and 0·sin30 + 10·cos30 =
        // 8.660.
        line.Points.Add(new PV3(p0 + t * 20, t, n, Vector3d.CrossProduct(n, t)));
        var tool = ToolData.GetDefault();
        tool.Feed.Feed = 500; tool.StartCode = tool.StopCode = "";
        var path = PathData.GetDefault();
        // ZOuterRapid 100 gives the first and last rapid height. In each expected string the
        // approach before the plunge sits 20 above the cut depth: Z30 for 10, Z28.660 for 8.660,
        // Z78.660 for 58.660.
        path.Method = ProcessMethod.AxisSrfNormal; path.StartCode = ""; path.ZOuterRapid = 100; path.ZApr = 0;
        var m = MachineData.GetDefault();
        m.MachineAxis = axis; m.StartCode = m.EndCode = "";

        string g = Output(RhinoDoc.Create(null), m, new NamedToolPathData("pv", tool, path, Plane.WorldXY, null, line), out _);
        // Comment lines starting with '(' and empty lines are dropped, so only motion lines are
        // compared.
        Assert.Equal(expected.Split('|'), g.Split('\n').Where(l => l.Length > 0 && l[0] != '('));
    }

    // OmitCodeOnSameTool leaves out the tool change between output paths of one tool; paths left out of the output don't count
    [Fact]
    public void SameToolOmitsToolChangeOnlyBetweenOutputPaths()
    {
        // Each PV path has one point and its own PathData, so changing one path's settings later
        // does not reach the others.
        NamedToolPathData Pv(string toolName, bool enabled)
        {
            var tool = ToolData.GetDefault();
            tool.Name = toolName; tool.ToolNo = toolName; tool.OmitCodeOnSameTool = true;
            tool.StartCode = "T<TOOL_T> M06"; tool.StopCode = "M05 (<TOOL_NAME>)";
            var path = PathData.GetDefault();
            path.Method = ProcessMethod.AxisSrfNormal; path.StartCode = "";
            var line = new PVLine();
            line.Points.Add(new PV3(new Point3d(1, 2, 3), Vector3d.XAxis, Vector3d.ZAxis, Vector3d.YAxis));
            return new NamedToolPathData("pv", tool, path, Plane.WorldXY, null, line) { OutputEnabled = enabled };
        }
        var m = MachineData.GetDefault();
        m.StartCode = m.EndCode = "";
        // Tools run in the order 1, 1, 1 (off), 2 (off), 2. Among the output paths, tool 1 runs
        // twice in a row and tool 2 once.
        var co = new CamOutput(m, new List<NamedToolPathData> { Pv("1", true), Pv("1", true), Pv("1", false), Pv("2", false), Pv("2", true) });
        var g = new StringWriter();
        Assert.True(co.OutputToolPath(RhinoDoc.Create(null), false, g, new StringWriter()));
        // Only tool-change and stop lines are kept. The second tool-1 path adds neither, and the
        // two disabled paths add nothing, so one change and one stop are expected per tool.
        Assert.Equal(new[] { "T1 M06", "M05 (1)", "T2 M06", "M05 (2)" },
            g.ToString().Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("T") || l.StartsWith("M05")));

        // one work offset (G54) with two different reference planes is refused before anything is written
        co.ToolPaths[0].Path.OffsetPlaneName = "P1";
        // Paths 0 and 1 now name different reference planes while both use the same work offset.
        co.ToolPaths[1].Path.OffsetPlaneName = "P2";
        Assert.False(co.CheckRefPlaneConsistency(out string err));
        Assert.Contains("G54", err);
        g = new StringWriter();
        Assert.False(co.OutputToolPath(RhinoDoc.Create(null), false, g, new StringWriter()));
        // Nothing at all is written when the check fails, not even the work-offset header line.
        Assert.Equal("", g.ToString());
    }
}
