/*
 * Splits the tool settings into five groups (shape, dimensions, spindle and feeds, post codes,
 * robot TCP), each with CreateCopy for a fresh clone and CopyFrom to overwrite an existing
 * instance field by field. CopyFrom keeps the target object, so other holders of that group see
 * the new values, while CreateCopy gives a separate one. Two attributes and a resolver then
 * decide, per ToolShape, whether a property is shown and whether it is disabled in the GUI. The
 * resolver reads the attributes by reflection on every call and keeps no cache.
 */
using System;
using System.Reflection;
using Rhino.Geometry;

namespace ELVOVEX.Libs;

// ToolData2 のサブグループと、工具形状による GUI 表示判定。

/// <summary>工具形状。</summary>
[GuiTab(ToolGuiTabKeys.Basic)]
public class ToolShapeGroup
{
    public ToolShape ToolShape { get; set; } = ToolShape.Straight;

    public ToolShapeGroup CreateCopy() => (ToolShapeGroup)MemberwiseClone();
    public void CopyFrom(ToolShapeGroup src) => ToolShape = src.ToolShape;
}

/// <summary>工具寸法。</summary>
[GuiTab(ToolGuiTabKeys.Basic)]
public class ToolGeometryGroup
{
    /// <summary>工具径。</summary>
    public double Dia { get; set; }
    /// <summary>工具先端の Z 方向の追加位置。</summary>
    public double ZAddPos { get; set; }

    public ToolGeometryGroup CreateCopy() => (ToolGeometryGroup)MemberwiseClone();
    public void CopyFrom(ToolGeometryGroup src)
    {
        Dia = src.Dia;
        ZAddPos = src.ZAddPos;
    }
}

/// <summary>回転数・送り。</summary>
[GuiTab(ToolGuiTabKeys.Basic)]
public class ToolFeedGroup
{
    public double Spin { get; set; }
    /// <summary>切削送り。</summary>
    public double Feed { get; set; }
    /// <summary>Z 方向の送り。</summary>
    public double FeedZ { get; set; }
    public double AprZFeed { get; set; }
    public double AprXYFeed { get; set; }

    /// <summary>旧 ToolData.Feed（double）として読む呼び出し側のための変換（切削送り）。</summary>
    public static implicit operator double(ToolFeedGroup g) => g.Feed;

    public ToolFeedGroup CreateCopy() => (ToolFeedGroup)MemberwiseClone();
    public void CopyFrom(ToolFeedGroup src)
    {
        Spin = src.Spin;
        Feed = src.Feed;
        FeedZ = src.FeedZ;
        AprZFeed = src.AprZFeed;
        AprXYFeed = src.AprXYFeed;
    }
}

/// <summary>工具番号・補正番号・開始/停止コード。</summary>
[GuiTab(ToolGuiTabKeys.Basic)]
public class ToolPostCodeGroup
{
    public string ToolNo { get; set; } = "";
    /// <summary>工具径補正番号（D）。</summary>
    public string FixD { get; set; } = "";
    /// <summary>工具長補正番号（H）。</summary>
    public string FixH { get; set; } = "";
    public string StartCode { get; set; } = "";
    public string StopCode { get; set; } = "";

    public ToolPostCodeGroup CreateCopy() => (ToolPostCodeGroup)MemberwiseClone();
    public void CopyFrom(ToolPostCodeGroup src)
    {
        ToolNo = src.ToolNo;
        FixD = src.FixD;
        FixH = src.FixH;
        StartCode = src.StartCode;
        StopCode = src.StopCode;
    }
}

/// <summary>工具の TCP（ロボット用）。UseCustomTcp でなければ機械既定の TCP・接線基準の X 方向を使う。</summary>
[GuiTab(ToolGuiTabKeys.Basic)]
public class ToolTcpGroup
{
    public bool UseCustomTcp { get; set; }
    /// <summary>工具 X 方向の決め方。</summary>
    public TcpXMode TcpXMode { get; set; } = TcpXMode.Tangent;
    /// <summary>TcpXMode がワールド固定のときの X 方向。</summary>
    public Vector3d TcpXWorldDir { get; set; } = new Vector3d(1, 0, 0);
    /// <summary>フランジ基準の TCP 原点・X 方向・Z 方向。</summary>
    public Point3d TcpOrigin { get; set; } = new Point3d(0, 0, 0);
    public Vector3d TcpXDir { get; set; } = new Vector3d(1, 0, 0);
    public Vector3d TcpZDir { get; set; } = new Vector3d(0, 0, 1);

    /// <summary>
    /// MemberwiseClone gives an independent copy here because Point3d and Vector3d are RhinoCommon
    /// structs copied by value; the other groups hold only value types and immutable strings.
    /// </summary>
    public ToolTcpGroup CreateCopy() => (ToolTcpGroup)MemberwiseClone();
    public void CopyFrom(ToolTcpGroup src)
    {
        UseCustomTcp = src.UseCustomTcp;
        TcpXMode = src.TcpXMode;
        TcpXWorldDir = src.TcpXWorldDir;
        TcpOrigin = src.TcpOrigin;
        TcpXDir = src.TcpXDir;
        TcpZDir = src.TcpZDir;
    }
}

/// <summary>プロパティ（またはグループ）を使う工具形状。無印は全形状で使う。</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public sealed class UsedByToolShapeAttribute : Attribute
{
    public ToolShape[] Shapes { get; }
    /// <summary>
    /// Writing the attribute with no shapes leaves Shapes empty, which matches no shape, so the
    /// property is hidden for every shape; having no attribute at all has the opposite effect.
    /// </summary>
    public UsedByToolShapeAttribute(params ToolShape[] shapes) => Shapes = shapes;
}

/// <summary>指定の工具形状では無効となるプロパティ。</summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public sealed class DisabledForToolShapeAttribute : Attribute
{
    public ToolShape[] Shapes { get; }
    public DisabledForToolShapeAttribute(params ToolShape[] shapes) => Shapes = shapes;
}

/// <summary>ToolData2 のプロパティの工具形状別の表示・有効判定（プロパティの属性 → グループの属性の順）。</summary>
public static class ToolData2AttributeResolver
{
    /// <summary>
    /// A property-level attribute replaces the group class's attribute outright, it does not add to
    /// it. Example: group tagged with shapes A and B, property tagged with B only; asked for A, the
    /// property's list is used and the result is false. DeclaringType is the class that declares
    /// the property, so the group's tag applies only to properties declared in that group.
    /// </summary>
    public static bool IsUsedBy(PropertyInfo property, ToolShape shape)
    {
        if (property == null) throw new ArgumentNullException(nameof(property));
        var attr = property.GetCustomAttribute<UsedByToolShapeAttribute>()
                   ?? property.DeclaringType?.GetCustomAttribute<UsedByToolShapeAttribute>();
        // No attribute on either level means the property serves every shape.
        return attr == null || Array.IndexOf(attr.Shapes, shape) >= 0;
    }

    /// <summary>
    /// Only the property's own attribute counts here, with no fallback to the group class as in
    /// IsUsedBy; no attribute means enabled for all shapes.
    /// </summary>
    public static bool IsDisabledFor(PropertyInfo property, ToolShape shape)
    {
        if (property == null) throw new ArgumentNullException(nameof(property));
        var attr = property.GetCustomAttribute<DisabledForToolShapeAttribute>();
        return attr != null && Array.IndexOf(attr.Shapes, shape) >= 0;
    }
}
