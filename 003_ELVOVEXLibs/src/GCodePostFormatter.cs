/*
 * Reformats finished G-code text for saving. It can break lines at semicolons, wrapping fragments
 * that are not plain statements in parentheses. It can also reduce each line to uppercase letters,
 * digits and a few symbols, and it joins lines with CRLF. GetEncoding picks the text encoding for
 * the chosen character set; the Shift_JIS choice depends on the code-page provider registered in
 * the static constructor.
 */
using System.Collections.Generic;
using System.Text;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// 後処理で生成した G コード本文を整形する（内部形式は変更しない、保存時のみ）。
    /// ・文の区切りのセミコロンで改行
    /// ・Classic: 大文字英数と - . ( ) % # 以外を除去
    /// </summary>
    public static class GCodePostFormatter
    {
        /// <summary>コードページ 932（Shift_JIS）を利用可能にする。</summary>
        static GCodePostFormatter()
        {
            // Without this registration, Encoding.GetEncoding("shift_jis") throws on .NET Core and
            // later.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        /// <param name="text">行は LF またはネイティブ改行 (\n, \r\n) を含む場合があるが、出力は \r\n に統一する。</param>
        public static string Format(string text, bool semicolonToNewline, GCodeCharSet charSet)
        {
            if (text == null) return string.Empty;

            var lines = new List<string>();
            // Only LF and CRLF count as line breaks; a lone CR stays inside its line. A trailing
            // newline yields an empty last line, so the output then also ends with CRLF.
            foreach (var line in text.Replace("\r\n", "\n").Split('\n'))
            {
                if (semicolonToNewline && line.IndexOf(';') >= 0)
                    SplitSemicolonLine(line, lines);
                else
                    lines.Add(line);
            }

            var sb = new StringBuilder();
            for (int i = 0; i < lines.Count; i++)
            {
                var ln = charSet == GCodeCharSet.Classic
                    ? FilterClassicLine(lines[i])
                    : lines[i];
                sb.Append(ln);
                // The separator goes only between lines, so the line count is preserved exactly.
                if (i < lines.Count - 1) sb.Append("\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// 1 行のセミコロン区切り。G/M 文は原則そのまま、それ以外（括弧無しコメント等）は括弧で囲む。
        /// </summary>
        /// <remarks>G コードかとの判定は単純だが、後処理生成・テンプレの文から切り出した断片を対象とする。</remarks>
        private static void SplitSemicolonLine(string line, List<string> dst)
        {
            // Example: "G0 X1;ツール交換;;M3" becomes "G0 X1", "(ツール交換)" and "M3". Each piece is
            // trimmed and empty pieces are dropped.
            foreach (var piece in line.Split(';'))
            {
                var t = piece.Trim();
                if (t.Length == 0)
                    continue;
                if (IsGCodeStatement(t))
                    dst.Add(t);
                else if (t[0] == '(' && t[^1] == ')')
                    dst.Add(t); // 既に括弧で囲まれたコメント文
                else
                    dst.Add("(" + t + ")");
            }
        }

        private static bool IsGCodeStatement(string s)
        {
            // 1 文字でも許可外の文字（テンプレ名の日本語など）があれば G/M 文とはみなさない
            foreach (char c in s)
            {
                // Lowercase letters and spaces are allowed, so plain English text such as "tool
                // change" passes as a statement and is not wrapped.
                if (c is >= 'A' and <= 'Z' or >= 'a' and <= 'z' or >= '0' and <= '9' or
                    '\t' or ' ' or '#' or '%' or '(' or ')' or '*' or '+' or '-' or '.' or '/' or '=' or '[' or ']')
                    continue;
                return false;
            }
            return true;
        }

        private static string FilterClassicLine(string line)
        {
            var sb = new StringBuilder(line.Length);
            foreach (char c in line)
            {
                char u = char.ToUpperInvariant(c);
                // Spaces, tabs, semicolons and every non-ASCII character are removed, and letters
                // are uppercased. So "G0 x1.5 (Tool)" becomes "G0X1.5(TOOL)", and a Japanese
                // comment shrinks to "()".
                if (u is >= 'A' and <= 'Z' or >= '0' and <= '9' or '-' or '.' or '(' or ')' or '%' or '#')
                    sb.Append(u);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The UTF-8 encoding is created without a byte-order mark.
        /// </summary>
        public static Encoding GetEncoding(GCodeCharSet charSet) => charSet switch
        {
            GCodeCharSet.Classic => Encoding.ASCII, // 非 ASCII が来ても一貫して 1 バイト/字
            GCodeCharSet.ShiftJis => Encoding.GetEncoding("shift_jis"),
            _ => new UTF8Encoding(false),
        };
    }
}
