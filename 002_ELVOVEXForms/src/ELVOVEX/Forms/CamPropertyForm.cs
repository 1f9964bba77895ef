/*
 * Lets the new tabbed form edit a legacy CamPropertyData. SetPropertyData keeps the legacy object
 * and builds a CamPropertyData2 view whose lists hold the same item objects, upcast. On save,
 * SaveToLocal writes the items and current selections back into the legacy lists, runs BeforeSave,
 * then writes the local file. The legacy SetPropertyData must therefore be called before a save,
 * or _data is null.
 */
using System;
using ELVOVEX.Libs;

namespace ELVOVEX.Forms
{
    /// <summary>
    /// 旧形式（フラット）の CamPropertyData を編集するプロパティ画面（CAM パネル・パス生成から開く）。
    /// MachineData / ToolData / PathData は MachineData2 / ToolData2 / PathData2 の派生なので、
    /// 同じアイテムを新スキーマのリストに載せて CamPropertyForm2 のタブで編集し、保存時に元のリストへ戻す。
    /// </summary>
    public class CamPropertyForm : CamPropertyForm2
    {
        private CamPropertyData _data;

        /// <summary>保存直前に CamPropertyData を差し替えるフック。</summary>
        public new Action<CamPropertyData> BeforeSave { get; set; }

        public void SetPropertyData(CamPropertyData data)
        {
            _data = data;
            var view = new CamPropertyData2();
            // The upcast keeps the same references, so edits made in the tabs change the legacy
            // items themselves.
            view.Machines.Items = data.Machines.Items.ConvertAll(m => (MachineData2)m);
            view.Machines.SetCurrentItem(data.Machines.GetCurrentItem());
            view.Tools.Items = data.Tools.Items.ConvertAll(t => (ToolData2)t);
            view.Tools.SetCurrentItem(data.Tools.GetCurrentItem());
            view.Paths.Items = data.Paths.Items.ConvertAll(p => (PathData2)p);
            view.Paths.SetCurrentItem(data.Paths.GetCurrentItem());
            SetPropertyData(view);
        }

        /// <summary>編集結果（アイテム・現在アイテム）を CamPropertyData へ戻し、そのローカルファイルへ保存する。</summary>
        protected override void SaveToLocal(CamPropertyData2 view)
        {
            CopyBack(_data.Machines, view.Machines.Items, view.Machines.CurrentItemIndex, m => MachineData2Converter.ToLegacy(m));
            CopyBack(_data.Tools, view.Tools.Items, view.Tools.CurrentItemIndex, ToolData2Converter.ToLegacy);
            CopyBack(_data.Paths, view.Paths.Items, view.Paths.CurrentItemIndex, PathData2Converter.ToLegacy);
            // Runs after the copy-back and before the file write, so the hook sees and may replace
            // the edited data.
            BeforeSave?.Invoke(_data);
            _data.SaveToLocalFile();
        }

        private static void CopyBack<T, T2>(NamedDataList<T> list, List<T2> items, int current, Func<T2, T> toLegacy) where T : class
        {
            // Items that are already T stay the same object; any other item is converted with
            // toLegacy.
            var edited = items.ConvertAll(i => (object)i as T ?? toLegacy(i));
            list.Items.Clear();   // 同じリストのまま入れ替える（CAM パネルのツリーが参照している）
            list.Items.AddRange(edited);
            // An index of -1 or one past the end leaves no current item.
            list.SetCurrentItem(current >= 0 && current < list.Items.Count ? list.Items[current] : null);
        }
    }
}
