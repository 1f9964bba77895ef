/*
 * Bundles the inputs and outputs of one multi-contour pocket offset run into a single object that
 * can be written to JSON and read back, for investigating missing contours. FromPocketData copies
 * the given sequences into the lists. It then derives IsOrderMonotonicValley from the Level of
 * each result curve, in list order, so the flag matches the curves as they were passed. The two
 * helper classes below are the element types of ResultCurves and OrphanRoots, and both keep public
 * parameterless constructors for JSON restoring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// オフセットポケットの複数輪郭生成（multiple=true）で発生する輪郭欠落を、
    /// ユーザーのモデルを使った実測データ（入出力）として記録するためのSMP固有型。
    /// 二次元偏心ポーション（宝石カット）ポケットの加減算（調整値＋間隔）で最輪郭が生成されない問題の調査用。
    /// </summary>
    public sealed class PocketOffsetDebugLog
    {
        /// <summary>[入力] 外周＋穴全ての輪郭。各要素は <see cref="CVPoint"/> 配列。</summary>
        public List<CVPoint[]> InputPolylines { get; set; } = new List<CVPoint[]>();

        /// <summary>[入力] 基本の相殺量（mm）。</summary>
        public double Distance { get; set; }

        /// <summary>[入力] 初回オフセット値（最外周側、mm）。</summary>
        public double InitialGap { get; set; }

        /// <summary>[入力] 最大更新回数（multiple引数）。</summary>
        public int Count { get; set; }

        /// <summary>[入力] 輪郭結合判定に使う許容誤差。</summary>
        public double Tolerance { get; set; }

        /// <summary>
        /// [入力] 領域全体やその一部（生成輪郭の外部）を埋める外輪郭（地面・背景輪郭）を
        /// どう扱うかのモード（"Wall" / "Contour"）。既定は "Wall"。
        /// </summary>
        public string OuterStockMode { get; set; } = "Wall";

        /// <summary>[出力] 生成輪郭列（level は複数回オフセットの段階、0始まり）。</summary>
        public List<PocketOffsetDebugResultCurve> ResultCurves { get; set; } = new List<PocketOffsetDebugResultCurve>();

        /// <summary>[出力] 各周回終了時点の「孤立している穴輪郭」の情報（原因の切り分け用）。</summary>
        public List<PocketOffsetDebugOrphanRoot> OrphanRoots { get; set; } = new List<PocketOffsetDebugOrphanRoot>();

        /// <summary>輪郭生成順（level の列）が「単調増加→単調減少」の構造か。0 件は true。</summary>
        public bool IsOrderMonotonicValley { get; set; }

        /// <summary>
        /// Builds a log by copying each sequence into fresh lists. inputPolylinePoints and
        /// resultCurves must not be null, because List.AddRange throws on null; a null orphanRoots
        /// simply leaves OrphanRoots empty.
        /// </summary>
        public static PocketOffsetDebugLog FromPocketData(
            IEnumerable<CVPoint[]> inputPolylinePoints,
            double distance,
            double initialGap,
            int count,
            double tolerance,
            IEnumerable<PocketOffsetDebugResultCurve> resultCurves,
            IEnumerable<PocketOffsetDebugOrphanRoot> orphanRoots = null,
            string outerStockMode = "Wall")
        {
            var log = new PocketOffsetDebugLog
            {
                Distance = distance,
                InitialGap = initialGap,
                Count = count,
                Tolerance = tolerance,
                OuterStockMode = outerStockMode
            };
            log.InputPolylines.AddRange(inputPolylinePoints);
            log.ResultCurves.AddRange(resultCurves);
            if (orphanRoots != null)
                log.OrphanRoots.AddRange(orphanRoots);
            // This must run after ResultCurves is filled, since the flag is computed from that
            // list; the stored flag is not recomputed if the lists change later.
            log.IsOrderMonotonicValley = IsLevelSequenceMonotonicValley(log.ResultCurves.Select(c => c.Level));
            return log;
        }

        /// <summary>
        /// 輪郭生成順が「単調増加→単調減少」の構造かどうかを判定する
        /// （一度減少した後に再び増加したら false、0 件・平坦は true）。
        /// </summary>
        public static bool IsLevelSequenceMonotonicValley(IEnumerable<int> levels)
        {
            // descending turns true at the first drop and stays true; after that, any rise returns
            // false. For example, 0,1,2,2,1,0 gives true, 0,1,0,1 returns false at the last value,
            // and equal neighbours change nothing.
            bool descending = false;
            int? prev = null;
            foreach (int level in levels)
            {
                if (prev.HasValue)
                {
                    if (level < prev.Value)
                        descending = true;
                    else if (level > prev.Value && descending)
                        return false;
                }
                // The first element only sets prev, so a sequence of zero or one level ends with
                // true.
                prev = level;
            }
            return true;
        }

        /// <summary>JSON 文字列へ直列化する。</summary>
        public string ToJson() => JsonSerializer.Serialize(this, s_jsonOptions);

        /// <summary>JSON 文字列から復元する。</summary>
        public static PocketOffsetDebugLog FromJson(string json)
            => JsonSerializer.Deserialize<PocketOffsetDebugLog>(json, s_jsonOptions);

        /// <summary>
        /// IncludeFields makes the serializer also write and read public fields, not only
        /// properties; ToJson and FromJson share this instance, so both directions use the same
        /// settings.
        /// </summary>
        private static readonly JsonSerializerOptions s_jsonOptions = new JsonSerializerOptions { IncludeFields = true };
    }

    /// <summary>
    /// <see cref="PocketOffsetDebugLog.ResultCurves"/> 各要素。
    /// <see cref="IsOuterRoot"/>/<see cref="Area"/>/<see cref="BboxDiagonal"/> はすべて省略可能。
    /// </summary>
    public sealed class PocketOffsetDebugResultCurve
    {
        public int Level { get; set; }
        public bool IsCcw { get; set; }
        public CVPoint[] Points { get; set; } = Array.Empty<CVPoint>();

        /// <summary>ルート自体が相殺操作の入力ルートだったか。</summary>
        public bool IsOuterRoot { get; set; }

        /// <summary>輪郭の符号付き面積（mm²）。</summary>
        public double Area { get; set; }

        /// <summary>輪郭の外接矩形の対角長（mm）。</summary>
        public double BboxDiagonal { get; set; }

        /// <summary>
        /// The parameterless constructor lets JsonSerializer create the object when restoring from
        /// JSON, after which the setters fill it in.
        /// </summary>
        public PocketOffsetDebugResultCurve() { }

        /// <summary>
        /// Omitted optional values stay at false and 0.0, which is how a curve without these extras
        /// is recorded.
        /// </summary>
        public PocketOffsetDebugResultCurve(int level, bool isCcw, CVPoint[] points,
            bool isOuterRoot = false, double area = 0.0, double bboxDiagonal = 0.0)
        {
            Level = level;
            IsCcw = isCcw;
            Points = points;
            IsOuterRoot = isOuterRoot;
            Area = area;
            BboxDiagonal = bboxDiagonal;
        }
    }

    /// <summary>周回終了時点で孤立している穴輪郭の情報。</summary>
    public sealed class PocketOffsetDebugOrphanRoot
    {
        public int Index { get; set; }
        public int Level { get; set; }
        public bool IsCcw { get; set; }

        /// <summary>
        /// Kept so that JsonSerializer can rebuild orphan entries through the parameterless
        /// constructor and the property setters.
        /// </summary>
        public PocketOffsetDebugOrphanRoot() { }

        public PocketOffsetDebugOrphanRoot(int index, int level, bool isCcw)
        {
            Index = index;
            Level = level;
            IsCcw = isCcw;
        }
    }
}
