/*
 * Gives the grouped PathData2 its old flat property names. Each property reads and writes through
 * to a group of the base: PathCommon, ZLayer, ROffset, PocketRough, Drill, ToolLoc, Axis or
 * WorkSystem. Every property is XmlIgnore, so only the groups are serialized. Legacy code and the
 * grouped editor therefore change the same values on the same object. A few properties do more
 * than forward: ROffsetStep and LinkIfPossible write two groups, LinkIfPossible reads by Method,
 * and the display and effective plane names are read-only values computed by the group.
 */
using System.Xml.Serialization;

namespace ELVOVEX.Libs;

/// <summary>
/// 旧形式（フラット）の加工条件。PathData2 そのものに旧名のプロパティを載せたもので、値は PathData2 の各グループに持つ
/// （XML にはグループだけを保存）。対応は PathData2Converter のとおり。ToolLoc は PathData2.ToolLoc（ToolLocGroup）で、
/// ToolLocation として読むと工具位置。
/// </summary>
public class PathData : PathData2
{
    // 共通
    [XmlIgnore] public PrecisionParams PathPrec { get => PathCommon.PathPrec; set => PathCommon.PathPrec = value; }
    /// <summary>
    /// The common values are plain pass-throughs to PathCommon, with no range checks.
    /// </summary>
    [XmlIgnore] public double RapidFeed { get => PathCommon.RapidFeed; set => PathCommon.RapidFeed = value; }
    [XmlIgnore] public string StartCode { get => PathCommon.StartCode; set => PathCommon.StartCode = value; }
    [XmlIgnore] public string EndCode { get => PathCommon.EndCode; set => PathCommon.EndCode = value; }
    [XmlIgnore] public bool OmitCodeOnSamePath { get => PathCommon.OmitCodeOnSamePath; set => PathCommon.OmitCodeOnSamePath = value; }
    [XmlIgnore] public string PathStartCode { get => PathCommon.PathStartCode; set => PathCommon.PathStartCode = value; }
    [XmlIgnore] public string PathEndCode { get => PathCommon.PathEndCode; set => PathCommon.PathEndCode = value; }

    // Z 制御
    [XmlIgnore] public string ZStartCode { get => ZLayer.ZStartCode; set => ZLayer.ZStartCode = value; }
    [XmlIgnore] public string ZEndCode { get => ZLayer.ZEndCode; set => ZLayer.ZEndCode = value; }
    /// <summary>
    /// The Z values are stored unchecked; Cam_UI_Path2.ValidateData checks them, for example a
    /// negative ZStep, only for methods that use the Z layer group.
    /// </summary>
    [XmlIgnore] public double ZStart { get => ZLayer.ZStart; set => ZLayer.ZStart = value; }
    [XmlIgnore] public bool ZStartPick { get => ZLayer.ZStartPick; set => ZLayer.ZStartPick = value; }
    [XmlIgnore] public double ZStep { get => ZLayer.ZStep; set => ZLayer.ZStep = value; }
    [XmlIgnore] public double ZEnd { get => ZLayer.ZEnd; set => ZLayer.ZEnd = value; }
    [XmlIgnore] public double ZApr { get => ZLayer.ZApr; set => ZLayer.ZApr = value; }
    [XmlIgnore] public double ZRtr { get => ZLayer.ZRtr; set => ZLayer.ZRtr = value; }
    [XmlIgnore] public double ZOuterRapid { get => ZLayer.ZOuterRapid; set => ZLayer.ZOuterRapid = value; }
    [XmlIgnore] public double ZInnerRapid { get => ZLayer.ZInnerRapid; set => ZLayer.ZInnerRapid = value; }

    // R 方向オフセット（ROffsetStep はポケットの刻み幅も兼ねる）
    [XmlIgnore] public double ROffsetStart { get => ROffset.ROffsetStart; set => ROffset.ROffsetStart = value; }
    /// <summary>
    /// The chained assignment writes the same value to both groups: setting 2.5 gives ROffsetStep
    /// and PocketOffsetStep 2.5. The getter reads only ROffset, so a PocketOffsetStep changed
    /// through the group alone is not reflected here.
    /// </summary>
    [XmlIgnore] public double ROffsetStep { get => ROffset.ROffsetStep; set => ROffset.ROffsetStep = PocketRough.PocketOffsetStep = value; }
    [XmlIgnore] public double ROffsetEnd { get => ROffset.ROffsetEnd; set => ROffset.ROffsetEnd = value; }
    /// <summary>
    /// The tool diameter is handed to the ROffset group, which works out the step.
    /// </summary>
    public double ResolveROffsetStep(double toolDia) => ROffset.ResolveROffsetStep(toolDia);

    // ポケット荒取り
    [XmlIgnore] public double PocketOuterGap { get => PocketRough.PocketOuterGap; set => PocketRough.PocketOuterGap = value; }
    /// <summary>
    /// The pocket values are kept in PocketRough and forwarded without conversion.
    /// </summary>
    [XmlIgnore] public double PocketInnerGap { get => PocketRough.PocketInnerGap; set => PocketRough.PocketInnerGap = value; }
    [XmlIgnore] public int MaxPocketStepCount { get => PocketRough.MaxPocketStepCount; set => PocketRough.MaxPocketStepCount = value; }
    [XmlIgnore] public PocketOuterCurve OuterStockMode { get => PocketRough.OuterStockMode; set => PocketRough.OuterStockMode = value; }
    [XmlIgnore] public bool ZStockArea { get => PocketRough.ZStockArea; set => PocketRough.ZStockArea = value; }
    [XmlIgnore] public double ZScanPitch { get => PocketRough.ZScanPitch; set => PocketRough.ZScanPitch = value; }
    /// <summary>
    /// The legacy name maps to the group member LinkSameXYLayer.
    /// </summary>
    [XmlIgnore] public bool LinkSameXYZLayers { get => PocketRough.LinkSameXYLayer; set => PocketRough.LinkSameXYLayer = value; }
    [XmlIgnore] public double ApprRampDeg { get => PocketRough.ApprRampDeg; set => PocketRough.ApprRampDeg = value; }
    [XmlIgnore] public double FinishAllowance { get => PocketRough.FinishAllowance; set => PocketRough.FinishAllowance = value; }

    /// <summary>底をつなげて加工するか。ポケット系はポケット荒取り、その他は R オフセットの設定を読む（書込みは両方）。</summary>
    [XmlIgnore]
    public bool LinkIfPossible
    {
        // Pocket and SolidRough read PocketRough; any other Method reads ROffset.
        get => Method == ProcessMethod.Pocket || Method == ProcessMethod.SolidRough
            ? PocketRough.LinkBottomIfPossible : ROffset.LinkBottomIfPossible;
        // Writing both groups keeps the value the same when Method later switches, unless one
        // group is changed on its own.
        set => ROffset.LinkBottomIfPossible = PocketRough.LinkBottomIfPossible = value;
    }

    // ドリル
    [XmlIgnore] public int HelicalRetractTurns { get => Drill.HelicalRetractTurns; set => Drill.HelicalRetractTurns = value; }

    // 工具位置・導入/退却アーク
    [XmlIgnore] public bool EdgeUpcut => ToolLoc.EdgeUpcut;
    /// <summary>
    /// Read-only: whether a lead arc exists is decided inside the LeadArc settings.
    /// </summary>
    [XmlIgnore] public bool HasLeadArc => ToolLoc.LeadArc.HasLeadArc;
    [XmlIgnore] public double ArcA_Coef { get => ToolLoc.LeadArc.ArcA_Coef; set => ToolLoc.LeadArc.ArcA_Coef = value; }
    /// <summary>
    /// The PV-prefixed legacy names map to LeadArc members without the prefix; PVArcDensity maps to
    /// ArcDensityPV.
    /// </summary>
    [XmlIgnore] public double PVLeadArcRadius { get => ToolLoc.LeadArc.LeadArcRadius; set => ToolLoc.LeadArc.LeadArcRadius = value; }
    [XmlIgnore] public double PVLeadArcAngleDeg { get => ToolLoc.LeadArc.LeadArcAngleDeg; set => ToolLoc.LeadArc.LeadArcAngleDeg = value; }
    [XmlIgnore] public bool IsArcFollowPV { get => ToolLoc.LeadArc.IsArcFollowPV; set => ToolLoc.LeadArc.IsArcFollowPV = value; }
    /// <summary>
    /// The lead-arc values are stored in ToolLoc.LeadArc.
    /// </summary>
    [XmlIgnore] public double PVArcDensity { get => ToolLoc.LeadArc.ArcDensityPV; set => ToolLoc.LeadArc.ArcDensityPV = value; }

    // 工具軸
    [XmlIgnore] public double MaxNormalDeviationDeg { get => Axis.MaxNormalDeviationDeg; set => Axis.MaxNormalDeviationDeg = value; }
    /// <summary>
    /// The tool-axis values are forwarded to the Axis group, and the percentages are plain ints
    /// with no range check here.
    /// </summary>
    [XmlIgnore] public bool AutoReverseToolAxis { get => Axis.AutoReverseToolAxis; set => Axis.AutoReverseToolAxis = value; }
    [XmlIgnore] public double NormalBlendLength { get => Axis.NormalBlendLength; set => Axis.NormalBlendLength = value; }
    [XmlIgnore] public int BlendFeedPercent { get => Axis.BlendFeedPercent; set => Axis.BlendFeedPercent = value; }
    [XmlIgnore] public int TransitionFeedPercent { get => Axis.TransitionFeedPercent; set => Axis.TransitionFeedPercent = value; }
    [XmlIgnore] public bool IsPVLineReverseReturn { get => Axis.IsPVLineReverseReturn; set => Axis.IsPVLineReverseReturn = value; }

    // 座標系
    [XmlIgnore] public string CNCWorkSystem { get => WorkSystem.CNCWorkSystem; set => WorkSystem.CNCWorkSystem = value; }
    /// <summary>
    /// These two names are the ones that Cam_UI_Path2.ConfirmNamedPlanesExistOnClose looks up in
    /// the active document.
    /// </summary>
    [XmlIgnore] public string OffsetPlaneName { get => WorkSystem.OffsetPlaneName; set => WorkSystem.OffsetPlaneName = value; }
    [XmlIgnore] public string IndexedPlaneName { get => WorkSystem.IndexedPlaneName; set => WorkSystem.IndexedPlaneName = value; }
    /// <summary>
    /// The display and effective names have no setter; they are computed by WorkSystem from its
    /// stored names.
    /// </summary>
    [XmlIgnore] public string OffsetPlaneDisplayName => WorkSystem.OffsetPlaneDisplayName;
    [XmlIgnore] public string EffectiveIndexedPlaneName => WorkSystem.EffectiveIndexedPlaneName;
    [XmlIgnore] public string EffectiveIndexedPlaneDisplayName => WorkSystem.EffectiveIndexedPlaneDisplayName;

    /// <summary>
    /// The cast succeeds only if the base copy keeps the runtime type PathData; otherwise it throws
    /// InvalidCastException.
    /// </summary>
    public new PathData CreateCopy() => (PathData)base.CreateCopy();
    /// <summary>
    /// The default values come from InitDefault, applied to a new PathData.
    /// </summary>
    public static new PathData GetDefault() => InitDefault(new PathData());
    /// <summary>
    /// The XML shows only the groups, since every flat property here is ignored by the serializer.
    /// </summary>
    public override string ToString() => XmlHelper.SerializeToXmlString(this);
}

/// <summary>旧形式の加工条件リスト。ファイルが無ければ既定の加工条件 1 件で作る。</summary>
public class PathDataList : NamedDataList<PathData>
{
    /// <summary>
    /// The name is used for current-item lookup, so the first item wins when names repeat.
    /// </summary>
    protected override string NameOf(PathData item) => item.Name;

    /// <summary>
    /// A missing file yields a single default PathData set as the current item.
    /// </summary>
    public static PathDataList Load(string fileName) => LoadFile<PathDataList>(fileName, PathData.GetDefault);
}
