/*
 * Lets the user choose a 2D machining method and curves, builds offset tool-path curves through
 * CmdUtils, and stores the joined curve ids on the plug-in as the fixed-plane CAM result. Callers
 * can pass a preset method into RunCommandCore to skip the picker; the interactive path passes
 * null. AdjustDirFrom3IDs separately reorients the first and third of three document curves
 * relative to the second.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using ELVOVEX.Libs;
using System;
using System.Collections.Generic;

namespace IxneRa
{
    /// <summary>
    /// 2D軸 平面単一加工（ミーリング）コマンド
    /// </summary>
    public class CmdProfile2D : ElvovexCmdBase2D
    {
        static CmdProfile2D _instance;

        public CmdProfile2D()
        {
            _instance = this;
        }

        ///<summary>The only instance of the ElvovexProfile2D command.</summary>
        public static CmdProfile2D Instance => _instance;

        public override string EnglishName => "ElvovexProfile2D";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            => ElvovexSafe.Cmd(EnglishName, () => RunCommandCore(doc, mode, null));

        /// <summary>Core run. Pass a non-null <paramref name="presetMethod"/> to bypass the
        /// interactive method picker.</summary>
        internal Result RunCommandCore(RhinoDoc doc, RunMode mode, ProcessMethod? presetMethod)
        {
            if (!Prepare(doc)) return Result.Cancel;

            if (CreateToolPathMain(presetMethod))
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
        public bool CreateToolPathMain(ProcessMethod? presetMethod = null)
        {
            // 加工方法を選択
            ProcessMethod method;
            // A preset method is still checked below, so passing a method that is not a 2D curve
            // method fails the same way as picking one.
            if (presetMethod.HasValue) method = presetMethod.Value;
            else if (!CmdUtils.GetOption_ToolPath_ProcessMethod(ProcessMethod.OffsetDir, out method)) return false;

            // プロファイル系のコマンドでない場合はエラー処理
            if (!PathData.IsProcessMethod2DCurve(method))
            {
                RhinoApp.WriteLine(EnglishName + ":未対応の加工方法が選択されました。:" + method.ToString());
                return false;
            }

            // オフセット補正を考慮したカーブを選択、ツールパス作成の線分を作成
            var outCrvIds = new List<Guid>();
            var joinedCrvIds = new List<Guid>();
            // The call fills both lists, but only joinedCrvIds is stored on the plug-in as the
            // result.
            var isOK = CmdUtils.SelCrvs_OffsetR_AddInOut_ByRhinoGUI2(Doc, Tool, Path, method, outCrvIds, joinedCrvIds);
            if (!isOK)
            {
                RhUtils.DebugStr("コマンドはキャンセルされました。");
                return false;
            }
            IxneRaPlugin.Instance.CamPathResult_Ids_AtFixedPlane = joinedCrvIds;

            return true;
        }

        /// <summary>
        /// ３つのオブジェクトIDから、それぞれのカーブの向きを調整する
        /// </summary>
        public bool AdjustDirFrom3IDs(RhinoDoc doc, List<Guid> ids3)
        {
            // IDからオブジェクトを取得する
            RhinoObject ro1 = doc.Objects.Find(ids3[0]);
            // ids3 must hold at least three ids because indexes 0 to 2 are read. A missing object
            // or geometry that is not a curve returns false before any curve is changed.
            RhinoObject ro2 = doc.Objects.Find(ids3[1]);
            RhinoObject ro3 = doc.Objects.Find(ids3[2]);
            if (ro1 == null || ro2 == null || ro3 == null) return false;

            // オブジェクトから、カーブに変換する
            var crv1 = ro1.Geometry as Curve;
            var crv2 = ro2.Geometry as Curve;
            var crv3 = ro3.Geometry as Curve;
            if (crv1 == null || crv2 == null || crv3 == null) return false;

            // crv1の終点がcrv2の始点に近づく方向に調整。調整した場合は、オブジェクトに反映する
            if (Point3d.Subtract(crv2.PointAtStart, crv1.PointAtEnd).Length >= 0.01)
            {
                // The 0.01 gap is in model units: an end 0.02 from crv2's start reverses crv1,
                // while a gap of 0.005 leaves it as is. CommitChanges writes the reversed geometry
                // back to the object.
                crv1.Reverse();
                ro1.CommitChanges();
            }

            // crv2の終点がcrv3の始点に近づく方向に調整。調整した場合は、オブジェクトに反映する
            if (Point3d.Subtract(crv2.PointAtEnd, crv3.PointAtStart).Length >= 0.01)
            {
                // Only crv3 is flipped here, judged against crv2's end as it stands, so this
                // method never reverses crv2.
                crv3.Reverse();
                ro3.CommitChanges();
            }

            return true;
        }
    }
}
