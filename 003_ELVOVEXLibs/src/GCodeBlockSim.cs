/*
 * Simulates one G-code block: it parses the block text against the machine data, carries modal
 * state forward from the previous block, and computes the block's target position, travel
 * distance, duration and running total time. A block is first built by a constructor; ParseGBlock
 * then copies modal state from the given block or the last simulated block and scans the text into
 * temporary values. It then applies work and tool-length offsets and takes one timing path: linear
 * move, arc, dwell, M-code task, or variable assignment. Axis limits from the machine strings are
 * checked at the move endpoints and, for arcs, at the quadrant extremes, keeping one entry per
 * axis in LimitOvers. Once a block is parsed, GetAxisPosFromTime interpolates its position at a
 * given time, and ToCommandPos maps machine positions back through the stored work offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELVOVEX.Libs;

/// <summary>
/// Gコードのブロック処理を行うクラス
/// コード実行した場合のモーダル状態を持つ
/// </summary>
public class GCodeBlockSim
{
    /// <summary>
    /// Number of D variables copied between blocks. At zero, the copy calls in CopyModalFrom and
    /// D_VAR_CopyFrom move no elements.
    /// </summary>
    const int D_VAR_COUNT = 0;
    /// <summary>
    /// Sizes I_VAR and bounds the '#' index in ParseGBlock, so valid variable indices are 0 to 9.
    /// </summary>
    const int I_VAR_COUNT = 10;

    /// <summary>
    /// -1 means no source line has been assigned. The value appears in every error message and in
    /// each ESimLimitOver record.
    /// </summary>
    public int GLineIndex = -1;
    public string GBlockStr;//= "G01X100Y100"
    /// <summary>
    /// Set to -1 at the start of parsing as a "not yet timed" marker. Each timing path in
    /// ParseGBlock replaces it, and later steps test for a negative value to see whether any path
    /// has done so.
    /// </summary>
    public double DurationSec;//= 5.0;総時間（sec)
    /// <summary>
    /// Cumulative time: the previous simulated block's TotalSec plus this block's DurationSec. It
    /// is set at the end of ParseGBlock.
    /// </summary>
    public double TotalSec;
    /// <summary>
    /// For linear moves, the distance over all axes. For arcs, the helix length built from the XY
    /// arc length and the Z rise.
    /// </summary>
    public double Distance;//= 100.0;始点から終点までの距離
    /// <summary>
    /// Cloned from the previous block in CopyModalFrom, so the wrapper properties below change only
    /// this block's copy.
    /// </summary>
    public GCodeModal Modal = new GCodeModal();
    /// <summary>
    /// -1 means the block holds no M word. When a block has several M words, only the last one is
    /// kept.
    /// </summary>
    public int MCode = -1;
    /// <summary>
    /// Two elements: the X and Y offsets from FromPos to the arc centre. ParseGBlock resets it to
    /// null, so every arc block must carry its own I/J words.
    /// </summary>
    public double[] IJPos = null;// コード単位となった為二様な表記になってしまった
    /// <summary>
    /// Start point of the move, in machine coordinates after offsets. ParseGBlock clones it from
    /// the previous block's ToPos.
    /// </summary>
    public AxisPos FromPos = null; //前のブロックのToPosをセットする
    /// <summary>
    /// End point of the move. Parsing starts it equal to FromPos, so a block without axis words has
    /// zero travel.
    /// </summary>
    public AxisPos ToPos = null;
    // G53一発モードの際、設定されているOffsetvalueではなく、前のブロックのOffsetvalueをセットする
    public double[] OffsetValue = null;
    /// <summary>
    /// Set when the block contains G53. The next block's CopyModalFrom then restores the work
    /// system and offsets saved in the two fields below, so G53 lasts for one block only.
    /// </summary>
    public bool IsG53OneShot = false;
    public int G_WorkSystemBeforeG53 = -1;
    public double[] OffsetValueBeforeG53 = null;

    public int MCodePValue = -1;  // Mコードで起動できるタスクの番号
    /// <summary>
    /// Set only outside pre-modal parsing when the machine's ATC spec matches a tool change.
    /// CheckMCodeTask uses it to select the ATC task definition.
    /// </summary>
    public bool IsAtcToolChange = false;
    //2.35 int[] に変更
    public int[] I_VAR = null; // I変数
    /// <summary>
    /// Not allocated by the constructors. While it stays null, CopyModalFrom skips the D-variable
    /// copy.
    /// </summary>
    public double[] D_VAR = null; // D変数
    //2.11 インデックス仕様に変更
    public int G_Move { get { return Modal.MoveMode; } set { Modal.MoveMode = value; } } //0:G00 1:G01 2:G02 3:G03
    public int G_Plane { get { return Modal.PlaneMode; } set { Modal.PlaneMode = value; } } //17:G17 18:G18 19:G19
    public int G_ABSINC { get { return Modal.CoordMode; } set { Modal.CoordMode = value; } } //90:G90 91:G91
    public double Feed { get { return Modal.Feed; } set { Modal.Feed = value; } }
    public double SpinSpeed { get { return Modal.SpinSpeed; } set { Modal.SpinSpeed = value; } }
    public int TCode { get { return Modal.TCode; } set { Modal.TCode = value; } }
    public int HCode { get { return Modal.HCode; } set { Modal.HCode = value; } }
    public int DCode { get { return Modal.DCode; } set { Modal.DCode = value; } }
    /// <summary>
    /// ParseGBlock stores 0 here for G53, or the table index when a named offset code is found in
    /// the block.
    /// </summary>
    public int G_WorkSystem { get { return Modal.WorkCoordSystem; } set { Modal.WorkCoordSystem = value; } } //0:G53 1:G54 to 99
    public int G_FixToolLength { get { return Modal.ToolLengthComp; } set { Modal.ToolLengthComp = value; } }
    public int G_FixToolRadius { get { return Modal.ToolRadiusComp; } set { Modal.ToolRadiusComp = value; } }


    //2.10 リミット関連
    public double[] LimitPlus = null;
    public double[] LimitMinus = null;
    /// <summary>
    /// Cleared at the start of every ParseGBlock, so it holds the violations of the latest parse
    /// only, with at most one entry per axis.
    /// </summary>
    public List<ESimLimitOver> LimitOvers = new List<ESimLimitOver>();



    /// <summary>
    /// ブロック単体で生成する場合（通常 G コードからの生成）
    /// パースを上位で個別に行えるように変更しました。
    /// パースは ParseGBlock メソッドで
    /// </summary>
    public GCodeBlockSim()
    {
        // Every constructor runs this one, so I_VAR is always allocated and variable assignments
        // can write into it. FromPos and ToPos stay null until they are copied in.
        GLineIndex = -1;
        GBlockStr = null;
        //2.35 add
        I_VAR = new int[I_VAR_COUNT];
    }
    /// <summary>
    /// 行番号とブロック文字列を指定して生成する場合
    /// パースは ParseGBlock メソッドで
    /// </summary>
    public GCodeBlockSim(int gLineIndex, string gBlockStr) : this()
    {
        GLineIndex = gLineIndex;
        // gBlockStr must not be null, because Trim is called on it.
        GBlockStr = gBlockStr.Trim();
    }
    /// <summary>
    /// 直前のブロックから生成する場合（同じモーダルを引き継いで新しい送り先を生成する）
    /// パースは含みません！！！
    /// パースを上位で個別に行えるように変更しました。
    /// パースは ParseGBlock メソッドで
    /// </summary>
    public GCodeBlockSim(GCodeBlockSim PrevBlock, string gBlockStr, int GMove = -1, int GLineIndex = -1) : this()
    {
        // Copies modal state, offsets, IJ and both positions. The assignment below then sets
        // FromPos to the previous target, so the new block starts where the previous one ended,
        // while ToPos keeps the previous target until a parse changes it.
        CopyModalFrom(PrevBlock);
        // -1 keeps the move mode inherited from PrevBlock.
        if (GMove != -1)
            G_Move = GMove;
        if (GLineIndex != -1) //引数で指定されたら更新
            this.GLineIndex = GLineIndex;
        else
            this.GLineIndex = PrevBlock.GLineIndex;
        //ToPos はクローンしてくるが、FromPos(目標点)は外から移動させる
        FromPos = (AxisPos)PrevBlock.ToPos.Clone();
        GBlockStr = gBlockStr.Trim();
    }

    public override string ToString()
    {
        // FromPos and ToPos must be non-null here, because ToString is called on both.
        return $"GIndex:{GLineIndex} DSec:{DurationSec:F3} TSec:{TotalSec:F3} From:{FromPos.ToString()} To:{ToPos.ToString()} " +
           $"G:{G_Move} F:{Feed:F3} IJ:{IJPos} M:{MCode} T:{TCode} H:{HCode} GCODE:{GBlockStr} ";
    }

    public void CopyModalFrom(GCodeBlockSim source)
    {
        // A clone, so modal changes made while parsing this block never reach the source block.
        Modal = source.Modal.Clone();
        // Every copied block starts in G90, so a G91 read by ParseGBlock affects only the block
        // that contains it.
        Modal.CoordMode = 90; //絶対値で開始

        // Undoes a G53 one-shot. For example, if G54 was active (index 1) and the source block
        // used G53 (index 0), this block returns to index 1 with the offsets saved before the G53.
        if (source.IsG53OneShot)
        {
            G_WorkSystem = source.G_WorkSystemBeforeG53;
            OffsetValue = source.OffsetValueBeforeG53 != null ? (double[])source.OffsetValueBeforeG53.Clone() : null;
        }
        else
        {
            OffsetValue = source.OffsetValue != null ? (double[])source.OffsetValue.Clone() : null;
        }

        if (source.IJPos != null)
        {
            // Copies only the first two elements. IJPos arrays created in this class always have
            // exactly two.
            IJPos = new double[2]; //G02 or G03 で使われる2軸分
            Array.Copy(source.IJPos, IJPos, 2);
        }
        else
            IJPos = null;

        if (source.FromPos != null)
            FromPos = (AxisPos)source.FromPos.Clone();
        else
            FromPos = null;

        if (source.ToPos != null)
            ToPos = (AxisPos)source.ToPos.Clone();
        else
            ToPos = null;

        if (I_VAR != null) Array.Copy(source.I_VAR, I_VAR, I_VAR_COUNT);
        if (D_VAR != null) Array.Copy(source.D_VAR, D_VAR, D_VAR_COUNT);
    }

    /// <summary>
    /// Modal を除く、Index, GBlockStr, DurationSec... を指定した GCodeBlockDef からコピーする
    /// </summary>
    /// <param name="source"></param>
    public void CopyFrom(GCodeBlockSim source)
    {
        // Besides modal state and positions, this copies the timing and line fields. IsG53OneShot,
        // the limits, LimitOvers, MCodePValue and IsAtcToolChange are not copied.
        CopyModalFrom(source);

        GLineIndex = source.GLineIndex;
        GBlockStr = source.GBlockStr;
        DurationSec = source.DurationSec;
        TotalSec = source.TotalSec;
        Distance = source.Distance;
        MCode = source.MCode;
    }

    internal void I_VAR_CopyFrom(int[] i_VAR)
    {
        // i_VAR needs at least I_VAR_COUNT elements; Array.Copy throws on a shorter array.
        System.Array.Copy(i_VAR, I_VAR, I_VAR_COUNT);
    }
    internal void D_VAR_CopyFrom(double[] d_VAR)
    {
        // With a count of zero, nothing is copied.
        System.Array.Copy(d_VAR, D_VAR, D_VAR_COUNT);
    }

    /// <summary>
    /// Produces text such as "I_VAR =[0]=5  [1]=0  ...", one entry per element.
    /// </summary>
    internal string I_VAR_ToString()
    {
        if (I_VAR == null)//ないことはないと思う
            return "I_VAR=null ";
        else
        {
            string ret = "I_VAR =";
            for (int i = 0; i < I_VAR.Length; i++)
            {
                ret += $"[{i}]={I_VAR[i]}  ";
            }
            return ret;
        }


    }


    /// <summary>
    /// Rejects G18 and G19 before the plane range check, so G17 is the only plane a parse can
    /// store.
    /// </summary>
    private void ThrowIfUnimplementGCode(int code)
    {
        switch (code)
        {
            case 18:
            case 19:
                throw new Exception($"G{code} is not supported");
        }
    }

    /// <summary>
    /// リミット文字列（"777,0,777,-777,"）を double[] に変換
    /// </summary>
    private static double[]? ParseLimitStr(string? str)
    {
        // A null or blank string returns null, which means no limits on that side.
        if (string.IsNullOrWhiteSpace(str)) return null;
        // The trailing comma is trimmed first, so "777,0,777,-777," yields four values. An empty
        // middle field, as in "1,,2", fails to parse and throws.
        var parts = str.Trim().TrimEnd(',').Split(',');
        var result = new double[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            // Invariant culture keeps '.' as the decimal separator whatever the system locale.
            if (!double.TryParse(parts[i].Trim(),
                System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture,
                out result[i]))
                throw new Exception($"リミット値のパースに失敗しました: '{parts[i].Trim()}'");
        }
        return result;
    }

    /// <summary>
    /// 軸のリミット超過を LimitOvers に追加（同じ軸が既に登録済みなら追加しない）
    /// </summary>
    private void AddLimitOver(int axisIndex, double axisValue, double limitMinus, double limitPlus)
    {
        // The first violation recorded for an axis is kept. Later violations on the same axis in
        // the same parse are dropped, even larger ones.
        foreach (var e in LimitOvers)
            if (e.AxisIndex == axisIndex) return; // 重複排除
        LimitOvers.Add(new ESimLimitOver(axisIndex, axisValue, limitMinus, limitPlus, GLineIndex));
    }

    /// <summary>
    /// 指定した AxisPos がリミットを超えているか確認し、超えていれば LimitOvers に追加
    /// </summary>
    private void CheckPosLimit(AxisPos pos)
    {
        // With neither array configured, nothing is checked. With only one, the missing side is
        // reported as double.MinValue or double.MaxValue.
        if (LimitPlus == null && LimitMinus == null) return;
        int axisCount = pos.Pos.Length;
        int limitCount = Math.Max(LimitPlus?.Length ?? 0, LimitMinus?.Length ?? 0);
        // Checks only axes covered both by the position and by at least one limit array. For
        // example, with LimitPlus[0]=100 and X=120, an entry (0, 120, minus, 100) is added.
        for (int a = 0; a < Math.Min(limitCount, axisCount); a++)
        {
            double val = pos.Pos[a];
            if (LimitPlus != null && a < LimitPlus.Length && val > LimitPlus[a])
                AddLimitOver(a, val, (LimitMinus != null && a < LimitMinus.Length) ? LimitMinus[a] : double.MinValue, LimitPlus[a]);
            if (LimitMinus != null && a < LimitMinus.Length && val < LimitMinus[a])
                AddLimitOver(a, val, LimitMinus[a], (LimitPlus != null && a < LimitPlus.Length) ? LimitPlus[a] : double.MaxValue);
        }
    }

    /// <summary>
    /// 円弧角度 theta が CCW スイープ区間 [startAngle→endAngle] に含まれるか
    /// </summary>
    private static bool IsAngleInSweep(double theta, double startAngle, double endAngle)
    {
        // G03 は [startAngle → endAngle] の CCW スイープ（0 ～ 2π に正規化して判定）
        if (endAngle >= startAngle)
        {
            // 正向きスイープ
            double t = theta;
            while (t < startAngle) t += 2 * Math.PI;
            while (t >= startAngle + 2 * Math.PI) t -= 2 * Math.PI;
            // Shifts theta into [start, start+2π) and accepts it if it lies at or before end.
            // Example: start=-π/2, end=π/2, theta=3π/2 shifts to -π/2, which is ≤ π/2, so it is
            // true.
            return t <= endAngle;
        }
        else
        {
            // endAngle < startAngle: 2πを跨いでいる場合
            double t = theta;
            while (t < endAngle) t += 2 * Math.PI;
            while (t >= endAngle + 2 * Math.PI) t -= 2 * Math.PI;
            // Used when ParseGBlock has lowered end below start for a CW arc. theta is shifted
            // into [end, end+2π) and must not pass start. Example: start=0, end=-π/2, theta=3π/2
            // shifts to -π/2, so it is true.
            return t <= startAngle;
        }
    }

    /// <summary>
    /// G02/G03 の円弧ブロック用リミットチェック
    /// 始点・終点に加え、スイープ内の象限端点（X/Y の極値）を検査
    /// </summary>
    private void CheckArcLimit(double centerX, double centerY, double radius, double startAngle, double endAngle)
    {
        // まず始点・終点をチェック
        CheckPosLimit(FromPos);
        // The endpoints are checked first with all axes. The loop below adds only the X/Y extremes
        // that lie between the endpoints.
        CheckPosLimit(ToPos);

        if (LimitPlus == null && LimitMinus == null) return;

        // 円弧上の4つの極値候補角度（Xmax/Xmin/Ymax/Ymin）を検査
        double[] criticalAngles = { 0, Math.PI / 2, Math.PI, 3 * Math.PI / 2 };
        // On a circle, X and Y can reach an extreme away from the endpoints only at these four
        // angles. Each angle inside the sweep is turned into a point on the arc.
        foreach (double theta in criticalAngles)
        {
            if (!IsAngleInSweep(theta, startAngle, endAngle)) continue;
            // Example: centre (10,0), radius 5 and theta 0 give an arc point with X=15, Y=0.
            double arcX = centerX + radius * Math.Cos(theta);
            double arcY = centerY + radius * Math.Sin(theta);

            // X 軸 (index 0)
            if (LimitPlus != null && LimitPlus.Length > 0 && arcX > LimitPlus[0])
                AddLimitOver(0, arcX, (LimitMinus != null && LimitMinus.Length > 0) ? LimitMinus[0] : double.MinValue, LimitPlus[0]);
            if (LimitMinus != null && LimitMinus.Length > 0 && arcX < LimitMinus[0])
                AddLimitOver(0, arcX, LimitMinus[0], (LimitPlus != null && LimitPlus.Length > 0) ? LimitPlus[0] : double.MaxValue);

            // Y 軸 (index 1)
            if (LimitPlus != null && LimitPlus.Length > 1 && arcY > LimitPlus[1])
                AddLimitOver(1, arcY, (LimitMinus != null && LimitMinus.Length > 1) ? LimitMinus[1] : double.MinValue, LimitPlus[1]);
            if (LimitMinus != null && LimitMinus.Length > 1 && arcY < LimitMinus[1])
                AddLimitOver(1, arcY, LimitMinus[1], (LimitPlus != null && LimitPlus.Length > 1) ? LimitPlus[1] : double.MaxValue);
        }
    }
    /// <summary>
    /// ブロック単位のパースを行うメソッド
    /// マシン毎の差異を吸収するため、マシン情報を参照している
    /// </summary>
    /// <param name="sim"></param>
    /// <param name="prevRef"></param>
    /// <param name="isPreModal"></param>
    /// <exception cref="Exception"></exception>
    public void ParseGBlock(SimGCode sim, GCodeBlockSim? prevRef = null, bool isPreModal = false)
    {
        // The machine supplies the limits, the offset tables, the axis count, the feeds and the
        // task definitions, so a null machine stops parsing at once.
        MachineData machine = sim.Machine;
        if (machine == null) throw new Exception("Machine == null");
        //2.10 リミット値をパース（"777,0,777,-777," 形式）
        LimitPlus = ParseLimitStr(machine.LimitPlus);
        LimitMinus = ParseLimitStr(machine.LimitMinus);
        LimitOvers.Clear();

        //前ブロックが指定無しなら最後をセット
        if (prevRef is null)
        {
#pragma warning disable CA1829 // Rangeプロパティを利用する方に置き換えます
            // Without an explicit previous block, the last simulated block is used, or, for the
            // first block, the pre-modal state built by sim.
            if (sim.SimBlocks.Count > 0)
                prevRef = sim.SimBlocks.Last();
#pragma warning restore CA1829 // Rangeプロパティを利用する方に置き換えます
            else
                prevRef = sim.CreatePreModalState();
        }
        if (prevRef is null)
        {
            throw new Exception("prevRef == null");
        }

        // Inherits modal state, then clears IJ and starts both positions at the previous target,
        // so a block without axis words stays in place.
        CopyModalFrom(prevRef);
        IJPos = null;
        FromPos = (AxisPos)prevRef.ToPos.Clone();//2.30
        ToPos = (AxisPos)prevRef.ToPos.Clone();
        /////////////////////////////////////////////////////////////////////////////
        AxisPos tempPos = new AxisPos(prevRef.ToPos);
        // True when the scan meets any recognized letter, including axis words and '#'/'=', not
        // only G words.
        bool exist_G_Code = false; //Gコードが存在するか否か
        // Set for G28, G4 and any unlisted G code. It stops axis words alone from triggering a
        // modal move.
        bool exist_GM_Code = false; //Gブロック単位で書かれる取扱を行うM_Gコードが存在するか否か
        // Marks the axis words present in this block. Offsets and the G28 zeroing are applied to
        // these axes only.
        bool[] existAxis = new bool[machine.AxisCount]; // 存在する軸コマンドの場所が true
        for (int i = 0; i < machine.AxisCount; i++) existAxis[i] = false; // すべてfalseに初期化
        // The temp_* values are -1 when the block does not give that code. They are applied only
        // after the whole block has been scanned.
        int temp_G_Move = -1;//2.01 追加分
        int temp_G_FixToolLength = -1;
        int temp_G_FixToolRadius = -1;
        bool exist_G28 = false;
        bool exist_G53 = false;
        int g_oneshot_code = -1;
        int temp_G_Workspace = -1;
        // P value as an integer. It serves as G4 milliseconds and as the task number stored in
        // MCodePValue.
        int tPValue = -1;//Pワード指定値
        //2.35 I変数初期化(コメント欄に記述する[]入りの変数へ代入文)
        int Ivar_Index = -1;
        int Ivar_Value = 0;
        string? TCode_Str = null;
        string? PCode_Str = null;

        // GBlockStr からオフセットコードを探して置換 (スペースを詰めないことで列位置を維持)
        int designatedWorkspaceByName = -1;
        // Working copy in which a matched offset code is blanked out, while GBlockStr is kept for
        // messages.
        string tempBlockStr = GBlockStr;
        var offsetCodes = new List<(int Index, string Code)>();
        // Collects the named offset codes of table entries from 1 upward. Entry 0 is skipped.
        for (int i = 1; i < WorkOffsetTable.Size; i++)
        {
            var off = machine.WorkOffsetTable.GetOffsetSystem(i);
            if (off != null && !string.IsNullOrEmpty(off.OffsetCode))
            {
                offsetCodes.Add((i, off.OffsetCode));
            }
        }
        // 長い文字列から優先して検索（例: WorkT>Work より優先）
        offsetCodes.Sort((a, b) => b.Code.Length.CompareTo(a.Code.Length));

        // The upper-cased copy makes the match case-insensitive. Invariant upper-casing maps each
        // character to one character, so positions line up with tempBlockStr.
        string upperBlock = GBlockStr.ToUpperInvariant();
        foreach (var (idx, code) in offsetCodes)
        {
            string upperCode = code.ToUpperInvariant();
            // Only the first occurrence of each code is tested. If that occurrence is followed by
            // a digit, later occurrences of the same code are not tried.
            int pos = upperBlock.IndexOf(upperCode);
            if (pos >= 0)
            {
                // 指定コードの直後が数字や小数点 '.' ではないことを確認 (例: Work1>50 を Work1 として誤認しない)
                int endPos = pos + upperCode.Length;
                // Example: code "W1" in "W12" is rejected because '2' follows, while "W1 X5"
                // matches.
                bool isValidMatch = endPos >= upperBlock.Length || (!char.IsDigit(upperBlock[endPos]) && upperBlock[endPos] != '.');

                if (isValidMatch)
                {
                    // The code is replaced by spaces of the same length, so its letters are not
                    // read as words and the column index i in error messages still matches
                    // GBlockStr.
                    designatedWorkspaceByName = idx;
                    // スペースで埋めることで列位置（loop内での解析）を含めず完全一致させる
                    tempBlockStr = tempBlockStr.Substring(0, pos) + new string(' ', code.Length) + tempBlockStr.Substring(endPos);
                    // Stops after the first (longest) matching code.
                    break; // 一度だけ適用
                }
            }
        }

        //2.10 リミット計算時の誤動作対応
        for (int i = 0; i < tempBlockStr.Length; i++)
        {
            // The scan ends at the first '('. Everything after it, including words after a closing
            // ')', is ignored. Lower-case letters and letters outside the set below are skipped
            // one character at a time.
            char @char = tempBlockStr[i];
            // コメント文 検出時はブロック終了
            if (@char == '(')
            {
                // "()"で括られた部分はコメント扱いにたいしてなにもしない
                break;
            }
            else if ("GXYZABCUVWIJFMTHPDS#=".Contains(@char))
            {
                exist_G_Code = true;
                int start = i + 1;
                int end = start;
                // The value is the run of digits, '.' and '-' right after the letter, and a space
                // ends it. For example, "X-12.5Y3" gives "-12.5". A letter with no digits gives an
                // empty string, which fails to parse.
                while (end < tempBlockStr.Length && (char.IsDigit(tempBlockStr[end]) || tempBlockStr[end] == '.' || tempBlockStr[end] == '-'))
                {
                    end++;
                }
                string val = tempBlockStr.Substring(start, end - start);
                // Moves the index to the last character of the value, so the loop's increment
                // lands on the next word.
                i = end - 1;
                try
                {
                    switch (@char)
                    {
                        case 'G':
                            int g_code = int.Parse(val);
                            ThrowIfUnimplementGCode(g_code);
                            // G0 to G3 wait in temp_G_Move. G17 sets the plane at once, and
                            // G20/G21 are accepted with no effect. G28, G4 and any unlisted code
                            // set exist_GM_Code. For example, in "G04 X2" the X is timed as a
                            // dwell, not as a move.
                            if (0 <= g_code && g_code <= 3) temp_G_Move = g_code;
                            else if (17 <= g_code && g_code <= 19) G_Plane = g_code;
                            else if (20 <= g_code && g_code <= 21) ; //20:inch, 21:mm 
                            else if (g_code == 43 || g_code == 44 || g_code == 49) temp_G_FixToolLength = g_code;
                            else if (g_code == 40 || g_code == 41 || g_code == 42) temp_G_FixToolRadius = g_code;
                            else if (g_code == 53)
                            {
                                temp_G_Workspace = g_code;
                                exist_G53 = true;
                            }
                            else if (g_code == 90 || g_code == 91) G_ABSINC = g_code;
                            else if (g_code == 28) { exist_G28 = true; exist_GM_Code = true; }
                            else if (g_code == 4) { g_oneshot_code = g_code; exist_GM_Code = true; }
                            else exist_GM_Code = true;
                            break;
                        case 'P':
                            PCode_Str = val;
                            // P must be an integer; "P1.5" throws and is reported with the line
                            // and column.
                            tPValue = int.Parse(val);
                            break;
                        case 'M':
                            MCode = int.Parse(val);
                            // M3 to M5 also update the spindle mode. Other M numbers are only
                            // stored.
                            if (3 <= MCode && MCode <= 5)
                            {
                                Modal.SpindleMode = MCode;
                            }
                            break;
                        case 'F':
                            Feed = double.Parse(val);
                            break;
                        case 'T':
                            TCode_Str = val;
                            // The raw text is kept in TCode_Str for ATC matching. The number must
                            // be between 0 and 99.
                            int t_val = int.Parse(val);
                            if (0 <= t_val && t_val <= 99)
                            {
                                TCode = t_val;
                            }
                            else
                            {
                                throw new Exception($"Invalid tool number: T{t_val}. Must be between 0 and 99.");
                            }
                            break;
                        case 'H':
                            int h_val = int.Parse(val);
                            if (0 <= h_val && h_val <= 99)
                            {
                                HCode = h_val;
                            }
                            else
                            {
                                throw new Exception($"Invalid tool length offset number: H{h_val}. Must be between 0 and 99.");
                            }
                            break;
                        case 'D':
                            int d_val = int.Parse(val);
                            if (0 <= d_val && d_val <= 99)
                            {
                                DCode = d_val;
                            }
                            else
                            {
                                throw new Exception($"Invalid tool radius offset number: D{d_val}. Must be between 0 and 99.");
                            }
                            break;
                        #region 軸指定
                        case 'S':
                            SpinSpeed = double.Parse(val);
                            break;
                        case 'X':
                            // Axis letters map to the indexes X=0 through W=8. existAxis is sized
                            // by machine.AxisCount, so a letter beyond the machine's axes throws
                            // inside the try and is reported with line info.
                            SetCommandedAxis(0, val, ref existAxis, ref tempPos);
                            break;
                        case 'Y':
                            SetCommandedAxis(1, val, ref existAxis, ref tempPos);
                            break;
                        case 'Z':
                            SetCommandedAxis(2, val, ref existAxis, ref tempPos);
                            break;
                        case 'A':
                            SetCommandedAxis(3, val, ref existAxis, ref tempPos);
                            break;
                        case 'B':
                            SetCommandedAxis(4, val, ref existAxis, ref tempPos);
                            break;
                        case 'C':
                            SetCommandedAxis(5, val, ref existAxis, ref tempPos);
                            break;
                        case 'U':
                            SetCommandedAxis(6, val, ref existAxis, ref tempPos);
                            break;
                        case 'V':
                            SetCommandedAxis(7, val, ref existAxis, ref tempPos);
                            break;
                        case 'W':
                            SetCommandedAxis(8, val, ref existAxis, ref tempPos);
                            break;
                        case 'I':
                            Check_IJPos(ref tempPos);
                            IJPos[0] = double.Parse(val);
                            break;
                        case 'J':
                            Check_IJPos(ref tempPos);
                            IJPos[1] = double.Parse(val);
                            break;
                        #endregion
                        #region Iワード読み込み
                        case '#': //2.35
                            // In "#3=5", '#' gives index 3 and '=' gives value 5. The assignment
                            // is applied after the scan.
                            Ivar_Index = int.Parse(val);
                            break;
                        case '=': //2.35
                            Ivar_Value = int.Parse(val);
                            break;
                        #endregion
                        case '>':
                            break;
                        case '?':
                            break;// 一応保留項目としておく（オフセット入力用文字？）
                        case '@':
                            break;// 一応保留項目としておく（オフセット入力用文字？）
                        case 'E':
                            break; //2.42
                        case 'K':
                            break;
                        case 'L':
                            break;
                        case 'N':
                            break; //2.25
                        case 'O':
                            break;
                        case 'Q':
                            break;
                        case 'R':
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Any parse error is re-raised with the block index and the column i, which at
                    // this point is the last character of the value.
                    throw new Exception
                    ($"Error{e.Message} (line,row)=({GLineIndex},{i}) GLine={GBlockStr}");
                }
            }
        }

        // 型付きの ATC 仕様 (工具アドレス / 交換コード) で工具交換を判定する。
        {
            // The machine's ATC spec decides whether this block is a tool change. The configured
            // tool address chooses whether the raw T or the raw P text is passed.
            var atc = machine.GetAtcSpec();
            string? toolAddrValue = atc.ToolAddress == 'T' ? TCode_Str : (atc.ToolAddress == 'P' ? PCode_Str : null);
            if (atc.TryMatchToolChange(MCode, toolAddrValue, TCode, out int orderedTCode))
            {
                TCode = orderedTCode;
                // A match always updates TCode, but the change flag is raised only outside
                // pre-modal parsing.
                if (!isPreModal) IsAtcToolChange = true; // preModal 中は出力しない（メインループ開始時にS20を挿入するため）
            }
        }

        // G28 is modelled only under G91. It becomes a G00 in machine coordinates with length and
        // radius compensation cancelled, and each commanded axis goes to 0. So "G91 G28 Z0" moves
        // Z to machine 0. Under G90, G28 produces no move.
        if (exist_G28)
        {
            //G28 の場合は G0 で G91 で 全軸にゼロ点指定する場合のみ対応とする
            if (G_ABSINC == 91)
            {
                temp_G_Move = 0;
                // Unlike an explicit G53, this does not set IsG53OneShot, so the next block
                // inherits work system 0.
                temp_G_Workspace = 53;
                temp_G_FixToolLength = 49;
                temp_G_FixToolRadius = 40;
                for (int i = 0; i < machine.AxisCount; i++)
                {
                    if (existAxis[i]) tempPos.SetEnablePos(i, 0);
                }
            }
        }
        DurationSec = -1;
        // Snapshot taken before any G53 change, kept so the next block can restore it.
        int previous_G_Workspace = G_WorkSystem;
        double[]? previous_OffsetValue = OffsetValue != null ? (double[])OffsetValue.Clone() : null;
        if (temp_G_Workspace == 53)//2.11
        {
            G_WorkSystem = 0;
            // G53 selects entry 0. UpdateOffsetValue then zeroes OffsetValue, so the targets are
            // machine coordinates.
            machine.WorkOffsetTable.SetActiveSystem(0); // OffsetCode='>WorkT' 解決を G 一発指定でも反映
            UpdateOffsetValue(machine.WorkOffsetTable, machine.AxisCount);
        }
        else if (designatedWorkspaceByName >= 0)
        {
            // A named offset code switches the table's active entry and stays in the modal state
            // for later blocks.
            G_WorkSystem = designatedWorkspaceByName;
            machine.WorkOffsetTable.SetActiveSystem(designatedWorkspaceByName); // オフセットコード指定時に ActiveOffset を切り替え
            UpdateOffsetValue(machine.WorkOffsetTable, machine.AxisCount);
        }

        if (temp_G_FixToolLength > 0)
        {
            // G49 stores 0 (off). G43 and G44 are stored as they are, and AddOffset_ToolLength
            // uses them.
            if (temp_G_FixToolLength == 49) G_FixToolLength = 0;
            else if (temp_G_FixToolLength == 43 || temp_G_FixToolLength == 44)
                G_FixToolLength = temp_G_FixToolLength;
            else throw new Exception($"ToolLength Error (line)=({GLineIndex}) GLine={GBlockStr}");
        }

        if (temp_G_FixToolRadius > 0)
        {
            // G40 stores 0. G41 and G42 are stored as their code numbers.
            if (temp_G_FixToolRadius == 40) G_FixToolRadius = 0;
            else G_FixToolRadius = temp_G_FixToolRadius;
        }
        // G00 or G01 は Gn[0] に入れる
        bool accordance_axis = existAxis.Any(value => value == true);
        bool is_move_G00_G01 = (temp_G_Move == 0 || temp_G_Move == 1) ? true : false;
        // A linear move is either an explicit G0/G1, or bare axis words under modal G0/G1 with no
        // other G code. So "X10" after G01 moves, but "G04 X10" does not.
        is_move_G00_G01 = is_move_G00_G01 || (!exist_GM_Code && accordance_axis && (G_Move == 0 || G_Move == 1));
        if (is_move_G00_G01)
        {
            if (temp_G_Move != -1) G_Move = temp_G_Move;
            // True when the block contains G53 (or a G28 mapped to it). Tool-length compensation
            // is then skipped.
            bool is_nonG53_G0 = temp_G_Workspace == 53 ? true : false;
            // Work offsets are added first, then tool length, and only to the axes written in this
            // block.
            AddOffset_Worksystem(tempPos, existAxis);
            if (!is_nonG53_G0)
                AddOffset_ToolLength(tempPos, existAxis, machine.ToolHTable);
            ToPos.CopyFrom_EnablePos(tempPos);
            // Time comes from the offset endpoints, and limits are checked in these machine
            // coordinates.
            CalcLinearMove_Distance_Duration(machine);
            // 2.10 リミットチェック
            CheckPosLimit(FromPos);
            CheckPosLimit(ToPos);
        }
        // G02 or G03 は Gn[0] に入れる
        bool is_move_G02_G03 = (temp_G_Move == 2 || temp_G_Move == 3) ? true : false;
        // A modal arc needs I/J in the same block, because IJPos was cleared at the start of the
        // parse.
        is_move_G02_G03 = is_move_G02_G03 || (!exist_GM_Code && accordance_axis && IJPos != null && (G_Move == 2 || G_Move == 3));
        if (is_move_G02_G03)
        {
            if (IJPos == null)
            {
                throw new Exception("円弧指令にIJ座標がありません。");
            }
            if (temp_G_Move != -1) G_Move = temp_G_Move;
            bool is_nonG53_G2G3 = temp_G_Workspace == 53 ? true : false;
            AddOffset_Worksystem(tempPos, existAxis);
            if (!is_nonG53_G2G3)
                AddOffset_ToolLength(tempPos, existAxis, machine.ToolHTable);
            ToPos.CopyFrom_EnablePos(tempPos);
            // The centre is the start point plus I/J in X and Y.
            double centerX = FromPos.Pos[0] + IJPos[0];
            double centerY = FromPos.Pos[1] + IJPos[1];
            double startAngle = Math.Atan2(FromPos.Pos[1] - centerY, FromPos.Pos[0] - centerX);
            double endAngle = Math.Atan2(ToPos.Pos[1] - centerY, ToPos.Pos[0] - centerX);
            // Forces the sweep direction: CW has end below start, CCW has end above it. Equal
            // angles give a full 2π circle. Example: start 0, end π/2 under G02 becomes end -3π/2,
            // a sweep of 3π/2.
            if (G_Move == 2 && endAngle >= startAngle) endAngle -= 2 * Math.PI;
            else if (G_Move == 3 && endAngle <= startAngle) endAngle += 2 * Math.PI;

            // The radius comes from I/J alone; the end point is not used to correct it.
            double radius = Math.Sqrt(IJPos[0] * IJPos[0] + IJPos[1] * IJPos[1]);
            double arcLength = Math.Abs(endAngle - startAngle) * radius;
            double hDiff = ToPos.Pos[2] - FromPos.Pos[2];

            // Treats the arc length and the Z rise as the legs of a helix. For example, an arc of
            // 30 with a Z change of 40 gives 50.
            Distance = Math.Sqrt(arcLength * arcLength + hDiff * hDiff);

            if (Feed > 0)
            {
                // F is per minute. For example, 50 units at F600 take 5 seconds.
                DurationSec = Distance / Feed * 60;
            }
            else
            {
                throw new Exception($"G02/G03 F Value is not set (line)=({GLineIndex}) GLine={GBlockStr}");
            }
            // 円弧補間リミットチェック（象限端点角度で正確に判定）
            CheckArcLimit(centerX, centerY, radius, startAngle, endAngle);
        }
        else if (g_oneshot_code != -1)
            switch (g_oneshot_code)
            {
                case 4:
                    // A dwell uses X as seconds if present, otherwise P as milliseconds with
                    // negatives treated as 0. For example, P2500 gives 2.5 seconds.
                    DurationSec = existAxis[0] ? tempPos.Pos[0] : Math.Max(tPValue, 0) / 1000.0; // X: 秒, P: ミリ秒
                    break;
                default:
                    throw new Exception($"Oneshot G{g_oneshot_code} is not supported");
            }
        if (MCode != -1)
        {
            // The P word is kept as the task number even when no P was given (-1).
            MCodePValue = tPValue;
            // An M word in the same block as any move throws.
            if (is_move_G00_G01 | is_move_G02_G03)
            {
                throw new Exception($"M{MCode} error G_MOVE exist (line)=({GLineIndex}) GLine={GBlockStr}");
            }
            if (MCode == 30 || MCode == 2)
            {
                // M2 and M30 take the machine's fixed end time, cancel both compensations and stop
                // the spindle.
                DurationSec = machine.Duration.M2_M30;
                G_FixToolLength = 0;
                G_FixToolRadius = 0;
                Modal.SpindleMode = 5; // M2/M30 で主軸停止
            }
        }
        if (Ivar_Index != -1)
        {
            if (Ivar_Index < I_VAR_COUNT)
            {
                I_VAR[Ivar_Index] = Ivar_Value;
                // An assignment always takes zero time, even if an earlier step set a duration.
                DurationSec = 0; //ここで時間でないけど、ブロック時間消費禁止
            }
            else
            {
                throw new Exception($"Variable index out of range (line)=({GLineIndex}) GLine={GBlockStr}");
            }
        }

        // XYZワード無しならMコードと認識
        if (DurationSec < 0)
        {
            // An untimed block with recognized letters is offered to the M-code tasks. If no task
            // handles it, it gets the machine's placeholder time. A block with no recognized
            // letters gets 0.
            if (exist_G_Code)
            {
                if (CheckMCodeTask(sim, prevRef)) ;
                else DurationSec = sim.Machine.Duration.LINE_UNKNOWN; // Mコードを把握し切れてない場合の仮時間 未確定
            }
            else DurationSec = 0; // その他は暫定で時間グラフ与えない 無コード
        }
        // Reached when CheckMCodeTask returned true without matching a definition, or when the
        // placeholder time is itself negative.
        if (DurationSec < 0)
        {
            if (exist_G_Code)
            {
                if (sim.Machine.AcceptUnknownCode)
                    DurationSec = 0; //StandAlone で ToolChange対応機以外の場合は0扱い
                else
                    throw new Exception($"DurationSec is not set (line)=({GLineIndex}) GLine={GBlockStr}");

            }
            else
            {
                // G_Code として認識されてないコード。 時間も付与しない
                // Modalだけ残して水増し対象にしない 
                DurationSec = 0;
            }
        }
        if (exist_G53)
        {
            // Set after timing, so this block runs with G53 and only the next block's
            // CopyModalFrom restores the saved state.
            IsG53OneShot = true;
            G_WorkSystemBeforeG53 = previous_G_Workspace;
            OffsetValueBeforeG53 = previous_OffsetValue;
        }

        // Blocks inserted by a task during CheckMCodeTask are already in SimBlocks, so the total
        // builds on the last of them.
        if (sim.SimBlocks.Count == 0)
            TotalSec = DurationSec;
        else
            TotalSec = sim.SimBlocks.Last().TotalSec + DurationSec; // ブロック累積

    }


    /// <summary>
    /// TP版 リニア補完部の距離時間計算
    /// ・ロボへの適用は、TCPにするためFromPos,ToPosは既にオフセット補正済の値であることを前提とする
    /// </summary>
    internal void CalcLinearMove_Distance_Duration(MachineData machine)
    {
        // Distance over all axes as computed by AxisPos, from the already offset endpoints.
        Distance = AxisPos.LinearDistanceAllAxis(FromPos, ToPos);
        double feed = Feed;
        // G00 always uses the machine's rapid feed and ignores F. For example, 100 units at 6000
        // take 1 second.
        if (G_Move == 0) feed = machine.G00Feed;
        if (feed > 0)
        {
            DurationSec = Distance / feed * 60;
        }
        else
        {
            if (G_Move == 1)
                throw new Exception("G01 F値が未設定です。");
            else
                throw new Exception("G00 の速度が未設定です。");
        }

    }

    /// <summary>
    /// Mコードによるタスク起動確認用
    /// TaskDef_Base は Mコードによる時間変動タスクかを自分で判定する事
    /// </summary>
    /// <param name="sim"></param>
    /// <param name="prevRef"></param>
    /// <returns>Mコードでの各タスクは時間が重要な為、Mコード以外は否定の戻り値とする</returns>
    private bool CheckMCodeTask(SimGCode sim, GCodeBlockSim prevRef)
    {
        // Returns false only when there is no M word and no ATC change, or when the machine has no
        // task definitions. Otherwise it returns true even if no definition matches.
        if (MCode == -1 && !IsAtcToolChange) return false;
        if (sim.Machine.TaskDefs is null) return false;
        // The first matching definition wins, and both branches break out of the loop.
        foreach (TaskDef_Base taskDef in sim.Machine.TaskDefs)
        {
            // ATC開始タスクは Mコード番号ではなく、IsAtcToolChange フラグで判定する。
            // それ以外は従来通り "M" + MCode で判定する。
            bool isTaskStart = taskDef.IsAtcToolChange
                ? IsAtcToolChange
                : taskDef.TaskStartCode() == ("M" + MCode.ToString());

            if (isTaskStart)
            {
                // A start match floors the duration at 0 before this block and the previous one
                // are handed to the new task instance.
                if (DurationSec < 0) DurationSec = 0;
                TaskDef_Base retTask = taskDef.CreateTaskInstance();
                retTask.CalcBetweenBlockSim(this, prevRef, sim.Machine);
                // 追加分タスクが存在すれば、sim.Tasks に追加
                if (retTask.AdditionalTasks is not null
                    && retTask.AdditionalTasks.Count > 0)
                {
                    // Extra tasks are recorded in sim.Tasks so that later end codes can find them.
                    sim.Tasks.AddRange(retTask.AdditionalTasks);
                }
                if (retTask.PreInsertBlocks != null && retTask.PreInsertBlocks.Count > 0)
                {
                    foreach (var block in retTask.PreInsertBlocks)
                    {
                        // Pre-insert blocks are appended to sim.SimBlocks during this parse, ahead
                        // of the block being parsed.
                        sim.SimBlocks.Add(block);
                    }
                }
                break;
            }
#pragma warning disable CA1307
            else if (taskDef.TaskEndCode() == ("M" + MCode.ToString()))
#pragma warning restore CA1307
            {
                // 開始タスクの終了時間と合わす
                // 開始タスクは、複数の場合もある（機械加工中に工具やワーク交換が発生して長い製品ライン時間のコード対応）
                TaskDef_Base task;
                bool match_task_exist = false;
                // The newest task with the same end code is used. The block waits until that task
                // ends. For example, a previous TotalSec of 10 and an EndSec of 14 give 4 seconds;
                // a TotalSec of 15 gives 0.
                for (int i = sim.Tasks.Count - 1; i >= 0; i--)
                {
                    task = sim.Tasks[i];
                    //終了コードが一致している
                    if (task.TaskEndCode() == taskDef.TaskEndCode())
                    {
                        if (prevRef.TotalSec >= task.EndSec) DurationSec = 0;
                        else DurationSec = task.EndSec - prevRef.TotalSec;
                        match_task_exist = true;
                        break;
                    }
                }
                if (!match_task_exist)
                {
                    // An end code with no earlier matching start task throws.
                    throw new Exception($"開始コードが見つかりません (line)=({GLineIndex}) GLine={GBlockStr}");
                }
                break;
            }
        }
        return true;
    }

    // private division
    private void AddOffset_ToolLength(AxisPos aPos, bool[] existAxis, ToolHTable toolHTable)
    {
        // Only Z (index 2) is compensated, and only when Z is written in the block, H is above 0
        // and G43/G44 is active. For example, Z10 with G43 and an H offset of 50 becomes 60; with
        // G44 it becomes -40.
        int aAxis = 2;
        {
            if (existAxis[aAxis])
            {
                //G49 = "G00G49;":工具長さ補正(プラス)キャンセル
                if ((HCode > 0) && (G_FixToolLength > 0))
                {
                    // H0 "工具の長さ:0"のオフセットは、補正量を加算しない
                    double temp = 0;
                    if (G_FixToolLength == 43) temp = toolHTable.GetOffset(HCode);
                    else if (G_FixToolLength == 44) temp = -toolHTable.GetOffset(HCode);
                    else throw new Exception($"ToolLength Error (line)=({GLineIndex}) GLine={GBlockStr}");
                    double offsetPos = aPos.Pos[aAxis] + temp;
                    aPos.SetEnablePos(aAxis, offsetPos);
                }
            }
        }
    }

    private void UpdateOffsetValue(WorkOffsetTable workOffsetTable, int axisCount)
    {
        // The array is reallocated only when it is missing or its length differs from the
        // machine's axis count.
        if (OffsetValue == null || OffsetValue.Length != axisCount)
            OffsetValue = new double[axisCount];

        // Work system 0 (G53) means zero offsets on every axis.
        if (G_WorkSystem <= 0)
        {
            Array.Clear(OffsetValue, 0, OffsetValue.Length);
        }
        else
        {
            // G_WorkSystem には CurrentIndex が保存されている。
            // WorkOffsetTable.SetActiveSystem の OffsetCode 解決は呼び出し側で済んでいる前提。
            var currentEntry = workOffsetTable.GetActiveOffset();
            // A positive work system needs an active table entry; without one, parsing stops.
            if (currentEntry == null) throw new Exception($"Worksystem is not set (line)=({GLineIndex}) GLine={GBlockStr}");

            // 絶対座標に切り替えるため、abs配列を直接取得してコピー
            double[] absOffset = workOffsetTable.GetAbsoluteOffset(G_WorkSystem, axisCount);
            // Copies the absolute offsets of the current work system, replacing any inherited
            // values.
            for (int i = 0; i < axisCount; i++)
            {
                OffsetValue[i] = absOffset[i];
            }
        }
    }
    private void AddOffset_Worksystem(AxisPos aPos, bool[] existAxis)
    {
        // Machine coordinates, or no offsets at all, leave the target unchanged.
        if (G_WorkSystem <= 0 || OffsetValue == null) return;

        for (int v = 0; v < aPos.AxisCount; v++)
        {
            // Only axes written in the block get an offset. Axes beyond the offset array get 0.
            // For example, X10 with an X offset of 200 becomes 210.
            if (existAxis[v] && aPos.PosEnable[v])  //指令値がある場合のみ
            {
                double offsetVal = (v < OffsetValue.Length) ? OffsetValue[v] : 0.0;
                double temp = aPos.Pos[v] + offsetVal;
                aPos.SetEnablePos(v, temp);
            }
        }
    }

    // 【2026_09】マシン座標 → 指令座標への変換 (UnitControl から OffsetValue を参照できるようにする)
    public double[] ToCommandPos(double[] machinePos)
    {
        // Subtracts only the work offsets stored in OffsetValue; tool-length compensation is not
        // removed. For example, machine 210 with an offset of 200 gives 10.
        double[] cmdPos = new double[machinePos.Length];
        for (int i = 0; i < machinePos.Length; i++)
        {
            double offset = (OffsetValue != null && i < OffsetValue.Length) ? OffsetValue[i] : 0.0;
            cmdPos[i] = machinePos[i] - offset;
        }
        return cmdPos;
    }

    /// <summary>
    /// ブロック開始からの経過時間に対応する軸位置を返す
    /// ロボへの適用は、TCPにするためFromPos,ToPosは既にオフセット補正済の値であることを前提とする
    /// </summary>
    /// <param name="line_time"></param>
    /// <returns></returns>
    public AxisPos GetAxisPosFromTime(double line_time, out bool overflow)
    {
        overflow = false;
        // Times outside [0, DurationSec] return a copy of the start or end point and set overflow.
        if (line_time < 0)
        {
            overflow = true;
            return (AxisPos)FromPos.Clone();// ブロックが切り替わった時のNextがこれ
        }
        else if (line_time > DurationSec)
        {
            overflow = true;
            return (AxisPos)ToPos.Clone();
        }

        AxisPos tempPos = (AxisPos)FromPos.Clone();
        // A zero-duration block uses ratio 1, so any time within it returns the end point.
        double ratio_at_payload = DurationSec > 0 ? line_time / DurationSec : 1.0;

        if (G_Move == 0 || G_Move == 1)
        {
            // G00, G01は、次の座標位置を取得する
            for (int i = 0; i < FromPos.Pos.Length; i++)
            {
                // Linear blend. For example, X from 0 to 100 at half the duration gives 50.
                tempPos.Pos[i] = FromPos.Pos[i] + (ToPos.Pos[i] - FromPos.Pos[i]) * ratio_at_payload;
            }
        }
        else if (G_Move == 2 || G_Move == 3)
        {
            // G02, G03は円弧補間
            // IJ座標は開始点から見た中心位置
            if (IJPos == null)
            {
                throw new Exception("円弧補間のためのIJ座標が不足しています。");
            }
            // Rebuilds the centre and sweep exactly as ParseGBlock did, so the interpolated path
            // matches the timed one.
            double centerX = FromPos.Pos[0] + IJPos[0];
            double centerY = FromPos.Pos[1] + IJPos[1];

            double radius = Math.Sqrt(IJPos[0] * IJPos[0] + IJPos[1] * IJPos[1]);
            double startAngle = Math.Atan2(FromPos.Pos[1] - centerY, FromPos.Pos[0] - centerX);
            double endAngle = Math.Atan2(ToPos.Pos[1] - centerY, ToPos.Pos[0] - centerX);

            if (G_Move == 2) //CW
            {
                if (endAngle >= startAngle) endAngle -= 2 * Math.PI;
            }
            else //CCW
            {
                if (endAngle <= startAngle) endAngle += 2 * Math.PI;
            }

            // The angle advances evenly with time, so arc speed is constant.
            double currentAngle = startAngle + (endAngle - startAngle) * ratio_at_payload;

            tempPos.Pos[0] = centerX + radius * Math.Cos(currentAngle);
            tempPos.Pos[1] = centerY + radius * Math.Sin(currentAngle);

            // Z軸やその他の軸の補間
            for (int i = 2; i < tempPos.Pos.Length; i++)
            {
                // Z and the other axes move linearly along with the angle, which gives a helix
                // when Z changes.
                tempPos.Pos[i] = FromPos.Pos[i] + (ToPos.Pos[i] - FromPos.Pos[i]) * ratio_at_payload;
            }
        }
        return tempPos;
    }

    /// <summary>
    /// GCodeBlock の実施ブロックがG0、G1で、ツールチェンジ完了時間をTotalSec（ブロック総時間）に
    /// 伸ばしたい場合に、この関数を経由させる
    /// ・DurationSecとTotalSecの同時更新
    /// </summary>
    /// <param name="addDurationSec"></param>
    internal void DurationExtend(double addDurationSec)
    {
        // Both fields are raised together so this block's running total stays consistent. Blocks
        // after it keep the TotalSec they already have.
        this.DurationSec += addDurationSec;
        this.TotalSec += addDurationSec;
    }

    void Check_IJPos(ref AxisPos tempPos)
    {
        if (IJPos == null)
        {
            IJPos = new double[2]; // G02 or G03 で使われる2軸分
        }
    }
    void SetCommandedAxis(int index, string sValue, ref bool[] existAxis, ref AxisPos tempPos)
    {
        // SetEnablePos で指令軸として登録 (named axis LimitPlus/LimitMinus 用)
        existAxis[index] = true;
        // Stores the raw word value. Work and tool offsets are added later in ParseGBlock.
        var double_value = double.Parse(sValue);
        tempPos.SetEnablePos(index, double_value);
    }
}
