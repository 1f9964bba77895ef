/*
 * Round-trips CAM property data through its file formats and checks the model's own rules. Sample
 * builds two machines with the second made current, one tool and one pocket path. AssertSame
 * checks each saved value, including values reachable under two names: a flat property and one
 * inside a group. The remaining tests cover Z-layer stepping and its checks, and parsing of
 * tool-change code specs.
 */
using ELVOVEX.Libs;

namespace IxneRa.Tests;

/// <summary>Machine, tool and path data saved and loaded back through CamPropertyData, and the rules the model rests on.</summary>
public class CamPropertyDataTests
{
    static CamPropertyData Sample()
    {
        var data = new CamPropertyData();
        var m = MachineData.GetDefault();
        m.Name = "Mill5";
        m.MachineAxis = MachineAxis.XYZAC;
        m.StartCode = "G21;\r\nG90;";
        m.LimitPlus = "500,400,300";
        // DetectSameOffsetCode turns G55 into its offset-system index; the same lookup is used
        // when the value is read back.
        m.WorkOffsetTable.SetOffset(m.WorkOffsetTable.DetectSameOffsetCode("G55"), 1, -12.5);
        m.ToolHTable.SetOffset(3, 88.25);
        var m2 = MachineData.GetDefault();
        m2.Name = "Lathe";
        m2.MachineAxis = MachineAxis.XYZ;
        data.Machines.Items.AddRange(new[] { m, m2 });
        // The current item is the second machine, so reloading must keep that selection and not
        // fall back to the first.
        data.Machines.SetCurrentItem(m2);

        var t = ToolData.GetDefault();
        t.Name = "Flat6";
        t.Dia = 6;
        t.Spin = 12000;
        t.ToolNo = "7";
        data.Tools.Items.Add(t);

        var p = PathData.GetDefault();
        p.Name = "Pocket1";
        p.Method = ProcessMethod.Pocket;
        p.ZStart = 0; p.ZEnd = -10; p.ZStep = 3;
        p.ROffsetStep = 2.5;
        data.Paths.Items.Add(p);
        return data;
    }

    static void AssertSame(CamPropertyData back)
    {
        Assert.Equal(new[] { "Mill5", "Lathe" }, back.Machines.Items.Select(x => x.Name));
        Assert.Equal("Lathe", back.Machines.GetCurrentItem().Name);
        var m = back.Machines.Items[0];
        Assert.Equal(MachineAxis.XYZAC, m.MachineAxis);
        // MachineAxis and AxisConfig.MachineAxis read one stored value. LimitPlus, Dia, Spin,
        // ZStep and ROffsetStep are checked the same way below.
        Assert.Equal(MachineAxis.XYZAC, m.AxisConfig.MachineAxis);           // flat and grouped names are one value
        Assert.Equal("G21;\r\nG90;", m.StartCode);
        Assert.Equal("500,400,300", m.SimBasic.LimitPlus);
        Assert.Equal(-12.5, m.WorkOffsetTable.GetOffsetSystem(m.WorkOffsetTable.DetectSameOffsetCode("G55")).GetOffset(1));
        Assert.Equal(88.25, m.ToolHTable.GetOffset(3));
        var t = back.Tools.Items.Single();
        Assert.Equal(("Flat6", 6.0, 12000.0, "7"), (t.Name, t.Geometry.Dia, t.Feed.Spin, t.ToolNo));
        var p = back.Paths.Items.Single();
        Assert.Equal(ProcessMethod.Pocket, p.Method);
        Assert.Equal(3, p.ZLayer.ZStep);
        Assert.Equal(2.5, p.PocketRough.PocketOffsetStep);                    // ROffsetStep is the pocket step too
    }

    [Theory]
    [InlineData(".xml")]
    [InlineData(".zip")]
    public void SavedDataLoadsBackEqual(string ext)
    {
        // A GUID-based temp name gives each run its own file; the extension selects the .xml or
        // .zip format under test.
        string file = Path.Combine(Path.GetTempPath(), "camprop_" + Guid.NewGuid().ToString("N") + ext);
        try
        {
            Sample().SaveToXML(file);
            var back = CamPropertyData.LoadFromXML(file);
            AssertSame(back);
            // Loading sets FileName to the path the data came from.
            Assert.Equal(file, back.FileName);
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void ListFilesLoadBackAndMissingFileGivesTheDefault()
    {
        string dir = Path.Combine(Path.GetTempPath(), "camlist_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            var data = Sample();
            // Each list saves to and loads from its own file, independent of the other two.
            data.Machines.Save(Path.Combine(dir, "m.dat"));
            data.Paths.Save(Path.Combine(dir, "p.dat"));
            data.Tools.Save(Path.Combine(dir, "t.dat"));
            AssertSame(new CamPropertyData
            {
                Machines = MachineDataList.Load(Path.Combine(dir, "m.dat")),
                Tools = ToolDataList.Load(Path.Combine(dir, "t.dat")),
                Paths = PathDataList.Load(Path.Combine(dir, "p.dat")),
            });
            var missing = PathDataList.Load(Path.Combine(dir, "none.dat"));
            // A missing file yields a list with one item named "Default", not an error.
            Assert.Equal("Default", missing.Items.Single().Name);
        }
        finally { Directory.Delete(dir, true); }
    }

    [Fact]
    public void ZLayersStepDownToTheEndAndAreChecked()
    {
        var p = PathData.GetDefault();
        p.ZStart = 0; p.ZEnd = -10; p.ZStep = 3;
        Assert.Equal(5, p.GetZStepCount());
        // Layers step by 3 from 0 and the last is clamped to ZEnd: 0, −3, −6, −9, then −10 instead
        // of −12, so five layers.
        Assert.Equal(new[] { 0.0, -3, -6, -9, -10 }, Enumerable.Range(0, 5).Select(p.GetZAtStep));
        // The argument acts as a layer limit: five layers pass under 10 and fail under 1.
        Assert.True(p.CheckZValues(10));
        Assert.False(p.CheckZValues(1));                                     // too many layers
        p.ZStep = 0;
        Assert.Equal(1, p.GetZStepCount());
        // A step of 0 counts as one layer, yet the check refuses it because start and end differ.
        Assert.False(p.CheckZValues(10));                                    // no step but start != end
        p.ZStep = -1;
        Assert.False(p.CheckZValues(10));
    }

    [Fact]
    public void AtcCodeSpecMatchesToolChangeCodes()
    {
        var m06 = AtcCodeSpec.Parse("M06 T");
        // For "M06 T", M code 6 matches and the given tool number 3 comes back; M code 3 does not
        // match.
        Assert.True(m06.TryMatchToolChange(6, "3", 3, out int t));
        Assert.Equal(3, t);
        Assert.False(m06.TryMatchToolChange(3, "3", 3, out _));

        var m98 = AtcCodeSpec.Parse("M98 P9nnn");
        // With "9nnn" the word must begin with 9 and the nnn digits give the tool: "9012" gives
        // 12, "8012" is refused.
        Assert.True(m98.TryMatchToolChange(98, "9012", -1, out t));
        Assert.Equal(12, t);
        Assert.False(m98.TryMatchToolChange(98, "8012", -1, out _));         // other sub-program
    }
}
