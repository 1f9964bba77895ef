/*
 * Opens the CAM property editor on in-memory data under a test-only profile and drives its pages
 * by control name. Find looks controls up by name, and Click raises a button's click through
 * reflection. Edit runs the select, start, type and finish sequence, and Messages closes any
 * message box the steps show and collects its text. Results are checked both on the shared
 * CamPropertyData object and in the profile's local files. Dispose restores the profile that was
 * set before the test.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ELVOVEX.Forms;
using ELVOVEX.Libs;

namespace IxneRa.Tests;

/// <summary>
/// CAM property editor: CamPropertyForm on the flat CamPropertyData, as the CAM panel opens it
/// (SetPropertyData, SetFormMode, OnSave), driven through the pages' controls.
/// </summary>
public class CamPropertyEditorTests : IDisposable
{
    /// <summary>
    /// The tests use their own profile name, so their local files sit beside the ones of the
    /// profile in use rather than replacing them.
    /// </summary>
    const string Profile = "editor-test";
    /// <summary>
    /// Captured when each test instance is created; Dispose puts it back.
    /// </summary>
    readonly string _profile = ElvovexDataStore.PropertyProfile;

    public void Dispose() => ElvovexDataStore.PropertyProfile = _profile;

    static CamPropertyData Data()
    {
        var d = new CamPropertyData();
        foreach (var (name, axis) in new[] { ("Mill3", MachineAxis.XYZ), ("Mill5", MachineAxis.XYZAC) })
        {
            var m = MachineData.GetDefault();
            m.Name = name;
            m.MachineAxis = axis;
            d.Machines.Items.Add(m);
        }
        foreach (var name in new[] { "Flat5", "Ball6" })
        {
            var t = ToolData.GetDefault();
            t.Name = name;
            d.Tools.Items.Add(t);
        }
        foreach (var name in new[] { "Rough", "Finish" })
        {
            var p = PathData.GetDefault();
            p.Name = name;
            d.Paths.Items.Add(p);
        }
        // The first item of each list is made current, so the current-item checks start from a
        // known state.
        d.Machines.SetCurrentItem(d.Machines.Items[0]);
        d.Tools.SetCurrentItem(d.Tools.Items[0]);
        d.Paths.SetCurrentItem(d.Paths.Items[0]);
        return d;
    }

    static CamPropertyForm Open(CamPropertyData data)
    {
        // Set before the form is built, since the saves and LocalFile resolve their paths through
        // the profile.
        ElvovexDataStore.PropertyProfile = Profile;
        Directory.CreateDirectory(ElvovexDataStore.PropertyFolder());
        var form = new CamPropertyForm();
        form.SetPropertyData(data);
        form.SetFormMode(FormMode.ManagementAll, null);
        form.Show();
        return form;
    }

    /// <summary>
    /// Searches all nested controls; Single throws when the name is missing or appears more than
    /// once.
    /// </summary>
    static T Find<T>(Control page, string name) where T : Control => (T)page.Controls.Find(name, true).Single();

    /// <summary>
    /// Invokes the protected OnClick by reflection, raising Click directly.
    /// </summary>
    static void Click(Control page, string button) =>
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(Find<Button>(page, button), new object[] { EventArgs.Empty });

    /// <summary>Selects item <paramref name="index"/>, starts editing, types the values and presses 書込.</summary>
    static void Edit(Control page, int index, params (string Control, string Text)[] values)
    {
        // The selection is made before BtnEditStart so editing applies to that item.
        Find<ComboBox>(page, "CbxName").SelectedIndex = index;
        Click(page, "BtnEditStart");
        foreach (var (control, text) in values) Find<Control>(page, control).Text = text;
        Click(page, "BtnEditFinish");
    }

    /// <summary>Runs <paramref name="action"/>, closing every message box it shows; returns their texts.</summary>
    static string Messages(Action action)
    {
        // The WinForms timer ticks on the UI thread, so it still runs inside a message box's modal
        // loop while action is blocked there.
        var texts = new List<string>();
        using var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // Boxes are recognised by their type name; the matches are copied to a list first
            // because closing a box changes OpenForms.
            foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList())
            {
                // The text comes from the box's private string fields, so the result can hold
                // other strings besides the message itself.
                texts.AddRange(box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                    .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box)));
                box.Close();
            }
        };
        timer.Start();
        action();
        // Returns the texts of every box shown during action, joined by newlines; empty when none
        // appeared.
        return string.Join("\n", texts);
    }

    /// <summary>
    /// For example, kind "machines" gives "editor-test.machines.dat" in the profile folder.
    /// </summary>
    static string LocalFile(string kind) => Path.Combine(ElvovexDataStore.PropertyFolder(), Profile + "." + kind + ".dat");

    [Fact]
    public void EditedMachineToolAndPathValuesAreSavedToTheLocalFiles()
    {
        var data = Data();
        using var form = Open(data);
        CamPropertyData saved = null;
        int saves = 0;
        form.BeforeSave = d => saved = d;
        // Each committed edit and the current-item button save once: three edits plus one change
        // of current tool give four.
        form.OnSave += (s, e) => saves++;

        string messages = Messages(() =>
        {
            // Machine 1 is the XYZAC machine, so a rotary subdivision angle is accepted there.
            Edit(form.UC_Machine, 1, ("TxtPreci_ArcPrec", "0.05"), ("TxtRotary_SubDivide_MaxRotDeg", "2.5"));
            Edit(form.UC_Tool, 1, ("TxtGeometry_Dia", "6.5"), ("TxtFeed_Spin", "12000"));
            Find<ComboBox>(form.UC_Tool, "CbxName").SelectedIndex = 1;
            Click(form.UC_Tool, "BtnCurrent");
            // The path is renamed through the name combo's text while editing.
            Edit(form.UC_Path, 0, ("CbxName", "Rough2"), ("TxtZLayer_ZStep", "2"));
        });

        // No conversion-failure message appeared, so every typed value was accepted.
        Assert.DoesNotContain("変換できません", messages);
        // BeforeSave receives the very object passed to SetPropertyData.
        Assert.Same(data, saved);
        Assert.Equal(4, saves);
        Assert.Same(data.Tools.Items[1], data.Tools.GetCurrentItem());
        Assert.IsType<MachineData>(data.Machines.Items[1]);

        var machines = MachineDataList.Load(LocalFile("machines"));
        Assert.Equal(0.05, machines.Items[1].ArcPrec, 6);
        Assert.Equal(2.5, machines.Items[1].SubDivideParams.MaxRotDeg, 6);
        Assert.Equal(MachineAxis.XYZAC, machines.Items[1].MachineAxis);
        // Machine 0 was not edited, so its file still holds the default 0.01 arc precision.
        Assert.Equal(0.01, machines.Items[0].ArcPrec, 6);
        var tools = ToolDataList.Load(LocalFile("tools"));
        Assert.Equal(6.5, tools.Items[1].Dia, 6);
        Assert.Equal(12000, tools.Items[1].Spin, 6);
        // The current tool chosen with BtnCurrent is written to the file too.
        Assert.Equal("Ball6", tools.CurrentItemName);
        var paths = PathDataList.Load(LocalFile("paths"));
        Assert.Equal(new[] { "Rough2", "Finish" }, paths.Items.Select(p => p.Name));
        Assert.Equal(2, paths.Items[0].ZStep, 6);
        Assert.Equal("Rough2", paths.CurrentItemName);
    }

    [Fact]
    public void WorkOffsetEditsInTheFirstRowAreSavedAndACancelledEditIsDropped()
    {
        var data = Data();
        using var form = Open(data);
        var grid = Find<DataGridView>(form.UC_Machine, "DGV_WorkSystem");
        // Column 2, row 0 is X of the first offset system. Raising OnCellEndEdit by reflection
        // commits the cell as if the user had left it.
        void EditX(string text)                                                 // X of the first offset system
        {
            Find<ComboBox>(form.UC_Machine, "CbxName").SelectedIndex = 0;
            Click(form.UC_Machine, "BtnEditStart");
            grid[2, 0].Value = text;
            typeof(DataGridView).GetMethod("OnCellEndEdit", BindingFlags.NonPublic | BindingFlags.Instance)!
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(2, 0) });
        }
        // The first edit (12.5) is finished and saved; the second (99) is cancelled before
        // finishing.
        Messages(() => { EditX("12.5"); Click(form.UC_Machine, "BtnEditFinish"); EditX("99"); Click(form.UC_Machine, "BtnEditCancel"); });

        // Offset system 1, axis 0 holds the first row's X, both in the file and in memory.
        Assert.Equal(12.5, MachineDataList.Load(LocalFile("machines")).Items[0].WorkOffsetTable.GetOffsetSystem(1)!.GetOffset(0), 6);
        Assert.Equal(12.5, data.Machines.Items[0].WorkOffsetTable.GetOffsetSystem(1)!.GetOffset(0), 6);
        // After the cancel, the grid shows the kept value from the data with three decimals.
        Assert.Equal("12.500", grid[2, 0].Value);
    }

    [Fact]
    public void InvalidEntriesAreRefusedAndNothingIsWritten()
    {
        var data = Data();
        using var form = Open(data);
        int saves = 0;
        form.OnSave += (s, e) => saves++;

        // duplicate machine name, subdivide angle out of range on a rotary machine, unreadable number, bad Z heights
        Assert.Contains("同じ名前", Messages(() => Edit(form.UC_Machine, 1, ("CbxName", "Mill3"))));
        // A refused edit leaves the page editing, so each one is cancelled before the next starts.
        Click(form.UC_Machine, "BtnEditCancel");
        // A subdivision angle of 0 is refused on the rotary XYZAC machine.
        Assert.Contains("細分割", Messages(() => Edit(form.UC_Machine, 1, ("TxtRotary_SubDivide_MaxRotDeg", "0"))));
        Click(form.UC_Machine, "BtnEditCancel");
        // An unreadable diameter is refused, and the message repeats the typed text.
        Assert.Contains("abc", Messages(() => Edit(form.UC_Tool, 0, ("TxtGeometry_Dia", "abc"))));
        Click(form.UC_Tool, "BtnEditCancel");
        // A ZInnerRapid of 5 against the default path heights is refused with a message naming
        // that field.
        Assert.Contains("パス内側高速移動Z", Messages(() => Edit(form.UC_Path, 0, ("TxtZLayer_ZInnerRapid", "5"))));
        Assert.Equal(Cam_UI_Path2.EnumFormMode.Edit, form.UC_Path.FormMode);   // still editing: the entry can be corrected
        Click(form.UC_Path, "BtnEditCancel");

        // the same rule does not apply to a 3-axis machine (no rotary axis)
        Assert.Equal("", Messages(() => Edit(form.UC_Machine, 0, ("TxtRotary_SubDivide_MaxRotDeg", "0"))));

        // Only the 3-axis edit above was saved; every refused edit left the data as it was.
        Assert.Equal(1, saves);
        Assert.Equal(new[] { "Mill3", "Mill5" }, data.Machines.Items.Select(m => m.Name));
        // The values are still the defaults: subdivision angle 3, tool diameter 5, inner rapid Z
        // 250.
        Assert.Equal(3, data.Machines.Items[1].SubDivideParams.MaxRotDeg, 6);
        Assert.Equal(5, data.Tools.Items[0].Dia, 6);
        Assert.Equal(250, data.Paths.Items[0].ZInnerRapid, 6);
    }
}
