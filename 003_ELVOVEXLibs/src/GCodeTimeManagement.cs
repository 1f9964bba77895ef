using System.Collections.Generic;

namespace ELVOVEX.Libs;

public class GCodeTimeManagement
{
    /// <summary>
    ///2.35 Gルーチンの処理行番号を保持
    /// </summary>
    public int ExecGCodeLine;
    /// <summary>
    /// 処理中のブロックインデックス
    /// </summary>
    public int ExecBlockIndex;
    /// <summary>
    /// ブロック先頭から何秒経過したか GetPos の引数に使う
    /// </summary>
    public double TotalSec;
    /// <summary>
    /// 現在のブロック動作時間（このブロック終了で +=）
    /// </summary>
    public double CurrentLineSec;
    /// <summary>
    /// 現在位置
    /// </summary>
    public AxisPos CurrentPos;
    /// <summary>
    /// 動作中のTaskの記録インデックスを記録
    /// </summary>
    public List<int> TaskInstances;

    public GCodeTimeManagement()
    {
        // The list must exist before Init runs, since Init calls Clear on it.
        TaskInstances = new List<int>();
        Init();
    }

    /// <summary>
    /// ExecGCodeLine is not reset here.
    /// </summary>
    public void Init(double total_sec = 0)
    {
        // -1 means no block has started yet.
        ExecBlockIndex = -1;
        TotalSec = total_sec;
        CurrentLineSec = 0;
        CurrentPos = null;
        TaskInstances.Clear();

    }

}
