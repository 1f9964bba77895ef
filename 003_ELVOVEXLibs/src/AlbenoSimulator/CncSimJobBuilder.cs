/*
 * Packages a G-code program, a machine definition, tool data and an optional stock into a
 * simulator job folder. Export is the entry point: it validates the machine and the G-code, then
 * writes the .nc file with an optional stock header line, an STL for mesh stock, the settings
 * JSON, the tool table CSV and, last, a text report. The validators and the tool table builder all
 * append to one shared issue list, so the report has to be written after them to include every
 * issue. The stdFrame flag decides whether coordinates stay as CAD values with *STD written
 * separately, or have *STD added into the stock centre, the rotary pivots and the mesh.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// IxneRa の出力一式を AlbenoCNCSim のジョブとして書き出す。
    ///
    /// ＜書き出すファイル＞
    ///  - {名前}.nc            ： GCode＋素材ヘッダ行（箱型素材のとき）
    ///  - cncsim.settings.json ： 機械定義から生成する設定
    ///  - tools.csv            ： GCode 中で使われる工具を工具データから引いた工具表
    ///  - export_report.txt    ： 検証結果（エラー・警告）を含む報告
    ///  - stock/{名前}.stl     ： メッシュ素材のとき
    ///
    /// ＜座標系＞
    /// stdFrame=true では座標は CAD 座標のまま出力し、*STD を stdOffset として別に出力する。
    /// stdFrame=false では素材中心・回転軸中心に *STD を足した座標を出力する。
    /// </summary>
    public static class CncSimJobBuilder
    {
        /// <summary>
        /// Invariant culture keeps '.' as the decimal separator in parsed G-code words and in
        /// written numbers, whatever the machine locale is.
        /// </summary>
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Used only when no default tool CSV is available, as the cutting length of every
        /// generated tool row.
        /// </summary>
        public const double DefaultCuttingLengthMm = 200.0;   // CAMに無い値の既定
        /// <summary>
        /// Filled in for drill tools only when the point angle column is still empty after the base
        /// row is copied.
        /// </summary>
        public const double DefaultPointAngleDeg = 118.0;
        public const double DefaultVoxelResolutionMm = 0.25;
        public const string SettingsFileName = "cncsim.settings.json";
        public const string ToolsFileName = "tools.csv";
        public const string ReportFileName = "export_report.txt";
        /// <summary>
        /// Doubles as the JSON object name for stock settings and as the subfolder that receives
        /// the stock STL.
        /// </summary>
        public const string StockMeshDir = "stock";
        public const string SettingsSchema = "cncsim-settings/2";
        /// <summary>
        /// Built-in column order of the tool table. A header read from the default tool CSV
        /// replaces it, and columns missing from that header are skipped silently by SetCol.
        /// </summary>
        private const string ToolsCsvHeader = "tool,name,shape,diameter_mm,cutting_length_mm,point_angle_deg,flutes,length_offset_mm,neck_diameter_mm,head_thickness_mm,shank_diameter_mm,protrusion_mm,holder_diameter_mm,holder_length_mm,profile_path";
        public const string DefaultToolsFileName = "default_tools.csv";

        #region M98/P ATCの識別

        /// <summary>
        /// ATC指令が M98 P9nnn 形式（Mコード98・アドレスP・接頭辞9・工具桁数3）かどうか。
        /// </summary>
        public static bool IsM98ToolChange(AtcCodeSpec atc) =>
            atc != null && atc.IsValid && atc.MCode == 98 && atc.ToolAddress == 'P'
            && atc.Prefix == "9" && atc.ToolDigits == 3;

        #endregion

        #region settings JSON（AlbenoCNCSim 設定定義に準拠）

        /// <summary>
        /// 機械定義から settings のJSON文字列を組み立てる。
        /// stdFrame=true（推奨）… 座標はCAD出力値のまま。*STD を stdOffset として出力し、
        ///     ワーク座標系は *STD からの相対値で表す。
        /// stdFrame=false（従来）… 素材中心・回転軸中心に *STD を足し、ワーク座標系は絶対値で表す。
        /// </summary>
        public static string BuildSettingsJson(MachineData2 machine, CncSimStock stock,
                                               string toolTablePath = "tools.csv",
                                               double voxelResolutionMm = DefaultVoxelResolutionMm,
                                               bool stdFrame = true, string stockMeshPath = null)
        {
            // std holds at least X, Y, Z of *STD. shift is zero in the CAD frame, so pivots and
            // the box centre stay in CAD values; otherwise *STD is added into them.
            if (machine == null) throw new ArgumentNullException("machine");
            double[] std = machine.WorkOffsetTable.GetStdBase(machine.AxisCount);
            double[] shift = stdFrame ? new double[] { 0, 0, 0 } : new double[] { std[0], std[1], std[2] };

            using MemoryStream ms = new MemoryStream();
            using Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true });
            w.WriteStartObject();
            w.WriteString("schema", SettingsSchema);
            w.WriteStartObject("settings");

            w.WriteStartObject("machine");
            // 初期位置は stdFrame 時に *STD を差し引いて出力する
            double[] ini = SafeInitialPos(machine);
            w.WriteStartObject("initial");
            if (stdFrame)
                WriteArray(w, "axis", ini[0] - std[0], ini[1] - std[1], ini[2] - std[2]);
            else WriteArray(w, "axis", ini[0], ini[1], ini[2]);
            w.WriteEndObject();
            // 回転軸の中心（pivot）は shift の位置に置く
            string[] turnAxes = machine.AxisConfig.MachineAxis switch
            {
                MachineAxis.XYZA => new[] { "a" },
                MachineAxis.XYZB => new[] { "b" },
                MachineAxis.XYZAC => new[] { "a", "c" },
                _ => Array.Empty<string>(),
            };
            if (turnAxes.Length > 0)
            {
                w.WriteStartObject("axes");
                foreach (string ax in turnAxes)
                {
                    w.WriteStartObject(ax);
                    w.WriteStartObject("pivot");
                    WriteArray(w, "pos", shift[0], shift[1], shift[2]);
                    w.WriteEndObject();
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            // A non-positive G00 feed falls back to a rapid rate of 4000.
            w.WriteNumber("rapid", machine.SimBasic.G00Feed > 0 ? machine.SimBasic.G00Feed : 4000);
            w.WriteString("toolTablePath", toolTablePath);
            // Tells the simulator to treat M98 P9nnn as a tool change, but only when the ATC spec
            // has exactly that form.
            w.WriteBoolean("m98ToolChange", IsM98ToolChange(machine.GetAtcSpec()));
            w.WriteBoolean("allowUnknownMCode", machine.SimBasic.AcceptUnknownCode);
            w.WriteEndObject();

            w.WriteStartObject("coordinate");
            // The stdOffset object is written only in the CAD frame. In the other frame work
            // offsets are absolute and no offset object is written.
            if (stdFrame)
            {
                w.WriteString("frame", "cad");
                w.WriteStartObject("stdOffset");
                WriteArray(w, "axis", std[0], std[1], std[2]);
                w.WriteEndObject();
                w.WriteBoolean("workOffsetsRelativeToStd", true);
            }
            w.WriteStartObject("workOffsets");
            // Index 0 is skipped. Only entries whose code normalizes to G54..G59 are written,
            // keyed by that code.
            for (int i = 1; i < WorkOffsetTable.Size; i++)
            {
                var data = machine.WorkOffsetTable.GetOffsetSystem(i);
                if (data == null || !TryNormalizeWorkCode(data.OffsetCode, out string code))
                    continue;
                double[] abs = machine.WorkOffsetTable.GetAbsoluteOffset(i, machine.AxisCount);
                // stdフレーム時は*STDからの相対値、従来は絶対値
                double sx = stdFrame ? std[0] : 0, sy = stdFrame ? std[1] : 0, sz = stdFrame ? std[2] : 0;
                w.WriteStartObject(code);
                // Rotary components are written only when one of them is nonzero, so a pure XYZ
                // offset stays a three-element array. Example: abs (150,20,-30,0,0,0) with *STD
                // (100,0,-50) in the CAD frame gives axis (50,20,20).
                if (abs[3] != 0 || abs[4] != 0 || abs[5] != 0)
                    WriteArray(w, "axis", abs[0] - sx, abs[1] - sy, abs[2] - sz, abs[3], abs[4], abs[5]);
                else WriteArray(w, "axis", abs[0] - sx, abs[1] - sy, abs[2] - sz);
                w.WriteEndObject();
            }
            w.WriteEndObject(); // workOffsets
            w.WriteEndObject(); // coordinate
            w.WriteStartObject(StockMeshDir);
            w.WriteString("calcMode", "voxel");
            w.WriteStartObject("voxel");
            w.WriteNumber("resolution", voxelResolutionMm);
            w.WriteEndObject();
            w.WriteEndObject(); // stock
            w.WriteStartObject("simulation");
            // A non-positive arc precision falls back to an arc tolerance of 0.01.
            w.WriteNumber("arcTolerance", machine.Preci.ArcPrec > 0 ? machine.Preci.ArcPrec : 0.01);
            w.WriteEndObject();
            w.WriteEndObject(); // settings

            // The job section is left out entirely when there is no stock, so the simulator uses
            // its own default stock.
            if (stock != null)
            {
                w.WriteStartObject("job");
                w.WriteStartObject(StockMeshDir);
                if (stock.Mesh != null)
                {
                    w.WriteString("shape", "mesh");
                    // Export always passes the relative path under the stock folder; the fallback
                    // applies only to direct callers that pass none.
                    w.WriteString("meshPath", stockMeshPath ?? "stock/stock.stl");
                }
                else
                {
                    w.WriteString("shape", "box");
                    w.WriteStartObject("size");
                    WriteArray(w, "pos", stock.Size[0], stock.Size[1], stock.Size[2]);
                    w.WriteEndObject();
                    // 素材中心は shift だけずらす（stdFrame=false 時は *STD を足す）
                    w.WriteStartObject("center");
                    // Example: centre (0,0,-10) with *STD (100,0,-50) and stdFrame=false gives pos
                    // (100,0,-60). In the CAD frame it stays (0,0,-10).
                    WriteArray(w, "pos", stock.Center[0] + shift[0], stock.Center[1] + shift[1], stock.Center[2] + shift[2]);
                    w.WriteEndObject();
                }
                w.WriteEndObject();
                w.WriteEndObject();
            }
            w.WriteEndObject(); // root
            w.Flush();
            // The writer is flushed just above, so the stream holds the complete indented JSON
            // before it is decoded as UTF-8.
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        private static double[] SafeInitialPos(MachineData2 machine)
        {
            // Any exception from the machine's initial position falls back to (0,0,100), so
            // building the settings never fails on this value.
            try { return machine.CreateArray_InitialPos(); }
            catch { return new double[] { 0, 0, 100 }; }
        }

        private static void WriteArray(Utf8JsonWriter w, string name, params double[] values)
        {
            w.WriteStartArray(name);
            foreach (double v in values) w.WriteNumberValue(Clean(v));
            w.WriteEndArray();
        }

        /// <summary>
        /// Rounds to 6 decimals. The equality test is also true for -0.0, so negative zero is
        /// written as 0. Example: -0.0000001 rounds to -0 and comes out as 0.
        /// </summary>
        private static double Clean(double v)
        {
            double r = System.Math.Round(v, 6);
            return r == 0 ? 0.0 : r; // -0 を出さない
        }

        private static bool TryNormalizeWorkCode(string offsetCode, out string code)
        {
            // Null becomes empty, which fails the match. Example: " g54 " becomes "G54" and is
            // accepted, while "G54.1" and "G60" are rejected.
            code = (offsetCode ?? "").Trim().ToUpperInvariant();
            return Regex.IsMatch(code, @"^G5[4-9]$");
        }

        #endregion

        #region 工具抽出（tools.csv）

        /// <summary>
        /// GCode中で使われる工具番号（T指令、およびATC指令のアドレスで指定された番号）を昇順で返す。
        /// </summary>
        public static List<int> ExtractUsedTools(string gcode, AtcCodeSpec atc = null)
        {
            // The SortedSet removes duplicate numbers and returns them in ascending order.
            SortedSet<int> set = new SortedSet<int>();
            // The ATC address is scanned separately only when it is valid and is not T, because T
            // words are always collected by the first regex.
            bool visible = atc != null && atc.IsValid && atc.ToolAddress != 'T';

            foreach (string raw in SplitLines(gcode))
            {
                string line = StripComment(raw).ToUpperInvariant();
                // The look-behind stops a T inside a longer word from matching. T0 and non-numeric
                // values are dropped because v must be positive.
                foreach (Match m in Regex.Matches(line, @"(?<![A-Z])T\s*(\d+)"))
                    if (int.TryParse(m.Groups[1].Value, NumberStyles.Integer, Inv, out int v) && v > 0) set.Add(v);
                if (!visible) continue;
                int machine = -1;
                // M0*(\d+) strips leading zeros, so M06 compares as 6. machine stays -1 unless the
                // ATC M-code appears on the line.
                foreach (Match mm in Regex.Matches(line, @"(?<![A-Z])M\s*0*(\d+)"))
                    if (int.TryParse(mm.Groups[1].Value, NumberStyles.Integer, Inv, out int mv) && mv == atc.MCode)
                        machine = mv;
                // An ATC spec with an M-code only counts address words on lines that carry that
                // M-code. With MCode -1, every line is scanned.
                if (atc.MCode != -1 && machine != atc.MCode) continue;
                foreach (Match m in Regex.Matches(line, @"(?<![A-Z])" + atc.ToolAddress + @"\s*(\d+)"))
                    if (atc.TryMatchToolChange(atc.MCode == -1 ? -1 : machine, m.Groups[1].Value, 0, out int v)
                        && v > 0)
                        set.Add(v);
            }

            return set.ToList();
        }

        /// <summary>
        /// 使用工具の工具表CSVを作る。default_tools.csv があればその該当行（無ければ先頭行）を土台に、
        /// 工具番号・名前・形状・径を工具設定の値で上書きする。
        /// </summary>
        public static string BuildToolsCsv(IEnumerable<int> usedTools, ToolData2List tools,
                                           List<CncSimIssue> issues,
                                           string defaultToolsCsv = null)
        {
            // ---- 土台（default_tools.csv がある場合はその見出しと行を土台にする） ----
            string[] header = ToolsCsvHeader.Split(',');
            // A default CSV is used only when it has at least a header and one data row once blank
            // lines and '#' comment lines are removed. Otherwise the built-in header and blank
            // rows apply.
            List<string[]> base_rows = new List<string[]>();
            if (!string.IsNullOrWhiteSpace(defaultToolsCsv))
            {
                List<string> lines = defaultToolsCsv.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)
                    .Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).ToList();
                if (lines.Count >= 2)
                {
                    header = lines[0].Split(',').Select(h => h.Trim()).ToArray();
                    base_rows = lines.Skip(1).Select(l => l.Split(',')).ToList();
                }
            }
            bool hasBase = base_rows.Count > 0;
            int idxTool = Array.IndexOf(header, "tool");

            StringBuilder sb = new StringBuilder();
            sb.AppendLine(hasBase
                ? "# IxneRa から出力。default_tools.csv の該当行を土台に、工具番号・名前・形状・径を CAM の工具設定で上書き。"
                : "# IxneRa から出力。刃長・点角・シャンク/ホルダは CAM に項目が無いため既定値または空欄。");
            sb.AppendLine(string.Join(",", header));

            foreach (int no in usedTools)
            {
                string[] row;
                if (hasBase)
                {
                    // Looks for the base row whose tool column equals this tool number. If there
                    // is no tool column or no match, the first data row is used.
                    string[] src = (idxTool >= 0
                        ? base_rows.FirstOrDefault(r => idxTool < r.Length && r[idxTool].Trim() == no.ToString(Inv))
                        : null);
                    if (src == null) src = base_rows[0];   // 該当する行が無い場合は最初の行を使う
                    row = new string[header.Length];
                    // The copied row is padded with empty strings or truncated to the header
                    // width, so SetCol indexes always fit.
                    for (int c = 0; c < row.Length; c++) row[c] = c < src.Length ? src[c].Trim() : "";
                }
                else
                {
                    row = Enumerable.Repeat("", header.Length).ToArray();
                    SetCol(row, header, "cutting_length_mm", DefaultCuttingLengthMm.ToString(Inv));
                    SetCol(row, header, "length_offset_mm", "0");
                }
                SetCol(row, header, "tool", no.ToString(Inv));

                // The tools list may be null, in which case every tool takes the not-found path.
                // The issues list must not be null because warnings are appended to it.
                var tdata = tools?.GetDataByToolNo(no);
                if (tdata == null)
                {
                    if (hasBase)
                    {
                        issues.Add(new CncSimIssue { IsError = false, Message = $"T{no} が工具設定に見つかりません。default_tools.csv の行をそのまま（工具番号のみ変更）出力しました。" });
                        if (GetCol(row, header, "name") == "") SetCol(row, header, "name", $"T{no}");
                    }
                    else
                    {
                        issues.Add(new CncSimIssue { IsError = false, Message = $"T{no} が工具設定に見つかりません。仮に径6mmの平エンドミルとして出力しました。" });
                        SetCol(row, header, "name", $"T{no}");
                        SetCol(row, header, "shape", "flat");
                        // Placeholder for an unknown tool with no base row: named T<n>, flat
                        // shape, diameter 6.
                        SetCol(row, header, "diameter_mm", 6.0.ToString(Inv));
                    }
                    sb.AppendLine(string.Join(",", row));
                    continue;
                }

                string shape;
                // Ball maps to ball, Center to drill, and everything else, Buff included, to flat.
                // Only Buff adds a warning.
                switch (tdata.Shape.ToolShape)
                {
                    case ToolShape.Ball:
                        shape = "ball";
                        break;
                    case ToolShape.Center:
                        shape = "drill";
                        if (GetCol(row, header, "point_angle_deg") == "")
                            SetCol(row, header, "point_angle_deg", DefaultPointAngleDeg.ToString(Inv));
                        break;
                    case ToolShape.Buff:
                        shape = "flat";  // バフは対応形状なし → 平として出力
                        issues.Add(new CncSimIssue { IsError = false, Message = $"T{no} はバフ工具です。AlbenoCNCSimには対応形状がないため平エンドミルとして出力しました。" });
                        break;
                    default:
                        shape = "flat";
                        break;
                }
                double dia = tdata.Geometry.Dia;
                // A non-positive diameter is reported as an error, but the row is still written
                // with that value.
                if (dia <= 0)
                {
                    issues.Add(new CncSimIssue { IsError = true, Message = $"T{no} の工具径が 0 以下です。" });
                }
                // The name goes through CsvSafe because rows are joined with bare commas and no
                // quoting.
                SetCol(row, header, "name", CsvSafe(tdata.Name));
                SetCol(row, header, "shape", shape);
                SetCol(row, header, "diameter_mm", dia.ToString(Inv));
                sb.AppendLine(string.Join(",", row));
            }
            return sb.ToString();
        }

        /// <summary>default_tools.csv（シミュレーション作業フォルダのCSV）の中身。無ければnull</summary>
        public static string LoadDefaultToolsCsv(string path = null)
        {
            try
            {
                // Any failure, including one while building the default path, is logged and gives
                // null, so Export falls back to the built-in tool rows.
                path = path ?? Path.Combine(ElvovexDataStore.SimWorkFolder(), DefaultToolsFileName);
                return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : null;
            }
            catch (Exception e)
            {
                Log.WarnRaw("default_tools.csv の読込に失敗しました（無視して既定の工具行を使います）: " + e.Message);
                return null;
            }
        }

        private static void SetCol(string[] row, string[] header, string col, string value)
        {
            int i = Array.IndexOf(header, col);
            if (i >= 0) row[i] = value;
        }
        private static string GetCol(string[] row, string[] header, string col)
        {
            int i = Array.IndexOf(header, col);
            return i >= 0 ? row[i] : "";
        }

        /// <summary>
        /// Commas become underscores and line breaks become spaces, so a name cannot split a row or
        /// add extra columns.
        /// </summary>
        private static string CsvSafe(string s) =>
            (s ?? "").Replace(',', '_').Replace('\r', ' ').Replace('\n', ' ').Trim();

        #endregion

        #region 素材ヘッダ

        /// <summary>
        /// 箱型素材のとき、GCodeの先頭に `; SCS STOCK ...` を入れる（AlbenoCNCSim の素材自動読み込み）。既にあれば触らない。
        /// 素材中心には std を足す。
        /// </summary>
        public static string InsertStockHeader(string gcode, CncSimStock stock,
                                               double[] std = null)
        {
            gcode = gcode ?? "";
            // Mesh stock is written as an STL instead, so only box stock gets a header line.
            if (stock == null || stock.Mesh != null) return gcode;
            // A line that starts with ';' or '(' followed by SCS STOCK anywhere in the program, in
            // any case, leaves the text unchanged.
            if (Regex.IsMatch(gcode, @"^\s*[;(]\s*SCS\s+STOCK", RegexOptions.IgnoreCase | RegexOptions.Multiline))
                return gcode;
            // Export passes null in the CAD frame, so the centre stays in CAD values. Example:
            // size (100,50,20) and centre (0,0,-10) give "; SCS STOCK size=100,50,20
            // center=0,0,-10".
            double sx = std != null ? std[0] : 0, sy = std != null ? std[1] : 0, sz = std != null ? std[2] : 0;
            string header =
                $"; SCS STOCK size={Fmt(stock.Size[0])},{Fmt(stock.Size[1])},{Fmt(stock.Size[2])} " +
                $"center={Fmt(stock.Center[0] + sx)},{Fmt(stock.Center[1] + sy)},{Fmt(stock.Center[2] + sz)}";
            return header + "\r\n" + gcode;
        }

        /// <summary>
        /// Rounded by Clean and written with up to six decimals and no trailing zeros. Example:
        /// 12.50 becomes "12.5".
        /// </summary>
        private static string Fmt(double v) => Clean(v).ToString("0.######", Inv);

        #endregion

        #region 検証

        /// <summary>
        /// GCodeのうちSakiCNCSimで扱えないコード（未対応のアドレス・Gコード・Mコード、記号、円弧とAの併用など）を指摘する。
        /// </summary>
        public static List<CncSimIssue> ValidateGCode(string gcode, bool acceptUnknownCode = false, bool m98ToolChange = false)
        {
            // With unknown codes accepted, unsupported addresses, G codes and M codes become
            // warnings. Symbol, '%' and arc-with-A findings stay errors either way.
            bool strict = !acceptUnknownCode;   // 未対応コードを受け入れる設定なら警告扱いにする
            List<CncSimIssue> issues = new List<CncSimIssue>();
            // The motion modal carries across lines, so an arc mode set earlier still applies to a
            // later line that has only an A word.
            int currentMotion = -1;          // 現在の移動モーダル
            List<int> toolBeforeM6 = new List<int>();
            int lineNo = 0;

            foreach (string raw in SplitLines(gcode))
            {
                lineNo++;
                string nc = raw.TrimStart();
                // A '%' line is checked before comments are stripped and is not analysed further.
                if (nc.StartsWith("%"))
                {
                    issues.Add(new CncSimIssue { Line = lineNo, IsError = true, Message = "'%' 行はSakiCNCSimで構文エラーになります。" });
                    continue;
                }
                string line = StripComment(raw).ToUpperInvariant();
                if (line.Trim().Length == 0) continue;
                // Each forbidden character is reported at most once per line, however often it
                // appears.
                foreach (char bad in new[] { '#', '[', ']', '=', '*', '/' })
                    if (line.IndexOf(bad) >= 0)
                        issues.Add(new CncSimIssue { Line = lineNo, IsError = true, Message = $"使えない記号 '{bad}' があります。" });

                bool hasA = false;
                List<int> gInLine = new List<int>();
                // Only a letter followed by a number counts as a word. A bare letter with no
                // digits is not matched and not reported.
                foreach (Match m in Regex.Matches(line, @"([A-Z])\s*([-+]?(?:\d+\.?\d*|\.\d+))"))
                {
                    string w = m.Groups[1].Value;
                    string vStr = m.Groups[2].Value;
                    if (!AllowedWords.Contains(w))
                    {
                        issues.Add(new CncSimIssue { Line = lineNo, IsError = strict, Message = $"アドレス {w} は未対応です（{m.Value}）。" });
                        continue;
                    }
                    if (!double.TryParse(vStr, NumberStyles.Float, Inv, out double v)) continue;
                    if (w == "A") { hasA = true; continue; }
                    if (w == "G")
                    {
                        // Decimal G codes such as G54.1 are reported and do not change the motion
                        // modal.
                        if (v != Math.Floor(v)) { issues.Add(new CncSimIssue { Line = lineNo, IsError = strict, Message = $"G{vStr} は未対応です。" }); continue; }
                        int g = (int)v;
                        gInLine.Add(g);
                        if (g == 41 || g == 42)
                            issues.Add(new CncSimIssue { Line = lineNo, IsError = strict,
                                Message = $"G{g}（工具径補正）は未対応です。工具径補正を G40（補正なし）にしてください。" });
                        else if (!AllowedG.Contains(g))
                            issues.Add(new CncSimIssue { Line = lineNo, IsError = strict, Message = $"G{g} は未対応です。" });
                        // Only G0..G3 and G80..G83 change the motion modal. G80 ends the
                        // canned-cycle state because the check below covers only 81..83.
                        if (g <= 3 || (g >= 80 && g <= 83)) currentMotion = g;
                        continue;
                    }
                    if (w == "M")
                    {
                        var mi = (int)v;
                        bool ok = AllowedM.Contains(mi);
                        // M98 is accepted only when M98 tool changes are enabled and the same line
                        // has P followed by 9 and exactly three digits.
                        if (mi == 98 && m98ToolChange && Regex.IsMatch(line, @"(?<![A-Z])P\s*9\d{3}(?![\d.])")) ok = true;
                        if (!ok) issues.Add(new CncSimIssue { Line = lineNo, IsError = strict, Message = $"M{mi} は未対応です（M98/M99/M19/M7 など）。" });
                        continue;
                    }
                }

                // Matches an M6 (or M06) that has a T word later on the line with no T in between.
                // Example: "M6 T3" is flagged, while "T3 M6" is not.
                if (Regex.IsMatch(line, @"(?<![A-Z])M\s*0*6(?!\d)[^T]*(?<![A-Z])T\s*\d"))
                    toolBeforeM6.Add(lineNo);
                if (Regex.IsMatch(line, @"(?<![A-Z])L\s*\d"))
                    issues.Add(new CncSimIssue { Line = lineNo, IsError = false, Message = "アドレス L はSakiCNCSimで警告つきで無視されます。" });

                // The modal is read after the whole line is parsed, so "G1 A10" clears it first.
                // Example: "G2 X10 R5 A30" is flagged, and so is a later "X1 A5" while G2 is still
                // modal.
                bool hasArc = hasA && (currentMotion == 2 || currentMotion == 3 ||
                    (currentMotion >= 81 && currentMotion <= 83));
                if (hasArc)
                    issues.Add(new CncSimIssue { Line = lineNo, IsError = true,
                        Message = $"円弧・固定サイクル(G{currentMotion})とAは併用できません。出力設定の円弧精度を0にしてG1のみで出力してください。" });
            }

            // These tool-order warnings are added after the loop. The report re-sorts all issues
            // by severity and line anyway.
            foreach (int ln in toolBeforeM6)
                issues.Add(new CncSimIssue { Line = ln, IsError = false,
                    Message = "工具交換が 'M6 T..' の順です。AlbenoCNCSim は T を先に指定する仕様（'T.. M6'）のため、ポストを 'T<TOOL_T> M6' にしてください。" });

            return issues;
        }

        /// <summary>機械定義の妥当性（AlbenoCNCSimで扱えない軸構成か）</summary>
        public static List<CncSimIssue> ValidateMachine(MachineData2 machine)
        {
            List<CncSimIssue> issues = new List<CncSimIssue>();
            // Plain XYZ, XYZA and XYZB pass without findings. XYZAC gets a warning, and any other
            // layout is an error.
            switch (machine.AxisConfig.MachineAxis)
            {
                case MachineAxis.XYZ:
                case MachineAxis.XYZA:
                case MachineAxis.XYZB:
                    break;
                case MachineAxis.XYZAC:
                    issues.Add(new CncSimIssue { IsError = false, Message = "XYZAC機です。AlbenoCNCSimのC軸（B軸の上・Z軸まわり）での実行を確認してください。" });
                    break;
                default:
                    issues.Add(new CncSimIssue { IsError = true, Message = $"機械軸 {machine.AxisConfig.MachineAxis} はSakiCNCSimで扱えません。" });
                    break;
            }
            if (machine.Preci.ArcPrec > 0 && machine.AxisConfig.MachineAxis != MachineAxis.XYZ)
                issues.Add(new CncSimIssue { IsError = false, Message = "多軸機で円弧出力(ArcPrec>0)が有効です。円弧とAの同時指令があるとSakiCNCSimでエラーになります。" });
            int stdTable = machine.WorkOffsetTable.DetectSameOffsetCode("*STD");
            // A non-positive lookup result is treated as *STD not being registered, which is
            // reported as a warning only.
            if (stdTable <= 0)
                issues.Add(new CncSimIssue { IsError = false, Message = "ワーク座標系テーブルに *STD が未登録です。機械原点=標準姿勢（stdOffset.axis=0,0,0）として出力しました。" });
            return issues;
        }

        #endregion

        #region フォルダ一式の書き出し

        /// <summary>
        /// 指定フォルダに AlbenoCNCSim ジョブ一式（.nc・設定JSON・工具表・レポート、メッシュ素材ならSTL）を書き出す。
        /// tools.csv は default_tools.csv（あれば）の行をベースに CAM 側の値で上書きして出力する。
        /// </summary>
        public static CncSimExportResult Export(string jobDir, string name, string gcode,
                                                MachineData2 machine, ToolData2List tools,
                                                CncSimStock stock, bool stdFrame = true,
                                                string defaultToolsCsv = null)
        {
            if (machine == null) throw new ArgumentNullException("machine");
            CncSimExportResult result = new CncSimExportResult { JobDir = jobDir };
            Directory.CreateDirectory(jobDir);
            // UTF-8 without a byte order mark is used for every text file in the job.
            UTF8Encoding utf8 = new UTF8Encoding(false);

            string safeName = SimPackageIO.SanitizeName(name);
            result.Issues.AddRange(ValidateMachine(machine));
            // Both validators run before anything is written, and their issues are collected in
            // the same result list.
            result.Issues.AddRange(ValidateGCode(gcode, machine.SimBasic.AcceptUnknownCode, IsM98ToolChange(machine.GetAtcSpec())));
            if (stock == null)
                result.Issues.Add(new CncSimIssue { IsError = false, Message = "素材が指定されていません。AlbenoCNCSim側の既定素材で実行されます（素材の位置が合わない可能性があります）。" });

            result.NcPath = Path.Combine(jobDir, safeName + ".nc");
            double[] std = machine.WorkOffsetTable.GetStdBase(machine.AxisCount);
            // The stock header receives *STD only outside the CAD frame, matching how the settings
            // shift the box centre.
            File.WriteAllText(result.NcPath, InsertStockHeader(gcode, stock, stdFrame ? null : std), utf8);

            // The same relative path with a forward slash goes into the settings meshPath, so it
            // must match the file written below.
            string stockMeshPath = StockMeshDir + "/" + safeName + ".stl";
            if (stock?.Mesh != null)
            {
                stock.Mesh.WriteBinaryStl(Path.Combine(jobDir, StockMeshDir, safeName + ".stl"),
                                          stdFrame ? null : std);
            }

            File.WriteAllText(Path.Combine(jobDir, SettingsFileName),
                              BuildSettingsJson(machine, stock, ToolsFileName, DefaultVoxelResolutionMm,
                                                stdFrame, stockMeshPath), utf8);

            // The tool builder appends tool issues to result.Issues, so it has to run before the
            // report.
            File.WriteAllText(Path.Combine(jobDir, ToolsFileName),
                              BuildToolsCsv(ExtractUsedTools(gcode, machine.GetAtcSpec()), tools, result.Issues,
                                            defaultToolsCsv ?? LoadDefaultToolsCsv()), utf8);

            // Written last so the report's counts and list include the machine, G-code, stock and
            // tool issues.
            File.WriteAllText(Path.Combine(jobDir, ReportFileName), BuildReport(safeName, machine, result), utf8);
            return result;
        }

        private static string BuildReport(string name, MachineData2 machine, CncSimExportResult result)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"AlbenoCNCSim ジョブ出力レポート: {name}");
            sb.AppendLine($"出力日時: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            sb.AppendLine($"機械: {machine.Name}（{machine.AxisConfig.MachineAxis}）");
            double[] std = machine.WorkOffsetTable.GetStdBase(machine.AxisCount);
            // *STD is shown with up to three decimals whichever frame was used for the export.
            sb.AppendLine($"*STD: ({std[0]:0.###}, {std[1]:0.###}, {std[2]:0.###})");
            sb.AppendLine();
            sb.AppendLine("起動:");
            sb.AppendLine($"  CncSim.Forms --settings {SettingsFileName} {name}.nc");
            sb.AppendLine();
            sb.AppendLine($"エラー {result.ErrorCount} 件 / 警告 {result.WarningCount} 件");
            // OrderByDescending on the bool puts errors before warnings, and within each group
            // issues follow line order.
            foreach (var i in result.Issues.OrderByDescending(i => i.IsError).ThenBy(i => i.Line))
                sb.AppendLine(i.ToString());
            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// Handles CRLF, LF and lone CR endings alike. Null text yields one empty line, so the
        /// callers still loop once.
        /// </summary>
        private static IEnumerable<string> SplitLines(string text) =>
            (text ?? "").Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);

        private static string StripComment(string line)
        {
            // Parenthesised comments are removed first, so a ';' inside parentheses does not cut
            // the line. Replacing them with a space keeps the words on either side apart. Example:
            // "G1(a;b)X5 ;note" becomes "G1 X5 ".
            string noParen = Regex.Replace(line, @"\([^)]*\)", " ");
            int semi = noParen.IndexOf(';');
            return semi >= 0 ? noParen.Substring(0, semi) : noParen;
        }

        /// <summary>
        /// Addresses the validator accepts. L is accepted here but gets its own warning.
        /// </summary>
        private static readonly HashSet<string> AllowedWords = new HashSet<string>
        {
            "X", "Y", "Z", "A", "B", "C", "I", "J", "K", "R", "F", "S", "T", "H", "P", "Q", "G", "M", "N", "O", "L"
        };

        private static readonly HashSet<int> AllowedG = new HashSet<int>
        {
            0, 1, 2, 3, 17, 18, 19, 20, 21, 40, 43, 49, 54, 55, 56, 57, 58, 59,
            28, 53, 80, 81, 82, 83, 90, 91, 94, 95, 96, 97, 98, 99
        };

        /// <summary>
        /// Accepted M codes. M98 is accepted only through the P9nnn exception in ValidateGCode.
        /// </summary>
        private static readonly HashSet<int> AllowedM = new HashSet<int> { 0, 1, 2, 3, 4, 5, 6, 8, 9, 30 };
    }
}
