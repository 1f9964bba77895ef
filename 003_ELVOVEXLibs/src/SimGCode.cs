/*
 * Turns G-code text into parsed simulation blocks and then answers where the machine is at a given
 * time against that list. CreateSimBlocks must run first. It resets Tasks and the limit-over
 * lists, splits each line on ';' and has every block parse itself against this object, so blocks
 * come out in program order. CalcCurrentFromTotalSec then uses each block's cumulative end time to
 * pick the running block. It fills the shared Current state with that block's index, local time
 * and interpolated position, and lists the tasks active at that moment, which the machine classes
 * read afterwards.
 */
using Rhino;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;


namespace ELVOVEX.Libs
{
    public class SimGCode
    {
        /// <summary>
        /// Filled by CreateSimBlocks in G-code order; the time lookup treats each block's TotalSec
        /// as the cumulative program time at the end of that block.
        /// </summary>
        public List<GCodeBlockSim> SimBlocks = null;
        /// <summary>
        /// Axis indices that went out of limits, without duplicates; filled only when
        /// CreateSimBlocks runs with continueOnLimitOver set.
        /// </summary>
        public HashSet<int> LimitOverAxes { get; } = new HashSet<int>();
        /// <summary>
        /// Every limit-over reported by any block, in block order, kept only in continue mode; in
        /// strict mode the first one is thrown instead.
        /// </summary>
        public List<ESimLimitOver> LimitOverList { get; } = new List<ESimLimitOver>();
        public bool HasLimitOver => LimitOverList.Count > 0;

        /// <summary>
        /// Block GLineIndex values index into this list, which is the list passed to
        /// CreateSimBlocks.
        /// </summary>
        public List<string> GCodeLines = null;

        /// <summary>
        /// Shared playback state rewritten by CalcCurrentFromTotalSec and read by the machine
        /// classes to pose the model.
        /// </summary>
        public GCodeTimeManagement Current = new GCodeTimeManagement();

        internal MachineData Machine = null;
        /// <summary>
        /// Read by the machine animation as the fallback block when Current.ExecBlockIndex does not
        /// point into SimBlocks.
        /// </summary>
        public GCodeBlockSim PreModalBlock;
        /// <summary>
        /// Cleared at the start of CreateSimBlocks; Current.TaskInstances stores indices into this
        /// list, so reordering it after a lookup makes those indices point at other tasks.
        /// </summary>
        public List<TaskDef_Base> Tasks = null;
        /// <summary>実行中ブロックの工具番号（T）</summary>
        public int CurrentToolNo => SimBlocks != null && Current.ExecBlockIndex >= 0 && Current.ExecBlockIndex < SimBlocks.Count
            ? SimBlocks[Current.ExecBlockIndex].TCode : 0;


        /// <summary>
        /// Machine may be left null here and supplied later through CreateSimBlocks;
        /// CreateInitialAxisPos and CreatePreModalState dereference it.
        /// </summary>
        public SimGCode(MachineData machine = null)
        {
            Tasks = new List<TaskDef_Base>();

            Machine = machine;
        }

        public AxisPos CreateInitialAxisPos()
            => AxisPos.InitialAxis(Machine.AxisCount, Machine.CreateArray_InitialPos());

        /// <summary>
        /// 指定された GCode 行に属する最初のブロックを返す。
        /// </summary>
        public GCodeBlockSim GetFirstGCodeLineBlock(int GCodeLine)
        {
            // Linear scan in block order, so the first block split from that line wins: "G00
            // X0;G01 X5" yields two blocks with the same GLineIndex and the G00 one is returned.
            // Returns null before CreateSimBlocks or when the line produced no blocks, such as a
            // blank or ';'-only line.
            if (SimBlocks == null)
                return null;

            for (int i = 0; i < SimBlocks.Count; i++)
            {
                var blk = SimBlocks[i];
                if (blk.GLineIndex == GCodeLine)
                    return blk;
            }
            return null;
        }


        #region Debug

        /// <summary>
        /// SimBlocks 内容をログ出力（具象レイヤー対応）。
        /// </summary>
        public void DebugSimBlocks()
        {
            if (SimBlocks == null)
            {
                Console.WriteLine("SimBlocks is null");
                return;
            }

            Console.WriteLine($"SimBlocks Count={SimBlocks.Count}");
            for (int i = 0; i < SimBlocks.Count; i++)
            {
                var blk = SimBlocks[i];
                Console.WriteLine($"[{i}]" + blk.ToString());
            }
        }

        /// <summary>
        /// Tasks 内容をログ出力（具象レイヤー対応）。
        /// </summary>
        public void DebugTasks()
        {
            if (Tasks == null)
            {
                Console.WriteLine("Tasks is null");
                return;
            }

            Console.WriteLine($"Tasks Count={Tasks.Count}");
            for (int i = 0; i < Tasks.Count; i++)
            {
                var t = Tasks[i];
                Console.WriteLine(t.ToString());
            }
        }
        #endregion




        //---------------------
        public void CreateSimBlocks(string gLine)
        {
            // Wraps the text in a one-element list, keeps the current Machine and uses strict
            // mode, so the first limit-over is thrown.
            var glines = new List<string>();
            glines.Add(gLine);
            CreateSimBlocks(glines);
        }
        public void CreateSimBlocks(List<string> gLines, MachineData m = null, bool continueOnLimitOver = false)
        {
            // A null machine keeps the one already set, so repeated calls can omit it.
            if (m != null)
                Machine = m;

            this.GCodeLines = gLines;
            this.SimBlocks = new List<GCodeBlockSim>();
            // Results of a previous run are cleared before parsing so old tasks and limit-overs do
            // not mix with the new program.
            Tasks.Clear();
            LimitOverAxes.Clear();
            LimitOverList.Clear();

            for (int glineIndex = 0; glineIndex < GCodeLines.Count; glineIndex++)
            {
                var gline = GCodeLines[glineIndex];
                // Empty pieces are dropped, so "G00 X0;;G01 Y5;" gives two blocks and a blank line
                // gives none, while GLineIndex still counts every input line.
                var gblocks = gline.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var gblock in gblocks)
                {
                    var blk = new GCodeBlockSim(glineIndex, gblock);
                    try
                    {
                        // Parsing receives this simulator itself; a block is added only after it
                        // parses, so during parsing SimBlocks holds just the earlier blocks.
                        blk.ParseGBlock(this, null, false);
                    }
                    catch (ESimGCodeError)
                    {
                        // Simulator errors pass through unchanged so callers keep their specific
                        // type; any other exception is wrapped with the line index, the line text
                        // and the block text.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        throw new ESimParseError(glineIndex, $"CreateSimBlocks ParseGBlock Error GLine([{glineIndex}]{gline}),Block({gblock}:{ex.Message}");
                    }
                    if (blk.LimitOvers.Count > 0)
                    {
                        // In strict mode the first limit-over aborts the build; nothing after this
                        // block is parsed and SimBlocks keeps only the blocks before it.
                        if (!continueOnLimitOver)
                            throw blk.LimitOvers[0];

                        // In continue mode each limit-over is recorded and the block is still
                        // kept, so playback can run through out-of-range moves.
                        foreach (var lo in blk.LimitOvers)
                        {
                            LimitOverList.Add(lo);
                            LimitOverAxes.Add(lo.AxisIndex);
                        }
                    }
                    SimBlocks.Add(blk);
                }
            }
        }

        /// <summary>
        /// 初動待機用のプレモーダル状態(G00,X0,Y0,Z0 など)を生成します。
        /// </summary>
        public GCodeBlockSim CreatePreModalState()
        {
            // Starts from a block with zero fixed tool length and radius whose start and end both
            // sit at the machine's initial axis position, i.e. a standstill.
            var pre = new GCodeBlockSim();
            pre.G_FixToolLength = 0;
            pre.G_FixToolRadius = 0;

            var machine = Machine;

            //軸ごと初期位置を決定
            pre.FromPos = AxisPos.InitialAxis(machine.AxisCount, machine.CreateArray_InitialPos());

            pre.ToPos = pre.FromPos;
            string s = machine.SimPreModalCode;
            // Without pre-modal code the plain initial block is returned.
            if (s == null)
                return pre;


            GCodeBlockSim last = null;
            var gblocks = s.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var gblock in gblocks)
            {
                var blk = new GCodeBlockSim(0, gblock);
                try
                {
                    // Every pre-modal block is parsed against the same base block pre, not against
                    // the block before it, and only the last one is kept; "G00;X0 Y0" returns the
                    // block parsed from "X0 Y0".
                    blk.ParseGBlock(this, pre, true);   // isPre=true
                }
                catch (Exception ex)
                {
                    throw new Exception("sim.CreatePreModalState Error Block(" + gblock + "):" + ex.Message);
                }

                last = blk;
            }

            // An empty or ';'-only code string parses nothing and falls back to pre.
            if (last != null)
                return last;
            return pre;
        }

        //指定された全時間から、現在位置を求める
        public bool CalcCurrentFromTotalSec(double new_total_sec, out bool overflow)
        {
            // Returns false only when there are no blocks; overflow is true when the time is
            // negative, past the end, unmatched, or there are no blocks.
            overflow = false;
            // Stored before any branch so every outcome keeps the requested time.
            Current.TotalSec = new_total_sec;

            if (SimBlocks == null || SimBlocks.Count == 0)
            {
                Current.Init(new_total_sec);
                overflow = true;
                return false;
            }

            // 0秒未満
            if (new_total_sec < 0.0)
            {
                Current.Init(new_total_sec);
                // Before time zero the position is the first block's start point; active tasks are
                // not re-evaluated on this path.
                Current.CurrentPos = (AxisPos)SimBlocks.First().FromPos.Clone();
                overflow = true;
                return true;
            }

            //時間が累積時間を超えていた場合
            double lastSec = SimBlocks.Last().TotalSec;
            // Past the end, the last block is reported as fully executed and the position is
            // frozen at its end point. With end times 2, 5 and 9 and t = 12, the result is block 2
            // with local time 4, its duration, and its ToPos.
            if (new_total_sec > lastSec)
            {
                Current.ExecGCodeLine = SimBlocks.Last().GLineIndex;
                Current.ExecBlockIndex = SimBlocks.Count - 1;

                Current.TotalSec = new_total_sec;
                Current.CurrentLineSec = SimBlocks.Last().DurationSec;
                Current.CurrentPos = (AxisPos)SimBlocks.Last().ToPos.Clone();
                overflow = true;

                UpdateTaskInstances();
                return true;
            }

            //現在の位置を求める
            double prevSec = 0;
            bool found = false;
            for (int i = 0; i < SimBlocks.Count; i++)
            {
                var b = SimBlocks[i];
                if (b.DurationSec < 0)
                {
                    new Exception("Gコードの処理が不正です。");
                }
                if (i > 0)
                    prevSec = SimBlocks[i - 1].TotalSec;

                // Block i covers [previous end, own end), and the last block also accepts its
                // exact end. With end times 2, 5 and 9: t = 6 matches block 2 with prevSec 5, so
                // CurrentLineSec = 1; t = 9 also lands on block 2, with 4; t = 2 falls to block 1
                // because block 0 excludes its end.
                if (prevSec <= new_total_sec && (new_total_sec < b.TotalSec || i == SimBlocks.Count - 1))
                {
                    //発見したらその位置に対しての時間差、位置を求めて終了
                    Current.ExecGCodeLine = b.GLineIndex;
                    Current.ExecBlockIndex = i;

                    Current.TotalSec = new_total_sec;
                    Current.CurrentLineSec = new_total_sec - prevSec;
                    // The block interpolates its own position from the time elapsed inside it.
                    Current.CurrentPos = b.GetAxisPosFromTime(Current.CurrentLineSec, out overflow);       //現在位置

                    overflow = false;
                    found = true;
                    break;
                }
            }
            // Falls back to the final end position when the scan matched no block.
            if (!found)
            {
                //なかったら終了GCodeを設定して終了
                Current.ExecGCodeLine = SimBlocks.Last().GLineIndex;
                Current.ExecBlockIndex = SimBlocks.Count - 1;
                Current.CurrentLineSec = SimBlocks.Last().DurationSec;
                Current.CurrentPos = (AxisPos)SimBlocks.Last().ToPos.Clone();
                overflow = true;
            }

            // Active tasks are refreshed only on the normal path and the past-the-end path.
            UpdateTaskInstances();
            return true;
        }

        // 現在時刻で稼働中のタスクを特定
        private void UpdateTaskInstances()
        {
            // A task counts as running when StartSec <= TotalSec <= EndSec, both ends inclusive,
            // so at a boundary time the ending and the starting task are both listed.
            Current.TaskInstances.Clear();
            for (int i = 0; i < Tasks.Count; i++)
            {
                var task = Tasks[i];
                if (task.StartSec <= Current.TotalSec && Current.TotalSec <= task.EndSec)
                {
                    Current.TaskInstances.Add(i);
                }
            }
        }

        //----------------------------------------------
        #region DebugPrint

        /// <summary>
        /// Tasks の時刻範囲を文字列で可視化する。
        /// resolution: 文字の分解能（秒/文字）。0.1 なら 0.1秒 で 1文字。
        /// '#' = タスク稼働中, '.' = 待機中
        /// </summary>
        public void PrintTaskTimeline(double resolution = 0.1)
        {
            double totalSec = GetTotalDurationSec();
            // One cell per resolution step from 0 up to and including the total; total 1.5 with
            // resolution 0.5 gives 4 cells at 0, 0.5, 1.0 and 1.5.
            int charCount = (int)(totalSec / resolution) + 1;

            Console.WriteLine($"\n=== TASK TIMELINE (total={totalSec:F2}sec, res={resolution}sec) ===");
            Console.WriteLine($"{"Task",-22} | {"Start",6} | {"End",6} | {"Dur",6} | Timeline");
            Console.WriteLine(new string('-', 80));

            for (int i = 0; i < Tasks.Count; i++)
            {
                var t = Tasks[i];
                var sb = new System.Text.StringBuilder(charCount);
                for (int c = 0; c < charCount; c++)
                {
                    double charTime = c * resolution;
                    // Cells use the half-open range [StartSec, EndSec), unlike
                    // UpdateTaskInstances; a task from 0.5 to 1.5 in the example above prints
                    // ".##.".
                    sb.Append(t.StartSec <= charTime && charTime < t.EndSec ? '#' : '.');
                }
                Console.WriteLine($"{t.TaskName,-22} | {t.StartSec,6:F2} | {t.EndSec,6:F2} | {t.DurationSec,6:F2} | {sb}");
            }
            Console.WriteLine(new string('-', 80));

            // Block timeline
            Console.WriteLine($"\n=== BLOCK TIMELINE ===");
            Console.WriteLine($"{"Block",-22} | {"Start",6} | {"End",6} | {"Dur",6}");
            Console.WriteLine(new string('-', 60));
            // Each block's start is the previous block's cumulative end, beginning at zero.
            double blockStart = 0;
            foreach (var b in SimBlocks)
            {
                Console.WriteLine($"{b.GBlockStr,-22} | {blockStart,6:F2} | {b.TotalSec,6:F2} | {b.DurationSec,6:F2}  T={b.TCode}");
                blockStart = b.TotalSec;
            }
        }

        /// <summary>
        /// 指定時間での移動軸座標をコンソールに出力する。
        /// </summary>
        public void PrintMovingPosAtTime(double t)
        {
            // Moves Current to t as a side effect, so printing during playback also changes the
            // displayed state.
            this.CalcCurrentFromTotalSec(t, out bool overflow);
            Console.WriteLine($"\n--- t={t:F3}sec (overflow={overflow}) ---");

            // 全軸位置（AxisPos.Pos から直接取得）
            var pos = this.Current.CurrentPos;
            // Only the first three axes are printed.
            if (pos.AxisCount >= 3)
                Console.WriteLine($"  AxisPos: X={pos.Pos[0]:F2} Y={pos.Pos[1]:F2} Z={pos.Pos[2]:F2}");
            else
                Console.WriteLine($"  AxisPos: (AxisCount={pos.AxisCount})");

            // 稼働中タスクの GetMovingPos（動的ディスパッチ）
            Console.WriteLine($"  ActiveTasks({this.Current.TaskInstances.Count}):");
            foreach (var idx in this.Current.TaskInstances)
            {
                var task = this.Tasks[idx];
                double val;
                // Tasks whose motion profile is missing or not initialized print NaN instead of
                // being evaluated.
                if (task.MoveSim != null && task.MoveSim.IsInitialized)
                {
                    val = task.GetMovingPos(t, out bool taskOverflow);
                }
                else
                {
                    val = double.NaN;
                }
                Console.WriteLine($"    [{idx}] {task.TaskName}: pos={val:F2}  ({task.StartSec:F2}→{task.EndSec:F2})");
            }
        }

        /// <summary>
        /// SimBlocks の総再生時間（秒）を取得。
        /// </summary>
        public double GetTotalDurationSec()
        {
            // The program length is the last block's cumulative end time, or 0 when there are no
            // blocks.
            if (SimBlocks.Count > 0)
                return SimBlocks.Last().TotalSec;
            return 0;
        }

        #endregion
    }
}
