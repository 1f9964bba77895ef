/*
 * Holds the machine-simulation tables saved through XmlSerializer, each backed by fixed-size
 * arrays indexed by row number. There is a 100-row work-offset table with nine axis values per
 * row, a 101-slot tool length table, a 100-slot name and value table, and a set of durations.
 * Assigning an XML property first replaces the arrays with fresh ones, so rows absent from the XML
 * come back empty instead of keeping earlier or constructor values. Reads outside the range return
 * 0, an empty string or null. The CopyFrom methods duplicate the arrays, so a copy shares no rows
 * with its source.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace ELVOVEX.Libs;

// 機械シミュレーション用のテーブル（ワーク座標系・工具長補正・シミュレーション値）と機械の所要時間。
// XML には値のある行だけを No 付きで保存する。範囲外の行・軸への書込みは無視する。

/// <summary>テーブルの 1 行（XML 保存用）。</summary>
public struct TableEntry
{
    [XmlAttribute] public int No;
    [XmlAttribute] public string Name;
    [XmlAttribute] public double Value;
}

/// <summary>ワーク座標系の 1 行：オフセットコード（"G54"、"*STD" 等）と X,Y,Z,A,B,C,U,V,W のオフセット値。</summary>
public class WorkOffsetSystem
{
    public const int AxisCount = 9;
    private double[] _offset = new double[AxisCount];

    [XmlAttribute] public int No { get; set; }
    [XmlAttribute] public string OffsetCode { get; set; } = "";
    [XmlAttribute] public double[] Offset
    {
        get => _offset;
        // The setter always allocates nine values. A longer input is truncated, a shorter one is
        // zero-padded, and null gives all zeros.
        set { _offset = new double[AxisCount]; if (value != null) Array.Copy(value, _offset, Math.Min(AxisCount, value.Length)); }
    }

    public double GetOffset(int axis) => axis >= 0 && axis < AxisCount ? _offset[axis] : 0.0;
    public void SetOffset(int axis, double value)
    {
        if (axis >= 0 && axis < AxisCount) _offset[axis] = value;
    }
    /// <summary>
    /// A row with no code and all-zero offsets counts as empty and is left out of the XML.
    /// </summary>
    internal bool IsEmpty => string.IsNullOrEmpty(OffsetCode) && _offset.All(v => v == 0);
    /// <summary>
    /// The copy goes through the Offset setter, so it receives its own array.
    /// </summary>
    internal WorkOffsetSystem CreateCopy() => new WorkOffsetSystem { No = No, OffsetCode = OffsetCode, Offset = _offset };
}

/// <summary>
/// ワーク座標系テーブル（No.1～99、No.0 は G53 機械座標）。
/// "*STD"（標準姿勢＝CAD 原点が置かれる機械座標）は絶対値、その他の行は *STD からの相対値で持つ。
/// </summary>
public class WorkOffsetTable
{
    public const int Size = 100;
    public const string StdCode = "*STD";
    private WorkOffsetSystem[] _systems = NewSystems();
    private int _active;

    public WorkOffsetTable()
    {
        _systems[1].OffsetCode = StdCode;
        // Rows 2 to 7 get G54 to G59: i = 0 writes "G54" to row 2, and i = 5 writes "G59" to row
        // 7.
        for (int i = 0; i < 6; i++) _systems[2 + i].OffsetCode = "G" + (54 + i);
    }

    private static WorkOffsetSystem[] NewSystems() => Enumerable.Range(0, Size).Select(i => new WorkOffsetSystem { No = i }).ToArray();

    /// <summary>XML 用：空でない行だけ。</summary>
    [XmlElement("System")]
    public WorkOffsetSystem[] Systems
    {
        // Row 0 is never written. The constructor's default codes make rows 1 to 7 non-empty, so
        // they are saved.
        get => _systems.Where(s => s.No > 0 && !s.IsEmpty).ToArray();
        set
        {
            // The incoming objects are stored directly at the index of their No. A later entry
            // with the same No replaces an earlier one, and entries with No 0 or 100 and above are
            // dropped.
            _systems = NewSystems();
            foreach (var s in value ?? Array.Empty<WorkOffsetSystem>())
                if (s != null && s.No > 0 && s.No < Size) _systems[s.No] = s;
        }
    }

    /// <summary>
    /// Returns null outside 0 to 99.
    /// </summary>
    public WorkOffsetSystem? GetOffsetSystem(int no) => no >= 0 && no < Size ? _systems[no] : null;

    public void SetOffset(int no, int axis, double value) => GetOffsetSystem(no)?.SetOffset(axis, value);

    /// <summary>オフセットコードが一致する行の No（大文字小文字・前後空白は無視）。無ければ -1。</summary>
    public int DetectSameOffsetCode(string code)
    {
        // A null or blank code gives -1. The lowest matching row from 1 upward wins, and row 0 is
        // never matched.
        code = code?.Trim() ?? "";
        if (code.Length == 0) return -1;
        for (int i = 1; i < Size; i++)
            if (string.Equals((_systems[i].OffsetCode ?? "").Trim(), code, StringComparison.OrdinalIgnoreCase)) return i;
        return -1;
    }

    /// <summary>シミュレーションで選択中の行（0 = G53）。</summary>
    public void SetActiveSystem(int no) => _active = no;
    /// <summary>
    /// An active number of 0 or below gives null, and so does one of 100 or above, through
    /// GetOffsetSystem.
    /// </summary>
    public WorkOffsetSystem? GetActiveOffset() => _active > 0 ? GetOffsetSystem(_active) : null;

    /// <summary>*STD の値（未登録なら 0）。</summary>
    public double[] GetStdBase(int axisCount)
    {
        var r = new double[axisCount];
        // *STD is found by its code rather than a fixed row, so it still works if the code is
        // moved to another row.
        int std = DetectSameOffsetCode(StdCode);
        if (std > 0)
            for (int i = 0; i < axisCount; i++) r[i] = _systems[std].GetOffset(i);
        return r;
    }

    /// <summary>行 no の機械座標での絶対オフセット：*STD + 相対値（*STD 自身はその値、G53 は 0）。</summary>
    public double[] GetAbsoluteOffset(int no, int axisCount)
    {
        var s = GetOffsetSystem(no);
        // G53 and numbers outside the table give all zeros.
        if (s == null || no <= 0) return new double[axisCount];
        var r = GetStdBase(axisCount);
        // Example: with *STD at row 1 holding X = 100 and row 3 holding X = 5, row 3 gives 105
        // while row 1 gives 100.
        if (no == DetectSameOffsetCode(StdCode)) return r;
        for (int i = 0; i < axisCount; i++) r[i] += s.GetOffset(i);
        return r;
    }

    public void CopyFrom(WorkOffsetTable src)
    {
        if (src == null) return;
        _systems = src._systems.Select(s => s.CreateCopy()).ToArray();
        _active = src._active;
    }
}

/// <summary>工具長補正テーブル（H1～H100）。</summary>
public class ToolHTable
{
    public const int Size = 101;
    private double[] _h = new double[Size];

    public double GetOffset(int h) => h >= 0 && h < Size ? _h[h] : 0.0;
    public void SetOffset(int h, double value)
    {
        if (h >= 0 && h < Size) _h[h] = value;
    }

    /// <summary>XML 用：0 でない行だけ。</summary>
    [XmlElement("H")]
    public TableEntry[] Values
    {
        // The XML getter skips slot 0 and zero values, but the setter still accepts slot 0.
        get => Enumerable.Range(1, Size - 1).Where(i => _h[i] != 0).Select(i => new TableEntry { No = i, Value = _h[i] }).ToArray();
        set
        {
            _h = new double[Size];
            foreach (var e in value ?? Array.Empty<TableEntry>())
                if (e.No >= 0 && e.No < Size) _h[e.No] = e.Value;
        }
    }

    public void CopyFrom(ToolHTable src)
    {
        if (src != null) _h = (double[])src._h.Clone();
    }
}

/// <summary>シミュレーション値テーブル（No.0～99 の 名前＝値）。ATC 動作の座標・速度等を名前で引く。</summary>
public class SimTable
{
    public const int Size = 100;
    private string[] _names = Enumerable.Repeat("", Size).ToArray();
    private double[] _values = new double[Size];

    public string GetName(int i) => i >= 0 && i < Size ? _names[i] : "";
    public double GetValue(int i) => i >= 0 && i < Size ? _values[i] : 0.0;
    public void SetName(int i, string name)
    {
        if (i >= 0 && i < Size) _names[i] = name ?? "";
    }
    public void SetValue(int i, double value)
    {
        if (i >= 0 && i < Size) _values[i] = value;
    }

    /// <summary>名前（大文字小文字・前後空白は無視）の最初の行の値。無ければ defaultValue。</summary>
    public double GetValueByName(string name, double defaultValue)
    {
        name = name?.Trim() ?? "";
        if (name.Length == 0) return defaultValue;
        for (int i = 0; i < Size; i++)
            if (string.Equals(_names[i].Trim(), name, StringComparison.OrdinalIgnoreCase)) return _values[i];
        return defaultValue;
    }

    /// <summary>XML 用：名前か値のある行だけ。</summary>
    [XmlElement("Item")]
    public TableEntry[] Items
    {
        // Unlike the other two tables, row 0 is included here.
        get => Enumerable.Range(0, Size).Where(i => _names[i].Length > 0 || _values[i] != 0)
            .Select(i => new TableEntry { No = i, Name = _names[i], Value = _values[i] }).ToArray();
        set
        {
            _names = Enumerable.Repeat("", Size).ToArray();
            _values = new double[Size];
            foreach (var e in value ?? Array.Empty<TableEntry>())
                if (e.No >= 0 && e.No < Size) { _names[e.No] = e.Name ?? ""; _values[e.No] = e.Value; }
        }
    }

    public void CopyFrom(SimTable src)
    {
        if (src == null) return;
        _names = (string[])src._names.Clone();
        _values = (double[])src._values.Clone();
    }
}

/// <summary>
/// シミュレーションでの機械動作の所要時間（秒）。
/// LINE_UNKNOWN は移動も既知の M コードも無いブロック（G17/G90 等）の仮時間。負にすると未知コード扱い
/// （AcceptUnknownCode でなければエラー）。
/// </summary>
public class MachineDuration
{
    public double ATC { get; set; } = 5.0;
    /// <summary>
    /// Time charged per unrecognised block. A negative value switches such blocks to unknown-code
    /// handling.
    /// </summary>
    public double LINE_UNKNOWN { get; set; } = 0.1;
    public double M2_M30 { get; set; } = 1.0;
}
