/*
 * Helpers that create, fill, place and remove Rhino block definitions by name. Each method looks
 * the definition up with InstanceDefinitions.Find. When the document is null or the name is
 * unknown, they return false, zero or Guid.Empty, except AddObjectsToBlock, which creates a
 * missing definition. AddObjectsToBlock moves document objects into a definition and
 * UnpackBlockGeometry copies them back out. The delete methods remove the instances alone, or the
 * definition together with its instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace ELVOVEX.Forms
{
    /// <summary>
    /// SIM 用ブロック（機械部位）の定義・配置・解除のユーティリティ
    /// </summary>
    public static class ElvovexUtilsBlock
    {
        /// <summary> 指定名のブロック定義が存在するか </summary>
        public static bool IsBlockDefExists(RhinoDoc doc, string blockName)
            => doc != null && !string.IsNullOrEmpty(blockName) && doc.InstanceDefinitions.Find(blockName) != null;

        /// <summary>
        /// 図形をブロック定義に入れる（定義が既にあれば追加）。元の図形はブロックに取り込まれるので文書から削除する。
        /// </summary>
        public static bool AddObjectsToBlock(RhinoDoc doc, string blockName, ObjRef[] objRefs)
        {
            // Null references and unresolved objects are dropped and duplicates removed, so an
            // object picked twice is added and deleted once. A null or empty array returns false.
            var objs = (objRefs ?? new ObjRef[0]).Select(r => r?.Object()).Where(o => o != null).Distinct().ToList();
            if (doc == null || string.IsNullOrEmpty(blockName) || objs.Count == 0) return false;

            var geoms = new List<GeometryBase>();
            var attrs = new List<ObjectAttributes>();
            var def = doc.InstanceDefinitions.Find(blockName);
            // An existing definition is rewritten with its old objects plus the new ones, since
            // ModifyGeometry takes the full object list. The geometry and attribute lists stay
            // index-aligned.
            if (def != null)
                foreach (var o in def.GetObjects()) { geoms.Add(o.Geometry); attrs.Add(o.Attributes); }
            foreach (var o in objs) { geoms.Add(o.Geometry); attrs.Add(o.Attributes); }

            // A new definition uses the world origin as its base point. Add returns the definition
            // index, negative on failure.
            bool ok = def != null
                ? doc.InstanceDefinitions.ModifyGeometry(def.Index, geoms, attrs)
                : doc.InstanceDefinitions.Add(blockName, "ELVOVEX SIM", Point3d.Origin, geoms, attrs) >= 0;
            if (!ok) return false;
            // The originals are deleted only after the definition was written, so a failure leaves
            // the document as it was.
            foreach (var o in objs) doc.Objects.Delete(o, true);
            ELVOVEX.Libs.RhUtils.DebugStr("AddObjectsToBlock: " + blockName + " +" + objs.Count);
            return true;
        }

        /// <summary> ブロックのインスタンスを配置する（xform 省略時は原点に恒等配置）。失敗時は Guid.Empty </summary>
        public static Guid InsertInstance(RhinoDoc doc, string blockName, Transform? xform)
        {
            var def = doc?.InstanceDefinitions.Find(blockName);
            return def == null ? Guid.Empty : doc.Objects.AddInstanceObject(def.Index, xform ?? Transform.Identity);
        }

        /// <summary> ブロックのすべてのインスタンスを削除する（定義は残す） </summary>
        public static int DeleteAllInstances(RhinoDoc doc, string blockName)
        {
            var def = doc?.InstanceDefinitions.Find(blockName);
            // Count with a predicate both deletes and counts: only instances whose deletion
            // returned true are counted.
            return def == null ? 0 : def.GetReferences(0).Count(i => doc.Objects.Delete(i, true));
        }

        /// <summary> ブロック定義とすべてのインスタンスを削除する </summary>
        public static bool DeleteBlockAndAllInstances(RhinoDoc doc, string blockName)
        {
            var def = doc?.InstanceDefinitions.Find(blockName);
            return def != null && doc.InstanceDefinitions.Delete(def.Index, true, true);
        }

        /// <summary> ブロック定義の図形を文書へ戻し（元のレイヤー・属性）、インスタンスと定義を削除する </summary>
        public static bool UnpackBlockGeometry(RhinoDoc doc, string blockName)
        {
            var def = doc?.InstanceDefinitions.Find(blockName);
            if (def == null) return false;
            // Each object goes back with its own attributes, so layer and properties are kept. The
            // objects are added before the delete and remain even if that delete fails.
            foreach (var o in def.GetObjects()) doc.Objects.Add(o.Geometry, o.Attributes);
            return doc.InstanceDefinitions.Delete(def.Index, true, true);
        }
    }
}
