/*
 * Interactive point pick that shows how far the cursor sits above or below a base height, measured
 * along the reference plane's Z axis. ComputeDelta converts the cursor into plane-local
 * coordinates and subtracts the base local Z. DrawDimension draws a line from the point dropped to
 * that base height up to the cursor and labels it with the signed value. Calling ConfirmStart
 * after a successful pick freezes the current point and its value, so each later redraw keeps the
 * ZStart dimension on screen while the live dimension is relabeled ZEnd.
 */
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input.Custom;
using ELVOVEX.Libs;

namespace IxneRa
{
    public class GetPoint_ZStartEndPick : GetPoint
    {
        readonly Plane _refPlane;
        readonly double _baseLocalZ;
        readonly bool _needStart;
        readonly bool _needEnd;

        /// <summary>
        /// Null until ConfirmStart runs; once set, it switches the live label to ZEnd and adds the
        /// fixed ZStart dimension to every redraw.
        /// </summary>
        Point3d? _confirmedStartPt = null;
        double _confirmedZStart = 0.0;

        public GetPoint_ZStartEndPick(
            Plane refPlane,
            double baseLocalZ,
            bool needStart,
            bool needEnd)
        {
            _refPlane = refPlane;
            _baseLocalZ = baseLocalZ;
            _needStart = needStart;
            _needEnd = needEnd;
        }

        // --------------------------------------------------------------------
        // マウスポイントのデルタZ計算
        public double ComputeDelta(Point3d worldPt)
        {
            Point3d local = CPlaneTransform.WorldToLocal(_refPlane, worldPt);
            // Example: a cursor at local Z 5.0 with a base of 2.0 gives 3.0, and a cursor below
            // the base gives a negative result.
            return local.Z - _baseLocalZ;
        }

        // --------------------------------------------------------------------
        // 起始点確定
        public void ConfirmStart(double zStart)
        {
            // Point() returns the last point this getter produced, so call this only after Get has
            // succeeded; zStart is stored as passed in, not recomputed from that point.
            _confirmedStartPt = this.Point();
            _confirmedZStart = zStart;
        }

        // --------------------------------------------------------------------
        // ベース点（参照面Z＝0）
        private Point3d ComputeBaseWorldPt(Point3d worldPt)
        {
            Point3d local = CPlaneTransform.WorldToLocal(_refPlane, worldPt);
            // Keeps the cursor's local X and Y and replaces only Z, so the drawn line runs along
            // the plane's Z axis.
            local.Z = _baseLocalZ;
            return CPlaneTransform.LocalToWorld(_refPlane, local);
        }

        // --------------------------------------------------------------------
        // 線・文字の描画
        private void DrawDimension(
          GetPointDrawEventArgs e,
          Point3d worldPt,
          double value,
          string label,
          System.Drawing.Color clr)
        {
            Point3d basePt = ComputeBaseWorldPt(worldPt);
            var disp = e.Display;

            disp.DrawLine(new Line(basePt, worldPt), clr, 2);

            Point3d mid = new Point3d(
                (basePt.X + worldPt.X) / 2.0,
                (basePt.Y + worldPt.Y) / 2.0,
                (basePt.Z + worldPt.Z) / 2.0);

            // + を付けず符号をそのまま表示
            string txt = $"{label} = {value:F3}";
            // The text sits at the 3D midpoint of the line, and F3 shows three decimals, so -1.5
            // is displayed as -1.500.
            disp.Draw2dText(txt, clr, mid, false, 16, "ＭＳ ゴシック");
        }

        // --------------------------------------------------------------------
        // ライブドロー
        protected override void OnDynamicDraw(GetPointDrawEventArgs e)
        {
            base.OnDynamicDraw(e);

            var clr = Rhino.ApplicationSettings.AppearanceSettings.CrosshairColor;

            // 起始点が確定している場合は ZStart を常に表示
            if (_confirmedStartPt.HasValue)
            {
                DrawDimension(
                    e,
                    _confirmedStartPt.Value,
                    _confirmedZStart,
                    "ZStart",
                    clr);
            }

            // 現在のラバーバンド値
            double mouseDelta = ComputeDelta(e.CurrentPoint);

            // Before a start is confirmed, the live value is labeled ZStart only when a start
            // height is requested; otherwise the first pick is already the end.
            string mouseLabel =
                _confirmedStartPt.HasValue
                    ? "ZEnd"
                    : (_needStart ? "ZStart" : "ZEnd");

            DrawDimension(e, e.CurrentPoint, mouseDelta, mouseLabel, clr);
        }
    }
}
