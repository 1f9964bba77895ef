/*
 * Drives the machine-simulation panel. Enabling links the machine data, creates a simulation
 * object that matches the machine's axis layout, defines the work block and shows the machine;
 * disabling undoes these steps. The play buttons, the timeline trackbar and a timer move the
 * simulation, and the timer also picks up a plugin flag that asks for the G-code to be transferred
 * again. The selected tab sets the mode, which decides which grids, buttons and the G-code editor
 * can be edited, and leaving a mode can commit edits or trigger a rebuild. The panel also loads
 * and saves machine settings, imports SIM packages and imports the machine model file into the
 * document. State shared across these paths includes PlugIn.MachineSimEnable, MachineSim, Machine,
 * _prevMode and _simRebuildPending.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using ELVOVEX.Forms;
using ELVOVEX.Libs;

namespace IxneRa
{
//--------------------------------------------------------------
//  パネル
//--------------------------------------------------------------
    public partial class SIMPanel : UserControl, SIMPanelIntf
    {

    #region 機械

        /// <summary> Rhinoから削除 </summary>
        public void UnlinkMachine()
        {
            // The steps run in this order: restore the auto-selected objects, delete the
            // ELVOVEX_SIM layer tree and its blocks, clear the import key, then drop the
            // simulation object. DisposeMachineSim also sets MachineSimEnable to false.
            RestoreSimAutoSelectObjects();
            RhUtils.DeleteLayerTreeWithBlocksRepeating(Doc, "ELVOVEX_SIM", "ElvovexSim", TrackBarDurationTicksPerSec);
            _importedMachineKey = ""; // 再インポートを促す目印もクリア
            DisposeMachineSim();
        }

    #endregion

        //--------------------------------------------------------------
        //  機械
        //--------------------------------------------------------------
    #region "機械"



        private void BtnEnable_Click(object sender, EventArgs e)
        {
            // The button toggles against the plugin flag, not against its own state. Enabling is
            // handed to EnableSimulationCore, which the SIM package import also calls.
            bool enableIt = !PlugIn.MachineSimEnable;

            if (enableIt)
            {
                EnableSimulationCore();
                return;
            }

            // ---- 無効化 ----
            if (MachineSim == null)
            {
                // Disabling needs an existing simulation object, because the steps below undefine
                // its work block and hide its machine.
                RhUtils.Error("BtnEnable_Click() MachineSim == nullです");
                return;
            }

            // Playback is stopped first. The work block is then undefined through BtnUndefWork,
            // which BlockNameGuid_From_Button maps to the same Work.Items[0] entry as BtnWork, and
            // the machine is hidden.
            try
            {
                UpdatePlayState(PlayState.Stop, true);
                UndefSimBlock(BtnUndefWork, null);
                ShowMachine(false);
            }
            finally
            {
                // This runs inside finally, so the block manager is refreshed and the flag is
                // switched off even if undefining or hiding throws.
                PlugIn.UpdateBlockManager();

                // 非表示にする
                SetSimulationEnable(false);
            }

            // 図面内のシミュレーションブロックを検査
            try { CheckSimBlocks_InDocument(); }
            catch (Exception sweepEx) { RhUtils.DebugStr("[SIMPanel] CheckSimBlocks_InDocument failed: " + sweepEx.Message); }
        }

        /// <summary>
        /// シミュレーションの有効化（BtnEnable・SIMパッケージ取込から共用）。
        /// </summary>
        private void EnableSimulationCore()
        {
            // Returns at once when simulation is already enabled, so an auto-enable after a
            // package import does not redefine the blocks a second time.
            if (PlugIn.MachineSimEnable) return;

            // LinkMachine must succeed before anything below runs. On failure a message is shown
            // and the enabled state stays unchanged.
            if (!LinkMachine())
            {
                RhUtils.Error("有効化できません。機械(MachineData)が設定されていないか、機械シミュレーションを生成できません。");
                return;
            }
            if (MachineSim == null)
            {
                RhUtils.Error("EnableSimulationCore() MachineSim == nullです");
                return;
            }

            // Playback stops, and the work block is undefined and the machine hidden before the
            // block is defined again. The block is defined either from every visible object
            // (config SimAutoSelectAll) or through DefineSimBlock, and the machine is shown last.
            try
            {
                UpdatePlayState(PlayState.Stop, true);

                UndefSimBlock(BtnWork, null);
                ShowMachine(false);

                if (PlugIn.Config.SimAutoSelectAll)
                    DefineSimBlockAllVisible(BtnWork);
                else
                    DefineSimBlock(BtnWork, null);

                ShowMachine(true);
            }
            finally
            {
                // Runs even if defining the block throws, so SetSimulationEnable(true) still
                // creates the simulation object and updates the button colour and play state.
                PlugIn.UpdateBlockManager();

                // 表示にする
                SetSimulationEnable(true);
            }

            // When no G-code has produced simulation blocks yet, the simulation is reset to its
            // initial state so the machine has a defined pose.
            if (GCodeSim == null || GCodeSim.SimBlocks == null || GCodeSim.SimBlocks.Count == 0)
                InitializeSimToInitialState();

            // 図面内のシミュレーションブロックを検査
            try { CheckSimBlocks_InDocument(); }
            catch (Exception checkEx) { RhUtils.DebugStr("[SIMPanel] CheckSimBlocks_InDocument failed: " + checkEx.Message); }
        }

        //--------------------------------------------------------

        bool SetSimulationEnable(bool enable, bool init = false)
        {
            // With enable=true, CreateMachineSim runs first and keeps an existing simulation of
            // the same type, and false is returned if none exists. With enable=false and no
            // simulation, only the flag is cleared and true is returned. The finally block runs on
            // every one of these returns.
            try
            {
                if (enable)
                {
                    CreateMachineSim(Machine);
                    if (MachineSim == null)
                    {
                        RhUtils.Error("SetSimulationEnable() MachineSimが生成できません。");
                        return false;
                    }
                }
                if (MachineSim == null)
                {
                    if (enable)
                    {
                        RhUtils.Error("SetSimulationEnable() MachineSimが存在しません");
                        return false;
                    }
                    PlugIn.MachineSimEnable = false;
                    return true;                // 処理済みであるのでOK
                }

                // 初期化パス: OFF への切り替え時、ワークのブロック定義が残っていれば解除する。
                if (init && !enable)
                {
                    // BlockManager cannot be null here because MachineSim was checked above. The
                    // work block is undefined only if its block definition is still in the
                    // document.
                    if (ElvovexUtilsBlock.IsBlockDefExists(Doc, BlockManager.Work.Get(0).BlockName))
                        UndefSimBlock(BtnWork, null);
                    ShowMachine(false);
                }

                // The plugin flag and the simulation's AnimationEnable are always set together to
                // the same value.
                PlugIn.MachineSimEnable = enable;
                MachineSim.AnimationEnable = enable;
                return true;
            }
            finally
            {
                if (PlugIn.MachineSimEnable)
                {
                    // Calling the trackbar handler with null arguments re-runs UpdateSimulation at
                    // the trackbar's current time, unless TrackBarDurationCallbackEnable is false.
                    TrackBarDuration_ValueChanged(null, null);
                    BtnEnable.BackColor = Color.Yellow;
                }
                else
                {
                    BtnEnable.BackColor = System.Drawing.SystemColors.Control;
                }

                // The current play state is forced through again, so the play buttons and JOG
                // buttons match the new enabled state.
                UpdatePlayState(CurrentPlayState, true);
                UpdateManualEditable();
            }
        }

        public void BtnImportFile_Click(object sender, EventArgs e)
        {
            ImportMachine(Doc);
        }

        /// <summary> レイヤー削除 </summary>
        private void BtnDelMachineLayer_Click(object sender, EventArgs e)
        {
            // Deletes only the layers and blocks. Unlike UnlinkMachine it leaves MachineSim, the
            // import key and the enabled flag unchanged.
            RhUtils.DeleteLayerTreeWithBlocksRepeating(Doc, "ELVOVEX_SIM", "ElvovexSim", TrackBarDurationTicksPerSec);
        }

    #endregion

        //--------------------------------------------------------------
        //  プレイコントロール
        //--------------------------------------------------------------
    #region "プレイコントロール"


        private void BtnPlay_Click(object sender, EventArgs e)
        {
            // Play always starts from time 0. Use Pause to resume from the current position.
            CurrentDurationSec = 0; // 始点位置にして再生開始
            UpdatePlayState(PlayState.Play);   // updatePlayButtons()で対応するトグルボタンと同じ内容になる。
        }

        private void BtnPause_Click(object sender, EventArgs e)
        {
            // Only toggles between Play and Pause. While stopped, pressing Pause does nothing.
            if (CurrentPlayState == PlayState.Pause)
                UpdatePlayState(PlayState.Play); // updatePlayButtons()で対応するトグルボタンと同じ内容になる。
            else if (CurrentPlayState == PlayState.Play)
                UpdatePlayState(PlayState.Pause); // updatePlayButtons()で対応するトグルボタンと同じ内容になる。
        }

        private void BtnReset_Click(object sender, EventArgs e)
        {
            // The limit-error highlight is cleared before stopping, so the G-code background
            // returns to its mode colour.
            ClearLimitErrorHighlight(); // ストップはエラー強調を解除して停止へ
            UpdatePlayState(PlayState.Stop);   // updatePlayButtons()で対応するトグルボタンと同じ内容になる。
        }

    #endregion

        //--------------------------------------------------------------
        //  タイマー
        //--------------------------------------------------------------
    #region "タイマー"

        private void TrackBarDuration_ValueChanged(object sender, EventArgs e)
        {
            // Lets code change TrackBarDuration.Value without moving the simulation.
            if (TrackBarDurationCallbackEnable == false)
                return;

            // MinValue makes the real-time step start again from the new position instead of
            // adding the time that passed before the jump.
            _PrevSimTime = DateTime.MinValue;   // リアルタイム進行の基準時間をリセット
            // The trackbar counts tenths of a second, so a Value of 125 becomes 12.5 s.
            CurrentDurationSec = TrackBarDuration.Value / 10.0;
            UpdateSimulation(CurrentDurationSec);
        }

        /// <summary>
        /// 変化がない部分を書き換えないようにするとちょっとは速くなる
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // パネルが Dispose 済み（またはハンドル未作成）の間は早期リターン
            if (IsDisposed || !IsHandleCreated) return;

            // The G-code is only transferred while the panel is visible, so the update flag stays
            // set until the panel is shown. TimerProc below runs on every tick whether the panel
            // is visible or not.
            if (Visible)
            {
                if (PlugIn.GCodeSimUpdated)
                {
                    // 先に解除し、失敗したら復帰して再試行できるようにする
                    PlugIn.GCodeSimUpdated = false;
                    try
                    {
                        // UpdateDocument refreshes the machine display, checks the simulation
                        // blocks, parses the G-code and reapplies the enabled state.
                        UpdateDocument(true);   // Gコードファイルの転送
                    }
                    catch (Exception ex)
                    {
                        // タイマーから伝播する例外はプロセスを殺す。再試行できるよう復帰
                        PlugIn.GCodeSimUpdated = true;
                        RhinoApp.WriteLine("[SIMPanel] 自動転送(UpdateDocument)で例外。Gコード転送を再試行します: " + ex.Message);
                        ELVOVEX.Libs.RhUtils.DebugStr($"[SIMPanel] UpdateDocument failed: {ex}");
                    }
                }
            }

            // Runs after any transfer attempt, including a failed one whose flag was restored for
            // the next tick.
            TimerProc();

        }



        #endregion

        //--------------------------------------------------------------
        //  設定パネルの表示コントロール
        //--------------------------------------------------------------
    #region "設定タブ"

        /// <summary>
        /// Config編集モード（TabConfig または TabSetup）であれば各設定表・登録ボタンを編集可にする
        /// </summary>
        private void UpdateConfigEditable()
        {
            // ModeOf returns Config for both TabConfig and TabSetup, so both tabs make the tables
            // editable.
            bool editable = (CurrentMode == SimMode.Config);

            DGV_ToolLength.ReadOnly = !editable;
            DGV_WorkSystem.ReadOnly = !editable;
            DGV_SimTable.ReadOnly = !editable;
            DGV_Limit.ReadOnly = !editable;

            // Read-only tables get the same light grey as the read-only G-code editor.
            Color bg = editable ? SystemColors.Window : Color.FromArgb(245, 245, 245);
            DGV_ToolLength.DefaultCellStyle.BackColor = bg;
            DGV_WorkSystem.DefaultCellStyle.BackColor = bg;
            DGV_SimTable.DefaultCellStyle.BackColor = bg;
            DGV_Limit.DefaultCellStyle.BackColor = bg;

            // 導入タブ上のボタンは Config モード中のみ押下可能
            foreach (Control c in TabSetupCAD.Controls)
                if (c is Button b)
                    b.Enabled = editable;

            // SIMパッケージの取込は常に可能
            BtnImportSimPackage.Enabled = true;

            // Configサブタブ
            UpdateInitTabEditable(editable);

            // JOG（Config 中は無効化）
            UpdateManualEditable();
        }

        /// <summary> JOG 操作は Manual モードかつシミュレーション有効時のみ可能 </summary>
        private void UpdateManualEditable()
        {
            // JOG needs both the Manual tab and enabled simulation. SetSimulationEnable calls this
            // too, so the buttons follow the enable toggle.
            bool editable = (CurrentMode == SimMode.Manual) && PlugIn.MachineSimEnable;

            BtnPlus.Enabled = editable;
            BtnMinus.Enabled = editable;
            BtnOrg.Enabled = editable;
            CbJog.Enabled = editable;
        }

    #endregion

        //--------------------------------------------------------------
        //  コード編集タブ
        //--------------------------------------------------------------
    #region "コード編集タブ"

        // ---- 変化で再構築トリガー ----

        /// <summary>変化で再構築をマークする（ReapplySimulationInitialSettings が実際に適用）</summary>
        private void MarkSimRebuildPending()
        {
            // Only sets the flag. The rebuild happens when the Config tab is left, through
            // ReapplySimulationInitialSettings.
            _simRebuildPending = true;
        }

        /// <summary> Gコードテキストが在るなら UpdateGCodeText(false) で再構築、
        /// 無ければシミュレーション有効時のみ InitializeSimToInitialState で初期状態に戻す</summary>
        private void RebuildSimForCurrentSettings()
        {
            // The flag is cleared before rebuilding, so a rebuild that throws does not run again
            // on the next exit from Config.
            _simRebuildPending = false;
            // If G-code text exists it is parsed again. If there is none, the initial state is
            // restored only while simulation is enabled; when disabled, nothing happens.
            if (!string.IsNullOrWhiteSpace(PlugIn.GCodeText))
                UpdateGCodeText(false);
            else if (PlugIn.MachineSimEnable) // 動いているときだけ初期状態へ戻す
                InitializeSimToInitialState();
        }

        // ---- コード編集モード ----

        /// <summary>現在の SimMode。モード＝選択中タブ（ModeOf）。</summary>
        SimMode CurrentMode { get => ModeOf(TabControl.SelectedTab); }

        /// <summary>タブ→モードの対応</summary>
        SimMode ModeOf(TabPage tab)
        {
            // Maps each tab to a mode. Any other tab, including a null selection, counts as Auto.
            if (tab == TabGCode)   return SimMode.Edit;    // コード編集
            if (tab == TabManual)  return SimMode.Manual;  // JOG
            if (tab == TabConfig || tab == TabSetup)  return SimMode.Config;  // 設定／導入 → 編集可
            return SimMode.Auto;                           // それ以外 → 自動
        }

        // ---- モード変更 ----

        /// <summary> TabControl で選択されたタブに応じてモードを切り替える </summary>
        private void TabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // モードが変わったときだけ各種処理
            SimMode newMode = CurrentMode;
            // Runs only when the mode actually changes. Leaving Edit commits the text and restyles
            // it, leaving Config applies a pending rebuild, entering Auto always rebuilds, and
            // entering Edit stops playback. Entering Manual or Config only updates what can be
            // edited.
            if (newMode != _prevMode)
            {
                // 旧モード終了処理
                switch (_prevMode)
                {
                    case SimMode.Edit:      // コード編集を終了してモードを変更する
                        UpdateGCodeText(true);   // テキスト格納配列にも反映させる
                        ApplyGCodeStylesAll();                   // コード全体のスタイル更新
                        break;
                    case SimMode.Config: // 設定タブを閉じたら設定変更を反映
                        ReapplySimulationInitialSettings();
                        break;
                }
                // 新モード開始処理
                switch (newMode)
                {
                    case SimMode.Auto:      // 自動モードに戻ったらシミュレーションを再構築する
                        RebuildSimForCurrentSettings();
                        break;
                    case SimMode.Edit:       // コード編集モードへ入ったら停止する
                        UpdatePlayState(PlayState.Stop, false);  // updatePlayButtons()で対応するトグルボタンと同じ内容になる。
                        break;
                }

                // _prevMode must be updated here, or the next tab change would run the exit steps
                // for the wrong mode.
                _prevMode = newMode;
                UpdateGCodeEditable();
                UpdateConfigEditable();
            }

            // Runs on every tab change, including a switch between TabConfig and TabSetup, which
            // keeps the same mode.
            RelocateTxtGCode();
        }

        /// <summary>
        /// モードに応じて TxtGCode の編集可否と地色を切り替える
        ///   Edit  : 編集可・白地
        ///   それ以外: 読み取り専用・灰色地
        /// </summary>
        void UpdateGCodeEditable()
        {
            // Only Edit mode makes the Scintilla text writable.
            bool editable = (CurrentMode == SimMode.Edit);

            TxtGCode.ReadOnly = !editable;
            ApplyGCodeBackColor();
        }

        /// <summary>
        /// TxtGCode の背景を現在モードに合わせて塗る（Edit=白／それ以外=灰色）。
        /// StyleClearAll() は全スタイルを初期化するため、装飾定義を最後に再設定する。
        /// </summary>
        void ApplyGCodeBackColor()
        {
            // 限界エラー行強調中の背景（最優先）
            Color bg = _limitErrorHighlighted
                ? LimitErrorBgColor
                : (CurrentMode == SimMode.Edit ? SystemColors.Window : Color.FromArgb(245, 245, 245));
            // Style 32 is Scintilla's default style. StyleClearAll copies it into every style,
            // which also wipes the syntax colours, so those are set again right after. The
            // limit-error colour takes priority over the mode colour.
            TxtGCode.Styles[32].BackColor = bg;   // Scintilla の既定スタイル
            TxtGCode.StyleClearAll();
            ApplyGCodeSyntaxStyleDefs();  // 装飾定義を改めて設定
        }

        /// <summary> Gコード装飾のスタイル定義（StyleClearAll後に必ず再定義する）</summary>
        private void ApplyGCodeSyntaxStyleDefs()
        {
            // Each of the five G-code style indices gets its own colour, and comments are also
            // italic. Any new style must be added here or the next StyleClearAll will erase it.
            TxtGCode.Styles[GCodeStyleCommand].ForeColor = Color.Blue;     // 実行カーソル行の文字色
            TxtGCode.Styles[GCodeStyleCommand].Bold = true;
            TxtGCode.Styles[GCodeStyleLineNum].ForeColor = Color.Gray;
            TxtGCode.Styles[GCodeStyleComment].ForeColor = Color.Green; TxtGCode.Styles[GCodeStyleComment].Italic = true;
            TxtGCode.Styles[GCodeStyleAxis].ForeColor = Color.DarkCyan;
            TxtGCode.Styles[GCodeStyleParam].ForeColor = Color.DarkMagenta;
        }

        // ---- シミュレーション設定パネル（一部）----

        /// <summary>設定変更があればシミュレーションを再構築する</summary>
        void ReapplySimulationInitialSettings()
        {
            // Rebuilds only when a setting change was marked while in Config. Leaving Config
            // without changes costs nothing.
            if (!_simRebuildPending) return;   // 設定変更前 = 再構築不要
            RebuildSimForCurrentSettings();
        }

        private void CbxG53Pos_CheckedChanged(object sender, EventArgs e)
        {
            // Re-displays the current position of the axis last chosen for manual moves, so the
            // G53 option takes effect at once.
            UpdateCurrentPosition_ForPanel(_currentAxis_ForManualMove);
        }

    #endregion

        private void TxtGCode_KeyDown(object sender, KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+M does not match.
            RhUtils.DebugStr("e.Modifiers=" + e.Modifiers.ToString());
            RhUtils.DebugStr("e.KeyCode=" + e.KeyCode.ToString());

            // Ctrl のシフトキー
            if (e.Modifiers == Keys.Control)
            {
                // Ctrl+M（改行コードを挿入する）
                if (e.KeyCode == Keys.M)
                {
                    if (TxtGCode.ReadOnly == false) // 編集可
                    {
                        RhUtils.DebugStr("Control+M");
                        // A bare LF is inserted in place of the selection. Suppressing the key
                        // stops Scintilla from also handling Ctrl+M itself.
                        TxtGCode.ReplaceSelection("\n");
                        e.SuppressKeyPress = true;      // 他のコントロールにキーイベントを渡さなくする
                    }
                }
            }
        }



        //--------------------------------------------------------------
        //  文字表示と解析
        //--------------------------------------------------------------
    #region "文字表示と解析"

        private void UpdateDocument(bool isGCodeUpdate)
        {
            RhUtils.DebugStr(
                    $"[SIMPanel] UpdateDocument(isGCodeUpdate={isGCodeUpdate}) " +
                    $"MachineSim={(MachineSim == null ? "null" : "ok")} " +
                    $"Enable={PlugIn.MachineSimEnable} GCodeLen={PlugIn.GCodeText?.Length ?? 0}");

            // The machine display is refreshed and the document's blocks are checked before the
            // G-code is parsed.
            RefreshMachineDisplay();           // 機械の更新を反映

            // 図面内のシミュレーションブロックを検査
            try { CheckSimBlocks_InDocument(); }
            catch (Exception checkEx) { RhUtils.DebugStr("[SIMPanel] CheckSimBlocks_InDocument failed: " + checkEx.Message); }

            if (isGCodeUpdate == true)
                UpdateGCodeText(false);         // GCode解析

            // init=true means that when simulation is off and a work block definition remains, it
            // is undefined and the machine hidden. When simulation is on, the existing MachineSim
            // is kept.
            SetSimulationEnable(PlugIn.MachineSimEnable, true);   // 現在の有効状態でシミュレーションを再適用
        }

        #endregion

        //--------------------------------------------------------------
        // フォームイベントなど
        //--------------------------------------------------------------
    #region "フォーム変更イベント"


        private void TbOverride_ValueChanged(object sender, EventArgs e)
        {
            double multi;

            // The slider maps to a logarithmic override. With t = Value/Maximum, the result is
            // 10^(1+2t) percent, so t=0 gives 10%, t=0.5 gives 100% and t=1 gives 1000%. A Value
            // of 0 gives 0% rather than 10%.
            if (TbOverride.Value > 0)
            {
                double log_min = 1;       // 10^1 = 10
                double log_max = 3;       // 10^3 = 1000
                double t = (double)TbOverride.Value / TbOverride.Maximum;  // 0..1
                double log_val = log_min + (log_max - log_min) * t;        // 1..3
                multi = Math.Pow(10, log_val);                             // 10..1000
            }
            else
                multi = 0;

            // The percentage is rounded to an integer before it is stored, so ExecOverride moves
            // in steps of 0.01 (for example, 100% becomes 1.0).
            int percent = (int)Math.Round(multi);

            BtnOverride.Text = percent.ToString() + "%";

            ExecOverride = percent / 100.0;
        }


        private void BtnOverride_Click(object sender, EventArgs e)
        {
            // Integer halving gives exactly 100% only when Maximum is even. For example, with
            // Maximum 101 the value is 50, t is about 0.495 and the result is about 98%.
            TbOverride.Value = TbOverride.Maximum / 2; //半分（log的に100%）
        }

        private void BtnConf_Click(object sender, EventArgs e)
        {
            // Runs the machine-simulation command by its English name and echoes it to the command
            // line.
            RhinoApp.RunScript(CmdMachineSim.Instance.EnglishName, true);
        }

    #endregion

        //--------------------------------------------------------------
        //  マシンパネルと同様の機械設定入力
        //--------------------------------------------------------------
    #region "マシンパネルと同様の機械設定入力"

        private void BtnLoadMachineCfg_Click(object sender, EventArgs e)
        {
            var dlg = new Rhino.UI.OpenFileDialog
            {
                Title = "機械設定の読込",
                Filter = "機械設定ファイル (*.dat)|*.dat|すべてのファイル (*.*)|*.*",
                InitialDirectory = ElvovexDataStore.MachinesFolder(),
                FileName = GSimMachineFileName
            };

            if (!dlg.ShowOpenDialog())
                return;

            try
            {
                // Reads a MachineData XML file. Any exception from loading, applying or parsing is
                // caught below and shown as a message.
                var loaded = XmlHelper.LoadFromXml<MachineData>(dlg.FileName);

            if (loaded == null)
            {
                ElvovexRhinoWinForms.MessageOK("機械設定を読み込めませんでした。", "確認");
                return;
            }

            // The panel's machine is replaced only after a non-null load. The G-code is then
            // parsed again so it uses the new machine.
            Machine = loaded;
            ApplyMachineToPanel(Machine);
            UpdateGCodeText(false);
            }
            catch (Exception ex)
            {
                ElvovexRhinoWinForms.MessageOK("機械設定の読込に失敗しました:\n" + ex.Message, "エラー");
            }
        }


        /// <summary>
        /// SIMパッケージの取込（CmdSimPackageImport の起動）。
        /// </summary>
        private void BtnImportSimPackage_Click(object sender, EventArgs e)
        {
            // 取込コマンドを実行
            RhinoApp.RunScript("_-" + CmdSimPackageImport.Instance.EnglishName + " MergeLayers=_No AutoEnable=_No _Enter", false);
        }
   

        /// <summary>
        /// SIMパッケージ(*.smpsim / *.smpsim_z)の取込。CmdSimPackageImport から呼ばれる。
        /// filePath 省略時はダイアログで選択。autoEnable が真で読込成功なら シミュを有効化する。
        /// </summary>
        public bool ImportSimPackageInteractive(string filePath, bool mergeLayers, bool autoEnable)
        {
            try
            {
                // Steps: pick the file, load the XML (unzipping first if needed), choose which
                // machine to use, load the bundled G-code, then insert the bundled 3dm as a block.
                // Missing G-code or 3dm files only warn, so true is still returned. Any exception
                // is logged and shown, and false is returned.
                var doc = Doc;

                // 1) ファイル選択
                if (string.IsNullOrEmpty(filePath))
                {
                    var ofd = new Rhino.UI.OpenFileDialog
                    {
                        Title = "SIMパッケージの取込",
                        Filter = "SIMパッケージ (*.smpsim;*.smpsim_z)|*.smpsim;*.smpsim_z|すべてのファイル (*.*)|*.*",
                        InitialDirectory = ElvovexDataStore.SimWorkFolder()
                    };
                    // Cancelling the dialog returns false with no changes made.
                    if (!ofd.ShowOpenDialog()) return false;
                    filePath = ofd.FileName;
                }
                if (!File.Exists(filePath))
                {
                    ElvovexRhinoWinForms.MessageOK("SIMパッケージファイルが見つかりません:\n" + filePath, "SIMパッケージ取込");
                    return false;
                }

                // 2) .smpsim_z の展開と XML ロード
                string xmlPath = SimPackageIO.IsZipPackage(filePath)
                                 ? SimPackageIO.UnzipToWork(filePath)
                                 : filePath;
                // A zipped package is extracted into the work folder first, and its XML path is
                // used. The folder of that XML is then where bundled files are looked up.
                var pkg = SimPackage.LoadFromXml(xmlPath);

                // パッケージのフォルダ（同梱モデル・同梱Gコードの解決に使う）
                string workDir = Path.GetDirectoryName(xmlPath) ?? ElvovexDataStore.SimWorkFolder();

                // 3) 機械設定の使用確認（Yes=パッケージ付随の機械／No=このインスタンスの機械）
                if (pkg.Machine == null)
                {
                    ElvovexRhinoWinForms.MessageOK("パッケージに機械設定が含まれていません。受け側の機械で続行します。", "SIMパッケージ取込");
                }
                else
                {
                    // Yes copies the package machine, points its model paths at bundled files,
                    // offers to relink a missing model and applies it to the panel. No keeps the
                    // current machine. Cancel aborts before any G-code or geometry is loaded.
                    var ask = Rhino.UI.Dialogs.ShowMessageBox(
                        "シミュレーションに使う機械設定を選んでください。\n\n" +
                        "[はい]  … パッケージ付随の機械（" + pkg.Machine.Name + "）を使う（推奨・Gコードと整合）\n" +
                        "[いいえ] … このインスタンスの機械を使う\n" +
                        "[キャンセル] … 取込を中止",
                        "SIMパッケージ取込：機械設定の選択",
                        MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Question);
                    if (ask == DialogResult.Cancel) return false;

                    if (ask == DialogResult.Yes)
                    {
                        // The package's machine is copied before its model paths are changed
                        // below.
                        Machine = pkg.Machine.CreateCopy();

                        // 付随機械のモデルパスをパッケージ同梱のモデルへ解決し、無ければ再リンクを促す
                        ResolveBundledMachineModel(Machine, workDir);
                        EnsureMachineModelLinked(Machine);

                        ApplyMachineToPanel(Machine);
                    }
                    else
                    {
                        // このインスタンスの機械を使う：ATCコードの食い違いだけ注意
                        if (Machine != null
                            && !string.Equals(Machine.ATCCode ?? "", pkg.Machine.ATCCode ?? "", StringComparison.Ordinal))
                        {
                            // Warns only when both machines exist and their ATC codes differ by
                            // ordinal comparison, with null treated as empty.
                            ElvovexRhinoWinForms.MessageOK(
                                "受け側の機械のATCコードがパッケージの機械と異なります。\n" +
                                $"受け側: \"{Machine.ATCCode}\" / パッケージ: \"{pkg.Machine.ATCCode}\"\n" +
                                "工具交換の検出が正しく行われない可能性があります。", "SIMパッケージ取込：注意");
                        }
                    }
                }

                // 4) 同梱Gコードファイルを読み込み
                if (!string.IsNullOrEmpty(pkg.GCodeFileName))
                {
                    // The G-code is looked up in the package folder. The text box is set before
                    // loading, and the code is parsed only if LoadGCode_ToPlugin reports success.
                    string gPath = Path.Combine(workDir, pkg.GCodeFileName);
                    if (File.Exists(gPath))
                    {
                        TxtGCodeFileName.Text = gPath;
                        if (LoadGCode_ToPlugin(gPath))
                            UpdateGCodeText(false);
                    }
                    else
                    {
                        ElvovexRhinoWinForms.MessageOK("Gコードファイルが見つかりません:\n" + gPath, "SIMパッケージ取込");
                    }
                }

                // 5) 図形 3dm のブロック取込
                if (!string.IsNullOrEmpty(pkg.Import3dmFileName))
                {
                    string g3dm = Path.Combine(workDir, pkg.Import3dmFileName);
                    if (File.Exists(g3dm))
                    {
                        // The geometry goes in as one block under the ELVOVEX_SIM_TP_IMPORT layer.
                        // An empty Guid only logs a warning, and the views are redrawn either way.
                        var gid = RhUtils.InsertFileAsBlock(doc, g3dm,
                            "ElvovexSimImportTP", "ELVOVEX_SIM_TP_IMPORT", mergeLayers);
                        if (gid == Guid.Empty)   
                            Log.Warning("SIMパッケージ: 図形のブロック取込に失敗、または対象なし。");
                        doc.Views.Redraw();
                    }
                    else
                    {
                        Log.Warning("SIMパッケージ: 図形3dmが見つかりません: {Path}", g3dm);
                    }
                }

                ElvovexRhinoWinForms.MessageOK("SIMパッケージを取り込みました。", "SIMパッケージ取込");
                // Enabling comes after the success message and does nothing if simulation is
                // already enabled.
                if (autoEnable)
                    EnableSimulationCore();   // 読込成功のあとシミュを有効化
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SIMパッケージ取込で未処理の例外が発生しました");
                ElvovexRhinoWinForms.MessageOK("SIMパッケージ取込でエラーが発生しました。\n" + ex.Message, "SIMパッケージ取込");
                return false;
            }
        }

        /// <summary>
        /// パッケージ付随機械のモデルパスをパッケージ同梱の同名ファイルへ解決する（あれば）。
        /// </summary>
        private static void ResolveBundledMachineModel(MachineData mc, string workDir)
        {
            // Both model paths are resolved the same way. For example, with workDir D:\w holding
            // m1.3dm, the path C:\models\m1.3dm becomes D:\w\m1.3dm.
            mc.SimFileName_Machine = ResolveBundledModelPath(mc.SimFileName_Machine, workDir);
            mc.SimFileName_Tool = ResolveBundledModelPath(mc.SimFileName_Tool, workDir);
        }

        /// <summary>
        /// 機械モデルが見つからなければ、確認のうえ対話的に再リンクする（キャンセルしても取込は継続）。
        /// </summary>
        private void EnsureMachineModelLinked(MachineData mc)
        {
            // A relative path is resolved against the machine-model folder. A path already
            // resolved to a bundled file is absolute and returns here. An empty path skips the
            // check and goes straight to the prompt.
            string p = mc.SimFileName_Machine;
            // 相対パスは機械モデル専用フォルダ基準
            if (!string.IsNullOrEmpty(p))
            {
                string full = ElvovexUtilsFile.IsAbsolutePath(p) ? p : ElvovexUtilsFile.GetAbsolutePath(ElvovexDataStore.MachinesFolder(), p);
                if (File.Exists(full)) return;   // 既に解決済み（実在）
            }

            var ans = Rhino.UI.Dialogs.ShowMessageBox(
                "機械（" + mc.Name + "）の3Dモデルファイルが見つかりません。\n" +
                "再リンクしますか？",
                "SIMパッケージ取込：機械モデルの再リンク",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);
            if (ans != DialogResult.Yes) return;

            var dlg = new Rhino.UI.OpenFileDialog
            {
                Title = "機械3Dモデルの選択",
                Filter = "Rhino 3dm (*.3dm)|*.3dm|すべてのファイル (*.*)|*.*",
                InitialDirectory = ElvovexDataStore.MachinesFolder()
            };
            // Cancelling the file dialog leaves the path unchanged, and the import continues with
            // it.
            if (dlg.ShowOpenDialog())
                mc.SimFileName_Machine = dlg.FileName;
        }

        /// <summary> パッケージフォルダ (workDir) に同名ファイルがあればそのパスへ差替え、
        /// 無ければ元の名前を返す</summary>
        private static string ResolveBundledModelPath(string name, string workDir)
        {
            // Only the file name part is matched in workDir. A null or empty name is returned as
            // it is.
            if (string.IsNullOrEmpty(name)) return name;
            string bundled = Path.Combine(workDir, Path.GetFileName(name));
            return File.Exists(bundled) ? bundled : name;
        }

        private void BtnSaveMachineCfg_Click(object sender, EventArgs e)
        {
            // ワーク座標系テーブルの *STD（標準姿勢）行は必須
            if (Machine == null)
            {
                ElvovexRhinoWinForms.MessageOK("保存する機械設定がありません。", "確認");
                return;
            }
            // Saving requires a *STD row in the work-offset table. DetectSameOffsetCode returns a
            // negative index when the row is absent.
            if (Machine.WorkOffsetTable == null || Machine.WorkOffsetTable.DetectSameOffsetCode("*STD") < 0)
            {
                ElvovexRhinoWinForms.MessageOK(
                    "ワーク座標系テーブルに標準姿勢 *STD が必要です。オフセットコード *STD の行を追加してください。", 
                    "確認");
                return;
            }
            var dlg = new Rhino.UI.SaveFileDialog
            {
                Title = "機械設定の書込",
                Filter = "機械設定ファイル (*.dat)|*.dat|すべてのファイル (*.*)|*.*",
                InitialDirectory = ElvovexDataStore.MachinesFolder(),
                FileName = GSimMachineFileName
            };

            if (!dlg.ShowSaveDialog())
                return;

            try
            {
                // Write errors are shown as a message, and Machine is left as it was.
                XmlHelper.SaveToXml<MachineData>(dlg.FileName, Machine);
            }
            catch (Exception ex)
            {
                ElvovexRhinoWinForms.MessageOK("機械設定の書込に失敗しました:\n" + ex.Message, "エラー");
            }
        }
    #endregion

    #region "整理中"

        //--------------------------------------------------------------
        //  シミュレーション・ツール
        //--------------------------------------------------------------
        private BlockNameManager BlockManager
        {
            get
            {
                // Null whenever no simulation object exists. Callers such as
                // BlockNameGuid_From_Button use it directly.
                if (MachineSim == null)
                    return null;
                else
                    return MachineSim.BlockManager;
            }
        }

        /// <summary>
        /// MachineAxisの設定値から、対応するシミュレーションの機械の型を返します
        /// </summary>
        /// <param name="ma"></param>
        /// <returns></returns>
        private static Type GetMachineType(MachineAxis ma)
        {
            // One simulation class per axis layout. Any other MachineAxis value throws, and that
            // exception passes out through CreateMachineSim.
            if (ma == MachineAxis.XYZ)
                return typeof(SimMachineXYZ);
            if (ma == MachineAxis.XYZB)
                return typeof(SimMachineXYZB);
            if (ma == MachineAxis.XYZA)
                return typeof(SimMachineXYZA);
            if (ma == MachineAxis.XYZAC)
                return typeof(SimMachineXYZAC);
            if (ma == MachineAxis.BF6Ax)
                return typeof(SimMachineBF6Ax);

            throw new NotImplementedException("Post.MachineAxisに対応する型が未実装です");

        }

        /// <summary>
        /// 現在のパネルの設定を反映させて機械を新規作成する場合
        /// </summary>
        /// <param name="machine"></param>
        /// <returns></returns>
        private bool CreateMachineSim(MachineData machine)
        {
            // A null machine returns false without touching MachineSim.
            if (machine == null)
                return false;

            // *STD（標準姿勢）が未定義なら警告する
            if (machine.WorkOffsetTable == null || machine.WorkOffsetTable.DetectSameOffsetCode("*STD") < 0)
            {
                // A missing *STD row only warns on the command line and in the log. The simulation
                // is still created.
                string warn =
                    $"警告: 機械 '{machine.Name}' に標準姿勢 *STD が未定義です。" +
                    "シミュレーション表示（工具位置・ATC 等）が標準姿勢基準でずれる可能性があります。" +
                    "ワーク座標系テーブルに *STD（＝CAD モデル原点が置かれる機械座標）を定義してください。";
                RhinoApp.WriteLine(warn);
                Log.WarnRaw(warn);  // ログへも残す
            }

            Type t;
            t = GetMachineType(machine.MachineAxis);

            // An existing simulation of the same type is kept, along with its state. A different
            // type is dropped and a new instance is built with its default constructor.
            if (MachineSim != null)
            {
                if (MachineSim.GetType() == t)
                    return true; // 変化なし
                else
                {
                    RhUtils.DebugStr("設定されている機構を破棄:" + MachineSim.GetType().ToString());
                    MachineSim = null;       // とりあえず破棄
                }
            }

            RhUtils.DebugStr("機構を設定(SimMachine指定):" + t.ToString());
            MachineSim = (SimMachineBase)Activator.CreateInstance(t); // 機構を新規作成

            // The new simulation shares the plugin's block manager, which is refreshed right after
            // so it reflects the document's blocks.
            MachineSim.BlockManager = PlugIn.BlockManager;

            PlugIn.UpdateBlockManager();

            return MachineSim != null;
        }

        /// <summary>
        /// 機械シミュレーションを破棄する
        /// </summary>
        private void DisposeMachineSim()
        {
            // The flag is cleared together with the object, so no code that checks
            // MachineSimEnable runs against a null simulation.
            PlugIn.MachineSimEnable = false;

            MachineSim = null;
        }

        /// <summary>
        ///　Machineエレメントに登録されているファイル名で図面（レイヤー）をインポートします。コンテンツ依存
        /// </summary>
        /// <param name="doc"></param>
        internal void ImportMachine(RhinoDoc doc)
        {
            // Refuses while an ELVOVEX_SIM layer exists. UnlinkMachine or the layer-delete button
            // must remove it first.
            if (RhUtils.FindLayerIndex(doc, "ELVOVEX_SIM") != -1) // 確認
            {
                ElvovexRhinoWinForms.MessageOK("すでにSMP_SIMレイヤーが存在します。削除してから行ってください。", "確認");
                return;
            }

            MachineData mc = this.Machine;
            if (mc == null)
            {
                ElvovexRhinoWinForms.MessageOK("シミュレーター用の機械が設定されていません。", "確認");
                return;
            }
            if (string.IsNullOrEmpty(mc.SimFileName_Machine))
            {
                ElvovexRhinoWinForms.MessageOK("機械(" + mc.Name + ")にシミュレーションの機械が設定されていません。", "確認");
                return;
            }

            // A relative model path is resolved against the machine-model folder, the same way
            // EnsureMachineModelLinked does.
            string fileName = mc.SimFileName_Machine;
            if (!ElvovexUtilsFile.IsAbsolutePath(fileName))
            {
                // 機械モデル専用フォルダ基準
                fileName = ElvovexUtilsFile.GetAbsolutePath(ElvovexDataStore.MachinesFolder(), fileName);
            }
            if (!System.IO.File.Exists(fileName))
            {
                ElvovexRhinoWinForms.MessageOK("指定されたファイル(" + fileName + ")がありません。", "確認");
                return;
            }

            if (RhUtils.ImportFile(doc, fileName))
            {
                RhUtils.DebugStr("機械シミュレーションファイル(" + fileName + ")をインポートしました。");
                // After a successful import, a layer named ELVOVEX_G_SIM is renamed to
                // ELVOVEX_SIM, but only when no ELVOVEX_SIM layer exists yet, so two layers never
                // end up with the same name.
                Layer legacySimLayer = doc.Layers.FindName("ELVOVEX_G_SIM");
                if (legacySimLayer != null && !legacySimLayer.IsDeleted)

                {
                    if (doc.Layers.FindName("ELVOVEX_SIM") == null)//Layerがなければ変更
                    {
                        legacySimLayer.Name = "ELVOVEX_SIM";
                        doc.Layers.Modify(legacySimLayer, legacySimLayer.Index, false);
                        RhUtils.DebugStr("レイヤー \"ELVOVEX_G_SIM\" を \"ELVOVEX_SIM\" に改名しました。");
                    }
                }

                // 工具SIMファイルも取り込む（任意）
                ImportToolSimFileIfSet(doc, mc);

                // 新しい機械でblockManagerを更新
                var plugin = IxneRaPlugin.Instance;
                // Refreshed after both model files are imported, so the block lists include the
                // new machine's blocks.
                plugin.UpdateBlockManager();

                // 機械設定のデバッグログ
                RhUtils.DebugStr("[機械設定] ATCコード: \"" + mc.ATCCode + "\"");
                RhUtils.DebugStr("[機械設定] APCコード: \"" + mc.APCCode + "\"");

                // ブロック一覧を出力
                RhUtils.DebugStr("--- 図面内シミュレーションブロック一覧 ---");
                var bm = plugin.BlockManager;

                // Writes every block group's header, block name and Guid to the debug output.
                print_items(bm.Axis);
                print_items(bm.Tool);
                print_items(bm.Base);
                print_items(bm.Work);
                print_items(bm.Move);
                print_items(bm.Atc);
                print_items(bm.Apc);
                void print_items(BlockNameGuidArray items)
                {
                    foreach (var item in items.Items)
                    {
                        RhUtils.DebugStr($"{items.BlockHeader}: {item.BlockName} : {item.BlockGuid}");
                    }
                }

                RhUtils.DebugStr("------------------------------------------");
            }
        }

        /// <summary>
        /// 工具SIMファイル(SimFileName_Tool)が設定されていれば取り込む（任意）。
        /// </summary>
        private void ImportToolSimFileIfSet(RhinoDoc doc, MachineData mc)
        {
            // The tool model is optional, so an empty path returns silently. A set path that does
            // not exist shows a message but does not undo the machine import.
            string t = mc.SimFileName_Tool;
            if (string.IsNullOrEmpty(t)) return;
            if (!ElvovexUtilsFile.IsAbsolutePath(t))
            {
                // 機械モデル専用フォルダ基準
                t = ElvovexUtilsFile.GetAbsolutePath(ElvovexDataStore.MachinesFolder(), t);
            }
            if (!System.IO.File.Exists(t))
            {
                ElvovexRhinoWinForms.MessageOK("指定された工具SIMファイル(" + t + ")がありません。", "確認");
                return;
            }
            if (RhUtils.ImportFile(doc, t))
                RhUtils.DebugStr("工具シミュレーションファイル(" + t + ")をインポートしました。");
        }


        /// <summary>
        /// シミュレータのボタンを見てブロック名GUIDを返却する。
        /// </summary>
        /// <exception cref="Exception"></exception>
        private BlockNameGuid BlockNameGuid_From_Button(object sender)
        {
            // シミュレーションのブロック
            if (sender == BtnWork || sender == BtnUndefWork) return BlockManager.Work.Items[0];

            // Axis items are indexed in this order: X, Y, Z, A, B, C, U, V, W, at positions 0 to
            // 8.
            if (sender == BtnX) return BlockManager.Axis.Items[0];
            if (sender == BtnY) return BlockManager.Axis.Items[1];
            if (sender == BtnZ) return BlockManager.Axis.Items[2];
            if (sender == BtnA) return BlockManager.Axis.Items[3];
            if (sender == BtnB) return BlockManager.Axis.Items[4];
            if (sender == BtnC) return BlockManager.Axis.Items[5];

            // 汎用I/O
            if (sender == BtnU) return BlockManager.Axis.Items[6];
            if (sender == BtnV) return BlockManager.Axis.Items[7];
            if (sender == BtnW) return BlockManager.Axis.Items[8];

            // 参照
            if (sender == BtnAddAsBase || sender == BtnUndefBase) return BlockManager.Base.Items[0];

            // Any other control throws, so a new button must be added to this mapping before it is
            // wired to a block handler.
            throw new Exception("BlockNameGuidFromControl: Invalid sender");
        }

    #endregion

    }
}
