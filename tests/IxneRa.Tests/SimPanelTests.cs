/*
 * Drives the SIM panel through its private controls, found by name with reflection, and checks the
 * panel's labels and editor against the placed axis blocks in the active document. Each test
 * builds a machine whose model file is made once per run from three stacked boxes. It loads a
 * short G-code program, then turns the simulation on, answering Enable's prompts from a queue that
 * the host reads typed lines from. Timers drive parsing and playback, so the tests pump the
 * message loop until a flag or play state changes. The panel and plug-in are shared, so Dispose
 * turns the simulation off and some tests put the Auto tab back.
 */
using System.Reflection;
using System.Windows.Forms;
using ELVOVEX.Libs;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;
using System.Drawing;
using ScintillaNet.WinForms;

namespace IxneRa.Tests;

/// <summary>
/// The SIM panel as the host runs it: G-code editor and parse, play / pause / step moving the machine's blocks,
/// axis limits, manual jog, ElvovexMachineSim, SIM package export and import, and the panel's own checks.
/// </summary>
public class SimPanelTests : IDisposable
{
    /// <summary>
    /// One folder per test run, under the temp path; the machine model, the programs and the
    /// packages are all written here.
    /// </summary>
    static readonly string Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ixnera-sim-" + Guid.NewGuid().ToString("N"))).FullName;
    /// <summary>
    /// Lines handed to the host when a command prompts; Plugin points the host's ReadLine here, and
    /// an empty queue yields null.
    /// </summary>
    static readonly Queue<string> Typed = new Queue<string>();
    /// <summary>
    /// Three moves: a rapid to the origin, a feed move to X30 Y-20, then Z up to 15. The end
    /// positions asserted below follow from these.
    /// </summary>
    const string Program = "G90 G00 X0 Y0 Z0\nG01 X30 Y-20 F600\nG01 Z15";

    static IxneRaPlugin Plugin()
    {
        // Loads the plug-in only when the host holds none yet, failing with the host's error text
        // if loading returns null.
        if (!StandInHost.PlugIns.OfType<IxneRaPlugin>().Any())
            Assert.True(StandInHost.LoadPlugIn(typeof(IxneRaPlugin).Assembly, out string err) != null, err);
        // Set on every call, replacing the reader that returns nothing, so each test can queue
        // answers before it runs a command.
        StandInHost.ReadLine = () => Typed.Count > 0 ? Typed.Dequeue() : null;
        return IxneRaPlugin.Instance;
    }

    static SIMPanel Panel()
    {
        Plugin();
        Panels.OpenPanel(SIMPanel.PanelId);
        return (SIMPanel)Panels.GetPanel(SIMPanel.PanelId);
    }

    /// <summary>
    /// Reads a member of any visibility, trying a field first and then a property of the same name.
    /// </summary>
    static T Get<T>(object o, string name) => (T)(o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)?.GetValue(o)
        ?? o.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o));
    /// <summary>
    /// Calls the protected OnClick rather than PerformClick, which clicks only when the button can
    /// be selected, so the Click handlers run even on a tab that is not shown.
    /// </summary>
    static void Click(SIMPanel p, string button) =>
        typeof(Button).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Get<Button>(p, button), new object[] { EventArgs.Empty });
    static string Label(SIMPanel p, string name) => Get<Label>(p, name).Text;
    static bool SimEnabled => Get<bool>(IxneRaPlugin.Instance, "MachineSimEnable");

    /// <summary>
    /// Pumps Windows messages every 5 ms so the panel's timers run, until done holds or the time is
    /// up. It does not fail on timeout; the caller's next assertion does.
    /// </summary>
    static void PumpUntil(Func<bool> done, double seconds = 15)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!done() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(5); }
    }

    /// <summary>Translation of the (single) placed instance of a SIM block.</summary>
    static Vector3d At(string block)
    {
        // GetReferences(0) with Single fails unless exactly one instance of the block is placed;
        // the translation is the last column of its transform.
        var x = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(block).GetReferences(0).Single().InstanceXform;
        return new Vector3d(x.M03, x.M13, x.M23);
    }

    /// <summary>The machine model: three boxes on ELVOVEX_SIM made X / Y / Z axis blocks by ElvovexMachineSim, saved by the host.</summary>
    static string MachineModel()
    {
        string path = Path.Combine(Dir, "machine.3dm");
        // Built once per run, and later calls reuse the saved file.
        if (File.Exists(path)) return path;
        Plugin();
        var doc = RhinoDoc.Create(null);
        doc.Layers.SetCurrentLayerIndex(doc.Layers.Add(new Layer { Name = "ELVOVEX_SIM" }), true);
        for (int i = 0; i < 3; i++)
        {
            // Boxes of 10 × 10 × 10 stacked in Z: i = 0 spans 0–10, i = 1 spans 10–20 and i = 2
            // spans 20–30. The command makes each one block ElvovexSim_AX0, AX1 or AX2.
            var id = doc.Objects.Add(new Box(Plane.WorldXY, new Interval(0, 10), new Interval(0, 10), new Interval(10 * i, 10 * i + 10)).ToBrep());
            RhinoApp.RunScript($"ElvovexMachineSim SelectObjects ElvovexSim_AX{i} {id} _Enter", false);
        }
        Assert.True(doc.SaveAs(path));
        return path;
    }

    static MachineData Machine(string model = null)
    {
        var m = MachineData.GetDefault();
        m.Name = "SimTest";
        m.MachineAxis = MachineAxis.XYZ;
        m.SimFileName_Machine = model ?? MachineModel();
        m.InitialPos = "0,0,0";
        // Limits of ±500 keep every move of Program inside; single tests narrow one axis to
        // provoke a limit.
        m.LimitPlus = "500,500,500";
        m.LimitMinus = "-500,-500,-500";
        return m;
    }

    /// <summary>A new document with a work box; the panel gets the machine and the program, then Enable links the machine.</summary>
    static SIMPanel Enabled(MachineData m, string program = Program)
    {
        var p = Panel();
        // BtnEnable toggles, so a simulation left on is first switched off.
        if (SimEnabled) Click(p, "BtnEnable");
        var doc = RhinoDoc.Create(null);
        var work = doc.Objects.Add(new Box(Plane.WorldXY, new Interval(0, 5), new Interval(0, 5), new Interval(0, 5)).ToBrep());
        string file = Path.Combine(Dir, "prog" + Guid.NewGuid().ToString("N") + ".nc");
        File.WriteAllText(file, program);
        Assert.True(((SIMPanelIntf)p).LoadGCode(file, m));
        // Answers for Enable's prompts: the work box's id, then an empty line to end the
        // selection. Clear drops any answer that was not read.
        Typed.Enqueue(work.ToString());
        Typed.Enqueue("");
        Click(p, "BtnEnable");
        Typed.Clear();
        // Waits for the timer to take up the loaded G-code before checking that the machine is
        // linked to this document.
        Settle();
        Assert.True(SimEnabled && p.IsSimulatorReady && p.IsMachineLinked(doc));
        return p;
    }

    /// <summary>Lets the panel's timer take the G-code the plug-in got (it re-parses and stops).</summary>
    static void Settle() => PumpUntil(() => !Get<bool>(IxneRaPlugin.Instance, "GCodeSimUpdated"));

    static void Play(SIMPanel p)
    {
        Settle();
        Get<TrackBar>(p, "TbOverride").Value = 200;   // 1000 %
        Click(p, "BtnPlay");
        // Returns once playback leaves Play, which at the end of the program means Pause, or after
        // 15 s.
        PumpUntil(() => p.CurrentPlayState != SIMPanel.PlayState.Play);
    }

    // the next test (of any class) starts with the simulation off
    public void Dispose()
    {
        if (SimEnabled) Click(Panel(), "BtnEnable");
    }

    [Fact]
    public void GCodeIsParsedAndPlayedMovingTheAxisBlocks()
    {
        var m = Machine();
        var p = Enabled(m);
        var editor = Get<Scintilla>(p, "TxtGCode");
        Assert.Equal(Program, editor.Text);
        Assert.Equal(1, editor.GetStyleAt(0));                               // G90 styled as a command

        // A separate parser on the same machine gives the expected total time, which is compared
        // with the panel's to three decimals.
        var sim = new SimGCode(m);
        sim.CreateSimBlocks(Program.Split('\n').ToList(), m, true);
        double total = sim.SimBlocks.Sum(b => b.DurationSec);
        Assert.Equal(total, p.TotalDurationSec, 3);

        // step: the slider sets the time (0.1 s a tick), positions and blocks follow (2.0 s: along line 2)
        Get<TrackBar>(p, "TrackBarDuration").Value = 20;
        Assert.True(sim.CalcCurrentFromTotalSec(2.0, out _));
        double x = sim.Current.CurrentPos.Pos[0];
        Assert.InRange(x, 1, 29);
        // Labels show the position rounded to three decimals.
        Assert.Equal(Math.Round(x, 3).ToString("F3"), Label(p, "LblXPos"));
        // The X axis block is translated by exactly the simulated X.
        Assert.Equal(x, At("ElvovexSim_AX0").X, 9);
        Assert.Equal("N2", Label(p, "LblLineNo"));
        Assert.Equal(1u << 8, editor.IndicatorAllOnFor(editor.Lines[1].Position) & (1u << 8));   // executing line marked

        // play, pause (time stands), resume, to the end
        Click(p, "BtnPlay");
        // Pause right after Play freezes the clock, and a second Pause resumes playback.
        Click(p, "BtnPause");
        Assert.Equal(SIMPanel.PlayState.Pause, p.CurrentPlayState);
        double t = p.CurrentDurationSec;
        // Pumps for 0.3 s with the timers free to run; a paused clock must not move.
        PumpUntil(() => false, 0.3);
        Assert.Equal(t, p.CurrentDurationSec);
        Click(p, "BtnPause");
        Assert.Equal(SIMPanel.PlayState.Play, p.CurrentPlayState);
        Get<TrackBar>(p, "TbOverride").Value = 200;
        PumpUntil(() => p.CurrentPlayState != SIMPanel.PlayState.Play);

        Assert.Equal(SIMPanel.PlayState.Pause, p.CurrentPlayState);        // stops itself at the end
        // Y shows a negative value as a minus, a space and the digits.
        Assert.Equal(new[] { "30.000", "- 20.000", "15.000" }, new[] { Label(p, "LblXPos"), Label(p, "LblYPos"), Label(p, "LblZPos") });
        Assert.Equal(new Vector3d(30, 0, 0), At("ElvovexSim_AX0"));
        // Y at -20 moves the AX1 block +20 in Y, opposite to the axis value, and the work moves
        // with it.
        Assert.Equal(new Vector3d(0, 20, 0), At("ElvovexSim_AX1"));
        // The Z block also carries the X travel, so it ends at X30 with Z15.
        Assert.Equal(new Vector3d(30, 0, 15), At("ElvovexSim_AX2"));
        Assert.Equal(new Vector3d(0, 20, 0), At("ElvovexSim_WORK0"));       // the work rides on Y
        Assert.Equal("N3", Label(p, "LblLineNo"));
    }

    [Fact]
    public void AxisLimitIsReportedBeforeRunningAndMarkedWhilePlaying()
    {
        var m = Machine();
        m.LimitPlus = "25,500,500";
        SIMPanel p = null;
        // Enable reports the limit on the command line before anything plays, naming the line and
        // the axis.
        string said = TestHost.ConsoleOf(() => p = Enabled(m));
        Assert.Contains("2行目: X軸", said);

        var x = Get<Label>(p, "LblXPos");
        // The limit colour appears only once playback reaches the move, not at Enable.
        Assert.NotEqual(Color.FromArgb(0xE0, 0xB0, 0xFF), x.BackColor);
        Play(p);
        Assert.Equal(Color.FromArgb(0xE0, 0xB0, 0xFF), x.BackColor);
        Assert.Equal(Color.FromArgb(0xE0, 0xB0, 0xFF), Get<Scintilla>(p, "TxtGCode").BackColor);
        // Y stays within its limits, so its label keeps its colour.
        Assert.NotEqual(Color.FromArgb(0xE0, 0xB0, 0xFF), Get<Label>(p, "LblYPos").BackColor);
    }

    [Fact]
    public void ManualJogAndReturnToOriginMoveOneAxis()
    {
        var m = Machine();
        // Y may reach only 2.5, so with 1.0 steps the third jog is refused.
        m.LimitPlus = "500,2.5,500";
        var p = Enabled(m);
        var tabs = Get<TabControl>(p, "TabControl");
        tabs.SelectedTab = Get<TabPage>(p, "TabManual");
        Get<RadioButton>(p, "RbY").Checked = true;
        Get<RadioButton>(p, "Rb1000").Checked = true;                     // 1.0 a step

        // Two steps of 1.0 give Y = 2.0. AX1 moves -2 in Y, opposite to the axis, and X stays put.
        Click(p, "BtnPlus");
        Click(p, "BtnPlus");
        Assert.Equal("2.000", Label(p, "LblYPos"));
        Assert.Equal(new Vector3d(0, -2, 0), At("ElvovexSim_AX1"));
        Assert.Equal(new Vector3d(0, 0, 0), At("ElvovexSim_AX0"));

        Click(p, "BtnPlus");                                               // 3.0 is over the limit: refused
        Assert.Equal("2.000", Label(p, "LblYPos"));
        Assert.Contains("(Y)", Label(p, "LblLimitError"));

        // Minus brings Y to 1.0, and BtnOrg then returns it to 0.
        Click(p, "BtnMinus");
        Click(p, "BtnOrg");
        Assert.Equal("0.000", Label(p, "LblYPos"));
        Assert.Equal(new Vector3d(0, 0, 0), At("ElvovexSim_AX1"));
        // Puts the Auto tab back, since the panel is shared with later tests.
        tabs.SelectedTab = Get<TabPage>(p, "TabAuto");
    }

    [Fact]
    public void InitTabInitialPositionMovesTheMachineThere()
    {
        var p = Enabled(Machine());
        var tabs = Get<TabControl>(p, "TabControl");
        tabs.SelectedTab = Get<TabPage>(p, "TabSetup");                    // Config mode: editable
        var initial = Get<TextBox>(p, "_txtInitialPos");
        Assert.False(initial.ReadOnly);
        initial.Text = "10,5,0";
        // Leaving the box is what applies the text, so OnLeave is raised directly.
        typeof(Control).GetMethod("OnLeave", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(initial, new object[] { EventArgs.Empty });
        Assert.Equal("10,5,0", ((SIMPanelIntf)p).GetSimMachine().InitialPos);
        // The machine moves to the new initial position: X10 moves AX0 by +10 in X.
        Assert.Equal(new[] { "10.000", "5.000" }, new[] { Label(p, "LblXPos"), Label(p, "LblYPos") });
        Assert.Equal(new Vector3d(10, 0, 0), At("ElvovexSim_AX0"));
        tabs.SelectedTab = Get<TabPage>(p, "TabAuto");
    }

    [Fact]
    public void MachineSimDefinesBlocksFromSelectedObjectsAndSwitchesAnimation()
    {
        // Makes sure the plug-in is loaded and the machine model exists before the panel opens.
        MachineModel();
        var p = Panel();
        var doc = RhinoDoc.Create(null);
        var a = doc.Objects.AddLine(Point3d.Origin, new Point3d(1, 0, 0));
        var b = doc.Objects.AddLine(Point3d.Origin, new Point3d(0, 1, 0));
        Assert.True(RhinoApp.RunScript($"ElvovexMachineSim SelectObjects ElvovexSim_MOVE3 {a} _Enter", false));
        Assert.True(RhinoApp.RunScript($"ElvovexMachineSim SelectObjects ElvovexSim_MOVE3 {b} _Enter", false));
        Assert.Equal(2, doc.InstanceDefinitions.Find("ElvovexSim_MOVE3").GetObjects().Length);   // the second adds to the block
        Assert.Null(doc.Objects.Find(a));                                  // the objects went into the block

        // On and Off switch the panel's animation flag.
        RhinoApp.RunScript("ElvovexMachineSim On", false);
        Assert.True(p.SimAnimationEnable);
        RhinoApp.RunScript("ElvovexMachineSim Off", false);
        Assert.False(p.SimAnimationEnable);
    }

    [Fact]
    public void SimPackageExportedThenImportedIntoANewDocumentPlays()
    {
        var p = Enabled(Machine());
        RhinoDoc.ActiveDoc.Objects.AddLine(new Point3d(0, 0, 0), new Point3d(50, 0, 0));
        // The same job is exported twice: once as a folder with a manifest, and once as one zip
        // file.
        string plain = Path.Combine(Dir, "pkg", "job.smpsim"), zip = Path.Combine(Dir, "job.smpsim_z");
        Assert.True(RhinoApp.RunScript($"_-ElvovexSimPackageExport Zip=No SIMEditor {plain}", false));
        Assert.True(RhinoApp.RunScript($"_-ElvovexSimPackageExport Zip=Yes SIMEditor {zip}", false));
        var pkg = SimPackage.LoadFromXml(plain);
        // The manifest names the copied G-code and 3dm files, which lie beside it.
        Assert.Equal(Program, File.ReadAllText(Path.Combine(Dir, "pkg", pkg.GCodeFileName)));
        Assert.True(File.Exists(Path.Combine(Dir, "pkg", pkg.Import3dmFileName)));
        Assert.True(File.Exists(Path.Combine(Dir, "pkg", "machine.3dm")));   // the machine model goes along

        Click(p, "BtnEnable");                                             // off, then a new document
        var doc = RhinoDoc.Create(null);
        ((SIMPanelIntf)p).ApplyOutputMachine(Machine(Path.Combine(Dir, "elsewhere.3dm")));
        // The trailing words answer the import's further prompts.
        Assert.True(RhinoApp.RunScript($"_-ElvovexSimPackageImport {zip} AutoEnable=Yes _Enter Yes", false));

        Assert.Equal(Program, Get<Scintilla>(p, "TxtGCode").Text);
        Assert.Equal("SimTest", ((SIMPanelIntf)p).GetSimMachine().Name);
        // The machine model now comes from the unpacked package.
        Assert.EndsWith("machine.3dm", ((SIMPanelIntf)p).GetSimMachine().SimFileName_Machine);
        var geometry = doc.InstanceDefinitions.Find("ElvovexSimImportTP").GetObjects();
        Assert.Contains(geometry, o => o.Geometry is Curve c && Math.Abs(c.GetLength() - 50) < 1e-9);
        Assert.Single(geometry, o => o.Geometry is Brep);                  // the work box; the machine's boxes are not in the geometry
        Assert.True(SimEnabled && p.IsMachineLinked(doc));
        Assert.Single(doc.InstanceDefinitions.Find("ElvovexSim_WORK0").GetObjects());   // the imported geometry once: no work block of the exporter unpacked besides

        // The imported document plays as before, and X ends at 30.
        Play(p);
        Assert.Equal(new Vector3d(30, 0, 0), At("ElvovexSim_AX0"));
    }

    [Fact]
    public void ShowAndHideMachinePlaceAndRemoveTheMachineInstances()
    {
        var p = Enabled(Machine());
        Click(p, "BtnEnable");                                             // off
        var bm = IxneRaPlugin.Instance.BlockManager;                        // as in a new session: no placed instance registered
        // Forgets the placed instance of each axis and work block, so Show has none to reuse.
        foreach (var a in new[] { bm.Axis, bm.Work }) for (int i = 0; i < a.Count; i++) a.Items[i].BlockGuid = Guid.Empty;
        var doc = RhinoDoc.ActiveDoc;
        // Counts placed instances of the axis blocks only.
        int Placed() => doc.Objects.OfType<InstanceObject>().Count(o => o.InstanceDefinition.Name.StartsWith("ElvovexSim_AX"));
        Click(p, "BtnShowMachine");
        Assert.Equal(3, Placed());
        Click(p, "BtnHideMachine");
        Assert.Equal(0, Placed());
    }

    [Fact]
    public void ShowMachinePlacesTheBlocksJustDefinedByMachineSim()
    {
        var p = Panel();
        IxneRaPlugin.Instance.CamOutputData.Machine = MachineData.GetDefault();   // as in a new session: no machine model file to import,
        var bm = IxneRaPlugin.Instance.BlockManager;                        // no machine block known
        // BlockIndex -1 leaves no axis block known to the manager before the blocks are defined.
        for (int i = 0; i < bm.Axis.Count; i++) bm.Axis.Items[i].BlockIndex = -1;
        var doc = RhinoDoc.Create(null);
        for (int i = 0; i < 3; i++)
            RhinoApp.RunScript($"ElvovexMachineSim SelectObjects ElvovexSim_AX{i} {doc.Objects.Add(new Box(Plane.WorldXY, new Interval(0, 10), new Interval(0, 10), new Interval(10 * i, 10 * i + 10)).ToBrep())} _Enter", false);
        Click(p, "BtnShowMachine");                                        // the first click places them
        Assert.Equal(3, doc.Objects.OfType<InstanceObject>().Count(o => o.InstanceDefinition.Name.StartsWith("ElvovexSim_AX")));
    }

    [Fact]
    public void CrlfProgramMarksTheLineBeingRun()
    {
        var p = Enabled(Machine(), Program.Replace("\n", "\r\n"));        // line ends as the post processor writes them
        Get<TrackBar>(p, "TrackBarDuration").Value = 40;                   // 4.0 s: along line 3
        var editor = Get<Scintilla>(p, "TxtGCode");
        Assert.Equal("N3", Label(p, "LblLineNo"));
        // Line index 2 is N3. With CR LF line ends, the marked line must still be the one being
        // run.
        Assert.Equal(1u << 8, editor.IndicatorAllOnFor(editor.Lines[2].Position) & (1u << 8));
    }

    [Fact]
    public void SimPackageExportedWhileEnabledHoldsTheWork()
    {
        Enabled(Machine());                                                // the work is in the SIM work block, the box hidden
        string manifest = Path.Combine(Dir, "enabled", "job.smpsim");
        Assert.True(RhinoApp.RunScript($"_-ElvovexSimPackageExport Zip=No SIMEditor {manifest}", false));
        // When no 3dm is named, the fallback name fails the check instead of throwing on a null
        // path.
        Assert.True(File.Exists(Path.Combine(Dir, "enabled", SimPackage.LoadFromXml(manifest).Import3dmFileName ?? "none")));
        Assert.True(RhinoDoc.ActiveDoc.Objects.Single(o => o.Geometry is Brep).IsHidden);   // still hidden after the export
    }

    [Fact]
    public void ImportedGeometryBecomesTheWorkOnEnable()
    {
        Click(Enabled(Machine()), "BtnEnable");                            // off: the work box is shown again
        string zip = Path.Combine(Dir, "work.smpsim_z");
        Assert.True(RhinoApp.RunScript($"_-ElvovexSimPackageExport Zip=Yes SIMEditor {zip}", false));
        var doc = RhinoDoc.Create(null);
        Assert.True(RhinoApp.RunScript($"_-ElvovexSimPackageImport {zip} AutoEnable=Yes _Enter Yes", false));
        var imported = doc.InstanceDefinitions.Find("ElvovexSimImportTP");
        // The work block holds an instance of the imported block rather than its loose geometry.
        Assert.Contains(doc.InstanceDefinitions.Find("ElvovexSim_WORK0").GetObjects(), o => o is InstanceObject i && i.InstanceDefinition.Id == imported.Id);
    }

    [Fact]
    public void PanelChecksEndInTheirMessages()
    {
        var m = Machine();
        // Enable still runs with a bad program; the parse error is reported on the command line
        // with its line number.
        string said = TestHost.ConsoleOf(() => Enabled(m, "G90 G00 X0\nHELLO"));      // an unknown word
        Assert.Contains("2行目でGコード解析エラー", said);

        var p = Panel();
        // Turns off the simulation that Enabled switched on.
        Click(p, "BtnEnable");
        RhinoDoc.Create(null);
        var none = Machine();
        none.SimFileName_Machine = "";
        ((SIMPanelIntf)p).ApplyOutputMachine(none);
        said = TestHost.ConsoleOf(() => Click(p, "BtnImportFile"));
        Assert.Contains("シミュレーションの機械が設定されていません", said);
        Assert.False(p.IsMachineLinked(RhinoDoc.ActiveDoc));
    }
}
