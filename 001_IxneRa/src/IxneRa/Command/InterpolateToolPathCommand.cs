/*
 * This is a shared base for commands that need a current path, a current tool and the CAM layers
 * before running. Prepare checks these in order and stores the document, path and tool in
 * protected fields for subclasses.
 */
using ELVOVEX.Libs;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.Display;

namespace IxneRa {
    /// <summary>
    /// 基軸法線CAM系共通の事前チェックベース
    /// </summary>
    public abstract class ElvovexCmdBase2D : Command {
        protected ToolData Tool;
        protected PathData Path;
        protected RhinoDoc Doc;

        /// <summary>
        /// Returns false at the first failure, after showing an error. Doc is always set, and Path
        /// or Tool can already be assigned, possibly null, when it fails. The layers are created
        /// only once both a path and a tool exist.
        /// </summary>
        internal virtual bool Prepare(RhinoDoc doc) {
            Doc = doc;

            // 加工データの取得
            Path = IxneRaPlugin.Instance.CamProperty.Paths.GetCurrentItem();
            if (Path == null) {
                RhUtils.Error("有効な加工パスが選択されていません。");
                return false;
            }
            Tool = IxneRaPlugin.Instance.CamProperty.Tools.GetCurrentItem();
            if (Tool == null) {
                RhUtils.Error("有効な加工ツールが選択されていません。");
                return false;
            }

            // CAM用レイヤーの作成
            if (!RhUtils.PrepareToolPathLayers(Doc)) {
                RhUtils.Error("CAMレイヤーの作成に失敗しました。");
                return false;
            }

            return true;
        }

    }
}
