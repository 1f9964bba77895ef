/*
 * Holds one toolpath sample: a position, a tangent, a tool axis and a tool-side setting, plus
 * debug and reference fields. ToolSide is derived on demand from Tangent, ToolAxis and ToolLoc, so
 * IsSamePointVector, GetHashCode and DebugWrite recompute it each time. Interpolate blends two
 * samples linearly and keeps every non-geometric field of the first.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Rhino.Geometry;

namespace ELVOVEX.Libs
{
    [Serializable]
    public class PV3
    {
        // 点・ベクトルの差がこの値未満なら同じと判定
        private const double Tolerance = 1.0e-4;
        public Point3d Pt { get; set; }       // Location
        public Vector3d Tangent { get; set; } // Tangent vector
        public Vector3d ToolAxis { get; set; }// ToolAxis vector
        public ToolLocation ToolLoc { get; set; } = ToolLocation.Center_G40;

        // 工具側方向（Tangent×ToolAxis の単位ベクトル）。中心(G40)ではゼロ、左(G41)では反転する。
        [XmlIgnore]
        public Vector3d ToolSide
        {
            // Example: Tangent (1,0,0) and ToolAxis (0,0,1) give the cross product (0,-1,0), and
            // Left_G41 flips it to (0,1,0). When Tangent is parallel to ToolAxis the norm falls
            // below 1e-12, normalisation is skipped and a near-zero vector comes back, which
            // PVLeadArc rejects.
            get
            {
                if (ToolLoc == ToolLocation.Center_G40) return Vector3d.Zero;
                var x = Tangent.Y * ToolAxis.Z - Tangent.Z * ToolAxis.Y;
                var y = Tangent.Z * ToolAxis.X - Tangent.X * ToolAxis.Z;
                var z = Tangent.X * ToolAxis.Y - Tangent.Y * ToolAxis.X;
                var n = Math.Sqrt(x * x + y * y + z * z);
                if (n > 1e-12) { x /= n; y /= n; z /= n; }
                if (ToolLoc == ToolLocation.Left_G41)
                {
                    x = -x;
                    y = -y;
                    z = -z;
                }
                return new Vector3d(x, y, z);
            }
        }

        [XmlIgnore]
        public Guid RefBrepGuid;
        [XmlIgnore]
        public ComponentIndex RefCi; // 部分参照する。ComponentIndexは構造体

        // for Debug
        [XmlIgnore]
        public string Comment = null;

        public PV3(Point3d point, Vector3d tangent, Vector3d toolAxis, Vector3d binormal, string comment = "")
        {
            Pt = point;
            Tangent = tangent;
            ToolAxis = toolAxis;
            Comment = comment;
            RefBrepGuid = Guid.Empty;
            RefCi = ComponentIndex.Unset;
        }
        /// <summary>
        /// Copies every field including ToolLoc, which the point constructor leaves at its default
        /// Center_G40.
        /// </summary>
        public PV3(PV3 other)
        {
            Pt = other.Pt;
            Tangent = other.Tangent;
            ToolAxis = other.ToolAxis;
            ToolLoc = other.ToolLoc;
            Comment = other.Comment;
            RefBrepGuid = other.RefBrepGuid;
            RefCi = other.RefCi;
        }

        // シリアライザ互換のためのコンスト。直接使用するなよ
        public PV3()
        {
        }

        public bool IsSamePointVector(PV3 other)
        {
            return Pt.DistanceTo(other.Pt) < Tolerance
                && Vector3d.Subtract(Tangent, other.Tangent).Length < Tolerance
                && Vector3d.Subtract(ToolAxis, other.ToolAxis).Length < Tolerance
                && ToolLoc == other.ToolLoc
                && Vector3d.Subtract(ToolSide, other.ToolSide).Length < Tolerance
                ;
        }

        #region Overwrite
        public override bool Equals(object obj)
        {
            // Reference check only; PV3 does not overload ==.
            if (this == obj) return true;
            if (obj is PV3 other)
            {
                var isSamePointVector = false;
                var isSameComment = false;

                isSamePointVector = IsSamePointVector(other);

                // Comment and RefBrepGuid are compared only after the geometry matches; RefCi is
                // never compared.
                if (isSamePointVector)
                {
                    // コメント項目の比較
                    isSameComment = Comment == other.Comment
                        && RefBrepGuid.Equals(other.RefBrepGuid);
                }
                // 出力項目以外の比較はせず、出力項目だけで判断する
                return isSamePointVector && isSameComment;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return (Pt, Tangent, ToolAxis, ToolLoc, ToolSide).GetHashCode();
        }

        public void DebugWrite(StreamWriter sw)
        {
            var msg = $"Pt:{Pt.ToString()},Tangent:{Tangent.ToString()},ToolAxis:{ToolAxis.ToString()},ToolLoc:{ToolLoc},ToolSide:{ToolSide.ToString()}";
            msg += $"Comment:{Comment},RefBrepGuid={RefBrepGuid.ToString()}, RefCi={RefCi.ToString()}";
            sw.WriteLine(msg);
        }
        #endregion Overwrite

        /// <summary>
        /// p is the blend factor from p0 to p1, and the copy of p0 keeps its ToolLoc, Comment and
        /// references. Example: p=0.5 with tangents (1,0,0) and (0,1,0) blends to (0.5,0.5,0),
        /// which is unitized to about (0.707,0.707,0).
        /// </summary>
        internal static PV3 Interpolate(PV3 p0, PV3 p1, double p)
        {
            var _pv = new PV3(p0);
            _pv.Pt = p0.Pt + (p1.Pt - p0.Pt) * p;
            var tangent = p0.Tangent + (p1.Tangent - p0.Tangent) * p;
            tangent.Unitize();
            _pv.Tangent = tangent;
            var toolAxis = p0.ToolAxis + (p1.ToolAxis - p0.ToolAxis) * p;
            toolAxis.Unitize();
            _pv.ToolAxis = toolAxis;
            return _pv;
        }
    }
}
