/*
 * Holds the CAM machine, tool and path settings and moves them between memory and disk.
 * CamPropertyData reads and writes per-profile .dat files, falling back to Default files, and also
 * serialises itself whole to XML, optionally inside a ZIP. CamPropertyData2 does the same for the
 * newer list types through preview file paths and a three-entry ZIP built from temporary files.
 * MachineData2 holds one machine's setting groups and parses its comma-separated position and
 * limit strings into nine-element arrays. Marker attributes and MachineData2AttributeResolver
 * decide by reflection which properties the settings GUI shows, disables or places in a tab for a
 * given machine axis type.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;
using Rhino.Geometry;
using System.IO.Compression;
using System.Reflection;
namespace ELVOVEX.Libs
{
    /// <summary>
    /// Root type for XmlSerializer in LoadFromXML and SaveToXML. The parameterless constructor
    /// gives all three lists non-null starting values before any load.
    /// </summary>
    public class CamPropertyData {
        private const string ZipEntryName = "CamPropertyData.xml";
        /// <summary>
        /// Public field, so it is also written into the XML; LoadFromXML overwrites the stored
        /// value with the path actually read.
        /// </summary>
        public string FileName = "";

        public MachineDataList Machines;
        public ToolDataList Tools;
        public PathDataList Paths;

        public CamPropertyData() {
            Machines = new MachineDataList();
            Tools = new ToolDataList();
            Paths = new PathDataList();

        }
        /// <summary>
        /// Concatenates each list's own ToString with no separator between sections.
        /// </summary>
        public override string ToString() {
            var sb = new StringBuilder();
            sb.Append("Machines:" + Machines.ToString());
            sb.Append("Tools:" + Tools.ToString());
            sb.Append("Paths:" + Paths.ToString());
            return sb.ToString();
        }
        // 標準データフォルダの *.dat からロード（プロファイルのファイルが無いものは Default のファイルから読み、例外で通知する）
        public void LoadFromLocalFile() {
            var dataFolder = ElvovexDataStore.PropertyFolder();

            var missing = new List<string>();
            Machines = MachineDataList.Load(ResolveLoadPath(dataFolder, "machines", missing));
            Tools = ToolDataList.Load(ResolveLoadPath(dataFolder, "tools", missing));
            Paths = PathDataList.Load(ResolveLoadPath(dataFolder, "paths", missing));

            if (missing.Count > 0) {
                var sb = new StringBuilder();
                foreach (var name in missing) {
                    sb.AppendLine($"{name}が無いので標準のものを生成しました。");
                }
                throw new ElvovexException(sb.ToString());
            }
        }
        // 読み込むファイルを決める（個別の機械・工具・パスデータ）。
        // プロファイルに対応するそのままのファイル名から読む。見つからなければ Default の同種ファイルを
        // 返し（本体はここで直接読む＝コピーしない）、missing に報告する。
        private static string ResolveLoadPath(string dataFolder, string kind, List<string> missing) {
            var profile = ElvovexDataStore.PropertyProfile;
            // For example, profile "Shop" and kind "tools" gives Shop.tools.dat, with
            // Default.tools.dat as the fallback.
            var profilePath = Path.Combine(dataFolder, profile + "." + kind + ".dat");
            if (File.Exists(profilePath)) {
                return profilePath;
            } else {
                missing.Add(profile + "." + kind + ".dat");
                return Path.Combine(dataFolder, "Default." + kind + ".dat");
            }
        }

        // 標準データフォルダに "{プロファイル名}.{種別}.dat" で保存
        public void SaveToLocalFile() {
            var dataFolder = ElvovexDataStore.PropertyFolder();
            var profile = ElvovexDataStore.PropertyProfile;
            // Creates the folder if it is absent.
            Directory.CreateDirectory(dataFolder);   // 初回起動時はフォルダが無い

            Machines.Save(Path.Combine(dataFolder, profile + ".machines.dat"));
            Tools.Save(Path.Combine(dataFolder, profile + ".tools.dat"));
            Paths.Save(Path.Combine(dataFolder, profile + ".paths.dat"));
        }
        // XMLで保存された読み込み(拡張子が .zip なら内部のXMLを読み込む)
        public static CamPropertyData LoadFromXML(string fileName) {
            var serializer = new XmlSerializer(typeof(CamPropertyData));
            CamPropertyData data;
            // ZIP handling is chosen by extension alone, ignoring case. A ZIP without the
            // CamPropertyData.xml entry raises InvalidDataException.
            if (IsZipExtension(fileName)) {
                using (var archive = ZipFile.OpenRead(fileName)) {
                    var entry = archive.GetEntry(ZipEntryName)
                        ?? throw new InvalidDataException("ZIP内にCamPropertyData.xmlが見つかりません。");
                    using (var stream = entry.Open()) {
                        data = (CamPropertyData)serializer.Deserialize(stream);
                    }
                }
            } else {
                // Plain files are read as UTF-8.
                using (var sr = new StreamReader(fileName, System.Text.Encoding.GetEncoding("utf-8"))) {
                    data = (CamPropertyData)serializer.Deserialize(sr);
                }
            }
            // Replaces whatever FileName value was deserialised with the path actually read.
            data.FileName = fileName;
            return data;
        }
        // XMLで保存 (拡張子が .zip なら内部のファイル名を CamPropertyData.xml にして保存する)
        public void SaveToXML(string fileName) {
            // Both branches write through XmlHelper.EntitizeXmlSettings with UTF-8, so plain and
            // zipped output share the same XML settings.
            var serializer = new XmlSerializer(GetType());
            if (IsZipExtension(fileName)) {
                // The archive is rebuilt from scratch; an existing file must be removed first
                // because FileMode.CreateNew fails on an existing path.
                if (File.Exists(fileName)) File.Delete(fileName);
                using (var fs = new FileStream(fileName, FileMode.CreateNew)) {
                    using (var archive = new ZipArchive(fs, ZipArchiveMode.Create)) {
                        var entry = archive.CreateEntry(ZipEntryName, CompressionLevel.Optimal);
                        using (var stream = entry.Open()) {
                            using (var sw = System.Xml.XmlWriter.Create(stream, XmlHelper.EntitizeXmlSettings(System.Text.Encoding.GetEncoding("utf-8")))) {
                                serializer.Serialize(sw, this);
                            }
                        }
                    }
                }
            } else {
                using (var sw = System.Xml.XmlWriter.Create(fileName, XmlHelper.EntitizeXmlSettings(System.Text.Encoding.GetEncoding("utf-8")))) {
                    serializer.Serialize(sw, this);
                }
            }
        }
        private static bool IsZipExtension(string fileName) {
            return string.Equals(Path.GetExtension(fileName), ".zip", StringComparison.OrdinalIgnoreCase);
        }
    }
    /// <summary>
    /// Newer settings container whose three lists have their own Load and Save formats. It is not
    /// serialised as a whole; it is stored either as three preview files or as one ZIP whose fixed
    /// entry names link SaveToZip and LoadFromZip.
    /// </summary>
    public class CamPropertyData2 {

        public MachineData2List Machines;
        public ToolData2List Tools;
        public PathData2List Paths;
        // ZIP保存形式のエントリ名
        private const string ZipEntryPaths = "paths.elvovex001.dat";
        private const string ZipEntryMachines = "machines.elvovex001.dat";
        private const string ZipEntryTools = "tools.elvovex001.dat";

        public CamPropertyData2() {
 
            Machines = new MachineData2List();
            Tools = new ToolData2List();
            Paths = new PathData2List();
        }
        public override string ToString() {
            var sb = new StringBuilder();
            sb.Append("Machines:" + Machines.ToString());
            sb.Append("Tools:" + Tools.ToString());
            sb.Append("Paths:" + Paths.ToString());
            return sb.ToString();
        }
        // ローカルファイルがどれか1つでもあれば true
        public static bool ExistsLocalFile()
        {
            // True if any one file exists. LoadFromLocalFile reads all three, so true here does
            // not mean every file is present.
            return File.Exists(ElvovexDataStore.PreviewFilePath("paths"))
                || File.Exists(ElvovexDataStore.PreviewFilePath("machines"))
                || File.Exists(ElvovexDataStore.PreviewFilePath("tools"));
        }
        /// <summary>
        /// Reads each list from its preview path, with no Default fallback or missing-file report
        /// unlike CamPropertyData. Paths are loaded first, then machines, then tools.
        /// </summary>
        public void LoadFromLocalFile()
        {
            Paths = PathData2List.Load(ElvovexDataStore.PreviewFilePath("paths"));
            Machines = MachineData2List.Load(ElvovexDataStore.PreviewFilePath("machines"));
            Tools = ToolData2List.Load(ElvovexDataStore.PreviewFilePath("tools"));
        }
        // ローカルファイルに保存
        public void SaveToLocalFile()
        {
            Paths.Save(ElvovexDataStore.PreviewFilePath("paths"));
            Machines.Save(ElvovexDataStore.PreviewFilePath("machines"));
            Tools.Save(ElvovexDataStore.PreviewFilePath("tools"));
        }
        // ZIPとして保存する。3つのファイルを格納する
        public void SaveToZip(string fileName) {
            // Removed first because the archive is opened with FileMode.CreateNew.
            if (File.Exists(fileName)) File.Delete(fileName);
            // 一時ファイルに保存してから、ZIPファイルにストアする
            string pathFile = Path.GetTempFileName();
            string machineFile = Path.GetTempFileName();
            string toolFile = Path.GetTempFileName();
            try {
                Paths.Save(pathFile);
                Machines.Save(machineFile);
                Tools.Save(toolFile);
                using (var fs = new FileStream(fileName, FileMode.CreateNew)) {
                    using (var archive = new ZipArchive(fs, ZipArchiveMode.Create)) {
                        archive.CreateEntryFromFile(pathFile, ZipEntryPaths, CompressionLevel.Optimal);
                        archive.CreateEntryFromFile(machineFile, ZipEntryMachines, CompressionLevel.Optimal);
                        archive.CreateEntryFromFile(toolFile, ZipEntryTools, CompressionLevel.Optimal);
                    }
                }
            } finally {
                File.Delete(pathFile);
                File.Delete(machineFile);
                File.Delete(toolFile);
            }
        }
        // ZIPに格納された3つのファイルを読み込む
        public static CamPropertyData2 LoadFromZip(string fileName) {
            using (var archive = ZipFile.OpenRead(fileName)) {
                var data = new CamPropertyData2();
                data.Paths = LoadEntry(archive, ZipEntryPaths, PathData2List.Load);
                data.Machines = LoadEntry(archive, ZipEntryMachines, MachineData2List.Load);
                data.Tools = LoadEntry(archive, ZipEntryTools, ToolData2List.Load);
                return data;
            }
        }
        // ZIP内の1ファイルを一時ファイルに展開して形式別の読み込みメソッドで読む
        private static T LoadEntry<T>(ZipArchive archive, string entryName, Func<string, T> load) {
            var entry = archive.GetEntry(entryName)
                ?? throw new InvalidDataException("ZIP内に" + entryName + "が見つかりません。");
            string tempFile = Path.GetTempFileName();
            try {
                entry.ExtractToFile(tempFile, true);
                return load(tempFile);
            } finally {
                File.Delete(tempFile);
            }
        }

    }
    /// <summary>
    /// One machine's settings as a set of groups and tables. ToString serialises it to XML through
    /// XmlHelper; TaskDefs is XmlIgnore and the cache fields are private, so neither is written.
    /// </summary>
    public class MachineData2 {
        /// <summary>
        /// 機械の軸数。常に9を返す。
        /// </summary>
        public int AxisCount => 9;
        /// <summary>
        /// パラメータをXML文字列に変換して戻す
        /// </summary>
        public override string ToString() {
            return XmlHelper.SerializeToXmlString<MachineData2>(this);
        }
        /// <summary>
        /// オブジェクトのコピー
        /// </summary>
        public MachineData2 CreateCopy() {
            // MemberwiseClone copies Name and every reference. Each group is then replaced by its
            // own copy, and each table by a fresh instance filled through CopyFrom. Duration,
            // TaskDefs and the ATC cache are not replaced, so the copy shares them with the
            // source.
            var copy = (MachineData2)this.MemberwiseClone();
            copy.PostCode = PostCode.CreateCopy();
            copy.AxisConfig = AxisConfig.CreateCopy();
            copy.RoboInstall = RoboInstall.CreateCopy();
            copy.Rotary = Rotary.CreateCopy();
            copy.Preci = Preci.CreateCopy();
            copy.GCodeOutput = GCodeOutput.CreateCopy();
            copy.SimBasic = SimBasic.CreateCopy();
            copy.ToolHTable = new ToolHTable();
            copy.ToolHTable.CopyFrom(this.ToolHTable);
            copy.WorkOffsetTable = new WorkOffsetTable();
            copy.WorkOffsetTable.CopyFrom(this.WorkOffsetTable);
            copy.SimTable = new SimTable();
            copy.SimTable.CopyFrom(this.SimTable);
            return copy;
        }
        /// <summary>
        /// Keeps this instance's existing group and table objects and has each take src's values.
        /// Duration and TaskDefs are left unchanged, and src's groups must be non-null.
        /// </summary>
        public void CopyFrom(MachineData2 src) {
            Name = src.Name;
            PostCode.CopyFrom(src.PostCode);
            AxisConfig.CopyFrom(src.AxisConfig);
            RoboInstall.CopyFrom(src.RoboInstall);
            Rotary.CopyFrom(src.Rotary);
            Preci.CopyFrom(src.Preci);
            GCodeOutput.CopyFrom(src.GCodeOutput);
            SimBasic.CopyFrom(src.SimBasic);
            ToolHTable.CopyFrom(src.ToolHTable);
            WorkOffsetTable.CopyFrom(src.WorkOffsetTable);
            SimTable.CopyFrom(src.SimTable);
        }

        /// <summary>
        /// デフォルトの機械データを生成する
        /// </summary>
        public static MachineData2 GetDefault() => InitDefault(new MachineData2());

        /// <summary>既定値を設定して返す（派生の旧 MachineData.GetDefault と共用）。</summary>
        protected static T InitDefault<T>(T m) where T : MachineData2 {
            // Settings not assigned here keep whatever their group types initialise them to. The
            // position strings use the comma form that CreateArray_Pos reads, e.g. InitialPos
            // becomes [200, 150, 200, 0, 0, 0, 0, 0, 0].
            m.Name = "Default";
            //PostCodeGroup
            m.PostCode.StartCode
                = "G21; (mm) \r\nG17; (XYPlane)\r\nG90;(ABS)\r\nG0 G40 G49 G80; (G0,ToolD Cancel, ToolH Cancel, FixedCancel, \r\nG28 G91 Z0; (Move Z To Machine)\r\n ";
            m.PostCode.EndCode
                = "G28 G91 Z0; (Move Z To Machine)\r\n M05; (StopSpin)\r\nG40; (ToolD Cancel)\r\nG49; (ToolH Cancel)\r\nM30; (END)";
            m.PostCode.SaveFileName = "gcode.txt";
            m.PostCode.ExecFileName = "notepad.exe";
            m.PostCode.CodeType = PostCodeType.GCode;
            //PreciGroup
            m.Preci.ArcPrec = 0.01;
            //RotaryGroup
            m.Rotary.FixFirstAnyC = true;
            m.Rotary.RetractParams.DetectDeg = 10.0;
            m.Rotary.RetractParams.ApproachZAddToRecover = 20.0;
            //MachineGroup
            m.AxisConfig.MachineAxis = MachineAxis.XYZAC;
            m.SimBasic.InitialPos = "200,150,200";
            m.SimBasic.G00Feed = 4000;
            m.SimBasic.ATCPos = "0,0,300";
            return m;
        }

        /// <summary>
        /// SimBasic.ATCCode を解析した AtcCodeSpec をキャッシュして返す。
        /// ATCCode が前回の解析時から変わっていれば再解析する。
        /// </summary>
        public AtcCodeSpec GetAtcSpec() {
            // Compares string values, so any change to ATCCode triggers a re-parse on the next
            // call, while repeated calls with the same text reuse one parsed object.
            if (_atcSpec == null || _atcSpecSource != SimBasic.ATCCode) {
                _atcSpec = AtcCodeSpec.Parse(SimBasic.ATCCode);
                _atcSpecSource = SimBasic.ATCCode;
            }
            return _atcSpec;
        }
        private AtcCodeSpec? _atcSpec;
        private string? _atcSpecSource;
        public string Name { get; set; } = "";
        public MachineDuration Duration { get; set; } = new();
        /// <summary>
        /// Not saved or loaded, so after deserialisation TaskDefs is the empty list from its
        /// initialiser.
        /// </summary>
        [XmlIgnore]
        public List<TaskDef_Base> TaskDefs { get; set; } = new();
        public PostCodeGroup PostCode { get; set; } = new();
        public MachineAxisGroup AxisConfig { get; set; } = new();
        public RoboInstallGroup RoboInstall { get; set; } = new();
        public RotaryGroup Rotary { get; set; } = new();
        public PreciGroup Preci { get; set; } = new();
        public GCodeOutputGroup GCodeOutput { get; set; } = new();
        public SimBasicGroup SimBasic { get; set; } = new();
        public ToolHTable ToolHTable { get; set; } = new();
        public WorkOffsetTable WorkOffsetTable { get; set; } = new();
        public SimTable SimTable { get; set; } = new();

        /// <summary>
        /// Always returns AxisCount (9) values. Missing trailing entries stay 0, and more than nine
        /// entries or any unparsable entry throws. Invariant culture makes '.' the decimal
        /// separator on every locale. For example, "200,150" gives [200, 150, 0, 0, 0, 0, 0, 0, 0];
        /// an empty string splits into one empty entry and throws.
        /// </summary>
        private double[] CreateArray_Pos(string comma_sep_str) {
            double[] a = new double[AxisCount];
            var parts = comma_sep_str.Split(',');
            if (parts.Length > AxisCount) throw new Exception("CreatArray_Pos Error: over AxisCount");
            var ic = System.Globalization.CultureInfo.InvariantCulture;
            for (int i = 0; i < Math.Min(parts.Length, AxisCount); i++) {
                var s = parts[i].Trim();
                if (double.TryParse(s, System.Globalization.NumberStyles.Float, ic, out var v)) a[i] = v; else throw new Exception("CreateArray_Pos Error:Invalid string.");
            }
            return a;
        }
        public double[] CreateArray_InitialPos() {
            try {
                // Each wrapper rethrows a plain Exception whose message is prefixed with the
                // setting name; the original exception object is not attached.
                return CreateArray_Pos(SimBasic.InitialPos);
            } catch (Exception e) {
                throw new Exception("InitialPos Error:" + e.Message);
            }
        }
        public double[] CreateArray_ATCPos() {
            try {
                return CreateArray_Pos(SimBasic.ATCPos);
            } catch (Exception e) {
                throw new Exception("ATCPos Error:" + e.Message);
            }
        }
        public double[] CreateArray_LimitPlus() {
            try {
                return CreateArray_Pos(SimBasic.LimitPlus);
            } catch (Exception e) {
                throw new Exception("LimitPlus Error:" + e.Message);
            }
        }
        public double[] CreateArray_LimitMinus() {
            try {
                return CreateArray_Pos(SimBasic.LimitMinus);
            } catch (Exception e) {
                throw new Exception("LimitMinus Error:" + e.Message);
            }
        }
        /// <summary>
        /// 6軸の各関節の中心を返す。
        /// 設定が6要素でなければデフォルトを返す。
        /// </summary>
        public Point3d[] Robo6AxURDFJointCentersOrDefault()
            => RoboInstall.Robo6AxURDFJointCenter != null && RoboInstall.Robo6AxURDFJointCenter.Length == 6
                ? (Point3d[])RoboInstall.Robo6AxURDFJointCenter.Clone()
                : (Point3d[])Robo6AxURDFKinematics.DefaultJointCenter.Clone();

        /// <summary>
        /// Same rule as the joint centres: the configured six directions or the defaults, always as
        /// an array copy, so callers can change it without touching the settings or the shared
        /// defaults.
        /// </summary>
        public Vector3d[] Robo6AxURDFJointDirsOrDefault()
            => RoboInstall.Robo6AxURDFJointDir != null && RoboInstall.Robo6AxURDFJointDir.Length == 6
                ? (Vector3d[])RoboInstall.Robo6AxURDFJointDir.Clone()
                : (Vector3d[])Robo6AxURDFKinematics.DefaultJointDir.Clone();

        /// <summary>
        /// 6軸のリミット(下限/上限)を返す。
        /// LimitPlus/LimitMinus（全9要素）の4〜9番目の要素をそのまま返す。
        /// 文字列が空・読めない場合はデフォルトにフォールバック。
        /// </summary>
        public (double[] Lower, double[] Upper) Robo6AxURDFJointLimits()
        {
            // Defaults are cloned up front so every fallback hands out fresh arrays. Lower and
            // upper limits come from LimitMinus and LimitPlus starting at index 3, skipping the
            // first three entries.
            var def = (
                (double[])Robo6AxURDFKinematics.DefaultLimitLower.Clone(),
                (double[])Robo6AxURDFKinematics.DefaultLimitUpper.Clone());
            if (string.IsNullOrWhiteSpace(SimBasic.LimitPlus) || string.IsNullOrWhiteSpace(SimBasic.LimitMinus)) return def;
            try
            {
                double[] plus = CreateArray_LimitPlus();
                double[] minus = CreateArray_LimitMinus();
                if (plus.Length <= 8 || minus.Length <= 8) return def;
                var lo = new double[Robo6AxURDFKinematics.JointCount];
                var up = new double[Robo6AxURDFKinematics.JointCount];
                // LimitMinus/LimitPlus(全9要素)の6軸部分
                for (int i = 0; i < Robo6AxURDFKinematics.JointCount; i++)
                {
                    lo[i] = minus[3 + i];
                    up[i] = plus[3 + i];
                }
                return (lo, up);
            }
            catch
            {
                // Any parse error in either string falls back to the defaults instead of
                // propagating.
                return def;
            }
        }

        /// <summary>
        /// 指定した軸のdegリミット下限/上限を返す。
        /// LimitPlus/LimitMinus（全9軸共通のリミット表）の該当軸の要素を返す。文字列が空/読めないなら
        /// false。
        /// </summary>
        public bool TryGetRotaryAxisLimitDeg(string axisName, out double minDeg, out double maxDeg)
        {
            // Outputs are zeroed so they are defined on every false return.
            minDeg = 0;
            maxDeg = 0;
            if (string.IsNullOrWhiteSpace(SimBasic.LimitPlus) || string.IsNullOrWhiteSpace(SimBasic.LimitMinus)) return false;
            // The axis's position in AxisCompute.AxisName is the index read from both limit
            // arrays. An axis with no entry in a shorter string reads as 0 and still returns true.
            int idx = Array.IndexOf(AxisCompute.AxisName, axisName);
            if (idx < 0) return false;
            try
            {
                double[] plus = CreateArray_LimitPlus();
                double[] minus = CreateArray_LimitMinus();
                if (plus.Length <= idx || minus.Length <= idx) return false;
                minDeg = minus[idx];
                maxDeg = plus[idx];
                return true;
            }
            catch
            {
                return false;
            }
        }

    }
    /// <summary>
    /// 各GUIカテゴリが使用する機械軸を宣言するマーカー属性。
    /// クラスに付けた場合はクラス配下のすべてのプロパティがデフォルトで適用される。
    /// プロパティに付けた場合はクラスレベルの属性を上書きする。
    /// 複数の軸に対応する場合は paramを並べて列挙する：[UsedByMachineAxis(MachineAxis.XYZAC, MachineAxis.OGP)]
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class | AttributeTargets.Property,
        AllowMultiple = false,
        Inherited = false)]
    public sealed class UsedByMachineAxisAttribute : Attribute {
        /// <summary>
        /// An attribute written with no arguments gives an empty array, which IsUsedBy treats as
        /// used by no axis.
        /// </summary>
        public MachineAxis[] Axes { get; }
        public UsedByMachineAxisAttribute(params MachineAxis[] axes)
            => Axes = axes;
    }

    /// <summary>
    /// 特定の機械軸に対して、プロパティを無効にするマーカー属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class DisabledForMachineAxisAttribute : Attribute {
        /// <summary>
        /// Only property-level use is permitted, and only IsDisabledFor reads it.
        /// </summary>
        public MachineAxis[] Axes { get; }
        public DisabledForMachineAxisAttribute(params MachineAxis[] axes)
            => Axes = axes;
    }

    /// <summary>
    /// GUIのタブキーを宣言するマーカー属性
    /// クラスに付けた場合はクラス配下のすべてのプロパティがデフォルトで適用される。
    /// プロパティに付けた場合はクラスレベルの扱いを上書きする。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class MachineGuiTabAttribute : Attribute {
        /// <summary>
        /// IsInTab compares this with == (ordinal and case-sensitive).
        /// </summary>
        public string TabKey { get; }
        public MachineGuiTabAttribute(string tabKey) => TabKey = tabKey;
    }
    /// <summary>
    /// A property-level attribute replaces the declaring class's rather than adding to it. The
    /// fallbacks differ: no UsedBy attribute means every axis, while no tab attribute means no tab.
    /// </summary>
    public static class MachineData2AttributeResolver {
        /// <summary>
        /// GUI の表示順序/可視判定に使用する。
        /// プロパティレベルの属性が優先され、クラスレベルにフォールバックする。
        /// クラスレベル・プロパティレベルともに属性がない場合はすべての軸で使用するとみなす。
        /// </summary>
        public static bool IsUsedBy(PropertyInfo property, MachineAxis axis) {
            // For example, a property marked UsedByMachineAxis(XYZAC) in a class marked for other
            // axes is used only with XYZAC.
            if (property == null) throw new ArgumentNullException(nameof(property));
            var propAttr = property.GetCustomAttribute<UsedByMachineAxisAttribute>();
            if (propAttr != null) return Array.IndexOf(propAttr.Axes, axis) >= 0;
            // DeclaringType is the class that declares the property, so an inherited property is
            // judged by its base class's attribute.
            return IsUsedBy(property.DeclaringType, axis);
        }

        public static bool IsUsedBy(Type groupType, MachineAxis axis) {
            if (groupType == null) throw new ArgumentNullException(nameof(groupType));
            var attr = groupType.GetCustomAttribute<UsedByMachineAxisAttribute>();
            // クラスに属性がない場合はすべての軸で使用できるとみなす
            if (attr == null) return true;
            return Array.IndexOf(attr.Axes, axis) >= 0;
        }

        /// <summary>
        /// プロパティが指定した軸で無効化されていれば true。
        /// </summary>
        public static bool IsDisabledFor(PropertyInfo property, MachineAxis axis) {
            if (property == null) throw new ArgumentNullException(nameof(property));
            var attr = property.GetCustomAttribute<DisabledForMachineAxisAttribute>();
            // Class-level attributes are not consulted, so a property without its own attribute is
            // never disabled.
            if (attr == null) return false;
            return Array.IndexOf(attr.Axes, axis) >= 0;
        }

        /// <summary>
        /// プロパティのタブキーが tabKey に一致する場合に true。
        /// プロパティレベルの属性が優先され、なければクラスレベルにフォールバックする
        /// </summary>
        public static bool IsInTab(PropertyInfo property, string tabKey) {
            if (property == null) throw new ArgumentNullException(nameof(property));
            var propAttr = property.GetCustomAttribute<MachineGuiTabAttribute>();
            // プロパティレベルに属性があれば使用（クラス属性を上書き）
            if (propAttr != null) return propAttr.TabKey == tabKey;

            return IsInTab(property.DeclaringType, tabKey);
        }
        public static bool IsInTab(Type groupType, string tabKey) {
            if (groupType == null) throw new ArgumentNullException(nameof(groupType));
            var attr = groupType.GetCustomAttribute<MachineGuiTabAttribute>();
            // A class without the attribute places its properties in no tab.
            if (attr == null) return false;
            return attr.TabKey == tabKey;
        }

        /// <summary>
        /// GUI では表示しないプロパティなら true
        /// </summary>
        public static bool IsHidden(PropertyInfo property) {
            if (property == null) throw new ArgumentNullException(nameof(property));
            // Presence alone hides the property, whatever the axis or tab.
            return property.GetCustomAttribute<GuiHiddenAttribute>() != null;
        }

    }
}
