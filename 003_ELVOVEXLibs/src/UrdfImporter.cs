/*
 * Reads URDF XML and turns a serial robot with six revolute joints into world-space joint centers,
 * unit axis directions and limits in degrees for Robo6AxURDFKinematics. TryParse collects the raw
 * joint data, converting lengths from metres to millimetres. OrderChain sorts the joints into a
 * single root-to-tip chain. TryBuildRobo6AxURDF then walks that chain, accumulating each joint's
 * origin transform to place every revolute or continuous axis. Finally, the result is checked by
 * constructing the kinematics object and calling ValidateStructure, so a URDF that parses cleanly
 * can still be rejected.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// URDF のロボット構成を読み込んで
    /// <see cref="Robo6AxURDFKinematics"/> のコンストラクタ引数へ射影するコア。
    ///
    /// 前提（本フェーズの対象）:
    ///  - 直列の単一ブランチ（固定/回転関節を含む）
    ///  - 回転関節軸数は 6
    ///  - リミットは度へ換算（無リミットは ±360° とする）
    ///
    /// 分岐ロボットや回転関節数が 6 でない場合は
    /// <see cref="TryBuildRobo6AxURDF"/> で失敗する。
    /// </summary>
    public static class UrdfImporter
    {
        private const double MToMm = 1000.0;                                 // 0.3 –長さ単位として mm
        private const double ContinuousLimitDeg = 360.0;                     // 0.3 –無リミット（continuous/リミットなし）の既定値

        /// <summary>
        /// Holds one joint element. An absent origin leaves position and rpy at zero, and Axis
        /// defaults to +X, matching the URDF default axis.
        /// </summary>
        public class UrdfJoint
        {
            public string Name = ""; // 0.3 –name 属性
            public string Type = ""; // 0.3 –revolute/continuous/prismatic/fixed/planar/floating
            public string ParentLink = ""; // 0.3 –parent のリンク名
            public string ChildLink = ""; // 0.3 –child のリンク名
            public Vector3d Xyz;             // 0.3 –origin の位置（mm）
            public double Roll, Pitch, Yaw; // 0.3 –origin の姿勢 rpy (radian)
            public Vector3d Axis = Vector3d.XAxis; // 0.3 –axis（URDF の joint frame 内）
            public bool HasLimit;              // 0.3 –limit lower/upper が揃っているか
            public double LowerRad, UpperRad; // 0.3 –リミット（radian）

            public bool IsRevolute => Type == "revolute" || Type == "continuous"; // 0.3 –回転系関節のみ対象
        }

        /// <summary>
        /// URDF を簡易パースして関節リストを返す。
        /// </summary>
        /// <param name="xml">URDF テキスト</param>
        /// <param name="joints">パース結果</param>
        /// <param name="error">失敗時の理由</param>
        public static bool TryParse(string xml, out List<UrdfJoint> joints, out string error)
        {
            // joints is created before the try block, so on an exception the caller receives the
            // joints read before the failure, together with the error text.
            joints = new List<UrdfJoint>();
            error = null;
            try
            {
                // XDocument.Parse throws on malformed XML, which the catch below turns into a
                // false result.
                var doc = XDocument.Parse(xml);
                var root = doc.Root;
                if (root == null || root.Name.LocalName != "robot")
                {
                    error = "URDF の <robot> ルート要素が見つかりません。";
                    return false;
                }

                foreach (var jointElem in root.Elements("joint"))
                {
                    var j = new UrdfJoint
                    {
                        Name = (string)jointElem.Attribute("name") ?? "", // 0.3 –joint 名
                        Type = (((string)jointElem.Attribute("type")) ?? "").Trim(), // 0.3 –関節種別（空白除去）
                        ParentLink = (string)jointElem.Element("parent")?.Attribute("link") ?? "", // 0.3 –parent
                        ChildLink = (string)jointElem.Element("child")?.Attribute("link") ?? "" // 0.3 –child
                    };

                    var originElem = jointElem.Element("origin");
                    if (originElem != null)
                    {
                        // A missing xyz or rpy attribute yields zeros, and fewer than three
                        // numbers leaves the rest at zero; xyz "0 0 0.1" becomes a 100 mm offset
                        // along Z.
                        var xyz = ParseVec3((string)originElem.Attribute("xyz")); // 0.3 –位置（m, m, m）
                        j.Xyz = new Vector3d(xyz[0] * MToMm, xyz[1] * MToMm, xyz[2] * MToMm); // 0.3 –mm に換算
                        var rpy = ParseVec3((string)originElem.Attribute("rpy")); // 0.3 –姿勢（rad）
                        j.Roll = rpy[0]; j.Pitch = rpy[1]; j.Yaw = rpy[2]; // 0.3 –XYZ 固定角
                    }

                    var axisElem = jointElem.Element("axis");
                    if (axisElem != null)
                    {
                        var a = ParseVec3((string)axisElem.Attribute("xyz")); // 0.3 –軸ベクトル
                        j.Axis = new Vector3d(a[0], a[1], a[2]); // 0.3 –解析時に joint frame 座標として扱う
                    }

                    var limitElem = jointElem.Element("limit");
                    string lower = (string)limitElem?.Attribute("lower"); // 0.3 –下限（rad）
                    string upper = (string)limitElem?.Attribute("upper"); // 0.3 –上限（rad）
                    // Both bounds must be present; a limit element with only one of them counts as
                    // no limit and later becomes ±360°.
                    if (lower != null && upper != null)
                    {
                        j.HasLimit = true; // 0.3 –リミットあり
                        j.LowerRad = ParseD(lower); j.UpperRad = ParseD(upper); // 0.3 –radian のまま保持（Build 側で度へ）
                    }

                    joints.Add(j); // 0.3 –1関節分追加
                }
                return true;
            }
            catch (Exception ex)
            {
                error = "URDF 解析エラー: " + ex.Message; // 0.3 –XML や数値の不備
                return false;
            }
        }

        /// <summary>
        /// <see cref="TryParse"/> の結果から <see cref="Robo6AxURDFKinematics"/> の引数を組み立てる。
        /// </summary>
        /// <param name="xml">URDF テキスト</param>
        /// <param name="centers">ワールド座標 中心列（mm）</param>
        /// <param name="dirs">ワールド座標 単位軸列</param>
        /// <param name="lower">リミット下限（deg/rad ではなく deg）</param>
        /// <param name="upper">リミット上限（deg）</param>
        /// <param name="error">失敗時の理由</param>
        public static bool TryBuildRobo6AxURDF(
            string xml,
            out Point3d[] centers, out Vector3d[] dirs,
            out double[] lower, out double[] upper,
            out string error)
        {
            // Outputs start empty, so every failure before the arrays are assigned returns empty
            // arrays; a structure validation failure happens after assignment and leaves them
            // filled.
            centers = Array.Empty<Point3d>();
            dirs = Array.Empty<Vector3d>();
            lower = Array.Empty<double>();
            upper = Array.Empty<double>();

            if (!TryParse(xml, out var joints, out error)) return false; // 0.3 –パース失敗

            if (!OrderChain(joints, out var ordered, out error)) return false; // 0.3 –単一直列チェーンへ整列

            var centerList = new List<Point3d>();
            var dirList = new List<Vector3d>();
            var lowerList = new List<double>();
            var upperList = new List<double>();

            Transform cumulative = Transform.Identity; // 0.3 –ルート原点からの累積変換

            // Each joint's translation and rotation are appended on the right, so later joints are
            // expressed in the frame of earlier ones. Joint angles themselves are never applied,
            // so all centers describe the zero pose.
            foreach (var j in ordered)
            {
                // 関節オフセットは親フレーム基準。回転フレームの原点(=親から見た関節位置)と軸方向を記録
                cumulative = cumulative
                    * Transform.Translation(j.Xyz) // 0.3 –関節オフセット
                    * Rrpy(j.Roll, j.Pitch, j.Yaw); // 0.3 –関節姿勢

                // Fixed, prismatic and other non-rotating joints still move the frame but add no
                // entry, so they shift the centers of the following axes.
                if (!j.IsRevolute) continue; // 0.3 –回転系以外の関節は累積変換のみ反映

                Point3d center = cumulative * Point3d.Origin; // 0.3 –関節位置（ロボット原点基準）
                // Multiplying a vector by the transform applies only the rotation part, turning
                // the joint-frame axis into a world direction.
                Vector3d dir = cumulative * j.Axis;
                if (!dir.Unitize())
                {
                    error = "関節 " + j.Name + " の軸が長さ0です。";
                    return false;
                }

                centerList.Add(center);
                dirList.Add(dir);
                // Limits are converted from radians to degrees; for example, a lower bound of
                // -3.14159 becomes about -180°.
                if (j.HasLimit)
                {
                    lowerList.Add(RhinoMath.ToDegrees(j.LowerRad));
                    upperList.Add(RhinoMath.ToDegrees(j.UpperRad));
                }
                else
                {
                    lowerList.Add(-ContinuousLimitDeg);
                    upperList.Add(ContinuousLimitDeg);
                }
            }

            // The count covers only the revolute and continuous joints found in the chain; five or
            // seven is rejected here, before any arrays are returned.
            if (centerList.Count != 6)
            {
                error = $"回転関節が {centerList.Count} 個です（{6}軸が必要）。";
                return false;
            }

            centers = centerList.ToArray();
            dirs = dirList.ToArray();
            lower = lowerList.ToArray();
            upper = upperList.ToArray();

            // 0.3 –閉形式IK の前提（球面手首/対向平行/回転軸交点）を検証
            try
            {
                // Passing null for the remaining arguments builds an object used only for
                // ValidateStructure; exceptions from the constructor are reported as a kinematics
                // build error.
                var check = new Robo6AxURDFKinematics(centers, dirs, lower, upper, null, null, null, null, null, null); // 0.3 –構造検証用に構築（中身は使わない）
                if (!check.ValidateStructure(out var structErr)) // 0.3 –閉形式IK 前提（手首/対向/交点）検証
                {
                    error = "この URDF は閉形式IK（球面手首＋平面アーム）の前提を満たしません: " + structErr;
                    return false;
                }
            }
            catch (Exception ex)
            {
                error = "運動学構築エラー: " + ex.Message;
                return false;
            }

            error = null;
            return true;
        }

        // 0.3 –単一直列チェーン（分岐なしで root から末端まで到達可能）へ整列する（fixed/revolute/continuous 問わず）
        private static bool OrderChain(List<UrdfJoint> joints, out List<UrdfJoint> ordered, out string error)
        {
            ordered = new List<UrdfJoint>();
            error = null;

            // Empty input fails here, so the root search below always has joints to inspect.
            if (joints.Count == 0)
            {
                error = "URDF に joint がありません。";
                return false;
            }

            // 分岐禁止（1親に2子以上）
            if (joints.GroupBy(j => j.ParentLink).Any(g => g.Count() > 1))
            {
                error = "URDF が分岐しています（同一親リンクに複数関節）。本フェーズは直列6軸のみ対応。";
                return false;
            }

            // A root is a parent link that never appears as a child; for base→link1→link2 only
            // base qualifies, while zero or several roots fail.
            var childLinks = new HashSet<string>(joints.Select(j => j.ChildLink));
            var rootLinks = joints.Select(j => j.ParentLink).Where(p => !childLinks.Contains(p)).Distinct().ToList();
            if (rootLinks.Count != 1)
            {
                error = $"ルートリンクが一意ではありません（{rootLinks.Count} 個）。直列チェーンのみ対応。";
                return false;
            }

            // ToDictionary cannot hit duplicate keys, because the branch check above has already
            // rejected repeated parent links.
            var byParent = joints.ToDictionary(j => j.ParentLink);
            string current = rootLinks[0];
            var visited = new HashSet<UrdfJoint>();
            // The walk follows child links from the root until no joint has the current link as
            // its parent; the visited set stops it if a joint is reached twice.
            while (byParent.TryGetValue(current, out var j))
            {
                if (!visited.Add(j)) break; // 閉路防止
                ordered.Add(j);
                current = j.ChildLink;
            }

            // Joints not reachable from the root, such as a separate loop of links, leave ordered
            // shorter than the input and fail here.
            if (ordered.Count != joints.Count)
            {
                error = "URDF が単一の直列チェーンではありません（未接続の関節があります）。";
                return false;
            }
            return true;
        }

        /// <summary>
        /// All three rotations are about the origin, so the result changes orientation only; the
        /// caller adds the translation separately.
        /// </summary>
        private static Transform Rrpy(double roll, double pitch, double yaw)
        {
            // URDF は XYZ 固定角（roll=x, pitch=y, yaw=z）
            var rx = Transform.Rotation(roll, Vector3d.XAxis, Point3d.Origin); // 0.3 –X 固定
            var ry = Transform.Rotation(pitch, Vector3d.YAxis, Point3d.Origin); // 0.3 –Y 固定
            var rz = Transform.Rotation(yaw, Vector3d.ZAxis, Point3d.Origin); // 0.3 –Z 固定
            return rz * ry * rx; // 0.3 –ロール→ピッチ→ヨーの順で適用
        }

        private static double[] ParseVec3(string s)
        {
            var v = new double[3];
            if (string.IsNullOrWhiteSpace(s)) return v;
            // Any run of spaces, tabs or line breaks separates numbers. Values beyond the third
            // are ignored, and a non-numeric token throws a FormatException, which TryParse
            // catches.
            var parts = s.Split(new[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < Math.Min(3, parts.Length); i++) v[i] = ParseD(parts[i]);
            return v;
        }

        private static double ParseD(string s)
            => double.Parse(s, CultureInfo.InvariantCulture); // 0.3 –ロケール依存（小数点）を排除
    }
}
