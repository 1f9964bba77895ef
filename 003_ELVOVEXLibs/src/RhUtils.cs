/*
 * Gathers static helpers for a Rhino document: logging, tool-path layers under one parent,
 * deletion by id, layer, name or block prefix, naming and user strings, picking, importing a file
 * as a block, and text dots. Every layer lookup and creation goes through LayerFullPath, so a
 * short ELVOVEX_TP_ name and its full path reach the same layer. PrepareToolPathLayers fills the
 * static layer-index properties that other code reads. DeleteToolPathLayers sets them back to -1
 * before purging the tree.
 */
using System;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace ELVOVEX.Libs
{
    /// <summary>Rhino ドキュメント操作の共通ヘルパー（メッセージ、レイヤー、注記）</summary>
    public static class RhUtils
    {
        // ── メッセージ（Log 経由でファイルとコマンドラインへ）──
        public static void DebugStr(string msg) => Log.DebugRaw(msg);

        public static void Error(string msg) => Log.ErrorRaw(msg);

        // ── ツールパス用レイヤー: ELVOVEX_TP_* は ELVOVEX_CAM の子レイヤー（ELVOVEX_CAM::ELVOVEX_TP_CALC …）──
        /// <summary>計算結果のツールパス図形レイヤー（PrepareToolPathLayers 前は -1）</summary>
        public static int ToolPathCalcLayerId { get; private set; } = -1;
        /// <summary>退避・接続（リトラクト）図形のレイヤー</summary>
        public static int ToolPathCalcRetLayerId { get; private set; } = -1;
        /// <summary>PV リストの工具軸ベクトルのレイヤー</summary>
        public static int ToolPathPvVectorLayerId { get; private set; } = -1;
        /// <summary>姿勢ヒント（TextDot・X 方向）のレイヤー</summary>
        public static int ToolPathHintLayerId { get; private set; } = -1;
        /// <summary>解釈できなかった指示（Leader など）の複製を置くレイヤー</summary>
        public static int ToolPathErrorLayerId { get; private set; } = -1;

        /// <summary>ELVOVEX_CAM 配下のツールパス用レイヤーを用意して各 Id を設定する。1 つでも作れなければ false</summary>
        public static bool PrepareToolPathLayers(this RhinoDoc doc)
        {
            // A null document returns false without touching the stored indices.
            if (doc == null) return false;
            // Each lookup creates the layer and any missing parents, giving -1 only when a layer
            // cannot be added. The indices are static, so they belong to the document prepared
            // last.
            ToolPathCalcLayerId = GetLayerIndex_ForceCreate(doc, BaseUtils.ELVOVEX_LAYER_CALC);
            ToolPathCalcRetLayerId = GetLayerIndex_ForceCreate(doc, BaseUtils.ELVOVEX_LAYER_CALC_RET);
            ToolPathPvVectorLayerId = GetLayerIndex_ForceCreate(doc, BaseUtils.ELVOVEX_LAYER_PV_VECTOR);
            ToolPathHintLayerId = GetLayerIndex_ForceCreate(doc, "ELVOVEX_TP_HINT");
            ToolPathErrorLayerId = GetLayerIndex_ForceCreate(doc, "ELVOVEX_TP_ERROR");
            return ToolPathCalcLayerId >= 0 && ToolPathCalcRetLayerId >= 0 && ToolPathPvVectorLayerId >= 0
                && ToolPathHintLayerId >= 0 && ToolPathErrorLayerId >= 0;
        }

        /// <summary>ELVOVEX_CAM レイヤー（子レイヤーと上の図形ごと）と未使用の PV ブロック定義を削除する</summary>
        public static bool DeleteToolPathLayers(RhinoDoc doc)
        {
            // The indices are reset before purging, whatever the purge returns, so none of them
            // keeps pointing at a deleted layer.
            ToolPathCalcLayerId = ToolPathCalcRetLayerId = ToolPathPvVectorLayerId = ToolPathHintLayerId = ToolPathErrorLayerId = -1;
            bool ok = PurgeLayerTree(doc, BaseUtils.ELVOVEX_LAYER_TP);
            // The result reflects only the layer purge. The count of deleted block definitions is
            // discarded.
            DeleteUnusedCamPvBlockDefs(doc);
            return ok;
        }

        /// <summary>レイヤーの index（"::" 区切りのフルパスも可）。無ければ -1</summary>
        public static int FindLayerIndex(RhinoDoc doc, string layerName) => doc.Layers.FindByFullPath(LayerFullPath(layerName), -1);

        public static bool LayerVisible(RhinoDoc doc, string layerName, bool visible)
        {
            // Unlike the ForceCreate lookup, this never creates a missing layer and reports false
            // instead.
            int idx = FindLayerIndex(doc, layerName);
            if (idx < 0) return false;
            var layer = doc.Layers[idx];
            if (layer == null) return false;
            layer.IsVisible = visible;
            return true;
        }

        public static void SetObjectLayer(RhinoDoc doc, RhinoObject obj, string layerName)
        {
            if (obj == null) return;
            // The target layer is created if missing before the object is moved onto it.
            obj.Attributes.LayerIndex = GetLayerIndex_ForceCreate(doc, layerName);
            obj.CommitChanges();
        }

        /// <summary>計算レイヤーに移し、オブジェクト色を付ける</summary>
        public static void SetObjectToToolpathLayer(RhinoDoc doc, RhinoObject obj, Color color)
        {
            if (obj == null) return;
            obj.Attributes.LayerIndex = GetLayerIndex_ForceCreate(doc, BaseUtils.ELVOVEX_LAYER_CALC);
            obj.Attributes.ObjectColor = color;
            // Without ColorFromObject, the display would take the layer colour and ignore
            // ObjectColor.
            obj.Attributes.ColorSource = ObjectColorSource.ColorFromObject;
            obj.CommitChanges();
        }

        // ── 削除 ──
        public static int DeleteObjectsByID(RhinoDoc doc, IEnumerable<Guid> ids) =>
            ids == null ? 0 : ids.Count(id => id != Guid.Empty && doc.Objects.Delete(id, true));

        /// <summary>
        /// The ids are gathered into a list first, so the object table is not changed while it is
        /// being enumerated.
        /// </summary>
        public static int DeleteObjectsByLayerIndex(RhinoDoc doc, int layerIndex) =>
            DeleteObjectsByID(doc, doc.Objects.Where(o => o.Attributes.LayerIndex == layerIndex).Select(o => o.Id).ToList());

        /// <summary>
        /// Same pattern for objects found by name. An empty or null name matches nothing and
        /// deletes 0.
        /// </summary>
        public static int DeleteObjectsByName(RhinoDoc doc, string name) =>
            DeleteObjectsByID(doc, GetObjectsByName(doc, name).Select(o => o.Id).ToList());

        /// <summary>インスタンスの無い ElvovexCamPV* ブロック定義を削除する</summary>
        public static int DeleteUnusedCamPvBlockDefs(RhinoDoc doc) =>
            doc.InstanceDefinitions.Where(d => d.Name.StartsWith(BaseUtils.ELVOVEX_BLOCK_PREFIX_CAMPV, StringComparison.Ordinal) && d.GetReferences(0).Length == 0)
                .ToList().Count(d => doc.InstanceDefinitions.Delete(d.Index, true, true));

        /// <summary>
        /// blockPrefix で始まるブロック（インスタンスごと）とレイヤーツリーを削除する。
        /// ブロック内ブロックなどで 1 回で消えきらない場合に備え、最大 maxRepeat 回まで繰り返す
        /// </summary>
        public static bool DeleteLayerTreeWithBlocksRepeating(RhinoDoc doc, string layerName, string blockPrefix, int maxRepeat)
        {
            // Runs at least once even when maxRepeat is zero or negative. It returns true as soon
            // as neither the layer nor any prefixed block definition remains.
            for (int i = 0; i < Math.Max(1, maxRepeat); i++)
            {
                // The matching definitions are listed first, so the definition table is not
                // enumerated while it changes.
                foreach (var d in doc.InstanceDefinitions.Where(d => d.Name.StartsWith(blockPrefix, StringComparison.Ordinal)).ToList())
                    doc.InstanceDefinitions.Delete(d.Index, true, true);
                PurgeLayerTree(doc, layerName);
                if (FindLayerIndex(doc, layerName) < 0 && !doc.InstanceDefinitions.Any(d => d.Name.StartsWith(blockPrefix, StringComparison.Ordinal)))
                    return true;
            }
            // Reached only when the tree or a prefixed block still exists after every pass.
            return false;
        }

        // レイヤーツリーを図形ごと削除（現在レイヤーがツリー内なら Default 側へ移す）
        private static bool PurgeLayerTree(RhinoDoc doc, string layerName)
        {
            int idx = FindLayerIndex(doc, layerName);
            // A missing layer counts as already removed.
            if (idx < 0) return true;
            var current = doc.Layers[doc.Layers.CurrentLayerIndex];
            // Appending "::" to both paths makes the test match whole path segments. For example,
            // "A::BC::" does not start with "A::B::", so only layers inside the tree match.
            // Because the current layer cannot be purged, the first layer outside the tree is made
            // current, or a new "Default" layer when none exists.
            if (current != null && (current.FullPath + "::").StartsWith(doc.Layers[idx].FullPath + "::", StringComparison.OrdinalIgnoreCase))
            {
                var other = doc.Layers.FirstOrDefault(l => !(l.FullPath + "::").StartsWith(doc.Layers[idx].FullPath + "::", StringComparison.OrdinalIgnoreCase));
                int otherIdx = other?.Index ?? doc.Layers.Add(new Layer { Name = "Default" });
                doc.Layers.SetCurrentLayerIndex(otherIdx, true);
            }
            return doc.Layers.Purge(idx, true);
        }

        // ── オブジェクト ──
        /// <summary>選ばれたオブジェクトと、それらが属するグループの全メンバー（重複なし）</summary>
        public static IEnumerable<RhinoObject> CollectWithGroupMembers(RhinoDoc doc, ObjRef[] objRefs)
        {
            // seen removes duplicates across the picked objects and across the groups they share.
            // The method is a lazy iterator, so nothing runs until the result is enumerated.
            var seen = new HashSet<Guid>();
            foreach (var r in objRefs ?? new ObjRef[0])
            {
                var obj = r?.Object();
                if (obj == null) continue;
                if (seen.Add(obj.Id)) yield return obj;
                // A null group list is treated as no groups.
                foreach (int g in obj.Attributes.GetGroupList() ?? new int[0])
                    foreach (var m in doc.Groups.GroupMembers(g))
                        if (seen.Add(m.Id)) yield return m;
            }
        }

        /// <summary>
        /// An empty or null name matches no object, so unnamed objects are never returned.
        /// </summary>
        public static RhinoObject[] GetObjectsByName(RhinoDoc doc, string name) =>
            doc.Objects.Where(o => !string.IsNullOrEmpty(name) && o.Name == name).ToArray();

        public static void SetObjectName(RhinoDoc doc, RhinoObject obj, string name)
        {
            if (obj == null) return;
            // A null name is stored as an empty string, which clears the object's name.
            obj.Attributes.Name = name ?? "";
            obj.CommitChanges();
        }

        public static void SetObjectsName(RhinoDoc doc, RhinoObject[] objs, string name)
        {
            foreach (var o in objs ?? new RhinoObject[0]) SetObjectName(doc, o, name);
        }

        /// <summary>同じ名前の他オブジェクトの名前を消してから、objRef に名前を付ける（名前を一意にする）</summary>
        public static void ClearSetObjectName(RhinoDoc doc, ObjRef objRef, string name)
        {
            var obj = objRef?.Object();
            if (obj == null) return;
            // Other holders of the name are cleared first, so that obj ends up as the only object
            // with this name.
            SetObjectsName(doc, GetObjectsByName(doc, name).Where(o => o.Id != obj.Id).ToArray(), "");
            SetObjectName(doc, obj, name);
        }

        /// <summary>ユーザー文字列を設定する（value=null で削除）。commit で変更を確定する</summary>
        public static bool SetUserString(RhinoDoc doc, RhinoObject obj, string key, string value, bool commit)
        {
            if (obj == null || !obj.Attributes.SetUserString(key, value)) return false;
            // With commit false, a successful attribute change returns true without committing,
            // and the caller has to commit later.
            return !commit || obj.CommitChanges();
        }

        public static void VisibleObjects(List<RhinoObject> objs, bool visible)
        {
            foreach (var o in objs ?? new List<RhinoObject>())
            {
                // Null objects and objects no longer in a document are skipped.
                if (o?.Document == null) continue;
                if (visible) o.Document.Objects.Show(o.Id, true);
                else o.Document.Objects.Hide(o.Id, true);
            }
        }

        /// <summary>1 つ選ばせる（事前選択も可）。中止・失敗は null</summary>
        public static ObjRef PickOne(RhinoDoc doc, string msg, ObjectType filter = ObjectType.None, bool afterUnselect = true)
        {
            var go = new GetObject();
            go.SetCommandPrompt(msg);
            go.GeometryFilter = filter;
            // An object selected before the command starts is accepted as the pick.
            go.EnablePreSelect(true, true);
            go.Get();
            // Cancel, or any other non-success result, gives null.
            if (go.CommandResult() != Rhino.Commands.Result.Success) return null;
            var objRef = go.Object(0);
            if (afterUnselect)
            {
                doc.Objects.UnselectAll();
                doc.Views.Redraw();
            }
            return objRef;
        }

        // ── ファイル ──
        /// <summary>3dm ファイルを現在のドキュメントへインポートする</summary>
        public static bool ImportFile(RhinoDoc doc, string path)
        {
            // A null document or a missing file logs an error and returns false.
            if (doc == null || !System.IO.File.Exists(path)) { Error("インポートするファイルがありません: " + path); return false; }
            return doc.Import(path);
        }

        /// <summary>
        /// 3dm ファイルの図形をブロック定義 blockName（既存なら置き換え）にして原点にインスタンスを 1 つ置く。
        /// mergeLayers=false なら図形はすべて layerName に、true ならファイルのレイヤーのまま。図形が無ければ Guid.Empty
        /// </summary>
        public static Guid InsertFileAsBlock(RhinoDoc doc, string path, string blockName, string layerName, bool mergeLayers)
        {
            // The largest runtime serial number before the import, or 0 for an empty document,
            // splits the existing objects from those the import adds.
            uint before = doc.Objects.Select(o => o.RuntimeSerialNumber).DefaultIfEmpty(0u).Max();
            if (!ImportFile(doc, path)) return Guid.Empty;
            var added = doc.Objects.Where(o => o.RuntimeSerialNumber > before).ToList();
            if (added.Count == 0) return Guid.Empty;
            int layer = GetLayerIndex_ForceCreate(doc, layerName);
            // Attributes are duplicated before the originals are deleted. With mergeLayers false,
            // every copy is moved to layerName.
            var attrs = added.Select(o =>
            {
                var a = o.Attributes.Duplicate();
                if (!mergeLayers) a.LayerIndex = layer;
                return a;
            }).ToList();
            var geoms = added.Select(o => o.Geometry).ToList();
            // The imported objects are removed, so their geometry exists only inside the block
            // definition.
            DeleteObjectsByID(doc, added.Select(o => o.Id).ToList());
            var old = doc.InstanceDefinitions.Find(blockName);
            // Any existing definition with this name is deleted first, so Add can reuse the name.
            if (old != null) doc.InstanceDefinitions.Delete(old.Index, true, true);
            int idx = doc.InstanceDefinitions.Add(blockName, path, Point3d.Origin, geoms, attrs);
            // A failed definition gives Guid.Empty. Otherwise one instance is placed at the origin
            // on layerName, whatever mergeLayers is.
            return idx < 0 ? Guid.Empty : doc.Objects.AddInstanceObject(idx, Transform.Identity, new ObjectAttributes { LayerIndex = layer });
        }

        /// <summary>レイヤー名からフルパスを返す（"::" を含む名前はそのまま）</summary>
        public static string LayerFullPath(string layerName) =>
            !layerName.Contains("::") && layerName.StartsWith("ELVOVEX_TP_", StringComparison.Ordinal)
                ? BaseUtils.ELVOVEX_LAYER_TP + "::" + layerName
                : layerName;

        /// <summary>レイヤーの index を返す。無ければ親レイヤーも含めて作成する</summary>
        public static int GetLayerIndex_ForceCreate(RhinoDoc doc, string layerName)
        {
            string fullPath = LayerFullPath(layerName);
            // UnsetIntIndex is the not-found result, so any non-negative index means the layer
            // already exists.
            int idx = doc.Layers.FindByFullPath(fullPath, RhinoMath.UnsetIntIndex);
            if (idx >= 0) return idx;

            // Example: if "P::Q::R" is not found, the new layer is named "R" and the parent path
            // "P::Q" is resolved or created first, recursing down to "P". A name without "::"
            // becomes a top-level layer.
            int sep = fullPath.LastIndexOf("::", StringComparison.Ordinal);
            var layer = new Layer { Name = sep < 0 ? fullPath : fullPath.Substring(sep + 2) };
            if (sep >= 0)
            {
                int parentIdx = GetLayerIndex_ForceCreate(doc, fullPath.Substring(0, sep));
                // If the parent cannot be made, creation stops and -1 is returned.
                if (parentIdx < 0) return -1;
                layer.ParentLayerId = doc.Layers[parentIdx].Id;
            }
            return doc.Layers.Add(layer);
        }

        // ── 注記 ──
        /// <summary>図形の代表点（曲線は始点、点はその位置、他は外接箱中心）に TextDot を置く</summary>
        public static Guid AddTextDot(RhinoDoc doc, RhinoObject obj, string text, string layerName)
        {
            GeometryBase geo = obj?.Geometry;
            if (geo == null) return Guid.Empty;
            Point3d pt = geo switch
            {
                Curve c => c.PointAtStart,
                Point p => p.Location,
                _ => geo.GetBoundingBox(true).Center,
            };
            return AddTextDot(doc, pt, text, layerName);
        }

        public static Guid AddTextDot(RhinoDoc doc, Point3d pt, string text, string layerName)
        {
            // The target layer is created if it does not exist yet.
            var attrs = new ObjectAttributes { LayerIndex = GetLayerIndex_ForceCreate(doc, layerName) };
            return doc.Objects.Add(new TextDot(text, pt), attrs);
        }
    }
}
