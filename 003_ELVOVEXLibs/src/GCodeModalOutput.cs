/*
 * Writes a list of axis positions as G-code text, leaving out modal words that have not changed
 * since they were last written. _modalOutput, a cloned AxisPos, remembers the last written
 * coordinate per axis, the motion code (Tag) and the feed, while _modalArcPlane remembers the last
 * plane selection. OutputGCode resets this state at the start of each call. It then writes each
 * entry in one of three ways: a raw command verbatim, an arc line through BuildArcCodeLine, or a
 * linear move. Raw commands that select a work coordinate system clear the remembered coordinates
 * so the next move repeats them.
 */
using System;
using System.Globalization;
using System.IO;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// G-Code文字列生成クラス
    /// </summary>
    public class GCodeModalOutput
    {
        public bool ToolTipControl { get; set; } = false;
        public int MaxOutputFeed { get; set; } = 8000;

        /// <summary>
        /// Holds the last values written to the file, which each new position is compared against
        /// to decide which words to emit.
        /// </summary>
        private AxisPos _modalOutput;
        private ArcPlane? _modalArcPlane;
        internal AxisPosList _axisPosList;

        public GCodeModalOutput(AxisPosList axPosList)
        {
            // null is rejected at construction, so OutputGCode can use the list without further
            // checks.
            if (axPosList == null) throw new Exception("有効なAxisPosListを設定してください。");
            _axisPosList = axPosList;
        }

        /// <summary>
        /// G-Codeファイルストリームへのテキスト出力
        /// </summary>
        public void OutputGCode(
           TextWriter gCodeFileStream)
        {
            if (_axisPosList.Count == 0) return;

            AxisPos first = null;
            // The first non-raw entry serves as the template for the modal state. A list made only
            // of raw commands is written out verbatim and nothing else is done.
            foreach (var item in _axisPosList) if (item is not RawCmdPos) { first = item; break; }
            if (first == null)
            {
                foreach (var item in _axisPosList)
                {
                    if (item is RawCmdPos raw && !string.IsNullOrEmpty(raw.RawCmd))
                        gCodeFileStream.WriteLine(raw.RawCmd);
                }
                return;
            }

            _modalOutput = (AxisPos)first.Clone();
            // InitNaN clears the remembered values, so the IsNaN checks below force the first move
            // to write every enabled axis.
            _modalOutput.InitNaN();
            _modalArcPlane = null;

            for (int i = 0; i < _axisPosList.Count; ++i)
            {
                string strOut = "";
                AxisPos ap = _axisPosList[i];

                if (ap is RawCmdPos rawCmd)
                {
                    if (!string.IsNullOrEmpty(rawCmd.RawCmd))
                    {
                        gCodeFileStream.WriteLine(rawCmd.RawCmd);

                        // After a coordinate system change, positions remembered in the old system
                        // no longer apply, so they are cleared and the next move writes them
                        // again.
                        if (IsWorkCoordSystemCode(rawCmd.RawCmd))
                            _modalOutput.InitNaN();
                    }
                    continue;
                }

                // Tags 2 and 3 are circular moves and must be ArcPos entries. Any other tag, such
                // as 0 or 1, goes through the linear branch.
                if (ap.Tag == 2 || ap.Tag == 3)
                {
                    // 円弧を出力する場合

                    if (!(ap is ArcPos arcPos)) throw new Exception($"[{i}] G{ap.Tag}の出力にはArcPosが必要です。");

                    // 必要に応じて G17,G18,G19 を付けた円弧行を作る
                    strOut = BuildArcCodeLine(arcPos);

                    if (!string.IsNullOrEmpty(ap.Comment))
                        strOut += "(" + ap.Comment + ")";

                    gCodeFileStream.WriteLine(strOut);
                }
                else
                {
                    // 非円弧時
                    string strDataBody = "";

                    for (int k = 0; k < ap.AxisCount; ++k)
                    {
                        // Disabled axes are never written, and their remembered values stay as
                        // they were.
                        if (!ap.PosEnable[k]) continue;

                        // 位置（誤差0.001以上）が異なっている場合は再度出力する
                        if (double.IsNaN(_modalOutput.Pos[k]) || Math.Abs(_modalOutput.Pos[k] - ap.Pos[k]) >= 0.001)
                        {
                            // Values are rounded to 4 places and then formatted to 3 with an
                            // invariant decimal point, so 12.34567 is written as 12.346. A skipped
                            // change below 0.001 leaves the remembered value untouched: 10.0000,
                            // then 10.0004, then 10.0008 writes nothing, while 10.0012 is written.
                            strDataBody += " " + ap.AxisName[k] + Math.Round(ap.Pos[k], 4).ToString("F3", CultureInfo.InvariantCulture);
                            _modalOutput.Pos[k] = ap.Pos[k];
                        }
                    }

                    if (strDataBody != "")
                    {
                        // The motion code is written only along with at least one axis word and
                        // only when it differs from the last one. A move with no changed axes
                        // therefore drops its G code entirely.
                        if (_modalOutput.Tag != ap.Tag)
                        {
                            strOut = $"G{ap.Tag}";
                            _modalOutput.Tag = ap.Tag;
                        }

                        strOut += strDataBody;

                        if (ap.Tag == 1)
                        {
                            // Feed is added only for G1. G0 lines never carry F and do not change
                            // the remembered feed.
                            int elvovexOutputFeed = ap.CalcOutputFeed(ToolTipControl, MaxOutputFeed);

                            if (_modalOutput.Feed != elvovexOutputFeed)
                            {
                                strOut += $" F{elvovexOutputFeed}";
                                _modalOutput.Feed = elvovexOutputFeed;
                            }
                        }
                    }

                    if (!string.IsNullOrEmpty(ap.Comment))
                        strOut += $"({ap.Comment})";

                    // A line with neither moved axes nor a comment is skipped. A line with only a
                    // comment is written as that comment in parentheses.
                    if (strOut != "")
                        gCodeFileStream.WriteLine(strOut);
                }
            }
        }

        /// <summary>
        /// 座標系選択G-Codeか（G53〜G59）
        /// 座標系選択・変更で機械モーダルの実位置が切り替わるため、モーダル座標値を無効化して次行を必ず出力する。
        /// </summary>
        private static bool IsWorkCoordSystemCode(string cmd)
        {
            string s = cmd.Trim();
            for (int g = 53; g <= 59; ++g)
            {
                string code = $"G{g}";
                // Matches only at the start of the trimmed command, case-insensitively, and only
                // when no digit follows. So G54, g55 and G54.1 match, while G540 and "N10 G54" do
                // not.
                if (s.StartsWith(code, StringComparison.OrdinalIgnoreCase) &&
                    (s.Length == code.Length || !char.IsDigit(s[code.Length])))
                    return true;
            }
            return false;
        }

        private string BuildArcCodeLine(ArcPos ap)
        {
            string strOut = "";

            // ArcPlaneが変わった時だけ G1x を出力する
            if (_modalArcPlane != ap.ArcPlane)
            {
                // The plane enum's numeric value is written as the G number (for example G17), and
                // only when it differs from the previous arc's plane. Linear moves leave this
                // remembered plane alone.
                strOut += $"G{(int)ap.ArcPlane} ";
                _modalArcPlane = ap.ArcPlane;
            }

            // G2/G3
            strOut += $"G{ap.Tag}";

            // Arc lines always repeat the first three axes regardless of the remembered values.
            // They also record those axes so that a following linear move can leave out unchanged
            // ones.
            int planeCount = Math.Min(3, ap.AxisCount);
            for (int k = 0; k < planeCount; ++k)
            {
                strOut += FormattableString.Invariant($" {ap.AxisName[k]}{Math.Round(ap.Pos[k], 4):F3}");
                _modalOutput.Pos[k] = ap.Pos[k];
            }

            // The centre-offset words follow the plane: I/J for G17, I/K for G18, J/K for G19. A
            // plane value outside these three writes no offsets.
            switch (ap.ArcPlane)
            {
                case ArcPlane.G17:
                    strOut += FormattableString.Invariant($" I{Math.Round(ap.I, 4):F3} J{Math.Round(ap.J, 4):F3}");
                    break;
                case ArcPlane.G18:
                    strOut += FormattableString.Invariant($" I{Math.Round(ap.I, 4):F3} K{Math.Round(ap.K, 4):F3}");
                    break;
                case ArcPlane.G19:
                    strOut += FormattableString.Invariant($" J{Math.Round(ap.J, 4):F3} K{Math.Round(ap.K, 4):F3}");
                    break;
            }

            // Recording the arc's G2/G3 here makes a following G1 write its motion code again.
            _modalOutput.Tag = ap.Tag;

            int feed = ap.CalcOutputFeed(ToolTipControl, MaxOutputFeed);
            if (_modalOutput.Feed != feed)
            {
                strOut += $" F{feed}";
                _modalOutput.Feed = feed;
            }

            return strOut;
        }
    }
}
