// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using System.Reflection;
using System.Runtime.InteropServices;
using Rhino.Commands;
using Rhino.FileIO;
using Rhino.PlugIns;

namespace Rhino.PlugIns
{
    public enum LoadReturnCode { Success = 1, ErrorShowDialog = 0, ErrorNoDialog = -1 }

    public class PlugIn
    {
        internal static readonly List<PlugIn> Loaded = new List<PlugIn>();
        private PersistentSettings m_settings;

        public string Name => GetType().Assembly.GetName().Name;
        public string Version => GetType().Assembly.GetName().Version?.ToString() ?? "0.0.0.0";
        /// <summary>The assembly's [Guid], else the class's, else one made from the class name.</summary>
        public Guid Id => GetType().Assembly.GetCustomAttribute<GuidAttribute>() is GuidAttribute g ? new Guid(g.Value)
            : GetType().GUID != Guid.Empty ? GetType().GUID
            : new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(GetType().FullName)));

        /// <summary>Kept in settings/&lt;Name&gt;.xml under StandInHost.HomeDirectory.</summary>
        public PersistentSettings Settings => m_settings ??= new PersistentSettings(System.IO.Path.Combine(Rhino.Runtime.StandInHost.HomeDirectory, "settings", Name + ".xml"));

        protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;
        protected virtual bool ShouldCallWriteDocument(FileWriteOptions options) => false;
        protected virtual void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options) { }
        protected virtual void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options) { }

        internal LoadReturnCode CallOnLoad(ref string errorMessage) => OnLoad(ref errorMessage);
        internal bool CallShouldWrite(FileWriteOptions options) => ShouldCallWriteDocument(options);
        internal void CallWrite(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options) => WriteDocument(doc, archive, options);
        internal void CallRead(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options) => ReadDocument(doc, archive, options);
    }
}

namespace Rhino.FileIO
{
    public class FileReadOptions
    {
        public bool ImportMode { get; set; }
        public bool InsertMode { get; set; }
    }

    /// <summary>
    /// Empty in this stub, whereas Rhino's FileWriteOptions carries settings such as the file
    /// version to write and whether only selected objects are saved.
    /// </summary>
    public class FileWriteOptions { }

    /// <summary>A plug-in's chunk of the document file: a sequence of strings.</summary>
    public class BinaryArchiveWriter
    {
        internal readonly List<string> Strings = new List<string>();
        /// <summary>
        /// Only strings can be written in this stub, and they are kept in a list in memory, whereas
        /// Rhino's writer also writes numbers, geometry and other types into the 3dm file; a null
        /// string is stored here as an empty one.
        /// </summary>
        public void WriteString(string value) => Strings.Add(value ?? "");
    }

    public class BinaryArchiveReader
    {
        private readonly List<string> m_strings;
        private int m_pos;
        internal BinaryArchiveReader(List<string> strings) { m_strings = strings; }
        public bool AtEnd() => m_pos >= m_strings.Count;
        public string ReadString() => m_pos < m_strings.Count ? m_strings[m_pos++] : throw new System.IO.EndOfStreamException("Read past the end of the plug-in's document data.");
    }
}

namespace Rhino.Runtime
{
    /// <summary>Calls for the stand-in host program (not part of Rhino's SDK).</summary>
    public static class StandInHost
    {
        /// <summary>Lines typed by the user, read when a command's script words run out; null = end of input.</summary>
        public static Func<string> ReadLine { get; set; } = () => Console.In.ReadLine();

        /// <summary>Folder of the stand-in's own files: $RHINO_STANDIN_HOME, else ~/.rhino-standin.</summary>
        public static string HomeDirectory =>
            Environment.GetEnvironmentVariable("RHINO_STANDIN_HOME") is string h && h.Length > 0 ? h
            : System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".rhino-standin");

        public static IReadOnlyList<PlugIn> PlugIns => PlugIn.Loaded;

        /// <summary>Loads a plug-in as Rhino does: creates its PlugIn class and its commands, then calls OnLoad.</summary>
        public static PlugIn LoadPlugIn(Assembly assembly, out string errorMessage)
        {
            errorMessage = "";
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
                foreach (var le in ex.LoaderExceptions.Take(5)) RhinoApp.WriteLine("Type load: " + le?.Message);
            }
            var type = types.FirstOrDefault(t => typeof(PlugIn).IsAssignableFrom(t) && !t.IsAbstract);
            if (type == null) { errorMessage = "No PlugIn class in " + assembly.GetName().Name; return null; }
            try
            {
                var plugIn = (PlugIn)Activator.CreateInstance(type, true);
                foreach (var t in types.Where(t => typeof(Command).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null))
                    RegisterCommand((Command)Activator.CreateInstance(t, true));
                if (plugIn.CallOnLoad(ref errorMessage) != LoadReturnCode.Success) return null;
                PlugIn.Loaded.Add(plugIn);
                return plugIn;
            }
            catch (Exception ex)
            {
                errorMessage = (ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex).ToString();
                return null;
            }
        }

        /// <summary>Registers a command (the host's own, or a plug-in's) under its English name.</summary>
        public static void RegisterCommand(Command command) => Command.Register(command);

        public static IEnumerable<string> CommandNames => Command.Registered.Select(c => c.EnglishName).OrderBy(n => n);

        public static void RaiseIdle() => RhinoApp.RaiseIdle();
        public static void RaiseClosing() => RhinoApp.RaiseClosing();
    }
}
