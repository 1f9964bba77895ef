/*
 * Carries the orphaned hole roots, the order-shape flag and the level counts of one offset run as
 * a read-only record, with two derived properties that compare the reached level to the requested
 * count.
 */
using System.Collections.Generic;

namespace ELVOVEX.Libs
{
    /// <summary>
    /// 入力ルート（特に穴 subject root）の一部が孤立していて生成できなかったかどうか、および
    /// オフセット生成順の判定結果を、採用ゲートの多層ガードへ渡す読み取り専用の診断レコード。
    /// </summary>
    public sealed class PocketOffsetOrderDiagnostics
    {
        /// <summary>生成されなかった（孤立した）穴 subject root の情報の一覧。空なら「全root生成」。</summary>
        public List<PocketOffsetDebugOrphanRoot> OrphanRoots { get; }

        /// <summary>生成順の形状判定。</summary>
        public bool IsOrderMonotonicValley { get; }

        /// <summary>オフセットの要求値（multiple引数）。</summary>
        public int RequestedCount { get; }

        /// <summary>到達した最大段数（0始まり）。</summary>
        public int MaxLevelReached { get; }

        /// <summary>各生成輪郭（0始まりの順序）が外周（closed root）かどうか。要素数は生成輪郭数と同じ。</summary>
        public List<bool> CurveIsOuterRootFlags { get; }

        /// <summary>輪郭が1件以上生成され、要求段数に達する前に止まったか。</summary>
        public bool StoppedBeforeRequestedCount => MaxLevelReached >= 0 && MaxLevelReached < RequestedCount - 1;

        /// <summary>要求段数を使い切ったか（途中で止まっていないか）。</summary>
        public bool ReachedRequestedCountLimit => MaxLevelReached >= RequestedCount - 1;

        /// <summary>
        /// The lists are stored as passed, not copied, so later changes by the caller show through.
        /// With RequestedCount 5, a MaxLevelReached of 2 makes StoppedBeforeRequestedCount true, 4
        /// makes ReachedRequestedCountLimit true, and -1 makes both false.
        /// </summary>
        public PocketOffsetOrderDiagnostics(
            List<PocketOffsetDebugOrphanRoot> orphanRoots,
            bool isOrderMonotonicValley,
            int requestedCount,
            int maxLevelReached,
            List<bool> curveIsOuterRootFlags)
        {
            OrphanRoots = orphanRoots;
            IsOrderMonotonicValley = isOrderMonotonicValley;
            RequestedCount = requestedCount;
            MaxLevelReached = maxLevelReached;
            CurveIsOuterRootFlags = curveIsOuterRootFlags;
        }
    }
}
