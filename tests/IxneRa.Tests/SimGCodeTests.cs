/*
 * Tests that run G-code lines through SimGCode.CreateSimBlocks on a small three-axis machine and
 * check the timed blocks it builds, the playback state from CalcCurrentFromTotalSec, and the
 * exceptions it raises for parse and soft-limit errors. Each test takes a fresh MachineData from
 * Machine, may change its offset tables, ATC code or task list, and then builds blocks through
 * Run. The playback checks rely on TotalSec adding up along the blocks, so the last block's
 * TotalSec equals GetTotalDurationSec.
 */
using ELVOVEX.Libs;

namespace IxneRa.Tests;

/// <summary>G-code text parsed and timed by SimGCode / GCodeBlockSim.</summary>
public class SimGCodeTests
{
    /// <summary>
    /// Soft limits of ±500 on every axis make the moves to X600 and Y-700 below cross a limit.
    /// </summary>
    static MachineData Machine()
    {
        var m = MachineData.GetDefault();
        m.AxisCount = 3;
        m.SimBasic.InitialPos = "0,0,0";
        m.SimBasic.LimitPlus = "500,500,500";
        m.SimBasic.LimitMinus = "-500,-500,-500";
        return m;
    }

    /// <summary>
    /// Any exception from CreateSimBlocks passes straight out, so Assert.Throws can catch it
    /// through this helper.
    /// </summary>
    static SimGCode Run(MachineData m, params string[] lines)
    {
        var sim = new SimGCode(m);
        sim.CreateSimBlocks(lines.ToList(), m);
        return sim;
    }

    [Fact]
    public void ProgramIsParsedIntoTimedBlocksAndPlayedBack()
    {
        var m = Machine();
        var sim = Run(m, "G90 G00 X0 Y0 Z40", "G01 X100 F600", "G01 Y30; G00 Z100");

        // Three lines give four blocks because the ';' splits the third line in two.
        Assert.Equal(4, sim.SimBlocks.Count);
        var feedMove = sim.SimBlocks[1];
        Assert.Equal(100, feedMove.ToPos.Pos[0], 6);
        Assert.Equal(10.0, feedMove.DurationSec, 6);                      // 100 mm at 600 mm/min
        Assert.Equal(2, sim.SimBlocks[3].GLineIndex);                      // ';' splits one line into blocks
        Assert.Equal(100, sim.SimBlocks[3].ToPos.Pos[2], 6);
        // A 60 mm rapid from Z40 to Z100 at 4000 mm/min takes 0.9 s.
        Assert.Equal(60.0 / 4000 * 60, sim.SimBlocks[3].DurationSec, 6);   // G00 at the machine's G00Feed

        // half way through the feed move the position is half way
        double t = sim.SimBlocks[0].TotalSec + 5.0;
        // Block 0 ends at its TotalSec, and the 10 s feed move starts there, so 5 s later is its
        // midpoint.
        Assert.True(sim.CalcCurrentFromTotalSec(t, out bool overflow));
        Assert.False(overflow);
        Assert.Equal(1, sim.Current.ExecGCodeLine);
        Assert.Equal(50, sim.Current.CurrentPos.Pos[0], 6);
        // Z keeps the 40 set by the first block, since the feed move only changes X.
        Assert.Equal(40, sim.Current.CurrentPos.Pos[2], 6);

        Assert.Equal(sim.SimBlocks.Last().TotalSec, sim.GetTotalDurationSec(), 6);
        // A time past the end still returns true but sets overflow, and the position stays at the
        // final block's end.
        Assert.True(sim.CalcCurrentFromTotalSec(sim.GetTotalDurationSec() + 1, out overflow));
        Assert.True(overflow);
        Assert.Equal(100, sim.Current.CurrentPos.Pos[2], 6);
    }

    [Fact]
    public void MotionAndFeedAreModal()
    {
        var sim = Run(Machine(), "G90 G01 X10 Y10 F1200", "X25", "Y-20", "G90 X5");
        Assert.Equal(new[] { 25.0, 10.0 }, sim.SimBlocks[1].ToPos.Pos.Take(2));
        Assert.Equal(new[] { 25.0, -20.0 }, sim.SimBlocks[2].ToPos.Pos.Take(2));
        // X10 to X25 is 15 mm at the modal F1200, which takes 0.75 s.
        Assert.Equal(15.0 / 1200 * 60, sim.SimBlocks[1].DurationSec, 6);   // G01 and F stay modal
        Assert.Equal(1, sim.SimBlocks[2].G_Move);
        Assert.Equal(5, sim.SimBlocks[3].ToPos.Pos[0], 6);                  // a mode code beside the axes still moves
    }

    [Fact]
    public void DwellTakesXInSecondsOrPInMilliseconds()
    {
        // A dwell has its own time and does not move: G04 X1.5 lasts 1.5 s, and P2500 is read as
        // milliseconds, so it lasts 2.5 s.
        var sim = Run(Machine(), "G90 G01 X20 F600", "G04 X1.5", "G04 P2500");
        Assert.Equal(1.5, sim.SimBlocks[1].DurationSec, 6);
        Assert.Equal(2.5, sim.SimBlocks[2].DurationSec, 6);                 // not the X of the move before
        Assert.Equal(20, sim.SimBlocks[2].ToPos.Pos[0], 6);
    }

    [Fact]
    public void ArcsStayModalAndAFullCircleTakesItsCircumference()
    {
        var sim = Run(Machine(), "G90 G00 X10 Y0", "G02 X0 Y-10 I-10 J0 F600", "X-10 Y0 I0 J10", "G03 X-10 Y0 I10 J0");
        Assert.Equal(new[] { -10.0, 0.0 }, sim.SimBlocks[2].ToPos.Pos.Take(2));
        Assert.Equal(2, sim.SimBlocks[2].G_Move);
        // A quarter arc of radius 10 is 5π mm, so at 600 mm/min it takes π/2 s.
        Assert.Equal(5 * Math.PI / 600 * 60, sim.SimBlocks[2].DurationSec, 6);     // quarter of r10
        Assert.Equal(20 * Math.PI / 600 * 60, sim.SimBlocks[3].DurationSec, 6);    // end = start: the whole circle
    }

    [Fact]
    public void FeedMoveWithoutFeedIsAParseError()
    {
        // The G00 line needs no F, but the G01 on line index 1 has no feed yet and fails.
        var e = Assert.Throws<ESimParseError>(() => Run(Machine(), "G90 G00 X0", "G01 X10"));
        Assert.Equal(1, e.GLineIndex);
    }

    [Fact]
    public void SoftLimitOverStopsOrIsCollected()
    {
        var m = Machine();
        var e = Assert.Throws<ESimLimitOver>(() => Run(m, "G90 G00 X0", "G01 X600 F1000"));
        Assert.Equal(0, e.AxisIndex);
        Assert.Equal(1, e.GLineIndex);

        var sim = new SimGCode(m);
        // With continueOnLimitOver set, no exception is thrown. Both crossing axes are recorded: X
        // is above +500 and Y is below -500.
        sim.CreateSimBlocks(new List<string> { "G90 G00 X0", "G01 X600 Y-700 F1000" }, m, continueOnLimitOver: true);
        Assert.True(sim.HasLimitOver);
        Assert.Equal(new[] { 0, 1 }, sim.LimitOverAxes.OrderBy(a => a));

        m.SimBasic.LimitPlus = "500,500,500,";                             // the documented form ends with a comma
        Assert.Throws<ESimLimitOver>(() => Run(m, "G90 G00 X0", "G01 X600 F1000"));
    }

    [Fact]
    public void WorkOffsetAndToolLengthShiftTheMachinePosition()
    {
        var m = Machine();
        var table = m.WorkOffsetTable;
        // DetectSameOffsetCode gives the row index for an offset code, and SetOffset takes that
        // index, an axis index and a value.
        int std = table.DetectSameOffsetCode(WorkOffsetTable.StdCode);
        int g54 = table.DetectSameOffsetCode("G54");
        table.SetOffset(std, 0, 100);
        table.SetOffset(g54, 0, 20);
        table.SetOffset(g54, 2, -5);
        m.ToolHTable.SetOffset(1, 50);

        // G53 ignores the offsets, G54 adds the STD and G54 offsets, and G43 H1 adds tool length
        // 50 to Z.
        var sim = Run(m, "G90 G53 G00 X10 Z0", "G54 G00 X10 Z0", "G43 H1 G00 Z0");
        Assert.Equal(10, sim.SimBlocks[0].ToPos.Pos[0], 6);                 // G53: machine coordinates
        Assert.Equal(10 + 100 + 20, sim.SimBlocks[1].ToPos.Pos[0], 6);      // *STD + G54
        Assert.Equal(-5, sim.SimBlocks[1].ToPos.Pos[2], 6);
        Assert.Equal(-5 + 50, sim.SimBlocks[2].ToPos.Pos[2], 6);            // tool length H1
    }

    [Fact]
    public void ToolChangeRunsTheAtcTaskAndSelectsTheTool()
    {
        var m = Machine();
        m.SimBasic.ATCCode = "M06 T";
        m.TaskDefs.Add(new TaskDef_M06_ArmStyleATC());
        var sim = Run(m, "G90 G00 X0 Y0 Z50", "T2 M06", "G01 X10 F600");

        Assert.NotEmpty(sim.Tasks);                                         // arm / slide tasks of the ATC
        var atcBlocks = sim.SimBlocks.Where(b => b.GLineIndex == 1).ToList();
        Assert.True(atcBlocks.Count > 1);                                   // inserted ATC motion blocks
        // The program also holds non-ATC blocks, so its total time is more than the ATC blocks'
        // sum.
        Assert.True(sim.SimBlocks.Last().TotalSec > atcBlocks.Sum(b => b.DurationSec));
        Assert.True(sim.CalcCurrentFromTotalSec(sim.GetTotalDurationSec(), out _));
        // Playing back to the end applies T2 M06 and selects tool 2.
        Assert.Equal(2, sim.CurrentToolNo);
    }
}
