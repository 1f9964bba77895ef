/*
 * Builds one tool path per selected curve, placing each point on the closest point of a chosen
 * surface or polysurface and using that point's normal as the tool axis. When the machine axis
 * configuration is BF6Ax, the user also chooses how the in-surface direction is set: curve tangent
 * plus a fixed rotation, a fixed vector, the first tangent, or a vector with a rotation drifting
 * along the length. The user also gives start and end contact angles that become redundancy hints.
 * Curves are sorted by start X, optionally reversed and sampled into polylines. Each normal is
 * projected and checked against the allowed deviation. Every PVLine gets lead arcs, is drawn
 * outside path-creation mode and is appended to the shared result list.
 */
using ELVOVEX.Libs;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Generic;
using Command = Rhino.Commands.Command;
using Result = Rhino.Commands.Result;


namespace IxneRa;

public class CmdAxisSrfNormal : Command {
    public static CmdAxisSrfNormal Instance { get; private set; } = default!;
    public override string EnglishName { get { return "ElvovexAxisSrfNormal"; } }

    public CmdAxisSrfNormal() {
        Instance = this;
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode) => ElvovexSafe.Cmd(EnglishName, () => RunCommandCore(doc, mode));

    internal Result RunCommandCore(RhinoDoc doc, RunMode mode) {
        if (!doc.PrepareToolPathLayers()) {
            RhUtils.Error("CAMレイヤーの作成に失敗しました。");
            return Result.Cancel;
        }

        bool justPreview = !IxneRaPlugin.Instance.ExecutingCreateCamPath;

        RhUtils.DebugStr($"サーフェス　/ ポリサーフェス法線からPVListを生成します。");

        // 法線となるサーフェスを選択してもらう
        var goSrf = RhinoGet.GetOneObject("法線となるサーフェス、ポリサーフェスを選択"
                                         , false, ObjectType.Surface | ObjectType.PolysrfFilter, out ObjRef brepRef);
        if (goSrf != Result.Success) return goSrf;
        Brep? brep = brepRef.Brep();
        if (brep == null) {
            RhUtils.Error("無効なサーフェス/ポリサーフェスが選択されました。");
            return Result.Failure;
        }

        // かならず 3-5 軸 or 4-5 軸の構成なので取得できるはず。
        if (!AxisNormalHelper.TryGetProjectionParams(doc, out MachineAxis? projAxis
                                                          , out Plane projBasePlane, out double projMaxCrossingDeg)) return Result.Cancel;
        // バフ接触角度の指定が必要か
        var JustUseToolAsAngle = projAxis == MachineAxis.BF6Ax;
        RhUtils.DebugStr($"機械の軸構成: {projAxis} から、バフの接触角の指定が必要か判定");

        // 曲線を選択してもらう
        List<Curve> curves = new List<Curve>();
        var getCurve = new GetObject();
        getCurve.SetCommandPrompt("Select curves");
        getCurve.GeometryFilter = ObjectType.Curve;
        getCurve.GroupSelect = true;
        getCurve.EnablePreSelect(false, true);
        // At least one curve, with no upper limit.
        GetResult rc = getCurve.GetMultiple(1, 0);
        if (rc != GetResult.Object) {
            RhUtils.Error("曲線は選択されませんでした。");
            return Result.Cancel;
        }

        foreach (var objRef in getCurve.Objects()) {
            Curve? crv = objRef.Curve();
            if (crv != null) {
                curves.Add(crv);
            }
        }

        // Paths are produced in ascending start-X order, not selection order. Sorting runs before
        // the optional reversal, so it uses the original start points.
        curves.Sort((a, b) => a.PointAtStart.X.CompareTo(b.PointAtStart.X));

        // 通常方向は、曲線の接線方向にします
        var DM = DirMethod.CurveTangent;
        if (JustUseToolAsAngle) {
            var goption = new GetOption();
            goption.SetCommandPrompt("Choose an option");

            int optCurveTangent=goption.AddOption(DirMethod.CurveTangent.ToString());
            int optKeepFirstTangent=goption.AddOption(DirMethod.KeepFirstTangent.ToString());
            int optKeepDirection=goption.AddOption(DirMethod.KeepDirection.ToString());
            int optDriftRoataion=goption.AddOption(DirMethod.DriftRotation.ToString());

            // optionを指定しても、そのまま　ENter　を押しても良いように。
            goption.AcceptNothing(true);

            // An option pick or Enter ends the loop, and Enter keeps CurveTangent; any other
            // result, such as Escape, cancels the command.
            while (true) {
                GetResult res = goption.Get();

                
                if (res == GetResult.Option) {
                    int idx = goption.OptionIndex();
                    if (idx == optCurveTangent) DM = DirMethod.CurveTangent;
                    else if (idx == optKeepFirstTangent) DM = DirMethod.KeepFirstTangent;
                    else if (idx == optKeepDirection) DM = DirMethod.KeepDirection;
                    else if (idx == optDriftRoataion) DM = DirMethod.DriftRotation;

                    
                    break;
                }

                if (res == GetResult.Nothing) {
                    DM = DirMethod.CurveTangent;

                    break;
                }

                // キャンセルなど

                return Result.Cancel;
            }
        }

        // 方向がKeepFirstTangent の場合は、始めの点の接線を保持して使う
        Vector3d dirVec = Vector3d.Unset;
        // Angles are kept in degrees and converted to radians only at each Rotate call.
        double dirRotateAngleInDegD=0, dirRotateAngleInDegU = 0;
        double[] bfCSARotateAngle = new double [2];

        if (JustUseToolAsAngle) {
            // CurveTangent DM で使う　V0R も　KeepFirstTan でつかうAxisScan~~ も　DriftDir の前方 V1R も
            // UserInputRotateInDeg が毎回生成されるので、一時変数に格納しましょう
            if(DM == DirMethod.CurveTangent) {
                if (!UserInputRotateInDeg("付加する回転角を度で指定", defaultAngle: 0
                                         , rotate: out dirRotateAngleInDegU)) return Result.Cancel;
            }
            else if(DM == DirMethod.KeepFirstTangent || DM==DirMethod.KeepDirection || DM==DirMethod.DriftRotation) {
                // For KeepFirstTangent this vector is still requested, but it is replaced by the
                // first sample's tangent on every curve.
                if (!UserInputVector(out dirVec)) return Result.Cancel;
                if (DM == DirMethod.DriftRotation) {
                    // ユーザーに付加回転角度を度で指定してもらう
                    if (!UserInputRotateInDeg("バフ・ドリフト回転角度を度で指定", defaultAngle: 90
                                             , out dirRotateAngleInDegD)) return Result.Cancel;
                }
            }

            // V1R の始点角度
            if (!UserInputRotateInDeg("バフ・開始R接触角を度で指定", defaultAngle: 0, out bfCSARotateAngle[0])) return Result.Cancel; 
            if (!UserInputRotateInDeg("バフ・終了R接触角を度で指定", defaultAngle: 0, out bfCSARotateAngle[1])) return Result.Cancel;
        }

        // 曲線方向反転オプション
        if (!AxisDirectionHelper.PromptReverse(curves, out bool revCurves)) return Result.Cancel;
        if (revCurves)
            for (int i = 0; i < curves.Count; i++) curves[i] = AxisDirectionHelper.ReversedCopy(curves[i]);

        double maxCrossingDeg = 0;
        foreach (var curve in curves) {
            PVLine pvLine = new PVLine();

            // 両端で接触角が同じ場合は、冗長度関連のヒントを生成
            if (bfCSARotateAngle[0] == bfCSARotateAngle[1]) {
                pvLine.Hints.Add(new RedundantHint_BF6x(0, bfCSARotateAngle[0]));
            }

            var m = IxneRaPlugin.Instance.CamProperty.Paths.GetCurrentItem();
            Polyline polyline = CurveConvert.ToPolyline(curve, p: m?.PathPrec ?? default, doc);
            double rotateLength = 0,rotateStart=0,rotateEnd=0;
            // rotateStart and rotateEnd are the curve parameters of the first and last polyline
            // vertices, and rotateLength is the arc length between them. A closed curve instead
            // uses its full length from the domain start. These values drive the fraction r below.
            if (DM != DirMethod.CurveTangent) {
                Point3d pS = polyline[0], pE = polyline[polyline.Count - 1];
                curve.ClosestPoint(pS, out rotateStart);
                curve.ClosestPoint(pE, out rotateEnd);
                rotateLength = curve.GetLength(new Interval(rotateStart, rotateEnd));
                if (curve.IsClosed) { rotateStart = curve.Domain.Min; rotateLength = curve.GetLength(); }
            }
            for (int i = 0; i < polyline.Count; i++) {
                var p = polyline[i];
                // closestPoint関連 距離チェック
                double maxD = 100;
                // closestPoint関連　近傍点検索
                var isOK = brep.ClosestPoint(p, out Point3d closestPoint, out ComponentIndex _, out double _, out double _, maxD, out Vector3d deviation);
                if (!isOK) {
                    IxneRaPlugin.Instance.CamPathResult_PV_Continuous.Clear();
                    RhUtils.Error("ElvovexAxisSrfNormal 曲線上の点に対応するサーフェス上の近傍点が見つかりません。");
                    return Result.Cancel;
                }
                // closestPoint関連　法線抽出
                deviation = AxisNormalHelper.ProjectNormal(deviation, projAxis, projBasePlane, out double deviationAngle);
                if (AxisNormalHelper.IsDeviationExceeded(deviationAngle, projMaxCrossingDeg)) {
                    IxneRaPlugin.Instance.CamPathResult_PV_Continuous.Clear();
                    RhUtils.Error(
                        $"サーフェス法線と機械到達可能方向のなす角が {deviationAngle:F1}° です" +
                        $"（許容値: {projMaxCrossingDeg}°）。" +
                        "機械構成に適さない形状が含まれています。");
                    return Result.Cancel;
                }
                maxCrossingDeg = Math.Max(maxCrossingDeg, deviationAngle);

                curve.ClosestPoint(p, out double t);
                // Captured once per curve at the first sample, so later samples keep that
                // direction.
                if (DM == DirMethod.KeepFirstTangent && i == 0) {
                    dirVec = curve.TangentAt(t);
                }

                Vector3d parallel;
                if (DM == DirMethod.CurveTangent) {
                    parallel = curve.TangentAt(t);
                    // The curve tangent is turned about the surface normal by the user's extra
                    // angle.
                    if (!parallel.Rotate(Rhino.RhinoMath.ToRadians(dirRotateAngleInDegU), deviation)) {
                        RhUtils.Error("ElvovexAxisSrfNormal バフ方向の回転が計算できません。");
                        return Result.Cancel;
                    }
                }
                else if (DM == DirMethod.KeepFirstTangent || DM == DirMethod.KeepDirection || DM == DirMethod.DriftRotation) {
                    if (!dirVec.IsValid) {
                        RhUtils.Error("ElvovexAxisSrfNormal 方向の指定エラー");
                        return Result.Cancel;
                    }
                    // Turning the normal 90° about normal × dirVec gives the direction of dirVec
                    // projected into the tangent plane. If dirVec is parallel to the normal, the
                    // axis is zero, Rotate fails and the command cancels.
                    var driftAxisVec = Vector3d.CrossProduct(deviation, dirVec);
                    parallel = deviation;
                    if (!parallel.Rotate(Rhino.RhinoMath.ToRadians(90), driftAxisVec)) {
                        RhUtils.Error("ElvovexAxisSrfNormal 接線方向の計算ができません。");
                        return Result.Cancel;
                    }

                    // r is the fraction of rotateLength covered from rotateStart to this sample.
                    // Example: rotateLength 200 and subLength 50 give r=0.25. A 90° drift then
                    // turns this sample by 22.5°, and contact angles 0→40 give a hint of 10°. On a
                    // closed curve the last sample's parameter returns to the start, so r is
                    // forced to 1.
                    var subLength = curve.GetLength(new Interval(rotateStart,t));
                    var r = (curve.IsClosed && i == polyline.Count - 1) ? 1 : subLength / rotateLength;

                    // Drift is skipped on paths 0.1 units long or shorter.
                    if (DM == DirMethod.DriftRotation && rotateLength > 0.1) {
                        var rad = Rhino.RhinoMath.ToRadians(dirRotateAngleInDegD * r);
                        if (!parallel.Rotate(rad, deviation)) {
                            RhUtils.Error("ElvovexAxisSrfNormal 接線ドリフト回転の計算ができません。");
                            return Result.Cancel;
                        }
                    }

                    if (bfCSARotateAngle[0] != bfCSARotateAngle[1]) {
                        // 冗長度関連のヒントを生成
                        var buffRAngleDeg = bfCSARotateAngle[0] + (bfCSARotateAngle[1] - bfCSARotateAngle[0]) * r;
                        pvLine.Hints.Add(new RedundantHint_BF6x(i, buffRAngleDeg));
                    }
                }
                else {
                    RhUtils.Error("ElvovexAxisSrfNormal 方向の種類のエラー");
                    return Result.Cancel;
                }

                // The frame is tangent-direction, normal and their cross product. The first two
                // are not unitized here.
                Vector3d third = Vector3d.CrossProduct(parallel, deviation);
                var pv=new PV3(closestPoint, parallel, deviation, third, "") {
                    ToolLoc =m?.ToolLoc ?? ToolLocation.Center_G40,
                };
                pvLine.Points.Add(pv);
            }

            PVLeadArc.AddLeads(pvLine, m?.PVLeadArcRadius ?? 0, m?.PVLeadArcAngleDeg ?? 0, m?.PathPrec ?? default, doc);
            RhUtils.DebugStr($"PVListが生成されました。 {pvLine.Points.Count} 点");

            if (!IxneRaPlugin.Instance.ExecutingCreateCamPath) {
                var pvLineIds = pvLine.DrawPVInDocument(doc, ElvovexConfig.CurrentPVListVectorLength, RhUtils.ToolPathCalcLayerId,
                    ElvovexConfig.CurrentPVListPlotInterval, RhUtils.ToolPathPvVectorLayerId);

                doc.Groups.Add(pvLineIds);
            }

            // Unlike the projection command, the line is stored whether or not path creation is
            // running.
            IxneRaPlugin.Instance.CamPathResult_PV_Continuous.Add(pvLine);
        } // foreach curve

        AxisNormalHelper.ReportDeviationSummary(EnglishName, maxCrossingDeg, projMaxCrossingDeg);
        doc.Views.Redraw();

        return Result.Success;
    }



    // 指定されたプロンプトに対してユーザーから角度(度)の入力を求め
    // 度のまま rotate に結果を格納。
    protected bool UserInputRotateInDeg(string prompt, double defaultAngle, out double rotate) {
        var gn = new GetNumber();
        gn.SetCommandPrompt(prompt);
        gn.SetLowerLimit(-3600, strictlyGreaterThan: true);
        gn.SetUpperLimit(3600, strictlyLessThan: true);
        gn.AcceptNothing(true);
        gn.SetDefaultNumber(defaultAngle);

        var res = gn.Get();

        if (res == GetResult.Number) {
            // 入力された角度を度で取得
            rotate = gn.Number();
            RhUtils.DebugStr($"Rotation angle: {rotate} degrees");
        }
        else if (res == GetResult.Nothing) {
            rotate = defaultAngle; // デフォルトの角度
            RhUtils.DebugStr($"Using default rotation angle: {rotate} degrees");
        }
        else {
            rotate = 0;
            RhUtils.Error("Command canceled.");
            return false;
        }
        return true;
    }


    /// <summary>
    /// Reads a vector either from two picked points (second minus first) or from typed text parsed
    /// by CmdUtils.TryParseVector. Text that does not parse returns false at once rather than
    /// prompting again. Cancel returns false with an unset vector. Other get results, such as a
    /// typed number, loop back to the prompt.
    /// </summary>
    protected bool UserInputVector(out Vector3d vec) {
        var gp = new GetPoint();
        gp.SetCommandPrompt("Specify vector by picking two points or entering x,y,z");
        gp.AcceptString(true);
        gp.AcceptNumber(true, acceptZero: false);
        gp.EnableTransparentCommands(true);

        // ダイナミック描画を有効化
        Point3d firstPoint = Point3d.Unset;
        bool firstPointSelected = false;

        // A preview arrow from the first point to the cursor is drawn only after the first point
        // is picked.
        gp.DynamicDraw += (sender, e) => {
            if (firstPointSelected) {
                var vector = e.CurrentPoint - firstPoint;
                e.Display.DrawArrow(new Line(firstPoint, e.CurrentPoint), System.Drawing.Color.Blue);
            }
        };

        while (true) {
            GetResult res = gp.Get();

            if (res == GetResult.Point) {
                if (!firstPointSelected) {
                    // 最初の点が選ばれたとき
                    firstPoint = gp.Point();

                    firstPointSelected = true;
                    gp.SetCommandPrompt("Pick second point");
                    gp.ClearCommandOptions();
                }
                else {
                    // 2番目の点が選ばれたとき、2点からベクトルを作成
                    vec = gp.Point() - firstPoint;
                    RhUtils.DebugStr($"Vector from picked points: {vec}");

                    return true;
                }
            }
            else if (res == GetResult.String) {
                string input = gp.StringResult();

                // 座標入力のパースを試みる
                if (CmdUtils.TryParseVector(input, out vec)) {
                    // 座標入力成功
                    RhinoApp.WriteLine($"Vector entered: {vec}");
                    return true;
                }
                else {
                    // 座標入力が無効な場合
                    RhinoApp.WriteLine("Invalid input format. Please enter x,y,z.");
                    return false;
                }
            }
            else if (res == GetResult.Cancel) {
                vec = Vector3d.Unset;
                RhUtils.Error("Command canceled.");
                return false;
            }
        }
    }

    /// <summary>
    /// Ways of setting the in-surface direction of each tool frame; they are offered only in the
    /// BF6Ax configuration.
    /// </summary>
    private enum DirMethod {
        CurveTangent, KeepFirstTangent, KeepDirection, DriftRotation
    }

}
