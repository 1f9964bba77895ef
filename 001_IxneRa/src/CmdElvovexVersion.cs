/*
 * Builds a version and environment report for the plug-in and gives it to the user three ways: the
 * Rhino command line, a message box when not scripted, and the clipboard. ShortVersion gives a
 * one-line form and BuildVersionInfo a multi-line form. Both take the version from the
 * informational attribute, then from the plug-in's Version, then fall back to "(unknown)". The
 * private helpers read file versions, the file's last write time and the Rhino version, and each
 * returns a text placeholder instead of throwing.
 */
using Rhino;
using Rhino.Commands;
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace IxneRa
{
    /// <summary>
    /// Command to display the current ALBENO MotionPath version info.
    /// RunScript("ELVOVEXVersion") or run the ElvovexVersion command to see.
    /// </summary>
    public class CmdElvovexVersion : Command
    {
        public CmdElvovexVersion()
        {
            // Each construction overwrites the static Instance, so it refers to the most recently
            // created command object.
            Instance = this;
        }

        public static CmdElvovexVersion Instance { get; private set; }

        public override string EnglishName => "ElvovexVersion";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            string info = BuildVersionInfo();
            RhinoApp.WriteLine(info);

            // Also show a dialog for GUI invocations (skip in silent/script runs)
            if (mode != RunMode.Scripted)
            {
                // MessageBox.Show blocks until the user closes it, so the clipboard copy below
                // happens only after that.
                MessageBox.Show(
                    info,
                    "ALBENO MotionPath - Version",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }

            // Copy to clipboard as well
            try
            {
                // A clipboard failure is only reported; the command still returns Success because
                // the report was already written to the command line.
                Clipboard.SetText(info);
                RhinoApp.WriteLine("ELVOVEXVersionの出力をクリップボードにコピーしました。");
            } 
            catch (Exception ex)
            {
                RhinoApp.WriteLine("クリップボードへのコピーに失敗しました: " + ex.Message);
            }

            return Result.Success;
        }

        /// <summary>
        /// Short one-line version string
        /// </summary>
        public static string ShortVersion()
        {
            var asm = System.Reflection.Assembly.GetExecutingAssembly();
            var plugin = IxneRa.IxneRaPlugin.Instance;
            string infoVer = InformationalVersion(asm) ?? plugin?.Version ?? "(unknown)";
            // The assembly version is printed beside the informational one, so the line carries
            // both even when they differ.
            return $"ALBENO MotionPath {infoVer} (Assembly {asm.GetName().Version})";
        }

        /// <summary>
        /// Multi-line detailed version + environment info for the main assembly
        /// </summary>
        public static string BuildVersionInfo()
        {
            var sb = new StringBuilder();
            var asm = System.Reflection.Assembly.GetExecutingAssembly();
            var plugin = IxneRa.IxneRaPlugin.Instance;

            string infoVer = InformationalVersion(asm) ?? plugin?.Version ?? "(unknown)";

            sb.AppendLine("=== ALBENO MotionPath ===");

            // Plug-in lines are left out entirely when no plug-in instance exists, rather than
            // printed with placeholders.
            if (plugin != null)
            {
                sb.AppendLine($"Plugin       : {plugin.Name}");
                sb.AppendLine($"Plugin Id    : {plugin.Id}");
                sb.AppendLine($"Plugin Ver   : {plugin.Version}");
            }

            sb.AppendLine($"Version      : {infoVer}");
            sb.AppendLine($"Assembly     : {asm.GetName().Version}");
            sb.AppendLine($"FileVersion  : {FileVersion(asm)}");
            sb.AppendLine($"Build Date   : {BuildDate(asm)}");
            sb.AppendLine();

            sb.AppendLine("--- Components ---");
            // These components are looked up among already loaded assemblies, so a component not
            // yet loaded shows "(not loaded)" rather than its file version.
            sb.AppendLine($"ELVOVEX.Libs     : {LoadedAssemblyFileVersion("Elvovex.Libs")}");
            sb.AppendLine($"ELVOVEX.Forms    : {LoadedAssemblyFileVersion("Elvovex.Forms")}");
            sb.AppendLine($"RhinoCommon  : {typeof(Rhino.RhinoApp).Assembly.GetName().Version}");
            sb.AppendLine($"Rhino        : {RhinoVersion()}");
            sb.AppendLine($".NET Runtime : {System.Environment.Version}");
            sb.AppendLine($"OS           : {System.Environment.OSVersion}");

            return sb.ToString();
        }

        private static string InformationalVersion(System.Reflection.Assembly asm)
        {
            // Returns null for a missing or empty attribute so callers can fall through to the
            // next source with ??. A value like "2.0.1+build5" becomes "2.0.1", and one without
            // '+' is returned unchanged.
            var attr = asm.GetCustomAttribute<System.Reflection.AssemblyInformationalVersionAttribute>();
            var raw = attr?.InformationalVersion;
            if (string.IsNullOrEmpty(raw)) return null;
            // Strip build metadata suffix (e.g. "1.1.0+abc1234...")
            int idx = raw.IndexOf('+');
            return idx >= 0 ? raw.Substring(0, idx) : raw;
        }

        private static string FileVersion(System.Reflection.Assembly asm)
        {
            try
            {
                // An assembly loaded from memory has an empty Location, and a file that is gone
                // fails File.Exists; both, like any exception, give "(unknown)".
                var loc = asm?.Location;
                if (!string.IsNullOrEmpty(loc) && File.Exists(loc))
                    return FileVersionInfo.GetVersionInfo(loc).FileVersion ?? "(unknown)";
            }
            catch { /* ignore */ }
            return "(unknown)";
        }

        // 組み込みDLL（Elvovex.Libs / Elvovex.Forms）は Plugin.Version ではなく各ファイルの FileVersion を
        // 管理するため、実際にロード済みのアセンブリから直接取得して情報を補う。
        private static string LoadedAssemblyFileVersion(string simpleName)
        {
            // Takes the first loaded assembly whose simple name matches, ignoring case; if several
            // with that name are loaded, only the first one enumerated is reported.
            var found = System.Linq.Enumerable.FirstOrDefault(
                AppDomain.CurrentDomain.GetAssemblies(),
                x => string.Equals(x.GetName().Name, simpleName, StringComparison.OrdinalIgnoreCase));
            return found == null ? "(not loaded)" : FileVersion(found);
        }

        private static string BuildDate(System.Reflection.Assembly asm)
        {
            try
            {
                var path = asm.Location;
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    // The date shown is the file's last write time in local time, so copying or
                    // touching the DLL changes it.
                    var dt = File.GetLastWriteTime(path);
                    return dt.ToString("yyyy-MM-dd HH:mm:ss");
                }
            }
            catch { /* ignore */ }
            return "(unknown)";
        }

        private static string RhinoVersion()
        {
            try
            {
                // If reading RhinoApp.Version throws, the RhinoCommon assembly version is used
                // instead, the same value printed on the RhinoCommon line.
                return Rhino.RhinoApp.Version.ToString();
            }
            catch
            {
                return typeof(Rhino.RhinoApp).Assembly.GetName().Version?.ToString() ?? "(unknown)";
            }
        }
    }
}
