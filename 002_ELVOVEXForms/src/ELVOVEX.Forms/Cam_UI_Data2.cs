/*
 * Generic list editor for one kind of CAM data. A name combo selects an item of a bound list, and
 * input controls built by reflection over T show that item's values. In Browse mode the inputs are
 * read-only and changing the combo loads the chosen item. In Edit mode the combo holds only the
 * edited item's name and the write and cancel buttons are active. Writing first applies the form
 * to a copy and validates it, then applies it to the real item. Copying appends a new item that is
 * removed again if its edit is cancelled.
 */
using System.Reflection;
using ELVOVEX.Libs;

namespace ELVOVEX.Forms;

/// <summary>
/// 工具・加工条件ページ（<see cref="Cam_UI_Tool2"/> / <see cref="Cam_UI_Path2"/>）の共通部。
/// 名前コンボ、使用・変更・複製・削除／書込・中止ボタン（Cam_UI_Machine2 と同じ操作）と、
/// データ型のグループ（ToolData2.Geometry 等）から実行時に作る入力コントロール
/// （名前は Cam_UI_Machine2 と同じ "{Txt|Chk|Cbx}{グループ}_{項目}"、グループごとに 1 タブ）。
/// </summary>
public abstract class Cam_UI_Data2<T> : UserControl where T : class
{
    /// <summary>
    /// None before any mode is set; Browse shows items read-only; Edit lets the shown item be
    /// changed.
    /// </summary>
    public enum EnumFormMode { None, Browse, Edit }

    /// <summary>コントロールマップへの登録（プロパティ、入力、見出し、値の読み書き、値の型）</summary>
    protected delegate void RegisterEntry(PropertyInfo property, Control input, Label caption,
        Func<T, object?> get, Action<T, object?> set, Type valueType);

    protected readonly ComboBox CbxName = new ComboBox { Name = "CbxName", Width = 260, DropDownStyle = ComboBoxStyle.DropDownList };
    protected readonly FlowLayoutPanel PnlTop = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
    protected readonly TabControl EditTabCtrl = new TabControl { Name = "EditTabCtrl", Dock = DockStyle.Fill };
    private readonly FlowLayoutPanel PnlBrowseBtn = new FlowLayoutPanel { Name = "PnlBrowseBtn", AutoSize = true };
    private readonly FlowLayoutPanel PnlEditBtn = new FlowLayoutPanel { Name = "PnlEditBtn", AutoSize = true };
    private readonly Button BtnCurrent, BtnEditStart, BtnCopy, BtnDelFromList, BtnEditFinish, BtnEditCancel;
    /// <summary>
    /// Non-string text boxes paired with the type they must parse as; CheckNumbers goes through
    /// them before any write.
    /// </summary>
    private readonly List<(TextBox Box, Type Type)> _numberBoxes = new();
    private readonly Func<T, string> _getName;
    private readonly Action<T, string> _setName;
    private readonly Func<T, T> _copy;
    private List<T>? _dataList;
    /// <summary>
    /// Read and set the list's current item. Bind supplies them, so they are null before that.
    /// </summary>
    private Func<T?>? _getCurrent;
    private Action<T?>? _setCurrent;
    private T? _editTarget;                 // 表示・編集中のアイテム
    /// <summary>
    /// Combo index of the last selection, recorded in any mode. SetFormMode and cancel use it to
    /// reselect.
    /// </summary>
    private int _lastSelectIndex = -1;
    private int _preCopySelectIndex = -1;   // 複製を中止したときに戻すインデックス
    private bool _cancelDeletesEntry;       // 複製で始めた編集を中止したらエントリを削除
    private EnumFormMode _formMode = EnumFormMode.None;

    public event EventHandler<EventArgs>? OnSave;
    public event EventHandler<EventArgs>? OnFormModeChanged;
    public event EventHandler<EventArgs>? OnCurrentItemChanged;

    public List<T> DataList => _dataList!;

    /// <summary>最後の 1 件を削除しようとしたときのメッセージ</summary>
    protected abstract string AtLeastOneMessage { get; }
    protected abstract void LoadControls(T data);
    protected abstract void SaveControls(T data);
    /// <summary>方式・形状に応じた表示・有効の更新（コントロールマップ）</summary>
    protected abstract void UpdateAttributeDrivenVisibility();
    /// <summary>書込前のデータ検査（data は編集結果を書き込んだ複製）。不可ならメッセージを出して false</summary>
    protected virtual bool ValidateData(T data) => true;

    protected Cam_UI_Data2(Func<T, string> getName, Action<T, string> setName, Func<T, T> copy)
    {
        _getName = getName;
        _setName = setName;
        _copy = copy;
        // Buttons show their control names until SetResourceStringToForm sets the localized texts.
        BtnCurrent = NewButton("BtnCurrent", PnlBrowseBtn, (s, e) => SetAsCurrent());
        BtnEditStart = NewButton("BtnEditStart", PnlBrowseBtn, BtnEditStart_Click);
        BtnCopy = NewButton("BtnCopy", PnlBrowseBtn, BtnCopy_Click);
        BtnDelFromList = NewButton("BtnDelFromList", PnlBrowseBtn, BtnDelFromList_Click);
        BtnEditFinish = NewButton("BtnEditFinish", PnlEditBtn, BtnEditFinish_Click);
        BtnEditCancel = NewButton("BtnEditCancel", PnlEditBtn, BtnEditCancel_Click);
        var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 44 };
        bottom.Controls.AddRange(new Control[] { PnlBrowseBtn, PnlEditBtn });
        PnlTop.Controls.Add(CbxName);
        // The Fill tab control is added before the Top and Bottom panels. Docking lays out
        // later-added controls first, so the tabs take only the space left between the panels.
        Controls.Add(EditTabCtrl);
        Controls.Add(PnlTop);
        Controls.Add(bottom);
        Dock = DockStyle.Fill;
        CbxName.SelectedIndexChanged += CbxName_SelectedIndexChanged;
    }

    private static Button NewButton(string name, Control parent, EventHandler click)
    {
        var b = new Button { Name = name, Text = name, Size = new Size(80, 32) };
        b.Click += click;
        parent.Controls.Add(b);
        return b;
    }

    public virtual void SetResourceStringToForm()
    {
        BtnCurrent.Text = CamPropRes.BtnCurrent;
        BtnEditStart.Text = CamPropRes.BtnEditStart;
        BtnCopy.Text = CamPropRes.BtnCopy;
        BtnDelFromList.Text = CamPropRes.BtnDelFromList;
        BtnEditFinish.Text = CamPropRes.BtnEditFinish;
        BtnEditCancel.Text = CamPropRes.BtnEditCancel;
    }

    //=== コントロール生成 ===

    /// <summary>
    /// T のグループ（クラス型プロパティ）ごとにタブを作り、その項目の入力コントロールを並べて register に渡す。
    /// 入れ子のグループ（LeadArc 等）は同じタブに、構造体（PathPrec 等）はフィールドごとに並べる。
    /// T 直下の項目（Name 以外。PathData2.Method 等）は名前コンボの横に置く。
    /// </summary>
    protected void BuildFields(RegisterEntry register)
    {
        foreach (var p in Members(typeof(T)))
        {
            // Name is edited through the combo, not through a generated input.
            if (p.Name == "Name") continue;
            if (!IsGroup(p.PropertyType))
            {
                // Plain properties directly on T go next to the name combo.
                AddField(PnlTop, p.Name, p, p.PropertyType, d => p.GetValue(d), (d, v) => p.SetValue(d, v), register);
                continue;
            }
            var table = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2 };
            // The tab caption comes from the resource "Tab" + property name, falling back to the
            // property name itself.
            var page = new TabPage(CamPropRes.ResourceManager.GetString("Tab" + p.Name, CamPropRes.Culture) ?? p.Name) { Name = "Tp" + p.Name, AutoScroll = true };
            page.Controls.Add(table);
            EditTabCtrl.TabPages.Add(page);
            // The holder returns the group object of an item; every nested getter and setter
            // reaches through it.
            AddGroup(table, p.Name, p.PropertyType, d => p.GetValue(d)!, register);
        }
    }

    private void AddGroup(Control table, string prefix, Type groupType, Func<T, object> holder, RegisterEntry register)
    {
        foreach (var p in Members(groupType))
        {
            Type t = p.PropertyType;
            // Nested groups join the same table with an extended prefix, such as Geometry_LeadArc,
            // and a holder that reaches through both levels. Structs from the same namespace get
            // one input per public field, named prefix_property_field.
            if (IsGroup(t))
                AddGroup(table, prefix + "_" + p.Name, t, d => p.GetValue(holder(d))!, register);
            else if (t.IsValueType && !t.IsEnum && t.Namespace == typeof(PrecisionParams).Namespace)
                foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    AddField(table, $"{prefix}_{p.Name}_{f.Name}", p, f.FieldType, d => f.GetValue(p.GetValue(holder(d))), (d, v) =>
                    {
                        // The property returns a boxed copy of the struct. The field is set on
                        // that box and the box is written back, since changing the copy alone
                        // would not reach the item.
                        object boxed = p.GetValue(holder(d))!;
                        f.SetValue(boxed, v);
                        p.SetValue(holder(d), boxed);
                    }, register);
            else
                AddField(table, prefix + "_" + p.Name, p, t, d => p.GetValue(holder(d)), (d, v) => p.SetValue(holder(d), v), register);
        }
    }

    /// <summary>
    /// Only writable, non-indexed properties without GuiHidden become inputs.
    /// </summary>
    private static IEnumerable<PropertyInfo> Members(Type type) =>
        type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0 && p.GetCustomAttribute<GuiHiddenAttribute>() == null);

    /// <summary>
    /// Groups are classes other than string in the namespace of PrecisionParams.
    /// </summary>
    private static bool IsGroup(Type t) => t.IsClass && t != typeof(string) && t.Namespace == typeof(PrecisionParams).Namespace;

    private void AddField(Control parent, string name, PropertyInfo p, Type t, Func<T, object?> get, Action<T, object?> set, RegisterEntry register)
    {
        // bool gets a check box and an enum a drop-down list. Anything else gets a text box, made
        // multiline and taller for strings. The Chk, Cbx or Txt prefix goes before the field name.
        Control input = t == typeof(bool) ? new CheckBox { Name = "Chk" + name, AutoSize = true }
            : t.IsEnum ? new ComboBox { Name = "Cbx" + name, Width = 200, DropDownStyle = ComboBoxStyle.DropDownList }
            : new TextBox { Name = "Txt" + name, Width = 300, Multiline = t == typeof(string), Height = t == typeof(string) ? 44 : 23 };
        // The caption text is looked up as "Lbl" + field name, falling back to the field name.
        var caption = new Label
        {
            Name = "Lbl" + name, AutoSize = true, Anchor = AnchorStyles.Left,
            Text = CamPropRes.ResourceManager.GetString("Lbl" + name, CamPropRes.Culture) ?? name,
        };
        // Caption first, then input, so in a two-column table each field takes one row.
        parent.Controls.Add(caption);
        parent.Controls.Add(input);
        // Text boxes for non-string values (int, double, or other types read as x,y,z) are kept
        // for CheckNumbers.
        if (input is TextBox tb && t != typeof(string)) _numberBoxes.Add((tb, t));
        register(p, input, caption, get, set, t);
    }

    /// <summary>数値（座標は "x,y,z"）の入力欄が読めるか確かめる。読めなければメッセージを出して false</summary>
    private bool CheckNumbers()
    {
        foreach (var (box, type) in _numberBoxes)
        {
            // int and double use TryParse; any other type must be readable by
            // BaseUtils.ParseTriple.
            bool ok = type == typeof(int) ? int.TryParse(box.Text, out _)
                : type == typeof(double) ? double.TryParse(box.Text, out _)
                : TryParseTriple(box.Text);
            if (ok) continue;
            // Substring(3) drops the "Txt" prefix so the message names the field and shows its
            // text. Only the first unreadable box is reported and focused.
            MessageBox.Show(string.Format(CamPropRes.MsgConvertError, box.Name.Substring(3) + " = \"" + box.Text + "\""));
            box.Focus();
            return false;
        }
        return true;
    }

    private static bool TryParseTriple(string text)
    {
        // Only FormatException counts as unreadable; any other exception propagates.
        try { BaseUtils.ParseTriple(text); return true; }
        catch (FormatException) { return false; }
    }

    //=== データ ⇔ フォーム ===

    protected void Bind(List<T> items, Func<T?> getCurrent, Action<T?> setCurrent)
    {
        _dataList = items;
        _getCurrent = getCurrent;
        _setCurrent = setCurrent;
        RefreshNames();
        // With an empty list, the combo is emptied and no item is shown.
        if (items.Count == 0) return;
        // Selects the current item, or the first when there is none or it is not in the list.
        // DataToForm is called here because the index change loads data only in Browse mode.
        int cur = items.IndexOf(getCurrent()!);
        CbxName.SelectedIndex = cur >= 0 ? cur : 0;
        DataToForm(items[CbxName.SelectedIndex]);
    }

    /// <summary>表示中のアイテム（一覧の現在アイテムではない）</summary>
    protected T? ShownItem => _editTarget;

    /// <summary>一覧の現在アイテム（一覧が無ければ表示中のアイテム）</summary>
    protected T? CurrentItem => _getCurrent != null ? _getCurrent() : _editTarget;

    private void DataToForm(T data)
    {
        _editTarget = data;
        // The combo text shows the plain name, without the current-item marker.
        CbxName.Text = _getName(data);
        LoadControls(data);
        UpdateAttributeDrivenVisibility();
        // Read-only is applied after the visibility update, which may change enabled states, so
        // Browse stays locked.
        if (FormMode == EnumFormMode.Browse) SetReadOnly(true);
    }

    private void FormToData(T data)
    {
        // Leading "*" characters (the current-item marker from RefreshNames) are stripped, so
        // "*EndMill" is stored as "EndMill".
        string name = CbxName.Text.Trim();
        while (name.StartsWith("*")) name = name.Substring(1);
        _setName(data, name);
        SaveControls(data);
    }

    /// <summary>
    /// Resizes the combo items to the list and rewrites them in place instead of clearing them. For
    /// example, 5 entries for a list of 3 lose indices 3 and 4. The current item gets a "*" prefix.
    /// </summary>
    private void RefreshNames()
    {
        while (CbxName.Items.Count > _dataList!.Count) CbxName.Items.RemoveAt(_dataList.Count);
        while (CbxName.Items.Count < _dataList.Count) CbxName.Items.Add("");
        T? cur = _getCurrent?.Invoke();
        for (int i = 0; i < _dataList.Count; i++)
            CbxName.Items[i] = (ReferenceEquals(_dataList[i], cur) ? "*" : "") + _getName(_dataList[i]);
    }

    private void CbxName_SelectedIndexChanged(object? sender, EventArgs e)
    {
        // The index is recorded in every mode, but data is loaded only while browsing, so an edit
        // in progress isn't overwritten.
        _lastSelectIndex = CbxName.SelectedIndex;
        if (_dataList != null && CbxName.SelectedIndex >= 0 && FormMode == EnumFormMode.Browse)
            DataToForm(_dataList[CbxName.SelectedIndex]);
    }

    private void LimitCbxNameToEditingItem()
    {
        string text = CbxName.Text;
        // The handler is detached so that clearing and refilling the items doesn't count as a
        // selection. The combo then holds only the edited name, which the user may retype in
        // DropDown style.
        CbxName.SelectedIndexChanged -= CbxName_SelectedIndexChanged;
        CbxName.Items.Clear();
        CbxName.Items.Add(text);
        CbxName.SelectedIndex = 0;
        CbxName.Text = text;
        CbxName.SelectedIndexChanged += CbxName_SelectedIndexChanged;
    }

    /// <summary>名前が他のアイテムと重複していれば true</summary>
    private bool CheckNameIfExist(int exceptIndex)
    {
        string name = CbxName.Text.Trim();
        // Compares the trimmed text exactly with every other item's name; exceptIndex keeps the
        // edited item from matching itself.
        return _dataList!.Where((d, i) => i != exceptIndex && _getName(d) == name).Any();
    }

    //=== モード ===

    public EnumFormMode FormMode
    {
        get => _formMode;
        set
        {
            // Assigning the same mode does nothing and raises no event.
            if (_formMode == value) return;
            _formMode = value;
            FormModeChanged();
            OnFormModeChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    private void FormModeChanged()
    {
        bool browse = FormMode == EnumFormMode.Browse;
        CbxName.DropDownStyle = browse ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
        if (!browse) LimitCbxNameToEditingItem();
        else if (_dataList != null) RefreshNames();
        // Read-only is lifted before the visibility update so it acts on editable controls; Browse
        // then locks them again.
        SetReadOnly(false);
        UpdateAttributeDrivenVisibility();
        if (browse) SetReadOnly(true);
        PnlBrowseBtn.Enabled = browse;
        PnlEditBtn.Enabled = !browse;
        PnlEditBtn.BackColor = browse ? Color.LightGray : Color.PaleGreen;
    }

    private void SetReadOnly(bool readOnly)
    {
        SetControlsReadOnly(EditTabCtrl, readOnly);
        SetControlsReadOnly(PnlTop, readOnly);
    }

    private void SetControlsReadOnly(Control parent, bool readOnly)
    {
        foreach (Control c in parent.Controls)
        {
            // The name combo is skipped; its style and items follow the mode instead.
            if (c == CbxName) continue;
            // Text boxes become read-only and check boxes and combos disabled. The recursion
            // reaches controls inside tables and tab pages.
            if (c is TextBox tb) tb.ReadOnly = readOnly;
            else if (c is CheckBox || c is ComboBox) c.Enabled = !readOnly;
            SetControlsReadOnly(c, readOnly);
        }
    }

    /// <summary>親フォームの開き方に応じて用途を切替える（Cam_UI_Machine2.SetFormMode と同じ）</summary>
    public void SetFormMode(FormMode fm, T? data = null)
    {
        // The flags are checked one after another, so when both are set, the ModeManage settings
        // win.
        if (fm.HasFlag(ELVOVEX.Forms.FormMode.ModeOneShotDataBrowse))
        {
            CbxName.Enabled = false;
            FormMode = EnumFormMode.Browse;
            PnlBrowseBtn.Visible = PnlEditBtn.Visible = false;
        }
        if (fm.HasFlag(ELVOVEX.Forms.FormMode.ModeManage))
        {
            CbxName.Enabled = true;
            FormMode = EnumFormMode.Browse;
            PnlBrowseBtn.Visible = PnlEditBtn.Visible = true;
        }
        if (data != null)
        {
            // Without a bound list, the given data is shown directly. With a list, the data is
            // selected only if it belongs to the list, which loads it in Browse mode.
            if (_dataList == null) DataToForm(data);
            else if (_dataList.IndexOf(data) >= 0) CbxName.SelectedIndex = _dataList.IndexOf(data);
        }
        else if (_dataList != null && _dataList.Count > 0)
        {
            // Without data, the last selection is restored if still in range; otherwise the first
            // item is selected.
            CbxName.SelectedIndex = _lastSelectIndex >= 0 && _lastSelectIndex < _dataList.Count ? _lastSelectIndex : 0;
        }
        // Raised even when FormMode did not change, so listeners refresh after every call.
        OnFormModeChanged?.Invoke(this, EventArgs.Empty);
    }

    //=== ボタン ===

    private void SetAsCurrent()
    {
        if (CbxName.SelectedIndex < 0 || _dataList == null) return;
        // A non-null list means Bind has run, so _setCurrent is set.
        _setCurrent!(_dataList[CbxName.SelectedIndex]);
        RefreshNames();
        OnCurrentItemChanged?.Invoke(this, EventArgs.Empty);
        // A change of current item is saved at once.
        OnSave?.Invoke(this, EventArgs.Empty);
    }

    private void BtnEditStart_Click(object? sender, EventArgs e)
    {
        if (_dataList == null || CbxName.SelectedIndex < 0) return;
        _editTarget = _dataList[CbxName.SelectedIndex];
        FormMode = EnumFormMode.Edit;
    }

    private void BtnCopy_Click(object? sender, EventArgs e)
    {
        int index = CbxName.SelectedIndex;
        if (_dataList == null || index < 0) return;
        T copy = _copy(_dataList[index]);
        // The copy is named after its source plus "_Copy", such as "EndMill_Copy", and appended at
        // the end.
        _setName(copy, _getName(_dataList[index]) + "_Copy");
        // The source index and the flag let cancel remove the unwritten copy and return to the
        // source item.
        _preCopySelectIndex = index;
        _cancelDeletesEntry = true;
        _dataList.Add(copy);
        RefreshNames();
        // Selected while still in Browse mode, so the copy's values are loaded before the mode
        // switches.
        CbxName.SelectedIndex = _dataList.Count - 1;
        _editTarget = copy;
        FormMode = EnumFormMode.Edit;
    }

    private void BtnDelFromList_Click(object? sender, EventArgs e)
    {
        if (_dataList == null) return;
        // The last remaining item can't be deleted; AtLeastOneMessage is shown instead.
        if (_dataList.Count <= 1)
        {
            ElvovexWinUtils.MessageOK(AtLeastOneMessage, CamPropRes.MsgConfirm, MessageBoxIcon.Information);
            return;
        }
        if (!ElvovexWinUtils.ConfirmYes(string.Format(CamPropRes.MsgConfirmDelete, CbxName.Text), CamPropRes.MsgConfirm, MessageBoxIcon.Question))
            return;
        int index = CbxName.SelectedIndex;
        if (index >= 0) Remove(_dataList[index]);
        RefreshNames();
        // Selects the item that moved into the freed slot, or the new last one: deleting index 2
        // of 3 selects 1.
        CbxName.SelectedIndex = Math.Min(index, _dataList.Count - 1);
        OnSave?.Invoke(this, EventArgs.Empty);
    }

    private void Remove(T item)
    {
        // The current reference is cleared first so it never points at a removed item.
        if (ReferenceEquals(_getCurrent!(), item)) _setCurrent!(null);
        _dataList!.Remove(item);
    }

    private void BtnEditFinish_Click(object? sender, EventArgs e)
    {
        // The target is found by reference; an item no longer in the list stops the write.
        int target = _editTarget != null && _dataList != null ? _dataList.IndexOf(_editTarget) : -1;
        if (target < 0 || !CheckNumbers()) return;
        if (CheckNameIfExist(target))
        {
            MessageBox.Show(CamPropRes.MsgNameExists);
            CbxName.Focus();
            return;
        }
        // 検査は複製に書き込んで行い、通ったものだけを対象アイテムへ書き込む
        T probe = _copy(_dataList![target]);
        // Validation sees the edited values on a copy, so a rejected edit leaves the real item
        // untouched and the form stays in Edit mode.
        FormToData(probe);
        if (!ValidateData(probe)) return;
        FormToData(_dataList[target]);
        // Once written, a copied item is kept.
        _cancelDeletesEntry = false;
        RefreshNames();
        // The full name list is restored before selecting, since Edit mode left a single combo
        // entry. No reload happens, because the mode is still Edit.
        CbxName.SelectedIndex = target;
        FormMode = EnumFormMode.Browse;
        OnSave?.Invoke(this, EventArgs.Empty);
    }

    private void BtnEditCancel_Click(object? sender, EventArgs e)
    {
        // Falls back to the last combo index when there is no edit target or no list.
        int target = _editTarget != null && _dataList != null ? _dataList.IndexOf(_editTarget) : _lastSelectIndex;
        if (_cancelDeletesEntry)
        {
            _cancelDeletesEntry = false;
            if (target >= 0) Remove(_dataList![target]);
            FormMode = EnumFormMode.Browse;
            // After an unwritten copy is removed, selection returns to the item it was copied
            // from, clamped to the list. The copy was appended last, so that index is unchanged.
            target = Math.Min(_preCopySelectIndex, _dataList!.Count - 1);
        }
        else
        {
            FormMode = EnumFormMode.Browse;
        }
        if (target >= 0 && _dataList != null)
        {
            CbxName.SelectedIndex = target;
            // Reloads from the stored item, so unsaved values left in the controls are dropped.
            DataToForm(_dataList[target]);
        }
    }
}
