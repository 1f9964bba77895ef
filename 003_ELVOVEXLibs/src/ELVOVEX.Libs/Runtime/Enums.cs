/*
 * Declares the library's shared enumerations; none sets explicit values, so each member's number
 * follows its declaration order and reordering members changes their numeric values.
 */
namespace ELVOVEX.Libs;

public enum TcpXMode
{
    Tangent,
    LeadingTangent,
    FixedWorld,
}

public enum ToolXRefMode
{
    World,
    Tangent,
    FixedTangent,
    Fixed,
}

public enum NormalChangeRegion
{
    Static,
    Blend,
    Transition,
}

public enum PointInsertKind { NewPoints, SplitSegment }

public enum PocketOuterCurve { Wall, Stock }

public enum SimEngine { Rhino, SakiCncSim }

/// <summary>ポスト処理結果の種別</summary>
public enum PostCodeType
{
    GCode,            // G-code テキスト
    TcpPoseCSV,       // TCP 姿勢 CSV
}
