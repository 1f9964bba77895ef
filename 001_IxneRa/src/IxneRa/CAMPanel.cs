/*
 * Hosts the CAM panel inside Rhino and connects its tree view, buttons and progress widgets to the
 * plug-in's shared CAM data and to the active document. Tree-view events (reorder, output check,
 * rename, removal, selection) are turned into document edits: connection lines are redrawn, order
 * TextDots are renumbered, geometry is shown, hidden or deleted, and the G-code dirty mark is set.
 * A 300 ms timer rebinds the tree whenever the plug-in raises its CAMDataUpdated flag, and it
 * keeps the calc-layer checkbox in step with that layer's visibility. G-code output starts from a
 * script command that calls RunGCodeOutput, which runs CheckGCodeOutputCondition, CreateCamStream
 * and the writing steps in that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading.Tasks;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;

using ELVOVEX.Libs;
using ELVOVEX.Forms;
using System.IO;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace IxneRa
{
    [Guid("1891B94F-B54C-417A-9E61-FCE946D87C48")]
    public partial class CAMPanel : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Static, so it is shared by every panel instance; it is non-null only while the license
        /// dialog is being built or shown, and BtnLIC_Click uses it to refuse to open a second
        /// dialog.
        /// </summary>
        private static LicenseForm? LicForm;
        /// <summary>
        /// CheckGCodeOutputCondition sets this on success, and GetInfoFileName, CreateCamStream and
        /// RunGCodeOutput read it afterwards, so that check must run before the other three.
        /// </summary>
        private string OutputGCodeFileName;
        /// <summary>
        /// Settings keys for the two SIM-package checkboxes; the constructor restores them and
        /// BtnExportSimPackage_Click writes them back.
        /// </summary>
        private const string SettingsKeySimPackageExportZip = "SimPackageExportZip";
        private const string SettingsKeySimPackageExportRunAfter = "SimPackageExportRunAfter";
        
        /// <summary>
        /// Created in the constructor around the designer's TreeView; every tree operation and
        /// tree-originated event goes through it.
        /// </summary>
        private CamTreeViewManager TVManager;
        
        private const string LayerOrder = "ELVOVEX_TP_ORDER";

        /// <summary>
        /// Re-read from RhinoDoc.ActiveDoc on every access, so it can be null and can change
        /// between two reads; the event handlers copy it into a local once per event for this
        /// reason.
        /// </summary>
        public RhinoDoc? Doc
        {
            get { return RhinoDoc.ActiveDoc; }
        }
        /// <summary>
        /// Comes from the Guid attribute on the class, so Rhino identifies the panel by that
        /// attribute value.
        /// </summary>
        public static Guid PanelId => typeof(CAMPanel).GUID;

        public IxneRaPlugin PlugIn => IxneRaPlugin.Instance;

        /// <summary>
        /// True when the tool-path list is non-empty and has changed since the last successful
        /// output; it adds a "* " prefix to the output button, and RunGCodeOutput clears GCodeFiles
        /// while it is set.
        /// </summary>
        private bool _gcodeDirty = false;
        private readonly ToolTip _toolTip = new ToolTip();

        // ノード追加の連番管理
        private int _newItemSerial = 0;

        /// <summary>
        /// InitializeComponent must run first, because the tree manager needs the designer's
        /// TreeView and the handlers touch designer controls.
        /// </summary>
        public CAMPanel()
        {
            InitializeComponent();
            // Registers this instance with the plug-in; CAMPanel_Disposed clears the reference
            // again.
            PlugIn.MainUIPanel = this;
            VisibleChanged += new EventHandler(CAMPanel_VisibleChanged);
            Disposed += new EventHandler(CAMPanel_Disposed);

            TVManager = new CamTreeViewManager(TreeView);
            TVManager.BindCamData(PlugIn.CamOutputData, PlugIn.CamProperty);
            TVManager.OnNeedInsertNodeData += new EventHandler<NeedInsertNodeDataEventArgs>(InsertNodeData);
            TVManager.OnNeedEditNodeData += new EventHandler<NeedEditNodeDataEventArgs>(EditNodeData);
            // Reordering changes the connection lines and the order numbers, so both are rebuilt
            // before one redraw, and the output is marked as stale.
            TVManager.OnToolPathOrderChanged += (_, _) => {
                var doc = Doc;
                RedrawConnectionLines();
                UpdateOrderDotTexts(doc, PlugIn.CamOutputData?.ToolPaths);
                doc?.Views.Redraw();
                MarkGCodePathsChanged();
            };
            // Removed tool paths have already left the tree data; this deletes their Rhino objects
            // from the document.
            TVManager.OnToolPathsRemoved += (_, removed) => DeleteToolPathGeometry(removed);
            TVManager.OnToolPathNodeSelected += OnToolPathNodeSelected;
            // Unchecking output hides the tool path's objects and turns its order dot into "✕";
            // checking it shows them again and renumbers the dots.
            TVManager.OnToolPathOutputCheckChanged += (_, tp) => {
                var doc = Doc;
                if (tp != null) SetToolPathVisibility(tp, tp.OutputEnabled);
                RedrawConnectionLines();
                UpdateOrderDotTexts(doc, PlugIn.CamOutputData?.ToolPaths);
                doc?.Views.Redraw();
                MarkGCodePathsChanged();
            };
            // A rename only affects the dot labels, so the connection lines are left as they are.
            TVManager.OnToolPathRenamed += (_, tp) => {
                var doc = Doc;
                UpdateOrderDotTexts(doc, PlugIn.CamOutputData?.ToolPaths);
                doc?.Views.Redraw();
                MarkGCodePathsChanged();
            };

            // OnGCodeFileNodeSelected のリスナ
            TVManager.OnGCodeFileNodeSelected += (_, gCodeFile) => {
                // The SIM package export needs a G-code file node, so the button is enabled only
                // while such a node is selected.
                BtnExportSimPackage.Enabled = gCodeFile != null;
            };

            // OnRequestTransferGCodeToSim のリスナ
            TVManager.OnRequestTransferGCodeToSim += (_, gCodeFile) => TransferGCodeToSim(gCodeFile);

            // Starts disabled because no node is selected when the panel opens.
            BtnExportSimPackage.Enabled = false;

            // SIMパッケージ出力 ZIP 圧縮の永続設定を復元
            bool pkgZip;
            // TryGetBool returning false leaves the designer defaults in place (ZIP on,
            // run-after-export off).
            if (PlugIn.Settings.TryGetBool(SettingsKeySimPackageExportZip, out pkgZip))
                ChkZipPackage.Checked = pkgZip;
            bool pkgRun;
            if (PlugIn.Settings.TryGetBool(SettingsKeySimPackageExportRunAfter, out pkgRun))
                ChkRunAfterExport.Checked = pkgRun;

            TreeView.ExpandAll();

            // 進捗表示の初期化
            prgGCodeOutput.Value = 0;
            lblGCodeStatus.Text = "";
            prgGCodeOutput.Visible = false;
            lblGCodeStatus.Visible = false;
        }

        /// <summary>
        /// Drops the plug-in's reference so it no longer points at a disposed panel.
        /// </summary>
        private void CAMPanel_Disposed(object? sender, EventArgs e)
        {
            PlugIn.MainUIPanel = null;
        }

        /// <summary>
        /// Each time the panel becomes visible, the localized texts are reapplied; on the first
        /// time, the offline license check runs and the property folder is created if it is
        /// missing; the license labels are then refreshed.
        /// </summary>
        private void CAMPanel_VisibleChanged(object? sender, EventArgs e)
        {
            if (Visible)
            {
                RhinoApp.WriteLine("CAMPanel_Visible=true");
                SetResourceStringToForm();
                if (!PlugIn.UserLic.Initialized)
                {
                    PlugIn.UserLic.InitialExecCheck_Offline(false);
                    string propertyFolder = ElvovexDataStore.PropertyFolder();
                    if (!Directory.Exists(propertyFolder))
                    {
                        Directory.CreateDirectory(propertyFolder);
                    }
                }
                ShowLicense();
            }
        }

        /// <summary>
        /// Stops the timer before the handle goes away, so Tick no longer fires against destroyed
        /// controls.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            timer1?.Stop();
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Rebinding is a flag handshake: other code sets CAMDataUpdated, and the next tick, at
        /// most 300 ms later, rebinds the tree, clears the flag, redraws the connection lines and
        /// marks the output stale.
        /// </summary>
        private void timer1_Tick(object? sender, EventArgs e)
        {
            if (IsDisposed || !IsHandleCreated) return;

            if (PlugIn.CAMDataUpdated)
            {
                TVManager.BindCamData(PlugIn.CamOutputData, PlugIn.CamProperty);
                PlugIn.CAMDataUpdated = false;
                RedrawConnectionLines();
                MarkGCodePathsChanged();
            }

            // レイヤパネルの非表示操作を CheckBox に同期
            SyncCalcLayerCheckBox();
        }

        // レイヤパネルによる非表示操作を検知して CheckBox に反映
        private void SyncCalcLayerCheckBox()
        {
            // Reads the active document directly and does nothing when there is no document or the
            // calc layer does not exist yet.
            var doc = RhinoDoc.ActiveDoc;
            if (doc == null) return;
            var layer = doc.Layers.FindName("ELVOVEX_CAM");
            if (layer == null) return;
            if (ChkCalcLayer.Checked != layer.IsVisible)
            {
                // The handler is detached while Checked is set, so this sync does not write the
                // visibility back to the layer and trigger another redraw.
                ChkCalcLayer.CheckedChanged -= ChkCalcLayer_CheckedChanged;
                ChkCalcLayer.Checked = layer.IsVisible;
                ChkCalcLayer.CheckedChanged += ChkCalcLayer_CheckedChanged;
            }
        }

        /// <summary>
        /// Reapplies localized texts; BtnCFG_Click calls it again after a language change.
        /// </summary>
        public void SetResourceStringToForm()
        {
            this.BtnGeneratePath.Text = i18n_Res.BtnGeneratePath;
            this.BtnUpdateConnection.Text = i18n_Res.BtnUpdateConnection;
            this.BtnDebugUserString.Text = i18n_Res.BtnDebugUserString;
            // The output button text goes through UpdateGCodeOutputButton so that the "* " dirty
            // prefix is kept.
            UpdateGCodeOutputButton();
            this.BtnDelPath.Text = i18n_Res.BtnDelPath;
            this.BtnPVOutput.Text = i18n_Res.BtnPVOutput;
            this.BtnPVInput.Text = i18n_Res.BtnPVInput;

            this.BtnAdd.Text = i18n_Res.BtnAdd;
            this.BtnDel.Text = i18n_Res.BtnDel;
            this.BtnUp.Text = i18n_Res.BtnUp;
            this.BtnDown.Text = i18n_Res.BtnDown;
            this.BtnEdit.Text = i18n_Res.BtnEdit;
            this.BtnChangeMachine.Text = i18n_Res.BtnChangeMachine;
            this.BtnUse.Text = i18n_Res.BtnUse;

            this.cbxDebug.Text = i18n_Res.cbxOutputInfo;
            this.ChkCalcLayer.Text = i18n_Res.ChkCalcLayer;
            this.LblLicense.Text = i18n_Res.LblLicense;
            this.LblGradeFinal.Text = i18n_Res.LblGradeFinal;
        }

        private void ShowLicense()
        {
            // Overwrites the placeholder texts that SetResourceStringToForm sets on the two
            // license labels.
            this.LblLicense.Text = PlugIn.UserLic.ShortLicenseString();
            // The expiry date is formatted as two-digit year/month/day after the "G:" grade part.
            this.LblGradeFinal.Text = "G:" + PlugIn.UserLic.AppGrade + " D:" + PlugIn.UserLic.AppFinalExpireDate.ToString("yy/MM/dd");
        }

        private async void BtnLIC_Click(object sender, EventArgs e)
        {
            // Set while a dialog is open; a further click only logs a debug message and returns.
            if (LicForm != null)
            {
                RhUtils.DebugStr("BtnLIC_Click: LicForm instance already exists.");
                return;
            }
            // The license is re-checked online (true) before the dialog shows it.
            await PlugIn.CheckLicense(true);
            LicForm = new LicenseForm();
            // The dialog pushes changes back through these callbacks straight into the plug-in
            // config.
            LicForm.OnMaxMachineCountChanged   = count => PlugIn.Config.MaxMachineCount = count;
            LicForm.OnAllowedMachineAxisChanged = flags => PlugIn.Config.AllowedMachineAxisFlags = flags;
            LicForm.OnNoServerDebugChanged     = v => PlugIn.Config.NoServerDebug = v;
            LicForm.SetInitialInfo(PlugIn.UserLic, PlugIn.Server);
            LicForm.ShowDialog(ElvovexRhinoWinForms.GetRhinoAppMainWindow());
            // Runs after the modal dialog has closed, so the labels show any license change made
            // in it; the static field is then cleared so the dialog can be opened again.
            ShowLicense();
            LicForm.Dispose();
            LicForm = null;
        }

        private void BtnCFG_Click(object sender, EventArgs e)
        {
            // Takes snapshots of the language and of the two PV display settings so they can be
            // compared once the modal config dialog returns.
            string currentLang = PlugIn.Config.Lang;
            double prevVectorLen = ElvovexConfig.CurrentPVListVectorLength;
            double prevInterval = ElvovexConfig.CurrentPVListPlotInterval;
            using (var dlg = new ConfigForm(PlugIn.Config, PlugIn.CamProperty))
            {
                dlg.ShowDialog(ElvovexRhinoWinForms.GetRhinoAppMainWindow());
                if (PlugIn.Config.Lang != currentLang)
                {
                    SetResourceStringToForm();
                    PlugIn.PanelGSim?.SetResourceStringToForm(); // CAMPanelと連動して言語切替
                }
                // Rebinds only when the dialog reports a property change, such as edits to
                // machines, tools or paths.
                if (dlg.PropertyDataChanged) TVManager.BindCamData(PlugIn.CamOutputData, PlugIn.CamProperty);
                if (ElvovexConfig.CurrentPVListVectorLength != prevVectorLen ||
                    ElvovexConfig.CurrentPVListPlotInterval != prevInterval)
                {
                    // ★ブロック化後は PV ブロック全体を再ビルド
                    RedrawPVVectors();
                }
            }
        }

        // ★ブロック化後、現在の PV 可視化設定に応じて PV ブロック + インスタンスを再ビルド
        private void RedrawPVVectors()
        {
            // Two sources are used in turn: continuous PV results, when any exist, are drawn and
            // the method returns; otherwise each tool path first tries a block rebuild and falls
            // back to drawing its PV lines individually.
            if (Doc == null) return;
            // A negative id means the vector layer is not prepared, so there is nowhere to draw.
            int vecLayerId = RhUtils.ToolPathPvVectorLayerId;
            if (vecLayerId < 0) return;

            double vLen = ElvovexConfig.CurrentPVListVectorLength;
            double interval = ElvovexConfig.CurrentPVListPlotInterval;

            // 既存のベクトルを先に削除
            RhUtils.DeleteObjectsByLayerIndex(Doc, vecLayerId);

            // 連続 PV 計算結果があればそのベクトルを直接生成
            var pvLines = PlugIn.CamPathResult_PV_Continuous;
            // Old vectors were already deleted above, so here every vector is drawn fresh with the
            // current length and interval.
            if (pvLines.Count > 0)
            {
                foreach (var pv in pvLines)
                {
                    pv.DrawVectorsOnlyInDocument(Doc, vLen, vecLayerId, interval);
                }
                Doc.Views.Redraw();
                return;
            }

            // 保持する ToolPath の ZLayerPVLines から再ビルド
            var camOutput = PlugIn.CamOutputData;
            // With neither continuous results nor tool paths, the vectors stay deleted and no
            // redraw follows.
            if (camOutput?.ToolPaths == null || camOutput.ToolPaths.Count == 0) return;

            foreach (var tp in camOutput.ToolPaths)
            {
                // A true result means the block definition was rebuilt with new vectors, so the
                // individual drawing below is skipped.
                if (RebuildBlockVectors(tp, vLen, interval, vecLayerId)) continue;

                // ブロック経路が使えない ToolPath はレガシー経由で個別描画
                var zpl = tp.ZLayerPVLines ?? (tp.PVLine != null ? new List<PVLine> { tp.PVLine } : null);
                // A tool path with neither ZLayerPVLines nor a PVLine contributes no vectors.
                if (zpl == null) continue;
                foreach (var pl in zpl) pl.DrawVectorsOnlyInDocument(Doc, vLen, vecLayerId, interval);
            }
            Doc.Views.Redraw();
        }

        // 既存の PV ブロック定義を「既存ジオメトリ（vecLayerId 除外）+ 新規ベクトル」で差し替える。
        private bool RebuildBlockVectors(NamedToolPathData tp, double vLen, double interval, int vecLayerId)
        {
            // Every false return tells RedrawPVVectors to fall back to drawing vectors
            // individually: no instance id, instance not found, definition missing or deleted, or
            // nothing to put in the block.
            if (tp == null || Doc == null) return false;
            if (tp.PvBlockInstanceId == Guid.Empty) return false;

            var inst = Doc.Objects.Find(tp.PvBlockInstanceId) as InstanceObject;
            if (inst == null) return false;
            // The definition is modified in place through its index, so every instance of the
            // block shows the new geometry.
            var def = inst.InstanceDefinition;
            if (def == null || def.IsDeleted) return false;

            var geoms = new List<GeometryBase>();
            var attrs = new List<ObjectAttributes>();

            // 既存定義から、ベクトル以外のオブジェクトのコピーを抽出
            var rhObjs = def.GetObjects();
            if (rhObjs != null)
            {
                foreach (var ro in rhObjs)
                {
                    if (ro?.Geometry == null)  continue;             // 無効なオブジェクトの除外
                    // Objects on the vector layer are the old vectors; they are dropped here and
                    // the newly built vectors take their place.
                    if (ro.Attributes.LayerIndex == vecLayerId) continue; // 古いベクトルの除外
                    // Geometry and attributes are duplicated because the definition's objects are
                    // replaced by ModifyGeometry.
                    geoms.Add(ro.Geometry.Duplicate());
                    attrs.Add(ro.Attributes.Duplicate());
                }
            }

            // 新ベクトルの追加
            var pls = tp.ZLayerPVLines ?? (tp.PVLine != null ? new List<PVLine> { tp.PVLine } : null);
            if (pls != null)
            {
                foreach (var pl in pls)
                {
                    if (pl == null) continue;
                    // PV lines that carry a LinkLineId get no vectors inside the block.
                    if (pl.LinkLineId != Guid.Empty) continue;
                    pl.BuildVectorGeometry(vLen, interval, vecLayerId, geoms, attrs);
                }
            }

            // An empty list would leave the block with no geometry, so false sends the caller to
            // the fallback instead.
            if (geoms.Count == 0) return false;

            return Doc.InstanceDefinitions.ModifyGeometry(def.Index, geoms, attrs);
        }

        private void BtnCreatePath_Click(object sender, EventArgs e)
        {
            // Path generation runs as a Rhino command script, not inside the panel.
            RhinoApp.RunScript("ElvovexCreatePath", true);
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: machine axis license, online
        /// license, non-empty tool-path list, broken enabled paths, geometry, Z heights, machine
        /// present, output file. On success OutputGCodeFileName is set.
        /// </summary>
        private bool CheckGCodeOutputCondition()
        {
            CamOutput camOutput = PlugIn.CamOutputData;

            // Side effect: the tree's current machine is written into the CAM output before any
            // check, even when a later check fails.
            CurrentMachineToCam(); // TreeViewから選んだ機械を反映

            MachineData? machineData = camOutput.Machine;
            if (machineData != null && !ElvovexRhinoWinForms.CheckMachineAxisLicenseOrAbort(machineData.MachineAxis))
                return false;

            // --- ライセンスチェック ---
            bool lic_ok = Task.Run(() => PlugIn.CheckLicense(true)).GetAwaiter().GetResult();
            // The async license check was run on the thread pool and this thread blocked until it
            // returned, so the panel does not respond during the check.
            if (!lic_ok)
            {
                RhinoApp.WriteLine("ライセンスがありません。");
                return false;
            }
            // ----------------------------------------------------

            if (camOutput.ToolPaths.Count == 0)
            {
                // The count covers every tool path, enabled or not.
                RhinoApp.WriteLine("出力するツールパスがありません。");
                return false;
            }

            // 出力対象に壊れた ToolPath は含めない
            var broken = camOutput.ToolPaths.FirstOrDefault(tp => tp != null && tp.OutputEnabled && tp.State == ToolPathState.Broken);
            // Only enabled paths count; a broken path whose output is unchecked does not stop
            // output.
            if (broken != null)
            {
                ElvovexRhinoWinForms.MessageOK($"壊れているツールパス「{broken.Name}」が出力対象に含まれています。\nツールパスを再作成するか、出力対象から外してください。", "Gコード出力エラー");
                return false;
            }

            // 出力前にオブジェクト・高さを検証
            string geometryError;
            // Geometry is validated against the live document, so objects deleted after the path
            // was generated fail here.
            if (!camOutput.TryValidateToolPathGeometry(Doc, out geometryError))
            {
                ElvovexRhinoWinForms.MessageOK(geometryError, "Gコード出力エラー");
                return false;
            }

            string zHeightError;
            if (!camOutput.TryValidateZHeights(out zHeightError))
            {
                ElvovexRhinoWinForms.MessageOK(zHeightError, "Gコード出力エラー");
                return false;
            }

            // This is reached only after validation; a null machine also skipped the axis license
            // check above.
            if (machineData == null)
            {
                RhinoApp.WriteLine("出力する機械が選択されていません。");
                return false;
            }
            // An empty SaveFileName opens a save dialog; a relative name is placed on the desktop,
            // so "out.nc" becomes "<Desktop>\out.nc", while an absolute path is used as it is.
            string filename = machineData.SaveFileName;
            if (filename == "")
            {
                SaveFileDialog filedialog = new SaveFileDialog();
                string flt = "txt ファイル(*.txt)|*.txt|すべてのファイル(*.*)|*.*";
                string msg = "保存先のファイルを選択してください";
                ElvovexWinUtils.InitSaveDialog(filedialog, msg, camOutput.Machine.SaveFileName, flt);
                // Cancelling the dialog aborts output, and OutputGCodeFileName keeps its previous
                // value.
                if (filedialog.ShowDialog() == DialogResult.OK)
                {
                    filename = filedialog.FileName;
                    RhinoApp.WriteLine("出力ファイル=" + filename);
                }
                else
                {
                    RhinoApp.WriteLine("ファイルの指定がキャンセルされました。");
                    return false;
                }
            }
            else
            {
                if(!ElvovexUtilsFile.IsAbsolutePath(filename))
                {
                    filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), filename);
                }
            }
            OutputGCodeFileName = filename;
            return true;
        }

        // .info.txt は出力する G コードファイル名から派生する
        private string GetInfoFileName()
        {
            // Only the last extension is replaced: "C:\cam\part.nc" becomes
            // "C:\cam\part.info.txt".
            return Path.ChangeExtension(OutputGCodeFileName, ".info.txt");
        }

        /// <summary>
        /// G-code is always buffered in memory so it can be post-formatted before being written.
        /// Info text is buffered only in debug mode; otherwise it is streamed straight to the info
        /// file, which is overwritten.
        /// </summary>
        private bool CreateCamStream(out TextWriter sw_gcode, out TextWriter sw_info)
        {
            string infoFileName = GetInfoFileName();

            sw_gcode = new StringWriter();

            // [分析情報]チェック有り → 出力情報FormへStringWriterで出力
            if (cbxDebug.Checked)
            {
                sw_info = new StringWriter();
                return true;
            }

            // [分析情報]チェック無し → info ファイルへ直接出力
            try
            {
                sw_info = new StreamWriter(infoFileName, false, System.Text.Encoding.UTF8);
                return true;
            }
            catch
            {
                // On failure the out parameter holds null and the caller returns at once, so it is
                // never closed or used.
                sw_info = null!;
                RhinoApp.WriteLine("保存するファイル名等に問題があります。" + OutputGCodeFileName);
                return false;
            }
        }

        private void MarkGCodePathsChanged()
        {
            var tps = PlugIn.CamOutputData?.ToolPaths;
            // An empty or missing tool-path list clears the mark, since there is nothing to
            // output.
            _gcodeDirty = tps != null && tps.Count > 0;
            UpdateGCodeOutputButton();
        }
        private void UpdateGCodeOutputButton()
        {
            string baseText = i18n_Res.BtnOutput;
            // For example, a base text of "Output" becomes "* Output" while dirty.
            BtnGCodeOutput.Text = (_gcodeDirty ? "* " : "") + baseText;
        }

        /// <summary>
        /// Output runs as a command, and that command is expected to call RunGCodeOutput.
        /// </summary>
        private void BtnGCodeOutput_Click(object sender, EventArgs e)
        {
            // 出力処理はコマンド経由で実行する
            RhinoApp.RunScript("ElvovexGCodeOutput", true);
        }

        /// <summary>
        /// Progress&lt;T&gt; posts each report to the synchronization context captured at
        /// construction, so the lambda runs on the UI thread when this method is called from it. A
        /// report with null text hides the progress widgets. InvalidOperationException is treated
        /// as a user-facing abort and every other exception as an unexpected error; the outer
        /// finally always restores the UI.
        /// </summary>
        internal bool RunGCodeOutput()
        {
            IProgress<(int Value, int Maximum, string? Text)> progress = new Progress<(int Value, int Maximum, string? Text)>(p =>
            {
                prgGCodeOutput.Value = p.Value;
                prgGCodeOutput.Maximum = p.Maximum;
                if (p.Text != null)
                {
                    lblGCodeStatus.Text = p.Text; RhinoApp.WriteLine(p.Text);
                    prgGCodeOutput.Visible = true;
                    lblGCodeStatus.Visible = true;
                }
                else
                {
                    lblGCodeStatus.Text = "";
                    prgGCodeOutput.Visible = false;
                    lblGCodeStatus.Visible = false;
                }
            });

            // The button is disabled for the whole run and re-enabled only in the outer finally,
            // so early returns cannot leave it disabled.
            BtnGCodeOutput.Enabled = false;
            progress.Report((0, 1, "Gコードの出力準備..."));
            try
            {
            // These early returns still pass through the outer finally that resets the progress
            // UI.
            if (!CheckGCodeOutputCondition()) return false;

            if (!CreateCamStream(out TextWriter sw_gcode, out TextWriter sw_info))
                return false;

            var camOutput = PlugIn.CamOutputData;
            var machineData = camOutput.Machine;
            string infoFileName = GetInfoFileName();
            // Once paths have changed, every previously recorded file may be out of date, so the
            // whole list is dropped, not only the entry for this file's path.
            if (_gcodeDirty) camOutput.GCodeFiles.Clear(); // 出力内容が変わるため、生成済みファイル情報を破棄
            progress.Report((0, 1, "Gコードの出力を開始"));
            bool debug = cbxDebug.Checked;
            RhinoDoc doc = Doc;

            // The axis computer built below is used only to compute work offsets; an axis type
            // that is not listed yields null, and the offset step is skipped.
            try // finally でストリーム Close を保証
            {
                // ワーク座標系のオフセット値の自動計算・登録
                // 確認ダイアログ対話を伴うため出力処理の前に事前処理
                var seedAx = machineData.MachineAxis switch
                {
                    MachineAxis.XYZ   => (AxisCompute?)new AxisCompute_XYZ  (null, machineData.RetractParams, null),
                    MachineAxis.XYZA  => new AxisCompute_XYZA (null, machineData.RetractParams, null),
                    MachineAxis.XYZB  => new AxisCompute_XYZB (null, machineData.RetractParams, null),
                    MachineAxis.XYZAC => new AxisCompute_XYZAC(null, machineData.FixFirstAnyC, machineData.RetractParams, machineData.SubDivideParams),
                    MachineAxis.BF6Ax => new AxisCompute_BF6Ax(null, machineData.RetractParams, machineData.SubDivideParams),
                    _ => null,
                };
                if (seedAx != null)
                {
                    // The default axis position supplies only axis names for the confirmation
                    // message.
                    var prevAxis = seedAx.DefaultAxisPos();
                    bool offsetChanged = false;
                    var offsetUpdated = new HashSet<string>(); // 今回の出力で更新済みのオフセット名（差込み登録の重複防止）
                    foreach (var tp in camOutput.ToolPaths)
                    {
                        if (!tp.OutputEnabled) continue; // 出力されない TP はスキップ
                        if (tp.Path == null) continue;
                        // Paths with no work system name, the "*STD" name, or no offset plane are
                        // skipped.
                        string oname = tp.Path.CNCWorkSystem?.Trim() ?? "";
                        if (string.IsNullOrEmpty(oname)) continue;
                        if (oname == "*STD") continue; // *STD は書き込み先・記録元にしない
                        if (string.IsNullOrWhiteSpace(tp.Path.OffsetPlaneName)) continue;
                        // HashSet.Add returns false for a name already seen, so each work system
                        // is handled once per output, by the first enabled tool path that names
                        // it.
                        if (!offsetUpdated.Add(oname)) continue; // 既に更新済みならスキップ
                        // Offsets are applied only when the computation succeeds and reports a
                        // defined work system; otherwise any source text is logged as the reason
                        // for skipping.
                        if (CPlaneTransform.TryComputeWorkOffset(doc, tp.Path.OffsetPlaneName, seedAx,
                                out double[] offsetVec, out bool isDefinedWS, out string? sourceInfo)
                            && isDefinedWS)
                        {
                            // Each value is labelled with its axis name when one exists, else with
                            // its index: names "XYZ" and values {10, 20, 5} give "X:10.000
                            // Y:20.000  Z:5.000".
                            var values = string.Join("  ", Enumerable.Range(0, offsetVec.Length)
                                .Select(i => $"{(prevAxis.AxisName != null && i < prevAxis.AxisName.Length ? prevAxis.AxisName[i] : i.ToString())}:{offsetVec[i]:F3}"));
                            // -1 means no slot holds this work system name yet, so a new one is
                            // registered below instead of asking for confirmation.
                            int existCode = machineData.WorkOffsetTable.DetectSameOffsetCode(oname);
                            if (existCode != -1)
                            {
                                var dr = MessageBox.Show(
                                    $"ワーク座標系 [{oname}] のオフセット値を更新しますか？\n{values}",
                                    "ワーク座標系オフセット更新",
                                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                                if (dr == DialogResult.OK)
                                {
                                    for (int ai = 0; ai < offsetVec.Length; ai++)
                                        machineData.WorkOffsetTable.SetOffset(existCode, ai, offsetVec[ai]);
                                    offsetChanged = true;
                                }
                            }
                            else
                            {
                                // Slot 0 is never filled automatically; the first slot with an
                                // empty code takes the name and the values, and when no slot is
                                // free nothing is registered.
                                for (int slot = 1; slot < WorkOffsetTable.Size; slot++)
                                {
                                    var slotCode = machineData.WorkOffsetTable.GetOffsetSystem(slot);
                                    if (slotCode != null && string.IsNullOrEmpty(slotCode.OffsetCode))
                                    {
                                        slotCode.OffsetCode = oname;
                                        for (int ai = 0; ai < offsetVec.Length; ai++)
                                            slotCode.SetOffset(ai, offsetVec[ai]);
                                        offsetChanged = true;
                                        break;
                                    }
                                }
                            }
                        }
                        else if (sourceInfo != null)
                        {
                            RhinoApp.WriteLine($"ワーク座標系 [{oname}] のオフセット自動計算をスキップ：{sourceInfo}");
                        }
                    }
                    // The property file is saved only when a table entry actually changed.
                    if (offsetChanged) PlugIn.CamProperty.SaveToLocalFile();
                }

                // Writes the raw G-code and the info text into the two writers and reports
                // progress along the way; a false result skips saving entirely.
                bool bret = camOutput.OutputToolPath(doc, debug, sw_gcode, sw_info, progress);
                if (bret)
                {
                    // The buffered G-code is post-formatted according to the machine's semicolon
                    // and character-set options, and the file is written with the matching
                    // encoding.
                    string gcodeText = GCodePostFormatter.Format(sw_gcode.ToString(), machineData.SemicolonToNewline, machineData.OutputCharSet);
                    File.WriteAllText(OutputGCodeFileName, gcodeText, GCodePostFormatter.GetEncoding(machineData.OutputCharSet));
                    // In non-debug mode the info text was already streamed to the file, so it is
                    // written here only from the debug buffer.
                    if (debug) File.WriteAllText(infoFileName, sw_info.ToString(), System.Text.Encoding.UTF8);
                    RhinoApp.WriteLine("ファイル保存正常");

                    // 同一パスの GCode 情報を上書き
                    camOutput.GCodeFiles.RemoveAll(f => f.FilePath == OutputGCodeFileName);
                    // Any record with the same path was removed just above, so each output path
                    // appears at most once in GCodeFiles.
                    GCodeFileInfo gCodeFileInfo = new GCodeFileInfo(OutputGCodeFileName, machineData);
                    camOutput.GCodeFiles.Add(gCodeFileInfo);
                    TVManager.UpdateCamGCodeFileNodes();

                    // 出力成功で変更フラグを解除
                    _gcodeDirty = false;

                    // gcode ファイルの保存後、アプリケーション起動が可能
                    String execFileName = machineData.ExecFileName.Trim();
                    // A non-blank ExecFileName is launched with the G-code path as its single
                    // argument; ArgumentList quotes paths that contain spaces.
                    if (execFileName != "")
                    {
                        RhinoApp.WriteLine($"アプリケーション起動:{execFileName}");
                        var psi = new ProcessStartInfo(execFileName);
                        psi.ArgumentList.Add(OutputGCodeFileName ?? "");
                        Process.Start(psi);
                    }
                }
            }
            finally
            {
                // 失敗・中断時もストリームを閉じる
                sw_gcode.Close();
                // Closing the StreamWriter in non-debug mode flushes the info file to disk.
                sw_info.Close();
                // A null text hides the progress bar and the status label.
                progress.Report((0, 1, null));
            }

            Doc.Views.Redraw();
            return true;
            }
            catch (InvalidOperationException ex)
            {
                // Logged as a warning and shown to the user without a stack trace, since this
                // exception type marks an expected abort.
                Log.Warning("Gコード出力を中止: {Message}", ex.Message);
                ElvovexRhinoWinForms.MessageOK(ex.Message, "Gコード出力エラー");
                return false;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Gコード出力で未処理の例外が発生しました");
                ElvovexRhinoWinForms.MessageOK($"Gコード出力でエラーが発生しました。\n{ex.Message}\n\n詳細はログファイルを確認してください。", "Gコード出力エラー");
                return false;
            }
            finally
            {
                prgGCodeOutput.Value = 0;
                lblGCodeStatus.Text = "";
                prgGCodeOutput.Visible = false;
                lblGCodeStatus.Visible = false;
                BtnGCodeOutput.Enabled = true;
                // Refreshes the text so the "* " prefix disappears after a successful output.
                UpdateGCodeOutputButton();
            }
        }

        private void TransferGCodeToSim(GCodeFileInfo gCodeFile)
        {
            // May return null when the simulation panel cannot be created; that case only warns.
            SIMPanelIntf? panel = PlugIn.EnsureGSimPanel();
            if (panel != null)
            {
                panel.LoadGCode(gCodeFile.FilePath, gCodeFile.Machine);
                // The G-code is loaded before the panel is opened, so it is already there when the
                // panel appears.
                Panels.OpenPanel(SIMPanel.PanelId); // 明示的にパネルを開く（GSimPanel:SIMPanel）
            }
            else
            {
                RhinoApp.WriteLine("GSimPanel異常");
                MessageBox.Show("シミュレーション用のパネルが開けない、もしくは異常です。", "機械シミュレーション連携",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// The checkbox values are stored on the plug-in before the script runs because the command
        /// reads them from there; they are also saved as settings for the next session.
        /// </summary>
        private void BtnExportSimPackage_Click(object sender, EventArgs e)
        {
            // スクリプト前に GUI の指定を渡す（スクリプトから Form を表示しない）
            PlugIn.PresetSimPackageExportFromCAMPanel = (ChkZipPackage.Checked, ChkRunAfterExport.Checked);
            PlugIn.Settings.SetBool(SettingsKeySimPackageExportZip, ChkZipPackage.Checked);
            PlugIn.Settings.SetBool(SettingsKeySimPackageExportRunAfter, ChkRunAfterExport.Checked);
            // コマンドスクリプトとして実行する
            RhinoApp.RunScript("_-" + CmdSimPackageExport.Instance.EnglishName, true);
        }

        public GCodeFileInfo? GetSelectedGCodeFile() => TVManager?.GetSelectedGCodeFile();

        private void BtnDelPath_Click(object sender, EventArgs e)
        {
            RhinoApp.RunScript("ElvovexClearToolPaths", true);
        }

        private void BtnUpdateConnection_Click(object sender, EventArgs e)
        {
            RhinoApp.RunScript("ElvovexUpdateToolPathConnections", true);
        }

        private void ChkCalcLayer_CheckedChanged(object sender, EventArgs e)
        {
            var doc = RhinoDoc.ActiveDoc;
            var layer = doc?.Layers.FindName("ELVOVEX_CAM");
            if (layer != null)
            {
                // The other direction of the layer sync; SyncCalcLayerCheckBox detaches this
                // handler while it sets Checked, so the two do not feed each other.
                layer.IsVisible = ChkCalcLayer.Checked;
                doc.Views.Redraw();
            }
        }

        private void BtnChangeMachine_Click(object sender, EventArgs e)
        {
            // A machine that fails the axis license check stops the change before any confirmation
            // appears.
            MachineData machineData = PlugIn.CamProperty.Machines.GetCurrentItem();
            if (machineData != null && !ElvovexRhinoWinForms.CheckMachineAxisLicenseOrAbort(machineData.MachineAxis))
                return;

            // すでに出力に機械データが入っている場合、確認ダイアログ
            if (PlugIn.CamOutputData.Machine != null)
            {
                // Answering No keeps the current machine; when none is set yet, the change happens
                // without asking.
                var result = MessageBox.Show("すでにCAM出力に加工機械が設定されています。変更しますか？", "確認",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.No)
                {
                    // いいえなら何もしない
                    return;
                }
            }
            CurrentMachineToCam();
        }

        // 戻り値 = 省略可能
        private bool CurrentMachineToCam() // テーブル上で現在指定されている機械をCAM出力に指定
        {
            // Returns false and leaves the output machine unchanged when the tree has no current
            // machine.
            var machineData = PlugIn.CamProperty.Machines.GetCurrentItem();
            if (machineData != null)
            {
                PlugIn.CamOutputData.Machine = machineData;
                TVManager.RefreshTreeView();
                return true;
            }
            return false;
        }

        private void BtnDebugUserString_Click(object sender, EventArgs e)
        {
            // The selection is read twice, once here for the empty check and again for the loop
            // below.
            var objref = Doc.Objects.GetSelectedObjects(false, false);
            if (objref.Count() == 0)
            {
                RhinoApp.WriteLine("選択オブジェクトがありません。");
                return;
            }

            var frmUserString = new UserStringForm();
            foreach (var obj in Doc.Objects.GetSelectedObjects(false, false))
            {
                frmUserString.AddLine(string.Format("Name={0} ID={1}", obj.Name, obj.Id.ToString()));
                // A key can hold several values, so each value of each key gets its own line,
                // followed by a blank separator after each object.
                NameValueCollection cols = obj.Attributes.GetUserStrings();
                foreach (string key in cols)
                {
                    string[] values = cols.GetValues(key);
                    foreach (string value in values)
                    {
                        frmUserString.AddLine(string.Format("[{0}] = {1}", key, value));
                    }
                }
                frmUserString.AddLine("");
            }
            frmUserString.ShowDialog();
        }

        private void BtnPVOutput_Click(object sender, EventArgs e)
        {
            // Only each path's PVLine is saved; per-layer ZLayerPVLines are not included.
            var alllist = new List_PVLine();
            foreach (var tp in PlugIn.CamOutputData.ToolPaths)
            {
                if (tp.PVLine != null)
                {
                    alllist.Add(tp.PVLine);
                }
            }

            if (alllist.Count == 0)
            {
                RhUtils.Error("出力するPVリストがありません。");
                return;
            }

            SaveFileDialog filedialog = new SaveFileDialog();
            string flt = "CAM PV ファイル(*.cpv)|*.cvp|すべてのファイル(*.*)|*.*";
            string msg = "CAM List_PVListの保存";
            ElvovexWinUtils.InitSaveDialog(filedialog, msg, "default", flt);
            // Cancelling the dialog saves nothing.
            if (filedialog.ShowDialog() == DialogResult.OK)
                alllist.SaveToXMLFile(filedialog.FileName);
        }

        private void BtnPVInput_Click(object sender, EventArgs e)
        {
            OpenFileDialog filedialog = new OpenFileDialog();
            string msg = "実行するファイルを選択";
            string filename = "";
            string flt = "CAM PV ファイル(*.cpv)|*.cvp|すべてのファイル(*.*)|*.*";
            string current_dir = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            ElvovexWinUtils.InitOpenDialog(filedialog, msg, filename, flt, current_dir);
            if (filedialog.ShowDialog() == DialogResult.OK)
            {
                var loadname = filedialog.FileName;
                // A null result means the file could not be read as a PV list.
                var alllist = List_PVLine.LoadFromXMLFile(loadname);
                if (alllist != null)
                {
                    RhUtils.DebugStr($"{alllist.Count} PVLine in file:{loadname}");
                    // The layers are prepared first so the calc and vector layer ids used below
                    // are valid.
                    RhUtils.PrepareToolPathLayers(Doc);
                    // #PVVECTOR: プロパティ単位可視化化に対応
                    foreach (var pvline in alllist)
                    {
                        pvline.DrawPVInDocument(Doc, ElvovexConfig.CurrentPVListVectorLength, RhUtils.ToolPathCalcLayerId, ElvovexConfig.CurrentPVListPlotInterval, RhUtils.ToolPathPvVectorLayerId);
                        // Each loaded PV line becomes a new unnamed tool path with default tool
                        // and path data on the world XY plane.
                        NamedToolPathData tp = new NamedToolPathData("", ToolData.GetDefault(), PathData.GetDefault(), Plane.WorldXY, null, pvline);
                        PlugIn.CamOutputData.ToolPaths.Add(tp);
                    }
                    Doc.Views.Redraw();
                    TVManager.RefreshTreeView();
                }
                else
                {
                    RhUtils.Error($"Could not read pvlist in file:{loadname}");
                }
            }
        }

        private void BtnAdd_Click(object sender, EventArgs e)
        {
            TVManager.InsertSelectedItem();
        }

        private void BtnDel_Click(object sender, EventArgs e)
        {
            TVManager.DeleteSelectedItem();
        }

        private void BtnUp_Click(object sender, EventArgs e)
        {
            TVManager.UpSelectedItem();
        }

        private void BtnDown_Click(object sender, EventArgs e)
        {
            TVManager.DownSelectedItem();
        }

        private void BtnUse_Click(object sender, EventArgs e)
        {
            // Only nodes whose Tag is a non-negative int index are item nodes; other nodes return
            // without any effect.
            var node = TVManager.GetSelectedNode();
            if (node == null) return;

            var dtgroup = TVManager.GetDataFromNode(node);
            int dindex = node.Tag is int tag1 ? tag1 : -1;

            if (dindex < 0) return;

            // The item's type decides which list gets a new current item; the tree is then
            // refreshed and the property file saved.
            if (dtgroup is MachineData m)
            {
                PlugIn.CamProperty.Machines.SetCurrentItem(m);
                TVManager.UpdatePropNodes();
                PlugIn.CamProperty.SaveToLocalFile();
                return;
            }

            if (dtgroup is ToolData t)
            {
                PlugIn.CamProperty.Tools.SetCurrentItem(t);
                TVManager.UpdatePropNodes();
                PlugIn.CamProperty.SaveToLocalFile();
                return;
            }

            if (dtgroup is PathData p)
            {
                PlugIn.CamProperty.Paths.SetCurrentItem(p);
                TVManager.UpdatePropNodes();
                PlugIn.CamProperty.SaveToLocalFile();
                return;
            }
        }

        private void BtnEdit_Click(object sender, EventArgs e)
        {
            TVManager.EditSelectedItem();
        }

        /// <summary>
        /// Tool-path data has no editor here and returns at once. The form mode combines a type
        /// flag with Select for a single item node or with Edit for a property node, and only
        /// property nodes load the full property data into the form.
        /// </summary>
        private void EditNodeData(object? sender, NeedEditNodeDataEventArgs e)
        {
            object dataToEdit = e.DataToEdit;
            FormMode mode = FormMode.None;
            if(dataToEdit is NamedToolPathData tp)
            {
                return;
            }
            if (dataToEdit is ToolData)
            {
                // Toolsは汎用
                mode = FormMode.ToolEditor;
            }
            else if (dataToEdit is MachineData)
            {
                // Machinesは汎用
                mode = FormMode.MachineConfig;
            }
            else if (dataToEdit is PathData)
            {
                mode = FormMode.RoughingConfig;
            }

            if (!e.IsPropNode)            // 個別のデータ
                mode |= FormMode.Select;    // 選択
            else
                mode |= FormMode.Edit;      // 編集

            if (mode != FormMode.None)
            {
                CamPropertyForm dlg = new CamPropertyForm();
                // Before saving, the form trims the machine list to the licensed limit, which it
                // reads through GetMaxMachineCount.
                dlg.BeforeSave = d => PlugIn.TrimMachinesToLimit(d);
                dlg.GetMaxMachineCount = () => PlugIn.Config.MaxMachineCount;
                if (e.IsPropNode)
                    dlg.SetPropertyData(PlugIn.CamProperty);
                dlg.SetFormMode(mode, dataToEdit);

                // After each save the tree is refreshed from the data.
                dlg.OnSave += PropertySave;
                dlg.ShowDialog(ElvovexRhinoWinForms.GetRhinoAppMainWindow());
            }
            else
            {
                ElvovexWinUtils.MessageOK("このノードには対応していません", "EditNodeData", MessageBoxIcon.Information);
            }
        }

        private void PropertySave(object? sender, EventArgs e)
        {
            TVManager.RefreshTreeView();
        }

        // 登録先のリストに新規データを追加(InsertIndex==-1)または挿入する
        private void InsertNodeData(object? sender, NeedInsertNodeDataEventArgs e)
        {
            // The target list is found by reference equality with the plug-in's lists; a list that
            // matches none of them adds nothing and leaves InsertData unset.
            var list = e.ListParent;
            var prop = PlugIn.CamProperty;
            if (list == prop.Tools.Items)
            {
                ToolData adddata = new ToolData();
                // The serial is shared by all types and only grows: after "New Tool0", the next
                // machine becomes "New Machine1".
                adddata.Name = "New Tool" + _newItemSerial++.ToString();
                AddOrInsert(adddata);
            }
            else if (list == prop.Machines.Items)
            {
                int max = PlugIn.Config.MaxMachineCount;
                // -1 means no limit; with a limit of 3 and 3 machines already listed, the insert
                // is refused and nothing is added.
                if (max != -1 && prop.Machines.Items.Count >= max)
                {
                    MessageBox.Show($"最大機械登録数は{max}台です。", "機械数制限",
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                MachineData adddata = new MachineData();
                adddata.Name = "New Machine" + _newItemSerial++.ToString();
                AddOrInsert(adddata);
            }
            else if (list == prop.Paths.Items)
            {
                PathData adddata = new PathData();
                adddata.Name = "New Path" + _newItemSerial++.ToString();
                AddOrInsert(adddata);
            }
            else if (list == PlugIn.CamOutputData.ToolPaths)
            {
                NamedToolPathData adddata = new NamedToolPathData();
                adddata.Name = "New ToolPath" + _newItemSerial++.ToString();
                AddOrInsert(adddata);
            }

            // InsertIndex -1 appends and any other value inserts at that index; InsertData hands
            // the new object back to the tree manager.
            void AddOrInsert(object data)
            {
                e.InsertData = data;
                if (e.InsertIndex == -1)
                    list.Add(data);
                else
                    list.Insert(e.InsertIndex, data);
            }
        }

        private void SetUserString(RhinoObject obj, string key, string value)
        {
            RhUtils.SetUserString(Doc, obj, key, value, true);
        }

        /// <summary>
        /// A box narrower than 1 in X or Y is widened by 0.5 on each side: X from 10.0 to 10.4
        /// becomes 9.5 to 10.9. The surface is flat at the box's minimum Z, and objects already
        /// carrying the same name are deleted first so the surface replaces them.
        /// </summary>
        public ObjRef CreateBaseSrf(BoundingBox bbox, string name, bool bVisible, Color col)
        {
            if ((bbox.Max.X - bbox.Min.X) < 1.0)
            {
                Point3d p2 = new Point3d(bbox.Min);
                p2.X = p2.X - 0.5;
                bbox.Min = p2;
                p2 = new Point3d(bbox.Max);
                p2.X = p2.X + 0.5;
                bbox.Max = p2;
            }
            if ((bbox.Max.Y - bbox.Min.Y) < 1.0)
            {
                Point3d p2 = new Point3d(bbox.Min);
                p2.Y = p2.Y - 0.5;
                bbox.Min = p2;
                p2 = new Point3d(bbox.Max);
                p2.Y = p2.Y + 0.5;
                bbox.Max = p2;
            }
            var pt0 = new Point3d(bbox.Min);
            double h = bbox.Min.Z;
            var pt1 = new Point3d(bbox.Min.X, bbox.Max.Y, h);
            var pt2 = new Point3d(bbox.Max.X, bbox.Max.Y, h);
            var pt3 = new Point3d(bbox.Max.X, bbox.Min.Y, h);
            RhUtils.DeleteObjectsByName(Doc, name);
            var nsurface = NurbsSurface.CreateFromCorners(pt0, pt1, pt2, pt3);
            var guid = Doc.Objects.AddSurface(nsurface);
            var obj_ref = new ObjRef(Doc, guid);
            RhUtils.ClearSetObjectName(Doc, obj_ref, name);
            RhUtils.SetObjectToToolpathLayer(Doc, obj_ref.Object(), Color.Blue);
            return obj_ref;
        }

        public List<ObjRef>? GetGroupObjectAndSelect(ObjRef aObjRef, bool aSelectOn)
        {
            RhinoObject rhobj = aObjRef.Object();
            if (rhobj == null) return null;

            List<ObjRef> objrefs = new List<ObjRef>();
            // DefaultIfEmpty turns an ungrouped object's empty list into {-1}, which matches no
            // group index, so no object is added for it.
            var selected_idx = (rhobj.Attributes.GetGroupList() ?? Array.Empty<int>()).DefaultIfEmpty(-1);

            // Only objects that are currently selectable are considered.
            var allObjs = Doc.Objects.GetObjectList(ObjectType.AnyObject)
                                     .Where(obj => obj.IsSelectable(true, false, false, false));
            foreach (var obj in allObjs)
            {
                var objGroupIndexSet = obj.Attributes.GetGroupList();
                if (objGroupIndexSet == null) continue;

                foreach (var objGroupIdx in obj.Attributes.GetGroupList())
                {
                    if (selected_idx.Contains(objGroupIdx))
                    {
                        obj.Select(aSelectOn);
                        objrefs.Add(new ObjRef(obj));
                    }
                }
            }
            Doc.Views.Redraw();
            return objrefs;
        }

        /// <summary>
        /// Returns null on cancel or failure; pre-selected objects are accepted, and with
        /// bAfterUnselect the selection is cleared after the pick.
        /// </summary>
        public static ObjRef? PickOne(RhinoDoc aDoc, string aMsg, ObjectType GeometryFilter = ObjectType.None, bool bAfterUnselect = true)
        {
            ObjRef? selObjRef = null;
            GetObject go = new GetObject();
            go.SetCommandPrompt(aMsg);
            go.GeometryFilter = GeometryFilter;
            go.AlreadySelectedObjectSelect = true;
            go.DeselectAllBeforePostSelect = false;
            go.EnableUnselectObjectsOnExit(false);
            go.EnablePreSelect(true, true);
            go.Get();
            if (go.CommandResult() != Rhino.Commands.Result.Success)
            {
                if (go.CommandResult() == Rhino.Commands.Result.Cancel)
                    RhUtils.DebugStr("中止しました。");
                else
                    RhUtils.DebugStr("選択に失敗しました。");
                return selObjRef;
            }

            selObjRef = go.Object(0);
            RhUtils.DebugStr("選択=>" + selObjRef.ObjectId.ToString());

            if (bAfterUnselect)
            {
                aDoc.Objects.UnselectAll();
                aDoc.Views.Redraw();
            }
            return selObjRef;
        }

        /// <summary>
        /// GetMultiple(1, 0) requires at least one object and sets no upper limit; GroupSelect
        /// makes a pick take its whole group, and null is returned on cancel or failure.
        /// </summary>
        public static ObjRef[]? MultipleGroupSelect(RhinoDoc aDoc, string aMsg, ObjectType GeometryFilter = ObjectType.None, bool bAfterUnselect = true)
        {
            ObjRef[]? selObjRef = null;

            GetObject go = new GetObject();
            go.SetCommandPrompt(aMsg);
            go.GeometryFilter = GeometryFilter;
            go.SubObjectSelect = false;
            go.GroupSelect = true;
            go.GetMultiple(1, 0);

            if (go.CommandResult() != Rhino.Commands.Result.Success)
            {
                if (go.CommandResult() == Rhino.Commands.Result.Cancel)
                    RhUtils.DebugStr("中止しました。");
                else
                    RhUtils.DebugStr("選択に失敗しました。");
                return selObjRef;
            }
            selObjRef = go.Objects();
            return selObjRef;
        }

        private void RedrawConnectionLines()
        {
            var doc = RhinoDoc.ActiveDoc;
            if (doc == null) return;
            // The redraw work belongs to the connection-update command; this only supplies the
            // active document.
            CmdUpdateToolPathConnectionsCommand.Instance.RedrawConnectionLines(doc);
        }

        /// <summary>出力対象の ToolPath に追従して、連結ライン上の順序マーク TextDot を書き換える</summary>
        private static void UpdateOrderDotTexts(RhinoDoc? doc, List<NamedToolPathData>? toolPaths)
        {
            // Only enabled paths that have a dot take a number: enabled, disabled, enabled gives
            // "1", "✕", "2", while paths without a dot are skipped and take no number.
            if (doc == null || toolPaths == null) return;
            int n = 0;
            foreach (var tp in toolPaths)
            {
                if (tp.OrderDotId == Guid.Empty) continue;
                var rhObj = doc.Objects.Find(tp.OrderDotId);
                if (rhObj?.Geometry is TextDot td)
                {
                    string label = tp.OutputEnabled ? (++n).ToString() : "✕";
                    td.Text = tp.BuildOrderDotText(label);
                    // TextDot geometry is replaced in the table, which is how the changed text
                    // reaches the document.
                    doc.Objects.Replace(new ObjRef(doc, tp.OrderDotId), td);
                }
            }
        }

        /// <summary>ツールパスノード選択時にRhinoオブジェクトを選択状態にする</summary>
        private void OnToolPathNodeSelected(object? sender, NamedToolPathData? tp)
        {
            var doc = RhinoDoc.ActiveDoc;
            if (doc == null) return;
            // Any previous selection is cleared, so only the chosen path's objects stay selected;
            // a null path simply clears the selection.
            doc.Objects.UnselectAll();
            if (tp == null)
            {
                doc.Views.Redraw();
                return;
            }
            foreach (var obj in GetToolPathObjects(tp, doc))
                obj.Select(true);
            doc.Views.Redraw();
        }

        /// <summary>ToolPath に属する Rhino オブジェクトを返す</summary>
        private static IEnumerable<RhinoObject> GetToolPathObjects(NamedToolPathData tp, RhinoDoc? doc)
        {
            // Sources are tried in order: group members, then GeometryIds, then ZLayers, and the
            // first non-empty source ends the enumeration. Being an iterator, it runs only when
            // the caller enumerates it.
            if (tp == null || doc == null) yield break;
            if (tp.GroupIndex >= 0)
            {
                var members = doc.Groups.GroupMembers(tp.GroupIndex);
                if (members != null && members.Length > 0)
                {
                    foreach (var obj in members) yield return obj;
                    yield break;
                }
            }
            if (tp.GeometryIds != null && tp.GeometryIds.Count > 0)
            {
                foreach (var id in tp.GeometryIds)
                {
                    var obj = doc.Objects.Find(id);
                    if (obj != null) yield return obj;
                }
                yield break;
            }
            if (tp.ZLayers != null)
            {
                foreach (var layer in tp.ZLayers)
                {
                    foreach (var id in layer)
                    {
                        var obj = doc.Objects.Find(id);
                        if (obj != null) yield return obj;
                    }
                }
            }
        }

        /// <summary>ツールパスの Rhino オブジェクトを削除してレイヤー上の残骸を除去する</summary>
        private void DeleteToolPathGeometry(IEnumerable<NamedToolPathData>? toolPaths)
        {
            var doc = RhinoDoc.ActiveDoc;
            if (doc == null || toolPaths == null) return;
            foreach (var tp in toolPaths)
            {
                if (tp == null) continue;

                // 削除対象の ID を収集（重複排除）
                var ids = new HashSet<Guid>();
                foreach (var obj in GetToolPathObjects(tp, doc))
                    ids.Add(obj.Id);
                if (tp.OrderDotId != Guid.Empty)
                {
                    ids.Add(tp.OrderDotId);
                    // 順序マークが属するグループのメンバーも削除対象に含める
                    var orderDot = doc.Objects.Find(tp.OrderDotId);
                    // Every member of each group the order dot belongs to is collected as well.
                    var grpIdx = orderDot?.Attributes.GetGroupList();
                    if (grpIdx != null)
                    {
                        foreach (var gidx in grpIdx)
                            foreach (var obj in doc.Groups.GroupMembers(gidx) ?? Array.Empty<RhinoObject>())
                                ids.Add(obj.Id);
                    }
                }
                // A path with no objects left in the document is skipped without any message.
                if (ids.Count == 0) continue;

                // 収集した ID を一括削除
                int deleted = doc.Objects.Delete(ids, quiet: true);
                // A shortfall marks the path Broken, which CheckGCodeOutputCondition then refuses
                // while it is enabled, and the loop stops, leaving any later paths' objects in
                // place.
                if (deleted != ids.Count)
                {
                    // 削除数が一致しない場合はオブジェクトが残っている可能性がある
                    tp.State = ToolPathState.Broken;
                    var msg = $"{deleted}/{ids.Count} のツールパス・オブジェクトが削除できませんでした。";
                    Log.WarnRaw($"DeleteToolPathGeometry: {msg} (ToolPath={tp.Name})");
                    ElvovexRhinoWinForms.MessageOK(msg, "ツールパス削除エラー");
                    break; // 残存オブジェクトが紛れた場合の事故を防止
                }
            }
            // Runs after the loop, whether or not it stopped early, and clears PV block
            // definitions that nothing uses any more.
            RhUtils.DeleteUnusedCamPvBlockDefs(doc);
            doc.Views.Redraw();
        }

        private void SetToolPathVisibility(NamedToolPathData tp, bool visible)
        {
            var doc = RhinoDoc.ActiveDoc;
            if (doc == null || tp == null) return;
            // Uses the same object set as selection and deletion, so visibility follows the group,
            // id or Z-layer source that GetToolPathObjects picks.
            foreach (var obj in GetToolPathObjects(tp, doc))
            {
                if (visible) doc.Objects.Show(obj.Id, false);
                else doc.Objects.Hide(obj.Id, false);
            }
            doc.Views.Redraw();
        }

    }
}
