/*
 * Gives the grouped MachineData2 its old flat property names. Each property reads and writes
 * straight through to a group member of the base (PostCode, AxisConfig, RoboInstall, Rotary,
 * Preci, GCodeOutput, SimBasic), with no checks or conversion except for CodeType. Because these
 * properties are XmlIgnore, serializing a MachineData writes the groups rather than the flat
 * names. A MachineData can therefore sit in a MachineData2 list and be edited there while legacy
 * code keeps using the flat names on the same object. MachineDataList loads and saves such items
 * through NamedDataList.
 */
using System.Xml.Serialization;
using Rhino.Geometry;

namespace ELVOVEX.Libs;

/// <summary>
/// 旧形式（フラット）の機械情報。MachineData2 そのものに旧名のプロパティを載せたもので、値は MachineData2 の各グループに持つ
/// （XML にはグループだけを保存）。対応は MachineData2Converter のとおり。AxisCount だけは旧形式で設定可能な独自の値。
/// </summary>
public class MachineData : MachineData2
{
    /// <summary>シミュレーションの軸数（旧形式では設定可能、既定 9）。</summary>
    public new int AxisCount { get; set; } = 9;

    // ポストコード（CodeType は旧文字列値 "GCODE" / "TcpPoseCSV"）
    [XmlIgnore] public string CodeType { get => PostCode.CodeType.ToLegacyString(); set => PostCode.CodeType = PostCodeTypeExtensions.FromLegacyString(value); }
    /// <summary>
    /// Setting a code property writes into the PostCode group, so the change is visible through
    /// both the flat name and the group.
    /// </summary>
    [XmlIgnore] public string StartCode { get => PostCode.StartCode; set => PostCode.StartCode = value; }
    [XmlIgnore] public string EndCode { get => PostCode.EndCode; set => PostCode.EndCode = value; }
    [XmlIgnore] public string SaveFileName { get => PostCode.SaveFileName; set => PostCode.SaveFileName = value; }
    [XmlIgnore] public string ExecFileName { get => PostCode.ExecFileName; set => PostCode.ExecFileName = value; }

    // 機械構成
    [XmlIgnore] public MachineAxis MachineAxis { get => AxisConfig.MachineAxis; set => AxisConfig.MachineAxis = value; }
    /// <summary>
    /// The three inversion flags live in AxisConfig; the AxisMath Forward methods take such flags
    /// as their invA/invB/invC arguments.
    /// </summary>
    [XmlIgnore] public bool InvAxisA { get => AxisConfig.InvAxisA; set => AxisConfig.InvAxisA = value; }
    [XmlIgnore] public bool InvAxisB { get => AxisConfig.InvAxisB; set => AxisConfig.InvAxisB = value; }
    [XmlIgnore] public bool InvAxisC { get => AxisConfig.InvAxisC; set => AxisConfig.InvAxisC = value; }

    // ロボ設置寸法
    [XmlIgnore] public Point3d Robo6AxInstallOrigin { get => RoboInstall.Robo6AxInstallOrigin; set => RoboInstall.Robo6AxInstallOrigin = value; }
    /// <summary>
    /// Assigning replaces the group's stored vector; the property holds no value of its own.
    /// </summary>
    [XmlIgnore] public Vector3d Robo6AxInstallXDir { get => RoboInstall.Robo6AxInstallXDir; set => RoboInstall.Robo6AxInstallXDir = value; }
    [XmlIgnore] public Vector3d Robo6AxInstallZDir { get => RoboInstall.Robo6AxInstallZDir; set => RoboInstall.Robo6AxInstallZDir = value; }
    /// <summary>
    /// Arrays pass through by reference, so changing an element of the returned array changes what
    /// the RoboInstall group holds.
    /// </summary>
    [XmlIgnore] public Point3d[] Robo6AxURDFJointCenter { get => RoboInstall.Robo6AxURDFJointCenter; set => RoboInstall.Robo6AxURDFJointCenter = value; }
    [XmlIgnore] public Vector3d[] Robo6AxURDFJointDir { get => RoboInstall.Robo6AxURDFJointDir; set => RoboInstall.Robo6AxURDFJointDir = value; }
    /// <summary>
    /// The MachineTcp values are read from and written to RoboInstall as well, next to the robot
    /// installation values.
    /// </summary>
    [XmlIgnore] public Point3d MachineTcpOrigin { get => RoboInstall.MachineTcpOrigin; set => RoboInstall.MachineTcpOrigin = value; }
    [XmlIgnore] public Vector3d MachineTcpXDir { get => RoboInstall.MachineTcpXDir; set => RoboInstall.MachineTcpXDir = value; }
    [XmlIgnore] public Vector3d MachineTcpZDir { get => RoboInstall.MachineTcpZDir; set => RoboInstall.MachineTcpZDir = value; }

    // 回転工具機軸共通
    [XmlIgnore] public bool ToolTipControl { get => Rotary.ToolTipControl; set => Rotary.ToolTipControl = value; }
    /// <summary>
    /// Stored as an int in the Rotary group; no range check is made here.
    /// </summary>
    [XmlIgnore] public int ToolTipControl_MaxFeed { get => Rotary.ToolTipControl_MaxFeed; set => Rotary.ToolTipControl_MaxFeed = value; }
    /// <summary>
    /// Parameter objects are handed over as they are, so editing members of the returned object
    /// changes the Rotary group's data.
    /// </summary>
    [XmlIgnore] public ToolRetractParams RetractParams { get => Rotary.RetractParams; set => Rotary.RetractParams = value; }
    [XmlIgnore] public SubDivideParams SubDivideParams { get => Rotary.SubDivideParams; set => Rotary.SubDivideParams = value; }
    [XmlIgnore] public bool FixFirstAnyC { get => Rotary.FixFirstAnyC; set => Rotary.FixFirstAnyC = value; }

    // 精度
    [XmlIgnore] public double ArcPrec { get => Preci.ArcPrec; set => Preci.ArcPrec = value; }
    /// <summary>
    /// ArcSlowdown is kept in the Preci group alongside ArcPrec.
    /// </summary>
    [XmlIgnore] public ArcSlowdownParams ArcSlowdown { get => Preci.ArcSlowdown; set => Preci.ArcSlowdown = value; }

    // G コード出力
    [XmlIgnore] public bool SemicolonToNewline { get => GCodeOutput.SemicolonToNewline; set => GCodeOutput.SemicolonToNewline = value; }
    /// <summary>
    /// The G-code output switches are kept in the GCodeOutput group.
    /// </summary>
    [XmlIgnore] public bool CanChangeWorkOffsetDuringRun { get => GCodeOutput.CanChangeWorkOffsetDuringRun; set => GCodeOutput.CanChangeWorkOffsetDuringRun = value; }
    [XmlIgnore] public GCodeCharSet OutputCharSet { get => GCodeOutput.OutputCharSet; set => GCodeOutput.OutputCharSet = value; }

    // シミュレーション基本設定
    [XmlIgnore] public bool AcceptUnknownCode { get => SimBasic.AcceptUnknownCode; set => SimBasic.AcceptUnknownCode = value; }
    /// <summary>
    /// The simulation settings from here down are strings stored in SimBasic and passed through
    /// without parsing.
    /// </summary>
    [XmlIgnore] public string ATCPos { get => SimBasic.ATCPos; set => SimBasic.ATCPos = value; }
    [XmlIgnore] public string ATCCode { get => SimBasic.ATCCode; set => SimBasic.ATCCode = value; }
    [XmlIgnore] public string APCCode { get => SimBasic.APCCode; set => SimBasic.APCCode = value; }
    [XmlIgnore] public string SimPreModalCode { get => SimBasic.SimPreModalCode; set => SimBasic.SimPreModalCode = value; }
    [XmlIgnore] public string SimFileName_Machine { get => SimBasic.SimFileName_Machine; set => SimBasic.SimFileName_Machine = value; }
    [XmlIgnore] public string SimFileName_Tool { get => SimBasic.SimFileName_Tool; set => SimBasic.SimFileName_Tool = value; }
    [XmlIgnore] public string SimTemplateFileName { get => SimBasic.SimTemplateFileName; set => SimBasic.SimTemplateFileName = value; }
    /// <summary>
    /// G00Feed is the one numeric value among the SimBasic pass-throughs.
    /// </summary>
    [XmlIgnore] public double G00Feed { get => SimBasic.G00Feed; set => SimBasic.G00Feed = value; }
    /// <summary>
    /// The position and limit values are plain strings, with no coordinate parsing here.
    /// </summary>
    [XmlIgnore] public string InitialPos { get => SimBasic.InitialPos; set => SimBasic.InitialPos = value; }
    [XmlIgnore] public string LimitPlus { get => SimBasic.LimitPlus; set => SimBasic.LimitPlus = value; }
    [XmlIgnore] public string LimitMinus { get => SimBasic.LimitMinus; set => SimBasic.LimitMinus = value; }

    /// <summary>
    /// The cast succeeds only if the base copy keeps the runtime type MachineData; otherwise it
    /// throws InvalidCastException.
    /// </summary>
    public new MachineData CreateCopy() => (MachineData)base.CreateCopy();
    /// <summary>
    /// The new instance is filled by InitDefault, so the default values come from the MachineData2
    /// set-up.
    /// </summary>
    public static new MachineData GetDefault() => InitDefault(new MachineData());
    /// <summary>
    /// Serializes the whole object, so the text shows the groups rather than the flat names.
    /// </summary>
    public override string ToString() => XmlHelper.SerializeToXmlString(this);
}

/// <summary>旧形式の機械リスト。ファイルが無ければ既定の機械 1 件で作る。</summary>
public class MachineDataList : NamedDataList<MachineData>
{
    /// <summary>
    /// Items are looked up and stored as current by this name, so two items with the same name
    /// resolve to the first one.
    /// </summary>
    protected override string NameOf(MachineData item) => item.Name;

    /// <summary>
    /// A missing file yields a list with one default machine that is also the current item.
    /// </summary>
    public static MachineDataList Load(string fileName) => LoadFile<MachineDataList>(fileName, MachineData.GetDefault);
}
