/*
 * Describes a six-joint arm by joint centers and unit axis directions in a home pose, plus
 * per-joint angle limits, a base frame placing the arm in the world, and a machine TCP frame
 * against which tool TCPs are expressed. Forward kinematics composes one rotation per joint in
 * local coordinates, and FkWorld puts the base frame in front. ValidateStructure checks the
 * required layout: centers on Y=0, a vertical first axis, horizontal parallel second and third
 * axes, and a spherical wrist with alternating orthogonal axes. Array getters return copies;
 * internal arrays change only through SetDimensions and SetLimits.
 */
using Rhino.Geometry;

namespace ELVOVEX.Libs;

/// <summary>
/// URDF 寸法で駆動する 6 軸垂直多関節ロボット。<br/>
/// J1=鉛直 / J2・J3=平面平行 / J4・J5・J6 は XYX の球面手首。
/// </summary>
public class Robo6AxURDFKinematics
{
    public const int JointCount = 6;

    /// <summary>
    /// Default home pose: the last three joints share the point (400,0,800), which is also the
    /// default machine TCP origin, and these defaults pass ValidateStructure.
    /// </summary>
    public static readonly Point3d[] DefaultJointCenter = new Point3d[]
    {
        new Point3d(0, 0, 0),
        new Point3d(0, 0, 400),
        new Point3d(0, 0, 800),
        new Point3d(400, 0, 800),
        new Point3d(400, 0, 800),
        new Point3d(400, 0, 800),
    };

    public static readonly Vector3d[] DefaultJointDir = new Vector3d[]
    {
        new Vector3d(0, 0, 1),
        new Vector3d(0, -1, 0),
        new Vector3d(0, -1, 0),
        new Vector3d(-1, 0, 0),
        new Vector3d(0, -1, 0),
        new Vector3d(-1, 0, 0),
    };

    public static readonly double[] DefaultLimitLower = new double[] { -170, -120, -170, -190, -120, -360 };
    public static readonly double[] DefaultLimitUpper = new double[] { 170, 120, 170, 190, 120, 360 };

    /// <summary>
    /// Default flange frame: MakeFrame with Z=(1,0,0) and X=(0,0,1) gives Y = Z × X = (0,-1,0), so
    /// the tool Z axis points along +X out of the wrist center.
    /// </summary>
    public static readonly Point3d DefaultMachineTcpOrigin = new Point3d(400, 0, 800);
    public static readonly Vector3d DefaultMachineTcpXDir = new Vector3d(0, 0, 1);
    public static readonly Vector3d DefaultMachineTcpZDir = new Vector3d(1, 0, 0);

    public static readonly Point3d DefaultBaseOrigin = Point3d.Origin;
    public static readonly Vector3d DefaultBaseXDir = new Vector3d(1, 0, 0);
    public static readonly Vector3d DefaultBaseZDir = new Vector3d(0, 0, 1);

    /// <summary>
    /// DirTol bounds cross and dot products of unit axes, PosTol bounds point offsets in model
    /// units, and LimitEps widens the angle limits.
    /// </summary>
    private const double DirTol = 1e-6;
    private const double PosTol = 1e-3;
    private const double LimitEps = 1e-6;

    private readonly Point3d[] _jointCenter;
    private readonly Vector3d[] _jointDir;
    private readonly double[] _limitLower;
    private readonly double[] _limitUpper;
    private Plane _machineTcp;

    public Point3d[] JointCenter => (Point3d[])_jointCenter.Clone();
    public Vector3d[] JointDir => (Vector3d[])_jointDir.Clone();
    public double[] LimitLower => (double[])_limitLower.Clone();
    public double[] LimitUpper => (double[])_limitUpper.Clone();

    public Robo6AxURDFKinematics() : this(null, null, null, null, null, null, null, null, null, null) { }

    private Transform _baseFrame = Transform.Identity;
    private Transform _baseFrameInverse = Transform.Identity;

    /// <summary>
    /// Each null argument falls back to its own default independently. Arrays are length-checked
    /// and copied before the frames are set; SetMachineTcp already resets the TCP, so the final
    /// SetDefaultTcp repeats that step.
    /// </summary>
    public Robo6AxURDFKinematics(
        Point3d[] jointCenter,
        Vector3d[] jointDir,
        double[] limitLower,
        double[] limitUpper,
        Point3d? baseOrigin,
        Vector3d? baseXDir,
        Vector3d? baseZDir,
        Point3d? machineTcpOrigin,
        Vector3d? machineTcpXDir,
        Vector3d? machineTcpZDir)
    {
        _jointCenter = ClonePoints(jointCenter ?? DefaultJointCenter);
        _jointDir = CloneUnitVectors(jointDir ?? DefaultJointDir);
        _limitLower = CloneDoubles(limitLower ?? DefaultLimitLower);
        _limitUpper = CloneDoubles(limitUpper ?? DefaultLimitUpper);

        SetBaseFrame(
            baseOrigin ?? DefaultBaseOrigin,
            baseXDir ?? DefaultBaseXDir,
            baseZDir ?? DefaultBaseZDir);

        SetMachineTcp(
            machineTcpOrigin ?? DefaultMachineTcpOrigin,
            machineTcpXDir ?? DefaultMachineTcpXDir,
            machineTcpZDir ?? DefaultMachineTcpZDir);

        SetDefaultTcp();
    }

    public Transform BaseFrame => _baseFrame;
    public Transform BaseFrameInverse => _baseFrameInverse;

    /// <summary>
    /// Y is Z × X; for X=(1,0,0) and Z=(0,0,1) this gives (0,1,0) and an identity base frame. A
    /// zero Y, from parallel or zero-length inputs, throws.
    /// </summary>
    public void SetBaseFrame(Point3d origin, Vector3d xDir, Vector3d zDir)
    {
        Vector3d yDir = Vector3d.CrossProduct(zDir, xDir);
        if (!yDir.Unitize())
            throw new ArgumentException($"据付向きが不正です（XDir={xDir}, ZDir={zDir} が並行または長さ0）。");

        Plane installedFrame = new Plane(origin, xDir, yDir);
        _baseFrame = Transform.PlaneToPlane(Plane.WorldXY, installedFrame);
        if (!_baseFrame.TryGetInverse(out _baseFrameInverse))
            throw new ArgumentException($"据付変換の逆変換が求められません（Origin={origin}, XDir={xDir}, ZDir={zDir}）。");
    }

    /// <summary>
    /// Replacing the machine TCP also overwrites any tool TCP applied earlier, so ApplyToolTcp has
    /// to be called again afterwards.
    /// </summary>
    public void SetMachineTcp(Point3d origin, Vector3d xDir, Vector3d zDir) {
        _machineTcp = MakeFrame(origin, xDir, zDir);
        SetDefaultTcp();
    }

    /// <summary>
    /// Lengths are checked before anything is written and each axis is unitized; the structural
    /// rules are not re-checked here, that is left to ValidateStructure.
    /// </summary>
    public void SetDimensions(Point3d[] centers, Vector3d[] dirs)
    {
        if (centers == null || dirs == null || centers.Length != JointCount || dirs.Length != JointCount)
            throw new ArgumentException($"関節寸法は各{JointCount}要素が必要です。");
        for (int i = 0; i < JointCount; i++)
        {
            _jointCenter[i] = centers[i];
            Vector3d d = dirs[i];
            if (!d.Unitize()) throw new ArgumentException($"関節{i}の軸方向が長さ0です。");
            _jointDir[i] = d;
        }
    }

    public void SetLimits(double[] lower, double[] upper)
    {
        if (lower == null || upper == null || lower.Length != JointCount || upper.Length != JointCount)
            throw new ArgumentException($"可動域は各{JointCount}要素が必要です。");
        Array.Copy(lower, _limitLower, JointCount);
        Array.Copy(upper, _limitUpper, JointCount);
    }

    public Point3d TcpOrigin;
    public Vector3d TcpXDir;
    public Vector3d TcpZDir;

    private void SetDefaultTcp()
    {
        TcpOrigin = _machineTcp.Origin;
        TcpXDir = _machineTcp.XAxis;
        TcpZDir = _machineTcp.ZAxis;
    }

    /// <summary>
    /// A custom TCP is read as a frame local to the machine TCP and mapped into robot coordinates.
    /// With the default machine TCP, a tool origin of (0,0,100) lands at (400,0,800) + 100·(1,0,0)
    /// = (500,0,800). Without a tool or custom TCP the machine TCP is restored.
    /// </summary>
    public void ApplyToolTcp(ToolData2 tool)
    {
        if (tool != null && tool.Tcp.UseCustomTcp)
        {
            Plane tcp = MakeFrame(tool.Tcp.TcpOrigin, tool.Tcp.TcpXDir, tool.Tcp.TcpZDir);
            tcp.Transform(Transform.PlaneToPlane(Plane.WorldXY, _machineTcp));
            TcpOrigin = tcp.Origin;
            TcpXDir = tcp.XAxis;
            TcpZDir = tcp.ZAxis;
        }
        else
        {
            SetDefaultTcp();
        }
    }

    public Plane TcpPlane => MakeFrame(TcpOrigin, TcpXDir, TcpZDir);

    /// <summary>
    /// Returns at the first failed rule with error describing it; error is the empty string only on
    /// success.
    /// </summary>
    public bool ValidateStructure(out string error)
    {
        for (int i = 0; i < JointCount; i++)
        {
            if (Math.Abs(_jointCenter[i].Y) > PosTol)
            {
                error = $"関節{i}の中心が X-Z 平面外です（Y={_jointCenter[i].Y:F3}）。" +
                        "home は全関節を Y=0 の鉛直平面に載せてください。";
                return false;
            }
        }

        if (!IsParallel(_jointDir[0], Vector3d.ZAxis))
        {
            error = $"J1(A)軸が鉛直(+Z)ではありません（dir={_jointDir[0]}）。";
            return false;
        }

        foreach (int j in new[] { 1, 2 })
        {
            // Axes are unit length, so near-zero X and Z components mean the axis lies along ±Y.
            if (Math.Abs(_jointDir[j].X) > DirTol || Math.Abs(_jointDir[j].Z) > DirTol)
            {
                error = $"J{j + 1}軸が水平(±Y)ではありません（dir={_jointDir[j]}）。" +
                        "平面アームの前提を満たしません。";
                return false;
            }
        }

        if (!IsParallel(_jointDir[1], _jointDir[2]))
        {
            error = "J2(B)軸とJ3(C)軸が平行ではありません（平面2Rの前提）。";
            return false;
        }

        Point3d wrist = _jointCenter[4];
        foreach (int j in new[] { 3, 4, 5 })
        {
            // With a unit axis, |w × dir| is the distance from the wrist center to that axis line;
            // in the defaults all three centers equal the wrist point, so w is zero. Index 4
            // always passes because its own center is the wrist.
            Vector3d w = wrist - _jointCenter[j];
            Vector3d cross = Vector3d.CrossProduct(w, _jointDir[j]);
            if (cross.Length > PosTol)
            {
                error = $"J{j + 1}軸が手首中心 {wrist} を通りません（球面手首でない）。";
                return false;
            }
        }

        // Dot products of unit axes near zero mean indices 3 and 4, and 4 and 5, are
        // perpendicular; the defaults (-1,0,0), (0,-1,0), (-1,0,0) give 0 for both.
        if (Math.Abs(_jointDir[3] * _jointDir[4]) > DirTol ||
            Math.Abs(_jointDir[4] * _jointDir[5]) > DirTol)
        {
            error = "手首軸が直交していません（XYX パターンの前提）。";
            return false;
        }

        if (!IsParallel(_jointDir[3], _jointDir[5]))
        {
            error = "手首の J4 軸と J6 軸が平行ではありません（XYX パターンの前提）。";
            return false;
        }

        error = "";
        return true;
    }

    public Transform JointRot(int i, double deg)
        => Transform.Rotation(RhinoMath.ToRadians(deg), _jointDir[i], _jointCenter[i]);

    /// <summary>
    /// Rhino applies the right operand first, so index 2 rotates before index 1 and index 0 last;
    /// each rotation is about its home-pose axis and earlier joints carry the later ones along.
    /// </summary>
    public Transform FkArm(double aDeg, double bDeg, double cDeg)
        => JointRot(0, aDeg) * JointRot(1, bDeg) * JointRot(2, cDeg);

    public Transform FkLocal(double aDeg, double bDeg, double cDeg,
                             double uDeg, double vDeg, double wDeg)
        => FkArm(aDeg, bDeg, cDeg) * JointRot(3, uDeg) * JointRot(4, vDeg) * JointRot(5, wDeg);

    /// <summary>
    /// Only Pos[3] through Pos[8] are read, in joint order, as degrees.
    /// </summary>
    public Transform FkLocal(AxisPos ax) => FkLocal(ax.Pos[3], ax.Pos[4], ax.Pos[5], ax.Pos[6], ax.Pos[7], ax.Pos[8]);

    public Transform FkWorld(double aDeg, double bDeg, double cDeg,
                             double uDeg, double vDeg, double wDeg)
        => _baseFrame * FkLocal(aDeg, bDeg, cDeg, uDeg, vDeg, wDeg);

    public Transform FkWorld(AxisPos ax) => _baseFrame * FkLocal(ax);

    public bool IsWithinLimits(double aDeg, double bDeg, double cDeg,
                               double uDeg, double vDeg, double wDeg)
    {
        double[] d = new double[] { aDeg, bDeg, cDeg, uDeg, vDeg, wDeg };
        for (int i = 0; i < JointCount; i++)
        {
            // Bounds are inclusive and widened by LimitEps: with lower -170, an angle of
            // -170.0000005 passes but -170.00001 fails.
            if (d[i] < _limitLower[i] - LimitEps || d[i] > _limitUpper[i] + LimitEps)
                return false;
        }
        return true;
    }

    public bool IsWithinLimits(double[] j6)
    {
        // Null or shorter arrays fail; entries past the sixth are ignored.
        if (j6 == null || j6.Length < JointCount) return false;
        return IsWithinLimits(j6[0], j6[1], j6[2], j6[3], j6[4], j6[5]);
    }

    public Point3d WristCenter => _jointCenter[4];

    /// <summary>
    /// Opposite directions count as parallel, since their cross product is zero as well.
    /// </summary>
    private static bool IsParallel(Vector3d a, Vector3d b)
        => Vector3d.CrossProduct(a, b).Length <= DirTol;

    /// <summary>
    /// Builds a right-handed frame from possibly non-orthogonal input without throwing: z falls
    /// back to +Z, x is xDir with its z component removed, and if that vanishes x becomes z × X, or
    /// z × Y when z lies along X. For zDir=(0,0,1) and xDir=(0,0,2) the projection leaves zero and
    /// x becomes (0,1,0).
    /// </summary>
    private static Plane MakeFrame(Point3d origin, Vector3d xDir, Vector3d zDir)
    {
        Vector3d z = zDir;
        if (!z.Unitize()) z = Vector3d.ZAxis;

        Vector3d x = xDir - (xDir * z) * z;
        if (!x.Unitize())
        {
            x = Vector3d.CrossProduct(z, Vector3d.XAxis);
            if (!x.Unitize())
                x = Vector3d.CrossProduct(z, Vector3d.YAxis);
            x.Unitize();
        }

        Vector3d y = Vector3d.CrossProduct(z, x);
        return new Plane(origin, x, y);
    }

    private static Point3d[] ClonePoints(Point3d[] src)
    {
        if (src.Length != JointCount) throw new ArgumentException($"関節中心は{JointCount}要素が必要です（{src.Length}）。");
        return (Point3d[])src.Clone();
    }

    /// <summary>
    /// Stored axes are unit length, which the dot and cross tolerances in ValidateStructure depend
    /// on.
    /// </summary>
    private static Vector3d[] CloneUnitVectors(Vector3d[] src)
    {
        if (src.Length != JointCount) throw new ArgumentException($"関節軸は{JointCount}要素が必要です（{src.Length}）。");
        Vector3d[] arr = new Vector3d[JointCount];
        for (int i = 0; i < JointCount; i++)
        {
            Vector3d v = src[i];
            if (!v.Unitize()) throw new ArgumentException($"関節{i}の軸方向が長さ0です。");
            arr[i] = v;
        }
        return arr;
    }

    private static double[] CloneDoubles(double[] src)
    {
        if (src.Length != JointCount) throw new ArgumentException($"可動域は{JointCount}要素が必要です（{src.Length}）。");
        return (double[])src.Clone();
    }
}
