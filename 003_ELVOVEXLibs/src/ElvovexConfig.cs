/*
 * Holds the plugin's settings as instance properties, saves them under a per-user registry key
 * from BaseUtils.RegKeyPath(), and copies several of them into static properties so other code can
 * query them without an instance. The setters of CAMDebugInfo, NoServerDebug,
 * AllowedMachineAxisFlags, FirstLaunchDate and the two PV-list values write both the field and its
 * static, so each static holds the value most recently assigned to any instance, including
 * assignments made by LoadFromRegistry. SaveToRegistry writes fixed-name values and then every
 * Cam* property plus FfmpegPath, found by reflection. LoadFromRegistry reads these values back
 * only when the stored Initialized flag is nonzero. IsMachineAxisAllowed combines the static flags
 * with MachineAxisAllowFlagsExtensions and a registry read, and DetectRhinoLang and ApplyLang
 * choose the UI language.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Threading;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// SMPプラグインの設定データ
    /// </summary>
    public class ElvovexConfig
    {
        /// <summary>
        /// Set to true by SaveToRegistry and by a successful LoadFromRegistry; the registry copy of
        /// this flag decides whether LoadFromRegistry reads anything at all.
        /// </summary>
        public bool Initialized { get; set; } = false;
        public int MaxMachineCount { get; set; } = 1;
        public bool SimAutoSelectAll { get; set; } = false;
        public bool ConfirmCAMPropertyBeforeGenerate { get; set; } = false;

        /// <summary>
        /// CAM生成中のデバッグ情報（進捗ログ・JR事後チェック部分ごとのOK/NG結果）を CAMダイアログに表示するか
        /// ※ 値は static プロパティ IsCamDebugInfoEnabled にも保存されます
        /// </summary>
        private bool _camDebugInfo = false;
        public bool CAMDebugInfo
        {
            get { return _camDebugInfo; }
            set
            {
                _camDebugInfo = value;
                IsCamDebugInfoEnabled = value;
            }
        }

        /// <summary>現在の CAMDebugInfo の値</summary>
        public static bool IsCamDebugInfoEnabled { get; private set; } = false;
        /// <summary>
        /// Has no storage of its own and returns whatever IsCamDebugInfoEnabled holds, so both
        /// switch together.
        /// </summary>
        public static bool IsCamGCodeExtraInfoEnabled => IsCamDebugInfoEnabled;

        //パス表示言語設定
        public string Lang { get; set; } = "";

        /// <summary>
        /// 軸の使用可否判定モード。
        /// false（既定値）= サーバーに登録済みかどうかで判定する。
        /// true = AllowedMachineAxisFlags のビットで軸ごとに判定する。
        /// </summary>
        private bool _noServerDebug = false;
        /// <summary>
        /// The setter also writes CurrentNoServerDebug, which is the value IsMachineAxisAllowed
        /// actually reads.
        /// </summary>
        public bool NoServerDebug
        {
            get { return _noServerDebug; }
            set
            {
                _noServerDebug = value;
                CurrentNoServerDebug = value;
            }
        }

        /// <summary>現在の NoServerDebug の値</summary>
        public static bool CurrentNoServerDebug { get; private set; } = false;

        /// <summary>
        /// サーバー接続時の「各軸使用許可」ビット値（MachineAxisAllowFlagsで解釈する、AXIS(0)を除く各軸）。
        /// ビットが1の軸 = 使用許可（使用可能）、0 = 非使用。
        /// </summary>
        private int _allowedMachineAxisFlags = 0;
        /// <summary>
        /// The setter copies the value into CurrentAllowedMachineAxisFlags, which is consulted only
        /// while CurrentNoServerDebug is true.
        /// </summary>
        public int AllowedMachineAxisFlags
        {
            get { return _allowedMachineAxisFlags; }
            set
            {
                _allowedMachineAxisFlags = value;
                CurrentAllowedMachineAxisFlags = value;
            }
        }

        /// <summary>現在の AllowedMachineAxisFlags の値</summary>
        public static int CurrentAllowedMachineAxisFlags { get; private set; } = 0;

        /// <summary>
        /// 指定された軸がプラグインの機能で使用可能かを判定
        /// ・XYZ（軸指定なし）は常に使用可。
        /// ・NoServerDebug ON = AllowedMachineAxisFlags の該当軸のビットが1の場合のみ使用可。
        /// ・NoServerDebug OFF = サーバーに登録済み（SERVER_STATUS_NONE 以外）の場合のみ使用可。
        /// </summary>
        public static bool IsMachineAxisAllowed(MachineAxis axis)
        {
            // Checks run in order: XYZ first, then the bit test when CurrentNoServerDebug is on,
            // otherwise the registry. With NoServerDebug on, an axis whose flag bit is clear in
            // CurrentAllowedMachineAxisFlags ANDs to 0 and gives false, and an axis mapped to None
            // gives false whatever the flags are.
            if (axis == MachineAxis.XYZ) return true;
            if (CurrentNoServerDebug) return (CurrentAllowedMachineAxisFlags & (int)axis.ToAllowFlag()) != 0;
            // The registry is opened again on every call; the result is not cached.
            return HasEverRegistered();
        }

        /// <summary>HKCU のレジストリから ServerStatusValue を読み、ライセンスサーバー未接続のNONE状態（または未設定）なら false</summary>
        private static bool HasEverRegistered()
        {
            // OpenSubKey opens the key read-only; a missing key gives false.
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(BaseUtils.RegKeyPath()))
            {
                if (key == null) return false;
                // Only an int (DWORD) value can pass. A string value or a missing value fails the
                // pattern and gives false, and the stored values 0 and 2010 also give false.
                if (key.GetValue("ServerStatusValue") is int sv && sv != 0 && sv != 2010) return true;
                return false;
            }
        }


        /// <summary>SMPプラグインが初めて使用された日時</summary>
        private DateTime _firstLaunchDate = DateTime.Now;
        /// <summary>
        /// Defaults to the moment the instance was created; LoadFromRegistry replaces it with the
        /// stored value or, if nothing parses, with the current time, which it also writes back.
        /// </summary>
        public DateTime FirstLaunchDate
        {
            get { return _firstLaunchDate; }
            set
            {
                _firstLaunchDate = value;
                CurrentFirstLaunchDate = value;
            }
        }

        /// <summary>現在の FirstLaunchDate の値</summary>
        public static DateTime CurrentFirstLaunchDate { get; private set; } = DateTime.Now;

        /// <summary>
        /// 現在日時が FirstLaunchDate から graceDays 日以内かを判定
        /// </summary>
        public static bool IsWithinFirstLaunchGracePeriod(int graceDays)
        {
            // Strict comparison against FirstLaunchDate plus whole days, time of day included.
            // Example: a first launch at 10:00 on day D with graceDays 30 gives true until just
            // before 10:00 on day D+30, and graceDays 0 always gives false. Until an instance sets
            // FirstLaunchDate, the static holds the time the type was initialized.
            return DateTime.Now < CurrentFirstLaunchDate.AddDays(graceDays);
        }

        /// <summary>PVリストのプロット間隔</summary>
        private double _pvListPlotInterval = 0.0;
        /// <summary>
        /// The setter copies the value into CurrentPVListPlotInterval; no range is enforced here or
        /// on load.
        /// </summary>
        public double PVListPlotInterval
        {
            get { return _pvListPlotInterval; }
            set
            {
                _pvListPlotInterval = value;
                CurrentPVListPlotInterval = value;
            }
        }

        /// <summary>現在の PVListPlotInterval の値</summary>
        public static double CurrentPVListPlotInterval { get; private set; } = 0.0;

        /// <summary>PVリストのベクトル長さ</summary>
        private double _pvListVectorLength = 10.0;
        /// <summary>
        /// Same pattern as PVListPlotInterval: the field and CurrentPVListVectorLength both start
        /// at 10.0, and the setter keeps them equal.
        /// </summary>
        public double PVListVectorLength
        {
            get { return _pvListVectorLength; }
            set
            {
                _pvListVectorLength = value;
                CurrentPVListVectorLength = value;
            }
        }

        /// <summary>現在の PVListVectorLength の値</summary>
        public static double CurrentPVListVectorLength { get; private set; } = 10.0;

        // ── カメラ/動画キャプチャ設定（ConfigCameraForm）──
        public bool CamToolCameraEnabled { get; set; } = true;
        /// <summary>
        /// SaveCamSettings and LoadCamSettings save and load every public instance property whose
        /// name starts with "Cam" (ordinal, case-sensitive), so renaming or adding such a property
        /// changes the registry value names.
        /// </summary>
        public bool CamPersCameraEnabled { get; set; } = false;
        public string CamFramesFolder { get; set; } = "";
        public string CamMovieFolder { get; set; } = "";
        public int CamFps { get; set; } = 30;
        public int CamWidth { get; set; } = 1920;
        public int CamHeight { get; set; } = 1080;
        public double CamLensMm { get; set; } = 50.0;
        public double CamOffsetBack { get; set; } = 0.0;
        public string CamCaptureMode { get; set; } = "Display";
        public string CamDisplayModeName { get; set; } = "Shaded";
        public int CamRaytracePasses { get; set; } = 100;
        /// <summary>撮影開始/停止の M コード（-1 = 使わない）</summary>
        public int CamStartMCode { get; set; } = -1;
        /// <summary>
        /// Uses the same -1 convention as CamStartMCode.
        /// </summary>
        public int CamStopMCode { get; set; } = -1;
        public string FfmpegPath { get; set; } = "";
        public string CamVideoContainer { get; set; } = "mp4";
        public string CamFileNamePrefix { get; set; } = "frame_";
        public int CamFrameStartIndex { get; set; } = 0;
        public bool CamOpenFolderAfter { get; set; } = true;
        public bool CamBBoxTrackEnabled { get; set; } = false;
        public bool CamBBoxDrawEnabled { get; set; } = false;
        public string CamBBoxObjectName { get; set; } = "";
        /// <summary>
        /// Stored as a signed ARGB int. unchecked lets a hexadecimal literal above int.MaxValue
        /// become a negative int, and that int is what goes to the registry as a DWORD.
        /// </summary>
        public int CamBBoxColorArgb { get; set; } = unchecked((int)0xFFFF0000);
        public int CamBBoxLineWidth { get; set; } = 2;
        public bool CamTextInfoEnabled { get; set; } = false;
        public int CamTextHeight { get; set; } = 9;
        public int CamTextColorArgb { get; set; } = unchecked((int)0xFFFFFFFF);
        /// <summary>AlbenoCNCSim 本体（外部の CNC シミュレーター）の実行ファイルのパス</summary>
        public string CncSimExePath { get; set; } = "";

        /// <summary>レジストリに保存するカメラ設定（Cam* と FfmpegPath）</summary>
        private static System.Reflection.PropertyInfo[] CamSettings() => Array.FindAll(
            typeof(ElvovexConfig).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance),
            p => p.Name.StartsWith("Cam", StringComparison.Ordinal) || p.Name == nameof(FfmpegPath));

        // bool は 1/0、int はそのまま、double は "R" の文字列、string はそのまま（他の設定と同じ形式）
        private void SaveCamSettings(RegistryKey key)
        {
            // The property list is rebuilt by reflection on each call. The ordinal "Cam" prefix
            // leaves out CAMDebugInfo (upper-case "CAM") and CncSimExePath, which SaveToRegistry
            // writes under their own names.
            foreach (var p in CamSettings())
            {
                object v = p.GetValue(this);
                // Conversion rules: a bool becomes a DWORD 1/0, a double becomes an invariant
                // round-trip "R" string, and anything else is passed as is, with null replaced by
                // "". Example: CamLensMm 50.0 is stored as the string "50".
                key.SetValue(p.Name, v is bool b ? (b ? 1 : 0) : v is double d ? d.ToString("R", CultureInfo.InvariantCulture) : v ?? "");
            }
        }

        /// <summary>
        /// Mirrors SaveCamSettings: a value is applied only when its stored kind matches what Save
        /// writes for that property type. A missing value, a value of the wrong kind or an
        /// unparsable double leaves the current property value unchanged.
        /// </summary>
        private void LoadCamSettings(RegistryKey key)
        {
            foreach (var p in CamSettings())
            {
                object v = key.GetValue(p.Name);
                if (p.PropertyType == typeof(bool) && v is int b) p.SetValue(this, b != 0);
                else if (p.PropertyType == typeof(int) && v is int i) p.SetValue(this, i);
                else if (p.PropertyType == typeof(double) && v is string ds
                    && double.TryParse(ds, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) p.SetValue(this, d);
                else if (p.PropertyType == typeof(string) && v is string s) p.SetValue(this, s);
            }
        }

        /// <summary>
        /// SMP設定情報をレジストリに保存する
        /// </summary>
        public bool SaveToRegistry()
        {
            // CreateSubKey opens the key for writing and creates it if it is absent.
            RhUtils.DebugStr("ElvovexConfig.SaveToRegistry()");
            using RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(BaseUtils.RegKeyPath());
            if (key == null) return false;
            // Set before writing, so the stored flag is always 1 and a later LoadFromRegistry
            // accepts this data.
            Initialized = true;
            key.SetValue("Initialized", Initialized ? 1 : 0);
            key.SetValue("MaxMachineCount", MaxMachineCount);
            key.SetValue("SimAutoSelectAll", SimAutoSelectAll ? 1 : 0);
            key.SetValue("ConfirmCAMPropertyBeforeGenerate", ConfirmCAMPropertyBeforeGenerate ? 1 : 0);
            key.SetValue("CAMDebugInfo", CAMDebugInfo ? 1 : 0);
            key.SetValue("Lang", Lang);
            key.SetValue("NoServerDebug", NoServerDebug ? 1 : 0);
            key.SetValue("AllowedMachineAxisFlags", AllowedMachineAxisFlags);
            // The "o" round-trip format keeps the DateTimeKind, which LoadFromRegistry restores
            // with DateTimeStyles.RoundtripKind.
            key.SetValue("FirstLaunchDate", FirstLaunchDate.ToString("o", CultureInfo.InvariantCulture));
            // Doubles are stored as invariant "R" strings so that they read back to the same value
            // under any locale.
            key.SetValue("PVListPlotInterval", PVListPlotInterval.ToString("R", CultureInfo.InvariantCulture));
            key.SetValue("PVListVectorLength", PVListVectorLength.ToString("R", CultureInfo.InvariantCulture));
            SaveCamSettings(key);
            // Null becomes "" because RegistryKey.SetValue rejects a null value.
            key.SetValue("CncSimExePath", CncSimExePath ?? "");
            return true;
        }

        /// <summary>
        /// SMP設定情報をレジストリから読み込む
        /// </summary>
        public bool LoadFromRegistry()
        {
            RhUtils.DebugStr("ElvovexConfig.LoadFromRegistry()");
            using RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(BaseUtils.RegKeyPath());
            // レジストリキー自体が未作成の場合は読み込み対象が無い（既定値のまま）
            if (key == null) return false;

            // 先にInitializedを読む
            // ※ Initialized 未設定・Initialized=0 の場合は何もしない
            if (!(key.GetValue("Initialized") is int initialized) || initialized == 0) return false;
            // The assignments below go through the property setters, so each copied static is
            // updated as its value is read.
            Initialized = true;

            // キーが無い場合は現在値を維持する
            if (key.GetValue("MaxMachineCount") is int maxMachine) MaxMachineCount = maxMachine;
            if (key.GetValue("SimAutoSelectAll") is int simAuto) SimAutoSelectAll = simAuto != 0;
            if (key.GetValue("ConfirmCAMPropertyBeforeGenerate") is int confirmCam) ConfirmCAMPropertyBeforeGenerate = confirmCam != 0;
            if (key.GetValue("CAMDebugInfo") is int camDebug) CAMDebugInfo = camDebug != 0;
            if (key.GetValue("Lang") is string lang) Lang = lang;
            if (key.GetValue("NoServerDebug") is int noSvr) NoServerDebug = noSvr != 0;
            if (key.GetValue("AllowedMachineAxisFlags") is int axisFlags) AllowedMachineAxisFlags = axisFlags;

            // Parsed with the invariant culture and RoundtripKind to match the "o" string that
            // SaveToRegistry writes.
            if (key.GetValue("FirstLaunchDate") is string flDateStr
                && DateTime.TryParse(flDateStr, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime flDate))
            {
                FirstLaunchDate = flDate;
            }
            else
            {
                // キーが欠落、またはパース失敗（手編集・破損）の場合は現在日時で補完して書き戻す
                FirstLaunchDate = DateTime.Now;
                using RegistryKey wKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(BaseUtils.RegKeyPath());
                // A second handle is needed because the key above came from OpenSubKey and is
                // read-only. If CreateSubKey returns null, the new date is still kept in memory.
                wKey?.SetValue("FirstLaunchDate", FirstLaunchDate.ToString("o", CultureInfo.InvariantCulture));
            }

            if (key.GetValue("PVListPlotInterval") is string pvIntervalStr
                && double.TryParse(pvIntervalStr, NumberStyles.Float, CultureInfo.InvariantCulture, out double pvInterval))
                PVListPlotInterval = pvInterval;
            if (key.GetValue("PVListVectorLength") is string pvLengthStr
                && double.TryParse(pvLengthStr, NumberStyles.Float, CultureInfo.InvariantCulture, out double pvLength))
                PVListVectorLength = pvLength;
            LoadCamSettings(key);
            if (key.GetValue("CncSimExePath") is string simExe) CncSimExePath = simExe;

            // true means the Initialized flag was found; any individual value that was missing or
            // of the wrong kind kept its previous value.
            return true;
        }


        /// <summary>
        /// Rhinoの実行言語から利用する言語を判定する
        /// 非対応言語（日本語／英語／ドイツ語 以外）は全て"en"を返す
        /// </summary>
        public static string DetectRhinoLang()
        {
            try
            {
                // The identifier is treated as a Windows LCID and mapped to its two-letter ISO
                // name. For example, a German LCID gives "de", and a French one falls through to
                // "en".
                int langId = Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier;
                string lang = new CultureInfo(langId).TwoLetterISOLanguageName;

                if (lang == "ja") return "ja";
                if (lang == "de") return "de";
                return "en";
            }
            catch
            {
                // Any exception, such as an LCID that CultureInfo rejects, returns "ja" rather
                // than the "en" used for unsupported languages.
                return "ja";
            }
        }


        //static メモリは各々のスレッドに格納されるので、大元のスレッド情報を持っておかないとリソースがみつからない
        public static void ApplyLang(string lang)
        {
            //設定が未設定の場合
            if (string.IsNullOrEmpty(lang)) lang = "";

            //強制コード指定されている場合
            if (lang.StartsWith("en"))
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
            else if (lang.StartsWith("de"))
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
            else Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja-JP");

        }

        /// <summary>
        /// 現在有効な言語コードを返す
        /// Lang が未設定("")の場合は Rhino の言語から自動判定した値を返す
        /// </summary>
        public string EffectiveLang() => string.IsNullOrEmpty(Lang) ? DetectRhinoLang() : Lang;



    }

    /// <summary>
    /// Only the four listed MachineAxis values have an allow bit; every other axis maps to None,
    /// and a None result makes the bit test in IsMachineAxisAllowed false.
    /// </summary>
    public static class MachineAxisAllowFlagsExtensions
    {
        /// <summary>MachineAxis に対応する使用許可ビット（対応ビットが無い軸は None）</summary>
        public static MachineAxisAllowFlags ToAllowFlag(this MachineAxis axis) => axis switch
        {
            MachineAxis.XYZA => MachineAxisAllowFlags.XYZA,
            MachineAxis.XYZB => MachineAxisAllowFlags.XYZB,
            MachineAxis.XYZAC => MachineAxisAllowFlags.XYZAC,
            MachineAxis.BF6Ax => MachineAxisAllowFlags.BF6Ax,
            _ => MachineAxisAllowFlags.None,
        };
    }
}
