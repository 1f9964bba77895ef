/*
 * Settings read by ArcCornerFeedSlowdown: an enable flag, the radius band, the minimum speed
 * percentage, the corner angle and the split length.
 */
namespace ELVOVEX.Libs
{
    public class ArcSlowdownParams
    {
        public bool Enabled = false;
        public double R1 = 200; // 半径がこれ以上なら通常速度
        public double R2 = 50;  // 半径がこれ以下なら最低速度
        public double SlowdownPercent = 30; // R2での速度割合(%)
        public double CornerAngleDeg = 30;  // この折れ角(°)以上を含む切削直線を分割対象と判定
        public double SplitLength = 50;     // 直線の末尾を最低速度で送る区間の長さ(split)
    }
}
