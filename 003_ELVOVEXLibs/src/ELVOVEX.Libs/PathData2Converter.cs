/*
 * Maps between the flat legacy PathData record and the grouped PathData2 record, field by field
 * and in both directions. FromLegacy creates a PathData2 and writes each legacy value into the
 * matching sub-group. ToLegacy builds a PathData with a single object initializer that reads the
 * groups back. Several names differ between the two shapes, for example
 * LinkIfPossible/LinkBottomIfPossible, LinkSameXYZLayers/LinkSameXYLayer and
 * PVArcDensity/ArcDensityPV, so any new field must be mapped by hand in both methods. Some values
 * have no counterpart in one direction; the lines concerned say which.
 */
namespace ELVOVEX.Libs;

/// <summary>
/// 旧形式 PathData と PathData2 の相互変換。
/// </summary>
public static class PathData2Converter
{
    /// <summary>旧形式 PathData から PathData2 を作成します。</summary>
    public static PathData2 FromLegacy(PathData src)
    {
        // Only Name and Method go through the initializer; everything else is written into the
        // sub-groups afterwards, so a new PathData2 must already hold non-null groups or these
        // assignments throw.
        var dst = new PathData2 { Name = src.Name, Method = src.Method };

        // 共通
        dst.PathCommon.PathPrec = src.PathPrec;
        dst.PathCommon.RapidFeed = src.RapidFeed;
        dst.PathCommon.StartCode = src.StartCode;
        dst.PathCommon.EndCode = src.EndCode;
        dst.PathCommon.OmitCodeOnSamePath = src.OmitCodeOnSamePath;
        dst.PathCommon.PathStartCode = src.PathStartCode;
        dst.PathCommon.PathEndCode = src.PathEndCode;

        // Z 制御
        dst.ZLayer.ZStartCode = src.ZStartCode;
        // The Z codes, heights and rapid planes map one to one, but ZLayer.ZEndPick is set neither
        // here nor in ToLegacy.
        dst.ZLayer.ZEndCode = src.ZEndCode;
        dst.ZLayer.ZStart = src.ZStart;
        dst.ZLayer.ZStartPick = src.ZStartPick;
        dst.ZLayer.ZStep = src.ZStep;
        dst.ZLayer.ZEnd = src.ZEnd;
        dst.ZLayer.ZApr = src.ZApr;
        dst.ZLayer.ZRtr = src.ZRtr;
        dst.ZLayer.ZOuterRapid = src.ZOuterRapid;
        dst.ZLayer.ZInnerRapid = src.ZInnerRapid;

        // R 方向オフセット
        dst.ROffset.ROffsetStart = src.ROffsetStart;
        dst.ROffset.ROffsetStep = src.ROffsetStep;
        dst.ROffset.ROffsetEnd = src.ROffsetEnd;
        // The one legacy LinkIfPossible flag feeds both ROffset.LinkBottomIfPossible here and
        // PocketRough.LinkBottomIfPossible below, so after FromLegacy the two flags are always
        // equal.
        dst.ROffset.LinkBottomIfPossible = src.LinkIfPossible;

        // ポケット荒取り
        dst.PocketRough.PocketOffsetStep = src.ROffsetStep;
        // PocketOffsetStep, set just above, is seeded from the legacy ROffsetStep. ToLegacy fills
        // the legacy step only from ROffset.ROffsetStep, so PocketOffsetStep is not carried back.
        dst.PocketRough.PocketOuterGap = src.PocketOuterGap;
        dst.PocketRough.PocketInnerGap = src.PocketInnerGap;
        dst.PocketRough.MaxPocketStepCount = src.MaxPocketStepCount;
        dst.PocketRough.OuterStockMode = src.OuterStockMode;
        dst.PocketRough.ZStockArea = src.ZStockArea;
        dst.PocketRough.ZScanPitch = src.ZScanPitch;
        // The legacy LinkSameXYZLayers and LinkSameXYLayer are the same flag under different
        // names, mapped this way in both directions.
        dst.PocketRough.LinkSameXYLayer = src.LinkSameXYZLayers;
        dst.PocketRough.ApprRampDeg = src.ApprRampDeg;
        dst.PocketRough.FinishAllowance = src.FinishAllowance;
        dst.PocketRough.LinkBottomIfPossible = src.LinkIfPossible;

        // ドリル
        dst.Drill.HelicalRetractTurns = src.HelicalRetractTurns;

        // 工具位置・導入/退却アーク
        dst.ToolLoc.ToolLoc = src.ToolLoc;
        // The ToolLoc assignment above stores a value whose type has its own ToolLoc member
        // (ToLegacy sets one) into a ToolLocation, so it relies on an implicit conversion such as
        // the one ToolLocGroup declares. The arc values come from the flat legacy fields, not from
        // that object.
        dst.ToolLoc.LeadArc.ArcA_Coef = src.ArcA_Coef;
        dst.ToolLoc.LeadArc.LeadArcRadius = src.PVLeadArcRadius;
        dst.ToolLoc.LeadArc.LeadArcAngleDeg = src.PVLeadArcAngleDeg;
        dst.ToolLoc.LeadArc.IsArcFollowPV = src.IsArcFollowPV;
        dst.ToolLoc.LeadArc.ArcDensityPV = src.PVArcDensity;

        // 工具軸
        dst.Axis.MaxNormalDeviationDeg = src.MaxNormalDeviationDeg;
        dst.Axis.AutoReverseToolAxis = src.AutoReverseToolAxis;
        dst.Axis.NormalBlendLength = src.NormalBlendLength;
        dst.Axis.BlendFeedPercent = src.BlendFeedPercent;
        dst.Axis.TransitionFeedPercent = src.TransitionFeedPercent;
        dst.Axis.IsPVLineReverseReturn = src.IsPVLineReverseReturn;

        // 座標系
        dst.WorkSystem.CNCWorkSystem = src.CNCWorkSystem;
        // The coordinate-system names are copied as stored; trimming and the blank-means-world
        // display rule happen only in WorkSystemGroup's computed properties.
        dst.WorkSystem.OffsetPlaneName = src.OffsetPlaneName;
        dst.WorkSystem.IndexedPlaneName = src.IndexedPlaneName;

        return dst;
    }

    /// <summary>PathData2 から旧形式 PathData を作成します。</summary>
    public static PathData ToLegacy(PathData2 src)
    {
        // ToolLoc = { ToolLoc = ... } is a nested initializer: it sets ToolLoc on the object the
        // new PathData already holds instead of assigning a new one, so PathData must create that
        // object itself. LinkIfPossible is read from the pocket group only, and
        // ROffset.LinkBottomIfPossible is not read.
        var dst = new PathData
        {
            Name = src.Name,
            PathPrec = src.PathCommon.PathPrec,
            Method = src.Method,
            RapidFeed = src.PathCommon.RapidFeed,
            StartCode = src.PathCommon.StartCode,
            EndCode = src.PathCommon.EndCode,
            OmitCodeOnSamePath = src.PathCommon.OmitCodeOnSamePath,
            PathStartCode = src.PathCommon.PathStartCode,
            PathEndCode = src.PathCommon.PathEndCode,

            ZStartCode = src.ZLayer.ZStartCode,
            ZEndCode = src.ZLayer.ZEndCode,
            ZStart = src.ZLayer.ZStart,
            ZStartPick = src.ZLayer.ZStartPick,
            ZStep = src.ZLayer.ZStep,
            ZEnd = src.ZLayer.ZEnd,
            ZApr = src.ZLayer.ZApr,
            ZRtr = src.ZLayer.ZRtr,
            ZOuterRapid = src.ZLayer.ZOuterRapid,
            ZInnerRapid = src.ZLayer.ZInnerRapid,

            ROffsetStart = src.ROffset.ROffsetStart,
            ROffsetStep = src.ROffset.ROffsetStep,
            ROffsetEnd = src.ROffset.ROffsetEnd,

            PocketOuterGap = src.PocketRough.PocketOuterGap,
            PocketInnerGap = src.PocketRough.PocketInnerGap,
            MaxPocketStepCount = src.PocketRough.MaxPocketStepCount,
            OuterStockMode = src.PocketRough.OuterStockMode,
            ZStockArea = src.PocketRough.ZStockArea,
            ZScanPitch = src.PocketRough.ZScanPitch,
            LinkSameXYZLayers = src.PocketRough.LinkSameXYLayer,
            ApprRampDeg = src.PocketRough.ApprRampDeg,
            FinishAllowance = src.PocketRough.FinishAllowance,
            LinkIfPossible = src.PocketRough.LinkBottomIfPossible,

            HelicalRetractTurns = src.Drill.HelicalRetractTurns,

            ToolLoc = { ToolLoc = src.ToolLoc.ToolLoc },
            ArcA_Coef = src.ToolLoc.LeadArc.ArcA_Coef,
            PVLeadArcRadius = src.ToolLoc.LeadArc.LeadArcRadius,
            PVLeadArcAngleDeg = src.ToolLoc.LeadArc.LeadArcAngleDeg,
            IsArcFollowPV = src.ToolLoc.LeadArc.IsArcFollowPV,
            PVArcDensity = src.ToolLoc.LeadArc.ArcDensityPV,

            MaxNormalDeviationDeg = src.Axis.MaxNormalDeviationDeg,
            AutoReverseToolAxis = src.Axis.AutoReverseToolAxis,
            NormalBlendLength = src.Axis.NormalBlendLength,
            BlendFeedPercent = src.Axis.BlendFeedPercent,
            TransitionFeedPercent = src.Axis.TransitionFeedPercent,
            IsPVLineReverseReturn = src.Axis.IsPVLineReverseReturn,

            CNCWorkSystem = src.WorkSystem.CNCWorkSystem,
            OffsetPlaneName = src.WorkSystem.OffsetPlaneName,
            IndexedPlaneName = src.WorkSystem.IndexedPlaneName
        };
        return dst;
    }
}
