/*
 * Hosts a G-code simulator panel in Rhino: a Scintilla editor that moves between the G-code tab
 * and the auto tab, machine tables filled from a machine definition, and timer-driven playback.
 * The machine definition is read from an XML file in the constructor and written back when the
 * panel is disposed. On each Play tick, TimerProc adds wall-clock time multiplied by ExecOverride
 * to CurrentDurationSec, whose setter mirrors the value onto a track bar at 10 ticks per second.
 * UpdateSimulation then asks GCodeSim for the state at that time, updates position labels, checks
 * limits, animates MachineSim and highlights the executing line. Machine must be set before
 * LinkMachine, which builds MachineSim and then imports the machine model into the active
 * document.
 */
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using ScintillaNet.WinForms;
using ELVOVEX.Forms;
using ELVOVEX.Libs;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using static ELVOVEX.Libs.GCodeBlockSim;
using static ELVOVEX.Libs.RhUtils;
using Point = System.Drawing.Point;
using Timer = System.Windows.Forms.Timer;


namespace IxneRa
{
    [System.Runtime.InteropServices.Guid("85689E78-86C8-4DF6-ABBE-80DAE973561E")]
    public partial class SIMPanel : UserControl, SIMPanelIntf
    {
        /// <summary>
        /// Created in the constructor rather than by InitializeComponent; RelocateTxtGCode moves it
        /// between TabGCode and TabAuto, so its Parent changes with the selected tab.
        /// </summary>
        readonly Scintilla TxtGCode;

        // モデルの系
        public RhinoDoc Doc { get => RhinoDoc.ActiveDoc; }
        /// <summary>
        /// Both Doc and PlugIn are looked up on every access; Doc follows whichever Rhino document
        /// is active, so two reads in one method can return different documents.
        /// </summary>
        public IxneRaPlugin PlugIn { get { return IxneRaPlugin.Instance; } }
        /// <summary>
        /// Last visibility handled by SIMPanel_VisibleChanged; repeated events reporting the same
        /// value are ignored.
        /// </summary>
        bool PrevVisible = false;
        /// <summary>
        /// Stays null until assigned outside this file; while it is null, UpdateSimulation returns
        /// immediately and nothing moves.
        /// </summary>
        SimGCode GCodeSim = null;
        // シミュレータ関係
        double _currentDurationSec = 0;
        /// <summary>
        /// Cleared while the CurrentDurationSec setter writes TrackBarDuration.Value, so the track
        /// bar's change handler can tell a programmatic move from a user drag.
        /// </summary>
        bool TrackBarDurationCallbackEnable = true;
        /// <summary>
        /// The setter acts only when the value changes, so this negative start means that even a
        /// first assignment of 0 still configures the track bar range.
        /// </summary>
        double _totalDurationSec = -0.01;
        /// <summary>
        /// Simulation seconds are scaled by this factor to get track bar ticks; for example, 12.34
        /// s maps to tick 123 and one tick is 0.1 s.
        /// </summary>
        const int TrackBarDurationTicksPerSec = 10;
        /// <summary>
        /// Changed only through UpdatePlayState in this file, which also sets the button states and
        /// the timer period that match it.
        /// </summary>
        public PlayState CurrentPlayState = PlayState.Disable;
        /// <summary>
        /// Wall-clock time of the last Play tick. DateTime.MinValue means there is no reference
        /// yet, so the first tick after a state change adds no time.
        /// </summary>
        DateTime _PrevSimTime = DateTime.MinValue;
        /// <summary>
        /// Moved forward in TimerProc at most once per second while playback is not running.
        /// </summary>
        DateTime _PrevBlockTime = DateTime.MinValue;

        private SimMode _prevMode = SimMode.Auto;
        /// <summary>
        /// Multiplier on elapsed real time: 1.0 plays in real time, and 2.0 adds 0.1 s of
        /// simulation for each 50 ms tick.
        /// </summary>
        private double ExecOverride = 1.0;
        /// <summary>
        /// Current machine definition. It is loaded from file or replaced by the default at
        /// construction, replaced by SetSimMachine, and saved by SaveMachineToFile on dispose.
        /// </summary>
        private MachineData Machine = null;
        /// <summary>
        /// Null means the simulator is not ready: IsSimulatorReady is false, TimerProc does
        /// nothing, and the block buttons are painted white.
        /// </summary>
        private SimMachineBase MachineSim = null;
        private bool _simRebuildPending = false;
        private int _simAutoSelectGroupIdx = -1;
        private List<string> GLines = null;

        private DataGridViewCellEventHandler _simTableCellEndEditHandler;
        private DataGridViewCellEventHandler _toolHCellEndEditHandler;
        private DataGridViewCellEventHandler _workOffsetCellEndEditHandler;
        private WorkOffsetTable _editingWorkOffsetTable;   // いま DGV にバインドしている WorkOffsetTable
        private DataGridViewCellEventHandler _limitCellEndEditHandler;

        private const string SimWorkLayerName = "WORK_LAYER";   // Doc上のレイヤー名
        private const string SimBlockLayerName = "WORK_BLOCK";   // Doc上のレイヤー名
        private Dictionary<string, Button> _blockNameButtonMap; // block名とボタンを紐付け

        // --- GCode syntax highlight style indices (Scintilla StyleIndex) ---
        private const int GCodeStyleDefault = 0;
        private const int GCodeStyleCommand = 1;   // Gnn commands           (e.g. G01, G02, G90)
        private const int GCodeStyleLineNum = 2;   // N block numbers        (e.g. N100)
        private const int GCodeStyleComment = 3;   // Line comments          ( e.g. (...))
        private const int GCodeStyleAxis = 4;   // Axis names / M-code    (e.g. M3, M05)
        private const int GCodeStyleParam = 5;   // Parameters             (e.g. F100, S1000)

        // 実行行インジケーター
        private const int ExecIndicatorBg = 8;
        /// <summary>
        /// Scintilla indicator numbers used to mark the executing line; they are kept apart from
        /// the style indices 0–5 above.
        /// </summary>
        private const int ExecIndicatorLine = 9;

        // ---- 直近の検出済みリミット状態（+/-方向）----
        private double[] _simLimitPlus;
        private double[] _simLimitMinus;

        private string _lastLimitMsgSignature;
        bool _gcodeStyleRefreshQueued;  // debounce flag

        int _PrevUnderline = -1;
        int _PrevStart = 0;
        int _PrevLength = 0;

        bool _limitErrorHighlighted = false;

        // 設定タブ
        private TabPage _tabInit;
        private TextBox _txtInitialPos;
        private TextBox _txtSimPreModalCode;
        private TextBox _txtG00Feed;
        private TextBox _txtATCPos;
        private CheckBox _chkAcceptUnknownCode;
        private bool _initTabLoading;

        private Panel PnlGCode;

        // 前ブロックモーダル（表示用＋シミュレーションの初期値）
        private GCodeBlockSim _preModalBlock;

        private Label[] PosLabels = null;

        private bool _limitErrorIsPlus;
        private readonly HashSet<int> _limitErrorAxesLatched = new HashSet<int>();

        /// <summary>
        /// Sized 9 to match the nine axes that ApplyMachineToPanel forces into Machine.AxisCount.
        /// </summary>
        private double[] _currentAxis_ForManualMove = new double[9];

        private double[] _manualMove = new double[9];


        Timer jog_timer = null;

        private object JogBtn = null;

        // コントロール
        private IContainer components = null;
        private TextBox TxtGCodeFileName;
        private Button BtnLoad;
        private Button BtnReload;
        private TrackBar TrackBarDuration;
        private Button BtnPlay;
        private Button BtnPause;
        private Button BtnReset;
        private Label LblDurationSec;
        private Label LblXPos;
        private Label LblYPos;
        private Label LblZPos;
        private Label LblCPos;
        private Label LblBPos;
        private Label LblAPos;
        private Panel ControlPanel;
        private Button BtnSave;
        private Label LblLineNo;
        private TabControl TabControl;
        private TabPage TabGCode;
        private TabPage TabManual;
        private TabPage TabAuto;
        private Timer Timer;
        private Label LblWPos;
        private Label LblVPos;
        private Label LblUPos;
        private CheckBox CbxTrackPerspective;
        private TrackBar TbOverride;
        private Label LblOverride;
        private Label LblOvr0;
        private Label LblOvr50;
        private Label LblOvr100;
        private Label LblOvr500;
        private Label LblOvr1000;
        private Button BtnX;
        private Button BtnC;
        private Button BtnB;
        private Button BtnA;
        private Button BtnZ;
        private Button BtnY;
        private Button BtnW;
        private Button BtnV;
        private Button BtnU;
        private Button BtnOverride;
        private Button BtnEnable;
        private RadioButton RbX;
        private CheckBox CbxCheckCollision;
        private Button BtnPlus;
        private Button BtnMinus;
        private Label LblLimitError;
        private RadioButton RbW;
        private RadioButton RbV;
        private RadioButton RbU;
        private RadioButton RbC;
        private RadioButton RbB;
        private RadioButton RbA;
        private RadioButton RbZ;
        private RadioButton RbY;
        private GroupBox GbxAxisSelect;
        private GroupBox GbxStep;
        private RadioButton Rb1;
        private RadioButton Rb10;
        private RadioButton Rb100;
        private RadioButton Rb1000;
        private CheckBox CbJog;
        private TabControl TabLimit;
        private CheckBox CbxG53Pos;
        private TabPage TabConfig;
        private TabPage TabSetup;
        private TabControl TabControlSetup;
        private Button BtnOrg;
        private TabControl tabControl1;
        private TabPage TabSetupCAD;
        private Label LblMachineName;
        private Button BtnSimChangeMachine;
        private Button BtnDelMachineLayer;
        private Button BtnImportFile;
        private Button BtnUndefBase;
        private Button BtnAddAsBase;
        private Button BtnClearMachineInstance;
        private Button BtnUndefWork;
        private Button BtnHideMachine;
        private Button BtnShowMachine;
        private Button BtnWork;
        private Button BtnConf;
        private Button BtnLoadMachineCfg;
        private Button BtnSaveMachineCfg;
        private Button BtnImportSimPackage;
        private TabPage TabToolLen;
        private DataGridView DGV_ToolLength;
        private TabPage TabWorkOffset;
        private DataGridView DGV_WorkSystem;
        private TabPage TabMachineLimit;
        private DataGridView DGV_Limit;
        private TabPage TabSimTable;
        private DataGridView DGV_SimTable;
        private Label label1;
        private Label LblWkSys;
        private Label LblToolLength;
        private Label LblModal;
        private Label label2;
        private Label label3;

        /// <summary>
        /// Type.GUID returns the value of the Guid attribute on the class, so this id stays fixed
        /// across builds.
        /// </summary>
        public static Guid PanelId => typeof(SIMPanel).GUID;

        #region 初期化


        /// <summary>
        /// InitializeComponent must run first because TabGCode, TabAuto and PnlGCode are used
        /// below. TabAuto is selected before SelectedIndexChanged is subscribed, so this initial
        /// selection does not reach TabControl_SelectedIndexChanged.
        /// </summary>
        public SIMPanel()
        {
            InitializeComponent();

            // TxtGCode create
            TxtGCode = new Scintilla
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom,
                Location = new System.Drawing.Point(3, 38),
                Name = "TxtGCode",
                Size = new System.Drawing.Size(417, 400),
                TabIndex = 3
            };
            TxtGCode.KeyDown += this.TxtGCode_KeyDown;   // イベントハンドラを登録
            TabGCode.Controls.Add(this.TxtGCode);          // TxtGCode を TabGCode のコレクションに追加
            // スタイル設定
            SetupScintilla();

            // Registers this instance with the plug-in; SIMPanel_Disposed sets the reference back
            // to null.
            PlugIn.PanelGSim = this;

            this.VisibleChanged += new EventHandler(SIMPanel_VisibleChanged);   // 表示時に保留中の更新を処理する
            this.Disposed += SIMPanel_Disposed;     // 破棄時に機械データを保存する

            // ファイルから機械データを読み込む（なければ Default）
            LoadMachineFromFile();
            // After LoadMachineFromFile, Machine is normally set, so this call mainly refreshes
            // the name label, enables ControlPanel and re-checks whether the G-code is editable.
            RefreshMachineDisplay();

            TabControl.SelectedTab = TabAuto;
            _prevMode = SimMode.Auto;

            // sim用のTxtGCodeの位置をTabAutoに変更
            RelocateTxtGCode();

            // イベントハンドラを登録
            TabControl.SelectedIndexChanged += TabControl_SelectedIndexChanged;
            // 設定タブの編集可否を更新
            UpdateConfigEditable();
        }

        /// <summary>
        /// sim用のGCode表示用エディタを適切なタブに再配置する。
        /// 選択中のタブが TabAuto なら TabAuto に、それ以外は TabGCode に配置する。
        /// </summary>
        private void RelocateTxtGCode()
        {
            // 選択中のタブに応じて配置を変更
            if (TabControl.SelectedTab == TabAuto)
            {
                // TabAuto に配置する（すでに配置されていたら何もしない）
                if (TxtGCode.Parent == TabAuto)
                    return;

                // Moves the editor onto TabAuto and gives it PnlGCode's anchor and bounds, so it
                // covers exactly the rectangle that panel occupies.
                TabGCode.Controls.Remove(TxtGCode);
                TxtGCode.Anchor = PnlGCode.Anchor;
                TxtGCode.Bounds = PnlGCode.Bounds;
                TabAuto.Controls.Add(TxtGCode);
                // Without raising the z-order, PnlGCode (or another control in the same area)
                // could be drawn over the editor.
                TxtGCode.BringToFront(); // ★重要
            }
            else
            {
                // TabGCode に配置する（すでに配置されていたら何もしない）
                if (TxtGCode.Parent == TabGCode)
                    return;

                // The editor may sit on TabAuto or have no parent yet, so it is removed from
                // whichever container currently holds it.
                TxtGCode.Parent?.Controls.Remove(TxtGCode);

                TxtGCode.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
                var loc = new System.Drawing.Point(3, 38);
                TxtGCode.Location = loc;

                // Fills the tab's client area with a 3 px margin, starting at (3, 38); for
                // example, a 430×450 client area gives 424×409. A zero width means the tab has not
                // been laid out yet, so the constructor's size is used instead.
                Size cs = TabGCode.ClientSize;
                TxtGCode.Size = (cs.Width > 0)
                    ? new Size(cs.Width - loc.X - 3, cs.Height - loc.Y - 3)
                    : new Size(417, 400);

                TabGCode.Controls.Add(TxtGCode);
            }
        }

        /// <summary>
        /// 破棄時に機械データを保存し、プラグインとの関連を解除する
        /// </summary>
        private void SIMPanel_Disposed(object sender, EventArgs e)
        {
            // 機械データを保存
            SaveMachineToFile();

            // Cleared after the save so the plug-in no longer reaches a disposed panel.
            PlugIn.PanelGSim = null;
        }

        /// <summary>
        /// Formが非表示の時に処理されなかったPlugIn.GCodeSimUpdatedを、
        /// Formの表示を始めたタイミングで処理するためのハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SIMPanel_VisibleChanged(object sender, EventArgs e)
        {
            // ２度処理しない
            if (PrevVisible == Visible)
                return;
            // Stored before any work so a re-entrant VisibleChanged with the same value returns
            // early.
            PrevVisible = Visible;

            if (Visible)
            {
                Rhino.RhinoApp.WriteLine("SIMPanel_Visible=true");
                // Captions are re-applied every time the panel becomes visible, not only once at
                // construction.
                SetResourceStringToForm();

                // 保留中の更新があれば処理する
                if (PlugIn.GCodeSimUpdated)
                    BeginInvoke(new Action(() =>
                    {
                        // The queued action runs later, when the panel may already be disposed or
                        // may not yet have a window handle.
                        if (this.IsDisposed || !this.IsHandleCreated) return;
                        // The flag is checked again because it may have changed between queueing
                        // and running.
                        if (PlugIn.GCodeSimUpdated)
                        {
                            // Cleared before the update and set again in the catch, so a failed
                            // update stays pending until the panel next becomes visible.
                            PlugIn.GCodeSimUpdated = false;
                            try { UpdateDocument(true); }
                            catch (Exception ex)
                            {
                                PlugIn.GCodeSimUpdated = true; // 再試行可能にする
                                RhUtils.DebugStr("[SIMPanel] VisibleChanged UpdateDocument failed: " + ex.Message);
                            }
                        }
                    }));
            }
        }

        /// <summary>
        /// Assigns localized captions from i18n_Res to buttons, labels, radio buttons, tabs and
        /// group boxes; it is public and also runs on every show.
        /// </summary>
        public void SetResourceStringToForm()
        {
            BtnLoad.Text = i18n_Res.BtnLoad;
            BtnPlay.Text = i18n_Res.BtnPlay;
            BtnPause.Text = i18n_Res.BtnPause;
            BtnReset.Text = i18n_Res.BtnReset;
            BtnSave.Text = i18n_Res.BtnSave;

            BtnOverride.Text = i18n_Res.BtnOverride;
            BtnEnable.Text = i18n_Res.BtnEnable;
            BtnX.Text = i18n_Res.BtnX;
            BtnY.Text = i18n_Res.BtnY;
            BtnZ.Text = i18n_Res.BtnZ;
            BtnA.Text = i18n_Res.BtnA;
            BtnB.Text = i18n_Res.BtnB;
            BtnC.Text = i18n_Res.BtnC;
            BtnU.Text = i18n_Res.BtnU;
            BtnV.Text = i18n_Res.BtnV;
            BtnW.Text = i18n_Res.BtnW;
            LblOverride.Text = i18n_Res.LblOverride;

            LblDurationSec.Text = i18n_Res.LblDurationSec;
            LblLineNo.Text = i18n_Res.LblLineNo;
            LblXPos.Text = i18n_Res.LblXPos;
            LblYPos.Text = i18n_Res.LblYPos;
            LblZPos.Text = i18n_Res.LblZPos;
            LblAPos.Text = i18n_Res.LblAPos;
            LblBPos.Text = i18n_Res.LblBPos;
            LblCPos.Text = i18n_Res.LblCPos;
            LblUPos.Text = i18n_Res.LblUPos;
            LblVPos.Text = i18n_Res.LblVPos;
            LblWPos.Text = i18n_Res.LblWPos;

            CbxTrackPerspective.Text = i18n_Res.CbxTrackPerspective;

            CbxCheckCollision.Text = i18n_Res.CbxCheckCollision;
            CbJog.Text = i18n_Res.CbJog;
            RbX.Text = i18n_Res.RbX;
            RbY.Text = i18n_Res.RbY;
            RbZ.Text = i18n_Res.RbZ;
            RbA.Text = i18n_Res.RbA;
            RbB.Text = i18n_Res.RbB;
            RbC.Text = i18n_Res.RbC;
            RbU.Text = i18n_Res.RbU;
            RbV.Text = i18n_Res.RbV;
            RbW.Text = i18n_Res.RbW;
            Rb1.Text = i18n_Res.Rb1;
            Rb10.Text = i18n_Res.Rb10;
            Rb100.Text = i18n_Res.Rb100;
            Rb1000.Text = i18n_Res.Rb1000;
            BtnPlus.Text = i18n_Res.BtnPlus;
            BtnMinus.Text = i18n_Res.BtnMinus;

            // Tab Setup
            BtnSimChangeMachine.Text = i18n_Res.BtnChangeMachine;
            BtnWork.Text = i18n_Res.BtnWork;
            BtnConf.Text = i18n_Res.BtnConf;
            BtnUndefWork.Text = i18n_Res.BtnUndefWork;
            BtnClearMachineInstance.Text = i18n_Res.BtnClearMachineInstance;
            BtnAddAsBase.Text = i18n_Res.BtnAddAsBase;
            BtnUndefBase.Text = i18n_Res.BtnUndefBase;
            BtnImportFile.Text = i18n_Res.BtnImportFile;
            BtnDelMachineLayer.Text = i18n_Res.BtnDelMachineLayer;
            BtnShowMachine.Text = i18n_Res.BtnShowMachine;
            BtnHideMachine.Text = i18n_Res.BtnHideMachine;
            BtnLoadMachineCfg.Text = i18n_Res.BtnLoadMachineCfg;
            BtnSaveMachineCfg.Text = i18n_Res.BtnSaveMachineCfg;

            // タブ
            TabAuto.Text = i18n_Res.TabAuto;

            TabGCode.Text = i18n_Res.TabGCode;
            TabManual.Text = i18n_Res.TabManual;
            TabToolLen.Text = i18n_Res.TabToolLength;
            TabConfig.Text = i18n_Res.TabConfig;


            // グループ
            GbxStep.Text = i18n_Res.GbxStep;
            GbxAxisSelect.Text = i18n_Res.GbxAxisSelect;
        }
        #endregion

        // 
        // シミュレーション時間の管理
        // 
        public double CurrentDurationSec
        {
            get => _currentDurationSec;
            set
            {
                // Assigning the current value again does nothing, so the label and the track bar
                // are refreshed only on real changes.
                if (_currentDurationSec != value)
                {
                    _currentDurationSec = value;

                    // UI に表示
                    UpdateDurationLabel();

                    // スライダーに反映。ただし、スライダー操作から起きた時はこの処理を実行しない
                    TrackBarDurationCallbackEnable = false;
                    // Rounds to the nearest tick; for example, 3.26 s becomes Round(32.6) = 33.
                    int trackValue = (int)Math.Round(_currentDurationSec * TrackBarDurationTicksPerSec);

                    // TrackBar の有効範囲に clamp
                    if (trackValue < TrackBarDuration.Minimum)
                        trackValue = TrackBarDuration.Minimum;
                    else if (trackValue > TrackBarDuration.Maximum)
                        trackValue = TrackBarDuration.Maximum;

                    // Assigning Value can raise the track bar's change event; the flag cleared
                    // above stops that event being treated as a user seek.
                    TrackBarDuration.Value = trackValue;
                    TrackBarDurationCallbackEnable = true;
                }
            }
        }

        private void UpdateDurationLabel()
        {
            // Both times are shown with one decimal, for example "3.3 / 12.3(sec)".
            LblDurationSec.Text =
                CurrentDurationSec.ToString("F1") + " / " +
                TotalDurationSec.ToString("F1") + "(sec)";
        }

        // シミュレーション区間全体の総時間。
        // TrackBar の最大値範囲指定に使用
        public double TotalDurationSec
        {
            get => _totalDurationSec;
            set
            {
                if (_totalDurationSec != value)
                {
                    _totalDurationSec = value;

                    TrackBarDuration.Minimum = 0;   // 念のためゼロクリア
                    // Ceiling makes the last partial tenth reachable; for example, 12.34 s gives
                    // 123.4, so Maximum is 124.
                    TrackBarDuration.Maximum = (int)Math.Ceiling(TotalDurationSec * TrackBarDurationTicksPerSec);

                    TrackBarDuration.TickFrequency = TrackBarDurationTicksPerSec; // 1目盛 = 1 秒
                    TrackBarDuration.SmallChange = 1;     // 矢印キー 0.1 秒
                    TrackBarDuration.LargeChange = TrackBarDurationTicksPerSec; // ページ移動 約1秒

                    UpdateDurationLabel();   // 合計も表示を更新
                }
            }
        }

        // 
        // 表示切り替え
        // 
        private void RefreshMachineDisplay()
        {
            // When no machine is held, the default definition is substituted and pushed into the
            // panel tables.
            if (Machine == null)
            {
                Machine = MachineData.GetDefault();
                ApplyMachineToPanel(Machine);
            }
            LblMachineName.Text = Machine.Name + ":" + Machine.SimFileName_Machine;
            // ControlPanel is enabled here regardless of the play state.
            ControlPanel.Enabled = true;

            // 機械読込後に編集可否を再判定する
            UpdateGCodeEditable();
        }

        /// <summary>
        /// 機械定義をパネルのテーブルに反映する。
        /// machine が null なら何もしない。
        /// </summary>
        private void ApplyMachineToPanel(MachineData machine)
        {
            if (machine == null)
                return;
            // AxisCount is overwritten with 9 on the object that is passed in, whatever value it
            // held before.
            machine.AxisCount = 9;
            LblMachineName.Text = machine.Name + ":" + machine.SimFileName_Machine;
            // A table that is null is skipped, and the grid for it is not touched by this method.
            if (machine.SimTable != null)
                InitSimTable(machine.SimTable);

            if (machine.ToolHTable != null)
                InitToolLengthTable(machine.ToolHTable);

            if (machine.WorkOffsetTable != null)
                InitWorkOffsetTable(machine.WorkOffsetTable);

            // The limit grid is built from the whole machine object rather than from one table.
            InitLimitTable(machine);

            // 設定タブも機械定義の値に同期する
            LoadInitTabFromMachine(machine);
        }

        /// <summary>
        /// Order matters: the panel tables are filled first, then the simulator is built from the
        /// same object, and only then is the G-code text refreshed.
        /// </summary>
        private void SetSimMachine(MachineData machine)
        {
            Machine = machine;
            ApplyMachineToPanel(Machine);
            CreateMachineSim(Machine);

            UpdateGCodeText(false);
        }

        private void BtnSimChangeMachine_Click(object sender, EventArgs e)
        {
            // Uses the item currently selected in the plug-in's machine list. With no selection,
            // an error is shown and Machine stays unchanged.
            MachineData machine = PlugIn.CamProperty.Machines.GetCurrentItem();
            if (machine == null)
            {
                RhUtils.Error("機械が選択されていません。");
            }
            else
            {
                // コピーを作成してSIMPanelに渡す。
                SetSimMachine(machine.CreateCopy());
            }
        }

        // Blockが存在するか確認して、ボタンの色をUpdateする
        public void CheckSimBlocks_InDocument()
        {
            // The block manager is refreshed before its Axis, Work and Base entries are read
            // below.
            PlugIn.UpdateBlockManager();

            if (MachineSim == null)
            {
                // Without a simulator, all nine axis buttons and the work and base buttons are
                // reset to white.
                Button[] buttons = [BtnX, BtnY, BtnZ, BtnA, BtnB, BtnC, BtnU, BtnV, BtnW];

                foreach (var button in buttons)
                {
                    button.BackColor = Color.White;
                }
                BtnWork.BackColor = Color.White;
                BtnAddAsBase.BackColor = Color.White;
            }
            else
            {
                // Axis entries 0–8 correspond to the nine axes; each button colour follows whether
                // its block exists.
                for (int i = 0; i < 9; i++)
                {
                    UpdateBlockButtonColor(BlockManager.Axis.Get(i).BlockName);
                }

                UpdateBlockButtonColor(BlockManager.Work.Get(0).BlockName);
                UpdateBlockButtonColor(BlockManager.Base.Get(0).BlockName);
            }
        }

        /// <summary>
        /// Runs once per timer period: 50 ms while playing and 200 ms otherwise, as set by
        /// UpdatePlayState. It is a no-op until MachineSim exists.
        /// </summary>
        private void TimerProc()
        {
            if (MachineSim == null)
                return;

            DateTime now = DateTime.Now;
            if (CurrentPlayState == PlayState.Play)
            {
                // The first tick after UpdatePlayState only records the reference time, because
                // _PrevSimTime was reset to MinValue there.
                if (_PrevSimTime != DateTime.MinValue)
                {
                    // 経過時間をシミュレーション時間に足しこむ
                    TimeSpan diffSimTime = now - _PrevSimTime;
                    double realTime = diffSimTime.TotalSeconds;
                    // Goes through the property setter, so the label and the track bar follow
                    // every tick. For example, a 50 ms gap with an override of 0.5 adds 0.025 s.
                    CurrentDurationSec += realTime * ExecOverride;
                }
                _PrevSimTime = now;

                UpdateSimulation(CurrentDurationSec);
            }
            else
            {
                DateTime checkTime = now;
                TimeSpan diffCheckTime = checkTime - _PrevBlockTime;

                // Outside Play, the block timestamp advances only when at least one second has
                // passed since its last update.
                if (diffCheckTime.TotalSeconds >= 1.0)
                {
                    _PrevBlockTime = checkTime;
                }
            }
        }

        // Execution GCodeもここで計算される
        private void UpdateSimulation(double currentSec)
        {
            if (GCodeSim == null)
                return;

            // When the simulator cannot compute a state for this time, the position, the animation
            // and the line highlight are all left as they were.
            if (!GCodeSim.CalcCurrentFromTotalSec(currentSec, out var completed))
            {
                return;
            }

            UpdateCurrentPosition_ForPanel(GCodeSim.Current.CurrentPos.Pos);
            // The limit check uses the same position that was just shown in the labels.
            CheckRuntimeLimit_DuringExecution(GCodeSim.Current.CurrentPos.Pos);

            // --- ここからアニメーション描画 ---
            var sim = MachineSim;
            if (sim != null)
            {
                if (sim.AnimationEnable)
                {
                    // The tracking view is bound lazily to the view named "Perspective"; if no
                    // such view exists, it stays null and is looked up again on the next call.
                    if (sim.TrackingViewport == null)
                    {
                        var v = RhinoDoc.ActiveDoc.Views.Find("Perspective", false);
                        if (v != null)
                        {
                            sim.TrackingViewport = v.ActiveViewport;
                        }
                    }
                    sim.SimulateCurrent(GCodeSim, CbxTrackPerspective.Checked);
                }
            }
            // --- ここまでアニメーション描画 ---

            HighlightCurrentExecGCode(GCodeSim.Current.ExecGCodeLine);

            // When the program end is reached during Play, the state switches to Pause rather than
            // Stop, so the final position stays shown.
            if (completed)
            {
                if (CurrentPlayState == PlayState.Play)
                    UpdatePlayState(PlayState.Pause, false);
            }
        }

        /// <summary>
        /// 再生状態の標準ボタンの制御
        /// </summary>
        /// <param name="newState"></param>
        /// <param name="Force">同じ状態でも強制的に更新する</param>
        private void UpdatePlayState(PlayState newState, bool Force = false)
        {
            // Without Force, asking for the current state is ignored; PrepareForSave passes true
            // to re-evaluate the buttons in place.
            if (CurrentPlayState == newState && !Force)
                return;

            CurrentPlayState = newState;

            // 状態に応じて内部処理
            switch (CurrentPlayState)
            {
                // Entering Play clears the previous underline and shows the state at the current
                // time at once, instead of waiting for the first tick.
                case PlayState.Play:
                    ResetUnderline();
                    UpdateSimulation(CurrentDurationSec);
                    break;

                case PlayState.Stop:
                    // リセット処理
                    CurrentDurationSec = 0;
                    UpdateSimulation(CurrentDurationSec);
                    break;

                case PlayState.Pause:
                    break;
            }

            // ボタン表示
            bool simEnabled = PlugIn.MachineSimEnable;

            // With simulation enabled: Stop enables only Play; Play enables Pause and Reset; Pause
            // enables all three. With simulation disabled, none of them are enabled.
            BtnPlay.Enabled = (simEnabled && (CurrentPlayState == PlayState.Stop || CurrentPlayState == PlayState.Pause));
            BtnPause.Enabled = (simEnabled && (CurrentPlayState == PlayState.Play || CurrentPlayState == PlayState.Pause));
            BtnReset.Enabled = (simEnabled && (CurrentPlayState == PlayState.Play || CurrentPlayState == PlayState.Pause));
            // The track bar is disabled only in the Disable state, independently of
            // PlugIn.MachineSimEnable.
            TrackBarDuration.Enabled = (CurrentPlayState != PlayState.Disable);
            ControlPanel.Enabled = (true);

            // シミュレーション速度
            if (CurrentPlayState == PlayState.Play)
            {
                // Faster ticks while playing give smoother animation; the slower idle period still
                // keeps TimerProc running.
                Timer.Interval = 50; // 50msec周期
            }
            else
            {
                Timer.Interval = 200; // 200msec周期
            }

            // The Pause button doubles as Resume while paused.
            BtnPause.Text = CurrentPlayState == PlayState.Pause ? i18n_Res.BtnResume : i18n_Res.BtnPause;

            // Reset on every state change so time spent outside Play is never added when playback
            // resumes.
            _PrevSimTime = DateTime.MinValue;

        }

        // 
        // シミュレータ
        // 

        // モデルのインポートがされていれば、該当機械名が記録される
        private string _importedMachineKey = "";

        /// <summary>
        /// The model key is the machine's simulation file name; a null machine or a null name gives
        /// "".
        /// </summary>
        private static string GetMachineModelKey(MachineData m) => m?.SimFileName_Machine ?? "";

        public bool IsSimulatorReady
        {
            get
            {
                return MachineSim != null;
            }
        }

        public bool SimAnimationEnable
        {
            get => MachineSim != null && MachineSim.AnimationEnable;
            set
            {
                if (MachineSim != null)
                    MachineSim.AnimationEnable = value;
            }
        }

        public bool IsMachineLinked(RhinoDoc doc)
        {
            if (doc == null)
                return false;

            // The document counts as linked when the simulator layer exists; a missing layer gives
            // index -1.
            int axesIdx = RhUtils.FindLayerIndex(doc, "ELVOVEX_SIM");

            return !(axesIdx == -1);
        }


        /// <summary>
        /// GSim表示用の機械を現在の Machine から更新する必要があれば、
        /// レイヤーをクリアして再インポートする。
        /// 同じ機械がインポート済みの場合はスキップする。
        /// </summary>
        private void EnsureMachineModelImported(RhinoDoc doc)
        {
            if (doc == null)
                return;

            string currentKey = GetMachineModelKey(Machine);

            // Three cases: not linked, so import; linked with a recorded key that differs, so
            // clear and import; linked with the same key or no recorded key, so skip.
            bool isLinked = IsMachineLinked(doc);

            // すでにリンク済みのとき、
            if (isLinked)
            {
                // 機械が変わっていたら作り直し
                if (!string.IsNullOrEmpty(_importedMachineKey) &&
                    _importedMachineKey != currentKey)
                {
                    RhUtils.DebugStr($"機械が変わったためモデルを再インポートします: \"{_importedMachineKey}\" -> \"{currentKey}\"");
                    ClearImportedMachineModel(doc);
                }
                else
                {
                    RhUtils.DebugStr("同じ機械がインポート済みのためインポートをスキップします。");
                    return;
                }
            }

            // Redraw is turned off during the import, and the finally block turns it back on even
            // when ImportMachine throws.
            doc.Views.RedrawEnabled = false;
            try
            {
                ImportMachine(doc);
                RhUtils.LayerVisible(doc, "ELVOVEX_SIM", true);

                // Runs after the layer has been made visible, as the last step of the import.
                DeleteMachineInstance(doc);
            }
            finally
            {
                doc.Views.RedrawEnabled = true;
            }

            // The key is recorded only if the layer exists after the import, so a failed import is
            // retried on the next call.
            if (IsMachineLinked(doc))
                _importedMachineKey = currentKey;
        }

        /// <summary>
        /// HasSimLinkState needs either a simulator or the layer; IsSimFullyLinked needs both.
        /// </summary>
        private bool HasSimLinkState => IsSimulatorReady || IsMachineLinked(Doc);
        private bool IsSimFullyLinked => IsSimulatorReady && IsMachineLinked(Doc);


        /// <summary>
        /// Simulator と 機械モデルを同期させる
        /// </summary>
        /// <returns></returns>
        public bool LinkMachine()
        {
            if (Machine == null)
            {
                RhUtils.DebugStr("[SIMPanel] LinkMachine: Machine==null");
                return false;
            }
            // CreateMachineSim is called only when no simulator exists yet; an existing one is
            // reused.
            if (MachineSim == null && !CreateMachineSim(Machine))
            {
                RhUtils.DebugStr("[SIMPanel] LinkMachine: CreateMachineSim failed");
                return false;
            }
            EnsureMachineModelImported(Doc);
            return true;
        }

        public void CleanupForShutdown()
        {
            try
            {
                RhinoDoc doc = this.Doc;
                if (doc == null) return;

                // Active playback is forced to Stop before unlinking, which rewinds the time to 0.
                if (CurrentPlayState == PlayState.Play || CurrentPlayState == PlayState.Pause)
                    UpdatePlayState(PlayState.Stop, true);

                // Unlinking happens only when both the simulator and the layer are present.
                if (IsSimFullyLinked)
                    UnlinkMachine();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so a shutdown path is not interrupted.
                RhUtils.DebugStr("CleanupForShutdown failed: " + ex.Message);
            }
        }

        /// <summary>
        /// ファイル保存前に SIM リンクを解除する
        /// </summary>
        public void PrepareForSave()
        {
            if (!IsSimFullyLinked)
                return;

            // The user is told before the link is removed; there is no option to cancel.
            ElvovexRhinoWinForms.MessageOK("ファイル保存時にはSIMリンクは解除されます。", "SIM");
            UnlinkMachine();

            BtnEnable.BackColor = SystemColors.Control;
            // Force re-applies the current state so the buttons and the timer period are refreshed
            // after unlinking.
            UpdatePlayState(CurrentPlayState, true);
            UpdateManualEditable();
        }

        // GSim が保持する汎用機構定義ファイルのファイル名
        private const string GSimMachineFileName = "GSim.machine1.dat";

        /// <summary>
        /// GSim が保持する汎用機構定義ファイルのフルパスを返す。
        /// フォルダは必要に応じて作成する。
        /// </summary>
        private static string GetGSimMachineFilePath()
        {
            // The machines folder is created when missing, so a later save into it does not fail
            // for lack of a directory.
            string folder = ElvovexDataStore.MachinesFolder();
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            return Path.Combine(folder, GSimMachineFileName);
        }

        /// <summary>
        /// ファイルから機械データを読み込み Machine に適用する。
        /// ファイルが存在しない場合は Default を使う。
        /// </summary>
        private void LoadMachineFromFile()
        {
            MachineData loaded = null;
            try
            {
                string path = GetGSimMachineFilePath();
                // A missing file is not an error; loaded stays null and the default machine is
                // used below.
                if (File.Exists(path))
                    loaded = XmlHelper.LoadFromXml<MachineData>(path);
            }
            catch (Exception ex)
            {
                RhUtils.DebugStr("[SIMPanel] LoadMachineFromFile failed: " + ex.Message);
            }

            // Reached both when the file is absent and when reading it threw, since the catch only
            // logs.
            if (loaded == null)
                loaded = MachineData.GetDefault();

            Machine = loaded;
            ApplyMachineToPanel(Machine);
        }

        /// <summary>
        /// Machine をファイルに保存する。Machine が null なら何もしない。
        /// </summary>
        private void SaveMachineToFile()
        {
            if (Machine == null) return;
            try
            {
                // Overwrites the file at the same path that LoadMachineFromFile reads on the next
                // start; errors are only logged.
                XmlHelper.SaveToXml<MachineData>(GetGSimMachineFilePath(), Machine);
            }
            catch (Exception ex)
            {
                RhUtils.DebugStr("[SIMPanel] SaveMachineToFile failed: " + ex.Message);
            }
        }
    }


}
