/*
 * Shows read-only text in a non-wrapping monospaced box that fills a centered 520×360 window. Each
 * AddLine call appends one line ended by Environment.NewLine.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxneRa
{
    /// <summary>選択オブジェクトの名前・ID・ユーザー文字列の一覧（読み取り専用）</summary>
    public class UserStringForm : Form
    {
        private readonly TextBox _text = new TextBox
        {
            Multiline = true, ReadOnly = true, WordWrap = false, ScrollBars = ScrollBars.Both,
            Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9f),
        };

        public UserStringForm()
        {
            Text = "ユーザー文字列";
            ClientSize = new Size(520, 360);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(_text);
        }

        public void AddLine(string line) => _text.AppendText(line + Environment.NewLine);
    }
}
