/*
 * Binds WinForms input controls to PathData2 values through registered entries, using the same
 * load/save/visibility pattern keyed on a ProcessMethod. LoadFrom fills controls from each entry's
 * getter. SaveTo writes back only values that convert. UpdateVisibilityAndEnabled combines
 * attribute-based rules with a few per-property rules that read the current PathData2. TextBox
 * conversion handles double, int and string; other value types are shown through ToString on load
 * and never written on save. GetSelectedEnumValue lets other code read an enum combo without
 * seeing the private item wrapper.
 */
using System.Reflection;
using System.Windows.Forms;
using ELVOVEX.Libs;

namespace ELVOVEX.Forms;

public sealed class PathDataControlMap2
{
    /// <summary>
    /// Every pass visits entries in registration order; duplicate registrations are not rejected.
    /// </summary>
    private readonly List<Entry> _entries = new();

    public IReadOnlyList<Entry> Entries => _entries;

    public void Register(Entry entry) => _entries.Add(entry);

    //=== データ反映 ===

    /// <summary>各コントロールへ PathData2 プロパティ値を反映する</summary>
    public void LoadFrom(PathData2 data)
    {
        foreach (var entry in _entries)
            SetControlValue(entry.InputControl, entry.ValueType, entry.GetValue(data));
    }

    /// <summary>各コントロール値を PathData2 プロパティへ書き込む</summary>
    public void SaveTo(PathData2 data)
    {
        foreach (var entry in _entries)
        {
            // Null (unparsed text, no selection, unsupported type) skips the write and keeps the
            // current value.
            var val = GetControlValue(entry.InputControl, entry.ValueType);
            if (val != null)
                entry.SetValue(data, val);
        }
    }

    /// <summary>方式変更時に可視・Enabled を更新する</summary>
    public void UpdateVisibilityAndEnabled(ProcessMethod method, PathData2 currentData)
    {
        foreach (var entry in _entries)
        {
            bool visible = PathData2AttributeResolver.IsUsedBy(entry.DataProperty, method);

            // 位置判定（IsDisabledFor）に加え、実機ルール（IsHelicalActive 等）に基づく
            // 条件付き活性を重ねる。
            bool disabled = visible && PathData2AttributeResolver.IsDisabledFor(entry.DataProperty, method);
            // Properties are matched by exact DeclaringType and name. The helical check reads
            // currentData, the data passed in, so unsaved control edits do not affect it.
            if (visible
                && entry.DataProperty.DeclaringType == typeof(DrillGroup)
                && entry.DataProperty.Name == nameof(DrillGroup.HelicalRetractTurns))
            {
                disabled = disabled || !PathData2Rules.IsHelicalActive(currentData);
            }
            // Narrowing visible after disabled was computed is harmless, because Enabled is ANDed
            // with visible below.
            if (visible
                && entry.DataProperty.DeclaringType == typeof(PocketRoughGroup)
                && entry.DataProperty.Name == nameof(PocketRoughGroup.ZStockArea))
            {
                // ZStockArea は方式に応じて表示可否を絞り込む。
                visible = visible && PathData2Rules.IsZStockAreaRelevant(method);
            }
            // ZStart/ZEnd/ZStartPick/ZEndPick は素材からの Z 範囲自動設定時に無効化する。
            bool isZLayerEntry = visible
                && entry.DataProperty.DeclaringType == typeof(ZLayerGroup);
            // The name test runs only for ZLayerGroup properties that are still visible, so hidden
            // Z fields skip the stock check.
            if (isZLayerEntry
                && entry.DataProperty.Name is nameof(ZLayerGroup.ZStart)
                                           or nameof(ZLayerGroup.ZEnd)
                                           or nameof(ZLayerGroup.ZStartPick)
                                           or nameof(ZLayerGroup.ZEndPick))
            {
                disabled = disabled || PathData2Rules.IsZRangeAutoFromStock(currentData);
            }
            entry.InputControl.Visible = visible;
            // Hidden controls always end up disabled; the caption label follows visibility only,
            // not Enabled.
            entry.InputControl.Enabled = visible && !disabled;
            if (entry.CaptionLabel != null)
                entry.CaptionLabel.Visible = visible;
        }
    }

    //=== 内部ヘルパ ===

    private static void SetControlValue(Control control, Type valueType, object? value)
    {
        // The enum ComboBox case must come before the general ComboBox case; controls other than
        // these three types are left unchanged.
        switch (control)
        {
            case CheckBox cb:
                cb.Checked = value is true;
                break;
            // Built once on first load, or rebuilt if the list holds non-enum items, so later
            // loads only reselect.
            case ComboBox cmb when valueType.IsEnum:
                if (cmb.Items.Count == 0 || cmb.Items[0] is not EnumComboItem)
                    PopulateEnumComboBox(cmb, valueType);
                // An unmatched value assigns null and clears the selection.
                cmb.SelectedItem = cmb.Items.Cast<EnumComboItem>().FirstOrDefault(i => Equals(i.Value, value));
                break;
            case ComboBox cmb:
                cmb.SelectedItem = value;
                break;
            case TextBox tb:
                // Any value other than a double is shown via ToString. Doubles use StrF3 so
                // TryParse reads them back on save, and null gives an empty box.
                tb.Text = value switch
                {
                    double d => BaseUtils.StrF3(d),
                    null => "",
                    _ => value.ToString() ?? "",
                };
                break;
        }
    }

    private static object? GetControlValue(Control control, Type propertyType)
    {
        switch (control)
        {
            case CheckBox cb:
                // Never null, so checkbox entries are written on every save.
                return cb.Checked;
            // Enum combos return the underlying enum value rather than the display wrapper.
            case ComboBox cmb when cmb.SelectedItem is EnumComboItem enumItem:
                return enumItem.Value;
            case ComboBox cmb:
                return cmb.SelectedItem;
            case TextBox tb when propertyType == typeof(double):
                // Parsed with the current culture; a failure returns null, e.g. an emptied box
                // keeps the previous value.
                return double.TryParse(tb.Text, out var dv) ? dv : (object?)null;
            case TextBox tb when propertyType == typeof(int):
                return int.TryParse(tb.Text, out var iv) ? iv : (object?)null;
            case TextBox tb when propertyType == typeof(string):
                return tb.Text;
            // Any other control or value type returns null and is never saved.
            default:
                return null;
        }
    }

    /// <summary>
    /// ComboBox に enum 値リストと表示名オーバーライドを登録する。
    /// 表示名は CamPropRes の Enum{EnumTypeName}_{ValueName}（[BaseData]/[CamTool]）から取得する。
    /// </summary>
    public static void PopulateEnumComboBox(ComboBox comboBox, Type enumType)
    {
        // The selected enum value is captured before Clear so it can be restored if it still
        // exists in the new list.
        var current = (comboBox.SelectedItem as EnumComboItem)?.Value;
        comboBox.Items.Clear();
        foreach (var v in Enum.GetValues(enumType))
        {
            // Enum Mode with value Fast gives the key EnumMode_Fast; a missing resource falls back
            // to the value name.
            var key = $"Enum{enumType.Name}_{v}";
            var text = CamPropRes.ResourceManager.GetString(key, CamPropRes.Culture) ?? v.ToString()!;
            comboBox.Items.Add(new EnumComboItem(v, text));
        }
        if (current != null)
        {
            var item = comboBox.Items.Cast<EnumComboItem>().FirstOrDefault(i => Equals(i.Value, current));
            if (item != null) comboBox.SelectedItem = item;
        }
    }

    /// <summary>コンボで選択中の enum 値（未選択は null）</summary>
    public static object? GetSelectedEnumValue(ComboBox comboBox)
        => comboBox.SelectedItem is EnumComboItem item ? item.Value : null;

    private sealed class EnumComboItem
    {
        public EnumComboItem(object value, string text)
        {
            Value = value;
            Text  = text;
        }

        public object Value { get; }
        public string Text { get; }
        /// <summary>
        /// The combo displays items through ToString, so users see the localized text.
        /// </summary>
        public override string ToString() => Text;
    }

    /// <summary>
    /// The delegates do the reading and writing; DataProperty feeds the attribute resolver and the
    /// name/DeclaringType rule checks.
    /// </summary>
    public sealed class Entry
    {
        public Entry(
            PropertyInfo dataProperty,
            Control inputControl,
            Label? captionLabel,
            Func<PathData2, object?> getValue,
            Action<PathData2, object?> setValue,
            Type? valueType = null)
        {
            DataProperty  = dataProperty;
            InputControl  = inputControl;
            CaptionLabel  = captionLabel;
            GetValue      = getValue;
            SetValue      = setValue;
            // Decides which conversion case applies; defaults to the property's declared type.
            ValueType     = valueType ?? dataProperty.PropertyType;
        }

        public PropertyInfo DataProperty { get; }
        public Type ValueType { get; }
        public Control InputControl { get; }
        public Label? CaptionLabel { get; }
        public Func<PathData2, object?> GetValue { get; }
        public Action<PathData2, object?> SetValue { get; }
    }
}
