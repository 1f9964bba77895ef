// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using System.Drawing;
using System.Windows.Forms;
using Rhino.Input.Custom;
using Rhino.PlugIns;

namespace Rhino.UI
{
    public enum PanelType { PerDoc = 0, System = 1 }

    /// <summary>A registered panel's control is shown in a window of its own; the id is the control type's GUID.</summary>
    public static class Panels
    {
        private sealed class Entry { public Type Type; public string Caption; public Icon Icon; public object Instance; public Form Window; }
        private static readonly Dictionary<Guid, Entry> s_panels = new Dictionary<Guid, Entry>();
        private static int s_nextX = 10;   // panel windows open side by side

        /// <summary>
        /// plugin and panelType are ignored here, so a PerDoc panel gets one control shared by all
        /// documents, while Rhino makes one per document. Registering a type again replaces its
        /// entry and drops any control already made.
        /// </summary>
        public static void RegisterPanel(PlugIn plugin, Type type, string caption, Icon icon, PanelType panelType) =>
            s_panels[type.GUID] = new Entry { Type = type, Caption = caption, Icon = icon };

        public static void OpenPanel(Guid panelId)
        {
            if (!s_panels.TryGetValue(panelId, out var e)) return;
            e.Instance ??= Activator.CreateInstance(e.Type);
            if (e.Window == null || e.Window.IsDisposed)
            {
                if (e.Instance is not Control control) return;
                var size = control.Size.IsEmpty ? new Size(420, 720) : control.Size;
                var form = new Form { Text = e.Caption, ClientSize = size, StartPosition = FormStartPosition.Manual, Location = new System.Drawing.Point(s_nextX, 10) };
                s_nextX += form.Width + 10;
                if (e.Icon != null) form.Icon = e.Icon;
                control.Dock = DockStyle.Fill;
                form.Controls.Add(control);
                form.FormClosing += (s, a) => { if (a.CloseReason == CloseReason.UserClosing) { a.Cancel = true; form.Hide(); } };
                e.Window = form;
            }
            e.Window.Show();
        }

        public static void ClosePanel(Guid panelId) { if (s_panels.TryGetValue(panelId, out var e)) e.Window?.Hide(); }
        public static bool IsPanelVisible(Guid panelId) => s_panels.TryGetValue(panelId, out var e) && e.Window != null && e.Window.Visible;

        /// <summary>The panel's control, or null until the panel has been opened.</summary>
        public static object GetPanel(Guid panelId) => s_panels.TryGetValue(panelId, out var e) ? e.Instance : null;
    }

    public class LocalizeStringPair
    {
        public LocalizeStringPair(string english, string local) { English = english; Local = local; }
        public string English { get; }
        public string Local { get; }
        public override string ToString() => Local;
    }

    /// <summary>Dialogs answered on the command line, like the Get* prompts.</summary>
    public static class Dialogs
    {
        /// <summary>Enter keeps defaultText; cancel returns false.</summary>
        public static bool ShowEditBox(string title, string message, string defaultText, bool multiline, out string text)
        {
            string w = CommandLine.Next($"{title}: {message} <{defaultText}>");
            text = w == null ? null : w.Length == 0 ? defaultText : w;
            return w != null;
        }

        /// <summary>The message goes to the command line; with more than an OK button the answer is typed (Enter = first button, cancel = last).</summary>
        public static DialogResult ShowMessageBox(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            RhinoApp.WriteLine($"[{title}] {message}");
            var answers = buttons switch
            {
                MessageBoxButtons.YesNo => new[] { DialogResult.Yes, DialogResult.No },
                MessageBoxButtons.YesNoCancel => new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel },
                _ => new[] { DialogResult.OK },
            };
            if (answers.Length == 1) return answers[0];
            while (true)
            {
                string w = CommandLine.Next(string.Join("/", answers));
                if (w == null) return answers[answers.Length - 1];
                if (w.Length == 0) return answers[0];
                foreach (var a in answers)
                    if (string.Equals(a.ToString(), w.TrimStart('_'), StringComparison.OrdinalIgnoreCase)) return a;
                RhinoApp.WriteLine("Unknown input: " + w);
            }
        }

        /// <summary>Asks a file name (Enter keeps the default); relative names are taken in initialDirectory.</summary>
        internal static bool AskFileName(string title, string initialDirectory, ref string fileName, bool mustExist)
        {
            string w = CommandLine.Next(string.IsNullOrEmpty(fileName) ? title : $"{title} <{fileName}>");
            if (w == null || (w.Length == 0 && string.IsNullOrEmpty(fileName))) return false;
            string path = w.Length == 0 ? fileName : w;
            if (path.StartsWith("~/")) path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), path.Substring(2));
            if (!System.IO.Path.IsPathRooted(path) && !string.IsNullOrEmpty(initialDirectory)) path = System.IO.Path.Combine(initialDirectory, path);
            if (mustExist && !System.IO.File.Exists(path)) { RhinoApp.WriteLine("File not found: " + path); return false; }
            fileName = System.IO.Path.GetFullPath(path);
            return true;
        }
    }

    public class OpenFileDialog
    {
        public string Title { get; set; } = "File to open";
        public string Filter { get; set; } = "";
        public string InitialDirectory { get; set; } = "";
        public string FileName { get; set; } = "";

        public bool ShowOpenDialog()
        {
            string name = FileName;
            if (!Dialogs.AskFileName(Title, InitialDirectory, ref name, true)) return false;
            FileName = name;
            return true;
        }
    }

    public class SaveFileDialog
    {
        public string Title { get; set; } = "File to save";
        public string Filter { get; set; } = "";
        public string InitialDirectory { get; set; } = "";
        public string FileName { get; set; } = "";

        public bool ShowSaveDialog()
        {
            string name = FileName;
            if (!Dialogs.AskFileName(Title, InitialDirectory, ref name, false)) return false;
            FileName = name;
            return true;
        }
    }
}

namespace Rhino.UI.Controls
{
    internal static class NamespaceMarker { }
}

namespace Rhino.Render
{
    internal static class NamespaceMarker { }
}

namespace Rhino.Render.ChangeQueue
{
    internal static class NamespaceMarker { }
}

namespace Rhino.ApplicationSettings
{
    public static class AppearanceSettings
    {
        public static Color CrosshairColor { get; set; } = Color.Black;
        public static Color FeedbackColor { get; set; } = Color.Black;
        /// <summary>The UI language (LCID) of the process, e.g. from LANG under Mono.</summary>
        public static int LanguageIdentifier => System.Globalization.CultureInfo.CurrentUICulture.LCID;
    }
}
