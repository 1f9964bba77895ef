// Stand-in for Rhino's executable (Rhino.exe): not Rhino's code. Loads the plug-in assemblies named on the command
// line the way Rhino does, keeps a WinForms message loop for the panels and runs the commands typed on standard input.
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Rhino.Commands;
using Rhino.Runtime;

namespace RhinoHost
{
    /// <summary>
    /// Usage: RhinoHost.exe plugin.dll|.rhp… [/rhino-switch…]. Lines read from stdin on a background thread are run
    /// one after another on the UI thread; a command's prompts take the following lines. Exit or end of input quits.
    /// </summary>
    public static class Program
    {
        private static readonly BlockingCollection<string> s_lines = new BlockingCollection<string>();
        private static Form s_ui;
        private static bool s_busy, s_exit;

        [STAThread]
        public static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (s, e) => RhinoApp.WriteLine("Unhandled: " + e.Exception);
            s_ui = new Form { ShowInTaskbar = false };
            _ = s_ui.Handle;   // hidden window: typed lines reach the UI thread through it
            StandInHost.ReadLine = ReadLineWhilePumping;
            RegisterCommands();
            // as Rhino does: a plug-in's own dependencies are found beside it (also those named by the framework, e.g. resource readers)
            var dirs = new List<string>();
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                dirs.Select(d => Path.Combine(d, new AssemblyName(e.Name).Name + ".dll")).Where(File.Exists).Select(Assembly.LoadFrom).FirstOrDefault();
            // plug-ins are the .dll / .rhp arguments; Rhino's own switches (/nosplash, /smpautoimport=…) stay for the plug-in to read
            foreach (string path in args.Where(a => a.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) || a.EndsWith(".rhp", StringComparison.OrdinalIgnoreCase)))
            {
                dirs.Add(Path.GetDirectoryName(Path.GetFullPath(path)));
                var plugIn = StandInHost.LoadPlugIn(Assembly.LoadFrom(Path.GetFullPath(path)), out string error);
                if (plugIn == null)
                {
                    Console.Error.WriteLine($"Plug-in {path} not loaded: {error}");
                    return 1;
                }
                RhinoApp.WriteLine($"Plug-in {plugIn.Name} {plugIn.Version} loaded.");
            }
            Application.Idle += (s, e) => { if (!s_busy) StandInHost.RaiseIdle(); };
            new Thread(ReadInput) { IsBackground = true }.Start();
            Application.Run();
            StandInHost.RaiseClosing();
            return 0;
        }

        /// <summary>Registers the host's own commands (Point, Line, …, Save, Open, Exit).</summary>
        public static void RegisterCommands()
        {
            foreach (var t in typeof(Program).Assembly.GetTypes().Where(t => typeof(Command).IsAssignableFrom(t) && !t.IsAbstract))
                StandInHost.RegisterCommand((Command)Activator.CreateInstance(t));
        }

        internal static void RequestExit() => s_exit = true;

        private static void ReadInput()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                s_lines.Add(line);
                Post();
            }
            s_lines.CompleteAdding();
            Post();
        }

        private static void Post()
        {
            try { s_ui.BeginInvoke(new Action(RunPending)); }
            catch (InvalidOperationException) { }
        }

        // On the UI thread: runs the waiting lines unless a command is already running (its prompts read them).
        private static void RunPending()
        {
            if (s_busy) return;
            s_busy = true;
            try
            {
                while (!s_exit && s_lines.TryTake(out string line)) RhinoApp.RunScript(line, true);
            }
            finally { s_busy = false; }
            if (s_exit || s_lines.IsCompleted) Application.ExitThread();
        }

        // A prompt inside a command: waits for the next typed line while the panels keep working.
        private static string ReadLineWhilePumping()
        {
            while (true)
            {
                if (s_lines.TryTake(out string line, 20)) return line;
                if (s_lines.IsCompleted) return null;
                Application.DoEvents();
            }
        }
    }
}
