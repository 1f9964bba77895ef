/*
 * Keeps a list of entries, each pairing a ToolData2 property with an input control and an optional
 * caption label, and moves values both ways. LoadFrom writes each property value into its control,
 * and SaveTo reads the controls back through each entry's setter. UpdateVisibilityAndEnabled
 * shows, hides and enables controls for a ToolShape by looking up the property's attributes. Enum
 * properties appear in combo boxes filled with EnumComboItem wrappers that carry the enum value
 * and a localized caption. Entries are processed in the order they were registered.
 */
using System.Reflection;
using Rhino.Geometry;
using ELVOVEX.Libs;


namespace ELVOVEX.Forms;

// -------------------------------------------------------------
// ToolDataControlMap2 — associates ToolData2 properties with
// WinForms controls (and optionally a caption label).
// -------------------------------------------------------------
public sealed class ToolDataControlMap2
{
    /// <summary>
    /// Duplicates are not rejected, so a property registered twice is loaded and saved twice.
    /// </summary>
    private readonly List<Entry> _entries = new();
    public IReadOnlyList<Entry> Entries => _entries;

    public void Register(Entry entry) => _entries.Add(entry);

    /// <summary>Loads all properties from data into their controls.</summary>
    public void LoadFrom(ToolData2 data)
    {
        foreach (var entry in _entries)
        {
            // The declared property type picks the control case below, while the value itself
            // comes from the entry's getter delegate rather than from reflection.
            SetControlValue(entry.InputControl, entry.DataProperty.PropertyType, entry.GetValue(data));
        }
    }

    /// <summary>Saves all controls back into the data object.</summary>
    public void SaveTo(ToolData2 data)
    {
        foreach (var entry in _entries)
        {
            var controlValue = GetControlValue(entry.InputControl, entry.DataProperty.PropertyType);
            // A null result means the control gave no usable value, such as "abc" in a double
            // TextBox or an unsupported control and type pair, so the property keeps its previous
            // value.
            if (controlValue != null)
                entry.SetValue(data, controlValue);
        }
    }

    /// <summary>Updates visibility and enabled state based on the selected shape.</summary>
    public void UpdateVisibilityAndEnabled(ToolShape shape)
    {
        foreach (var entry in _entries)
        {
            bool visible = ToolData2AttributeResolver.IsUsedBy(entry.DataProperty, shape);
            // Disabled is only checked for visible entries; hidden ones still end up with Enabled
            // false because visible is false.
            bool disabled = visible && ToolData2AttributeResolver.IsDisabledFor(entry.DataProperty, shape);

            entry.InputControl.Visible = visible;
            entry.InputControl.Enabled = visible && !disabled;

            // The caption only follows visibility, never the enabled state.
            if (entry.CaptionLabel != null)
                entry.CaptionLabel.Visible = visible;
        }
    }

    // ---------------------------------------------------------
    // Control value helpers
    // ---------------------------------------------------------

    private static void SetControlValue(Control control, Type valueType, object? value)
    {
        switch (control)
        {
            case CheckBox cb:
                // Any value other than a boxed true, including null, leaves the box unchecked.
                cb.Checked = value is true;
                break;

            case ComboBox combo when valueType.IsEnum:
                // Populate combo with enum names if not already done
                if (combo.Items.Count == 0 || combo.Items[0] is not EnumComboItem)
                    PopulateEnumComboBox(combo, valueType);

                var match = combo.Items.Cast<EnumComboItem>()
                                        .FirstOrDefault(i => Equals(i.Value, value));
                // When nothing matches, for example a null value, the previous selection stays.
                if (match != null) combo.SelectedItem = match;
                break;

            case ComboBox combo:
                combo.SelectedItem = value;
                break;

            case TextBox tb when valueType == typeof(Point3d):
                if (value is Point3d p)
                    tb.Text = BaseUtils.StrF3Triple(p.X, p.Y, p.Z);
                break;

            case TextBox tb when valueType == typeof(Vector3d):
                if (value is Vector3d v)
                    tb.Text = BaseUtils.StrF3Triple(v.X, v.Y, v.Z);
                break;

            case TextBox tb:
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
                return cb.Checked;

            // This case matches only when the selection is an EnumComboItem; any other selection,
            // including null, falls through to the raw SelectedItem case.
            case ComboBox { SelectedItem: EnumComboItem enumItem }:
                return enumItem.Value;

            case ComboBox combo:
                return combo.SelectedItem;

            case TextBox tb when propertyType == typeof(Point3d):
                // Only elements 0 to 2 of the parsed result are read.
                var ptParts = BaseUtils.ParseTriple(tb.Text);
                return new Point3d(ptParts[0], ptParts[1], ptParts[2]);

            case TextBox tb when propertyType == typeof(Vector3d):
                var vecParts = BaseUtils.ParseTriple(tb.Text);
                return new Vector3d(vecParts[0], vecParts[1], vecParts[2]);

            case TextBox tb when propertyType == typeof(double):
                // A failed parse returns null, so SaveTo leaves the property unchanged.
                return double.TryParse(tb.Text, out var d) ? d : (object?)null;

            case TextBox tb when propertyType == typeof(int):
                return int.TryParse(tb.Text, out var i) ? i : (object?)null;

            case TextBox tb when propertyType == typeof(string):
                return tb.Text;
        }

        // Reached for other control types, and for a TextBox bound to a type not listed above.
        return null;
    }

    /// <summary>
    /// ToString returns Text, so the combo shows the localized caption while Value keeps the enum
    /// value for saving.
    /// </summary>
    private sealed class EnumComboItem
    {
        public EnumComboItem(object value, string text)
        {
            Value = value;
            Text = text;
        }

        public object Value { get; }
        public string Text { get; }

        public override string ToString() => Text;
    }

    public static void PopulateEnumComboBox(ComboBox comboBox, Type enumType)
    {
        // Remember current selection before clearing
        var current = comboBox.SelectedItem as EnumComboItem;
        // The selection is captured before Clear, because clearing the items drops SelectedItem.
        object? currentValue = current is not null ? current.Value : null;
        comboBox.Items.Clear();

        foreach (var value in Enum.GetValues(enumType))
        {
            // Look up a localised string keyed as "Enum<TypeName>_<ValueName>"
            var key = $"Enum{enumType.Name}_{value}";
            // The key is built from the enum type name and the value name; when no resource
            // exists, the plain enum name is shown instead.
            var text = CamPropRes.ResourceManager.GetString(key, CamPropRes.Culture) ?? value.ToString();
            comboBox.Items.Add(new EnumComboItem(value, text));
        }

        // Restore selection
        if (currentValue is not null)
        {
            var match = comboBox.Items.Cast<EnumComboItem>()
                                      .FirstOrDefault(i => Equals(i.Value, currentValue));
            if (match is not null) comboBox.SelectedItem = match;
        }
    }

    /// <summary>Returns the underlying enum value from the currently selected combo item.</summary>
    public static object? GetSelectedEnumValue(ComboBox comboBox)
        => comboBox.SelectedItem is EnumComboItem item ? item.Value : null;

    // ---------------------------------------------------------
    // Entry
    // ---------------------------------------------------------
    public sealed class Entry
    {
        /// <summary>
        /// The delegates do the actual reading and writing, while DataProperty supplies only the
        /// property type and the attribute lookups for shape visibility.
        /// </summary>
        public Entry(
            PropertyInfo dataProperty,
            Control inputControl,
            Label captionLabel,
            Func<ToolData2, object?> getValue,
            Action<ToolData2, object?> setValue)
        {
            DataProperty = dataProperty;
            InputControl = inputControl;
            CaptionLabel = captionLabel;
            GetValue = getValue;
            SetValue = setValue;
        }

        public PropertyInfo DataProperty { get; }
        public Control InputControl { get; }
        public Label CaptionLabel { get; }
        public Func<ToolData2, object?> GetValue { get; }
        public Action<ToolData2, object?> SetValue { get; }
    }
}
