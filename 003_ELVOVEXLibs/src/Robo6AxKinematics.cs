/*
 * Models a six-joint arm as rotations about fixed home-pose axes through fixed joint centers,
 * placed in the world by an install transform. Forward kinematics multiplies one rotation per
 * joint, and FkWorld puts InstallTransform in front of that local chain. SetInstall replaces both
 * install transforms, while ApplyToolTcp either copies a tool's custom TCP into the public TCP
 * fields or restores the default one.
 */
using Rhino.Geometry;

namespace ELVOVEX.Libs;

public class Robo6AxKinematics
{
    public const int JointCount = 6;

    private static readonly Vector3d[] LocalJointDir = new Vector3d[]
    {
        new Vector3d(0, 0, 1),
        new Vector3d(0, -1, 0),
        new Vector3d(0, -1, 0),
        new Vector3d(-1, 0, 0),
        new Vector3d(0, -1, 0),
        new Vector3d(-1, 0, 0),
    };
    private static readonly Point3d[] LocalJointCenter = new Point3d[]
    {
        new Point3d(450, 0, 0),
        new Point3d(350, 0, 0),
        new Point3d(350, 0, 250),
        new Point3d(350, 0, 250),
        new Point3d(100, 0, 250),
        new Point3d(100, 0, 250),
    };

    public static readonly Point3d DefaultInstallOrigin = Point3d.Origin;
    public static readonly Vector3d DefaultInstallXDir = new Vector3d(1, 0, 0);
    public static readonly Vector3d DefaultInstallZDir = new Vector3d(0, 0, 1);

    /// <summary>
    /// Cloned per instance, so writing into these arrays changes only this robot and never the
    /// static tables; the arrays themselves stay writable through the getters.
    /// </summary>
    public Vector3d[] JointDir { get; } = (Vector3d[])LocalJointDir.Clone();
    public Point3d[] JointCenter { get; } = (Point3d[])LocalJointCenter.Clone();

    public Robo6AxKinematics()
        : this(DefaultInstallOrigin, DefaultInstallXDir, DefaultInstallZDir)
    {
    }

    public Point3d TcpOrigin;
    public Vector3d TcpXDir;
    public Vector3d TcpZDir;

    public Transform InstallTransform { get; private set; } = Transform.Identity;
    public Transform InstallTransformInverse { get; private set; } = Transform.Identity;

    public Robo6AxKinematics(Point3d installOrigin, Vector3d installXDir, Vector3d installZDir)
    {
        SetInstall(installOrigin, installXDir, installZDir);
        SetDefaultTcp();
    }

    public void SetInstall(Point3d installOrigin, Vector3d installXDir, Vector3d installZDir)
    {
        // Y is derived as Z × X; with X=(1,0,0) and Z=(0,0,1) it becomes (0,1,0), so the default
        // install maps WorldXY onto itself. Unitize fails for a zero vector, which is the parallel
        // or zero-length case the exception reports.
        Vector3d yDir = Vector3d.CrossProduct(installZDir, installXDir);
        if (!yDir.Unitize())
            throw new ArgumentException($"ロボット設置向きが不正です（XDir={installXDir}, ZDir={installZDir} が並行または長さ0）。");

        Plane installedFrame = new Plane(installOrigin, installXDir, yDir);
        InstallTransform = Transform.PlaneToPlane(Plane.WorldXY, installedFrame);
        if (!InstallTransform.TryGetInverse(out Transform toLocal))
            throw new ArgumentException($"ロボット設置変換の逆変換が求められません" +
                $"（Origin={installOrigin}, XDir={installXDir}, ZDir={installZDir}）。");
        InstallTransformInverse = toLocal;
    }

    private void SetDefaultTcp()
    {
        TcpOrigin = new Point3d(0, 0, 0);
        TcpXDir = new Vector3d(1, 0, 0);
        TcpZDir = new Vector3d(0, 0, 1);
    }

    /// <summary>
    /// A null tool, or one without a custom TCP, resets the TCP to the default frame; a custom TCP
    /// is copied unchanged, without any further transform.
    /// </summary>
    public void ApplyToolTcp(ToolData2 tool)
    {
        if (tool != null && tool.Tcp.UseCustomTcp)
        {
            TcpOrigin = tool.Tcp.TcpOrigin;
            TcpXDir = tool.Tcp.TcpXDir;
            TcpZDir = tool.Tcp.TcpZDir;
        }
        else
        {
            SetDefaultTcp();
        }
    }

    public Point3d WristCenter => JointCenter[4];

    public Transform JointRot(int i, double deg)
        => Transform.Rotation(RhinoMath.ToRadians(deg), JointDir[i], JointCenter[i]);

    /// <summary>
    /// Rhino applies the right-hand operand first, so the joint at index 2 rotates first and index
    /// 0 last, each about its home-pose axis; this order lets earlier joints carry the later ones
    /// along.
    /// </summary>
    public Transform FkArm(double aDeg, double bDeg, double cDeg)
        => JointRot(0, aDeg) * JointRot(1, bDeg) * JointRot(2, cDeg);

    public Transform Fk(double aDeg, double bDeg, double cDeg,
                        double uDeg, double vDeg, double wDeg)
        => FkArm(aDeg, bDeg, cDeg) * JointRot(3, uDeg) * JointRot(4, vDeg) * JointRot(5, wDeg);

    /// <summary>
    /// Only Pos[3] through Pos[8] are read, as the six joint angles in degrees.
    /// </summary>
    public Transform Fk(AxisPos ax) => Fk(ax.Pos[3], ax.Pos[4], ax.Pos[5], ax.Pos[6], ax.Pos[7], ax.Pos[8]);

    public Transform FkWorld(double aDeg, double bDeg, double cDeg,
                              double uDeg, double vDeg, double wDeg)
        => InstallTransform * Fk(aDeg, bDeg, cDeg, uDeg, vDeg, wDeg);

    public Transform FkWorld(AxisPos ax) => InstallTransform * Fk(ax);

    /// <summary>
    /// Y is taken as Z × X, the same derivation SetInstall uses for its frame.
    /// </summary>
    public Plane TcpPlane => new Plane(TcpOrigin, TcpXDir, Vector3d.CrossProduct(TcpZDir, TcpXDir));
}
