/*
 * Holds the setting groups that make up MachineData2, the XML-saved list of machines, the axis
 * rules, the per-path PathData2 and a reflection-based attribute resolver. Each group has
 * CreateCopy, which returns a new object via MemberwiseClone (RoboInstallGroup also duplicates its
 * arrays), and CopyFrom, which overwrites the existing instance property by property.
 * MachineData2List saves Items with XmlSerializer. The current machine is stored by name and index
 * and is resolved lazily on the first read after loading. PathData2 computes Z layer heights and
 * checks Z settings. The resolver reads attributes on a property first and falls back to its
 * declaring group type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Rhino.Geometry;

namespace ELVOVEX.Libs;

// MachineData2 / PathData2 が使う設定グループ・リスト・判定ロジック群。

#region ===== Enums =====

/// <summary>
/// PostCodeType の旧文字列値 ⇔ enum の互換拡張メソッド群。
/// 境界で XML への保存値を維持するために使う。
/// </summary>
public static class PostCodeTypeExtensions
{
    /// <summary>enum → 旧文字列値に変換する（XML 保存時に使用）。</summary>
    public static string ToLegacyString(this PostCodeType codeType)
        => codeType == PostCodeType.TcpPoseCSV ? "TcpPoseCSV" : "GCODE";

    /// <summary>旧文字列値 → enum に変換する。null/空/未知値は GCode にフォールバック。</summary>
    public static PostCodeType FromLegacyString(string? legacy)
        => string.Equals(legacy, PostCodeType.TcpPoseCSV.ToLegacyString(), StringComparison.OrdinalIgnoreCase)
            ? PostCodeType.TcpPoseCSV
            : PostCodeType.GCode;
}

#endregion

#region ===== MachineData2Group =====

#region ポストコード情報
/// <summary>
/// Every member is a string or an enum, so the MemberwiseClone in CreateCopy already gives a fully
/// independent copy.
/// </summary>
[MachineGuiTab("TabPageBasic")]
public class PostCodeGroup
{
    public PostCodeGroup CreateCopy() => (PostCodeGroup)MemberwiseClone();
    /// <summary>
    /// Writes into this existing instance, so anything holding a reference to this group sees the
    /// new values.
    /// </summary>
    public void CopyFrom(PostCodeGroup src)
    {
        CodeType = src.CodeType;
        StartCode = src.StartCode;
        EndCode = src.EndCode;
        SaveFileName = src.SaveFileName;
        ExecFileName = src.ExecFileName;
    }
    // 旧フィールド string CodeType → 型付き enum PostCodeType。
    // 旧MachineDataとの境界では PostCodeTypeExtensions（ToLegacyString / FromLegacyString）で
    // 旧XML値 "GCODE" / "TcpPoseCSV" を相互変換し、保存値を変えない。
    public PostCodeType CodeType { get; set; } = PostCodeType.GCode;
    public string StartCode { get; set; } = "";
    public string EndCode { get; set; } = "";
    public string SaveFileName { get; set; } = "";
    public string ExecFileName { get; set; } = "";
}
#endregion

#region 機械構成
[MachineGuiTab("TabPageBasic")]
public class MachineAxisGroup
{
    public MachineAxisGroup CreateCopy() => (MachineAxisGroup)MemberwiseClone();
    public void CopyFrom(MachineAxisGroup src)
    {
        MachineAxis = src.MachineAxis;
        InvAxisA = src.InvAxisA;
        InvAxisB = src.InvAxisB;
        InvAxisC = src.InvAxisC;
    }
    public MachineAxis MachineAxis { get; set; } = MachineAxis.XYZ;

    [UsedByMachineAxis(MachineAxis.XYZA, MachineAxis.XYZAC)]
    public bool InvAxisA { get; set; }

    [UsedByMachineAxis(MachineAxis.XYZB)]
    public bool InvAxisB { get; set; }

    [UsedByMachineAxis(MachineAxis.XYZAC)]
    public bool InvAxisC { get; set; }
}
#endregion

#region ロボ設置寸法
/// <summary>
/// The same three axes tagged here are the ones MachineData2Rules.RoboInstallEnabled accepts; keep
/// the two lists in step.
/// </summary>
[UsedByMachineAxis(MachineAxis.Robo6Ax, MachineAxis.Robo6AxWork, MachineAxis.Robo6AxURDF)]
[MachineGuiTab("TabPageBasic")]
public class RoboInstallGroup
{
    /// <summary>
    /// The arrays are copied into new arrays and swapped into the clone, because MemberwiseClone
    /// alone would leave the copy and the original sharing the same joint arrays. Point3d and
    /// Vector3d are structs, so copying the elements gives independent values.
    /// </summary>
    public RoboInstallGroup CreateCopy()
    {
        var center = new Point3d[Robo6AxURDFJointCenter.Length];
        Robo6AxURDFJointCenter.CopyTo(center, 0);
        var dir = new Vector3d[Robo6AxURDFJointDir.Length];
        Robo6AxURDFJointDir.CopyTo(dir, 0);
        var c = (RoboInstallGroup)MemberwiseClone();
        c.Robo6AxURDFJointCenter = center;
        c.Robo6AxURDFJointDir = dir;
        return c;
    }
    public void CopyFrom(RoboInstallGroup src)
    {
        Robo6AxInstallOrigin = src.Robo6AxInstallOrigin;
        Robo6AxInstallXDir = src.Robo6AxInstallXDir;
        Robo6AxInstallZDir = src.Robo6AxInstallZDir;
        {
            // A new array sized from the source replaces this one, so the length follows the
            // source. For example, a 7-entry source replaces a 6-entry array with 7 entries.
            var center = new Point3d[src.Robo6AxURDFJointCenter.Length];
            src.Robo6AxURDFJointCenter.CopyTo(center, 0);
            Robo6AxURDFJointCenter = center;
        }
        {
            var dir = new Vector3d[src.Robo6AxURDFJointDir.Length];
            src.Robo6AxURDFJointDir.CopyTo(dir, 0);
            Robo6AxURDFJointDir = dir;
        }
        MachineTcpOrigin = src.MachineTcpOrigin;
        MachineTcpXDir = src.MachineTcpXDir;
        MachineTcpZDir = src.MachineTcpZDir;
    }

    [UsedByMachineAxis(MachineAxis.Robo6Ax, MachineAxis.Robo6AxWork, MachineAxis.Robo6AxURDF)]
    public Point3d Robo6AxInstallOrigin { get; set; } = Robo6AxKinematics.DefaultInstallOrigin;

    [UsedByMachineAxis(MachineAxis.Robo6Ax, MachineAxis.Robo6AxWork, MachineAxis.Robo6AxURDF)]
    public Vector3d Robo6AxInstallXDir { get; set; } = Robo6AxKinematics.DefaultInstallXDir;

    [UsedByMachineAxis(MachineAxis.Robo6Ax, MachineAxis.Robo6AxWork, MachineAxis.Robo6AxURDF)]
    public Vector3d Robo6AxInstallZDir { get; set; } = Robo6AxKinematics.DefaultInstallZDir;

    [UsedByMachineAxis(MachineAxis.Robo6AxURDF)]
    public Point3d[] Robo6AxURDFJointCenter { get; set; } = (Point3d[])Robo6AxURDFKinematics.DefaultJointCenter.Clone();

    [UsedByMachineAxis(MachineAxis.Robo6AxURDF)]
    public Vector3d[] Robo6AxURDFJointDir { get; set; } = (Vector3d[])Robo6AxURDFKinematics.DefaultJointDir.Clone();

    [UsedByMachineAxis(MachineAxis.Robo6AxURDF)]
    public Point3d MachineTcpOrigin { get; set; } = Robo6AxURDFKinematics.DefaultMachineTcpOrigin;

    [UsedByMachineAxis(MachineAxis.Robo6AxURDF)]
    public Vector3d MachineTcpXDir { get; set; } = Robo6AxURDFKinematics.DefaultMachineTcpXDir;

    [UsedByMachineAxis(MachineAxis.Robo6AxURDF)]
    public Vector3d MachineTcpZDir { get; set; } = Robo6AxURDFKinematics.DefaultMachineTcpZDir;
}
#endregion

#region 回転工具機軸共通
/// <summary>
/// MemberwiseClone and CopyFrom both copy RetractParams and SubDivideParams as they are, without
/// any per-member copy call. The copy therefore shares those objects with the source when their
/// types are classes.
/// </summary>
[MachineGuiTab("TabPageRotation")]
public class RotaryGroup
{
    public int ToolTipControl_MaxFeed { get; set; } = 1000;
    public ToolRetractParams RetractParams { get; set; } = new ToolRetractParams();
    public SubDivideParams SubDivideParams { get; set; } = new SubDivideParams();
    public bool ToolTipControl { get; set; }
    public bool FixFirstAnyC { get; set; }

    public RotaryGroup CreateCopy() => (RotaryGroup)MemberwiseClone();
    public void CopyFrom(RotaryGroup src)
    {
        ToolTipControl = src.ToolTipControl;
        ToolTipControl_MaxFeed = src.ToolTipControl_MaxFeed;
        RetractParams = src.RetractParams;
        SubDivideParams = src.SubDivideParams;
        FixFirstAnyC = src.FixFirstAnyC;
    }
}
#endregion

#region 精度
[MachineGuiTab("TabPagePrecision")]
public class PreciGroup
{
    public double ArcPrec { get; set; }
    public ArcSlowdownParams ArcSlowdown { get; set; } = new ArcSlowdownParams();

    public PreciGroup CreateCopy() => (PreciGroup)MemberwiseClone();
    public void CopyFrom(PreciGroup src)
    {
        ArcPrec = src.ArcPrec;
        ArcSlowdown = src.ArcSlowdown;
    }
}
#endregion

#region G コード出力
[MachineGuiTab("TabPageGCodeOutput")]
public class GCodeOutputGroup
{
    public bool SemicolonToNewline { get; set; }
    public bool CanChangeWorkOffsetDuringRun { get; set; }
    public GCodeCharSet OutputCharSet { get; set; } = GCodeCharSet.Utf8;

    public GCodeOutputGroup CreateCopy() => (GCodeOutputGroup)MemberwiseClone();
    public void CopyFrom(GCodeOutputGroup src)
    {
        SemicolonToNewline = src.SemicolonToNewline;
        CanChangeWorkOffsetDuringRun = src.CanChangeWorkOffsetDuringRun;
        OutputCharSet = src.OutputCharSet;
    }
}
#endregion

#region シミュレーション基本設定
/// <summary>
/// Limits, initial position and ATC position are kept as raw text here; nothing in this group
/// parses them.
/// </summary>
[MachineGuiTab("TpSimBasic")]
public class SimBasicGroup
{
    public string SimTemplateFileName { get; set; } = "";
    public string SimFileName_Machine { get; set; } = "";
    public string SimFileName_Tool { get; set; } = "";
    public string SimPreModalCode { get; set; } = "";
    public string LimitPlus { get; set; } = "";
    public string LimitMinus { get; set; } = "";
    public string InitialPos { get; set; } = "";
    public string ATCPos { get; set; } = "";
    public string ATCCode { get; set; } = "";
    public string APCCode { get; set; } = "";
    public bool AcceptUnknownCode { get; set; }
    public double G00Feed { get; set; }

    public SimBasicGroup CreateCopy() => (SimBasicGroup)MemberwiseClone();
    public void CopyFrom(SimBasicGroup src)
    {
        AcceptUnknownCode = src.AcceptUnknownCode;
        ATCPos = src.ATCPos;
        ATCCode = src.ATCCode;
        APCCode = src.APCCode;
        SimPreModalCode = src.SimPreModalCode;
        SimFileName_Machine = src.SimFileName_Machine;
        SimFileName_Tool = src.SimFileName_Tool;
        SimTemplateFileName = src.SimTemplateFileName;
        G00Feed = src.G00Feed;
        InitialPos = src.InitialPos;
        LimitPlus = src.LimitPlus;
        LimitMinus = src.LimitMinus;
    }
}
#endregion

#endregion

#region ===== MachineData2List =====
/// <summary>
/// Only public read/write members reach the XML. CurrentItem is ignored, so the current machine is
/// saved through CurrentItemName and CurrentItemIndex, whose setters record the value for lazy
/// resolution.
/// </summary>
public class MachineData2List
{
    public List<MachineData2> Items { get; set; } = new List<MachineData2>();

    public void Save(string fileName)
    {
        try
        {
            var serializer = new XmlSerializer(typeof(MachineData2List));
            // FileMode.Create truncates an existing file. UTF8Encoding(false) writes UTF-8 without
            // a byte order mark.
            using (var stream = new FileStream(fileName, FileMode.Create))
            using (var writer = XmlWriter.Create(stream, XmlHelper.EntitizeXmlSettings(new UTF8Encoding(false))))
            {
                serializer.Serialize(writer, this);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, "MachineData2List.Save 失敗 file={File}", fileName);
            // The error is logged and the exception is rethrown with its original stack, so
            // callers still see the failure.
            throw;
        }
    }
    public static MachineData2List Load(string fileName)
    {
        // A missing file is reported up front. Deserialization errors are not caught here and
        // propagate to the caller without logging, unlike Save.
        if (!File.Exists(fileName))
            throw new FileNotFoundException("MachineData2List.Load: ファイルが見つかりません。file=" + fileName, fileName);
        var serializer = new XmlSerializer(typeof(MachineData2List));
        using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
        {
            return (MachineData2List)serializer.Deserialize(stream)!;
        }
    }

    // CurrentItem は XmlIgnore のため Save の対象外。
    [XmlIgnore]  // シリアライズを抑制するフラグ（属性）を付ける
    public MachineData2 CurrentItem { get => GetCurrentItem(); set => SetCurrentItem(value); }

    /// <summary>
    /// Returns -1 when there is no current item or it is not in Items.
    /// </summary>
    public int CurrentItemIndex
    {
        get
        {
            if (CurrentItem != null)
                return Items.IndexOf(CurrentItem);
            else
                return -1;
        }
        // Only records the index and marks resolution pending; it is applied on the next read, and
        // a matching saved name takes precedence over it.
        set { _loadedIndex = value; _currentResolved = false; }
    }

    public string CurrentItemName
    {
        get { var item = GetCurrentItem(); return item != null ? item.Name ?? "" : ""; }
        // A null name is stored as "", which the resolver treats as no name and skips.
        set { _loadedName = value ?? ""; _currentResolved = false; }
    }

    /// <summary>
    /// _loadedName / _loadedIndex から現在アイテムを一度だけ解決する。
    /// 動的読み込み（Load）直後はプロパティ代入順が不定なため、参照した時点で解決する。
    /// 同じ名前（重複あり）の場合は先頭一致としている。
    /// </summary>
    private void EnsureCurrentResolved()
    {
        // The flag is set before the lookup, so each setter call triggers one resolution only.
        if (_currentResolved) return;
        _currentResolved = true;
        if (!string.IsNullOrEmpty(_loadedName))
        {
            // The name is tried first. For example, with a saved name that no longer exists and a
            // saved index of 2 in a 3-item list, the result is Items[2]; with an index of 5 it is
            // null.
            var byName = GetDataByName(_loadedName);
            if (byName != null)
            {
                _currentItem = byName;
                return;
            }
        }
        _currentItem = (_loadedIndex >= 0 && _loadedIndex < Items.Count) ? Items[_loadedIndex] : null;
    }

    public MachineData2? GetCurrentItem()
    {
        EnsureCurrentResolved();
        return _currentItem;
    }
    /// <summary>
    /// Marks resolution done, so any pending loaded name or index is discarded. The item is not
    /// required to be in Items.
    /// </summary>
    public void SetCurrentItem(MachineData2? item)
    {
        _currentItem = item;
        _currentResolved = true;
    }
    private MachineData2? _currentItem = null;
    /// <summary>
    /// Starts as resolved, so a list built in code never looks up the empty name or the -1 index.
    /// </summary>
    private bool _currentResolved = true;
    private int _loadedIndex = -1;
    private string _loadedName = "";

    /// <summary>リストからアイテムを削除する。削除アイテムがカレントの場合はnullにする。</summary>
    public void Remove(MachineData2 item)
    {
        // A pending name or index is resolved before the item is removed. Otherwise a later
        // resolution could no longer find the removed item by name and might fall back to an index
        // that now points at a different machine.
        EnsureCurrentResolved();
        // Current is cleared only for the same instance, while List.Remove removes the first item
        // that compares equal.
        if (ReferenceEquals(_currentItem, item)) _currentItem = null;
        Items.Remove(item);
    }

    public MachineData2? GetDataByName(string name)
    {
        // Uses an ordinal, case-sensitive comparison, returns the first match when names repeat,
        // and returns null when none match.
        return this.Items.FirstOrDefault(i => i.Name == name);
    }
}
#endregion

#region ===== 軸有効判定 =====

/// <summary>
/// MachineData2 の機械軸による判定（どの設置寸法セットを有効化するか）の共有ロジック。
/// </summary>
public static class MachineData2Rules
{
    /// <summary>ロボ設置寸法セットを適用対象とする機械軸か（6軸ロボ系の 3 軸）</summary>
    public static bool RoboInstallEnabled(MachineAxis axis)
        => axis is MachineAxis.Robo6Ax or MachineAxis.Robo6AxWork or MachineAxis.Robo6AxURDF;

    /// <summary>回転軸を持つ機械軸（XYZA / XYZB / XYZAC / BF6Ax）か</summary>
    public static bool IsRotaryAxis(MachineAxis axis)
        => axis is MachineAxis.XYZA or MachineAxis.XYZB or MachineAxis.XYZAC or MachineAxis.BF6Ax;
}
#endregion

#region ===== PathData2 =====
/// <summary>
/// Method picks the processing type; the resolver below decides from UsedBy/DisabledFor which group
/// properties apply to it. Every group is created at construction, so none is null by default.
/// </summary>
public class PathData2
{
    public string Name { get; set; } = "";
    public ProcessMethod Method { get; set; }

    public PathCommonGroup PathCommon { get; set; } = new PathCommonGroup();
    public ZLayerGroup ZLayer { get; set; } = new ZLayerGroup();
    public ROffsetGroup ROffset { get; set; } = new ROffsetGroup();
    public PocketRoughGroup PocketRough { get; set; } = new PocketRoughGroup();
    public DrillGroup Drill { get; set; } = new DrillGroup();
    public ToolLocGroup ToolLoc { get; set; } = new ToolLocGroup();
    public AxisGroup Axis { get; set; } = new AxisGroup();
    public WorkSystemGroup WorkSystem { get; set; } = new WorkSystemGroup();
    #region 状態判定

    /// <summary> ProcessMethods のワールド基準指示方式のメソッド判定 </summary>
    static public bool IsWorldBasedMethod(ProcessMethod pm)
    {
        // World-based covers the five PV list methods plus AxisDrill.
        return IsProcessMethodPVList(pm) || pm == ProcessMethod.AxisDrill;
    }
    /// <summary> ProcessMethods の PVList 式方式のメソッド判定 </summary>
    static public bool IsProcessMethodPVList(ProcessMethod pm)
    {
        return pm == ProcessMethod.AxisSrfUV || 
            pm == ProcessMethod.AxisSrfNormal || 
            pm == ProcessMethod.AxisRefProject || 
            pm == ProcessMethod.AxisXYNormal || 
            pm == ProcessMethod.AxisCurveNormal;
    }
    /// <summary> ProcessMethods の2次元カーブ指定のメソッド判定 </summary>
    static public bool IsProcessMethod2DCurve(ProcessMethod pm)
    {
        return pm == ProcessMethod.Pocket || pm == ProcessMethod.DirectMultiCurves || 
            pm == ProcessMethod.OffsetDir || pm == ProcessMethod.OffsetDirWithArc;
    }

    /// <summary> ProcessMethods のソリッド荒加工のメソッド判定 </summary>
    static public bool IsProcessMethodSolidRough(ProcessMethod pm)
    {
        return pm == ProcessMethod.SolidRough;
    }

    /// <summary>
    /// When ZStart is above ZEnd (cutting downward), the approach point sits one ZStep above the
    /// layer plus ZApr. With the defaults and z = 10, that gives 10 + 3 + 13 = 26, the same height
    /// ValidateZHeights checks as the approach start.
    /// </summary>
    public double CalcAprZPos(double z)
    {
        if (this.ZLayer.ZStart > this.ZLayer.ZEnd)
        {   // 通常移送
            return z + this.ZLayer.ZStep + this.ZLayer.ZApr;
        }
        else
        {
            return z + this.ZLayer.ZApr;
        }
    }
    public double CalcRtrZPos(double z)
    {
        return z + this.ZLayer.ZRtr;
    }
    /// <summary> ZStep によるステップ回数計算 </summary>
    public int GetZStepCount()
    {
        // Counts layers including the starting one. With the defaults (10 to 0, step 3) this is
        // ceil(10/3) + 1 = 5. A ZStep of zero or less gives 1. A ZStart below ZEnd can give zero
        // or a negative count.
        int stepCount = 1;
        if (this.ZLayer.ZStep > 0)
        {
            // ステップの回数
            stepCount = (int)Math.Ceiling((this.ZLayer.ZStart - this.ZLayer.ZEnd) / this.ZLayer.ZStep) + 1;
        }
        return stepCount;
    }
    /// <summary> ZStep によりそのステップ時のZ座標を計算 </summary>
    public double GetZAtStep(int step)
    {
        // A negative step index is treated as 0, which returns ZStart.
        if (step < 0) step = 0;
        double zPos = this.ZLayer.ZStart - this.ZLayer.ZStep * step;
        // The last layer is clamped so it lands exactly on ZEnd. With the defaults, steps 0 to 4
        // give 10, 7, 4, 1 and 0 (step 4 would be -2).
        if(zPos < this.ZLayer.ZEnd) zPos = this.ZLayer.ZEnd;
        return zPos;
    }
    /// <summary>
    /// ZOuterRapid/ZInnerRapid/ZApr/ZStart/ZEnd の最低限の整合条件。
    /// 条件:
    /// - ZOuterRapid > ZInnerRapid
    /// - ZInnerRapid > (ZStart + ZStep + ZApr)
    /// - ZInnerRapid > ZEnd
    /// </summary>
    /// <param name="reason">失敗理由（表示用）</param>
    /// <returns>条件を満たすなら true</returns>
    public bool ValidateZHeights(out string? reason)
    {
        reason = null;

        // This is the highest approach height, matching CalcAprZPos at ZStart.
        var approachStartZ = ZLayer.ZStart + ZLayer.ZStep + ZLayer.ZApr;
        // Each comparison uses a 1e-6 margin, so values equal within that margin fail. The checks
        // run in order and report only the first failure. The defaults pass: 300 > 250, 250 > 26
        // and 250 > 0.
        if (ZLayer.ZOuterRapid <= ZLayer.ZInnerRapid + 1e-6)
        {
            reason = $"パス外側高速移動Z({BaseUtils.StrF3(ZLayer.ZOuterRapid)})はパス内側高速移動Z({BaseUtils.StrF3(ZLayer.ZInnerRapid)})より高く設定してください。";
            return false;
        }
        if (ZLayer.ZInnerRapid <= (approachStartZ + 1e-6))
        {
            reason = $"パス内側高速移動Z({BaseUtils.StrF3(ZLayer.ZInnerRapid)})はアプローチ開始高さ ZStart+ZStep+ZApr({BaseUtils.StrF3(approachStartZ)}) より高く設定してください。";
            return false;
        }
        if (ZLayer.ZInnerRapid <= (ZLayer.ZEnd + 1e-6))
        {
            reason = $"パス内側高速移動Z({BaseUtils.StrF3(ZLayer.ZInnerRapid)})は最終切削Z ZEnd({BaseUtils.StrF3(ZLayer.ZEnd)})より高く設定してください。";
            return false;
        }

        return true;
    }

    /// <summary> Z移動量がステップのzエラーをチェック。意味のない設定を検知 </summary>
    public bool CheckZValues(int maxCount)
    {
        // step=0 の場合はまず比較しないと、 0 / 0 とした時に NaN になる。
        if (this.ZLayer.ZStep == 0)
        {   // step＝0 の時は両方一致していなければ不正
            // Exact floating-point equality; a zero step is valid only when start and end are
            // identical.
            return this.ZLayer.ZStart == this.ZLayer.ZEnd;
        }
        else if (this.ZLayer.ZStep > 0)
        {   // 四捨五入して回数を求める
            // Math.Round here versus Math.Ceiling in GetZStepCount can give one step fewer. For
            // example, 10/3 rounds to 3 here but counts 4 steps there. Default banker's rounding
            // makes 2.5 round to 2. A ZStart below ZEnd gives a negative count, which also passes.
            int stepCount = (int)Math.Round((this.ZLayer.ZStart - this.ZLayer.ZEnd) / this.ZLayer.ZStep);
            // 不正に大きくなければOK
            return stepCount <= maxCount + 1;
        }
        else
        {   // ステップが負の値はＮＧ
            return false;
        }
    }
    public override string ToString()
    {
        // Serializes the whole path to XML, so calling it repeatedly (for example in logging)
        // costs a full serialization each time.
        return XmlHelper.SerializeToXmlString<PathData2>(this);
    }
    public PathData2 CreateCopy()
    {
        // MemberwiseClone copies Name and Method. Each group is then replaced by its own copy so
        // the clone shares no group with the original. A new group property must be added here and
        // in CopyFrom.
        var copy = (PathData2)this.MemberwiseClone();
        copy.PathCommon = this.PathCommon.CreateCopy();
        copy.ZLayer = this.ZLayer.CreateCopy();
        copy.ROffset = this.ROffset.CreateCopy();
        copy.PocketRough = this.PocketRough.CreateCopy();
        copy.Drill = this.Drill.CreateCopy();
        copy.ToolLoc = this.ToolLoc.CreateCopy();
        copy.Axis = this.Axis.CreateCopy();
        copy.WorkSystem = this.WorkSystem.CreateCopy();
        return copy;
    }
    public void CopyFrom(PathData2 src)
    {
        // Keeps this object's group instances and overwrites their contents, so references held to
        // them stay valid.
        this.Name = src.Name;
        this.Method = src.Method;
        this.PathCommon.CopyFrom(src.PathCommon);
        this.ZLayer.CopyFrom(src.ZLayer);
        this.ROffset.CopyFrom(src.ROffset);
        this.PocketRough.CopyFrom(src.PocketRough);
        this.Drill.CopyFrom(src.Drill);
        this.ToolLoc.CopyFrom(src.ToolLoc);
        this.Axis.CopyFrom(src.Axis);
        this.WorkSystem.CopyFrom(src.WorkSystem);
    }
    static public PathData2 GetDefault() => InitDefault(new PathData2());

    /// <summary>既定値を設定して返す（派生の旧 PathData.GetDefault と共用）。</summary>
    protected static T InitDefault<T>(T defaultData) where T : PathData2
    {
        // Generic so the legacy derived type gets the same defaults and is returned as its own
        // type. Only the listed properties are set; everything else keeps its initializer value.
        defaultData.Name = "Default";
        defaultData.Method = ProcessMethod.DirectMultiCurves;

        //・パス情報
        //　＞ パス共通情報
        defaultData.PathCommon.PathPrec = new PrecisionParams
        {
            Position = 0.01,
            AngleDeg = 10
        };
        defaultData.PathCommon.RapidFeed = 0;
        //　＞ グループ_パス軸
        defaultData.Axis.MaxNormalDeviationDeg = 10;
        //　＞ グループ_R補正
        defaultData.ROffset.ROffsetStart = 0;
        defaultData.ROffset.ROffsetStep = 0;
        defaultData.ROffset.ROffsetEnd = 0;
        //　＞ グループ_ポケット荒加工
        defaultData.PocketRough.PocketOuterGap = 0;
        defaultData.PocketRough.PocketInnerGap = 0;
        defaultData.PocketRough.PocketOffsetStep = 0;
        defaultData.PocketRough.OuterStockMode = PocketOuterCurve.Wall;
        defaultData.PocketRough.FinishAllowance = 0;
        defaultData.PocketRough.ZStockArea = true;
        defaultData.PocketRough.ZScanPitch = 0;
        defaultData.PocketRough.LinkSameXYLayer = false;
        defaultData.PocketRough.LinkBottomIfPossible = false;
        defaultData.PocketRough.ApprRampDeg = 30;
        defaultData.Axis.IsPVLineReverseReturn = false;
        //　＞ グループ_円切削
        defaultData.Drill.HelicalRetractTurns = 1;
        // ・出力位置（左曲げ右曲げ）
        defaultData.ToolLoc.ToolLoc = ToolLocation.Left_G41;
        // ・リード、リトラクトの曲げ円の生成方法と値
        defaultData.ToolLoc.LeadArc.ArcA_Coef = 100;
        defaultData.ToolLoc.LeadArc.LeadArcRadius = 0;
        defaultData.ToolLoc.LeadArc.LeadArcAngleDeg = 0;
        defaultData.ToolLoc.LeadArc.IsArcFollowPV = false;
        defaultData.ToolLoc.LeadArc.ArcDensityPV = 1;
        // ・パス情報（移動）
        defaultData.Axis.AutoReverseToolAxis = false;
        //  -> 正規化ブレンド長さ
        defaultData.Axis.NormalBlendLength = 0;
        //  -> ブレンド・リード・リトラクト送り速度
        defaultData.Axis.BlendFeedPercent = 100;
        //  -> 経由点送り速度
        defaultData.Axis.TransitionFeedPercent = 100;

        // ・ZLayer
        defaultData.ZLayer.ZOuterRapid = 300;
        // These heights are chosen to pass ValidateZHeights: outer 300 is above inner 250, and 250
        // is above both 10 + 3 + 13 = 26 and ZEnd 0.
        defaultData.ZLayer.ZInnerRapid = 250;
        defaultData.ZLayer.ZApr = 13;
        defaultData.ZLayer.ZRtr = 0;
        // Start 10, step 3 and end 0 give five layers: 10, 7, 4, 1 and 0.
        defaultData.ZLayer.ZStart = 10;
        defaultData.ZLayer.ZStartPick = true;
        defaultData.ZLayer.ZStep = 3;
        defaultData.ZLayer.ZEnd = 0;

        // ・パス情報（コード）
        //　＞ パス共通情報
        defaultData.PathCommon.StartCode = "G00 Z300; G00 A0 C0;";
        defaultData.PathCommon.EndCode = "";
        defaultData.ZLayer.ZStartCode = "";
        defaultData.ZLayer.ZEndCode = "";
        defaultData.PathCommon.PathStartCode = "";
        defaultData.PathCommon.PathEndCode = "";

        // ・パス情報（機械座標系）
        defaultData.WorkSystem.CNCWorkSystem = "";
        defaultData.WorkSystem.IndexedPlaneName = "";
        defaultData.WorkSystem.OffsetPlaneName = "";
        
        return defaultData;
    }

    #endregion
}
#endregion

#region ===== PathData2 用の属性解決 =====

/// <summary>
/// PathData2 のプロパティ・グループ型に付いた属性
/// （UsedByAttribute / DisabledForAttribute / GuiTabAttribute / GuiHiddenAttribute）を解決する。
/// </summary>
public static class PathData2AttributeResolver
{
    /// <summary>
    /// A property-level UsedBy decides on its own and the group's tag is not checked. For example,
    /// a property tagged for Pocket is used by Pocket even if its group is tagged only for other
    /// methods. Without a property tag, the declaring group decides.
    /// </summary>
    public static bool IsUsedBy(System.Reflection.PropertyInfo property, ProcessMethod method)
    {
        if (property == null) throw new ArgumentNullException(nameof(property));
        var attr = property.GetCustomAttribute<UsedByAttribute>();
        if (attr != null) return Array.IndexOf(attr.Methods, method) >= 0;
        return IsUsedBy(property.DeclaringType!, method);
    }

    public static bool IsUsedBy(Type groupType, ProcessMethod method)
    {
        if (groupType == null) throw new ArgumentNullException(nameof(groupType));
        var attr = groupType.GetCustomAttribute<UsedByAttribute>();
        // An untagged group is used by every method.
        if (attr == null) return true;               // 無印は常時使用
        return Array.IndexOf(attr.Methods, method) >= 0;
    }

    /// <summary>
    /// Only the property's own DisabledFor is checked, with no fallback to the group. An untagged
    /// property is never disabled.
    /// </summary>
    public static bool IsDisabledFor(System.Reflection.PropertyInfo property, ProcessMethod method)
    {
        if (property == null) throw new ArgumentNullException(nameof(property));
        var attr = property.GetCustomAttribute<DisabledForAttribute>();
        if (attr == null) return false;
        return Array.IndexOf(attr.Methods, method) >= 0;
    }

    public static bool IsInTab(System.Reflection.PropertyInfo property, string tabKey)
    {
        if (property == null) throw new ArgumentNullException(nameof(property));
        var attr = property.GetCustomAttribute<GuiTabAttribute>();
        // The property's own tab wins; otherwise the declaring group's tab is used.
        if (attr != null) return attr.TabKey == tabKey;
        return IsInTab(property.DeclaringType!, tabKey);
    }

    public static bool IsInTab(Type groupType, string tabKey)
    {
        if (groupType == null) throw new ArgumentNullException(nameof(groupType));
        var attr = groupType.GetCustomAttribute<GuiTabAttribute>();
        // An untagged group belongs to no tab, so its untagged properties appear in none.
        if (attr == null) return false;              // 無印は不所属
        return attr.TabKey == tabKey;
    }

    public static bool IsHidden(System.Reflection.PropertyInfo property)
    {
        if (property == null) throw new ArgumentNullException(nameof(property));
        // Hiding is per property only; the group type is not consulted.
        return property.GetCustomAttribute<GuiHiddenAttribute>() != null;
    }
}
#endregion
