/*
 * Binds WinForms input controls to MachineData2 values through a list of registered entries. Each
 * entry pairs a PropertyInfo with a control, an optional caption label and getter/setter
 * delegates. LoadFrom pushes each entry's value into its control. SaveTo reads the controls back
 * and writes only the values that convert. UpdateVisibilityAndEnabled shows, hides and greys out
 * controls from attribute rules for a MachineAxis. Entries are processed in registration order,
 * the two private helpers do all value/control conversion, and enum combo boxes are filled on
 * first load.
 */
using System.Reflection;
using System.Windows.Forms;
using Rhino.Geometry;
using ELVOVEX.Libs;

namespace ELVOVEX.Forms;

public sealed class MachineDataControlMap2
{
    /// <summary>
    /// Every pass below visits entries in registration order; duplicates are not checked, so a
    /// control registered twice is written twice.
    /// </summary>
    private readonly List<Entry> _entries = new();

    public IReadOnlyList<Entry> Entries => _entries;

    public void Register(Entry entry) => _entries.Add(entry);

    //=== データ反映 ===

    /// <summary>各コントロールへ MachineData2 プロパティ値を反映する</summary>
    public void LoadFrom(MachineData2 data)
    {
        foreach (var entry in _entries)
            SetControlValue(entry.InputControl, entry.ValueType, entry.GetValue(data));
    }

    /// <summary>各コントロール値を MachineData2 プロパティへ書き込む</summary>
    public void SaveTo(MachineData2 data)
    {
        foreach (var entry in _entries)
        {
            // Null means the text did not parse, nothing is selected, or the control/type pair is
            // unsupported; skipping it leaves the existing property value untouched, e.g. "1,2x"
            // in a double box keeps the old number.
            var val = GetControlValue(entry.InputControl, entry.ValueType);
            if (val != null)
                entry.SetValue(data, val);
        }
    }

    /// <summary>方式/軸変更時に可視・Enabled を更新する</summary>
    public void UpdateVisibilityAndEnabled(MachineAxis axis)
    {
        foreach (var entry in _entries)
        {
            bool visible = MachineData2AttributeResolver.IsUsedBy(entry.DataProperty, axis);
            // Disabled is only evaluated for visible controls, and Enabled is ANDed with visible,
            // so a hidden control is never left enabled.
            bool disabled = visible && MachineData2AttributeResolver.IsDisabledFor(entry.DataProperty, axis);
            entry.InputControl.Visible = visible;
            entry.InputControl.Enabled = visible && !disabled;
            if (entry.CaptionLabel != null)
                entry.CaptionLabel.Visible = visible;
        }
    }

    //=== 内部ヘルパ ===

    private static void SetControlValue(Control control, Type valueType, object? value)
    {
        // Case order matters: the enum ComboBox and Point3d/Vector3d TextBox cases must precede
        // their general cases, which would otherwise catch them; controls of other types are left
        // unchanged.
        switch (control)
        {
            case CheckBox cb:
                // Only a boxed true checks the box; null or false clears it.
                cb.Checked = value is true;
                break;
            case ComboBox cmb when valueType.IsEnum:
                // Items are built on first load, or rebuilt when the list holds non-enum items, so
                // later loads only reselect.
                if (cmb.Items.Count == 0 || cmb.Items[0] is not EnumComboItem)
                    PopulateEnumComboBox(cmb, valueType);
                // If no item equals the value, null is assigned and the selection is cleared.
                cmb.SelectedItem = cmb.Items.Cast<EnumComboItem>().FirstOrDefault(i => Equals(i.Value, value));
                break;
            case ComboBox cmb:
                // Works only if the combo's items contain an object equal to the value.
                cmb.SelectedItem = value;
                break;
            case TextBox tb when valueType == typeof(Point3d):
                // A value that is not a Point3d leaves the existing text as it is rather than
                // blanking it.
                if (value is Point3d p) tb.Text = BaseUtils.StrF3Triple(p.X, p.Y, p.Z);
                break;
            case TextBox tb when valueType == typeof(Vector3d):
                if (value is Vector3d v) tb.Text = BaseUtils.StrF3Triple(v.X, v.Y, v.Z);
                break;
            case TextBox tb:
                // Doubles go through StrF3 so SaveTo's double.TryParse can read them back; null
                // shows as an empty box.
                tb.Text = value switch
                {
                    double d => BaseUtils.StrF3(d),
                    null => "",
                    _ => value.ToString() ?? "",
                };
                break;
        }
    }

    /// <summary>
    /// Inverse of SetControlValue, keyed on the entry's ValueType; the returned object is handed
    /// unchanged to the entry's SetValue delegate.
    /// </summary>
    private static object? GetControlValue(Control control, Type propertyType)
    {
        switch (control)
        {
            case CheckBox cb:
                // Never null, so a checkbox entry is written on every save.
                return cb.Checked;
            // Enum combos return the underlying enum value, not the display wrapper.
            case ComboBox cmb when cmb.SelectedItem is EnumComboItem enumItem:
                return enumItem.Value;
            case ComboBox cmb:
                return cmb.SelectedItem;
            case TextBox tb when propertyType == typeof(Point3d):
            {
                // Indexes 0–2 are taken as X, Y, Z, matching the StrF3Triple text written on load.
                var t = BaseUtils.ParseTriple(tb.Text);
                return new Point3d(t[0], t[1], t[2]);
            }
            case TextBox tb when propertyType == typeof(Vector3d):
            {
                var t = BaseUtils.ParseTriple(tb.Text);
                return new Vector3d(t[0], t[1], t[2]);
            }
            case TextBox tb when propertyType == typeof(double):
                // double.TryParse without a culture argument uses the current culture; a failure
                // returns null, so SaveTo keeps the old value.
                return double.TryParse(tb.Text, out var dv) ? dv : (object?)null;
            case TextBox tb when propertyType == typeof(int):
                return int.TryParse(tb.Text, out var iv) ? iv : (object?)null;
            case TextBox tb when propertyType == typeof(string):
                return tb.Text;
            // Unsupported pairs, such as a TextBox bound to a float, return null and are never
            // saved.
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
        // The current enum selection is captured before Clear so it can be restored after
        // repopulating.
        var current = (comboBox.SelectedItem as EnumComboItem)?.Value;
        comboBox.Items.Clear();
        foreach (var v in Enum.GetValues(enumType))
        {
            // For an enum type named Mode with value Fast the key is EnumMode_Fast; a missing
            // resource falls back to the value name.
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
        /// The ComboBox displays an item through ToString, so users see the localized text.
        /// </summary>
        public override string ToString() => Text;
    }

    /// <summary>
    /// GetValue and SetValue do the actual reading and writing; in this class DataProperty is only
    /// passed to the attribute resolver.
    /// </summary>
    public sealed class Entry
    {
        public Entry(
            PropertyInfo dataProperty,
            Control inputControl,
            Label? captionLabel,
            Func<MachineData2, object?> getValue,
            Action<MachineData2, object?> setValue,
            Type? valueType = null)
        {
            DataProperty = dataProperty;
            InputControl  = inputControl;
            CaptionLabel  = captionLabel;
            GetValue      = getValue;
            SetValue      = setValue;
            // ValueType picks the conversion path in the helpers; it defaults to the property's
            // declared type and can be overridden when the control holds another type.
            ValueType     = valueType ?? dataProperty.PropertyType;
        }

        public PropertyInfo DataProperty { get; }
        public Type ValueType { get; }
        public Control InputControl { get; }
        public Label? CaptionLabel { get; }
        public Func<MachineData2, object?> GetValue { get; }
        public Action<MachineData2, object?> SetValue { get; }
    }
}
