/*
 * A test command that asks for two curves in turn, joins copies of them within the document's
 * absolute tolerance and adds the first joined curve as a new object. SelectCrv handles one pick
 * and returns that pick's command result.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace IxneRa
{
    /// <summary>
    /// ２本のカーブを選択して結合する試験用コマンド
    /// </summary>
    public class CmdSandbox : Command
    {
        public CmdSandbox()
        {
            Instance = this;
        }

        public static CmdSandbox Instance { get; private set; }

        public override string EnglishName => "ElvovexSandbox";

        /// <summary>１つのカーブを選択させる</summary>
        public Result SelectCrv(string prompt, out Curve crv)
        {
            crv = null;
            GetObject getObject = new GetObject();
            // Turning off preselection forces a fresh pick at each prompt, even if curves were
            // already selected.
            getObject.DisablePreSelect();
            getObject.SetCommandPrompt(prompt);
            getObject.GeometryFilter = ObjectType.Curve;
            getObject.SubObjectSelect = false;
            getObject.Get();
            if (getObject.CommandResult() != Result.Success)
                return getObject.CommandResult();

            crv = getObject.Object(0).Curve();
            if (crv == null)
            {
                RhinoApp.WriteLine("Failed to select curve");
                return Result.Failure;
            }
            return Result.Success;
        }

        /// <summary>
        /// Any result other than Success from either pick, including a plain cancel, makes the
        /// command return Failure.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // 1本目のカーブを選択
            if (SelectCrv("Select crv #1", out var crv1) != Result.Success) return Result.Failure;
            // 2本目のカーブを選択
            if (SelectCrv("Select crv #2", out var crv2) != Result.Success) return Result.Failure;

            // The curves are duplicated so the join works on copies and the picked objects keep
            // their geometry.
            var crvs = new List<Curve>() { crv1.DuplicateCurve(), crv2.DuplicateCurve() };

            var joined = Curve.JoinCurves(crvs, doc.ModelAbsoluteTolerance);
            if (joined == null || joined.Length == 0)
            {
                RhinoApp.WriteLine("Failed to join curves");
                return Result.Failure;
            }

            // If the curves do not meet within tolerance, JoinCurves returns more than one curve
            // and only the first is added; the original curves stay in the document.
            doc.Objects.AddCurve(joined[0]);
            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
