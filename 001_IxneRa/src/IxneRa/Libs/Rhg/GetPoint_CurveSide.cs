/*
 * Interactive point pickers for placing a cutter beside a curve and for sketching lead-in and
 * lead-out moves at polycurve ends. On every redraw, GetPoint_CurveSide recomputes the closest
 * curve point, the travel direction, the offset side, a cutter circle and a G40/G41/G42 label, and
 * callers read these back after the pick. The static helpers run a two-click loop over
 * GetPoint_For_MultiplePolycurveLeadInOut, where the first click fixes the leads at the curve
 * starts and the second the leads at the ends. That class passes every setting to one
 * GetPoint_G1Curve_ForPolycurve per polycurve, and each of those builds an arc or line from its
 * curve end toward the cursor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.Display;
using ELVOVEX.Libs;


namespace IxneRa
{
    public class GetPoint_CurveSide : GetPoint
    //--------------------------------------
    {
        //--------------------
        // 外部公開メソッド
        //--------------------
        //------------------------------
        public GetPoint_CurveSide()
        //------------------------------
        {
            // The normal starts as world Z. CalculateClosestPoint replaces it with the
            // construction-plane Z.
            _CutterCircle = new Circle();
            _ClosestPoint = new Point3d();
            _StartPoint = new Point3d();
            _CenterPoint = new Point3d();
            _StartTanVec = new Vector3d();
            _TanVec = new Vector3d();
            _NormalVec = new Vector3d(0.0, 0.0, 1.0);
            _OffsetVec = new Vector3d(0.0, 0.0, 0.0);
            _Plane = new Plane();
        }

        private Curve _Curve;
        private Circle _CutterCircle;
        private double _CutterRadius;
        private Point3d _StartPoint;
        private Point3d _ClosestPoint;
        private Point3d _CenterPoint;
        private Vector3d _StartTanVec;
        private Vector3d _TanVec;
        private Vector3d _NormalVec;
        private Vector3d _OffsetVec;
        private Plane _Plane;
        /// <summary>
        /// Set by each CalculateClosestPoint call. True when the pick means the curve is traversed
        /// from its end.
        /// </summary>
        private bool _ReverseTan;
        private bool _IsOnCurve = false;
        /// <summary>
        /// Holds one of the CreateToolPath label strings, which IsClimb compares against.
        /// </summary>
        private string _SideDescription = CreateToolPath.G41;

        /// <summary>
        /// Once SetSideByEdgeUpcut is called this stays true, and the side then follows _EdgeUpcut
        /// instead of the cursor.
        /// </summary>
        private bool _SideByEdgeUpcut = false;
        private bool _EdgeUpcut = false;
        private double _ToolRadius = 0.0;
        private double _OffsetDist = 0.0;

        /// <summary>
        /// Must be called before Get, because CalculateClosestPoint uses _Curve directly.
        /// </summary>
        public void   SetParameters(Curve curve, bool onCurve, double cutter_radius) {
            _Curve = curve;
            _CutterRadius = cutter_radius;
            _IsOnCurve = onCurve;
        }

        public void   SetOnCurve(bool OnCurve) {
            _IsOnCurve = OnCurve;
        }

        /// <summary>
        /// Switches to fixed-side mode. The circle is drawn with toolRadius, its center sits
        /// offsetDist from the curve, and the side follows edgeUpcut rather than the cursor.
        /// </summary>
        public void   SetSideByEdgeUpcut(bool edgeUpcut, double toolRadius, double offsetDist) {
            _SideByEdgeUpcut = true;
            _EdgeUpcut = edgeUpcut;
            _ToolRadius = toolRadius;
            _OffsetDist = offsetDist;
        }

        public bool   IsCurveReversed() {
            return _ReverseTan;
        }

        /// <summary>
        /// True only for the G41 label. On-curve (G40) and right-side (G42) results return false.
        /// </summary>
        public bool   IsClimb() {
            if (_SideDescription == CreateToolPath.G41)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Cutter center from the last calculation. It lies on the curve in on-curve mode and is
        /// offset to the chosen side otherwise.
        /// </summary>
        public Point3d OffsetPoint() {
            return _CenterPoint;
        }


        /// <summary>
        /// Recomputes all preview state for cursor point pt and returns whether the resulting
        /// circle is valid; a zero radius makes it invalid. The normal is taken from the active
        /// view's construction plane.
        /// </summary>
        public bool	 CalculateClosestPoint(RhinoViewport vp, Point3d pt) {
            _ReverseTan = false;

            double param = _Curve.Domain.Min;
            _Curve.ClosestPoint(pt, out param);
            _ClosestPoint = _Curve.PointAt(param);
            _StartPoint = _Curve.PointAtStart;
            _StartTanVec = _Curve.TangentAt(_Curve.Domain.Min);
            _TanVec = _Curve.TangentAt(param);
            // When reversed, the tangent at the pick is flipped, and the start marker moves to the
            // curve end with its flipped end tangent. This makes the preview arrows follow the
            // travel direction.
            if (CurveDirectionMath.IsReversedForPick(_Curve.Domain, param))
            {
                _TanVec.Reverse();
                _ReverseTan = true;
                _StartPoint = _Curve.PointAtEnd;
                _StartTanVec = _Curve.TangentAt(_Curve.Domain.Max);
                _StartTanVec.Reverse();
            }

            // Vector from the curve to the cursor. It is used in the side test and is later reused
            // for the label test.
            Vector3d vec = new Vector3d(
                        pt.X - _ClosestPoint.X,
                        pt.Y - _ClosestPoint.Y,
                        pt.Z - _ClosestPoint.Z);

            _NormalVec = RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.ConstructionPlane().ZAxis; 

            // Points right of travel, seen down the normal. Its length is 1 only when the tangent
            // is perpendicular to the normal, so the center sits a full offset away only for
            // curves lying in the construction plane.
            _OffsetVec = Vector3d.CrossProduct(_TanVec, _NormalVec);

            // In fixed-side mode, upcut keeps the right-hand direction and downcut flips it to the
            // left. Otherwise the direction flips toward the cursor when the dot product is
            // negative. Example: tangent +X and normal +Z give -Y; a cursor on the +Y side gives a
            // negative dot, so the offset becomes +Y.
            if (_SideByEdgeUpcut)
            {
                if (!_EdgeUpcut)
                    _OffsetVec.Reverse();
            }
            else if (Vector3d.Multiply(_OffsetVec, vec) < 0.0)
            {
                _OffsetVec.Reverse();
            }

            // Fixed-side mode uses separate values for the center distance and the drawn radius.
            // Free mode uses the cutter radius for both, so the circle touches the curve.
            double CenterOffsetLength = _SideByEdgeUpcut ? _OffsetDist : _CutterRadius;
            double CircleRadius = _SideByEdgeUpcut ? _ToolRadius : _CutterRadius;

            _CenterPoint.X = _ClosestPoint.X;
            _CenterPoint.Y = _ClosestPoint.Y;
            _CenterPoint.Z = _ClosestPoint.Z;

            // In on-curve mode the center stays at the closest point, matching the G40 label.
            if (!_IsOnCurve)
            {
                _CenterPoint.X = _CenterPoint.X + CenterOffsetLength * _OffsetVec.X;
                _CenterPoint.Y = _CenterPoint.Y + CenterOffsetLength * _OffsetVec.Y;
                _CenterPoint.Z = _CenterPoint.Z + CenterOffsetLength * _OffsetVec.Z;
            }

            _Plane = new Plane(_CenterPoint, _NormalVec);
            _CutterCircle = new Circle(_Plane, CircleRadius);

            // On-curve takes priority over both other modes. In free mode, normal·(tangent×offset)
            // is positive for a left offset: tangent +X with offset +Y gives +Z, so G41, and
            // offset -Y gives -Z, so G42.
            if (_IsOnCurve)
                _SideDescription = CreateToolPath.G40;
            else if (_SideByEdgeUpcut)
            {
                _SideDescription = _EdgeUpcut ? CreateToolPath.G42 : CreateToolPath.G41;
            }
            else
            {
                _SideDescription = CreateToolPath.G41;
                vec = Vector3d.CrossProduct(_TanVec, _OffsetVec);
                if (Vector3d.Multiply(_NormalVec, vec) < 0.0)
                    _SideDescription = CreateToolPath.G42;
            }

            return _CutterCircle.IsValid;
        }


        /// <summary>
        /// Runs the calculation on each cursor move and draws only when it succeeds, so an invalid
        /// circle shows no preview.
        /// </summary>
        protected override void OnDynamicDraw(GetPointDrawEventArgs e)
        {
            base.OnDynamicDraw(e);

            if (CalculateClosestPoint(e.Viewport, e.CurrentPoint))
            {
                Color col = Rhino.ApplicationSettings.AppearanceSettings.CrosshairColor;

                DisplayPipeline display = e.Display;
                display.DrawCircle(_CutterCircle, col);
                if (_SideByEdgeUpcut)
                    DrawOffsetPreview(display, col);
                display.DrawDirectionArrow(_CenterPoint, _TanVec, col);
                display.DrawDirectionArrow(_CenterPoint, _NormalVec, col);
                display.DrawPoint(_StartPoint, col);
                display.DrawDirectionArrow(_StartPoint, _StartTanVec, col);
                // The line from the curve to the cursor is drawn only in free mode, where the
                // cursor decides the side.
                if (!_SideByEdgeUpcut)
                    display.DrawLine(new Line(_ClosestPoint, e.CurrentPoint), col);
                // The side label is drawn at the cursor in 20-point text with a fixed font name.
                display.Draw2dText(_SideDescription, col, e.CurrentPoint, false, 20, "ＭＳ ゴシック");
                
            }
        }


        /// <summary>
        /// Offsets the whole curve by _OffsetDist toward the cutter center on every redraw, at the
        /// page absolute tolerance. Does nothing for a null curve or a non-positive distance.
        /// </summary>
        private void DrawOffsetPreview(DisplayPipeline d, Color clr)
        {
            if (_Curve == null || _OffsetDist <= 0.0) return;
            double tol = RhinoDoc.ActiveDoc.PageAbsoluteTolerance;
            var curves = _Curve.Offset(_CenterPoint, _NormalVec, _OffsetDist, tol, CurveOffsetCornerStyle.Round);
            if (curves == null) return;
            foreach (var c in curves)
                if (c != null) d.DrawCurve(c, clr);
        }



        /// <summary>
        /// Two clicks: the first adds one lead line or arc per polycurve at its start, and the
        /// second adds one at its end. Each lead goes into the document on a fixed calculation
        /// layer, and its id is appended to LeadInIDs or LeadOutIDs. Returns true after the second
        /// click. A cancel or any other result returns false, but objects added at the first click
        /// stay in the document and in LeadInIDs.
        /// </summary>
        public static bool AddArc_LeadInOut_ByInteractive(
        // -------------------
            RhinoDoc doc, List<PolyCurve> polyCurves,
            List<Guid> LeadInIDs, List<Guid> LeadOutIDs
        )
        {
            var getPoint_G1 = new GetPoint_For_MultiplePolycurveLeadInOut(polyCurves);

            OptionToggle OptionAlwaysLinear = new OptionToggle(false, "No", "Yes");
            LocalizeStringPair strAlwaysLenear = new LocalizeStringPair("Linear", "直線");
            // The Linear toggle switches every helper between straight and arc leads. It takes
            // effect when an option result comes back.
            getPoint_G1.AddOptionToggle(strAlwaysLenear, ref OptionAlwaysLinear);

            int iTimes = 0;
            getPoint_G1.SetCommandPrompt("接近曲線");


            // Lead-ins start from the curve starts. The direction switches to the curve ends after
            // the first click.
            getPoint_G1.SetDirection(true);

            while (true)
            {
                GetResult res = getPoint_G1.Get();

                // Any result other than a successful command, such as Escape, ends the loop and
                // returns false.
                if (getPoint_G1.CommandResult() != Rhino.Commands.Result.Success)
                    break;

                if (res == GetResult.Option)
                {
                    getPoint_G1.SetLinear(OptionAlwaysLinear.CurrentValue);
                    continue;
                }

                if (res == GetResult.Point)
                {
                    iTimes++;
                    if (iTimes == 1)
                    {
                        // The added geometry comes from the last dynamic-draw pass, not from the
                        // returned point, so it matches what was on screen at the click.
                        LeadInIDs.AddRange(
                            getPoint_G1.AddCurveIDs(doc, "ELVOVEX_TP_CALC")
                            );

                        getPoint_G1.SetCommandPrompt("離脱曲線");
                        getPoint_G1.SetDirection(false);
                        continue;
                    }
                    else
                    {
                        LeadOutIDs.AddRange(
                            getPoint_G1.AddCurveIDs(doc, "ELVOVEX_TP_CALC")
                            );
                        return true;
                    }
                }

                break;

            };

            return false;

        }

        // 圓弧をさがして listに入れる機能
        public static bool GetArc_LeadInOut_ByInteractive(
        // -------------------
            RhinoDoc doc,
            List<PolyCurve> polyCurves,
            List<Curve> leadInArcs,
            List<Curve> leadOutArcs,
            bool planarize = false,
            Vector3d refNormal = default
        )
        {
            // Same two-click flow, but the leads are kept as NURBS curves and appended to
            // leadInArcs and leadOutArcs; nothing is added to the document. With planarize set,
            // every lead is built in the plane of refNormal. A default (zero) refNormal leaves the
            // helpers on world Z.
            var getPoint_G1 = new GetPoint_For_MultiplePolycurveLeadInOut(polyCurves);
            getPoint_G1.SetPlanarize(planarize, refNormal);

            OptionToggle OptionAlwaysLinear = new OptionToggle(false, "No", "Yes");
            LocalizeStringPair strAlwaysLenear = new LocalizeStringPair("Linear", "直線");
            getPoint_G1.AddOptionToggle(strAlwaysLenear, ref OptionAlwaysLinear);

            int iTimes = 0;
            getPoint_G1.SetCommandPrompt("進入曲線");


            getPoint_G1.SetDirection(true);

            while (true)
            {
                GetResult res = getPoint_G1.Get();

                if (getPoint_G1.CommandResult() != Rhino.Commands.Result.Success)
                    break;

                if (res == GetResult.Option)
                {
                    getPoint_G1.SetLinear(OptionAlwaysLinear.CurrentValue);
                    continue;
                }

                if (res == GetResult.Point)
                {
                    if (iTimes == 0)
                    {
                        // From here on, the captured lead-ins are drawn in green while the
                        // lead-outs are chosen.
                        getPoint_G1.CaptureInCurves();

                        getPoint_G1.SetCommandPrompt("離脱曲線");
                        getPoint_G1.SetDirection(false);
                        iTimes++;
                        continue;
                    }
                    else
                    {
                        // Both lists receive one curve per polycurve, in the order of polyCurves.
                        getPoint_G1.CaptureOutCurves();
                        leadInArcs.AddRange(getPoint_G1.InCurves);
                        leadOutArcs.AddRange(getPoint_G1.OutCurves);
                        return true;
                    }
                }

                break;

            };

            return false;

        }



        //---------------------------------
        public class GetPoint_G1Curve_ForPolycurve : GetPoint
        //--------------------------------------
        {

            /// <summary>
            /// StartPt and StartTangent give the curve end and the direction leading away from it,
            /// and SetDirection sets both. EndPt and ArcCurve hold the far end of the lead and are
            /// updated by CalculateLead.
            /// </summary>
            Point3d StartPt;
            Point3d EndPt;
            Vector3d StartTangent;
            Vector3d StartNormal;

            bool IsFromStart;
            bool IsLinear = false;

            Plane CalcPlane;
            PolyCurve InputPolycurve;
            Arc ArcCurve;
            
            bool _Planarize = false;
            Vector3d _RefNormal = new Vector3d(0, 0, 1);

            public GetPoint_G1Curve_ForPolycurve(PolyCurve pc)
            {
                InputPolycurve = pc;

            }

            public void SetPolyCurve(PolyCurve polyCurve)
            {
                InputPolycurve = polyCurve;
            }

            /// <summary>
            /// Must run before CalculateLead. At the start, the tangent is negated so the lead
            /// leaves the curve backwards; once reversed in CalculateLead, it enters the curve
            /// along its direction. At the end, the end tangent continues forward.
            /// </summary>
            public void SetDirection(bool isFromStart)
            {
                IsFromStart = isFromStart;
                if (isFromStart)
                {
                    StartPt = InputPolycurve.PointAtStart;
                    StartTangent = -InputPolycurve.TangentAtStart;
                }
                else
                {
                    StartPt = InputPolycurve.PointAtEnd;
                    StartTangent = InputPolycurve.TangentAtEnd;
                }
            }

            public void SetLinear(bool Linear)
            {
                IsLinear = Linear;
            }

            public void SetPlanarize(bool on, Vector3d refNormal)
            {
                _Planarize = on;
                // An invalid or zero vector keeps the previous normal, which is world Z by
                // default.
                if (refNormal.IsValid && !refNormal.IsZero)
                {
                    refNormal.Unitize();
                    _RefNormal = refNormal;
                }
            }

            public Arc GetArc()
            {
                return ArcCurve;
            }

            /// <summary>
            /// The line follows the direction of travel: a lead-in runs from the far point into the
            /// curve start, and a lead-out runs from the curve end outward.
            /// </summary>
            public Line GetLine()
            {
                return IsFromStart ? new Line(EndPt, StartPt) : new Line(StartPt, EndPt);
            }


            /// <summary>
            /// Returns false when LeadArcGeom.BuildLeadArc fails. In that case EndPt keeps its
            /// value from the last success.
            /// </summary>
            public bool CalculateLead(RhinoViewport vp, Point3d pt)
            {
                StartNormal = _Planarize
                    ? _RefNormal
                    : RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.ConstructionPlane().ZAxis;

                Point3d endPt;
                if (LeadArcGeom.BuildLeadArc(StartPt, StartTangent, pt, StartNormal,
                                             _Planarize, out endPt, out ArcCurve))
                {
                    EndPt = endPt;
                    // The arc is built outward from the curve, so a lead-in is reversed so that it
                    // ends on the curve start.
                    if (IsFromStart) ArcCurve.Reverse();
                    CalcPlane = new Plane(EndPt, StartNormal);
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Public wrapper so the owning GetPoint can run this helper's protected drawing with
            /// its own event args.
            /// </summary>
            public void Draw(GetPointDrawEventArgs e)
            {
                OnDynamicDraw(e);
            }

            protected override void OnDynamicDraw(GetPointDrawEventArgs e)
            {
                base.OnDynamicDraw(e);

                if (CalculateLead(e.Viewport, e.CurrentPoint))
                {
                    Color col = Rhino.ApplicationSettings.AppearanceSettings.CrosshairColor;

                    // The polycurve is converted and drawn each frame with arrows at both ends,
                    // showing its direction.
                    var nurbs_polycrv = InputPolycurve.ToNurbsCurve();
                    e.Display.DrawCurve(nurbs_polycrv, col);
                    e.Display.DrawDirectionArrow(nurbs_polycrv.PointAt(nurbs_polycrv.Domain.Min), nurbs_polycrv.TangentAt(nurbs_polycrv.Domain.Min), col);
                    e.Display.DrawDirectionArrow(nurbs_polycrv.PointAt(nurbs_polycrv.Domain.Max), nurbs_polycrv.TangentAt(nurbs_polycrv.Domain.Max), col);

                    col = Color.LimeGreen;
                    if (IsLinear)
                        e.Display.DrawLine(StartPt, EndPt, col);
                    else
                    {
                        e.Display.DrawArc(ArcCurve, col);
                    }
                }
            }
        }




        // 内部利用クラス ---------------

         //====================================
        public class GetPoint_For_MultiplePolycurveLeadInOut: GetPoint
        //=====================================
        {
            /// <summary>
            /// IsLinear mirrors the helpers' setting and decides between lines and arcs in
            /// GetCurves and AddCurveIDs. InCurves and OutCurves stay null until captured and are
            /// drawn once set.
            /// </summary>
            public bool  IsLinear = false;
            public List<GetPoint_G1Curve_ForPolycurve> GetPoint_G1Curve_List = null;
            public List<PolyCurve> PolyCurves = null;
            public List<Curve> InCurves = null;
            public List<Curve> OutCurves = null;

            //------------------------
            public GetPoint_For_MultiplePolycurveLeadInOut(List<PolyCurve>  polyCurves)
            //-------------------------
            {
                PolyCurves = polyCurves;

                // One helper per polycurve, in the same order, so results line up with the input
                // list.
                GetPoint_G1Curve_List = new List<GetPoint_G1Curve_ForPolycurve>();

                foreach (var polyCurve in polyCurves)
                {
                    var get_ptg1c = new GetPoint_G1Curve_ForPolycurve(polyCurve);
                    GetPoint_G1Curve_List.Add(get_ptg1c);

                    get_ptg1c.ConstrainToTargetPlane();

                }
            }

            public void SetLinear(bool isLinear)
            {
                this.IsLinear = isLinear;
                foreach (var get_ptg1c in GetPoint_G1Curve_List)
                {
                    get_ptg1c.SetLinear(isLinear);
                }
            }
            public void SetDirection(bool isFromStart)
            {
                foreach (var get_ptg1c in GetPoint_G1Curve_List)
                {
                    get_ptg1c.SetDirection(isFromStart);
                }
            }

            public void SetPlanarize(bool on, Vector3d refNormal)
            {
                foreach (var get_ptg1c in GetPoint_G1Curve_List)
                {
                    get_ptg1c.SetPlanarize(on, refNormal);
                }
            }

            /// <summary>
            /// Returns new NURBS curves built from each helper's last computed lead, so a
            /// dynamic-draw pass must have run first.
            /// </summary>
            public List<Curve> GetCurves()
            {
                var curves = new List<Curve>();

                foreach (var get_ptg1c in GetPoint_G1Curve_List)
                {

                    if (IsLinear)
                        curves.Add(get_ptg1c.GetLine().ToNurbsCurve());
                    else
                        curves.Add(get_ptg1c.GetArc().ToNurbsCurve());
                }

                return curves;
            }

            public void CaptureInCurves()
            {
                InCurves = GetCurves();
            }

            public void CaptureOutCurves()
            {
                OutCurves = GetCurves();
            }

            public List<Guid> AddCurveIDs(RhinoDoc doc, string LayerName)
            {
                List<Guid> IDs = new List<Guid>();

                foreach (var get_ptg1c in GetPoint_G1Curve_List)
                {
                    Guid id;
                    if (IsLinear)
                    {
                        id = doc.Objects.AddLine(get_ptg1c.GetLine());

                    }
                    else
                    {
                        id = doc.Objects.AddArc(get_ptg1c.GetArc());
                    }

                    // With an empty layer name the objects are left on the layer they were added
                    // to.
                    if (LayerName != "")
                    {
                        var rhObj = doc.Objects.Find(id);
                        RhUtils.SetObjectLayer(doc, rhObj, LayerName);
                    }

                    IDs.Add(id);
                }

                return IDs;
            }

            /// <summary>
            /// Each helper recomputes and redraws its lead from this event's cursor point.
            /// </summary>
            protected override void OnDynamicDraw(GetPointDrawEventArgs e)
            {
                foreach (var get_ptg1c in GetPoint_G1Curve_List)
                {
                    get_ptg1c.Draw(e);
                }

                if (InCurves != null)
                {
                    foreach (Curve crv in InCurves)
                        e.Display.DrawCurve(crv, Color.Green, 1);
                }

                if (OutCurves != null)
                {
                    foreach (Curve crv in OutCurves)
                        e.Display.DrawCurve(crv, Color.Red, 1);
                }
            }
        }




    }
}
