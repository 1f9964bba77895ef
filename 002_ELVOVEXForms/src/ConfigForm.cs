/*
 * A settings dialog that copies values from an ElvovexConfig into its controls, previews the
 * chosen display language live, and on OK writes the controls back, saves the config to the
 * registry and switches the property profile. It shares two objects with its caller: the config,
 * and an optional CamPropertyData that the load buttons and the profile switch replace or reload
 * in place. PropertyDataChanged tells the caller afterwards that this data changed. _origLang lets
 * any close other than OK undo the language preview. A second group reports the size of the SIM
 * work folder, opens it, and deletes its contents.
 */
using System;
using System.IO;
using System.Linq;
using ELVOVEX.Libs;

namespace ELVOVEX.Forms;

/// <summary>
/// Show it with ShowDialog. BtnOk carries DialogResult.OK, so clicking it runs ApplyAndSave and
/// then closes the form with OK.
/// </summary>
public class ConfigForm : System.Windows.Forms.Form
{
    /// <summary>
    /// The caller's config instance. It is written only in ApplyAndSave, so Cancel leaves it
    /// untouched.
    /// </summary>
    private readonly ElvovexConfig _config;
    /// <summary>
    /// Null disables the whole property management group, which is why the handlers below
    /// dereference it with the null-forgiving operator.
    /// </summary>
    private readonly CamPropertyData? _camProperty;
    /// <summary>
    /// The language in effect when the dialog opened. OnFormClosing restores it unless the dialog
    /// closes with OK.
    /// </summary>
    private readonly string _origLang;

    /// <summary>
    /// Each filter holds display/pattern pairs separated by '|'. The second pair in the first three
    /// lets any .dat file be picked, while FilterAll offers only its own pattern.
    /// </summary>
    private const string FilterMachines = "*.machines.dat|*.machines.dat|*.dat|*.dat";
    private const string FilterTools = "*.tools.dat|*.tools.dat|*.dat|*.dat";
    private const string FilterPaths = "*.paths.dat|*.paths.dat|*.dat|*.dat";
    private const string FilterAll = "*.all.dat|*.all.dat";

    /// <summary>プロパティプロファイルが切り替えられ、再読込が行われたか</summary>
    public bool PropertyDataChanged { get; private set; }

    /// <summary>
    /// InitializeComponent must run first because the lines after it fill the designer-created
    /// controls.
    /// </summary>
    public ConfigForm(ElvovexConfig config, CamPropertyData? camProperty = null)
    {
        InitializeComponent();
        _config = config;
        _camProperty = camProperty;
        _origLang = config.EffectiveLang();

        // Setting Value outside Minimum..Maximum throws ArgumentOutOfRangeException, so the stored
        // value is clamped first. For example, a stored vector length below the control's Minimum
        // shows as that Minimum and is saved that way on OK.
        NudPVListPlotInterval.Value = Math.Min(NudPVListPlotInterval.Maximum,
            Math.Max(NudPVListPlotInterval.Minimum, (decimal)config.PVListPlotInterval));
        NudPVListVectorLength.Value = Math.Min(NudPVListVectorLength.Maximum,
            Math.Max(NudPVListVectorLength.Minimum, (decimal)config.PVListVectorLength));
        ChkSimAutoSelectAll.Checked = config.SimAutoSelectAll;
        ChkConfirmCAMPropertyBeforeGenerate.Checked = config.ConfirmCAMPropertyBeforeGenerate;
        ChkCAMDebugInfo.Checked = config.CAMDebugInfo;

        // The item order must match LangToIndex and IndexToLang: index 0 is en, 1 is ja, 2 is de.
        CmboxLang.Items.AddRange(["English", "日本語", "Deutsch"]);
        // The initial selection is set before the SelectedIndexChanged handler is attached below,
        // so opening the dialog does not call ApplyLang.
        CmboxLang.SelectedIndex = LangToIndex(config.EffectiveLang());

        // A disabled GroupBox disables all its child buttons, so the property handlers cannot run
        // when _camProperty is null.
        GrpPropertyMgmt.Enabled = camProperty != null;
        CmboxPropertyProfile.Items.AddRange(ElvovexDataStore.PropertyProfiles);
        // If the current profile is not among PropertyProfiles, SelectedIndex stays at -1 and the
        // first profile is selected instead.
        CmboxPropertyProfile.SelectedItem = ElvovexDataStore.PropertyProfile;
        if (CmboxPropertyProfile.SelectedIndex < 0)
            CmboxPropertyProfile.SelectedIndex = 0;

        // This replaces the designer's Japanese texts with strings for the current language.
        SetResourceStringToForm();
        // 言語コンボの変更はすぐ画面表示に反映し、言語設定は OK 時にのみ保存する
        CmboxLang.SelectedIndexChanged += CmboxLang_SelectedIndexChanged;
        // The recursive folder scan runs when the form loads rather than during construction.
        Load += (s, e) => UpdateSimWorkSize();
    }

    /// <summary>
    /// ApplyLang is static, so the preview changes the language for the whole process until
    /// OnFormClosing or ApplyAndSave settles it. The config object is not touched here.
    /// </summary>
    private void CmboxLang_SelectedIndexChanged(object? sender, EventArgs e)
    {
        ElvovexConfig.ApplyLang(IndexToLang(CmboxLang.SelectedIndex));
        SetResourceStringToForm();
    }

    /// <summary>
    /// A close by Cancel, Esc or the title bar button leaves DialogResult other than OK, so the
    /// previewed language is undone. An OK close keeps the language that ApplyAndSave applied.
    /// </summary>
    protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
    {
        base.OnFormClosing(e);
        // OK でない閉じ方では、画面表示のために変更した言語を元に戻す
        if (DialogResult != System.Windows.Forms.DialogResult.OK)
            ElvovexConfig.ApplyLang(_origLang);
    }

    /// <summary>
    /// Every string is read again from CamPropRes, so the form reflects whichever language
    /// ApplyLang set last. label1 is not updated here and keeps its designer text.
    /// </summary>
    private void SetResourceStringToForm()
    {
        Text = CamPropRes.CfgTitle;
        LblPVListPlotInterval.Text = CamPropRes.CfgPVListPlotInterval;
        LblPVListPlotIntervalHint.Text = CamPropRes.CfgPVListPlotIntervalHint;
        LblPVListVectorLength.Text = CamPropRes.CfgPVListVectorLength;
        LblPVListVectorLengthHint.Text = CamPropRes.CfgPVListVectorLengthHint;
        ChkSimAutoSelectAll.Text = CamPropRes.CfgSimAutoSelectAll;
        ChkConfirmCAMPropertyBeforeGenerate.Text = CamPropRes.CfgConfirmCAMProperty;
        ChkCAMDebugInfo.Text = CamPropRes.CfgCAMDebugInfo;
        LblLang.Text = CamPropRes.CfgLang;
        GrpPropertyMgmt.Text = CamPropRes.CfgPropertyMgmt;
        LblPropertyProfile.Text = CamPropRes.CfgPropertyProfile;
        LblMachines.Text = CamPropRes.CfgMachines;
        BtnSaveMachines.Text = CamPropRes.CfgSaveMachines;
        BtnLoadMachines.Text = CamPropRes.CfgLoadMachines;
        LblTools.Text = CamPropRes.CfgTools;
        BtnSaveTools.Text = CamPropRes.CfgSaveTools;
        BtnLoadTools.Text = CamPropRes.CfgLoadTools;
        LblPaths.Text = CamPropRes.CfgPaths;
        BtnSavePaths.Text = CamPropRes.CfgSavePaths;
        BtnLoadPaths.Text = CamPropRes.CfgLoadPaths;
        LblAll.Text = CamPropRes.CfgAll;
        BtnSaveAll.Text = CamPropRes.CfgSaveAll;
        BtnLoadAll.Text = CamPropRes.CfgLoadAll;
        BtnPropertyFolder.Text = CamPropRes.CfgPropertyFolder;
        GrpSimWork.Text = CamPropRes.CfgSimWork;
        LblSimWorkSizeCaption.Text = CamPropRes.CfgSimWorkSize;
        BtnOpenSimFolder.Text = CamPropRes.CfgOpenSimFolder;
        BtnSimWorkClear.Text = CamPropRes.CfgSimWorkClear;
        BtnOk.Text = CamPropRes.CommonOk;
        BtnCancel.Text = CamPropRes.CommonCancel;
    }

    /// <summary>設定を反映して保存する（OK 時）</summary>
    public void ApplyAndSave()
    {
        // The NumericUpDown decimals are converted back to the config's double fields.
        _config.PVListPlotInterval = (double)NudPVListPlotInterval.Value;
        _config.PVListVectorLength = (double)NudPVListVectorLength.Value;
        _config.SimAutoSelectAll = ChkSimAutoSelectAll.Checked;
        _config.ConfirmCAMPropertyBeforeGenerate = ChkConfirmCAMPropertyBeforeGenerate.Checked;
        _config.CAMDebugInfo = ChkCAMDebugInfo.Checked;
        _config.Lang = IndexToLang(CmboxLang.SelectedIndex);
        // The config is saved first, and then the saved language is applied so it stays in effect
        // after the dialog closes.
        _config.SaveToRegistry();
        ElvovexConfig.ApplyLang(_config.Lang);

        // The profile switch runs last and may reload the property data.
        ApplyPropertyProfile();
    }

    /// <summary>プロパティプロファイルを切り替え、変わっていればプロパティデータを再読込する</summary>
    private void ApplyPropertyProfile()
    {
        // Without property data the profile combo is disabled, and its selection is ignored.
        if (_camProperty == null) return;
        // A null selection falls back to "user".
        var selected = CmboxPropertyProfile.SelectedItem as string ?? "user";
        // An unchanged profile causes no reload. PropertyDataChanged keeps whatever value the load
        // buttons gave it.
        if (selected == ElvovexDataStore.PropertyProfile) return;

        // The profile is switched before LoadFromLocalFile, which takes no arguments, so the
        // reload runs under the new profile.
        ElvovexDataStore.PropertyProfile = selected;
        // 無いファイルは標準のものを読み込み済み。その通知（例外）はメッセージで示す
        try { _camProperty.LoadFromLocalFile(); }
        catch (ElvovexException ex) { System.Windows.Forms.MessageBox.Show(ex.Message); }
        // This line follows the catch, so the flag is also set when an ElvovexException was shown.
        // Other exception types propagate and skip it.
        PropertyDataChanged = true;
    }

    private void BtnOk_Click(object? sender, EventArgs e)
    {
        ApplyAndSave();
    }

    /// <summary>
    /// Matching is by prefix, so "en-US" gives 0 and "de-DE" gives 2. Anything else, including "ja"
    /// or an unknown code such as "fr", gives 1 (Japanese).
    /// </summary>
    private static int LangToIndex(string lang) =>
        lang.StartsWith("en") ? 0 : lang.StartsWith("de") ? 2 : 1;

    /// <summary>
    /// This inverts LangToIndex. Any other index, including -1 for no selection, maps to "ja".
    /// </summary>
    private static string IndexToLang(int i) => i switch { 0 => "en", 2 => "de", _ => "ja" };

    // -----------------------------------------------------------------
    // プロパティ管理
    // -----------------------------------------------------------------

    private void BtnSaveMachines_Click(object? sender, EventArgs e)
    {
        // Saving writes the current in-memory list and does not set PropertyDataChanged, because
        // nothing in memory changes. Cancelling the dialog writes nothing.
        using var dlg = new System.Windows.Forms.SaveFileDialog();
        dlg.Title = string.Format(CamPropRes.MsgSaveDataTitle, CamPropRes.CfgMachines);
        dlg.Filter = FilterMachines;
        // GetPropertyFolder returns an empty string for a missing folder, which leaves the dialog
        // at its default location.
        dlg.InitialDirectory = GetPropertyFolder();
        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            _camProperty!.Machines.Save(dlg.FileName);
    }

    private void BtnLoadMachines_Click(object? sender, EventArgs e)
    {
        using var dlg = new System.Windows.Forms.OpenFileDialog();
        dlg.Title = string.Format(CamPropRes.MsgLoadDataTitle, CamPropRes.CfgMachines);
        dlg.Filter = FilterMachines;
        dlg.InitialDirectory = GetPropertyFolder();
        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            // The loaded list replaces the Machines object on the shared CamPropertyData.
            // Exceptions from Load propagate to the caller.
            _camProperty!.Machines = MachineDataList.Load(dlg.FileName);
            PropertyDataChanged = true;
        }
    }

    private void BtnSaveTools_Click(object? sender, EventArgs e)
    {
        using var dlg = new System.Windows.Forms.SaveFileDialog();
        dlg.Title = string.Format(CamPropRes.MsgSaveDataTitle, CamPropRes.CfgTools);
        dlg.Filter = FilterTools;
        dlg.InitialDirectory = GetPropertyFolder();
        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            _camProperty!.Tools.Save(dlg.FileName);
    }

    private void BtnLoadTools_Click(object? sender, EventArgs e)
    {
        using var dlg = new System.Windows.Forms.OpenFileDialog();
        dlg.Title = string.Format(CamPropRes.MsgLoadDataTitle, CamPropRes.CfgTools);
        dlg.Filter = FilterTools;
        dlg.InitialDirectory = GetPropertyFolder();
        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            // The Tools list is replaced in the same way as Machines.
            _camProperty!.Tools = ToolDataList.Load(dlg.FileName);
            PropertyDataChanged = true;
        }
    }

    private void BtnSavePaths_Click(object? sender, EventArgs e)
    {
        using var dlg = new System.Windows.Forms.SaveFileDialog();
        dlg.Title = string.Format(CamPropRes.MsgSaveDataTitle, CamPropRes.CfgPaths);
        dlg.Filter = FilterPaths;
        dlg.InitialDirectory = GetPropertyFolder();
        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            _camProperty!.Paths.Save(dlg.FileName);
    }

    private void BtnLoadPaths_Click(object? sender, EventArgs e)
    {
        using var dlg = new System.Windows.Forms.OpenFileDialog();
        dlg.Title = string.Format(CamPropRes.MsgLoadDataTitle, CamPropRes.CfgPaths);
        dlg.Filter = FilterPaths;
        dlg.InitialDirectory = GetPropertyFolder();
        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            // The Paths list is replaced in the same way as Machines.
            _camProperty!.Paths = PathDataList.Load(dlg.FileName);
            PropertyDataChanged = true;
        }
    }

    private void BtnSaveAll_Click(object? sender, EventArgs e)
    {
        using var dlg = new System.Windows.Forms.SaveFileDialog();
        dlg.Title = string.Format(CamPropRes.MsgSaveDataTitle, CamPropRes.CfgAll);
        dlg.Filter = FilterAll;
        dlg.InitialDirectory = GetPropertyFolder();
        // One file holds the machines, tools and paths together, and LoadFromXML reads the same
        // file back.
        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            _camProperty!.SaveToXML(dlg.FileName);
    }

    private void BtnLoadAll_Click(object? sender, EventArgs e)
    {
        using var dlg = new System.Windows.Forms.OpenFileDialog();
        dlg.Title = string.Format(CamPropRes.MsgLoadDataTitle, CamPropRes.CfgAll);
        dlg.Filter = FilterAll;
        dlg.InitialDirectory = GetPropertyFolder();
        if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            // The file is read into a new object, and its three lists are then copied into the
            // existing instance so the caller's reference sees them. Any other members of the
            // loaded object are dropped.
            var loaded = CamPropertyData.LoadFromXML(dlg.FileName);
            _camProperty!.Machines = loaded.Machines;
            _camProperty.Tools = loaded.Tools;
            _camProperty.Paths = loaded.Paths;
            PropertyDataChanged = true;
        }
    }

    private void BtnPropertyFolder_Click(object? sender, EventArgs e)
    {
        // The folder is created when missing so Explorer opens it instead of failing on a missing
        // path.
        var path = ElvovexDataStore.PropertyFolder();
        if (!Directory.Exists(path)) Directory.CreateDirectory(path);
        System.Diagnostics.Process.Start("explorer.exe", path!);
    }

    private static string GetPropertyFolder()
    {
        var folder = ElvovexDataStore.PropertyFolder();
        return Directory.Exists(folder) ? folder : string.Empty;
    }

    // -----------------------------------------------------------------
    // SIM ワークフォルダ
    // -----------------------------------------------------------------

    private void UpdateSimWorkSize()
    {
        // Example: 5,242,880 bytes / 1024 / 1024 = 5.0, shown as "5.0 MB". F1 keeps one decimal
        // place.
        var bytes = GetDirectorySizeBytes(ElvovexDataStore.SimWorkFolder());
        var mb = bytes / 1024.0 / 1024.0;
        LblSimWorkSize.Text = $"{mb:F1} MB";
    }

    /// <summary>
    /// Sums the file lengths in every subfolder. A missing folder or an empty one gives 0.
    /// </summary>
    private static long GetDirectorySizeBytes(string folder)
    {
        if (!Directory.Exists(folder))
            return 0;

        long total = 0;
        foreach (var file in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories))
            total += new FileInfo(file).Length;

        return total;
    }

    private void BtnOpenSimFolder_Click(object? sender, EventArgs e)
    {
        var path = ElvovexDataStore.SimWorkFolder();
        // The folder is created when missing for the same reason as the property folder.
        if (!Directory.Exists(path))
            Directory.CreateDirectory(path);

        System.Diagnostics.Process.Start("explorer.exe", path);
    }

    private void BtnSimWorkClear_Click(object? sender, EventArgs e)
    {
        var folder = ElvovexDataStore.SimWorkFolder();
        // A missing folder returns here without asking for confirmation.
        if (!Directory.Exists(folder)) return;

        if (!ElvovexWinUtils.ConfirmYes(CamPropRes.MsgConfirmSimWorkClear, CamPropRes.MsgConfirm,
                System.Windows.Forms.MessageBoxIcon.Question))
            return;

        // Subfolders are deleted recursively first, then the top-level files. The work folder
        // itself is kept.
        foreach (var dir in Directory.EnumerateDirectories(folder))
            Directory.Delete(dir, recursive: true);
        foreach (var file in Directory.EnumerateFiles(folder))
            File.Delete(file);

        // The size label is refreshed so it reflects the emptied folder.
        UpdateSimWorkSize();
    }

    // -----------------------------------------------------------------
    // Form Designer generated code.  InitializeComponentWinForm
    // -----------------------------------------------------------------

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private System.Windows.Forms.Label LblPVListPlotInterval;
    private System.Windows.Forms.NumericUpDown NudPVListPlotInterval;
    private System.Windows.Forms.Label LblPVListPlotIntervalHint;
    private System.Windows.Forms.Label LblPVListVectorLength;
    private System.Windows.Forms.NumericUpDown NudPVListVectorLength;
    private System.Windows.Forms.Label LblPVListVectorLengthHint;
    private System.Windows.Forms.CheckBox ChkSimAutoSelectAll;
    private System.Windows.Forms.CheckBox ChkConfirmCAMPropertyBeforeGenerate;
    private System.Windows.Forms.CheckBox ChkCAMDebugInfo;
    private System.Windows.Forms.Label LblLang;
    private System.Windows.Forms.ComboBox CmboxLang;
    private System.Windows.Forms.Button BtnOk;
    private System.Windows.Forms.Button BtnCancel;

    private System.Windows.Forms.GroupBox GrpPropertyMgmt;
    private System.Windows.Forms.Label LblPropertyProfile;
    private System.Windows.Forms.ComboBox CmboxPropertyProfile;
    private System.Windows.Forms.Label LblMachines;
    private System.Windows.Forms.Button BtnSaveMachines;
    private System.Windows.Forms.Button BtnLoadMachines;
    private System.Windows.Forms.Label LblTools;
    private System.Windows.Forms.Button BtnSaveTools;
    private System.Windows.Forms.Button BtnLoadTools;
    private System.Windows.Forms.Label LblPaths;
    private System.Windows.Forms.Button BtnSavePaths;
    private System.Windows.Forms.Button BtnLoadPaths;
    private System.Windows.Forms.Label LblAll;
    private System.Windows.Forms.Button BtnSaveAll;
    private System.Windows.Forms.Button BtnLoadAll;
    private System.Windows.Forms.Button BtnPropertyFolder;

    private System.Windows.Forms.GroupBox GrpSimWork;
    private System.Windows.Forms.Label LblSimWorkSizeCaption;
    private System.Windows.Forms.Label LblSimWorkSize;
    private System.Windows.Forms.Button BtnOpenSimFolder;
    private System.Windows.Forms.Button BtnSimWorkClear;
    /// <summary>
    /// Its "Language" text is set only in the designer, so it stays in English whatever language is
    /// selected.
    /// </summary>
    private System.Windows.Forms.Label label1;

    /// <summary>
    /// Lays out the controls and wires the button Click handlers. The designer Text values are
    /// overwritten by SetResourceStringToForm, except for label1.
    /// </summary>
    private void InitializeComponent()
    {
        LblPVListPlotInterval = new System.Windows.Forms.Label();
        NudPVListPlotInterval = new System.Windows.Forms.NumericUpDown();
        LblPVListPlotIntervalHint = new System.Windows.Forms.Label();
        LblPVListVectorLength = new System.Windows.Forms.Label();
        NudPVListVectorLength = new System.Windows.Forms.NumericUpDown();
        LblPVListVectorLengthHint = new System.Windows.Forms.Label();
        ChkSimAutoSelectAll = new System.Windows.Forms.CheckBox();
        ChkConfirmCAMPropertyBeforeGenerate = new System.Windows.Forms.CheckBox();
        ChkCAMDebugInfo = new System.Windows.Forms.CheckBox();
        LblLang = new System.Windows.Forms.Label();
        CmboxLang = new System.Windows.Forms.ComboBox();
        BtnOk = new System.Windows.Forms.Button();
        BtnCancel = new System.Windows.Forms.Button();
        GrpPropertyMgmt = new System.Windows.Forms.GroupBox();
        LblPropertyProfile = new System.Windows.Forms.Label();
        CmboxPropertyProfile = new System.Windows.Forms.ComboBox();
        LblMachines = new System.Windows.Forms.Label();
        BtnSaveMachines = new System.Windows.Forms.Button();
        BtnLoadMachines = new System.Windows.Forms.Button();
        LblTools = new System.Windows.Forms.Label();
        BtnSaveTools = new System.Windows.Forms.Button();
        BtnLoadTools = new System.Windows.Forms.Button();
        LblPaths = new System.Windows.Forms.Label();
        BtnSavePaths = new System.Windows.Forms.Button();
        BtnLoadPaths = new System.Windows.Forms.Button();
        LblAll = new System.Windows.Forms.Label();
        BtnSaveAll = new System.Windows.Forms.Button();
        BtnLoadAll = new System.Windows.Forms.Button();
        BtnPropertyFolder = new System.Windows.Forms.Button();
        label1 = new System.Windows.Forms.Label();
        GrpSimWork = new System.Windows.Forms.GroupBox();
        LblSimWorkSizeCaption = new System.Windows.Forms.Label();
        LblSimWorkSize = new System.Windows.Forms.Label();
        BtnOpenSimFolder = new System.Windows.Forms.Button();
        BtnSimWorkClear = new System.Windows.Forms.Button();
        ((System.ComponentModel.ISupportInitialize)NudPVListPlotInterval).BeginInit();
        ((System.ComponentModel.ISupportInitialize)NudPVListVectorLength).BeginInit();
        GrpPropertyMgmt.SuspendLayout();
        GrpSimWork.SuspendLayout();
        SuspendLayout();
        // 
        // LblPVListPlotInterval
        // 
        LblPVListPlotInterval.AutoSize = true;
        LblPVListPlotInterval.Location = new System.Drawing.Point(12, 281);
        LblPVListPlotInterval.Name = "LblPVListPlotInterval";
        LblPVListPlotInterval.Size = new System.Drawing.Size(124, 15);
        LblPVListPlotInterval.TabIndex = 18;
        LblPVListPlotInterval.Text = "PVListベクトル表示間隔";
        // 
        // NudPVListPlotInterval
        // 
        NudPVListPlotInterval.DecimalPlaces = 1;
        NudPVListPlotInterval.Increment = new decimal(new int[] { 5, 0, 0, 65536 });
        NudPVListPlotInterval.Location = new System.Drawing.Point(180, 278);
        NudPVListPlotInterval.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
        NudPVListPlotInterval.Name = "NudPVListPlotInterval";
        NudPVListPlotInterval.Size = new System.Drawing.Size(60, 23);
        NudPVListPlotInterval.TabIndex = 17;
        // 
        // LblPVListPlotIntervalHint
        // 
        LblPVListPlotIntervalHint.AutoSize = true;
        LblPVListPlotIntervalHint.ForeColor = System.Drawing.SystemColors.GrayText;
        LblPVListPlotIntervalHint.Location = new System.Drawing.Point(248, 281);
        LblPVListPlotIntervalHint.Name = "LblPVListPlotIntervalHint";
        LblPVListPlotIntervalHint.Size = new System.Drawing.Size(76, 15);
        LblPVListPlotIntervalHint.TabIndex = 19;
        LblPVListPlotIntervalHint.Text = "(mm, 0=全て)";
        // 
        // LblPVListVectorLength
        // 
        LblPVListVectorLength.AutoSize = true;
        LblPVListVectorLength.Location = new System.Drawing.Point(12, 315);
        LblPVListVectorLength.Name = "LblPVListVectorLength";
        LblPVListVectorLength.Size = new System.Drawing.Size(112, 15);
        LblPVListVectorLength.TabIndex = 20;
        LblPVListVectorLength.Text = "PVListベクトル表示長";
        // 
        // NudPVListVectorLength
        // 
        NudPVListVectorLength.DecimalPlaces = 1;
        NudPVListVectorLength.Increment = new decimal(new int[] { 5, 0, 0, 65536 });
        NudPVListVectorLength.Location = new System.Drawing.Point(180, 312);
        NudPVListVectorLength.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
        NudPVListVectorLength.Minimum = new decimal(new int[] { 1, 0, 0, 65536 });
        NudPVListVectorLength.Name = "NudPVListVectorLength";
        NudPVListVectorLength.Size = new System.Drawing.Size(60, 23);
        NudPVListVectorLength.TabIndex = 21;
        NudPVListVectorLength.Value = new decimal(new int[] { 100, 0, 0, 65536 });
        // 
        // LblPVListVectorLengthHint
        // 
        LblPVListVectorLengthHint.AutoSize = true;
        LblPVListVectorLengthHint.ForeColor = System.Drawing.SystemColors.GrayText;
        LblPVListVectorLengthHint.Location = new System.Drawing.Point(248, 315);
        LblPVListVectorLengthHint.Name = "LblPVListVectorLengthHint";
        LblPVListVectorLengthHint.Size = new System.Drawing.Size(35, 15);
        LblPVListVectorLengthHint.TabIndex = 22;
        LblPVListVectorLengthHint.Text = "(mm)";
        // 
        // ChkSimAutoSelectAll
        // 
        ChkSimAutoSelectAll.AutoSize = true;
        ChkSimAutoSelectAll.Location = new System.Drawing.Point(361, 372);
        ChkSimAutoSelectAll.Name = "ChkSimAutoSelectAll";
        ChkSimAutoSelectAll.Size = new System.Drawing.Size(229, 19);
        ChkSimAutoSelectAll.TabIndex = 5;
        ChkSimAutoSelectAll.Text = "機械SIMのEnable時に全図形を自動選択";
        ChkSimAutoSelectAll.UseVisualStyleBackColor = true;
        // 
        // ChkConfirmCAMPropertyBeforeGenerate
        // 
        ChkConfirmCAMPropertyBeforeGenerate.AutoSize = true;
        ChkConfirmCAMPropertyBeforeGenerate.Location = new System.Drawing.Point(12, 73);
        ChkConfirmCAMPropertyBeforeGenerate.Name = "ChkConfirmCAMPropertyBeforeGenerate";
        ChkConfirmCAMPropertyBeforeGenerate.Size = new System.Drawing.Size(260, 19);
        ChkConfirmCAMPropertyBeforeGenerate.TabIndex = 2;
        ChkConfirmCAMPropertyBeforeGenerate.Text = "CAM生成時に工具とパスのプロパティを画面確認";
        ChkConfirmCAMPropertyBeforeGenerate.UseVisualStyleBackColor = true;
        // 
        // ChkCAMDebugInfo
        // 
        ChkCAMDebugInfo.AutoSize = true;
        ChkCAMDebugInfo.Location = new System.Drawing.Point(12, 98);
        ChkCAMDebugInfo.Name = "ChkCAMDebugInfo";
        ChkCAMDebugInfo.Size = new System.Drawing.Size(149, 19);
        ChkCAMDebugInfo.TabIndex = 3;
        ChkCAMDebugInfo.Text = "CAM/Gコードデバッグ情報";
        ChkCAMDebugInfo.UseVisualStyleBackColor = true;
        // 
        // LblLang
        // 
        LblLang.AutoSize = true;
        LblLang.Location = new System.Drawing.Point(12, 23);
        LblLang.Name = "LblLang";
        LblLang.Size = new System.Drawing.Size(55, 15);
        LblLang.TabIndex = 1;
        LblLang.Text = "表示言語";
        // 
        // CmboxLang
        // 
        CmboxLang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        CmboxLang.FormattingEnabled = true;
        CmboxLang.Location = new System.Drawing.Point(91, 27);
        CmboxLang.Name = "CmboxLang";
        CmboxLang.Size = new System.Drawing.Size(171, 23);
        CmboxLang.TabIndex = 0;
        // 
        // BtnOk
        // 
        BtnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        BtnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
        BtnOk.Location = new System.Drawing.Point(525, 435);
        BtnOk.Name = "BtnOk";
        BtnOk.Size = new System.Drawing.Size(75, 28);
        BtnOk.TabIndex = 9;
        BtnOk.Text = "OK";
        BtnOk.UseVisualStyleBackColor = true;
        BtnOk.Click += BtnOk_Click;
        // 
        // BtnCancel
        // 
        BtnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        BtnCancel.Location = new System.Drawing.Point(613, 435);
        BtnCancel.Name = "BtnCancel";
        BtnCancel.Size = new System.Drawing.Size(75, 28);
        BtnCancel.TabIndex = 10;
        BtnCancel.Text = "キャンセル";
        BtnCancel.UseVisualStyleBackColor = true;
        // 
        // GrpPropertyMgmt
        // 
        GrpPropertyMgmt.Controls.Add(LblPropertyProfile);
        GrpPropertyMgmt.Controls.Add(CmboxPropertyProfile);
        GrpPropertyMgmt.Controls.Add(LblMachines);
        GrpPropertyMgmt.Controls.Add(BtnSaveMachines);
        GrpPropertyMgmt.Controls.Add(BtnLoadMachines);
        GrpPropertyMgmt.Controls.Add(LblTools);
        GrpPropertyMgmt.Controls.Add(BtnSaveTools);
        GrpPropertyMgmt.Controls.Add(BtnLoadTools);
        GrpPropertyMgmt.Controls.Add(LblPaths);
        GrpPropertyMgmt.Controls.Add(BtnSavePaths);
        GrpPropertyMgmt.Controls.Add(BtnLoadPaths);
        GrpPropertyMgmt.Controls.Add(LblAll);
        GrpPropertyMgmt.Controls.Add(BtnSaveAll);
        GrpPropertyMgmt.Controls.Add(BtnLoadAll);
        GrpPropertyMgmt.Controls.Add(BtnPropertyFolder);
        GrpPropertyMgmt.Location = new System.Drawing.Point(361, 23);
        GrpPropertyMgmt.Name = "GrpPropertyMgmt";
        GrpPropertyMgmt.Size = new System.Drawing.Size(338, 208);
        GrpPropertyMgmt.TabIndex = 11;
        GrpPropertyMgmt.TabStop = false;
        GrpPropertyMgmt.Text = "CAM プロパティ 管理";
        // 
        // LblPropertyProfile
        // 
        LblPropertyProfile.AutoSize = true;
        LblPropertyProfile.Location = new System.Drawing.Point(8, 22);
        LblPropertyProfile.Name = "LblPropertyProfile";
        LblPropertyProfile.Size = new System.Drawing.Size(59, 15);
        LblPropertyProfile.TabIndex = 0;
        LblPropertyProfile.Text = "プロファイル";
        // 
        // CmboxPropertyProfile
        // 
        CmboxPropertyProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        CmboxPropertyProfile.FormattingEnabled = true;
        CmboxPropertyProfile.Location = new System.Drawing.Point(90, 19);
        CmboxPropertyProfile.Name = "CmboxPropertyProfile";
        CmboxPropertyProfile.Size = new System.Drawing.Size(110, 23);
        CmboxPropertyProfile.TabIndex = 0;
        // 
        // LblMachines
        // 
        LblMachines.AutoSize = true;
        LblMachines.Location = new System.Drawing.Point(8, 51);
        LblMachines.Name = "LblMachines";
        LblMachines.Size = new System.Drawing.Size(31, 15);
        LblMachines.TabIndex = 0;
        LblMachines.Text = "機械";
        // 
        // BtnSaveMachines
        // 
        BtnSaveMachines.Location = new System.Drawing.Point(90, 48);
        BtnSaveMachines.Name = "BtnSaveMachines";
        BtnSaveMachines.Size = new System.Drawing.Size(110, 23);
        BtnSaveMachines.TabIndex = 1;
        BtnSaveMachines.Text = "機械データを保存";
        BtnSaveMachines.UseVisualStyleBackColor = true;
        BtnSaveMachines.Click += BtnSaveMachines_Click;
        // 
        // BtnLoadMachines
        // 
        BtnLoadMachines.Location = new System.Drawing.Point(208, 48);
        BtnLoadMachines.Name = "BtnLoadMachines";
        BtnLoadMachines.Size = new System.Drawing.Size(110, 23);
        BtnLoadMachines.TabIndex = 2;
        BtnLoadMachines.Text = "機械データを読込";
        BtnLoadMachines.UseVisualStyleBackColor = true;
        BtnLoadMachines.Click += BtnLoadMachines_Click;
        // 
        // LblTools
        // 
        LblTools.AutoSize = true;
        LblTools.Location = new System.Drawing.Point(8, 80);
        LblTools.Name = "LblTools";
        LblTools.Size = new System.Drawing.Size(31, 15);
        LblTools.TabIndex = 0;
        LblTools.Text = "工具";
        // 
        // BtnSaveTools
        // 
        BtnSaveTools.Location = new System.Drawing.Point(90, 77);
        BtnSaveTools.Name = "BtnSaveTools";
        BtnSaveTools.Size = new System.Drawing.Size(110, 23);
        BtnSaveTools.TabIndex = 3;
        BtnSaveTools.Text = "工具データを保存";
        BtnSaveTools.UseVisualStyleBackColor = true;
        BtnSaveTools.Click += BtnSaveTools_Click;
        // 
        // BtnLoadTools
        // 
        BtnLoadTools.Location = new System.Drawing.Point(208, 77);
        BtnLoadTools.Name = "BtnLoadTools";
        BtnLoadTools.Size = new System.Drawing.Size(110, 23);
        BtnLoadTools.TabIndex = 4;
        BtnLoadTools.Text = "工具データを読込";
        BtnLoadTools.UseVisualStyleBackColor = true;
        BtnLoadTools.Click += BtnLoadTools_Click;
        // 
        // LblPaths
        // 
        LblPaths.AutoSize = true;
        LblPaths.Location = new System.Drawing.Point(8, 109);
        LblPaths.Name = "LblPaths";
        LblPaths.Size = new System.Drawing.Size(26, 15);
        LblPaths.TabIndex = 0;
        LblPaths.Text = "パス";
        // 
        // BtnSavePaths
        // 
        BtnSavePaths.Location = new System.Drawing.Point(90, 106);
        BtnSavePaths.Name = "BtnSavePaths";
        BtnSavePaths.Size = new System.Drawing.Size(110, 23);
        BtnSavePaths.TabIndex = 5;
        BtnSavePaths.Text = "パスデータを保存";
        BtnSavePaths.UseVisualStyleBackColor = true;
        BtnSavePaths.Click += BtnSavePaths_Click;
        // 
        // BtnLoadPaths
        // 
        BtnLoadPaths.Location = new System.Drawing.Point(208, 106);
        BtnLoadPaths.Name = "BtnLoadPaths";
        BtnLoadPaths.Size = new System.Drawing.Size(110, 23);
        BtnLoadPaths.TabIndex = 6;
        BtnLoadPaths.Text = "パスデータを読込";
        BtnLoadPaths.UseVisualStyleBackColor = true;
        BtnLoadPaths.Click += BtnLoadPaths_Click;
        // 
        // LblAll
        // 
        LblAll.AutoSize = true;
        LblAll.Location = new System.Drawing.Point(8, 138);
        LblAll.Name = "LblAll";
        LblAll.Size = new System.Drawing.Size(45, 15);
        LblAll.TabIndex = 0;
        LblAll.Text = "全データ";
        // 
        // BtnSaveAll
        // 
        BtnSaveAll.Location = new System.Drawing.Point(90, 135);
        BtnSaveAll.Name = "BtnSaveAll";
        BtnSaveAll.Size = new System.Drawing.Size(110, 23);
        BtnSaveAll.TabIndex = 7;
        BtnSaveAll.Text = "全データを保存";
        BtnSaveAll.UseVisualStyleBackColor = true;
        BtnSaveAll.Click += BtnSaveAll_Click;
        // 
        // BtnLoadAll
        // 
        BtnLoadAll.Location = new System.Drawing.Point(208, 135);
        BtnLoadAll.Name = "BtnLoadAll";
        BtnLoadAll.Size = new System.Drawing.Size(110, 23);
        BtnLoadAll.TabIndex = 8;
        BtnLoadAll.Text = "全データを読込";
        BtnLoadAll.UseVisualStyleBackColor = true;
        BtnLoadAll.Click += BtnLoadAll_Click;
        // 
        // BtnPropertyFolder
        // 
        BtnPropertyFolder.Location = new System.Drawing.Point(8, 170);
        BtnPropertyFolder.Name = "BtnPropertyFolder";
        BtnPropertyFolder.Size = new System.Drawing.Size(322, 26);
        BtnPropertyFolder.TabIndex = 9;
        BtnPropertyFolder.Text = "プロパティフォルダを開く";
        BtnPropertyFolder.UseVisualStyleBackColor = true;
        BtnPropertyFolder.Click += BtnPropertyFolder_Click;
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new System.Drawing.Point(12, 40);
        label1.Name = "label1";
        label1.Size = new System.Drawing.Size(59, 15);
        label1.TabIndex = 23;
        label1.Text = "Language";
        // 
        // GrpSimWork
        // 
        GrpSimWork.Controls.Add(LblSimWorkSizeCaption);
        GrpSimWork.Controls.Add(LblSimWorkSize);
        GrpSimWork.Controls.Add(BtnOpenSimFolder);
        GrpSimWork.Controls.Add(BtnSimWorkClear);
        GrpSimWork.Location = new System.Drawing.Point(361, 239);
        GrpSimWork.Name = "GrpSimWork";
        GrpSimWork.Size = new System.Drawing.Size(338, 91);
        GrpSimWork.TabIndex = 12;
        GrpSimWork.TabStop = false;
        GrpSimWork.Text = "SIMワークフォルダ";
        // 
        // LblSimWorkSizeCaption
        // 
        LblSimWorkSizeCaption.AutoSize = true;
        LblSimWorkSizeCaption.Location = new System.Drawing.Point(8, 22);
        LblSimWorkSizeCaption.Name = "LblSimWorkSizeCaption";
        LblSimWorkSizeCaption.Size = new System.Drawing.Size(59, 15);
        LblSimWorkSizeCaption.TabIndex = 0;
        LblSimWorkSizeCaption.Text = "使用サイズ";
        // 
        // LblSimWorkSize
        // 
        LblSimWorkSize.AutoSize = true;
        LblSimWorkSize.Location = new System.Drawing.Point(90, 22);
        LblSimWorkSize.Name = "LblSimWorkSize";
        LblSimWorkSize.Size = new System.Drawing.Size(43, 15);
        LblSimWorkSize.TabIndex = 1;
        LblSimWorkSize.Text = "0.0 MB";
        // 
        // BtnOpenSimFolder
        // 
        BtnOpenSimFolder.Location = new System.Drawing.Point(8, 48);
        BtnOpenSimFolder.Name = "BtnOpenSimFolder";
        BtnOpenSimFolder.Size = new System.Drawing.Size(155, 23);
        BtnOpenSimFolder.TabIndex = 2;
        BtnOpenSimFolder.Text = "フォルダを開く";
        BtnOpenSimFolder.UseVisualStyleBackColor = true;
        BtnOpenSimFolder.Click += BtnOpenSimFolder_Click;
        // 
        // BtnSimWorkClear
        // 
        BtnSimWorkClear.Location = new System.Drawing.Point(171, 48);
        BtnSimWorkClear.Name = "BtnSimWorkClear";
        BtnSimWorkClear.Size = new System.Drawing.Size(155, 23);
        BtnSimWorkClear.TabIndex = 3;
        BtnSimWorkClear.Text = "中身を削除";
        BtnSimWorkClear.UseVisualStyleBackColor = true;
        BtnSimWorkClear.Click += BtnSimWorkClear_Click;
        // 
        // ConfigForm
        // 
        AcceptButton = BtnOk;
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = BtnCancel;
        ClientSize = new System.Drawing.Size(711, 475);
        Controls.Add(label1);
        Controls.Add(LblPVListPlotInterval);
        Controls.Add(NudPVListPlotInterval);
        Controls.Add(LblPVListPlotIntervalHint);
        Controls.Add(LblPVListVectorLength);
        Controls.Add(NudPVListVectorLength);
        Controls.Add(LblPVListVectorLengthHint);
        Controls.Add(ChkSimAutoSelectAll);
        Controls.Add(ChkConfirmCAMPropertyBeforeGenerate);
        Controls.Add(ChkCAMDebugInfo);
        Controls.Add(LblLang);
        Controls.Add(CmboxLang);
        Controls.Add(GrpPropertyMgmt);
        Controls.Add(GrpSimWork);
        Controls.Add(BtnOk);
        Controls.Add(BtnCancel);
        Font = new System.Drawing.Font("Yu Gothic UI", 9F);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ConfigForm";
        StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        Text = "IxneRa 設定";
        ((System.ComponentModel.ISupportInitialize)NudPVListPlotInterval).EndInit();
        ((System.ComponentModel.ISupportInitialize)NudPVListVectorLength).EndInit();
        GrpPropertyMgmt.ResumeLayout(false);
        GrpPropertyMgmt.PerformLayout();
        GrpSimWork.ResumeLayout(false);
        GrpSimWork.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }
}
