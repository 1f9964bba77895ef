using System;

namespace ELVOVEX.Libs;

/// <summary>
/// PathData2 各プロパティの ProcessMethod 別利用可否を宣言する属性。
///
/// - UsedByAttribute: このプロパティはこの属性で挙げられた加工方法でのみ使用される
///                    また、グループクラスに付与された場合はそのグループ全体に適用
/// - DisabledForAttribute: このプロパティは カッコ内の加工方法では使わないプロパティ
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public sealed class UsedByAttribute : Attribute
{
    /// <summary>
    /// Methods holds the params array as passed. With no arguments it is empty, so IsUsedBy is
    /// false for every method.
    /// </summary>
    public ProcessMethod[] Methods { get; }

    public UsedByAttribute(params ProcessMethod[] methods)
    {
        Methods = methods;
    }
}
