/*
 * Lets the user pick drill points, adds each one to the document as a point object, and stores the
 * new object ids on the plug-in as the fixed-plane CAM result. RunCommand routes through
 * ElvovexSafe.Cmd into RunCommandCore, which calls the inherited Prepare before CreateToolPathMain
 * and redraws the views only on success.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input.Custom;
using ELVOVEX.Libs;
using System;
using System.Collections.Generic;

namespace IxneRa
{
    /// <summary>
    /// 2D軸 平面単一加工（ドリル点加工）コマンド
    /// </summary>
    public class CmdPointDrill2D : ElvovexCmdBase2D
    {
        static CmdPointDrill2D _instance;

        public CmdPointDrill2D()
        {
            // The static field is overwritten on each construction, so Instance returns the latest
            // command object.
            _instance = this;
        }
        
        ///<summary>The only instance of the ElvovexPointDrill2D command.</summary>
        public static CmdPointDrill2D Instance => _instance;

        public override string EnglishName => "ElvovexPointDrill2D";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            => ElvovexSafe.Cmd(EnglishName, () => RunCommandCore(doc, mode));

        internal Result RunCommandCore(RhinoDoc doc, RunMode mode)
        {
            if (!Prepare(doc)) return Result.Cancel;

            if (CreateToolPathMain())
            {
                doc.Views.Redraw();
            }
            else
            {
                return Result.Cancel;
            }
            return Result.Success;
        }

        /// <summary>
        /// ツールパス作成メイン
        /// </summary>
        public bool CreateToolPathMain()
        {
            RhUtils.DebugStr(EnglishName + ":処理開始");
            try
            {
                //--------------------------------------------------
                // 加工点を選択
                var pts = CmdUtils.GetPoints_Multiple(Doc, "加工点を選択してください");
                // A null list means the pick was cancelled and an empty list means nothing was
                // chosen; both print an error and end the command as Cancel.
                if (pts == null)
                {
                    RhUtils.Error("コマンドはキャンセルされました。");
                    return false;
                }
                if (pts.Count == 0)
                {
                    RhUtils.Error("加工点が選択されませんでした。");
                    return false;
                }

                //--------------------------------------------------
                // ポイントオブジェクトを追加
                var pointIds = new List<Guid>();
                foreach (var pt in pts)
                {
                    pointIds.Add(Doc.Objects.AddPoint(pt));
                }
                // This replaces the previous result list with the new ids; the points were already
                // added, so they stay in the document.
                IxneRaPlugin.Instance.CamPathResult_Ids_AtFixedPlane = pointIds;
                return true; 
            }
            finally
            {
                // Runs on every exit, including returns and exceptions, so the start and end debug
                // lines always pair up.
                RhUtils.DebugStr(EnglishName + ":処理終了");
            }
        }
    }
}
