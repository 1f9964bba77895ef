/*
 * Builds and drives a WinForms tree with two roots. The CAM-output root holds the target machine,
 * the tool paths with their tool, path, reference-plane, Z-layer and PV-list child nodes, and the
 * G-code files. The property root holds machines, tools and paths. Each rebuild clears all nodes
 * and recreates them from the bound CamOutput and CamPropertyData, so the group-node fields are
 * replaced every time. Lookups from a node to its data go through the parent group's list and the
 * node's Tag index. Insert, delete and move change those lists directly, then AfterListChanged
 * saves or notifies, rebuilds and reselects. The tree's check, label-edit, select and double-click
 * events are turned into this manager's events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ELVOVEX.Libs;

namespace IxneRa
{
    /// <summary>
    /// CAM パネルのツリー表示と操作。
    /// 「CAM出力」（出力先の加工機・ツールパス・Gコードファイル）と「プロパティ」（機械・工具・パス）の2系統。
    /// 項目ノードの Tag はリスト内の index（int）、グループや付帯ノードは -1。
    /// </summary>
    public class CamTreeViewManager
    {
        private readonly TreeView _tree;
        private CamOutput? _cam;
        private CamPropertyData? _prop;
        /// <summary>
        /// Group nodes from the latest rebuild. ListOf and ToolPathOf compare nodes to these by
        /// reference, so a node left from an earlier rebuild matches none of them.
        /// </summary>
        private TreeNode _outMachine, _toolPaths, _gcodes, _machines, _tools, _paths;
        /// <summary>
        /// True while RefreshTreeView rebuilds. The check and select handlers ignore changes made
        /// in that window, so setting Checked or SelectedNode from code raises no events.
        /// </summary>
        private bool _updating;

        public event EventHandler<NeedInsertNodeDataEventArgs>? OnNeedInsertNodeData;
        public event EventHandler<NeedEditNodeDataEventArgs>? OnNeedEditNodeData;
        public event EventHandler? OnToolPathOrderChanged;
        public event EventHandler<IEnumerable<NamedToolPathData>>? OnToolPathsRemoved;
        public event EventHandler<NamedToolPathData?>? OnToolPathNodeSelected;
        public event EventHandler<NamedToolPathData>? OnToolPathOutputCheckChanged;
        public event EventHandler<NamedToolPathData>? OnToolPathRenamed;
        public event EventHandler<GCodeFileInfo?>? OnGCodeFileNodeSelected;
        public event EventHandler<GCodeFileInfo>? OnRequestTransferGCodeToSim;

        public CamTreeViewManager(TreeView tree)
        {
            _tree = tree;
            _tree.HideSelection = false;
            _tree.CheckBoxes = true;     // ツールパスの出力対象（他のノードのチェックは受け付けない）
            _tree.LabelEdit = true;      // ツールパス名の変更
            _tree.ShowNodeToolTips = true;
            // Adds one image per NodeIcon value, keyed by its name. Node sets ImageKey to the same
            // name, so every NodeIcon needs an Icon resource of that name.
            _tree.ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
            foreach (NodeIcon icon in Enum.GetValues(typeof(NodeIcon)))
                _tree.ImageList.Images.Add(icon.ToString(), (Icon)Properties.Resources.ResourceManager.GetObject(icon.ToString()));

            // Only tool path nodes accept a user check. During a rebuild the cancel is skipped so
            // AddToolPathNode can set Checked.
            _tree.BeforeCheck += (_, e) => e.Cancel = !_updating && ToolPathOf(e.Node, false) == null;
            _tree.AfterCheck += (_, e) =>
            {
                // The new check state is written into the tool path's OutputEnabled before
                // listeners are told.
                if (_updating || ToolPathOf(e.Node, false) is not NamedToolPathData tp) return;
                tp.OutputEnabled = e.Node.Checked;
                OnToolPathOutputCheckChanged?.Invoke(this, tp);
            };
            // Label editing is limited to tool path nodes themselves, not their child nodes.
            _tree.BeforeLabelEdit += (_, e) => e.CancelEdit = ToolPathOf(e.Node, false) == null;
            _tree.AfterLabelEdit += (_, e) =>
            {
                // A null label (text left unchanged) or an all-whitespace label cancels the edit
                // and keeps the old text. Otherwise the trimmed label becomes the tool path's
                // name.
                if (ToolPathOf(e.Node, false) is not NamedToolPathData tp || string.IsNullOrWhiteSpace(e.Label)) { e.CancelEdit = true; return; }
                tp.Name = e.Label.Trim();
                OnToolPathRenamed?.Invoke(this, tp);
            };
            _tree.AfterSelect += (_, e) =>
            {
                if (_updating) return;                 // 作り直しで選択を戻すのはクリックではない
                // Both events fire on every user selection, each with null when the node is not of
                // its kind. withChildren true means selecting a tool path's tool or path child
                // still reports that tool path.
                OnToolPathNodeSelected?.Invoke(this, ToolPathOf(e.Node, true));
                OnGCodeFileNodeSelected?.Invoke(this, GetDataFromNode(e.Node) as GCodeFileInfo);
            };
            _tree.NodeMouseDoubleClick += (_, e) =>
            {
                // Double-click acts only on G-code file nodes.
                if (GetDataFromNode(e.Node) is GCodeFileInfo g) OnRequestTransferGCodeToSim?.Invoke(this, g);
            };
        }

        /// <summary>
        /// Either argument may be null; that branch is then built with a placeholder label or zero
        /// counts and no items.
        /// </summary>
        public void BindCamData(CamOutput? camOutput, CamPropertyData? property)
        {
            _cam = camOutput;
            _prop = property;
            RefreshTreeView();
        }

        /// <summary>ツリーを作り直す（選択ノードは同じ位置のノードに戻す）</summary>
        public void RefreshTreeView()
        {
            // The selection is remembered by parent name, node name and Tag, because the clear
            // below discards the node objects. For example, a tool item at index 2 is kept as
            // ("tools", "tools", 2) and its group as ("prop", "tools", -1).
            var sel = _tree.SelectedNode;
            string? selParent = sel?.Parent?.Name, selName = sel?.Name;
            int selTag = sel?.Tag is int t ? t : -1;
            _updating = true;
            _tree.BeginUpdate();
            try
            {
                _tree.Nodes.Clear();
                // Node names, not texts, identify node kinds for FindNode and GetDataFromNode.
                // Texts carry counts and the current-item marker, so they change between rebuilds.
                var camRoot = Node("camout", "CAM出力", NodeIcon.CAMOUT, -1, _tree.Nodes);
                var m = _cam?.Machine;
                _outMachine = Node("outmachine", "加工機: " + (m?.Name ?? "(未設定)"), NodeIcon.CNC, -1, camRoot.Nodes);
                _toolPaths = Node("toolpaths", $"ツールパス ({_cam?.ToolPaths?.Count ?? 0})", NodeIcon.PATHS, -1, camRoot.Nodes);
                // Each tool path node gets its list index as Tag, so the i-th node maps back to
                // ToolPaths[i].
                for (int i = 0; i < (_cam?.ToolPaths?.Count ?? 0); i++) AddToolPathNode(_cam!.ToolPaths[i], i);
                _gcodes = Node("gcodes", $"Gコード ({_cam?.GCodeFiles.Count ?? 0})", NodeIcon.GCODE, -1, camRoot.Nodes);
                for (int i = 0; i < (_cam?.GCodeFiles.Count ?? 0); i++)
                {
                    var g = _cam!.GCodeFiles[i];
                    // The node shows only the file name; the full path and the target machine name
                    // go into the tooltip.
                    Node("gcode", System.IO.Path.GetFileName(g.FilePath), NodeIcon.GCODE, i, _gcodes.Nodes).ToolTipText = g.FilePath + " / " + g.Machine?.Name;
                }

                var propRoot = Node("prop", "プロパティ", NodeIcon.PROP, -1, _tree.Nodes);
                _machines = ItemNodes("machines", "機械", NodeIcon.CNC, _prop?.Machines.Items, _prop?.Machines.GetCurrentItem(), x => x.Name, propRoot);
                _tools = ItemNodes("tools", "工具", NodeIcon.TOOL, _prop?.Tools.Items, _prop?.Tools.GetCurrentItem(), x => $"{x.Name} (φ{x.Dia:0.###})", propRoot);
                _paths = ItemNodes("paths", "パス", NodeIcon.PATHS, _prop?.Paths.Items, _prop?.Paths.GetCurrentItem(), x => $"{x.Name} [{x.Method}]", propRoot);
                _tree.ExpandAll();
                // FindNode gives null when nothing matches, which leaves no selection. The
                // manager's select events stay silent here because _updating is still true.
                _tree.SelectedNode = FindNode(selParent, selName, selTag);
            }
            finally
            {
                // EndUpdate and the flag reset run in finally, so an exception during the rebuild
                // doesn't leave the tree in update mode with events ignored.
                _tree.EndUpdate();
                _updating = false;
            }
        }

        /// <summary>
        /// Both of these partial updates rebuild the whole tree.
        /// </summary>
        public void UpdatePropNodes() => RefreshTreeView();

        public void UpdateCamGCodeFileNodes() => RefreshTreeView();

        private void AddToolPathNode(NamedToolPathData tp, int index)
        {
            var n = Node("toolpath", tp.Name, NodeIcon.TOOLPATH, index, _toolPaths.Nodes);
            n.Checked = tp.OutputEnabled;
            // Broken tool paths are shown in red.
            if (tp.State == ToolPathState.Broken) n.ForeColor = Color.Red;
            Node("tool", $"工具: {tp.Tool?.Name}", NodeIcon.TOOL, -1, n.Nodes);
            Node("path", $"パス: {tp.Path?.Name} [{tp.Path?.Method}]", NodeIcon.PATH, -1, n.Nodes);
            // The plane text needs both RefPlane and Path. If either is null, the no-plane text is
            // shown.
            Node("refpl", tp.RefPlane == null || tp.Path == null ? i18n_Res.BasePlaneNoneDisplay
                : string.Format(i18n_Res.RefPlaneNodeFmt, tp.Path.OffsetPlaneDisplayName, tp.Path.EffectiveIndexedPlaneDisplayName), NodeIcon.REFPL, -1, n.Nodes);
            if (tp.ZLayers?.Count > 0) Node("zlayer", $"Zレイヤー × {tp.ZLayers.Count}", NodeIcon.ZLAYER, -1, n.Nodes);
            // Counts ZLayerPVLines when that list exists, else 1 if the single PVLine has points.
            // Example: ZLayerPVLines null and a PVLine of 5 points gives pv = 1. No node is added
            // when pv is 0.
            int pv = tp.ZLayerPVLines?.Count ?? (tp.PVLine?.Points.Count > 0 ? 1 : 0);
            if (pv > 0) Node("pvline", $"PVリスト × {pv}", NodeIcon.PVLINE, -1, n.Nodes);
        }

        // グループノードと、その下の項目ノード（現在の項目は先頭に "* "）
        private static TreeNode ItemNodes<T>(string name, string text, NodeIcon icon, List<T>? items, T? current, Func<T, string> label, TreeNode parent) where T : class
        {
            // Items share their group's Name and are told apart by parent name and Tag. The
            // current item is found by reference, so an equal but distinct object gets no "* ".
            // Items under the PATHS group use the PATH icon.
            var group = Node(name, text, icon, -1, parent.Nodes);
            for (int i = 0; i < (items?.Count ?? 0); i++)
                Node(name, (ReferenceEquals(items![i], current) ? "* " : "") + label(items[i]), icon == NodeIcon.PATHS ? NodeIcon.PATH : icon, i, group.Nodes);
            return group;
        }

        private static TreeNode Node(string name, string text, NodeIcon icon, int tag, TreeNodeCollection parent)
        {
            // Tag is always an int: -1 for groups and attached nodes. FindNode, GetDataFromNode
            // and the edit commands rely on this.
            var n = new TreeNode(text) { Name = name, Tag = tag, ImageKey = icon.ToString(), SelectedImageKey = icon.ToString() };
            parent.Add(n);
            return n;
        }

        private TreeNode? FindNode(string? parentName, string? name, int tag)
        {
            // With no previous selection, nothing is reselected.
            if (name == null) return null;
            // All walks depth-first. When several nodes share name, parent name and Tag, the first
            // is chosen; for example, the tool child of the first tool path wins over the same
            // child of later ones.
            return All(_tree.Nodes).FirstOrDefault(n => n.Name == name && n.Parent?.Name == parentName && (n.Tag is int t ? t : -1) == tag);
        }

        private static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            // Yields a parent before its children and recurses lazily through the whole tree.
            foreach (TreeNode n in nodes)
            {
                yield return n;
                foreach (var c in All(n.Nodes)) yield return c;
            }
        }

        public TreeNode? GetSelectedNode() => _tree.SelectedNode;

        public GCodeFileInfo? GetSelectedGCodeFile() => GetDataFromNode(_tree.SelectedNode) as GCodeFileInfo;

        /// <summary>項目ノードならリストの要素、加工機ノードなら出力先の機械、ツールパスの工具・パスノードならその工具・パス。他は null</summary>
        public object? GetDataFromNode(TreeNode? node)
        {
            if (node == null) return null;
            // Checked before the list lookup, because the target machine node has Tag -1 and its
            // parent is not a list group.
            if (node == _outMachine) return _cam?.Machine;
            // Child nodes named "tool" and "path" under a tool path resolve through that tool
            // path. Property items are named "tools" and "paths", so they don't reach these
            // branches.
            if (node.Name == "tool") return ToolPathOf(node, true)?.Tool;
            if (node.Name == "path") return ToolPathOf(node, true)?.Path;
            var list = ListOf(node.Parent);
            // Any other node maps through its parent group's list by Tag. Groups, attached nodes
            // (Tag -1) and out-of-range indices give null.
            return list != null && node.Tag is int i && i >= 0 && i < list.Count ? list[i] : null;
        }

        // グループノードが表すリスト
        private IList? ListOf(TreeNode? group) =>
            group == null ? null
            : group == _toolPaths ? _cam?.ToolPaths
            : group == _gcodes ? _cam?.GCodeFiles
            : group == _machines ? _prop?.Machines.Items
            : group == _tools ? _prop?.Tools.Items
            : group == _paths ? _prop?.Paths.Items
            : null;

        // ツールパスノード（withChildren なら その下のノードも）のツールパス
        private NamedToolPathData? ToolPathOf(TreeNode? node, bool withChildren)
        {
            // With withChildren, a node two levels under the tool path group (tool, path,
            // reference plane, Z-layer, PV-list) is lifted to its tool path node.
            if (withChildren && node?.Parent?.Parent == _toolPaths) node = node!.Parent;
            return node?.Parent == _toolPaths && node != null ? GetDataFromNode(node) as NamedToolPathData : null;
        }

        /// <summary>
        /// Compared by reference with the three property lists.
        /// </summary>
        private bool IsPropList(IList list) => _prop != null && (list == _prop.Machines.Items || list == _prop.Tools.Items || list == _prop.Paths.Items);

        // 変更後：プロパティはファイルへ保存、ツールパスは順序変更を通知、ツリーを作り直して node の位置を選ぶ
        private void AfterListChanged(IList list, TreeNode group, int selectIndex)
        {
            // A change to a property list is written to the local file at once; a change to the
            // tool path list only raises OnToolPathOrderChanged.
            if (IsPropList(list)) _prop!.SaveToLocalFile();
            if (list == _cam?.ToolPaths) OnToolPathOrderChanged?.Invoke(this, EventArgs.Empty);
            // The group name is taken before the rebuild, because the rebuild discards the group
            // node passed in.
            string name = group.Name;
            RefreshTreeView();
            // The new group is found by name with Tag -1, which skips item nodes that share its
            // name.
            var g = All(_tree.Nodes).First(n => n.Name == name && n.Tag is int t && t == -1);
            // An out-of-range index such as -1 selects the group. Unlike the reselection inside
            // the rebuild, this assignment raises the select events, because _updating is false
            // again.
            _tree.SelectedNode = selectIndex >= 0 && selectIndex < g.Nodes.Count ? g.Nodes[selectIndex] : g;
        }

        /// <summary>選択中のグループの末尾、または選択中の項目の位置に新しい項目を入れる（データは OnNeedInsertNodeData で作る）</summary>
        public void InsertSelectedItem()
        {
            var node = _tree.SelectedNode;
            if (node == null) return;
            // Works with either a group or an item selected. A selected group inserts with index
            // -1, at the end; a selected item inserts at its own index.
            var group = ListOf(node) != null ? node : node.Parent;
            var list = ListOf(group);
            // G-code files can't be inserted from the tree.
            if (list == null || list == _cam?.GCodeFiles) return;
            int index = group == node ? -1 : (int)node.Tag;
            var e = new NeedInsertNodeDataEventArgs(index, null, list);
            OnNeedInsertNodeData?.Invoke(this, e);
            // The handler creates the data and places it in the list. No InsertData means nothing
            // was added.
            if (e.InsertData == null) return;
            // If the new data is not in the list, IndexOf gives -1 and the group is selected.
            AfterListChanged(list, group!, list.IndexOf(e.InsertData));
        }

        /// <summary>選択中の項目を削除する</summary>
        public void DeleteSelectedItem()
        {
            var node = _tree.SelectedNode;
            var list = ListOf(node?.Parent);
            // Only item nodes under a list group can be deleted, G-code files included.
            if (list == null || node!.Tag is not int i || i < 0 || i >= list.Count) return;
            var item = list[i];
            switch (item)
            {
                // Property items go through their collection's Remove rather than RemoveAt on the
                // list.
                case MachineData m: _prop!.Machines.Remove(m); break;
                case ToolData t: _prop!.Tools.Remove(t); break;
                case PathData p: _prop!.Paths.Remove(p); break;
                default: list.RemoveAt(i); break;
            }
            // Listeners get the removed tool path after it has left the list but before the tree
            // is rebuilt.
            if (item is NamedToolPathData tp) OnToolPathsRemoved?.Invoke(this, new[] { tp });
            // Selects the item that moved into the freed slot, or the new last one. Deleting index
            // 2 of 3 selects index 1; deleting the only item gives -1 and selects the group.
            AfterListChanged(list, node.Parent!, Math.Min(i, list.Count - 1));
        }

        public void UpSelectedItem() => MoveSelectedItem(-1);

        public void DownSelectedItem() => MoveSelectedItem(+1);

        private void MoveSelectedItem(int step)
        {
            var node = _tree.SelectedNode;
            var list = ListOf(node?.Parent);
            // Moves past either end are ignored: Up at index 0 or Down at the last index does
            // nothing. Otherwise the two items swap in place through the IList indexer, and the
            // moved item stays selected at i + step.
            if (list == null || node!.Tag is not int i || i + step < 0 || i + step >= list.Count) return;
            (list[i], list[i + step]) = (list[i + step], list[i]);
            AfterListChanged(list, node.Parent!, i + step);
        }

        /// <summary>
        /// 選択中の項目を編集する（OnNeedEditNodeData で編集画面を開く）。プロパティ側は IsPropNode=true
        /// （グループなら現在の項目）、CAM 出力側の加工機・工具・パスは false。ツールパスは名前の変更。
        /// </summary>
        public void EditSelectedItem()
        {
            var node = _tree.SelectedNode;
            if (node == null) return;
            var data = GetDataFromNode(node);
            // A property node is a property group, or an item whose parent list is a property
            // list. When the parent is not a list group, an empty array is passed, so IsPropList
            // gives false.
            bool isProp = node == _machines || node == _tools || node == _paths || IsPropList(ListOf(node.Parent) ?? new object[0]);
            // A property group edits its current item, or the first item when none is current.
            if (node == _machines) data = _prop?.Machines.GetCurrentItem() ?? _prop?.Machines.Items.FirstOrDefault();
            else if (node == _tools) data = _prop?.Tools.GetCurrentItem() ?? _prop?.Tools.Items.FirstOrDefault();
            else if (node == _paths) data = _prop?.Paths.GetCurrentItem() ?? _prop?.Paths.Items.FirstOrDefault();
            // G-code files have no edit screen.
            if (data == null || data is GCodeFileInfo) return;
            // Editing a tool path means renaming it in place.
            if (data is NamedToolPathData) { node.BeginEdit(); return; }
            // Tag is passed as the index: -1 for groups and for attached nodes such as the target
            // machine or a tool path's tool.
            var e = new NeedEditNodeDataEventArgs(data, node, isProp, node.Tag is int t ? t : -1);
            OnNeedEditNodeData?.Invoke(this, e);
            // The handler decides whether the tree must be rebuilt after the edit.
            if (e.NeedRefreshTreeView) RefreshTreeView();
        }
    }
}
