using System;
using System.Text.RegularExpressions;

namespace ELVOVEX.Libs;

/// <summary>
/// 機械の ATC コード（SimBasic.ATCCode）を解析した工具交換指令の仕様。
/// 書式：[M コード] 工具アドレス(T|P)[接頭辞の数字][工具番号の桁]。桁は n / # / X / ? の個数、または &lt;TOOL_T:桁&gt;。
/// 例："M06 T"（M6 で交換、工具は T 指令・モーダル T）、"M98 P9nnn"（M98 P9012 で T12）、"T"（T 指令だけで交換）。
/// 空なら "M06 T" とみなす。
/// </summary>
public sealed class AtcCodeSpec
{
    /// <summary>
    /// Parse sets this only when it finds a tool address, or an M code alone; TryMatchToolChange
    /// rejects every block while it is false.
    /// </summary>
    public bool IsValid { get; private set; }
    /// <summary>交換の M コード（-1 = M コード無し、工具アドレスだけで交換）。</summary>
    public int MCode { get; private set; } = -1;
    /// <summary>工具番号を指定するアドレス（'T' または 'P'）。</summary>
    public char ToolAddress { get; private set; }
    /// <summary>アドレス値の工具番号の前に付く固定数字（"M98 P9nnn" なら "9"）。</summary>
    public string Prefix { get; private set; } = "";
    /// <summary>工具番号の桁数（0 = 任意）。</summary>
    public int ToolDigits { get; private set; }

    private static readonly Regex MWord = new Regex(@"(?<![A-Z_])M\s*(\d+)");
    /// <summary>
    /// '&lt;' in the lookbehind keeps the "T" of a "&lt;TOOL_T...&gt;" placeholder from being read
    /// as its own address. The "_" keeps out the final T of "TOOL_T".
    /// </summary>
    private static readonly Regex AddrWord = new Regex(@"(?<![A-Z_<])([TP])\s*(\d*)(?:<TOOL_T(?::(\d+))?>|([N#X?]+))?");

    public static AtcCodeSpec Parse(string? atcCode)
    {
        var spec = new AtcCodeSpec();
        // Text in parentheses and ';' are blanked so they cannot supply an M or T word.
        // Upper-casing lets "nnn" match [N#X?].
        string s = Regex.Replace((atcCode ?? "").ToUpperInvariant(), @"\([^)]*\)", " ").Replace(';', ' ').Trim();
        if (s.Length == 0) s = "M06 T";

        var m = MWord.Match(s);
        if (m.Success) spec.MCode = int.Parse(m.Groups[1].Value);

        Match? addr = null;
        foreach (Match a in AddrWord.Matches(s))
        {
            // The first address wins, unless a later one has a digit pattern and the kept one has
            // none. For "T M98 P9nnn", P is chosen.
            if (addr == null || (!addr.Groups[3].Success && !addr.Groups[4].Success && (a.Groups[3].Success || a.Groups[4].Success)))
                addr = a;
        }
        if (addr != null)
        {
            spec.ToolAddress = addr.Groups[1].Value[0];
            spec.Prefix = addr.Groups[2].Value;
            spec.ToolDigits = addr.Groups[3].Success ? int.Parse(addr.Groups[3].Value)
                            : addr.Groups[4].Success ? addr.Groups[4].Value.Length : 0;
            spec.IsValid = true;
        }
        else if (spec.MCode >= 0)
        {
            // "M06" だけ：モーダルの T で交換
            spec.ToolAddress = 'T';
            spec.IsValid = true;
        }
        return spec;
    }

    /// <summary>
    /// ブロックが工具交換か判定する。mCode = ブロックの M コード（無ければ -1）、addrValue = ブロック中の
    /// 工具アドレスの値（無ければ null）、tCode = モーダルの T。orderedT = 交換後の工具番号。
    /// </summary>
    public bool TryMatchToolChange(int mCode, string? addrValue, int tCode, out int orderedT)
    {
        orderedT = tCode;
        if (!IsValid) return false;
        if (MCode >= 0 && mCode != MCode) return false;
        if (addrValue == null)
            return MCode >= 0 && ToolAddress == 'T';   // "M06" + モーダル T
        string v = addrValue.Trim();
        if (!v.StartsWith(Prefix, StringComparison.Ordinal)) return false;
        string rest = v.Substring(Prefix.Length);
        if (rest.Length == 0) return false;
        // With a prefix, the rest must have exactly ToolDigits digits; without one, at most
        // ToolDigits. For "P9nnn": P9012 gives rest "012" and T12, while P912 fails.
        if (ToolDigits > 0 && (Prefix.Length > 0 ? rest.Length != ToolDigits : rest.Length > ToolDigits)) return false;
        if (!int.TryParse(rest, out int no)) return false;
        orderedT = no;
        return true;
    }
}
