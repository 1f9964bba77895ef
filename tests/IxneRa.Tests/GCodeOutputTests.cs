/*
 * Runs the host's ElvovexGCodeOutput command from the CAM panel and checks both what it writes and
 * what it refuses. The first test builds two tool paths, a straight 2D cut and a point-vector
 * path, and points the current machine at a temp output file and a small shell program. It then
 * compares the output byte for byte, reads the .info.txt and checks that the program was started
 * with the file. The second test steps through the refusals and checks that nothing is written.
 * Both tests change shared host state (the machine, the config, the CAM tool paths) and put parts
 * of it back in finally.
 */
using System.Diagnostics;
using System.Windows.Forms;
using Rhino.Geometry;
using ELVOVEX.Libs;

namespace IxneRa.Tests;

/// <summary>ElvovexGCodeOutput from the host: the CAM panel's output writes the G-code file and its .info.txt and starts the machine's program.</summary>
public class GCodeOutputTests
{
    /// <summary>
    /// Builds a single-depth cut along a 30 mm line: ZStart = ZEnd = -1 with ZStep 0 gives one
    /// pass. The expected output traces it: rapids to Z20 (outer) and Z5 (inner), then Z0, which is
    /// ZApr 1 above -1. It feeds down at FeedZ 200 and across at Feed 600.
    /// </summary>
    static NamedToolPathData Path2D(RhinoDoc doc)
    {
        var tool = ToolData.GetDefault();
        tool.Name = "E6"; tool.ToolNo = "3"; tool.Spin = 8000; tool.Feed.Feed = 600; tool.FeedZ = 200;
        // The placeholders become T3 and S8000, and the ';' becomes a line break because the
        // machine sets SemicolonToNewline.
        tool.StartCode = "T<TOOL_T> M06;S<TOOL_S> M03"; tool.StopCode = "M05";
        var path = PathData.GetDefault();
        path.StartCode = ""; path.ZStart = path.ZEnd = -1; path.ZStep = 0; path.ZOuterRapid = 20; path.ZInnerRapid = 5; path.ZApr = 1;
        var id = doc.Objects.AddLine(new Line(new Point3d(0, 0, 0), new Point3d(30, 0, 0)));
        var tp = new ZLayerToolPath(doc, tool, path).ToolPath_AddZ_IntoGroup(ProcessMethod.DirectMultiCurves, new List<Guid> { id })!;
        // The line exists only to generate the path and is removed from the document afterwards.
        doc.Objects.Delete(id, true);
        return tp;
    }

    /// <summary>
    /// Builds two points at Z 2, from X0 to X10, with no document geometry needed. The expected
    /// block is a rapid at ZOuterRapid 50, a G1 to Z2 and X10 at F500, then a rapid back to 50.
    /// </summary>
    static NamedToolPathData PathPV()
    {
        var tool = ToolData.GetDefault();
        tool.Name = "B4"; tool.ToolNo = "4"; tool.Feed.Feed = 500;
        tool.StartCode = "T<TOOL_T> M06"; tool.StopCode = "M05";
        var path = PathData.GetDefault();
        path.Method = ProcessMethod.AxisSrfNormal; path.StartCode = ""; path.ZOuterRapid = 50; path.ZInnerRapid = 30; path.ZApr = 0;
        var line = new PVLine();
        foreach (var x in new[] { 0.0, 10.0 })
            line.Points.Add(new PV3(new Point3d(x, 5, 2), Vector3d.XAxis, Vector3d.ZAxis, Vector3d.YAxis));
        return new NamedToolPathData("pv", tool, path, Plane.WorldXY, null, line);
    }

    [Fact]
    public void GCodeOutput_WritesTheFileItsInfoAndStartsTheMachinesProgram()
    {
        TestHost.ShowCamPanel();
        var m = TestHost.Prop.Machines.GetCurrentItem()!;
        var keep = m.CreateCopy();
        // A fresh directory per run keeps repeated runs apart.
        string dir = Path.Combine(Path.GetTempPath(), "ixnera-gcode-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string file = Path.Combine(dir, "part.nc"), prog = Path.Combine(dir, "viewer.sh"), started = Path.Combine(dir, "started.txt");
        File.WriteAllText(prog, $"#!/bin/sh\necho \"$1\" > \"{started}\"\n");              // a harmless program: notes the file it was given
        // The script must be executable before the output tries to start it.
        Process.Start("chmod", $"+x \"{prog}\"")!.WaitForExit();
        // <MACHINE_NAME> is expected to expand to m.Name. The non-ASCII text is there to exercise
        // the Shift-JIS output.
        m.MachineAxis = MachineAxis.XYZ; m.StartCode = "%;O0001;(<MACHINE_NAME> 荒加工)"; m.EndCode = "M30;%";
        m.SaveFileName = file; m.ExecFileName = prog; m.SemicolonToNewline = true; m.OutputCharSet = GCodeCharSet.ShiftJis;
        TestHost.Config.NoServerDebug = true;                                                // the first-run licence: local mode, XYZ
        TestHost.Config.AllowedMachineAxisFlags = (int)MachineAxisAllowFlags.OneAxisMachine;
        // Clears the CAM so that only the two paths added next are output.
        TestHost.Cam.Clear();
        TestHost.Cam.ToolPaths.Add(Path2D(RhinoDoc.ActiveDoc));
        TestHost.Cam.ToolPaths.Add(PathPV());
        // Kept so finally can restore the thread's culture.
        var culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");  // decimal comma: the file keeps its points
        try
        {
            Assert.Contains("ファイル保存正常", TestHost.Run("ElvovexGCodeOutput"));
            // The file uses CRLF, and the trailing empty entry makes it end with a line break.
            // Lines that start with a space carry only the changed axes of a modal move.
            var expected = string.Join("\r\n",
                "( WorkOffset G54<STD+rel> Pofs=*WORLD* = [0.000,0.000,0.000,0.000,0.000,0.000,0.000,0.000,0.000] )",
                "%", "O0001", $"({m.Name} 荒加工)", "T3 M06", "S8000 M03",
                "G0 X0.000 Y0.000 Z20.000", " Z5.000", " Z0.000", "G1 Z-1.000 F200", " X30.000 F600", " Z0.000 F200", "G0 Z5.000", " Z20.000", "M05",
                "T4 M06", "G0 X0.000 Y5.000 Z50.000", " Z22.000", "G1 Z2.000 F500", " X10.000", "G0 Z50.000", "M05",
                "M30", "%", "");
            // Comparing bytes checks the encoding and the line endings together.
            Assert.Equal(GCodePostFormatter.GetEncoding(GCodeCharSet.ShiftJis).GetBytes(expected), File.ReadAllBytes(file));   // in Shift-JIS
            var info = File.ReadAllLines(Path.ChangeExtension(file, ".info.txt"));
            // Row 1 belongs to the first path (tool 3, spin 8000) and row 2 to the second (tool
            // 4).
            Assert.StartsWith("1,3,5,8000,", info[1]);
            Assert.StartsWith("2,4,", info[2]);
            Assert.Equal(file, TestHost.Cam.GCodeFiles.Single().FilePath);
            // The program starts on its own, so this polls for up to 200 × 25 ms = 5 s.
            for (int i = 0; i < 200 && !File.Exists(started); i++) Thread.Sleep(25);
            Assert.Equal(file, File.ReadAllText(started).Trim());                             // the machine's program got the file
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
            (m.PostCode, m.AxisConfig, m.GCodeOutput) = (keep.PostCode, keep.AxisConfig, keep.GCodeOutput);
            TestHost.Cam.Clear();
            TestHost.Cam.Machine = null;
            // The recursive delete also removes the script, the output and the info file.
            Directory.Delete(dir, true);
        }
    }

    // refusals end in their message and write nothing: the licence (local mode off, axis not allowed), no tool path, no machine
    [Fact]
    public void GCodeOutput_RefusalsAndMistakesEndInTheirMessage()
    {
        TestHost.ShowCamPanel();
        var machines = TestHost.Prop.Machines;
        var m = machines.GetCurrentItem()!;
        var (axis, saveAs) = (m.MachineAxis, m.SaveFileName);
        // A unique name that must still not exist after every refusal.
        m.SaveFileName = Path.Combine(Path.GetTempPath(), "ixnera-refused-" + Guid.NewGuid().ToString("N") + ".nc");
        m.MachineAxis = MachineAxis.XYZ;
        // message boxes shown off the UI thread (the licence check runs in Task.Run) are answered on their own thread
        using var closer = new System.Threading.Timer(_ =>
        {
            // Every 100 ms, each open message box is closed with OK through BeginInvoke on the
            // box's own thread.
            foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                f.BeginInvoke(new Action(() => f.DialogResult = DialogResult.OK));
        }, null, 100, 100);
        try
        {
            TestHost.Config.NoServerDebug = true;
            TestHost.Config.AllowedMachineAxisFlags = (int)MachineAxisAllowFlags.OneAxisMachine;
            TestHost.Cam.Clear();
            // With no tool paths, the command refuses before any licence check.
            Assert.Contains("出力するツールパスがありません。", TestHost.Run("ElvovexGCodeOutput"));

            // One path gets later runs past the empty-list refusal.
            TestHost.Cam.ToolPaths.Add(PathPV());
            m.MachineAxis = MachineAxis.XYZB;
            // XYZB is refused because the allowed flags cover only the one-axis machine.
            Assert.Contains("XYZB はライセンスで許可されていません", TestHost.Run("ElvovexGCodeOutput"));
            m.MachineAxis = MachineAxis.XYZ;

            TestHost.Config.NoServerDebug = false;                                            // server mode: the final date refuses offline
            Assert.Contains("ライセンスがありません。", TestHost.Run("ElvovexGCodeOutput"));
            TestHost.Config.NoServerDebug = true;

            // Both the current item and the CAM's machine are cleared to reach the no-machine
            // refusal.
            machines.SetCurrentItem(null);
            TestHost.Cam.Machine = null;
            Assert.Contains("出力する機械が選択されていません。", TestHost.Run("ElvovexGCodeOutput"));
            // After all four refusals, no file and no G-code entry exist.
            Assert.False(File.Exists(m.SaveFileName));
            Assert.Empty(TestHost.Cam.GCodeFiles);
        }
        finally
        {
            (m.MachineAxis, m.SaveFileName) = (axis, saveAs);
            // Restores the current item that was set to null above.
            machines.SetCurrentItem(m);
            TestHost.Config.NoServerDebug = true;
            TestHost.Cam.Clear();
            TestHost.Cam.Machine = null;
        }
    }
}
