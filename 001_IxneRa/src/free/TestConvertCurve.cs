/*
 * Rhino command that replaces a selected curve with a version made of arcs and lines. ConvertCurve
 * walks the curve recursively: poly curves are taken apart segment by segment, NURBS curves go
 * through CurveConvert.ToArcsAndLines, and other curve types are kept as they are. RunCommand
 * joins the gathered pieces and adds the result only if they join into one curve.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using ELVOVEX.Libs;

namespace ELVOVEX.Forms
{
    public class TestConvertCurve : Command
    {
        public TestConvertCurve()
        {
            Instance = this;
        }

        public static TestConvertCurve Instance { get; private set; }

        public override string EnglishName => "TestConvert";

        /// <summary>
        /// Appends converted pieces to aResultCurves and returns false at the first piece that
        /// cannot be converted. Pieces added before that remain in the list.
        /// </summary>
        protected bool ConvertCurve(RhinoDoc doc, Curve aCurve, List<Curve> aResultCurves)
        {
            if (aCurve is PolyCurve)
            {
                // PolyCurveを分解して処理
                PolyCurve polyCurve = (PolyCurve)aCurve;
                for (int i=0; i < polyCurve.SegmentCount; i++)
                {
                    Curve segment = polyCurve.SegmentCurve(i);
                    // Nested poly curves are handled by this same recursion.
                    if (!ConvertCurve(doc, segment, aResultCurves))
                        return false;
                }
            }
            else if (aCurve is NurbsCurve)
            {
                RhinoApp.WriteLine("NURBS分解処理を開始");
                
                NurbsCurve nurbsCurve = (NurbsCurve)aCurve;
                
                // 新しい近似関数を使用して円弧と線分に変換
                PrecisionParams precision = new PrecisionParams { MinLength = 0.1 };
                // Only MinLength is set on the precision settings; their other fields keep their
                // initial values.
                PolyCurve convertedCurve = CurveConvert.ToArcsAndLines(
                    nurbsCurve, 
                    precision,
                    doc
                );
                
                // A null result, or one of zero length, counts as failure.
                if (convertedCurve == null || convertedCurve.GetLength() == 0)
                {
                    RhinoApp.WriteLine("NURBS曲線を分解できませんでした。");
                    return false;
                }
                else
                {
                    aResultCurves.Add(convertedCurve);
                    RhinoApp.WriteLine("NURBS曲線をARC/LINEに変換しました。");
                    return true;
                }
            }
            else
            {
                // Any curve that is neither a PolyCurve nor a NurbsCurve is added unchanged.
                RhinoApp.WriteLine("曲線を追加:"+aCurve.GetType().ToString());
                aResultCurves.Add(aCurve);
                return true;
            }
            return true;
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // 選択を求める
            Rhino.DocObjects.ObjRef objRef = null;
            var rc = RhinoGet.GetOneObject("変換する曲線を選択してください",
                false,
                Rhino.DocObjects.ObjectType.Curve, 
                out objRef);

            if (rc != Result.Success || objRef == null)
                return rc;

            var curve = objRef.Curve();
            if (curve == null)
            {
                RhinoApp.WriteLine("選択したオブジェクトは有効な曲線ではありません。");
                return Result.Failure;
            }

            var resultCurves = new List<Curve>();
            if (ConvertCurve(doc, curve, resultCurves))
            {
                Rhino.Geometry.Curve[] curves = Rhino.Geometry.Curve.JoinCurves(
                    resultCurves,
                    doc.ModelAbsoluteTolerance
                );

                // If the pieces join into more than one curve, or none, nothing is added and the
                // command reports Failure. The selected curve stays in the document in every case.
                if (curves.Length == 1)
                {
                    doc.Objects.AddCurve(curves[0]);
                    doc.Views.Redraw();
                    return Result.Success;
                }
            }

            return Result.Failure;
        }
    }
}
