/*
 * Loads the plug-in once, before any test runs, as on a first start: the registry flag is removed,
 * and the local data files hold one machine, one tool and one path. TestHost keeps the loaded
 * plug-in and its load error for all test classes. It runs command lines through the host while
 * capturing the console, and pumps messages until the CAM panel's timer takes up new data. The
 * test classes check the loaded state and commands, the CAM panel's tree and buttons, the saved
 * data files, and the plug-in data a document saves and opens. The plug-in is shared, so several
 * tests restore what they change in finally blocks.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Linq;
using ELVOVEX.Forms;
using ELVOVEX.Libs;
using Microsoft.Win32;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;

namespace IxneRa.Tests;

/// <summary>
/// The plug-in loaded the way the host program (stubs/RhinoHost) loads it, once for the test run and before any test:
/// first run (no configuration in the registry), one machine / tool / path in the local data files, the host's commands.
/// </summary>
public static class TestHost
{
    /// <summary>
    /// Set once by the module initializer; it stays null, with s_error set, when loading failed.
    /// </summary>
    static IxneRaPlugin? s_plugIn;
    static string? s_error;
    /// <summary>What the load read (other tests change the plug-in's data later).</summary>
    internal static (int maxMachines, string? machine, string[] tools) AtLoad;

    /// <summary>
    /// Runs when the test assembly's module is loaded, before any test code, so every test class
    /// sees the same first-run load.
    /// </summary>
    [ModuleInitializer]
    internal static void LoadAtFirstRun()
    {
        // Any failure is kept as text, so the PlugIn getter fails each test with it instead of the
        // load throwing.
        try
        {
            // Removing Initialized makes the plug-in treat this as its first run; a start test
            // expects the value back as 1 afterwards.
            using (var key = Registry.CurrentUser.CreateSubKey(BaseUtils.RegKeyPath())) key.DeleteValue("Initialized", false);
            Directory.CreateDirectory(ElvovexDataStore.PropertyFolder());
            var data = new CamPropertyData();
            var m = MachineData.GetDefault();
            m.Name = "StartMill";
            var t = ToolData.GetDefault();
            t.Name = "Flat6";
            // One machine, set current, one tool and one default path; AtLoad and the start tests
            // look for these names.
            data.Machines.Items.Add(m);
            data.Machines.SetCurrentItem(m);
            data.Tools.Items.Add(t);
            data.Paths.Items.Add(PathData.GetDefault());
            data.SaveToLocalFile();
            StandInHost.ReadLine = () => null;   // nothing typed: a prompt without script words cancels
            // The host's commands are registered before the plug-in loads, so the tests can run
            // SaveAs and Open through the host.
            RhinoHost.Program.RegisterCommands();
            s_plugIn = (IxneRaPlugin)StandInHost.LoadPlugIn(typeof(IxneRaPlugin).Assembly, out s_error);
            // A snapshot taken now, before other tests change the plug-in's data.
            AtLoad = (s_plugIn.Config!.MaxMachineCount, s_plugIn.CamProperty.Machines.GetCurrentItem()?.Name, s_plugIn.CamProperty.Tools.Items.Select(x => x.Name).ToArray());
        }
        catch (Exception ex) { s_error = ex.ToString(); }
    }

    public static IxneRaPlugin PlugIn
    {
        get
        {
            // Fails with the load error when loading did not succeed.
            Assert.True(s_plugIn != null, s_error);
            return s_plugIn!;
        }
    }

    /// <summary>Runs a command line as typed and returns what it wrote on the command line.</summary>
    public static string Run(string script)
    {
        // Fails early with the load error before the script runs.
        _ = PlugIn;
        // commands run as on the host's UI thread: progress and other posts come back to this thread, not the thread pool
        if (SynchronizationContext.Current is not WindowsFormsSynchronizationContext)
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        bool ok = false;
        // Echo is on, so the script and its output land in the captured text, and a failed run
        // shows both in the message.
        string said = ConsoleOf(() => ok = RhinoApp.RunScript(script, true));
        Assert.True(ok, script + "\n" + said);
        return said;
    }

    /// <summary>What an action wrote on the console (the host's command line).</summary>
    public static string ConsoleOf(Action a)
    {
        // Console.Out is restored even when the action throws, so one failing capture does not
        // swallow later output.
        var old = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { a(); } finally { Console.SetOut(old); }
        return sw.ToString();
    }

    /// <summary>Shows the panels (ElvovexPanels) and lets the CAM panel's timer take up data read from a document.</summary>
    public static CAMPanel ShowCamPanel()
    {
        Run("ElvovexPanels Show_AllPanels _Enter");
        // Polls up to 300 times at 10 ms, about 3 s, while the flag is still set; the panel's
        // timer clears it.
        for (int i = 0; i < 300 && PlugIn.CAMDataUpdated; i++)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        Assert.False(PlugIn.CAMDataUpdated, "the CAM panel's timer did not take up the new CAM data");
        return (CAMPanel)Panels.GetPanel(CAMPanel.PanelId)!;
    }

    /// <summary>
    /// Searches all descendants, and Single fails unless exactly one control has the name.
    /// </summary>
    public static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

    public static CamPropertyData Prop => PlugIn.CamProperty;
    public static CamOutput Cam => PlugIn.CamOutputData!;
    public static ElvovexConfig Config => PlugIn.Config!;

    /// <summary>A member of the plug-in by name (field or property).</summary>
    public static T Get<T>(string name)
    {
        const System.Reflection.BindingFlags all = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
        var t = typeof(IxneRaPlugin);
        var f = t.GetField(name, all);
        // Tries a field first, then a property; a name that is neither fails on the null property.
        return (T)(f != null ? f.GetValue(PlugIn) : t.GetProperty(name, all)!.GetValue(PlugIn))!;
    }
}

/// <summary>The start: the plug-in loaded by the host, its commands, its panels, its version.</summary>
public class StartTests
{
    static IxneRaPlugin P => TestHost.PlugIn;

    [Fact]
    public void Start_LoadsConfigDataAndCommands()
    {
        // The test host and the plug-in's static Instance refer to the same object.
        Assert.Same(P, IxneRaPlugin.Instance);
        using (var key = Registry.CurrentUser.OpenSubKey(BaseUtils.RegKeyPath()))
            Assert.Equal(1, key!.GetValue("Initialized"));                       // first run: defaults written back
        // Values read at load: the licence's machine count and the machine set current in the data
        // files.
        Assert.Equal((InitialLicense.MaxMachineCount, "StartMill"), (TestHost.AtLoad.maxMachines, TestHost.AtLoad.machine));
        Assert.Equal(new[] { "Flat6" }, TestHost.AtLoad.tools);
        Assert.NotNull(P.CamOutputData);

        // every command of the plug-in is listed by name; those of the start run by name
        var names = typeof(IxneRaPlugin).Assembly.GetTypes()
            .Where(t => typeof(Command).IsAssignableFrom(t) && !t.IsAbstract)
            .Select(t => ((Command)Activator.CreateInstance(t)!).EnglishName).ToList();
        // Each command type is instantiated to read its name, and every one of them must be
        // registered with the host.
        Assert.Empty(names.Except(StandInHost.CommandNames));
        var start = new[] { "ElvovexPanels", "ElvovexVersion", "ElvovexUpdateToolPathConnections" };
        // The start commands must be among the plug-in's own commands.
        Assert.Empty(start.Except(names));
        var ran = new List<string>();
        EventHandler<CommandEventArgs> h = (_, e) => ran.Add(e.CommandEnglishName);
        // Subscribed only for this loop and removed in finally, so commands run by later tests are
        // not recorded here; the recorded order must match the start list.
        Command.EndCommand += h;
        try { foreach (var n in start) TestHost.Run("_-" + n); }
        finally { Command.EndCommand -= h; }
        Assert.Equal(start, ran);
    }

    [Fact]
    public void ElvovexPanels_ShowHideToggle_CamPanelShowsTreeAndButtons()
    {
        var cam = TestHost.ShowCamPanel();
        Assert.True(Panels.IsPanelVisible(CAMPanel.PanelId));
        Assert.True(Panels.IsPanelVisible(SIMPanel.PanelId));
        var tree = TestHost.Find<TreeView>(cam, "TreeView");
        // Two top nodes; the second holds the property groups.
        Assert.Equal(new[] { "CAM出力", "プロパティ" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
        // The first group under the properties node holds the machines; the current one is
        // prefixed with an asterisk and a space.
        var machines = tree.Nodes[1].Nodes[0];
        Assert.Contains("* " + P.CamProperty.Machines.GetCurrentItem()!.Name, machines.Nodes.Cast<TreeNode>().Select(n => n.Text));
        // The button text may be in any of the three languages, since the UI culture is not fixed
        // here.
        Assert.Contains(TestHost.Find<Button>(cam, "BtnGeneratePath").Text, new[] { "加工曲線 生成", "Generate Path", "Bahn erzeugen" });

        // Toggling hides only the CAM panel. Hide_AllPanels then hides the SIM panel too, and a
        // second toggle shows the CAM panel again.
        TestHost.Run("ElvovexPanels Toggle_CAMPanel _Enter");
        Assert.False(Panels.IsPanelVisible(CAMPanel.PanelId));
        Assert.True(Panels.IsPanelVisible(SIMPanel.PanelId));
        TestHost.Run("ElvovexPanels Hide_AllPanels _Enter");
        Assert.False(Panels.IsPanelVisible(SIMPanel.PanelId));
        TestHost.Run("ElvovexPanels Toggle_CAMPanel _Enter");
        Assert.True(Panels.IsPanelVisible(CAMPanel.PanelId));
    }

    [Theory]
    [InlineData("ja", "追加", "ツールパス全消去")]
    [InlineData("en", "Add", "Clear Tool Paths")]
    [InlineData("de", "Hinzufügen", "Werkzeugbahnen löschen")]
    public void CamPanel_TextsFollowTheLanguage(string lang, string add, string delPath)
    {
        var cam = TestHost.ShowCamPanel();
        var before = Thread.CurrentThread.CurrentUICulture;
        try
        {
            // The buttons change only after SetResourceStringToForm reloads their texts for the
            // applied language.
            ElvovexConfig.ApplyLang(lang);
            cam.SetResourceStringToForm();
            Assert.Equal(add, TestHost.Find<Button>(cam, "BtnAdd").Text);
            Assert.Equal(delPath, TestHost.Find<Button>(cam, "BtnDelPath").Text);
        }
        finally
        {
            // Restores the culture and reloads the texts, so later tests see the panel as before.
            Thread.CurrentThread.CurrentUICulture = before;
            cam.SetResourceStringToForm();
        }
    }

    [Fact]
    public void ElvovexVersion_PrintsVersionAndEnvironment()
    {
        // The output must hold the banner, the plug-in id, the plug-in version, the host version
        // and the runtime line.
        string text = TestHost.Run("_-ElvovexVersion");
        Assert.Contains("=== ALBENO MotionPath ===", text);
        Assert.Contains("Plugin Id    : 823fbf41-7233-4017-83aa-ca542261709a", text);
        Assert.Contains("Version      : 1.0.0", text);
        Assert.Contains("Rhino        : 8.0", text);
        Assert.Contains(".NET Runtime : ", text);
    }
}

/// <summary>The CAM panel's tree: add, move, use, delete and edit entries, change machine; the data files follow.</summary>
public class CamPanelTreeTests
{
    static IxneRaPlugin P => TestHost.PlugIn;

    static (CAMPanel cam, TreeView tree) Panel()
    {
        var cam = TestHost.ShowCamPanel();
        return (cam, TestHost.Find<TreeView>(cam, "TreeView"));
    }

    static void Click(Control cam, string button) => TestHost.Find<Button>(cam, button).PerformClick();
    /// <summary>
    /// Finds a group node by its key: a Tag of -1 marks a group, while item nodes carry their
    /// index.
    /// </summary>
    static TreeNode Group(TreeView tree, string name) => tree.Nodes.Find(name, true).First(n => (int)n.Tag == -1);

    /// <summary>
    /// Reads the data files afresh, so the checks see what was saved rather than the plug-in's
    /// objects.
    /// </summary>
    static CamPropertyData Saved()
    {
        var d = new CamPropertyData();
        d.LoadFromLocalFile();
        return d;
    }

    [Fact]
    public void Tree_AddMoveUseDelete_DataFilesFollow()
    {
        var (cam, tree) = Panel();
        var tools = P.CamProperty.Tools.Items;
        tree.SelectedNode = Group(tree, "tools");
        Click(cam, "BtnAdd");                                       // appended and selected
        string added = tools.Last().Name;
        Assert.StartsWith("New Tool", added);
        // The new node is selected, and its Tag is the new item's index.
        Assert.Equal(tools.Count - 1, (int)tree.SelectedNode.Tag);
        Assert.Equal(tools.Select(t => t.Name), Saved().Tools.Items.Select(t => t.Name));

        // Moves the new tool up one place, both in memory and in the file.
        Click(cam, "BtnUp");
        Assert.Equal(added, tools[tools.Count - 2].Name);
        Assert.Equal(added, Saved().Tools.Items[tools.Count - 2].Name);
        tree.SelectedNode = Group(tree, "tools").Nodes[0];
        var order = tools.Select(t => t.Name).ToList();
        Click(cam, "BtnUp");                                        // the first one stays first
        Assert.Equal(order, tools.Select(t => t.Name));

        tree.SelectedNode = Group(tree, "tools").Nodes[tools.Count - 2];
        // Makes the new tool, now second to last, the one in use; its node is then prefixed with
        // an asterisk.
        Click(cam, "BtnUse");
        Assert.Equal(added, P.CamProperty.Tools.GetCurrentItem()!.Name);
        Assert.Equal(added, Saved().Tools.GetCurrentItem()!.Name);
        Assert.StartsWith("* " + added, tree.SelectedNode.Text);

        // Deleting the tool in use leaves no current tool.
        Click(cam, "BtnDel");
        Assert.DoesNotContain(added, tools.Select(t => t.Name));
        Assert.Null(P.CamProperty.Tools.GetCurrentItem());           // the tool in use is gone
        Assert.DoesNotContain(added, Saved().Tools.Items.Select(t => t.Name));
    }

    [Fact]
    public void Tree_Edit_SavesThroughThePropertyEditor()
    {
        var (cam, tree) = Panel();
        tree.SelectedNode = Group(tree, "tools");
        Click(cam, "BtnAdd");
        int at = P.CamProperty.Tools.Items.Count - 1;
        string? caption = null, name = "Edited" + Guid.NewGuid().ToString("N").Substring(0, 6);
        Exception? error = null;
        int max = P.Config!.MaxMachineCount;
        P.Config.MaxMachineCount = -1;                              // no trimming of machines other tests added
        // BtnEdit opens the editor modally and blocks this thread, so a timer on the same thread
        // polls every 50 ms for the form and drives it.
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (_, _) =>
        {
            var f = Application.OpenForms.OfType<CamPropertyForm>().FirstOrDefault();
            if (f == null) return;
            // Stopped at once, so the form is handled only one time.
            timer.Stop();
            // Errors are kept for after the dialog, and Close in finally ends the modal loop in
            // every case.
            try
            {
                caption = TestHost.Find<Label>(f, "LblFormMode").Text;
                Click(f.UC_Tool, "BtnEditStart");
                TestHost.Find<ComboBox>(f.UC_Tool, "CbxName").Text = name;
                Click(f.UC_Tool, "BtnEditFinish");
            }
            catch (Exception ex) { error = ex; }                    // not thrown inside the dialog's loop
            finally { f.Close(); }
        };
        timer.Start();
        Click(cam, "BtnEdit");                                       // modal until the timer closes it
        try
        {
            // Checked after BtnEdit returns, outside the dialog.
            Assert.Null(error);
            Assert.Contains("[Tool]", caption);
            Assert.Equal(name, P.CamProperty.Tools.Items[at].Name);
            Assert.Equal(name, Saved().Tools.Items[at].Name);
            Assert.StartsWith(name, Group(tree, "tools").Nodes[at].Text);
        }
        finally
        {
            // Restores the limit and deletes the tool this test added.
            P.Config.MaxMachineCount = max;
            tree.SelectedNode = Group(tree, "tools").Nodes[at];
            Click(cam, "BtnDel");
        }
    }

    [Fact]
    public void Tree_ToolPathOutputCheckAndDelete_FollowItsGeometry()
    {
        var (cam, tree) = Panel();
        var doc = RhinoDoc.ActiveDoc;
        var tps = P.CamOutputData!.ToolPaths;
        tree.SelectedNode = Group(tree, "toolpaths");
        Click(cam, "BtnAdd");
        var tp = tps.Last();
        var id = doc.Objects.AddLine(new Line(Point3d.Origin, new Point3d(5, 0, 0)));
        // The new tool path gets one line as its geometry.
        tp.GeometryIds = new List<Guid> { id };
        var node = Group(tree, "toolpaths").Nodes[tps.Count - 1];
        node.Checked = false;                                       // out of the output: hidden
        Assert.False(tp.OutputEnabled);
        Assert.True(doc.Objects.Find(id).IsHidden);
        node.Checked = true;
        Assert.False(doc.Objects.Find(id).IsHidden);
        Group(tree, "tools").Checked = true;                        // only tool paths have an output check
        Assert.False(Group(tree, "tools").Checked);
        tree.SelectedNode = node;
        doc.Objects.UnselectAll();
        P.CAMDataUpdated = true;                                    // the panel's refresh puts the node back but selects nothing
        TestHost.ShowCamPanel();
        Assert.Empty(doc.Objects.GetSelectedObjects(false, false));
        // Deleting the tool path removes its geometry from the document too.
        Click(cam, "BtnDel");
        Assert.DoesNotContain(tp, tps);
        Assert.Null(doc.Objects.Find(id));
    }

    [Fact]
    public void ChangeMachine_KeepsTheLicenceAxisGate()
    {
        var (cam, tree) = Panel();
        var m = P.CamProperty.Machines.GetCurrentItem()!;
        var (noServer, flags, axis) = (P.Config!.NoServerDebug, P.Config.AllowedMachineAxisFlags, m.MachineAxis);
        // Both settings, the machine's axis kind and the output machine are reset in finally.
        P.Config.NoServerDebug = true;
        P.Config.AllowedMachineAxisFlags = (int)MachineAxisAllowFlags.OneAxisMachine;   // the first-run licence: XYZ only
        P.CamOutputData!.Machine = null;
        try
        {
            // XYZAC is outside the allowed flags, so the change is refused and the output machine
            // stays null.
            m.MachineAxis = MachineAxis.XYZAC;
            Click(cam, "BtnChangeMachine");
            Assert.Null(P.CamOutputData.Machine);
            // XYZ is allowed, so the same machine object becomes the output machine and its group
            // node shows its name.
            m.MachineAxis = MachineAxis.XYZ;
            Click(cam, "BtnChangeMachine");
            Assert.Same(m, P.CamOutputData.Machine);
            Assert.Equal("加工機: " + m.Name, Group(tree, "outmachine").Text);
        }
        finally
        {
            (P.Config.NoServerDebug, P.Config.AllowedMachineAxisFlags, m.MachineAxis) = (noServer, flags, axis);
            P.CamOutputData.Machine = null;
        }
    }
}

/// <summary>The plug-in's document data written by Save and read back by Open.</summary>
public class DocumentDataTests
{
    static IxneRaPlugin P => TestHost.PlugIn;

    /// <summary>
    /// A new file name in the temp folder for each test.
    /// </summary>
    static string NewFile() => Path.Combine(Path.GetTempPath(), "ixnera-start-" + Guid.NewGuid().ToString("N") + ".3dm");

    [Fact]
    public void SaveAndOpen_PlugInDataComesBack()
    {
        string file = NewFile();
        try
        {
            P.GCodeText = "G0 X1\r\nG1 Y2 F100";
            P.CamOutputData!.ToolPaths.Add(new NamedToolPathData("TP1", ToolData.GetDefault(), PathData.GetDefault(), Plane.WorldXY));
            P.MachineSimEnable = true;
            TestHost.Run($"SaveAs \"{file}\"");
            // Values cleared between SaveAs and Open prove that Open reads them back from the
            // file.
            P.GCodeText = "";
            P.MachineSimEnable = false;
            TestHost.Run($"_-Open \"{file}\"");
            Assert.Equal("G0 X1\r\nG1 Y2 F100", P.GCodeText);
            Assert.Equal("TP1", P.CamOutputData!.ToolPaths.Single().Name);
            Assert.True(P.MachineSimEnable);
            // Open leaves the CAM data flagged for the panel's timer.
            Assert.True(P.CAMDataUpdated);

            P.GCodeText = "";                                       // the SIM flag alone is saved too
            P.CamOutputData.Clear();
            TestHost.Run($"SaveAs \"{file}\"");
            P.MachineSimEnable = false;
            TestHost.Run($"_-Open \"{file}\"");
            Assert.True(P.MachineSimEnable);
        }
        finally
        {
            // Shared plug-in state is reset whether or not the checks passed.
            P.GCodeText = "";
            P.MachineSimEnable = false;
            P.CamOutputData!.Clear();
            File.Delete(file);
        }
    }

    [Fact]
    public void Open_SkipsUnknownBlocks()
    {
        string file = NewFile();
        try
        {
            P.GCodeText = "G0";                                     // something to write
            TestHost.Run($"SaveAs \"{file}\"");
            // The saved file is read as XML, so its plug-in element can be rewritten.
            var x = XDocument.Load(file);
            // The plug-in's strings become its name, an unknown BEGIN_Future … END_Future block,
            // then the MachineSimEnable block set to True.
            x.Root!.Elements("plugin").Single().ReplaceNodes(
                new[] { "IxneRaPlugIn", "BEGIN_Future", "a", "b", "END_Future", "BEGIN_MachineSimEnable", "True", "END_MachineSimEnable" }
                .Select(s => new XElement("s", s)));
            x.Save(file);
            P.MachineSimEnable = false;
            // Open must skip the unknown block and still read the flag that follows it.
            TestHost.Run($"Open \"{file}\"");
            Assert.True(P.MachineSimEnable);
            Assert.Equal("", P.GCodeText);                          // no G-code block in the file
        }
        finally
        {
            P.GCodeText = "";
            P.MachineSimEnable = false;
            File.Delete(file);
        }
    }
}
