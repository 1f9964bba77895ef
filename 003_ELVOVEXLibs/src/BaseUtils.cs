/*
 * Holds the shared string constants: layer names, user-text keys, and the type and marker values
 * stored under those keys. It also has fixed count limits and small formatting helpers. Values
 * written with StrF3 should be read back with ToValue (current culture), and values written with
 * StrF3Triple should be read back with ParseTriple (invariant culture).
 */
using System;
using System.Globalization;

namespace ELVOVEX.Libs
{
    public class BaseUtils
    {
        public static int MAX_Z_COUNT = 100;
        public const string ELVOVEX_LAYER_TP = "ELVOVEX_CAM";
        public const string ELVOVEX_LAYER_CALC = "ELVOVEX_TP_CALC";
        public const string ELVOVEX_LAYER_CALC_RET = "ELVOVEX_TP_CALC_RET";
        public const string ELVOVEX_LAYER_ORDER = "ELVOVEX_TP_ORDER";
        public const string ELVOVEX_LAYER_INFO = "ELVOVEX_TP_INFO";
        public const string ELVOVEX_LAYER_PV_VECTOR = "ELVOVEX_TP_PV_VECTOR";
        /// <summary>
        /// User-text key that holds one of the type strings below. CamGeomAttributes.GetGCodeType
        /// maps APZ, CUT and RAMP to G01, RPZ to G00, and anything else, PT included, to GNone.
        /// </summary>
        public const string ELVOVEX_KEY_TYPE = "ELVOVEX_TYPE";
        public const string ELVOVEX_VALUE_TYPE_APZ = "APZ";
        public const string ELVOVEX_VALUE_TYPE_RPZ = "RPZ";
        public const string ELVOVEX_VALUE_TYPE_CUT = "CUT";
        public const string ELVOVEX_VALUE_TYPE_PT = "PT";
        public const string ELVOVEX_VALUE_TYPE_RAMP = "RAMP";
        public const string ELVOVEX_KEY_CMD = "ELVOVEX_CMD";
        public const string ELVOVEX_KEY_COMMENT = "ELVOVEX_COMMENT";
        public const string ELVOVEX_KEY_DEBUG = "ELVOVEX_DEBUG";
        public const string ELVOVEX_KEY_RCOMP_SIDE = "ELVOVEX_RCOMP_SIDE";

        // ----- ELVOVEX GCode Marker 属性 -----
        public const string ELVOVEX_KEY_MARKER = "ELVOVEX_MARKER";
        /// <summary>
        /// CamGeomAttributes writes the marker kind and its comma-separated data under these two
        /// keys, using literal strings equal to these constants.
        /// </summary>
        public const string ELVOVEX_KEY_MARKER_DATA = "ELVOVEX_MARKER_DATA";
        public const string ELVOVEX_MARKER_HELIX = "HELIX";
        public const string ELVOVEX_MARKER_CIRCLE = "CIRCLE";
        public const string ELVOVEX_MARKER_RAMPARC = "RAMPARC";

        public const string ELVOVEX_WORK = "WORK";
        public const string ELVOVEX_G_SIM = "ELVOVEX_SIM";
        public const string ELVOVEX_LAYER_SIM_TP_IMPORT = "ELVOVEX_SIM_TP_IMPORT";

        public const string ELVOVEX_BLOCK_PREFIX_CAMPV = "ElvovexCamPV";

        // ── PV ブロック属性キー ──
        public const string ELVOVEX_KEY_PV_TOOLAXIS  = "ELVOVEX_PV_TOOLAXIS";
        public const string ELVOVEX_KEY_PV_TANGENT   = "ELVOVEX_PV_TANGENT";

        internal static string RegistryBase = @"Software\IxneRa";

        public static int MaxMachineCount()
        {
            return 50;
        }

        public static int MaxToolCount()
        {
            return 50;
        }

        public static int MaxPathCount()
        {
            return 50;
        }

        /// <summary>
        /// Formats with the current culture, so 1.23456 becomes "1.235" or "1,235" depending on the
        /// decimal separator; ToValue parses with that same culture.
        /// </summary>
        public static string StrF3(double val)
        {
            return String.Format("{0:0.000}", val);
        }
        public static double ToValue(string s)
        {
            return Double.Parse(s);
        }

        // "x,y,z" 形式（各 StrF3）の座標・ベクトル文字列
        public static string StrF3Triple(double x, double y, double z)
        {
            // The invariant culture keeps the decimal separator a dot, so the commas stay
            // unambiguous: (1, -2.5, 0.0004) gives "1.000,-2.500,0.000".
            return String.Format(CultureInfo.InvariantCulture, "{0:0.000},{1:0.000},{2:0.000}", x, y, z);
        }

        // "x,y,z" を 3 要素の配列に（要素数・数値が不正なら FormatException）
        public static double[] ParseTriple(string s)
        {
            // Null becomes an empty string, which splits into one part and fails the count check.
            // Spaces around parts are trimmed, so "1, 2 ,3" parses to {1,2,3}.
            var parts = (s ?? "").Split(',');
            if (parts.Length != 3) throw new FormatException("x,y,z の形式で入力してください: " + s);
            return Array.ConvertAll(parts, p => Double.Parse(p.Trim(), CultureInfo.InvariantCulture));
        }

        public static string HeadString(string str, int length)
        {
            // Cuts the string to at most length characters: ("ABCDE", 3) gives "ABC" and ("AB", 5)
            // gives "AB". A negative length throws.
            return str.Substring(0, Math.Min(length, str.Length));
        }

        public static string AppName => "IxneRa";

        public static string RegKeyPath()
        {
            return $@"SOFTWARE\ZENTEVIA\{AppName}";
        }

        // ── 改行コード正規化: LF→CRLF（既存CRLFはそのまま維持）──────────────
        public static string NormalizeEol(string text) =>
            text.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n");
    }
}
