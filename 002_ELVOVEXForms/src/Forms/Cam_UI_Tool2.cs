/*
 * Tool counterpart of the path page: controls built from ToolData2 groups are registered in
 * _controlMap, which LoadControls and SaveControls use, and the tool-shape combo drives which
 * fields are visible and enabled.
 */
using ELVOVEX.Libs;

namespace ELVOVEX.Forms;

/// <summary>
/// 工具ページ（CamPropertyForm2 の Tool タブ）。ToolData2 のグループから入力コントロールを作り、
/// ToolDataControlMap2 で対応付ける。工具形状の変更で表示・有効を切り替える。
/// </summary>
public class Cam_UI_Tool2 : Cam_UI_Data2<ToolData2>
{
    private readonly ToolDataControlMap2 _controlMap = new ToolDataControlMap2();
    private readonly ComboBox _cbxShape;

    public Cam_UI_Tool2() : base(d => d.Name, (d, name) => d.Name = name, d => d.CreateCopy())
    {
        BuildFields((p, c, l, get, set, t) => _controlMap.Register(new ToolDataControlMap2.Entry(p, c, l, get, set)));
        // BuildFields must have created a control named CbxShape_ToolShape before this lookup, or
        // indexing [0] throws.
        _cbxShape = (ComboBox)Controls.Find("CbxShape_ToolShape", true)[0];
        _cbxShape.SelectedIndexChanged += (s, e) => UpdateAttributeDrivenVisibility();
        FormMode = EnumFormMode.Browse;
    }

    public void SetDataList(ToolData2List tools) => Bind(tools.Items, tools.GetCurrentItem, tools.SetCurrentItem);

    protected override string AtLeastOneMessage => CamPropRes.MsgAtLeastOneTool;
    protected override void LoadControls(ToolData2 data) => _controlMap.LoadFrom(data);
    protected override void SaveControls(ToolData2 data) => _controlMap.SaveTo(data);

    /// <summary>
    /// When the combo holds no ToolShape, for example with nothing selected, Straight is assumed;
    /// only the shape is passed, with no item data.
    /// </summary>
    protected override void UpdateAttributeDrivenVisibility() =>
        _controlMap.UpdateVisibilityAndEnabled(ToolDataControlMap2.GetSelectedEnumValue(_cbxShape) as ToolShape? ?? ToolShape.Straight);
}
