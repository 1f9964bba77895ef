// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using System.Globalization;
using System.Xml.Linq;

namespace Rhino
{
    public static class RhinoApp
    {
        /// <summary>The stand-in plays Rhino 8.</summary>
        public static Version Version => new Version(8, 0);
        /// <summary>
        /// Prints to the console, whereas Rhino's WriteLine writes to its command-line history.
        /// </summary>
        public static void WriteLine(string message) => Console.WriteLine(message);

        /// <summary>Runs commands by English name ("_" and "-" prefixes allowed); the following words answer their prompts.</summary>
        public static bool RunScript(string script, bool echo) => Rhino.Commands.Command.RunScript(script, echo);

        /// <summary>No main window in the stand-in.</summary>
        public static IntPtr MainWindowHandle() => IntPtr.Zero;

        public static event EventHandler Idle;
        public static event EventHandler Closing;
        /// <summary>
        /// These events fire only when StandInHost.RaiseIdle or RaiseClosing is called, whereas
        /// Rhino raises Idle itself when its loop goes idle and Closing when it shuts down.
        /// </summary>
        internal static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);
        internal static void RaiseClosing() => Closing?.Invoke(null, EventArgs.Empty);
    }

    /// <summary>Plug-in settings, written to an XML file at every change.</summary>
    public class PersistentSettings
    {
        private readonly string m_file;
        private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

        internal PersistentSettings(string file)
        {
            m_file = file;
            try
            {
                if (File.Exists(file))
                    foreach (var e in XDocument.Load(file).Root.Elements("entry"))
                        m_values[(string)e.Attribute("key")] = (string)e.Attribute("value");
            }
            catch (Exception ex) { RhinoApp.WriteLine($"Settings file {file} not read: {ex.Message}"); }
        }

        public bool TryGetBool(string key, out bool value)
        {
            value = false;
            return m_values.TryGetValue(key, out var s) && bool.TryParse(s, out value);
        }

        public void SetBool(string key, bool value) => Set(key, value.ToString());
        public double GetDouble(string key, double defaultValue) =>
            m_values.TryGetValue(key, out var s) && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : defaultValue;
        public void SetDouble(string key, double value) => Set(key, value.ToString("R", CultureInfo.InvariantCulture));
        public int GetInteger(string key, int defaultValue) =>
            m_values.TryGetValue(key, out var s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue;
        public void SetInteger(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        private void Set(string key, string value)
        {
            m_values[key] = value;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_file));
                new XDocument(new XElement("settings", m_values.Select(kv => new XElement("entry", new XAttribute("key", kv.Key), new XAttribute("value", kv.Value))))).Save(m_file);
            }
            catch (Exception ex) { RhinoApp.WriteLine($"Settings file {m_file} not written: {ex.Message}"); }
        }
    }
}
