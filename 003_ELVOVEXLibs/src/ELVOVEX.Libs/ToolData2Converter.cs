namespace ELVOVEX.Libs;

/// <summary>ToolData2 → 旧形式 ToolData の変換（ToolData は ToolData2 の派生なので全グループを複製する）。</summary>
public static class ToolData2Converter
{
    public static ToolData ToLegacy(ToolData2 src)
    {
        var dst = new ToolData();
        dst.CopyFrom(src);
        if (src is ToolData t) dst.OmitCodeOnSameTool = t.OmitCodeOnSameTool;
        return dst;
    }
}
