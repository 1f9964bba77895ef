/*
 * Edits a list of PathData2 machining conditions on one page. BuildFields creates one input
 * control per group field and registers each in _controlMap, which LoadControls and SaveControls
 * use to copy values between the controls and an item. Changing the method combo re-runs
 * UpdateAttributeDrivenVisibility, and ValidateData rejects bad Z settings with a warning box.
 */
using ELVOVEX.Libs;

namespace ELVOVEX.Forms;

/// <summary>
/// 加工条件ページ（CamPropertyForm2 の Path タブ）。PathData2 のグループから入力コントロールを作り、
/// PathDataControlMap2 で対応付ける。加工方式（CbxMethod）の変更で表示・有効を切り替える。
/// </summary>
public class Cam_UI_Path2 : Cam_UI_Data2<PathData2>
{
    private readonly PathDataControlMap2 _controlMap = new PathDataControlMap2();
    private readonly ComboBox _cbxMethod;
    private readonly Label _lblTool = new Label { Name = "LblToolInfo", AutoSize = true, Anchor = AnchorStyles.Left };

    /// <summary>
    /// The three delegates tell the generic base how to read an item's name, rename it and copy it.
    /// </summary>
    public Cam_UI_Path2() : base(d => d.Name, (d, name) => d.Name = name, d => d.CreateCopy())
    {
        BuildFields((p, c, l, get, set, t) => _controlMap.Register(new PathDataControlMap2.Entry(p, c, l, get, set, t)));
        // Searches child controls recursively by name, so BuildFields must run first; if no
        // control named CbxMethod was created, indexing [0] throws.
        _cbxMethod = (ComboBox)Controls.Find("CbxMethod", true)[0];
        _cbxMethod.SelectedIndexChanged += (s, e) => UpdateAttributeDrivenVisibility();
        PnlTop.Controls.Add(_lblTool);
        FormMode = EnumFormMode.Browse;
    }

    /// <summary>
    /// Passes the list's own current-item getter and setter, so a selection made on the page
    /// becomes the PathData2List's current item directly.
    /// </summary>
    public void SetDataList(PathData2List paths) => Bind(paths.Items, paths.GetCurrentItem, paths.SetCurrentItem);

    /// <summary>現在の工具（表示のみ）</summary>
    public void SetCurrentTool(ToolData tool) =>
        _lblTool.Text = tool == null ? "" : $"{CamPropRes.LblToolInfo}: {tool.Name} (D{BaseUtils.StrF3(tool.Dia)})";

    protected override string AtLeastOneMessage => CamPropRes.MsgAtLeastOnePath;
    protected override void LoadControls(PathData2 data) => _controlMap.LoadFrom(data);
    protected override void SaveControls(PathData2 data) => _controlMap.SaveTo(data);

    protected override void UpdateAttributeDrivenVisibility()
    {
        // Prefers the combo's value so an unsaved choice takes effect at once, then falls back to
        // the shown item's Method, then to the enum's default when nothing is shown.
        var method = PathDataControlMap2.GetSelectedEnumValue(_cbxMethod) as ProcessMethod? ?? ShownItem?.Method ?? default;
        // With no shown item, the default PathData2 serves as the reference data.
        _controlMap.UpdateVisibilityAndEnabled(method, ShownItem ?? PathData2.GetDefault());
    }

    /// <summary>Z 高さ・Z ステップの検査（Z 層を使う方式のみ）</summary>
    protected override bool ValidateData(PathData2 data)
    {
        if (!PathData2AttributeResolver.IsUsedBy(typeof(ZLayerGroup), data.Method)) return true;
        // Checks run in order and the first failure wins: a ZStep of -1 yields MsgZStepPositive
        // without calling ValidateZHeights, and null means every check passed.
        string? error = data.ZLayer.ZStep < 0 ? CamPropRes.MsgZStepPositive
            : !data.ValidateZHeights(out string? reason) ? reason
            : !data.CheckZValues(BaseUtils.MAX_Z_COUNT) ? CamPropRes.MsgZCountExceeded
            : null;
        if (error == null) return true;
        MessageBox.Show(error, CamPropRes.MsgZHeightError, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
    }

    /// <summary>
    /// 現在の加工条件の名前付き平面（ワーク基準面・割出平面）が図面にあるか確かめる。
    /// 無ければこのまま閉じるか確認し、中止なら false。
    /// </summary>
    public bool ConfirmNamedPlanesExistOnClose()
    {
        var doc = RhinoDoc.ActiveDoc;
        var path = CurrentItem;
        // With no active document or no current item there is nothing to check, so closing goes
        // ahead.
        if (doc == null || path == null) return true;
        var missing = new[] { path.WorkSystem.OffsetPlaneName, path.WorkSystem.IndexedPlaneName }
            .Where(n => !CPlaneTransform.TryResolveBasePlane(doc, n, out _)).ToList();
        // Returns true when every name resolves; if both fail, both are joined with ", " in a
        // single Yes/No prompt, and Yes means close anyway.
        return missing.Count == 0 || ElvovexWinUtils.ConfirmYes(
            $"名前付き平面 {string.Join(", ", missing)} が図面にありません。このまま閉じますか？", CamPropRes.MsgConfirm, MessageBoxIcon.Warning);
    }
}
