/*
 * Maps each MachineAxis value to a fixed set of four capability flags. Kind switches over the
 * eight known values and returns one of eight shared instances. The IsCNC, IsCNCRotate, IsRobot
 * and Is6DoF extension helpers read their flag through Kind, so an unmapped value makes them throw
 * as well. Example: the Robo6AxURDF value maps to IsRobot and IsSixDoF true and both CNC flags
 * false.
 */
#nullable enable

using System;

namespace ELVOVEX.Libs {
	/// <summary>
	/// MachineAxis の分類情報。<see cref="MachineAxisKindExtensions.Kind"/> が各 MachineAxis をこの値へ写像する。
	/// </summary>
	public sealed class MachineAxisKind {
		public bool IsCNC { get; }
		public bool IsCNCRotate { get; }
		public bool IsRobot { get; }
		public bool IsSixDoF { get; }

		/// <summary>
		/// With a private constructor, the static fields below are the only instances, so equal
		/// kinds can be compared by reference.
		/// </summary>
		private MachineAxisKind(bool isCNC, bool isCNCRotate, bool isRobot, bool isSixDoF) {
			IsCNC = isCNC;
			IsCNCRotate = isCNCRotate;
			IsRobot = isRobot;
			IsSixDoF = isSixDoF;
		}

		/// <summary>3軸 (旧 MachineAxis.XYZ)</summary>
		public static readonly MachineAxisKind Xyz = new(isCNC: true, isCNCRotate: false, isRobot: false, isSixDoF: false);
		/// <summary>4軸マシニングセンタ (旧 MachineAxis.XYZA)</summary>
		public static readonly MachineAxisKind XyzA = new(isCNC: true, isCNCRotate: true, isRobot: false, isSixDoF: false);
		/// <summary>4軸マシニングセンタ (旧 MachineAxis.XYZB)</summary>
		public static readonly MachineAxisKind XyzB = new(isCNC: true, isCNCRotate: true, isRobot: false, isSixDoF: false);
		/// <summary>5軸マシニングセンタ (旧 MachineAxis.XYZAC)</summary>
		public static readonly MachineAxisKind XyzAC = new(isCNC: true, isCNCRotate: true, isRobot: false, isSixDoF: true);
		/// <summary>BF式6軸複合マシン (旧 MachineAxis.BF6Ax)</summary>
		public static readonly MachineAxisKind Bf6Ax = new(isCNC: true, isCNCRotate: true, isRobot: false, isSixDoF: true);
		/// <summary>6軸ロボット (世界基準、旧 MachineAxis.Robo6Ax)</summary>
		public static readonly MachineAxisKind Robo6Ax = new(isCNC: false, isCNCRotate: false, isRobot: true, isSixDoF: true);
		/// <summary>6軸ロボット (ワーク局所、旧 MachineAxis.Robo6AxWork)</summary>
		public static readonly MachineAxisKind Robo6AxWork = new(isCNC: false, isCNCRotate: false, isRobot: true, isSixDoF: true);
		/// <summary>6軸ロボット (URDF 局所、旧 MachineAxis.Robo6AxURDF)</summary>
		public static readonly MachineAxisKind Robo6AxURDF = new(isCNC: false, isCNCRotate: false, isRobot: true, isSixDoF: true);
	}

	/// <summary>
	/// These extensions let callers test machine capabilities directly on the MachineAxis value.
	/// </summary>
	public static class MachineAxisKindExtensions {
		/// <summary>
		/// Any MachineAxis value not listed, including values added to the enumeration later,
		/// throws ArgumentOutOfRangeException.
		/// </summary>
		public static MachineAxisKind Kind(this MachineAxis axis) => axis switch {
			MachineAxis.XYZ => MachineAxisKind.Xyz,
			MachineAxis.XYZA => MachineAxisKind.XyzA,
			MachineAxis.XYZB => MachineAxisKind.XyzB,
			MachineAxis.XYZAC => MachineAxisKind.XyzAC,
			MachineAxis.BF6Ax => MachineAxisKind.Bf6Ax,
			MachineAxis.Robo6Ax => MachineAxisKind.Robo6Ax,
			MachineAxis.Robo6AxWork => MachineAxisKind.Robo6AxWork,
			MachineAxis.Robo6AxURDF => MachineAxisKind.Robo6AxURDF,
			_ => throw new ArgumentOutOfRangeException(nameof(axis), axis, "未対応のMachineAxisです"),
		};

		/// <summary>
		/// Each helper calls Kind first, so an unmapped axis throws instead of returning false.
		/// </summary>
		public static bool IsCNC(this MachineAxis axis) => axis.Kind().IsCNC;
		public static bool IsCNCRotate(this MachineAxis axis) => axis.Kind().IsCNCRotate;
		public static bool IsRobot(this MachineAxis axis) => axis.Kind().IsRobot;
		public static bool Is6DoF(this MachineAxis axis) => axis.Kind().IsSixDoF;
	}
}
