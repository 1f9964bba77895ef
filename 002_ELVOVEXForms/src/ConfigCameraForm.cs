/*
 * A modal settings dialog that edits a shared ElvovexConfig for camera frame capture, video
 * encoding with ffmpeg, bounding-box tracking of one named document object, and a text overlay.
 * The constructor builds the controls, fills the display-mode list, copies config values into the
 * controls, applies localized captions, then sets which controls are enabled. OK checks that at
 * least one camera is ticked, writes every control back into the config through ApplyAndSave and
 * saves it to the registry; Cancel closes without writing. The bounding-box target is committed
 * only by PickBBoxObject_Click, which renames objects in the active Rhino document while this
 * dialog is hidden.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ELVOVEX.Libs;

namespace ELVOVEX.Forms
{
    /// <summary>
    /// カメラ/動画キャプチャ設定フォーム。
    /// </summary>
    public class ConfigCameraForm : Form
    {
        // ===================== Win32 =====================

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        // ===================== Designer fields =====================

        private Label _lblFramesFolder;
        /// <summary>
        /// Folder paths are trimmed on save; the Open button creates a missing folder before
        /// showing it.
        /// </summary>
        private TextBox _txtFramesFolder;
        private Button _btnFramesBrowse;
        private Button _btnFramesOpen;
        private Label _lblMovieFolder;
        private TextBox _txtMovieFolder;
        private Button _btnMovieBrowse;
        private Button _btnMovieOpen;
        private Label _lblFps;
        /// <summary>
        /// The designer limits this spinner to 1–60, and SetNud clamps loaded values into that
        /// range.
        /// </summary>
        private NumericUpDown _nudFps;
        private Label _lblWidth;
        /// <summary>
        /// Width and height both accept 16–8192 pixels.
        /// </summary>
        private NumericUpDown _nudWidth;
        private Label _lblHeight;
        private NumericUpDown _nudHeight;
        private Label _lblLens;
        /// <summary>
        /// Lens length accepts 1–1000 with one decimal place; the config stores it as a double.
        /// </summary>
        private NumericUpDown _nudLens;
        private Label _lblOffsetBack;
        /// <summary>
        /// The back offset accepts -100000 to 100000 with one decimal place, so negative values are
        /// allowed.
        /// </summary>
        private NumericUpDown _nudOffsetBack;
        private RadioButton _rbModeDisplay;
        /// <summary>
        /// This radio button is disabled in SetResourceStringToForm, so the user cannot select it.
        /// </summary>
        private RadioButton _rbModeRender;
        private Label _lblDisplayMode;
        /// <summary>
        /// The combo's free text, not its selected index, is stored, and each text change reruns
        /// UpdateModeEnabled.
        /// </summary>
        private ComboBox _cbxDisplayMode;
        private Label _lblRaytracePasses;
        private NumericUpDown _nudRaytracePasses;
        private Label _lblStartMCode;
        /// <summary>
        /// The start and stop M-code spinners both accept -1 through 9999.
        /// </summary>
        private NumericUpDown _nudStartMCode;
        private Label _lblStopMCode;
        private NumericUpDown _nudStopMCode;
        private Label _lblFfmpegPath;
        private TextBox _txtFfmpegPath;
        private Button _btnFfmpegBrowse;
        private Button _btnFfmpegValidate;
        private Label _lblContainer;
        /// <summary>
        /// Preset with five container names, but the user can also type any value; ApplyAndSave
        /// strips a leading dot.
        /// </summary>
        private ComboBox _cbxContainer;
        private Label _lblFilePrefix;
        private TextBox _txtFilePrefix;
        private Label _lblStartIndex;
        private NumericUpDown _nudStartIndex;
        private CheckBox _chkOpenFolderAfter;
        private Button _btnResetDefaults;
        private Button _btnOk;
        private Button _btnCancel;
        /// <summary>
        /// BtnOk_Click refuses to close while both this box and ChkPersCamera are unchecked.
        /// </summary>
        private CheckBox ChkToolCamera;
        private CheckBox ChkPersCamera;

        // ---- バウンディングボックス (仮想物体検出) ----
        private CheckBox ChkBBoxTrack;
        private Button _btnPickBBoxObject;
        private Label _lblBBoxObjectName;
        /// <summary>
        /// Holds the name the user is typing; only a successful pick copies it into
        /// _bboxObjectName, which is the value that gets saved.
        /// </summary>
        private TextBox _txtBBoxObjectName;
        private CheckBox ChkBBoxDraw;
        private Button _btnBBoxColor;
        /// <summary>
        /// The panel's BackColor is the only storage for the chosen box color; the text swatch
        /// works the same way.
        /// </summary>
        private Panel _swatchBBoxColor;
        private Label _lblBBoxLineWidth;
        private NumericUpDown _nudBBoxLineWidth;

        // ---- 文字情報 (Text Info) ----
        private CheckBox ChkTextInfo;
        private Label _lblTextHeight;
        private NumericUpDown _nudTextHeight;
        private Button _btnTextColor;
        private Panel _swatchTextColor;

        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private GroupBox groupBox4;
        private GroupBox groupBox5;
        private GroupBox groupBox6;

        private System.ComponentModel.IContainer components = null;

        // ===================== State =====================

        private readonly ElvovexConfig _config;
        private readonly ToolTip _toolTip = new ToolTip();
        /// <summary>
        /// The committed target name, set from the config and by a completed pick; it is used to
        /// restore the text box when the user declines a rename.
        /// </summary>
        private string _bboxObjectName = "";

        /// <summary>
        /// One or more ASCII letters, digits, underscores, dots or hyphens: "part_01.A" passes,
        /// while "part 1" fails on the space.
        /// </summary>
        private static readonly Regex BBoxNamePattern = new Regex("^[A-Za-z0-9_.\\-]+$", RegexOptions.Compiled);

        // ===================== Constructor =====================

        public ConfigCameraForm(ElvovexConfig config)
        {
            // Rejecting null here keeps every later _config access in the form free of null
            // checks.
            _config = config ?? throw new ArgumentNullException(nameof(config));

            InitializeComponent();
            // The display-mode list is filled before DataToForm so the stored mode name is set on
            // a combo that already has its items.
            PopulateDisplayModes(_cbxDisplayMode);
            DataToForm(_config);
            // Captions are applied after the data load; this step also disables the Render radio
            // button, so UpdateModeEnabled runs again afterwards.
            SetResourceStringToForm();
            UpdateModeEnabled();
        }

        // ===================== Data ⇔ Form =====================

        private void DataToForm(ElvovexConfig c)
        {
            // Copies every config value into its control; numbers go through SetNud so that
            // out-of-range stored values cannot throw.
            ChkToolCamera.Checked = c.CamToolCameraEnabled;
            ChkPersCamera.Checked = c.CamPersCameraEnabled;
            _txtFramesFolder.Text = c.CamFramesFolder;
            _txtMovieFolder.Text = c.CamMovieFolder;

            SetNud(_nudFps, c.CamFps);
            SetNud(_nudWidth, c.CamWidth);
            SetNud(_nudHeight, c.CamHeight);
            SetNud(_nudLens, (decimal)c.CamLensMm);
            SetNud(_nudOffsetBack, (decimal)c.CamOffsetBack);

            // The form always opens in Display mode, whatever CamCaptureMode holds.
            _rbModeRender.Checked = false;
            _rbModeDisplay.Checked = true;

            // Setting Text instead of SelectedItem lets a stored name that is not in the list
            // still appear.
            _cbxDisplayMode.Text = c.CamDisplayModeName;
            SetNud(_nudRaytracePasses, c.CamRaytracePasses);

            SetNud(_nudStartMCode, c.CamStartMCode);
            SetNud(_nudStopMCode, c.CamStopMCode);

            _txtFfmpegPath.Text = c.FfmpegPath;
            _cbxContainer.Text = c.CamVideoContainer;
            _txtFilePrefix.Text = c.CamFileNamePrefix;
            SetNud(_nudStartIndex, c.CamFrameStartIndex);
            _chkOpenFolderAfter.Checked = c.CamOpenFolderAfter;

            ChkBBoxTrack.Checked = c.CamBBoxTrackEnabled;
            ChkBBoxDraw.Checked = c.CamBBoxDrawEnabled;
            // A null name from the config becomes empty, so later comparisons and saves never see
            // null.
            _bboxObjectName = c.CamBBoxObjectName ?? "";
            _txtBBoxObjectName.Text = _bboxObjectName;
            // Color.FromArgb on the packed int keeps the alpha channel, and ToArgb in ApplyAndSave
            // produces the same int again.
            _swatchBBoxColor.BackColor = Color.FromArgb(c.CamBBoxColorArgb);
            SetNud(_nudBBoxLineWidth, c.CamBBoxLineWidth);

            ChkTextInfo.Checked = c.CamTextInfoEnabled;
            SetNud(_nudTextHeight, c.CamTextHeight);
            _swatchTextColor.BackColor = Color.FromArgb(c.CamTextColorArgb);
            // The enable states are recalculated explicitly, because the CheckedChanged handlers
            // run only when a value actually changes.
            UpdateBBoxEnabled();
            UpdateTextInfoEnabled();
            UpdateModeEnabled();
        }

        /// <summary>
        /// Clamps into the spinner's range before assignment, since setting NumericUpDown.Value
        /// outside it throws; for example, a stored fps of 120 becomes 60 and 0 becomes 1.
        /// </summary>
        private static void SetNud(NumericUpDown n, decimal v)
        {
            n.Value = Math.Min(n.Maximum, Math.Max(n.Minimum, v));
        }

        /// <summary>
        /// Writes each control into _config and then saves; it is public, so a caller can save
        /// without going through BtnOk_Click, which skips the camera check.
        /// </summary>
        public void ApplyAndSave()
        {
            _config.CamToolCameraEnabled = ChkToolCamera.Checked;
            _config.CamPersCameraEnabled = ChkPersCamera.Checked;
            _config.CamFramesFolder = _txtFramesFolder.Text.Trim();
            _config.CamMovieFolder = _txtMovieFolder.Text.Trim();

            _config.CamFps = (int)_nudFps.Value;
            _config.CamWidth = (int)_nudWidth.Value;
            _config.CamHeight = (int)_nudHeight.Value;
            _config.CamLensMm = (double)_nudLens.Value;
            _config.CamOffsetBack = (double)_nudOffsetBack.Value;

            // With Render disabled and DataToForm selecting Display, this evaluates to "Display"
            // unless the Render button is checked in code.
            _config.CamCaptureMode = _rbModeRender.Checked ? "Render" : "Display";
            _config.CamDisplayModeName = _cbxDisplayMode.Text.Trim();
            _config.CamRaytracePasses = (int)_nudRaytracePasses.Value;

            _config.CamStartMCode = (int)_nudStartMCode.Value;
            _config.CamStopMCode = (int)_nudStopMCode.Value;

            _config.FfmpegPath = _txtFfmpegPath.Text.Trim();
            // 「mp4」「.mp4」いずれでも受け付け、内部表現は拡張子なし。
            _config.CamVideoContainer = (_cbxContainer.Text ?? "mp4").Trim().TrimStart('.');
            // Unlike the folder paths, the prefix is stored untrimmed, so leading and trailing
            // spaces are kept.
            _config.CamFileNamePrefix = _txtFilePrefix.Text;
            _config.CamFrameStartIndex = (int)_nudStartIndex.Value;
            _config.CamOpenFolderAfter = _chkOpenFolderAfter.Checked;

            _config.CamBBoxTrackEnabled = ChkBBoxTrack.Checked;
            _config.CamBBoxDrawEnabled = ChkBBoxDraw.Checked;
            // Saves the committed pick rather than the text box, so a name that was typed but
            // never picked is dropped.
            _config.CamBBoxObjectName = _bboxObjectName ?? "";
            // ToArgb packs alpha, red, green and blue into one int, the same format DataToForm
            // reads back.
            _config.CamBBoxColorArgb = _swatchBBoxColor.BackColor.ToArgb();
            _config.CamBBoxLineWidth = (int)_nudBBoxLineWidth.Value;

            _config.CamTextInfoEnabled = ChkTextInfo.Checked;
            _config.CamTextHeight = (int)_nudTextHeight.Value;
            _config.CamTextColorArgb = _swatchTextColor.BackColor.ToArgb();

            // Persisting happens only after every field has been assigned, so the registry
            // receives one complete set of values.
            _config.SaveToRegistry();
        }

        // ===================== Localisation =====================

        private void SetResourceStringToForm()
        {
            // Replaces the designer's built-in Japanese captions with the resource strings for the
            // current UI language.
            Text = CamPropRes.CamCfgTitle;

            ChkToolCamera.Text = CamPropRes.CamCfgToolCamera;
            ChkPersCamera.Text = CamPropRes.CamCfgPersCamera;

            groupBox1.Text = CamPropRes.CamCfgGrpFolders;
            _lblFramesFolder.Text = CamPropRes.CamCfgFramesFolder;
            _lblMovieFolder.Text = CamPropRes.CamCfgMovieFolder;

            groupBox2.Text = CamPropRes.CamCfgGrpImage;
            _lblFps.Text = CamPropRes.CamCfgFps;
            _lblWidth.Text = CamPropRes.CamCfgWidth;
            _lblHeight.Text = CamPropRes.CamCfgHeight;
            _lblLens.Text = CamPropRes.CamCfgLens;
            _lblOffsetBack.Text = CamPropRes.CamCfgOffsetBack;

            groupBox3.Text = CamPropRes.CamCfgGrpCapture;
            _rbModeDisplay.Text = CamPropRes.CamCfgModeDisplay;
            _rbModeRender.Text = CamPropRes.CamCfgModeRender;
            // Render (本番レンダリング) は未対応のため選択不可にしておく。
            _rbModeRender.Enabled = false;
            _toolTip.SetToolTip(_rbModeRender, CamPropRes.CamCfgModeRenderDisabled);
            _lblDisplayMode.Text = CamPropRes.CamCfgDisplayModeName;
            _lblRaytracePasses.Text = CamPropRes.CamCfgRaytracePasses;
            // Raytraced モードが選ばれたときだけ使うパスごとのレイトレース数。
            _toolTip.SetToolTip(_nudRaytracePasses, CamPropRes.CamCfgRaytracePassesTip);
            _toolTip.SetToolTip(_lblRaytracePasses, CamPropRes.CamCfgRaytracePassesTip);

            groupBox4.Text = CamPropRes.CamCfgGrpTrigger;
            _lblStartMCode.Text = CamPropRes.CamCfgStartMCode;
            _lblStopMCode.Text = CamPropRes.CamCfgStopMCode;
            _toolTip.SetToolTip(_lblStartMCode, CamPropRes.CamCfgStartMCodeTip);
            _toolTip.SetToolTip(_nudStartMCode, CamPropRes.CamCfgStartMCodeTip);
            _toolTip.SetToolTip(_lblStopMCode, CamPropRes.CamCfgStopMCodeTip);
            _toolTip.SetToolTip(_nudStopMCode, CamPropRes.CamCfgStopMCodeTip);

            groupBox5.Text = CamPropRes.CamCfgGrpVideo;
            _lblFfmpegPath.Text = CamPropRes.CamCfgFfmpegPath;
            _btnFfmpegValidate.Text = CamPropRes.CamCfgValidate;
            _lblContainer.Text = CamPropRes.CamCfgContainer;
            _lblFilePrefix.Text = CamPropRes.CamCfgFilePrefix;
            _lblStartIndex.Text = CamPropRes.CamCfgStartIndex;
            _chkOpenFolderAfter.Text = CamPropRes.CamCfgOpenFolderAfter;

            _btnFramesBrowse.Text = CamPropRes.CamCfgBrowse;
            _btnMovieBrowse.Text = CamPropRes.CamCfgBrowse;
            _btnFfmpegBrowse.Text = CamPropRes.CamCfgBrowse;
            _btnFramesOpen.Text = CamPropRes.CamCfgOpenFolder;
            _btnMovieOpen.Text = CamPropRes.CamCfgOpenFolder;

            _btnResetDefaults.Text = CamPropRes.CamCfgResetDefaults;
            _btnOk.Text = CamPropRes.CommonOk;
            _btnCancel.Text = CamPropRes.CommonCancel;

            groupBox6.Text = CamPropRes.CamCfgGrpBBox;
            ChkBBoxTrack.Text = CamPropRes.CamCfgBBoxTrack;
            _lblBBoxObjectName.Text = CamPropRes.CamCfgBBoxObjectNameCaption;
            _btnPickBBoxObject.Text = CamPropRes.CamCfgPickBBoxObject;
            ChkBBoxDraw.Text = CamPropRes.CamCfgBBoxDraw;
            _btnBBoxColor.Text = CamPropRes.CamCfgBBoxColor;
            _lblBBoxLineWidth.Text = CamPropRes.CamCfgBBoxLineWidth;
            _toolTip.SetToolTip(ChkBBoxTrack, CamPropRes.CamCfgBBoxTrackTip);
            _toolTip.SetToolTip(ChkBBoxDraw, CamPropRes.CamCfgBBoxDrawTip);

            ChkTextInfo.Text = CamPropRes.CamCfgTextInfo;
            _lblTextHeight.Text = CamPropRes.CamCfgTextHeight;
            _btnTextColor.Text = CamPropRes.CamCfgTextColor;
            _toolTip.SetToolTip(ChkTextInfo, CamPropRes.CamCfgTextInfoTip);
        }

        private void UpdateBBoxEnabled()
        {
            // Only the draw checkbox controls these four controls; ChkBBoxTrack has no effect on
            // enable state.
            bool on = ChkBBoxDraw.Checked;
            _btnBBoxColor.Enabled = on;
            _swatchBBoxColor.Enabled = on;
            _lblBBoxLineWidth.Enabled = on;
            _nudBBoxLineWidth.Enabled = on;
        }

        private void UpdateTextInfoEnabled()
        {
            // Height, color button and swatch follow the text-info checkbox, the same pattern used
            // for the box drawing controls.
            bool on = ChkTextInfo.Checked;
            _lblTextHeight.Enabled = on;
            _nudTextHeight.Enabled = on;
            _btnTextColor.Enabled = on;
            _swatchTextColor.Enabled = on;
        }

        private void UpdateModeEnabled()
        {
            bool disp = _rbModeDisplay.Checked;
            _cbxDisplayMode.Enabled = disp;
            // パスごとのレイトレース数は、Raytraced モードが選ばれているときだけ使う。
            bool rt = disp && string.Equals(_cbxDisplayMode.Text?.Trim(), "Raytraced", StringComparison.OrdinalIgnoreCase);
            // Example: with Display checked, the text " raytraced " is trimmed and compared
            // ignoring case, so it matches and both controls are enabled; with "Shaded" they are
            // disabled.
            _lblRaytracePasses.Enabled = _nudRaytracePasses.Enabled = rt;
        }

        // ===================== Display modes =====================

        private static void PopulateDisplayModes(ComboBox cbx)
        {
            try
            {
                // Adds the English name of every display mode Rhino reports; any exception is
                // swallowed and handled by the fallback below.
                var modes = Rhino.Display.DisplayModeDescription.GetDisplayModes();
                foreach (var m in modes)
                    cbx.Items.Add(m.EnglishName);
            }
            catch
            {
                // 取得失敗時は抜粋へフォールバック
            }

            // The six-name fallback is used both when the lookup throws and when it returns no
            // modes.
            if (cbx.Items.Count == 0)
                cbx.Items.AddRange(new object[]
                {
                    "Rendered", "Shaded", "Arctic", "Ghosted", "Wireframe", "Raytraced"
                });
        }

        /// <summary>
        /// Fires for both checking and unchecking, so one handler covers switching between the two
        /// radio buttons.
        /// </summary>
        private void RbModeDisplay_CheckedChanged(object sender, EventArgs e) => UpdateModeEnabled();

        private void CbxDisplayMode_TextChanged(object sender, EventArgs e) => UpdateModeEnabled();

        private void BtnResetDefaults_Click(object sender, EventArgs e)
        {
            // Clears only the bounding-box target name in the form; object names already assigned
            // in the document are left unchanged.
            _bboxObjectName = "";
            _txtBBoxObjectName.Text = "";
        }

        private void ChkBBoxDraw_CheckedChanged(object sender, EventArgs e) => UpdateBBoxEnabled();

        private void ChkTextInfo_CheckedChanged(object sender, EventArgs e) => UpdateTextInfoEnabled();

        private void BtnBBoxColor_Click(object sender, EventArgs e)
        {
            // The dialog opens on the swatch's current color; if the user cancels, the swatch
            // keeps its old color.
            using var dlg = new ColorDialog() { Color = _swatchBBoxColor.BackColor, FullOpen = true };
            if (dlg.ShowDialog(this) == DialogResult.OK)
                _swatchBBoxColor.BackColor = dlg.Color;
        }

        private void BtnTextColor_Click(object sender, EventArgs e)
        {
            using var dlg = new ColorDialog() { Color = _swatchTextColor.BackColor, FullOpen = true };
            if (dlg.ShowDialog(this) == DialogResult.OK)
                _swatchTextColor.BackColor = dlg.Color;
        }

        private void PickBBoxObject_Click(object sender, EventArgs e)
        {
            // Picking needs an open document; without one, the user gets a warning and nothing
            // changes.
            var doc = Rhino.RhinoDoc.ActiveDoc;
            if (doc == null)
            {
                MessageBox.Show(this, CamPropRes.CamCfgBBoxNoDoc, CamPropRes.CamCfgTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The name is validated before picking, so an empty or invalid name never starts the
            // selection prompt.
            string name = _txtBBoxObjectName.Text.Trim();
            if (name.Length == 0)
            {
                // 対象名を先に入力させる。未入力なら選択モードにも入らない。
                MessageBox.Show(this, CamPropRes.CamCfgBBoxNameRequired, CamPropRes.CamCfgTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                _txtBBoxObjectName.Focus();
                return;
            }
            // Names with spaces or other characters outside the pattern are rejected here, before
            // any object is renamed.
            if (!BBoxNamePattern.IsMatch(name))
            {
                MessageBox.Show(this, CamPropRes.CamCfgBBoxNameInvalid, CamPropRes.CamCfgTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                _txtBBoxObjectName.Focus();
                return;
            }

            // This modal dialog has disabled Rhino's main window, so the code hides the dialog and
            // re-enables the main window so the user can pick in the viewport.
            var mainWin = Rhino.RhinoApp.MainWindowHandle();

            Rhino.DocObjects.ObjRef objref = null;
            // Both changes are undone in the finally block, so the dialog comes back even if
            // PickOne throws.
            Visible = false;
            EnableWindow(mainWin, true);
            try
            {
                objref = RhUtils.PickOne(doc,
                                         CamPropRes.CamCfgBBoxPickMsg,
                                         Rhino.DocObjects.ObjectType.AnyObject,
                                         true);
            }
            finally
            {
                // The main window is disabled again before the dialog reappears, which restores
                // the modal state.
                EnableWindow(mainWin, false);
                Visible = true;
                Activate();
            }

            // A null result from PickOne or from Object() ends the pick silently, without renaming
            // any objects.
            if (objref == null) return;
            var ro = objref.Object();
            if (ro == null) return;

            // Collects other objects that already carry the requested name; the picked object is
            // excluded, so picking it again causes no prompt.
            var dups = RhUtils.GetObjectsByName(doc, name).Where(o => o.Id != objref.ObjectId).ToList();
            if (dups.Count > 0)
            {
                // 同じ対象名の付いたオブジェクトが既に存在する。
                // 今回選んだオブジェクトを残し、他のオブジェクトの名前を空にする。
                var res = MessageBox.Show(this, CamPropRes.CamCfgBBoxNameDupConfirm, CamPropRes.CamCfgTitle,
                                          MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (res != DialogResult.Yes)
                {
                    // 対象名は変えない。入力済みの欄は元に戻す。
                    _txtBBoxObjectName.Text = _bboxObjectName;
                    return;
                }
                // After the user confirms, the other objects' names are cleared, so afterwards
                // only the picked object holds the name.
                RhUtils.SetObjectsName(doc, dups.ToArray(), "");
            }

            // オブジェクトへ設定した名前と、入力欄の対象名を必ず一致させる。
            RhUtils.SetObjectName(doc, ro, name);
            // The backing field and the text box are both set to the name just written to the
            // object, so what is saved matches the document.
            _bboxObjectName = name;
            _txtBBoxObjectName.Text = name;
        }

        // ---- File Browse ----

        private void BtnOk_Click(object sender, EventArgs e)
        {
            // At least one camera must be enabled; otherwise the dialog stays open and nothing is
            // saved.
            if (!ChkToolCamera.Checked && !ChkPersCamera.Checked)
            {
                MessageBox.Show(this, CamPropRes.CamCfgNeedOneCamera, CamPropRes.CamCfgTitle,
                                MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The dialog saves before setting DialogResult, so a caller that sees OK can rely on
            // the config already being updated.
            ApplyAndSave();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void FramesBrowse_Click(object sender, EventArgs e) => BrowseFolder(_txtFramesFolder);
        private void MovieBrowse_Click(object sender, EventArgs e) => BrowseFolder(_txtMovieFolder);
        private void FramesOpen_Click(object sender, EventArgs e) => OpenFolder(_txtFramesFolder.Text);
        private void MovieOpen_Click(object sender, EventArgs e) => OpenFolder(_txtMovieFolder.Text);

        /// <summary>
        /// The current path is preselected only when it exists; otherwise the dialog opens at its
        /// default location.
        /// </summary>
        private void BrowseFolder(TextBox target)
        {
            using var dlg = new FolderBrowserDialog();
            if (Directory.Exists(target.Text))
                dlg.SelectedPath = target.Text;
            if (dlg.ShowDialog(this) == DialogResult.OK)
                target.Text = dlg.SelectedPath;
        }

        /// <summary>
        /// A blank path does nothing; a missing folder is created and then opened in Explorer, and
        /// any failure is ignored.
        /// </summary>
        private static void OpenFolder(string folder)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(folder)) return;
                if (!Directory.Exists(folder))
                    Directory.CreateDirectory(folder);
                var psi = new ProcessStartInfo("explorer.exe");
                // ArgumentList passes the path as one argument, so paths with spaces need no
                // manual quoting.
                psi.ArgumentList.Add(folder);
                Process.Start(psi);
            }
            catch
            {
                // 起動失敗は無視 (フォーム表示を止めない)
            }
        }

        private void FfmpegBrowse_Click(object sender, EventArgs e)
        {
            // The filter lists ffmpeg executables first, then any .exe, then all files; an
            // existing path is preselected.
            using var dlg = new OpenFileDialog()
            {
                Filter = "ffmpeg (ffmpeg*.exe)|ffmpeg*.exe|exe (*.exe)|*.exe|All (*.*)|*.*"
            };
            if (File.Exists(_txtFfmpegPath.Text))
                dlg.FileName = _txtFfmpegPath.Text;
            if (dlg.ShowDialog(this) == DialogResult.OK)
                _txtFfmpegPath.Text = dlg.FileName;
        }

        private void BtnFfmpegValidate_Click(object sender, EventArgs e)
        {
            // The path is run only if it names an existing file; otherwise, the missing warning
            // appears without starting a process.
            string path = _txtFfmpegPath.Text.Trim();
            string? version = null;
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                version = TryFfmpegVersion(path);

            if (version != null)
                MessageBox.Show(this, string.Format(CamPropRes.CamCfgFfmpegOk, version),
                                CamPropRes.CamCfgTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show(this, CamPropRes.CamCfgFfmpegMissing,
                                CamPropRes.CamCfgTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Runs the executable with -version and returns the first stdout line, the file name if
        /// that line is empty, or null when starting or reading fails.
        /// </summary>
        private static string? TryFfmpegVersion(string ffmpegPath)
        {
            try
            {
                var psi = new ProcessStartInfo(ffmpegPath, "-version")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                using var proc = Process.Start(psi);
                if (proc == null) return null;
                // Only the first line is read, which is enough for a version banner.
                string line = proc.StandardOutput.ReadLine() ?? "";
                // The wait is capped at 3000 ms and its result is not checked, so a slow process
                // does not block the dialog longer than that.
                proc.WaitForExit(3000);
                return string.IsNullOrEmpty(line) ? Path.GetFileName(ffmpegPath) : line;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Disposes the components container when it exists, then lets the Form base class dispose
        /// the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード
        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            _lblFramesFolder = new System.Windows.Forms.Label();
            _txtFramesFolder = new System.Windows.Forms.TextBox();
            _btnFramesBrowse = new System.Windows.Forms.Button();
            _btnFramesOpen = new System.Windows.Forms.Button();
            _lblMovieFolder = new System.Windows.Forms.Label();
            _txtMovieFolder = new System.Windows.Forms.TextBox();
            _btnMovieBrowse = new System.Windows.Forms.Button();
            _btnMovieOpen = new System.Windows.Forms.Button();
            _lblFps = new System.Windows.Forms.Label();
            _nudFps = new System.Windows.Forms.NumericUpDown();
            _lblWidth = new System.Windows.Forms.Label();
            _nudWidth = new System.Windows.Forms.NumericUpDown();
            _lblHeight = new System.Windows.Forms.Label();
            _nudHeight = new System.Windows.Forms.NumericUpDown();
            _lblLens = new System.Windows.Forms.Label();
            _nudLens = new System.Windows.Forms.NumericUpDown();
            _lblOffsetBack = new System.Windows.Forms.Label();
            _nudOffsetBack = new System.Windows.Forms.NumericUpDown();
            _rbModeDisplay = new System.Windows.Forms.RadioButton();
            _rbModeRender = new System.Windows.Forms.RadioButton();
            _lblDisplayMode = new System.Windows.Forms.Label();
            _cbxDisplayMode = new System.Windows.Forms.ComboBox();
            _lblRaytracePasses = new System.Windows.Forms.Label();
            _nudRaytracePasses = new System.Windows.Forms.NumericUpDown();
            _lblStartMCode = new System.Windows.Forms.Label();
            _nudStartMCode = new System.Windows.Forms.NumericUpDown();
            _lblStopMCode = new System.Windows.Forms.Label();
            _nudStopMCode = new System.Windows.Forms.NumericUpDown();
            _lblFfmpegPath = new System.Windows.Forms.Label();
            _txtFfmpegPath = new System.Windows.Forms.TextBox();
            _btnFfmpegBrowse = new System.Windows.Forms.Button();
            _btnFfmpegValidate = new System.Windows.Forms.Button();
            _lblContainer = new System.Windows.Forms.Label();
            _cbxContainer = new System.Windows.Forms.ComboBox();
            _lblFilePrefix = new System.Windows.Forms.Label();
            _txtFilePrefix = new System.Windows.Forms.TextBox();
            _lblStartIndex = new System.Windows.Forms.Label();
            _nudStartIndex = new System.Windows.Forms.NumericUpDown();
            _chkOpenFolderAfter = new System.Windows.Forms.CheckBox();
            _btnResetDefaults = new System.Windows.Forms.Button();
            _btnOk = new System.Windows.Forms.Button();
            _btnCancel = new System.Windows.Forms.Button();
            ChkToolCamera = new System.Windows.Forms.CheckBox();
            ChkPersCamera = new System.Windows.Forms.CheckBox();
            ChkBBoxTrack = new System.Windows.Forms.CheckBox();
            _btnPickBBoxObject = new System.Windows.Forms.Button();
            _lblBBoxObjectName = new System.Windows.Forms.Label();
            _txtBBoxObjectName = new System.Windows.Forms.TextBox();
            ChkBBoxDraw = new System.Windows.Forms.CheckBox();
            _btnBBoxColor = new System.Windows.Forms.Button();
            _swatchBBoxColor = new System.Windows.Forms.Panel();
            _lblBBoxLineWidth = new System.Windows.Forms.Label();
            _nudBBoxLineWidth = new System.Windows.Forms.NumericUpDown();
            ChkTextInfo = new System.Windows.Forms.CheckBox();
            _lblTextHeight = new System.Windows.Forms.Label();
            _nudTextHeight = new System.Windows.Forms.NumericUpDown();
            _btnTextColor = new System.Windows.Forms.Button();
            _swatchTextColor = new System.Windows.Forms.Panel();
            groupBox1 = new System.Windows.Forms.GroupBox();
            groupBox2 = new System.Windows.Forms.GroupBox();
            groupBox3 = new System.Windows.Forms.GroupBox();
            groupBox4 = new System.Windows.Forms.GroupBox();
            groupBox5 = new System.Windows.Forms.GroupBox();
            groupBox6 = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)_nudFps).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_nudWidth).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_nudHeight).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_nudLens).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_nudOffsetBack).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_nudRaytracePasses).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_nudStartMCode).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_nudStopMCode).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_nudStartIndex).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_nudBBoxLineWidth).BeginInit();
            ((System.ComponentModel.ISupportInitialize)_nudTextHeight).BeginInit();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox3.SuspendLayout();
            groupBox4.SuspendLayout();
            groupBox5.SuspendLayout();
            groupBox6.SuspendLayout();
            SuspendLayout();
            // 
            // _lblFramesFolder
            // 
            _lblFramesFolder.AutoSize = true;
            _lblFramesFolder.Location = new System.Drawing.Point(15, 23);
            _lblFramesFolder.Name = "_lblFramesFolder";
            _lblFramesFolder.Size = new System.Drawing.Size(90, 15);
            _lblFramesFolder.TabIndex = 0;
            _lblFramesFolder.Text = "連番画像フォルダ";
            // 
            // _txtFramesFolder
            // 
            _txtFramesFolder.Location = new System.Drawing.Point(183, 20);
            _txtFramesFolder.Name = "_txtFramesFolder";
            _txtFramesFolder.Size = new System.Drawing.Size(225, 23);
            _txtFramesFolder.TabIndex = 1;
            // 
            // _btnFramesBrowse
            // 
            _btnFramesBrowse.Location = new System.Drawing.Point(414, 19);
            _btnFramesBrowse.Name = "_btnFramesBrowse";
            _btnFramesBrowse.Size = new System.Drawing.Size(70, 25);
            _btnFramesBrowse.TabIndex = 2;
            _btnFramesBrowse.Text = "参照…";
            _btnFramesBrowse.UseVisualStyleBackColor = true;
            _btnFramesBrowse.Click += FramesBrowse_Click;
            // 
            // _btnFramesOpen
            // 
            _btnFramesOpen.Location = new System.Drawing.Point(490, 19);
            _btnFramesOpen.Name = "_btnFramesOpen";
            _btnFramesOpen.Size = new System.Drawing.Size(60, 25);
            _btnFramesOpen.TabIndex = 3;
            _btnFramesOpen.Text = "開く";
            _btnFramesOpen.UseVisualStyleBackColor = true;
            _btnFramesOpen.Click += FramesOpen_Click;
            // 
            // _lblMovieFolder
            // 
            _lblMovieFolder.AutoSize = true;
            _lblMovieFolder.Location = new System.Drawing.Point(15, 52);
            _lblMovieFolder.Name = "_lblMovieFolder";
            _lblMovieFolder.Size = new System.Drawing.Size(66, 15);
            _lblMovieFolder.TabIndex = 4;
            _lblMovieFolder.Text = "動画フォルダ";
            // 
            // _txtMovieFolder
            // 
            _txtMovieFolder.Location = new System.Drawing.Point(183, 49);
            _txtMovieFolder.Name = "_txtMovieFolder";
            _txtMovieFolder.Size = new System.Drawing.Size(225, 23);
            _txtMovieFolder.TabIndex = 5;
            // 
            // _btnMovieBrowse
            // 
            _btnMovieBrowse.Location = new System.Drawing.Point(414, 48);
            _btnMovieBrowse.Name = "_btnMovieBrowse";
            _btnMovieBrowse.Size = new System.Drawing.Size(70, 25);
            _btnMovieBrowse.TabIndex = 6;
            _btnMovieBrowse.Text = "参照…";
            _btnMovieBrowse.UseVisualStyleBackColor = true;
            _btnMovieBrowse.Click += MovieBrowse_Click;
            // 
            // _btnMovieOpen
            // 
            _btnMovieOpen.Location = new System.Drawing.Point(490, 48);
            _btnMovieOpen.Name = "_btnMovieOpen";
            _btnMovieOpen.Size = new System.Drawing.Size(60, 25);
            _btnMovieOpen.TabIndex = 7;
            _btnMovieOpen.Text = "開く";
            _btnMovieOpen.UseVisualStyleBackColor = true;
            _btnMovieOpen.Click += MovieOpen_Click;
            // 
            // _lblFps
            // 
            _lblFps.AutoSize = true;
            _lblFps.Location = new System.Drawing.Point(27, 19);
            _lblFps.Name = "_lblFps";
            _lblFps.Size = new System.Drawing.Size(93, 15);
            _lblFps.TabIndex = 0;
            _lblFps.Text = "フレームレート (fps)";
            // 
            // _nudFps
            // 
            _nudFps.Location = new System.Drawing.Point(195, 16);
            _nudFps.Maximum = new decimal(new int[] { 60, 0, 0, 0 });
            _nudFps.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            _nudFps.Name = "_nudFps";
            _nudFps.Size = new System.Drawing.Size(90, 23);
            _nudFps.TabIndex = 1;
            _nudFps.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // _lblWidth
            // 
            _lblWidth.AutoSize = true;
            _lblWidth.Location = new System.Drawing.Point(27, 48);
            _lblWidth.Name = "_lblWidth";
            _lblWidth.Size = new System.Drawing.Size(43, 15);
            _lblWidth.TabIndex = 2;
            _lblWidth.Text = "幅 (px)";
            // 
            // _nudWidth
            // 
            _nudWidth.Location = new System.Drawing.Point(195, 45);
            _nudWidth.Maximum = new decimal(new int[] { 8192, 0, 0, 0 });
            _nudWidth.Minimum = new decimal(new int[] { 16, 0, 0, 0 });
            _nudWidth.Name = "_nudWidth";
            _nudWidth.Size = new System.Drawing.Size(90, 23);
            _nudWidth.TabIndex = 3;
            _nudWidth.Value = new decimal(new int[] { 16, 0, 0, 0 });
            // 
            // _lblHeight
            // 
            _lblHeight.AutoSize = true;
            _lblHeight.Location = new System.Drawing.Point(27, 77);
            _lblHeight.Name = "_lblHeight";
            _lblHeight.Size = new System.Drawing.Size(51, 15);
            _lblHeight.TabIndex = 4;
            _lblHeight.Text = "高さ (px)";
            // 
            // _nudHeight
            // 
            _nudHeight.Location = new System.Drawing.Point(195, 74);
            _nudHeight.Maximum = new decimal(new int[] { 8192, 0, 0, 0 });
            _nudHeight.Minimum = new decimal(new int[] { 16, 0, 0, 0 });
            _nudHeight.Name = "_nudHeight";
            _nudHeight.Size = new System.Drawing.Size(90, 23);
            _nudHeight.TabIndex = 5;
            _nudHeight.Value = new decimal(new int[] { 16, 0, 0, 0 });
            // 
            // _lblLens
            // 
            _lblLens.AutoSize = true;
            _lblLens.Location = new System.Drawing.Point(27, 106);
            _lblLens.Name = "_lblLens";
            _lblLens.Size = new System.Drawing.Size(77, 15);
            _lblLens.TabIndex = 6;
            _lblLens.Text = "レンズ長 (mm)";
            // 
            // _nudLens
            // 
            _nudLens.DecimalPlaces = 1;
            _nudLens.Location = new System.Drawing.Point(195, 103);
            _nudLens.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            _nudLens.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            _nudLens.Name = "_nudLens";
            _nudLens.Size = new System.Drawing.Size(90, 23);
            _nudLens.TabIndex = 7;
            _nudLens.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // _lblOffsetBack
            // 
            _lblOffsetBack.AutoSize = true;
            _lblOffsetBack.Location = new System.Drawing.Point(27, 135);
            _lblOffsetBack.Name = "_lblOffsetBack";
            _lblOffsetBack.Size = new System.Drawing.Size(111, 15);
            _lblOffsetBack.TabIndex = 8;
            _lblOffsetBack.Text = "カメラ後退距離 (mm)";
            // 
            // _nudOffsetBack
            // 
            _nudOffsetBack.DecimalPlaces = 1;
            _nudOffsetBack.Location = new System.Drawing.Point(195, 132);
            _nudOffsetBack.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            _nudOffsetBack.Minimum = new decimal(new int[] { 100000, 0, 0, int.MinValue });
            _nudOffsetBack.Name = "_nudOffsetBack";
            _nudOffsetBack.Size = new System.Drawing.Size(90, 23);
            _nudOffsetBack.TabIndex = 9;
            // 
            // _rbModeDisplay
            // 
            _rbModeDisplay.AutoSize = true;
            _rbModeDisplay.Location = new System.Drawing.Point(27, 37);
            _rbModeDisplay.Name = "_rbModeDisplay";
            _rbModeDisplay.Size = new System.Drawing.Size(133, 19);
            _rbModeDisplay.TabIndex = 0;
            _rbModeDisplay.Text = "表示モード取込 (高速)";
            _rbModeDisplay.UseVisualStyleBackColor = true;
            _rbModeDisplay.CheckedChanged += RbModeDisplay_CheckedChanged;
            // 
            // _rbModeRender
            // 
            _rbModeRender.AutoSize = true;
            _rbModeRender.Location = new System.Drawing.Point(27, 62);
            _rbModeRender.Name = "_rbModeRender";
            _rbModeRender.Size = new System.Drawing.Size(137, 19);
            _rbModeRender.TabIndex = 1;
            _rbModeRender.Text = "本番レンダリング (低速)";
            _rbModeRender.UseVisualStyleBackColor = true;
            // 
            // _lblDisplayMode
            // 
            _lblDisplayMode.AutoSize = true;
            _lblDisplayMode.Location = new System.Drawing.Point(202, 28);
            _lblDisplayMode.Name = "_lblDisplayMode";
            _lblDisplayMode.Size = new System.Drawing.Size(56, 15);
            _lblDisplayMode.TabIndex = 2;
            _lblDisplayMode.Text = "表示モード";
            // 
            // _cbxDisplayMode
            // 
            _cbxDisplayMode.Location = new System.Drawing.Point(370, 25);
            _cbxDisplayMode.Name = "_cbxDisplayMode";
            _cbxDisplayMode.Size = new System.Drawing.Size(200, 23);
            _cbxDisplayMode.TabIndex = 3;
            _cbxDisplayMode.TextChanged += CbxDisplayMode_TextChanged;
            // 
            // _lblRaytracePasses
            // 
            _lblRaytracePasses.AutoSize = true;
            _lblRaytracePasses.Location = new System.Drawing.Point(202, 57);
            _lblRaytracePasses.Name = "_lblRaytracePasses";
            _lblRaytracePasses.Size = new System.Drawing.Size(101, 15);
            _lblRaytracePasses.TabIndex = 4;
            _lblRaytracePasses.Text = "パス数 (Raytraced)";
            // 
            // _nudRaytracePasses
            // 
            _nudRaytracePasses.Location = new System.Drawing.Point(370, 54);
            _nudRaytracePasses.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            _nudRaytracePasses.Name = "_nudRaytracePasses";
            _nudRaytracePasses.Size = new System.Drawing.Size(90, 23);
            _nudRaytracePasses.TabIndex = 5;
            // 
            // _lblStartMCode
            // 
            _lblStartMCode.AutoSize = true;
            _lblStartMCode.Location = new System.Drawing.Point(30, 19);
            _lblStartMCode.Name = "_lblStartMCode";
            _lblStartMCode.Size = new System.Drawing.Size(90, 15);
            _lblStartMCode.TabIndex = 0;
            _lblStartMCode.Text = "撮影開始Mコード";
            // 
            // _nudStartMCode
            // 
            _nudStartMCode.Location = new System.Drawing.Point(214, 17);
            _nudStartMCode.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            _nudStartMCode.Minimum = new decimal(new int[] { 1, 0, 0, int.MinValue });
            _nudStartMCode.Name = "_nudStartMCode";
            _nudStartMCode.Size = new System.Drawing.Size(90, 23);
            _nudStartMCode.TabIndex = 1;
            // 
            // _lblStopMCode
            // 
            _lblStopMCode.AutoSize = true;
            _lblStopMCode.Location = new System.Drawing.Point(30, 48);
            _lblStopMCode.Name = "_lblStopMCode";
            _lblStopMCode.Size = new System.Drawing.Size(90, 15);
            _lblStopMCode.TabIndex = 2;
            _lblStopMCode.Text = "撮影停止Mコード";
            // 
            // _nudStopMCode
            // 
            _nudStopMCode.Location = new System.Drawing.Point(214, 46);
            _nudStopMCode.Maximum = new decimal(new int[] { 9999, 0, 0, 0 });
            _nudStopMCode.Minimum = new decimal(new int[] { 1, 0, 0, int.MinValue });
            _nudStopMCode.Name = "_nudStopMCode";
            _nudStopMCode.Size = new System.Drawing.Size(90, 23);
            _nudStopMCode.TabIndex = 3;
            // 
            // _lblFfmpegPath
            // 
            _lblFfmpegPath.AutoSize = true;
            _lblFfmpegPath.Location = new System.Drawing.Point(19, 19);
            _lblFfmpegPath.Name = "_lblFfmpegPath";
            _lblFfmpegPath.Size = new System.Drawing.Size(87, 15);
            _lblFfmpegPath.TabIndex = 0;
            _lblFfmpegPath.Text = "ffmpeg.exe パス";
            // 
            // _txtFfmpegPath
            // 
            _txtFfmpegPath.Location = new System.Drawing.Point(187, 16);
            _txtFfmpegPath.Name = "_txtFfmpegPath";
            _txtFfmpegPath.Size = new System.Drawing.Size(225, 23);
            _txtFfmpegPath.TabIndex = 1;
            // 
            // _btnFfmpegBrowse
            // 
            _btnFfmpegBrowse.Location = new System.Drawing.Point(418, 15);
            _btnFfmpegBrowse.Name = "_btnFfmpegBrowse";
            _btnFfmpegBrowse.Size = new System.Drawing.Size(70, 25);
            _btnFfmpegBrowse.TabIndex = 2;
            _btnFfmpegBrowse.Text = "参照…";
            _btnFfmpegBrowse.UseVisualStyleBackColor = true;
            _btnFfmpegBrowse.Click += FfmpegBrowse_Click;
            // 
            // _btnFfmpegValidate
            // 
            _btnFfmpegValidate.Location = new System.Drawing.Point(494, 15);
            _btnFfmpegValidate.Name = "_btnFfmpegValidate";
            _btnFfmpegValidate.Size = new System.Drawing.Size(60, 25);
            _btnFfmpegValidate.TabIndex = 3;
            _btnFfmpegValidate.Text = "検証";
            _btnFfmpegValidate.UseVisualStyleBackColor = true;
            _btnFfmpegValidate.Click += BtnFfmpegValidate_Click;
            // 
            // _lblContainer
            // 
            _lblContainer.AutoSize = true;
            _lblContainer.Location = new System.Drawing.Point(19, 48);
            _lblContainer.Name = "_lblContainer";
            _lblContainer.Size = new System.Drawing.Size(55, 15);
            _lblContainer.TabIndex = 4;
            _lblContainer.Text = "動画形式";
            // 
            // _cbxContainer
            // 
            _cbxContainer.Items.AddRange(new object[] { "mp4", "mov", "avi", "mkv", "webm" });
            _cbxContainer.Location = new System.Drawing.Point(187, 45);
            _cbxContainer.Name = "_cbxContainer";
            _cbxContainer.Size = new System.Drawing.Size(120, 23);
            _cbxContainer.TabIndex = 5;
            // 
            // _lblFilePrefix
            // 
            _lblFilePrefix.AutoSize = true;
            _lblFilePrefix.Location = new System.Drawing.Point(19, 77);
            _lblFilePrefix.Name = "_lblFilePrefix";
            _lblFilePrefix.Size = new System.Drawing.Size(89, 15);
            _lblFilePrefix.TabIndex = 6;
            _lblFilePrefix.Text = "ファイル名接頭辞";
            // 
            // _txtFilePrefix
            // 
            _txtFilePrefix.Location = new System.Drawing.Point(187, 74);
            _txtFilePrefix.Name = "_txtFilePrefix";
            _txtFilePrefix.Size = new System.Drawing.Size(160, 23);
            _txtFilePrefix.TabIndex = 7;
            // 
            // _lblStartIndex
            // 
            _lblStartIndex.AutoSize = true;
            _lblStartIndex.Location = new System.Drawing.Point(19, 106);
            _lblStartIndex.Name = "_lblStartIndex";
            _lblStartIndex.Size = new System.Drawing.Size(55, 15);
            _lblStartIndex.TabIndex = 8;
            _lblStartIndex.Text = "開始番号";
            // 
            // _nudStartIndex
            // 
            _nudStartIndex.Location = new System.Drawing.Point(187, 103);
            _nudStartIndex.Maximum = new decimal(new int[] { 999999, 0, 0, 0 });
            _nudStartIndex.Name = "_nudStartIndex";
            _nudStartIndex.Size = new System.Drawing.Size(90, 23);
            _nudStartIndex.TabIndex = 9;
            // 
            // _chkOpenFolderAfter
            // 
            _chkOpenFolderAfter.AutoSize = true;
            _chkOpenFolderAfter.Location = new System.Drawing.Point(424, 107);
            _chkOpenFolderAfter.Name = "_chkOpenFolderAfter";
            _chkOpenFolderAfter.Size = new System.Drawing.Size(134, 19);
            _chkOpenFolderAfter.TabIndex = 10;
            _chkOpenFolderAfter.Text = "収録後にフォルダを開く";
            _chkOpenFolderAfter.UseVisualStyleBackColor = true;
            // 
            // _btnResetDefaults
            // 
            _btnResetDefaults.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            _btnResetDefaults.Location = new System.Drawing.Point(354, 58);
            _btnResetDefaults.Name = "_btnResetDefaults";
            _btnResetDefaults.Size = new System.Drawing.Size(77, 25);
            _btnResetDefaults.TabIndex = 2;
            _btnResetDefaults.Text = "対象をクリア";
            _btnResetDefaults.UseVisualStyleBackColor = true;
            _btnResetDefaults.Click += BtnResetDefaults_Click;
            // 
            // _btnOk
            // 
            _btnOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            _btnOk.Location = new System.Drawing.Point(436, 820);
            _btnOk.Name = "_btnOk";
            _btnOk.Size = new System.Drawing.Size(90, 28);
            _btnOk.TabIndex = 6;
            _btnOk.Text = "OK";
            _btnOk.UseVisualStyleBackColor = true;
            _btnOk.Click += BtnOk_Click;
            // 
            // _btnCancel
            // 
            _btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            _btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            _btnCancel.Location = new System.Drawing.Point(532, 820);
            _btnCancel.Name = "_btnCancel";
            _btnCancel.Size = new System.Drawing.Size(90, 28);
            _btnCancel.TabIndex = 7;
            _btnCancel.Text = "キャンセル";
            _btnCancel.UseVisualStyleBackColor = true;
            // 
            // ChkToolCamera
            // 
            ChkToolCamera.AutoSize = true;
            ChkToolCamera.Location = new System.Drawing.Point(360, 32);
            ChkToolCamera.Name = "ChkToolCamera";
            ChkToolCamera.Size = new System.Drawing.Size(78, 19);
            ChkToolCamera.TabIndex = 10;
            ChkToolCamera.Text = "ツールカメラ";
            ChkToolCamera.UseVisualStyleBackColor = true;
            // 
            // ChkPersCamera
            // 
            ChkPersCamera.AutoSize = true;
            ChkPersCamera.Location = new System.Drawing.Point(360, 57);
            ChkPersCamera.Name = "ChkPersCamera";
            ChkPersCamera.Size = new System.Drawing.Size(101, 19);
            ChkPersCamera.TabIndex = 11;
            ChkPersCamera.Text = "PersView カメラ";
            ChkPersCamera.UseVisualStyleBackColor = true;
            // 
            // ChkBBoxTrack
            // 
            ChkBBoxTrack.AutoSize = true;
            ChkBBoxTrack.Location = new System.Drawing.Point(15, 32);
            ChkBBoxTrack.Name = "ChkBBoxTrack";
            ChkBBoxTrack.Size = new System.Drawing.Size(191, 19);
            ChkBBoxTrack.TabIndex = 0;
            ChkBBoxTrack.Text = "対象オブジェクトのBBoxをCSV出力";
            ChkBBoxTrack.UseVisualStyleBackColor = true;
            // 
            // _btnPickBBoxObject
            // 
            _btnPickBBoxObject.Location = new System.Drawing.Point(188, 58);
            _btnPickBBoxObject.Name = "_btnPickBBoxObject";
            _btnPickBBoxObject.Size = new System.Drawing.Size(160, 25);
            _btnPickBBoxObject.TabIndex = 1;
            _btnPickBBoxObject.Text = "対象を選択…";
            _btnPickBBoxObject.UseVisualStyleBackColor = true;
            _btnPickBBoxObject.Click += PickBBoxObject_Click;
            // 
            // _lblBBoxObjectName
            // 
            _lblBBoxObjectName.AutoSize = true;
            _lblBBoxObjectName.Location = new System.Drawing.Point(230, 34);
            _lblBBoxObjectName.Name = "_lblBBoxObjectName";
            _lblBBoxObjectName.Size = new System.Drawing.Size(51, 15);
            _lblBBoxObjectName.TabIndex = 9;
            _lblBBoxObjectName.Text = "対象名:";
            // 
            // _txtBBoxObjectName
            // 
            _txtBBoxObjectName.Location = new System.Drawing.Point(285, 31);
            _txtBBoxObjectName.Name = "_txtBBoxObjectName";
            _txtBBoxObjectName.Size = new System.Drawing.Size(310, 23);
            _txtBBoxObjectName.TabIndex = 10;
            // 
            // ChkBBoxDraw
            // 
            ChkBBoxDraw.AutoSize = true;
            ChkBBoxDraw.Location = new System.Drawing.Point(15, 90);
            ChkBBoxDraw.Name = "ChkBBoxDraw";
            ChkBBoxDraw.Size = new System.Drawing.Size(127, 19);
            ChkBBoxDraw.TabIndex = 4;
            ChkBBoxDraw.Text = "検出部位を枠で囲む";
            ChkBBoxDraw.UseVisualStyleBackColor = true;
            ChkBBoxDraw.CheckedChanged += ChkBBoxDraw_CheckedChanged;
            // 
            // _btnBBoxColor
            // 
            _btnBBoxColor.Location = new System.Drawing.Point(187, 98);
            _btnBBoxColor.Name = "_btnBBoxColor";
            _btnBBoxColor.Size = new System.Drawing.Size(90, 25);
            _btnBBoxColor.TabIndex = 5;
            _btnBBoxColor.Text = "枠の色…";
            _btnBBoxColor.UseVisualStyleBackColor = true;
            _btnBBoxColor.Click += BtnBBoxColor_Click;
            // 
            // _swatchBBoxColor
            // 
            _swatchBBoxColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            _swatchBBoxColor.Location = new System.Drawing.Point(287, 98);
            _swatchBBoxColor.Name = "_swatchBBoxColor";
            _swatchBBoxColor.Size = new System.Drawing.Size(40, 25);
            _swatchBBoxColor.TabIndex = 6;
            // 
            // _lblBBoxLineWidth
            // 
            _lblBBoxLineWidth.AutoSize = true;
            _lblBBoxLineWidth.Location = new System.Drawing.Point(342, 102);
            _lblBBoxLineWidth.Name = "_lblBBoxLineWidth";
            _lblBBoxLineWidth.Size = new System.Drawing.Size(55, 15);
            _lblBBoxLineWidth.TabIndex = 7;
            _lblBBoxLineWidth.Text = "線幅 (px)";
            // 
            // _nudBBoxLineWidth
            // 
            _nudBBoxLineWidth.Location = new System.Drawing.Point(407, 99);
            _nudBBoxLineWidth.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            _nudBBoxLineWidth.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            _nudBBoxLineWidth.Name = "_nudBBoxLineWidth";
            _nudBBoxLineWidth.Size = new System.Drawing.Size(60, 23);
            _nudBBoxLineWidth.TabIndex = 8;
            _nudBBoxLineWidth.Value = new decimal(new int[] { 2, 0, 0, 0 });
            // 
            // ChkTextInfo
            // 
            ChkTextInfo.AutoSize = true;
            ChkTextInfo.Location = new System.Drawing.Point(15, 128);
            ChkTextInfo.Name = "ChkTextInfo";
            ChkTextInfo.Size = new System.Drawing.Size(95, 19);
            ChkTextInfo.TabIndex = 9;
            ChkTextInfo.Text = "文字情報出力";
            ChkTextInfo.UseVisualStyleBackColor = true;
            ChkTextInfo.CheckedChanged += ChkTextInfo_CheckedChanged;
            // 
            // _lblTextHeight
            // 
            _lblTextHeight.AutoSize = true;
            _lblTextHeight.Location = new System.Drawing.Point(15, 154);
            _lblTextHeight.Name = "_lblTextHeight";
            _lblTextHeight.Size = new System.Drawing.Size(80, 15);
            _lblTextHeight.TabIndex = 10;
            _lblTextHeight.Text = "文字高さ (px)";
            // 
            // _nudTextHeight
            // 
            _nudTextHeight.Location = new System.Drawing.Point(100, 151);
            _nudTextHeight.Maximum = new decimal(new int[] { 72, 0, 0, 0 });
            _nudTextHeight.Minimum = new decimal(new int[] { 6, 0, 0, 0 });
            _nudTextHeight.Name = "_nudTextHeight";
            _nudTextHeight.Size = new System.Drawing.Size(60, 23);
            _nudTextHeight.TabIndex = 11;
            _nudTextHeight.Value = new decimal(new int[] { 9, 0, 0, 0 });
            // 
            // _btnTextColor
            // 
            _btnTextColor.Location = new System.Drawing.Point(200, 150);
            _btnTextColor.Name = "_btnTextColor";
            _btnTextColor.Size = new System.Drawing.Size(90, 25);
            _btnTextColor.TabIndex = 12;
            _btnTextColor.Text = "文字色…";
            _btnTextColor.UseVisualStyleBackColor = true;
            _btnTextColor.Click += BtnTextColor_Click;
            // 
            // _swatchTextColor
            // 
            _swatchTextColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            _swatchTextColor.Location = new System.Drawing.Point(300, 150);
            _swatchTextColor.Name = "_swatchTextColor";
            _swatchTextColor.Size = new System.Drawing.Size(40, 25);
            _swatchTextColor.TabIndex = 13;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(_lblFramesFolder);
            groupBox1.Controls.Add(_btnMovieOpen);
            groupBox1.Controls.Add(_btnMovieBrowse);
            groupBox1.Controls.Add(_txtMovieFolder);
            groupBox1.Controls.Add(_lblMovieFolder);
            groupBox1.Controls.Add(_btnFramesOpen);
            groupBox1.Controls.Add(_btnFramesBrowse);
            groupBox1.Controls.Add(_txtFramesFolder);
            groupBox1.Location = new System.Drawing.Point(12, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(610, 93);
            groupBox1.TabIndex = 0;
            groupBox1.TabStop = false;
            groupBox1.Text = "保存フォルダ";
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(_lblFps);
            groupBox2.Controls.Add(_nudOffsetBack);
            groupBox2.Controls.Add(_lblOffsetBack);
            groupBox2.Controls.Add(_nudLens);
            groupBox2.Controls.Add(_lblLens);
            groupBox2.Controls.Add(ChkPersCamera);
            groupBox2.Controls.Add(_nudHeight);
            groupBox2.Controls.Add(ChkToolCamera);
            groupBox2.Controls.Add(_lblHeight);
            groupBox2.Controls.Add(_nudWidth);
            groupBox2.Controls.Add(_lblWidth);
            groupBox2.Controls.Add(_nudFps);
            groupBox2.Location = new System.Drawing.Point(12, 111);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(610, 167);
            groupBox2.TabIndex = 1;
            groupBox2.TabStop = false;
            groupBox2.Text = "カメラ・画像";
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(_lblDisplayMode);
            groupBox3.Controls.Add(_nudRaytracePasses);
            groupBox3.Controls.Add(_lblRaytracePasses);
            groupBox3.Controls.Add(_cbxDisplayMode);
            groupBox3.Controls.Add(_rbModeRender);
            groupBox3.Controls.Add(_rbModeDisplay);
            groupBox3.Location = new System.Drawing.Point(12, 284);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new System.Drawing.Size(610, 101);
            groupBox3.TabIndex = 2;
            groupBox3.TabStop = false;
            groupBox3.Text = "キャプチャ";
            // 
            // groupBox4
            // 
            groupBox4.Controls.Add(_lblStartMCode);
            groupBox4.Controls.Add(_nudStopMCode);
            groupBox4.Controls.Add(_lblStopMCode);
            groupBox4.Controls.Add(_nudStartMCode);
            groupBox4.Location = new System.Drawing.Point(12, 391);
            groupBox4.Name = "groupBox4";
            groupBox4.Size = new System.Drawing.Size(610, 89);
            groupBox4.TabIndex = 3;
            groupBox4.TabStop = false;
            groupBox4.Text = "静止画撮影-コード連携";
            // 
            // groupBox5
            // 
            groupBox5.Controls.Add(_lblFfmpegPath);
            groupBox5.Controls.Add(_nudStartIndex);
            groupBox5.Controls.Add(_lblStartIndex);
            groupBox5.Controls.Add(_txtFilePrefix);
            groupBox5.Controls.Add(_lblFilePrefix);
            groupBox5.Controls.Add(_cbxContainer);
            groupBox5.Controls.Add(_lblContainer);
            groupBox5.Controls.Add(_btnFfmpegValidate);
            groupBox5.Controls.Add(_btnFfmpegBrowse);
            groupBox5.Controls.Add(_txtFfmpegPath);
            groupBox5.Controls.Add(_chkOpenFolderAfter);
            groupBox5.Location = new System.Drawing.Point(12, 677);
            groupBox5.Name = "groupBox5";
            groupBox5.Size = new System.Drawing.Size(610, 139);
            groupBox5.TabIndex = 5;
            groupBox5.TabStop = false;
            groupBox5.Text = "動画生成";
            // 
            // groupBox6
            // 
            groupBox6.Controls.Add(ChkBBoxTrack);
            groupBox6.Controls.Add(_btnResetDefaults);
            groupBox6.Controls.Add(ChkBBoxDraw);
            groupBox6.Controls.Add(_lblBBoxObjectName);
            groupBox6.Controls.Add(_txtBBoxObjectName);
            groupBox6.Controls.Add(_btnPickBBoxObject);
            groupBox6.Controls.Add(_btnBBoxColor);
            groupBox6.Controls.Add(_nudBBoxLineWidth);
            groupBox6.Controls.Add(_swatchBBoxColor);
            groupBox6.Controls.Add(_lblBBoxLineWidth);
            groupBox6.Controls.Add(ChkTextInfo);
            groupBox6.Controls.Add(_lblTextHeight);
            groupBox6.Controls.Add(_nudTextHeight);
            groupBox6.Controls.Add(_btnTextColor);
            groupBox6.Controls.Add(_swatchTextColor);
            groupBox6.Location = new System.Drawing.Point(12, 486);
            groupBox6.Name = "groupBox6";
            groupBox6.Size = new System.Drawing.Size(610, 185);
            groupBox6.TabIndex = 4;
            groupBox6.TabStop = false;
            groupBox6.Text = "仮想物体検出 (バウンディングボックス)";
            // 
            // ConfigCameraForm
            // 
            AcceptButton = _btnOk;
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = _btnCancel;
            ClientSize = new System.Drawing.Size(630, 860);
            Controls.Add(groupBox6);
            Controls.Add(groupBox5);
            Controls.Add(groupBox4);
            Controls.Add(groupBox3);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            Controls.Add(_btnOk);
            Controls.Add(_btnCancel);
            Font = new System.Drawing.Font("Yu Gothic UI", 9F);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ConfigCameraForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "カメラ / 動画キャプチャ設定";
            ((System.ComponentModel.ISupportInitialize)_nudFps).EndInit();
            ((System.ComponentModel.ISupportInitialize)_nudWidth).EndInit();
            ((System.ComponentModel.ISupportInitialize)_nudHeight).EndInit();
            ((System.ComponentModel.ISupportInitialize)_nudLens).EndInit();
            ((System.ComponentModel.ISupportInitialize)_nudOffsetBack).EndInit();
            ((System.ComponentModel.ISupportInitialize)_nudRaytracePasses).EndInit();
            ((System.ComponentModel.ISupportInitialize)_nudStartMCode).EndInit();
            ((System.ComponentModel.ISupportInitialize)_nudStopMCode).EndInit();
            ((System.ComponentModel.ISupportInitialize)_nudStartIndex).EndInit();
            ((System.ComponentModel.ISupportInitialize)_nudBBoxLineWidth).EndInit();
            ((System.ComponentModel.ISupportInitialize)_nudTextHeight).EndInit();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            groupBox4.ResumeLayout(false);
            groupBox4.PerformLayout();
            groupBox5.ResumeLayout(false);
            groupBox5.PerformLayout();
            groupBox6.ResumeLayout(false);
            groupBox6.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
