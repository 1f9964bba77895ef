/*
 * Rhino command that asks for a closed outer curve, any number of closed island curves and the
 * offset options, then passes them to PocketRh.FillWithOffsetCurves and adds each returned curve
 * to the document. Cancelling any prompt ends the command with Cancel, and an open outer curve
 * ends it with Failure.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace ELVOVEX.Forms
{
    public class CmdTestPocketRh : Command
    {
        public CmdTestPocketRh()
        {
            // Rhino creates the command object, and the static property keeps the latest instance.
            Instance = this;
        }

        public static CmdTestPocketRh Instance { get; private set; }

        public override string EnglishName => "TestPocketRh";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Get the outer boundary curve
            var go = new GetObject();
            go.SetCommandPrompt("Select outer boundary curve");
            go.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
            go.SubObjectSelect = false;
            // Accepts a curve that is already selected when the command starts.
            go.EnablePreSelect(true, true);
            
            if (go.Get() != Rhino.Input.GetResult.Object)
                return Result.Cancel;

            var outerBoundary = go.Object(0).Curve();
            if (!outerBoundary.IsClosed)
            {
                RhinoApp.WriteLine("Outer boundary must be a closed curve.");
                return Result.Failure;
            }

            // Get the island curves
            var islands = new List<Curve>();
            var goIslands = new GetObject();
            goIslands.SetCommandPrompt("Select inner island curves (Press Enter when done)");
            goIslands.GeometryFilter = Rhino.DocObjects.ObjectType.Curve;
            goIslands.SubObjectSelect = false;
            // Preselection is off here, so the curve selected before the command is not taken
            // again as an island.
            goIslands.EnablePreSelect(false, true);
            // Pressing Enter without picking anything is allowed and gives a pocket without
            // islands.
            goIslands.AcceptNothing(true);

            // Each branch leaves the loop, so it runs once; GetMultiple(1, 0) accepts one or more
            // curves with no upper limit.
            while (true)
            {
                var res = goIslands.GetMultiple(1, 0);
                if (res == Rhino.Input.GetResult.Object)
                {
                    foreach (var objRef in goIslands.Objects())
                    {
                        var curve = objRef.Curve();
                        // Open curves are dropped with a warning instead of failing the command.
                        if (curve.IsClosed)
                            islands.Add(curve);
                        else
                            RhinoApp.WriteLine("Warning: Skipping non-closed island curve.");
                    }
                    break;
                }
                else if (res == Rhino.Input.GetResult.Nothing)
                {
                    break;
                }
                else
                {
                    return Result.Cancel;
                }
            }

            // Configure offset parameters
            var go2 = new GetOption();
            go2.SetCommandPrompt("Set offset parameters");

            // Offset distance
            var distance = new OptionDouble(1.0, 0.1, 1000.0);
            go2.AddOptionDouble("Distance", ref distance);

            // Tolerance
            var tolerance = new OptionDouble(0.01, 1e-6, 1.0);
            go2.AddOptionDouble("Tolerance", ref tolerance);

            // Corner style
            var cornerStyle = 0;
            var cornerStyles = new[] { "Sharp", "Round", "Smooth" };
            var cornerStyleIndex = go2.AddOptionList("CornerStyle", cornerStyles, cornerStyle);
            go2.AcceptNothing(true);

            // Options until Enter; the chosen corner style is read back from the list option
            Rhino.Input.GetResult getResult;
            while ((getResult = go2.Get()) == Rhino.Input.GetResult.Option)
            {
                if (go2.OptionIndex() == cornerStyleIndex)
                    cornerStyle = go2.Option().CurrentListOptionIndex;
            }
            // Enter returns Nothing and the command goes on. Escape or any other result cancels,
            // so the options take effect only after Enter.
            if (getResult != Rhino.Input.GetResult.Nothing)
                return Result.Cancel;

            // Create settings
            var converterCornerStyle = CurveOffsetCornerStyle.Sharp;
            // List index 0 maps to Sharp, 1 to Round and 2 to Smooth.
            switch (cornerStyle)
            {
                case 1:
                    converterCornerStyle = CurveOffsetCornerStyle.Round;
                    break;
                case 2:
                    converterCornerStyle = CurveOffsetCornerStyle.Smooth;
                    break;
            }

            // The iteration cap is fixed at 1000 passes whatever the boundary size.
            var settings = new CmdTest.PocketRh.FillSettings
            {
                OffsetDistance = distance.CurrentValue,
                Tolerance = tolerance.CurrentValue,
                CornerStyle = converterCornerStyle,
                MaxIterations = 1000
            };

            // Generate offset curves
            var result = CmdTest.PocketRh.FillWithOffsetCurves(outerBoundary, islands, settings);

            // Add resulting curves to document
            foreach (var curve in result)
            {
                // The result also holds copies of the outer curve and the islands, so those shapes
                // appear twice in the document next to the originals.
                doc.Objects.AddCurve(curve);
            }

            doc.Views.Redraw();
            RhinoApp.WriteLine($"Created {result.Count} offset curves");
            
            return Result.Success;
        }
    }
}
