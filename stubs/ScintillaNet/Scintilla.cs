// Stand-in for the ScintillaNet.WinForms editor control (not served): not its code, written from the SIM panel's calls.
// A RichTextBox keeps the text; styles and indicators are kept per character as data, and the indicators of the
// executing line are shown on the text.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ScintillaNet.Abstractions.Enumerations;

namespace ScintillaNet.Abstractions.Enumerations
{
    public enum Eol { CrLf = 0, Cr = 1, Lf = 2 }
    public enum WrapMode { None = 0, Word = 1, Char = 2 }
    public enum IndicatorStyle { Plain = 0, Box = 6, CompositionThick = 14, FullBox = 16 }
}

namespace ScintillaNet.WinForms
{
    public class Style
    {
        public string Font { get; set; } = "Consolas";
        public int Size { get; set; } = 10;
        public Color BackColor { get; set; } = SystemColors.Window;
        public Color ForeColor { get; set; } = Color.Black;
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        internal Style Copy() => (Style)MemberwiseClone();
    }

    public class Indicator
    {
        public IndicatorStyle Style { get; set; } = IndicatorStyle.Plain;
        public Color ForeColor { get; set; } = Color.Green;
        public int Alpha { get; set; } = 30;
        public bool Under { get; set; }
    }

    public class Margin
    {
        public int Width { get; set; }
    }

    /// <summary>A line of the text: start position and length with its end of line.</summary>
    public class Line
    {
        internal Line(int position, int length) { Position = position; Length = length; }
        public int Position { get; }
        public int Length { get; }
    }

    public class LineCollection
    {
        private readonly List<Line> m_lines = new List<Line>();

        internal LineCollection(string text)
        {
            int start = 0;
            for (int i = 0; i < text.Length; i++)
                if (text[i] == '\n') { m_lines.Add(new Line(start, i + 1 - start)); start = i + 1; }
            m_lines.Add(new Line(start, text.Length - start));
        }

        public int Count => m_lines.Count;
        public Line this[int index] => m_lines[index];
    }

    public class Scintilla : RichTextBox
    {
        public const int StyleDefault = 32;
        private readonly Style[] m_styles = new Style[256];
        private readonly Indicator[] m_indicators = new Indicator[32];
        /// <summary>
        /// These margins only hold a width and are never drawn, unlike Scintilla's.
        /// </summary>
        private readonly Margin[] m_margins = { new Margin(), new Margin(), new Margin(), new Margin(), new Margin() };
        private byte[] m_styleAt = new byte[0];
        private uint[] m_indicatorsAt = new uint[0];
        private int m_stylingPos;
        private readonly Dictionary<FontStyle, Font> m_fonts = new Dictionary<FontStyle, Font>();

        public Scintilla()
        {
            for (int i = 0; i < m_styles.Length; i++) m_styles[i] = new Style();
            for (int i = 0; i < m_indicators.Length; i++) m_indicators[i] = new Indicator();
            DetectUrls = false;
            HideSelection = false;
            WordWrap = false;
        }

        /// <summary>
        /// EolMode is only stored here: the RichTextBox keeps every line end as a single \n, while
        /// Scintilla writes the chosen end of line when a line is added.
        /// </summary>
        public Eol EolMode { get; set; } = Eol.CrLf;
        public WrapMode WrapMode { get => WordWrap ? WrapMode.Word : WrapMode.None; set => WordWrap = value != WrapMode.None; }
        public Style[] Styles => m_styles;
        public Indicator[] Indicators => m_indicators;
        public Margin[] Margins => m_margins;
        public new LineCollection Lines => new LineCollection(Text);
        public int IndicatorCurrent { get; set; }

        /// <summary>Copies the default style (32) to every style; the control takes its colours and font.</summary>
        public void StyleClearAll()
        {
            var d = m_styles[StyleDefault];
            for (int i = 0; i < m_styles.Length; i++) if (i != StyleDefault) m_styles[i] = d.Copy();
            BackColor = d.BackColor;
            ForeColor = d.ForeColor;
            if (Font.Size != d.Size || Font.OriginalFontName != d.Font) Font = new Font(d.Font, d.Size);
        }

        public void StartStyling(int position) => m_stylingPos = position;

        /// <summary>
        /// Styles are kept as data only; unlike in Scintilla, setting them leaves the displayed
        /// colour and font of the text unchanged.
        /// </summary>
        public void SetStyling(int length, int style)
        {
            Fit();
            for (int i = 0; i < length && m_stylingPos < m_styleAt.Length; i++) m_styleAt[m_stylingPos++] = (byte)style;
        }

        public int GetStyleAt(int position) => position >= 0 && position < m_styleAt.Length ? m_styleAt[position] : 0;

        public void IndicatorFillRange(int position, int fillLength) => SetIndicator(position, fillLength, true);
        public void IndicatorClearRange(int position, int clearLength) => SetIndicator(position, clearLength, false);

        /// <summary>Bit i set when indicator i covers the position.</summary>
        public uint IndicatorAllOnFor(int position) => position >= 0 && position < m_indicatorsAt.Length ? m_indicatorsAt[position] : 0;

        private void SetIndicator(int position, int length, bool on)
        {
            Fit();
            uint bit = 1u << IndicatorCurrent;
            int end = System.Math.Min(position + length, m_indicatorsAt.Length);
            for (int i = System.Math.Max(position, 0); i < end; i++) m_indicatorsAt[i] = on ? m_indicatorsAt[i] | bit : m_indicatorsAt[i] & ~bit;
            // Only FullBox and CompositionThick indicators change the display, judged by the
            // indicators at the first position of the range; Plain and Box indicators, which
            // Scintilla draws, show nothing here.
            if (end > position) Show(position, end - position);
        }

        // Shown on the text (Mono's RichTextBox paints no background): a full box as bold text in its colour darkened, a composition line as underline.
        private void Show(int position, int length)
        {
            Color? box = null;
            bool line = false;
            for (int i = 0; i < m_indicators.Length; i++)
            {
                if ((m_indicatorsAt[position] & (1u << i)) == 0) continue;
                var c = m_indicators[i].ForeColor;
                if (m_indicators[i].Style == IndicatorStyle.FullBox) box = Color.FromArgb(c.R / 2, c.G / 2, c.B / 2);
                if (m_indicators[i].Style == IndicatorStyle.CompositionThick) line = true;
            }
            int s = SelectionStart, l = SelectionLength;
            string text = Text;
            while (length > 0 && (text[position + length - 1] == '\n' || text[position + length - 1] == '\r')) length--;
            Select(position, length);
            var style = (box != null ? FontStyle.Bold : FontStyle.Regular) | (line ? FontStyle.Underline : FontStyle.Regular);
            if (!m_fonts.TryGetValue(style, out var font) || font.Size != Font.Size || font.FontFamily.Name != Font.FontFamily.Name)
                m_fonts[style] = font = new Font(Font, style);
            SelectionFont = font;
            SelectionColor = box ?? ForeColor;
            Select(s, l);
        }

        public string GetTextRange(int position, int length) => Text.Substring(position, length);
        public void ReplaceSelection(string text) => SelectedText = text;
        public void GotoPosition(int position) => Select(position, 0);
        public void ScrollCaret() => ScrollToCaret();

        // Styles and indicators follow the text length (a new text starts unstyled).
        protected override void OnTextChanged(System.EventArgs e)
        {
            // Any text change, including typing or ReplaceSelection, drops all styles and
            // indicators, whereas Scintilla keeps those of untouched text.
            m_styleAt = new byte[TextLength];
            m_indicatorsAt = new uint[TextLength];
            base.OnTextChanged(e);
        }

        private void Fit()
        {
            if (m_styleAt.Length != TextLength) System.Array.Resize(ref m_styleAt, TextLength);
            if (m_indicatorsAt.Length != TextLength) System.Array.Resize(ref m_indicatorsAt, TextLength);
        }
    }
}
