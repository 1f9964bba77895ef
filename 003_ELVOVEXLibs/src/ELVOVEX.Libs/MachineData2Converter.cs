/*
 * Converts machine settings between the flat legacy MachineData and the grouped MachineData2,
 * field by field, in both directions. FromLegacy fills each group of a new MachineData2: PostCode,
 * AxisConfig, RoboInstall, Rotary, Preci, GCodeOutput and SimBasic. ToLegacy does the reverse in
 * one object initializer. Both then fill the tool, work offset and simulation tables through
 * CopyFrom. The code type crosses the boundary as the legacy string via PostCodeTypeExtensions.
 * The URDF joint arrays are cloned so the two objects never share an array instance.
 */
using System.Text.Json;
using Rhino.Geometry;

namespace ELVOVEX.Libs;

/// <summary>
/// MachineData ⇔ MachineData2 の相互変換。
/// 構造体フィールドは MemberwiseClone の浅いコピーになるため、Rhino.Geometry.Point3d[] / Vector3d[] は Clone で別配列に切り離す。
/// </summary>
public static class MachineData2Converter
{
    public static MachineData2 FromLegacy(MachineData src)
    {
        // The groups are written into directly rather than assigned, so this depends on
        // MachineData2 creating every group instance when it is constructed.
        var dst = new MachineData2 { Name = src.Name };

        // Matching is case-insensitive against "TcpPoseCSV". For example, "tcpposecsv" becomes
        // TcpPoseCSV, while null, empty or any other text becomes GCode. A legacy value that is
        // not recognised therefore comes back as "GCODE" after a round trip.
        dst.PostCode.CodeType = PostCodeTypeExtensions.FromLegacyString(src.CodeType);
        dst.PostCode.StartCode = src.StartCode;
        dst.PostCode.EndCode = src.EndCode;
        dst.PostCode.SaveFileName = src.SaveFileName;
        dst.PostCode.ExecFileName = src.ExecFileName;

        dst.AxisConfig.MachineAxis = src.MachineAxis;
        dst.AxisConfig.InvAxisA = src.InvAxisA;
        dst.AxisConfig.InvAxisB = src.InvAxisB;
        dst.AxisConfig.InvAxisC = src.InvAxisC;

        dst.RoboInstall.Robo6AxInstallOrigin = src.Robo6AxInstallOrigin;
        dst.RoboInstall.Robo6AxInstallXDir = src.Robo6AxInstallXDir;
        dst.RoboInstall.Robo6AxInstallZDir = src.Robo6AxInstallZDir;
        // Array.Clone makes a new array holding copies of the Point3d/Vector3d structs, so editing
        // one object's joints does not change the other's. A null source array throws here.
        dst.RoboInstall.Robo6AxURDFJointCenter = (Point3d[])src.Robo6AxURDFJointCenter.Clone();
        dst.RoboInstall.Robo6AxURDFJointDir = (Vector3d[])src.Robo6AxURDFJointDir.Clone();
        dst.RoboInstall.MachineTcpOrigin = src.MachineTcpOrigin;
        dst.RoboInstall.MachineTcpXDir = src.MachineTcpXDir;
        dst.RoboInstall.MachineTcpZDir = src.MachineTcpZDir;

        dst.Rotary.ToolTipControl = src.ToolTipControl;
        dst.Rotary.ToolTipControl_MaxFeed = src.ToolTipControl_MaxFeed;
        dst.Rotary.RetractParams = src.RetractParams;
        dst.Rotary.SubDivideParams = src.SubDivideParams;
        dst.Rotary.FixFirstAnyC = src.FixFirstAnyC;

        dst.Preci.ArcPrec = src.ArcPrec;
        dst.Preci.ArcSlowdown = src.ArcSlowdown;

        dst.GCodeOutput.SemicolonToNewline = src.SemicolonToNewline;
        dst.GCodeOutput.CanChangeWorkOffsetDuringRun = src.CanChangeWorkOffsetDuringRun;
        dst.GCodeOutput.OutputCharSet = src.OutputCharSet;

        dst.SimBasic.AcceptUnknownCode = src.AcceptUnknownCode;
        dst.SimBasic.ATCPos = src.ATCPos;
        dst.SimBasic.ATCCode = src.ATCCode;
        dst.SimBasic.APCCode = src.APCCode;
        dst.SimBasic.SimPreModalCode = src.SimPreModalCode;
        dst.SimBasic.SimFileName_Machine = src.SimFileName_Machine;
        dst.SimBasic.SimFileName_Tool = src.SimFileName_Tool;
        dst.SimBasic.SimTemplateFileName = src.SimTemplateFileName;
        dst.SimBasic.G00Feed = src.G00Feed;
        dst.SimBasic.InitialPos = src.InitialPos;
        dst.SimBasic.LimitPlus = src.LimitPlus;
        dst.SimBasic.LimitMinus = src.LimitMinus;

        // The tables are filled into dst's own table instances instead of taking the source table
        // objects, so the legacy and new data keep separate tables.
        dst.ToolHTable.CopyFrom(src.ToolHTable);
        dst.WorkOffsetTable.CopyFrom(src.WorkOffsetTable);
        dst.SimTable.CopyFrom(src.SimTable);

        return dst;
    }

    /// <summary>
    /// MachineData2 から MachineData を生成する（再構築）。
    /// baseData は等価性・往復テストで AxisCount / Duration を保持するため渡してほしい。
    /// 変換安全のため Rhino 配列は Clone する。
    /// </summary>
    public static MachineData ToLegacy(MachineData2 src, MachineData? baseData = null)
    {
        // MachineData2 has no AxisCount or Duration. Without baseData these fall back to 9 and a
        // fresh MachineDuration, so a round trip only keeps them when the original MachineData is
        // passed in.
        var dst = new MachineData
        {
            Name = src.Name,

            CodeType = src.PostCode.CodeType.ToLegacyString(),
            StartCode = src.PostCode.StartCode,
            EndCode = src.PostCode.EndCode,
            SaveFileName = src.PostCode.SaveFileName,
            ExecFileName = src.PostCode.ExecFileName,

            MachineAxis = src.AxisConfig.MachineAxis,
            InvAxisA = src.AxisConfig.InvAxisA,
            InvAxisB = src.AxisConfig.InvAxisB,
            InvAxisC = src.AxisConfig.InvAxisC,

            Robo6AxInstallOrigin = src.RoboInstall.Robo6AxInstallOrigin,
            Robo6AxInstallXDir = src.RoboInstall.Robo6AxInstallXDir,
            Robo6AxInstallZDir = src.RoboInstall.Robo6AxInstallZDir,
            Robo6AxURDFJointCenter = (Point3d[])src.RoboInstall.Robo6AxURDFJointCenter.Clone(),
            Robo6AxURDFJointDir = (Vector3d[])src.RoboInstall.Robo6AxURDFJointDir.Clone(),
            MachineTcpOrigin = src.RoboInstall.MachineTcpOrigin,
            MachineTcpXDir = src.RoboInstall.MachineTcpXDir,
            MachineTcpZDir = src.RoboInstall.MachineTcpZDir,

            ToolTipControl = src.Rotary.ToolTipControl,
            ToolTipControl_MaxFeed = src.Rotary.ToolTipControl_MaxFeed,
            RetractParams = src.Rotary.RetractParams,
            SubDivideParams = src.Rotary.SubDivideParams,
            FixFirstAnyC = src.Rotary.FixFirstAnyC,

            ArcPrec = src.Preci.ArcPrec,
            ArcSlowdown = src.Preci.ArcSlowdown,

            SemicolonToNewline = src.GCodeOutput.SemicolonToNewline,
            CanChangeWorkOffsetDuringRun = src.GCodeOutput.CanChangeWorkOffsetDuringRun,
            OutputCharSet = src.GCodeOutput.OutputCharSet,

            AcceptUnknownCode = src.SimBasic.AcceptUnknownCode,
            ATCPos = src.SimBasic.ATCPos,
            ATCCode = src.SimBasic.ATCCode,
            APCCode = src.SimBasic.APCCode,
            SimPreModalCode = src.SimBasic.SimPreModalCode,
            SimFileName_Machine = src.SimBasic.SimFileName_Machine,
            SimFileName_Tool = src.SimBasic.SimFileName_Tool,
            SimTemplateFileName = src.SimBasic.SimTemplateFileName,
            G00Feed = src.SimBasic.G00Feed,
            InitialPos = src.SimBasic.InitialPos,
            LimitPlus = src.SimBasic.LimitPlus,
            LimitMinus = src.SimBasic.LimitMinus,

            // MachineData2 には NC 解析寄りのフィールドが無いため元から引き継ぐ。
            AxisCount = baseData?.AxisCount ?? 9,
            Duration = baseData?.Duration ?? new MachineDuration(),
        };

        // This runs after the initializer because the tables are filled in place on the new object
        // rather than assigned.
        dst.ToolHTable.CopyFrom(src.ToolHTable);
        dst.WorkOffsetTable.CopyFrom(src.WorkOffsetTable);
        dst.SimTable.CopyFrom(src.SimTable);

        return dst;
    }
}
