using ELVOVEX.Libs;
using System;
using System.Linq;
using System.Runtime.InteropServices;

/// <summary>
/// Raw P/Invoke declarations. Handles come back as plain IntPtr with no SafeHandle wrapper, so
/// nothing releases them on its own. The matching *_f function takes each handle kind and accepts
/// null.
/// </summary>
public static class CallNormalFFI
{
    /// <summary>
    /// The name includes a DLLCall subfolder written with a backslash. The native library has to be
    /// deployed under that folder name for the imports to resolve.
    /// </summary>
    const string DLL_NAME = @"DLLCall\cavalier_contours_ffi.dll";

    /// <summary>
    /// Every import uses Cdecl, and this must match how the native functions are exported, or the
    /// stack is unbalanced on return.
    /// </summary>
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_test_function();

    // error cases return CAVC_RC_NULL_PTR and set `*pline` to nullptr if pline output is not null
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_create([In]CavcVertex[] vertices, uint nVertices, byte isClosed, out IntPtr pline);

    // safe to call if `pline` is null (does nothing)
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern void cavc_pline_f(IntPtr pline);

    /// <summary>
    /// Counts and positions are uint, so C# int lengths need a cast and can never be negative here.
    /// </summary>
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_reserve(IntPtr pline, uint additional);

    // error cases return CAVC_RC_NULL_PTR and set `cloned` to nullptr if `cloned` output is not null
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_clone(IntPtr pline, out IntPtr cloned);

    // error cases return CAVC_RC_NULL_PTR and set isClosed to 0 an output pointer is not null
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_get_is_closed(IntPtr pline, out byte isClosed);

    /// <summary>
    /// Flags cross as byte (0 false, nonzero true) rather than bool, which by default marshals as a
    /// 4-byte value.
    /// </summary>
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_set_is_closed(IntPtr pline, byte isClosed);

    // error cases return CAVC_RC_NULL_PTR and set `count` to 0 if `count` output is not null
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_get_vertex_count(IntPtr pline, out uint count);

    // error cases return CAVC_RC_NULL_PTR and/or CAVC_RC_INSUFFICIENT_OUTPUT_SIZE
    // `*vertexData` is set to 0 entries if it's not null
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_get_vertex_data(IntPtr pline, [Out]CavcVertex[] vertexData);

    // error cases return is CAVC_RC_NULL_PTR and/or CAVC_RC_INSUFFICIENT_INPUT_SIZE
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_set_vertex_data(IntPtr pline, [In]CavcVertex[] vertexData, uint nVertices);

    // error cases return is CAVC_RC_NULL_PTR
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_clear(IntPtr pline);

    // error cases return is CAVC_RC_NULL_PTR
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_add(IntPtr pline, double x, double y, double bulge);

    // error cases return CAVC_RC_NULL_PTR and CAVC_RC_INVALID_POSITION (vertex is set to zeros)
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_get_vertex(IntPtr pline, uint position, out CavcVertex vertex);

    // error cases return is CAVC_RC_NULL_PTR and CAVC_RC_INVALID_POSITION
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_set_vertex(IntPtr pline, uint position, CavcVertex vertex);

    // error cases return is CAVC_RC_NULL_PTR and CAVC_RC_INVALID_POSITION
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_remove(IntPtr pline, uint position);

    // error cases return is CAVC_RC_NULL_PTR  and set result to 0
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_eval_path_length(IntPtr pline, out double pathLength);

    // safe to pass a null aabb index, returns CAVC_RC_NULL_PTR and sets area to 0 if area output is not null
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_eval_area(IntPtr pline, out double area);

    // error cases return is CAVC_RC_NULL_PTR and set result to 0
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_eval_wn(IntPtr pline, double x, double y, out int windingNumber);

    // error cases return is CAVC_RC_NULL_PTR
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_invert_direction(IntPtr pline);

    // error cases return is CAVC_RC_NULL_PTR
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_scale(IntPtr pline, double scaleFactor);

    // error cases return is CAVC_RC_NULL_PTR
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_translate(IntPtr pline, double xOffset, double yOffset);

    // error cases return is CAVC_RC_NULL_PTR, posEqualEps shouldn't be negative or NaN
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_remove_repeat_pos(IntPtr pline, double posEqualEps);

    // error cases return is CAVC_RC_NULL_PTR, posEqualEps shouldn't be negative or NaN
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_remove_redundant(IntPtr pline, double posEqualEps);

    // error cases return is CAVC_RC_NULL_PTR and set output arguments to 0
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_eval_extents(IntPtr pline, out double minX, out double minY, out double maxX, out double maxY);

    // error cases return is CAVC_RC_NULL_PTR and set `*result` to nullptr
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_parallel_offset(IntPtr pline, double offset, IntPtr options, out IntPtr result);

    // error cases return is CAVC_RC_NULL_PTR and set `*posPlines` and `*negPlines` to null if not null
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_boolean(IntPtr pline1, IntPtr pline2, uint operation, IntPtr options, out IntPtr posPlines, out IntPtr negPlines);

    // error cases return CAVC_RC_NULL_PTR and set `*aabbindex` to nullptr if not null
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_create_approx_aabbindex(IntPtr pline, out IntPtr aabbindex);

    // error cases return CAVC_RC_NULL_PTR and set `*aabbindex` to nullptr if not null
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_pline_create_aabbindex(IntPtr pline, out IntPtr aabbindex);

    // safe to call if `aabbindex` is null (does nothing)
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern void cavc_aabbindex_f(IntPtr aabbindex);

    // error cases return is CAVC_RC_NULL_PTR and set output values to 0
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_aabbindex_get_extents(IntPtr aabbindex, out double minX, out double minY, out double maxX, out double maxY);

    // safe to call if `list` is null (does nothing)
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern void cavc_plinelist_f(IntPtr plinelist);

    // error cases return is CAVC_RC_NULL_PTR and set count to 0
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_plinelist_get_count(IntPtr plinelist, out uint count);

    // error cases return is CAVC_RC_NULL_PTR, sets pline to null if pline is not null and CAVC_RC_INVALID_POSITION
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_plinelist_get_pline(IntPtr plinelist, uint position, out IntPtr pline);

    // error cases return is CAVC_RC_NULL_PTR, sets pline to null if pline is not null and CAVC_RC_INVALID_POSITION
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_plinelist_pop(IntPtr plinelist, out IntPtr pline);

    // error cases return is CAVC_RC_NULL_PTR, sets pline to null if pline is not null and CAVC_RC_INVALID_POSITION
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern int cavc_plinelist_take(IntPtr plinelist, uint position, out IntPtr pline);

}
/// <summary>
/// A C# struct lays out sequentially by default, so the field order must stay X then Y to match the
/// native point.
/// </summary>
public struct CavcPoint
{
  public double X;
  public double Y;
}

/// <summary>
/// Options for executing a parallel offset polyline operation.
/// </summary>
public struct CavcPlineParallelOffsetO
{
    /// <summary>
    /// Spatial index (optional/null) that can be passed to speed up calculations. This index must be created from the
    /// polyline however it may be moved (by using `cavc_pline_translate`) since it was created.
    /// </summary>
    public IntPtr AabbIndex;
    /// <summary>
    /// Epsilon used for determining if the distance between two positions are equal in value.
    /// </summary>
    public double PosEqualEps;
    /// <summary>
    /// Epsilon used when closing a slice that was created by performing operation that splits into a set of polylines when
    /// either a) the distance between slice endpoints is less than or equal to this epsilon or b) the endpoints are already
    /// perfectly joined (e.g. intersect at segment end points).
    /// </summary>
    public double SliceJoinEps;
    /// <summary>
    /// Offset magnitude epsilon used for determining if two offset circles/arcs are concentric.
    /// </summary>
    public double OffsetDistEps;
    /// <summary>
    /// If true then algorithm will try to detect self intersect artifacts and ensure they are not present in result. This
    /// causes the parallel offset operation to take more time to complete so should only be set to true if it will be required.
    /// </summary>
    public byte HandleSelfIntersects;
}

/// <summary>
/// Options for executing a boolean operation on two polylines.
/// </summary>
public struct CavcPlineBooleanO
{
    /// <summary>
    /// Spatial index (optional/null) that can be passed in for maximum boolean operation speed. This index must be created
    /// from the same polyline that is passed in for `pline1` argument.
    /// </summary>
    public IntPtr Pline1AabbIndex;
    /// <summary>
    /// Epsilon used for determining if the distance between two positions are equal in value.
    /// </summary>
    public double PosEqualEps;
}
namespace ELVOVEX.Libs
{
/// <summary>
/// 計算時の精度パラメータ
/// </summary>
public struct PrecisionParams
{
    /// <summary>位置</summary>
    public double Position;
    /// <summary>角度[度]</summary>
    public double AngleDeg;
    /// <summary>最小の長さ</summary>
    public double MinLength;
    /// <summary>最大の長さ</summary>
    public double MaxLength;
    /// <summary>同一と見なす距離</summary>
    public double PlanarDeviation;
}

/// <summary>
/// モーダルグループ
/// </summary>
public enum ModalGroup
{
    /// <summary>
    /// モーションモード
    /// </summary>
    Motion,
    /// <summary>
    /// 2Dの座標系平面
    /// </summary>
    Plane,
    /// <summary>
    /// 距離指定方法
    /// </summary>
    Distance,
    /// <summary>
    /// ワーク座標系
    /// </summary>
    WorkCoordSystem,
    /// <summary>
    /// 工具長補正
    /// </summary>
    ToolLengthComp,
    /// <summary>
    /// 工具径補正
    /// </summary>
    ToolRadiusComp,
    /// <summary>
    /// スピンドル回転
    /// </summary>
    Spindle,
    /// <summary>
    /// スピンドル速度
    /// </summary>
    SpindleSpeed,
    /// <summary>
    /// 工具番号
    /// </summary>
    ToolNumber,
    /// <summary>
    /// 送り速度
    /// </summary>
    Feed
}

/// <summary>
/// 線種類
/// </summary>
public enum PVLineType
{
    /// <summary>
    /// The values are explicit, and None is 0 and is the default.
    /// </summary>
    None            = 0,
    Model           = 1,
    ProcessFeed     = 2,
    ProcessRetract  = 3,
}

/// <summary>
/// GCodeの文字コード
/// </summary>
public enum GCodeCharSet
{
    /// <summary>
    /// 従来文字コード
    /// </summary>
    Classic,
    /// <summary>
    /// シフトジス
    /// </summary>
    ShiftJis,
    /// <summary>
    /// Utf-8
    /// </summary>
    Utf8
}

/// <summary>
///  底面に垂直な回転軸
/// </summary>
[Flags]
public enum MachineAxisAllowFlags
{
    /// <summary>
    /// Each real axis option is its own power of two so options combine, e.g. XYZA | XYZAC = 5.
    /// </summary>
    None    = 0,
    XYZA    = 1,
    XYZB    = 2,
    XYZAC   = 4,
    BF6Ax   = 8,
    /// <summary>
    /// XYZ and OneAxisMachine both equal None (0). A bitwise test against them always yields zero
    /// and HasFlag on them is always true, so XYZ is recognised only by the absence of other bits.
    /// </summary>
    XYZ     = None,     // XYZ は常に使用可（ビット無し）
    OneAxisMachine = XYZ,   // 初期ライセンス（LS0001）: XYZ 機のみ
    /// <summary>
    /// AX6BF is an alias sharing bit 8 with BF6Ax. Converting the value to a string may give either
    /// name.
    /// </summary>
    AX6BF   = BF6Ax,
}

/// <summary>
///  回転角制限
/// </summary>
public enum MachineAxis
{
    /// <summary>
    /// These values do not match MachineAxisAllowFlags: XYZB is 1 here but 2 there, and XYZA is 2
    /// here but 1 there. Casting between the two enums therefore gives the wrong axis.
    /// </summary>
    XYZ     = 0,
    XYZB    = 1,
    XYZA    = 2,
    XYZAC   = 3,
    BF6Ax   = 4,
    Robo6Ax     = 5,
    Robo6AxWork = 6,
    Robo6AxURDF = 7,
    /// <summary>
    /// None sits outside the sequential range as -1. default(MachineAxis) is XYZ (0), not None.
    /// </summary>
    None    = -1,
}

/// <summary>
/// 工具位置の種類
/// </summary>
public enum ToolLocation
{
    /// <summary>
    /// Unlike ArcPlane, these values are 0, 1 and 2, not 40, 41 and 42. The number in the name
    /// cannot be read from the value.
    /// </summary>
    Center_G40,
    Left_G41,
    Right_G42,
}

/// <summary>
/// 工具の形状
/// </summary>
public enum ToolShape
{
    /// <summary>
    /// Center is 0 and is what an unset ToolShape holds.
    /// </summary>
    Center,
    Straight,
    Ball,
    Buff
}

/// <summary>
/// 加工方法
/// </summary>
public enum ProcessMethod
{
    /// <summary>
    /// Values are implicit and the blank lines do not affect them, so SolidRough is 11. Inserting
    /// or reordering a member shifts every later value.
    /// </summary>
    DirectMultiCurves,
    OffsetDir,
    OffsetDirWithArc,
    Pocket,
    PointDrill,

    AxisSrfNormal,
    AxisSrfUV,
    AxisRefProject,

    AxisDrill,
    AxisXYNormal,
    AxisCurveNormal,
    SolidRough,
}

/// <summary>
/// 軸による加工平面
/// </summary>
public enum ArcPlane
{
    /// <summary>
    /// Only G17 is explicit. G18 and G19 follow as 18 and 19, so casting to int gives the G-code
    /// number.
    /// </summary>
    G17 = 17,
    G18,
    G19
}

/// <summary>
/// パスの状態
/// </summary>
public enum ToolPathState
{
    /// <summary>
    /// Normal is 0, so a default ToolPathState reads as Normal, not Broken.
    /// </summary>
    Normal, Broken
}


/// <summary>
/// Block情報
/// </summary>
public struct BlockNameGuid
{
    /// <summary>
    /// Blockの名前
    /// </summary>
    public string BlockName;

    /// <summary>
    /// Blockの識別子
    /// </summary>
    public Guid BlockGuid;

    /// <summary>
    /// Blockの番号
    /// </summary>
    public int BlockIndex;
}

}
