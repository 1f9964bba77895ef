/*
 * Reads and writes CAM metadata as user strings on Rhino ObjectAttributes. Each of the three
 * marker structs is stored as a kind string plus one comma-separated, invariant-culture data
 * string. The TryGet methods parse a marker back only when the stored kind matches. ShiftMarkerZ
 * is built from a TryGet/Set pair. The remaining accessors store type, debug, comment, command and
 * compensation-side strings under the keys in BaseUtils, and GetGCodeType turns the stored type
 * into a motion code.
 */
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Globalization;

namespace ELVOVEX.Libs
{
    public class CamGeomAttributes
    {
        /// <summary>
        /// Values 0 to 3 equal the G numbers, and markers store Dir as that integer, so G02 is
        /// written as 2.
        /// </summary>
        public enum GCodeType
        {
            G00 = 0,
            G01 = 1,
            G02 = 2,
            G03 = 3,

            GEmbed = 1000,

            GNone = 2000
        }

        // ===================================================================
        //  ELVOVEX GCode Marker
        //
        //   ・HELIX  : G02/G03 相当ヘリカル補間
        //              Cx,Cy,R,Dir, ZTop,ZBot (高さ範囲), NQuarters
        //   ・CIRCLE : G02/G03 相当平面円（中心固定）  Cx,Cy,R,Dir, Z
        //   ・RAMPARC: G02/G03 相当ランプ付き円弧      Cx,Cy,Dir, Xs,Ys, Xe,Ye, Zs,Ze
        // ===================================================================
        public struct HelixMarker
        {
            public double Cx, Cy, R;
            public GCodeType Dir;
            public double ZTop, ZBot;
            /// <summary>
            /// TryGetMarkerHelix rejects a stored value of 0 or less, so a helix marker needs at
            /// least one quarter.
            /// </summary>
            public int NQuarters;
        }
        public struct CircleMarker
        {
            public double Cx, Cy, R;
            public GCodeType Dir;
            public double Z;
        }
        public struct RampArcMarker
        {
            public double Cx, Cy;
            public GCodeType Dir;
            public double Xs, Ys, Xe, Ye;
            public double Zs, Ze;
        }

        // ===================================================================
        //  SetMarker{Helix,Circle,RampArc} / TryGetMarker{...} / ClearMarker
        // ===================================================================
        public static void SetMarkerHelix(ObjectAttributes attributes, HelixMarker m)
        {
            // Field order here is the parse order in TryGetMarkerHelix. For example, Cx=10, Cy=0,
            // R=5, Dir=G02, ZTop=0, ZBot=-3, NQuarters=8 is stored as "10,0,5,2,0,-3,8".
            attributes.SetUserString("ELVOVEX_MARKER", "HELIX");
            attributes.SetUserString("ELVOVEX_MARKER_DATA",
                string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6}",
                    m.Cx, m.Cy, m.R, (int)m.Dir, m.ZTop, m.ZBot, m.NQuarters));
        }
        public static void SetMarkerCircle(ObjectAttributes attributes, CircleMarker m)
        {
            attributes.SetUserString("ELVOVEX_MARKER", "CIRCLE");
            attributes.SetUserString("ELVOVEX_MARKER_DATA",
                string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4}",
                    m.Cx, m.Cy, m.R, (int)m.Dir, m.Z));
        }
        public static void SetMarkerRampArc(ObjectAttributes attributes, RampArcMarker m)
        {
            // Dir is the third field here because this marker has no radius; TryGetMarkerRampArc
            // reads it from index 2.
            attributes.SetUserString("ELVOVEX_MARKER", "RAMPARC");
            attributes.SetUserString("ELVOVEX_MARKER_DATA",
                string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6},{7},{8}",
                    m.Cx, m.Cy, (int)m.Dir, m.Xs, m.Ys, m.Xe, m.Ye, m.Zs, m.Ze));
        }

        public static bool TryGetMarkerHelix(ObjectAttributes attributes, out HelixMarker m)
        {
            // On an early false return m stays default. If parsing fails partway, fields read
            // before the failure keep their values.
            m = default;
            if (GetMarkerKind(attributes) != BaseUtils.ELVOVEX_MARKER_HELIX) return false;
            string[] p = (attributes.GetUserString("ELVOVEX_MARKER_DATA") ?? "")
                         .Split(',');
            // Only a minimum field count is checked, so extra trailing fields are ignored. A
            // missing data string becomes one empty part and fails here.
            if (p.Length < 7) return false;
            try
            {
                m.Cx = D(p[0]); m.Cy = D(p[1]); m.R = D(p[2]);
                m.Dir = (GCodeType)int.Parse(p[3], CultureInfo.InvariantCulture);
                m.ZTop = D(p[4]); m.ZBot = D(p[5]);
                m.NQuarters = int.Parse(p[6], CultureInfo.InvariantCulture);
                // Returns false for NQuarters of 0 or less, even though every field was parsed
                // into m.
                return m.NQuarters > 0;
            }
            catch { return false; }
        }
        public static bool TryGetMarkerCircle(ObjectAttributes attributes, out CircleMarker m)
        {
            m = default;
            if (GetMarkerKind(attributes) != BaseUtils.ELVOVEX_MARKER_CIRCLE) return false;
            string[] p = (attributes.GetUserString("ELVOVEX_MARKER_DATA") ?? "")
                         .Split(',');
            if (p.Length < 5) return false;
            try
            {
                m.Cx = D(p[0]); m.Cy = D(p[1]); m.R = D(p[2]);
                m.Dir = (GCodeType)int.Parse(p[3], CultureInfo.InvariantCulture);
                m.Z = D(p[4]);
                return true;
            }
            catch { return false; }
        }
        public static bool TryGetMarkerRampArc(ObjectAttributes attributes, out RampArcMarker m)
        {
            m = default;
            if (GetMarkerKind(attributes) != BaseUtils.ELVOVEX_MARKER_RAMPARC) return false;
            string[] p = (attributes.GetUserString("ELVOVEX_MARKER_DATA") ?? "")
                         .Split(',');
            if (p.Length < 9) return false;
            try
            {
                m.Cx = D(p[0]); m.Cy = D(p[1]);
                m.Dir = (GCodeType)int.Parse(p[2], CultureInfo.InvariantCulture);
                m.Xs = D(p[3]); m.Ys = D(p[4]);
                m.Xe = D(p[5]); m.Ye = D(p[6]);
                m.Zs = D(p[7]); m.Ze = D(p[8]);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Passes null for both keys in one method, so the kind and its data are reset as a pair.
        /// </summary>
        public static void ClearMarker(ObjectAttributes attributes)
        {
            attributes.SetUserString("ELVOVEX_MARKER", null);
            attributes.SetUserString("ELVOVEX_MARKER_DATA", null);
        }

        /// <summary>
        /// Marker 属性が存在すれば Z 成分のみ dz だけシフトする。
        /// </summary>
        public static void ShiftMarkerZ(ObjectAttributes attributes, double dz)
        {
            // GetMarkerKind lets at most one TryGet succeed, so only one branch runs. If the data
            // fails to parse, or a helix has NQuarters of 0 or less, nothing is rewritten.
            // Example: a RAMPARC with Zs=0, Ze=-2 and dz=5 is saved back with Zs=5 and Ze=3.
            if (TryGetMarkerHelix(attributes, out var h))
            {
                h.ZTop += dz; h.ZBot += dz;
                SetMarkerHelix(attributes, h);
            }
            else if (TryGetMarkerCircle(attributes, out var c))
            {
                c.Z += dz;
                SetMarkerCircle(attributes, c);
            }
            else if (TryGetMarkerRampArc(attributes, out var r))
            {
                r.Zs += dz; r.Ze += dz;
                SetMarkerRampArc(attributes, r);
            }
        }

        /// <summary>
        /// Invariant-culture parse that matches the invariant format used by the Set methods. Bad
        /// text throws, and the TryGet methods catch that.
        /// </summary>
        private static double D(string s)
            => double.Parse(s, CultureInfo.InvariantCulture);

        public static GCodeType GetGCodeType(ObjectAttributes attributes)
        {
            // A missing type (null) matches no case and stays GNone, as do PT and any unknown
            // value.
            GCodeType codeType = GCodeType.GNone;
            var typeValue = GetTypeValue(attributes);
            switch (typeValue)
            {
                case BaseUtils.ELVOVEX_VALUE_TYPE_APZ:
                case BaseUtils.ELVOVEX_VALUE_TYPE_CUT:
                case BaseUtils.ELVOVEX_VALUE_TYPE_RAMP:
                    codeType = GCodeType.G01;
                    break;
                case BaseUtils.ELVOVEX_VALUE_TYPE_RPZ:
                    codeType = GCodeType.G00;
                    break;
            }
            return codeType;
        }

        public static void SetTypeValue(ObjectAttributes attributes, string TypeValue)
        {
            // Stores the string as given; GetGCodeType recognises only exact matches of the
            // BaseUtils type constants.
            attributes.SetUserString(BaseUtils.ELVOVEX_KEY_TYPE, TypeValue);
        }

        public static void SetDebugInfo(ObjectAttributes attributes, string debugInfo)
        {
            attributes.SetUserString(BaseUtils.ELVOVEX_KEY_DEBUG, debugInfo);
        }

        public static void SetComment(ObjectAttributes attributes, string comment)
        {
            attributes.SetUserString(BaseUtils.ELVOVEX_KEY_COMMENT, comment);
        }

        // --- CMD ユーザーテキスト（既存属性 ELVOVEX_KEY_CMD を利用）---
        public static void SetCmd(ObjectAttributes attributes, string cmd)
        {
            attributes.SetUserString(BaseUtils.ELVOVEX_KEY_CMD, cmd);
        }

        // --- 工具径補正 側（L / R）設定 ---
        public static void SetRadiusCompSide(ObjectAttributes attributes, string side)
        {
            // Stored without trimming; GetRadiusCompSide trims on read.
            attributes.SetUserString(BaseUtils.ELVOVEX_KEY_RCOMP_SIDE, side);
        }
        public static string? GetRadiusCompSide(ObjectAttributes attributes)
        {
            // Missing and whitespace-only values both come back as null, so callers only need a
            // null check.
            string? v = attributes.GetUserString(BaseUtils.ELVOVEX_KEY_RCOMP_SIDE)?.Trim();
            return string.IsNullOrEmpty(v) ? null : v;
        }

        public static string? GetTypeValue(ObjectAttributes attributes)
        {
            return attributes.GetUserString(BaseUtils.ELVOVEX_KEY_TYPE);
        }

        public static string? GetComment(ObjectAttributes attributes)
        {
            return attributes.GetUserString(BaseUtils.ELVOVEX_KEY_COMMENT);
        }

        // ELVOVEX_KEY_CMD の値は前後の空白／タブ／改行だけ取り除いて返す。
        public static string? GetCmd(ObjectAttributes attributes)
        {
            var value = attributes.GetUserString(BaseUtils.ELVOVEX_KEY_CMD);
            value = value?.Trim();
            return value;
        }


        public static string? GetDebugInfo(ObjectAttributes attributes)
        {
            return attributes.GetUserString(BaseUtils.ELVOVEX_KEY_DEBUG);
        }

        /// <summary>ELVOVEX_MARKER 種別を返す（"HELIX" / "CIRCLE" / "RAMPARC"）。
        /// Marker 属性未搭載時は null。</summary>
        public static string? GetMarkerKind(ObjectAttributes attributes)
        {
            // Trimmed, so " HELIX " still matches in the TryGet methods, where the comparison is
            // case-sensitive.
            var kind = attributes.GetUserString("ELVOVEX_MARKER")?.Trim();
            return string.IsNullOrEmpty(kind) ? null : kind;
        }
    }
}
