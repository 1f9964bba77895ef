/*
 * Keys ToolData2 items by Name for the shared NamedDataList loader; lookup by tool number parses
 * the text, so " 05" matches 5, while a non-numeric number never matches.
 */
namespace ELVOVEX.Libs;

/// <summary>ToolData2 工具リストの XML 保存・読み込みクラス。</summary>
public class ToolData2List : NamedDataList<ToolData2>
{
    protected override string NameOf(ToolData2 item) => item.Name;

    public static ToolData2List Load(string fileName) => LoadFile<ToolData2List>(fileName);

    /// <summary>工具番号（PostCode.ToolNo を整数として読んだ値）が一致する最初の工具。無ければ null。</summary>
    public ToolData2? GetDataByToolNo(int toolNo)
        => Items.Find(t => int.TryParse((t.PostCode?.ToolNo ?? "").Trim(), out int no) && no == toolNo);
}
