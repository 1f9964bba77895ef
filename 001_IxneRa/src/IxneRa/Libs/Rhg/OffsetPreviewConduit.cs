/*
 * Display conduit that draws a held list of curves in the foreground at width 2, in DodgerBlue
 * unless SetPreviewColor changes the color. Each SetPreviewCurves call replaces the list rather
 * than adding to it.
 */
using System.Collections.Generic;
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace IxneRa
{
    public class OffsetPreviewConduit : DisplayConduit
    {
        private List<Curve> _previewCurves;
        private Color _previewColor;

        public OffsetPreviewConduit()
        {
            _previewCurves = new List<Curve>();
            _previewColor = Color.DodgerBlue;
        }

        public void SetPreviewCurves(IEnumerable<Curve> curves)
        {
            // Passing null leaves the preview empty.
            _previewCurves.Clear();
            if (curves != null)
                _previewCurves.AddRange(curves);
        }

        public void SetPreviewColor(Color color)
        {
            _previewColor = color;
        }

        protected override void DrawForeground(DrawEventArgs e)
        {
            foreach (Curve crv in _previewCurves)
            {
                e.Display.DrawCurve(crv, _previewColor, 2);
            }
        }
    }
}
