/*
 * Declares three marker attributes: DisabledFor lists the process methods for which a property is
 * off, GuiTab names the dialog tab for a class or property, and GuiHidden keeps a property off the
 * dialog. Each may appear once per target and is not inherited by derived types.
 */
using System;

namespace ELVOVEX.Libs;

/// <summary>指定の加工方式では無効となるプロパティを示す属性。</summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public sealed class DisabledForAttribute : Attribute
{
    /// <summary>無効となる加工方式。</summary>
    public ProcessMethod[] Methods { get; }

    /// <summary>
    /// Because of params, callers can list any number of methods; with none given, Methods is an
    /// empty array rather than null.
    /// </summary>
    public DisabledForAttribute(params ProcessMethod[] methods) => Methods = methods;
}

/// <summary>GUI 設定ダイアログで表示するタブを示す属性。</summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public sealed class GuiTabAttribute : Attribute
{
    /// <summary>タブのキー。</summary>
    public string TabKey { get; }

    public GuiTabAttribute(string tabKey) => TabKey = tabKey;
}

/// <summary>GUI 設定ダイアログに表示しないプロパティを示す属性。</summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
public sealed class GuiHiddenAttribute : Attribute
{
}
