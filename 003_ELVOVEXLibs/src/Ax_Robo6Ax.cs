/*
 * Converts each tool-path point into six robot joint angles by analytic inverse kinematics, and
 * leaves the three linear axes at zero and disabled. GenerateAxisPosList resolves a tool X
 * reference per point, stores it in _currentXRefVector and then calls DoCalc. DoCalc builds the
 * target transform in the robot base frame and runs SolveIK, which tries two base branches, two
 * elbow branches and two wrist branches. SolveIK keeps only the candidates whose forward
 * kinematics reproduce the target, then picks the one nearest the previous pose after 360°
 * unwrapping. Geometry constants are derived once in the constructor from the home joint centres.
 */
using Rhino;
using Rhino.Geometry;

using System;
using System.Collections.Generic;
using System.IO;

namespace ELVOVEX.Libs {

	// 6軸ロボットの軸計算クラス
	// ツールポーズ → IK -> 6軸角度 → 直線軸を 0 とした AxisPos
	public class AxisCompute_Robo6Ax : AxisCompute_XYZ {
		// 順運動学・幾何定数の所有元
		protected readonly Robo6AxKinematics _kin;

		// 逆運動学で使う幾何定数 (いずれも A1 軸回りの相対値)
		private readonly double _aHomeDeg;   // 胴回り回転軸から手首中心への方位角 [deg]
		private readonly double _shoulderX;  // 腕 J2 の X 座標 [mm]
		private readonly double _shoulderZ;  // 腕 J2 の高さ [mm]
		private readonly double _upperArm;   // J2-J3 リンク長 [mm]
		private readonly double _foreArm;    // J3-J4 リンク長 [mm]
		private readonly double _phi2HomeDeg; // 腕リンク1の絶対傾き [deg]
		private readonly double _phi3HomeDeg; // 腕リンク2の相対角 [deg]

		// 逆算結果の往復照合の許容誤差
		private const double PosVerifyTol = 1.0e-3; // [mm]
		/// <summary>
		/// Rotation tolerance is unitless: FkMatches compares it with the summed absolute
		/// differences of all nine rotation entries, while PosVerifyTol bounds the summed X, Y, Z
		/// translation differences.
		/// </summary>
		private const double RotVerifyTol = 3.0e-4;

		/// <summary>
		/// ApplyToolTcp resets these two to Tangent and world X whenever the tool has no custom
		/// TCP.
		/// </summary>
		protected TcpXMode _tcpXMode = TcpXMode.Tangent;
		protected Vector3d _tcpXWorldDir = new Vector3d(1, 0, 0);
		/// <summary>
		/// Holds the first point's tangent of the path last passed to GenerateAxisPosList, so the
		/// single-point fallback keeps that path's tangent context.
		/// </summary>
		protected Vector3d _leadingTangent = Vector3d.XAxis;
		/// <summary>
		/// Stays null until GenerateAxisPosList runs; until then BuildTargetTransform derives the
		/// reference from the lone point. After a run, it keeps the last point's value.
		/// </summary>
		protected Vector3d? _currentXRefVector = null;
		protected double _currentRAngleDeg = 0;

		public AxisCompute_Robo6Ax(TextWriter _debugStream, ToolRetractParams ret, SubDivideParams sub,
				Point3d? installOrigin = null, Vector3d? installXDir = null, Vector3d? installZDir = null)
				: base(_debugStream, ret, sub) {

			// A custom install frame is built only if at least one install argument is given; each
			// missing one is filled from the defaults.
			_kin = installOrigin.HasValue || installXDir.HasValue || installZDir.HasValue
					? new Robo6AxKinematics(
						installOrigin ?? Robo6AxKinematics.DefaultInstallOrigin,
						installXDir ?? Robo6AxKinematics.DefaultInstallXDir,
						installZDir ?? Robo6AxKinematics.DefaultInstallZDir)
					: new Robo6AxKinematics();

			var t1 = _kin.JointCenter[0];
			var t2 = _kin.JointCenter[1];
			var t3 = _kin.JointCenter[2];
			var t4 = _kin.WristCenter;

			// This is the horizontal direction from J1 to the wrist centre. If the wrist sits
			// straight above J1, Unitize fails and world X is used, so _aHomeDeg becomes 0.
			// Example: a wrist on +Y from J1 gives 90°.
			var u = new Vector3d(t4.X - t1.X, t4.Y - t1.Y, 0);
			if (!u.Unitize()) {
				u = Vector3d.XAxis;
			}
			_aHomeDeg = RhinoMath.ToDegrees(Math.Atan2(u.Y, u.X));

			// The shoulder is read by X and Z only, but the link lengths are full 3D distances.
			_shoulderX = t2.X;
			_shoulderZ = t2.Z;
			_upperArm = t2.DistanceTo(t3);
			_foreArm = t3.DistanceTo(t4);

			var uv1 = t3 - t2;
			var uv2 = t4 - t3;
			// Both home angles are subtracted in SolveIK so that zero joint values reproduce the
			// home pose. Example: an upper arm pointing straight up gives 90°; a horizontal +X
			// forearm then gives 0 − 90 = −90°.
			_phi2HomeDeg = RhinoMath.ToDegrees(Math.Atan2(uv1.Z, uv1.X));
			_phi3HomeDeg = RhinoMath.ToDegrees(Math.Atan2(uv2.Z, uv2.X) - Math.Atan2(uv1.Z, uv1.X));
		}

		// 工具の TCP 設定を適用する。未設定なら接線基準・世界 X 方向に戻す
		public override void ApplyToolTcp(ToolData2? tool) {

			// Forwarded first so that TcpPlane and TcpOrigin, used by BuildTargetTransform and
			// WorkPointFromAxes, reflect this tool.
			_kin.ApplyToolTcp(tool);

			if (tool?.Tcp.UseCustomTcp == true) {
				_tcpXMode = tool.Tcp.TcpXMode;
				_tcpXWorldDir = tool.Tcp.TcpXWorldDir;
			} else {
				_tcpXMode = TcpXMode.Tangent;
				_tcpXWorldDir = new Vector3d(1, 0, 0);
			}
		}

		public override AxisPos DefaultAxisPos() {
			// Slots 0–2 are the linear axes and slots 3–8 are joints J1–J6.
			var pos = new AxisPos(9, AxisName);
			pos.InitZero();
			return pos;
		}

		/// <summary>
		/// Either returns true or throws; prev_axis only steers the choice among IK branches.
		/// </summary>
		public override bool DoCalc(PV3 pv, AxisPos result_axis, AxisPos prev_axis) {

			var T = BuildTargetTransform(pv);

			if (!SolveIK(T, prev_axis, out double[] a, out var err)) {
				throw new Libs.AxisComputeException("逆運動学に解がありません（到達不能/特異）: " + err, pv.Pt);
			}

			result_axis.SetEnablePos(3, a[0]);
			result_axis.SetEnablePos(4, a[1]);
			result_axis.SetEnablePos(5, a[2]);
			result_axis.SetEnablePos(6, a[3]);
			result_axis.SetEnablePos(7, a[4]);
			result_axis.SetEnablePos(8, a[5]);
			for (var i = 3; i <= 8; i++) {
				result_axis.PosAny[i] = false;
			}

			// 世界基準の直線軸は常に 0
			result_axis.Pos[0] = 0;
			result_axis.Pos[1] = 0;
			result_axis.Pos[2] = 0;
			result_axis.PosEnable[0] = false;
			result_axis.PosEnable[1] = false;
			result_axis.PosEnable[2] = false;
			return true;
		}

		// 目標手先変換 = (取付変換の逆変換) × (目標ツール姿勢)
		protected virtual Transform BuildTargetTransform(PV3 pv) {
			// The fallback covers calls made before GenerateAxisPosList has set a per-point
			// reference.
			var xRef = _currentXRefVector ?? ResolveXRefVectorFallback(pv);
			Tcp6AxFrame.BuildWorkPlaneAndToolPose(pv, xRef, _kin.TcpPlane, out var workPlane, out var target);
			// The world-space target is re-expressed in the robot base frame that SolveIK and Fk
			// work in.
			return _kin.InstallTransformInverse * target;
		}

		protected Vector3d ResolveXRefVectorFallback(PV3 pv) {
			// Wrapping the point in a one-point line lets the resolver evaluate index 0 with no
			// surrounding path.
			var line = new PVLine();
			line.Points.Add(pv);
			var cum = ToolPoseHintResolver.BuildCumulativeLengths(line);
			var mode = ToolPoseHintResolver.ToToolXRefMode(_tcpXMode);
			var (xRef, _) = ToolPoseHintResolver.Resolve(line, cum, 0,
				_tcpXWorldDir, _leadingTangent, mode, 0, 0);
			return xRef;
		}

		public override (Vector3d XRefVector, double RAngleDeg) ResolveEffectiveToolPose(
				PVLine pvList, int pointIndex) {
			var leadingTangent = pvList.Points.Count > 0
					? pvList.Points[0].Tangent
					: Vector3d.XAxis;
			var cum = ToolPoseHintResolver.BuildCumulativeLengths(pvList);
			var mode = ToolPoseHintResolver.ToToolXRefMode(_tcpXMode);
			return ToolPoseHintResolver.Resolve(pvList, cum, pointIndex,
				_tcpXWorldDir, leadingTangent, mode, 0, 0);
		}

		public override (Vector3d XWorldDir, ToolXRefMode Mode) GetDefaultXRefContext() {
			return (_tcpXWorldDir, ToolPoseHintResolver.ToToolXRefMode(_tcpXMode));
		}

		public override AxisPosList GenerateAxisPosList(PVLine pvList, AxisPos initial) {
			// Each solved point becomes prev for the next, so branch selection follows the path
			// continuously from this copy of initial.
			var prev = (AxisPos)initial.Clone();
			var method_name = $"{GetType().Name}.{System.Reflection.MethodBase.GetCurrentMethod().Name}";
			var result = new AxisPosList(method_name);
			_leadingTangent = pvList.Points.Count > 0
					? pvList.Points[0].Tangent
					: Vector3d.XAxis;
			var cumulativeLengths = ToolPoseHintResolver.BuildCumulativeLengths(pvList);
			var mode = ToolPoseHintResolver.ToToolXRefMode(_tcpXMode);
			RhUtils.DebugStr($"[AxisCompute_Robo6Ax] GenerateAxisPosList: Points.Count={pvList.Points.Count} Hints.Count={pvList.Hints.Count}" +
					(pvList.Hints.Count > 0 ? " [" + string.Join(", ", System.Linq.Enumerable.Select(
						System.Linq.Enumerable.OfType<RedundantHint_ToolPose>(pvList.Hints),
						h => $"(idx={h.IndexForPV3}, xMode={h.XMode}, xAngle={h.XAngleDeg}, rAngle={h.RAngleDeg})")) + "]" : ""));
			Vector3d prevDebugXRef = Vector3d.Unset;
			double prevDebugRAngle = double.NaN;
			for (var i = 0; i < pvList.Points.Count; i++) {
				var (xRef, rAngle) = ToolPoseHintResolver.Resolve(pvList, cumulativeLengths, i,
					_tcpXWorldDir, _leadingTangent, mode, 0, 0);
				// Must be set before DoCalc, because BuildTargetTransform reads it.
				_currentXRefVector = xRef; _currentRAngleDeg = rAngle;

				// Logs only when the reference or angle changes, keeping the output short.
				if (i == 0 || xRef != prevDebugXRef || rAngle != prevDebugRAngle) {
					RhUtils.DebugStr($"[AxisCompute_Robo6Ax] i={i} Pt={pvList.Points[i].Pt} XRef={xRef} RAngle={rAngle}");
					prevDebugXRef = xRef;
					prevDebugRAngle = rAngle;
				}

				var pv = pvList.Points[i];
				// Starting from a copy of prev carries forward any fields DoCalc does not
				// overwrite.
				var axes = (AxisPos)prev.Clone();
				axes.Comment = pv.Comment;
				axes.Tag = initial.Tag;

				Debug($"[{i}] DoCalc Pt={pv.Pt}, XRef={_currentXRefVector}, RAngle={_currentRAngleDeg}");
				if (DoCalc(pv, axes, prev)) {
					result.Add(axes);
					prev = axes;
				} else {
					throw new Libs.AxisComputeException($"軸計算に失敗しました（点番号 i={i}）", pv.Pt);
				}
			}
			// An empty path returns null before any post-processing.
			if (result.Count == 0) {
				return null;
			}

			if (this._DebugStream != null) {
				Debug("DoCalc 初回");
				result.WriteTo(this._DebugStream);
			}

			ProcessSubDivide(pvList, result);
			ProcessSpeed(pvList, result);
			// This is the empty override below, so retract handling does nothing for this robot.
			ProcessToolRetract(result);

			return result.Count > 0 ? result : null;
		}

		public override Point3d WorkPointFromAxes(AxisPos axes) {
			return _kin.FkWorld(axes) * _kin.TcpOrigin;
		}

		// 6 軸ロボットではツールリトラクト処理を行わない
		public override void ProcessToolRetract(AxisPosList ret) {
		}

		/// <summary>
		/// Moves along the unit tool axis by targetMachineZ. Example: axis (0,0,2) and 10 give
		/// cutPt + (0,0,10). A zero-length axis returns cutPt unchanged.
		/// </summary>
		public override Point3d RetractPointToMachineZ(PV3 cutPv, Point3d cutPt, double targetMachineZ) {
			var f = cutPv.ToolAxis;
			if (!f.Unitize()) {
				return cutPt;
			}

			return cutPt + f * targetMachineZ;
		}


		// --- IK 本体 ---------------------------------------------------

		private bool SolveIK(Transform T, AxisPos prev, out double[] best, out string error) {
			// An empty array is returned whenever no solution exists.
			best = Array.Empty<double>();
			error = null;

			// 目標姿勢の各軸と手首中心位置
			var ax = new Vector3d(T.M00, T.M10, T.M20);
			var ay = new Vector3d(T.M01, T.M11, T.M21);
			var az = new Vector3d(T.M02, T.M12, T.M22);
			var W = T * _kin.WristCenter;

			var candidates = new List<double[]>();

			// 胴回り軸(J1): 手首中心の J1 中心からの方位角（正面・背面の 2 候補）
			var o = _kin.JointCenter[0];
			var dx = W.X - o.X;
			var dy = W.Y - o.Y;
			var th1 = Math.Atan2(dy, dx);
			var th1ref = RhinoMath.ToRadians(_aHomeDeg);
			// The second branch is the same azimuth reached from the back. Example: with _aHomeDeg
			// 0 and the wrist at (0,500) from J1, the branches are 90° and 270°.
			var a1Branches = new double[] { th1 - th1ref, th1 - th1ref + Math.PI };

			foreach (var a1 in a1Branches) {
				// 腕リンク J2-J3-J4 の平面内の位置
				var sy = o.X + dx * Math.Cos(a1) + dy * Math.Sin(a1);
				var R = sy - _shoulderX;
				var S = W.Z - _shoulderZ;
				var Q = R * R + S * S;
				// Law of cosines. Example: upper 400, fore 300 and distance 500 give
				// (250000−160000−90000)/240000 = 0, so the elbow is ±90°.
				var cos3raw = (Q - _upperArm * _upperArm - _foreArm * _foreArm) / (2 * _upperArm * _foreArm);
				// A slight overshoot is accepted and clamped, so rounding at full stretch or full
				// fold still yields a solution.
				if (cos3raw < -1 - 1e-9 || cos3raw > 1 + 1e-9) {
					continue; // 到達不能
				}
				var cos3 = Math.Max(-1, Math.Min(1, cos3raw));

				foreach (var a3 in new[] { Math.Acos(cos3), -Math.Acos(cos3) }) { // 肘の上下 2 候補
					var a2 = Math.Atan2(S, R) - Math.Atan2(_foreArm * Math.Sin(a3), _upperArm + _foreArm * Math.Cos(a3));
					var aDeg = RhinoMath.ToDegrees(a1);
					// Home angles are removed so the joint values are relative to the home pose.
					var bDeg = RhinoMath.ToDegrees(a2) - _phi2HomeDeg;
					var cDeg = RhinoMath.ToDegrees(a3) - _phi3HomeDeg;

					// 腕の姿勢が決まった段階で、残りの手首回転を目標姿勢との内積から求める
					var R04 = _kin.FkArm(aDeg, bDeg, cDeg);
					var W0X = new Vector3d(R04.M00, R04.M10, R04.M20);
					var W0Y = new Vector3d(R04.M01, R04.M11, R04.M21);
					var W0Z = new Vector3d(R04.M02, R04.M12, R04.M22);

					var r00 = W0X * ax;
					var r01 = W0X * ay;
					var r02 = W0X * az;
					var r10 = W0Y * ax;
					var r11 = W0Y * ay;
					var r20 = W0Z * ax;
					var r21 = W0Z * ay;

					// Up to 2×2×2 = 8 candidates can result.
					AddWristCandidates(candidates, T, aDeg, bDeg, cDeg, r00, r01, r02, r10, r11, r20, r21, prev);
				}
			}

			if (candidates.Count == 0) {
				error = $"到達不能または特異 (手首中心={W})";
				return false;
			}

			// 360° 折り返しを考慮しつつ、直前の姿勢に最も近い候補を選ぶ
			var reference = new[] { prev.Pos[3], prev.Pos[4], prev.Pos[5], prev.Pos[6], prev.Pos[7], prev.Pos[8] };
			for (var i = 0; i < Robo6AxKinematics.JointCount; i++) {
				if (double.IsNaN(reference[i])) {
					reference[i] = 0;
				}
			}

			// Cost is the summed degree distance after wrapping; with the strict < comparison, the
			// earlier candidate wins a tie. Example: 350° against reference 0° wraps to −10°,
			// costing 10.
			var bestCost = double.MaxValue;
			foreach (var c in candidates) {
				var normalized = new double[Robo6AxKinematics.JointCount];
				var cost = 0.0;
				for (var i = 0; i < Robo6AxKinematics.JointCount; i++) {
					normalized[i] = WrapNear(c[i], reference[i]);
					cost += Math.Abs(normalized[i] - reference[i]);
				}
				if (cost < bestCost) {
					bestCost = cost;
					best = normalized;
				}
			}
			return true;
		}

		/// <summary>
		/// 腕の姿勢が決まった状態で手首 3 軸の解候補を求め、往復照合に通ったものを <paramref name="candidates"/> に追加する。
		/// 特異姿勢では直前の姿勢の手首第 1 軸の値で固定した 1 候補のみを扱う。
		/// </summary>
		/// <param name="candidates">候補の追加先</param>
		private void AddWristCandidates(List<double[]> candidates, Transform T, double aDeg, double bDeg, double cDeg,
				double r00, double r01, double r02, double r10, double r11, double r20, double r21, AxisPos prev) {
			// Clamped so rounding just beyond ±1 does not make Acos return NaN.
			var acos = Math.Acos(Math.Max(-1, Math.Min(1, r00)));
			foreach (var branch in new[] { 0, 1 }) {
				var b = branch == 0 ? acos : -acos;
				var sb = Math.Sin(b);
				double c, e;
				if (Math.Abs(sb) > 1e-6) {
					// Dividing by sb keeps the atan2 quadrants consistent with that branch's sign.
					e = Math.Atan2(r01 / sb, r02 / sb);
					c = Math.Atan2(r10 / sb, -r20 / sb);
				} else {
					// 特異（sin がほぼ 0）。直前の姿勢の値で c を固定し、残りを e に寄せる
					var fPrev = prev.Pos[6];
					if (double.IsNaN(fPrev)) {
						fPrev = 0;
					}
					// Only the sum of the two outer wrist rotations is defined here, so a is
					// pinned to the previous slot-6 value and the whole sum goes to e.
					var s = Math.Atan2(r21, r11);
					c = RhinoMath.ToRadians(-fPrev);
					e = s - c;
					b = 0;
					if (branch == 1) {
						continue; // 重複候補の回避
					}
				}
				// The signs are flipped into the joint convention used by Fk.
				var a = -RhinoMath.ToDegrees(c);
				var f = -RhinoMath.ToDegrees(b);
				var g = -RhinoMath.ToDegrees(e);
				var j = new[] { aDeg, bDeg, cDeg, a, f, g };
				// The forward-kinematics round trip drops branches that meet the inverse formulas
				// but not the actual pose.
				if (FkMatches(j, T)) {
					candidates.Add(j);
				}
			}
		}

		// 末端・手先位置と工具姿勢の往復照合
		private bool FkMatches(double[] j, Transform T) {
			var reproduced = _kin.Fk(j[0], j[1], j[2], j[3], j[4], j[5]);

			var posErr = Math.Abs(reproduced.M03 - T.M03) + Math.Abs(reproduced.M13 - T.M13) + Math.Abs(reproduced.M23 - T.M23);
			if (posErr > PosVerifyTol) {
				return false;
			}

			var rotErr = Math.Abs(reproduced.M00 - T.M00) + Math.Abs(reproduced.M10 - T.M10) + Math.Abs(reproduced.M20 - T.M20)
					+ Math.Abs(reproduced.M01 - T.M01) + Math.Abs(reproduced.M11 - T.M11) + Math.Abs(reproduced.M21 - T.M21)
					+ Math.Abs(reproduced.M02 - T.M02) + Math.Abs(reproduced.M12 - T.M12) + Math.Abs(reproduced.M22 - T.M22);
			return rotErr <= RotVerifyTol;
		}

		// ---

		// angle を reference に最も近い 360° の折り返し候補へ動かす
		private static double WrapNear(double angle, double reference) {
			// Math.Round rounds halves to even. Example: 370 against 0 gives 10, d = 180 stays
			// 180, and d = 540 becomes −180.
			var d = angle - reference;
			d -= 360.0 * Math.Round(d / 360.0);
			return reference + d;
		}
	}
}
