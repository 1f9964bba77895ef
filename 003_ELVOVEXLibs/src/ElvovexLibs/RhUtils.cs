using System;
using Rhino.DocObjects;
using Rhino.Geometry;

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

        /// <summary>レイヤー名からフルパスを返す（"::" を含む名前はそのまま）</summary>
        public static string LayerFullPath(string layerName) =>
            !layerName.Contains("::") && layerName.StartsWith("ELVOVEX_TP_", StringComparison.Ordinal)
                ? BaseUtils.ELVOVEX_LAYER_TP + "::" + layerName
                : layerName;

        /// <summary>レイヤーの index を返す。無ければ親レイヤーも含めて作成する</summary>
        public static int GetLayerIndex_ForceCreate(RhinoDoc doc, string layerName)
        {
            string fullPath = LayerFullPath(layerName);
            int idx = doc.Layers.FindByFullPath(fullPath, RhinoMath.UnsetIntIndex);
            if (idx >= 0) return idx;

            int sep = fullPath.LastIndexOf("::", StringComparison.Ordinal);
            var layer = new Layer { Name = sep < 0 ? fullPath : fullPath.Substring(sep + 2) };
            if (sep >= 0)
            {
                int parentIdx = GetLayerIndex_ForceCreate(doc, fullPath.Substring(0, sep));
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
            var attrs = new ObjectAttributes { LayerIndex = GetLayerIndex_ForceCreate(doc, layerName) };
            return doc.Objects.Add(new TextDot(text, pt), attrs);
        }
    }
}
