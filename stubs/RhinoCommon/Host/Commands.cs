// Stand-in for RhinoCommon (Rhino's SDK): not Rhino's code, written from the plug-in's calls.
using Rhino.Input.Custom;

namespace Rhino.Commands
{
    public enum Result { Success = 0, Cancel = 1, Nothing = 2, Failure = 3, UnknownCommand = 4 }

    public enum RunMode { Interactive = 0, Scripted = 1 }

    [Flags]
    public enum Style { None = 0, Hidden = 1, ScriptRunner = 2, Transparent = 4 }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CommandStyleAttribute : Attribute
    {
        public CommandStyleAttribute(Style styles) { Styles = styles; }
        public Style Styles { get; }
    }

    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string englishName) { CommandEnglishName = englishName; }
        public string CommandEnglishName { get; }
    }

    /// <summary>Base of commands; registered ones run by English name through RhinoApp.RunScript.</summary>
    public abstract class Command
    {
        private static readonly Dictionary<string, Command> s_commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);

        public abstract string EnglishName { get; }

        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

        public static event EventHandler<CommandEventArgs> BeginCommand;
        public static event EventHandler<CommandEventArgs> EndCommand;

        internal static void Register(Command command) => s_commands[command.EnglishName] = command;
        internal static IEnumerable<Command> Registered => s_commands.Values;

        /// <summary>Runs the command with Begin/EndCommand around it; an exception is reported and gives Failure.</summary>
        internal Result Execute(RhinoDoc doc, RunMode mode)
        {
            BeginCommand?.Invoke(this, new CommandEventArgs(EnglishName));
            Result rc;
            try { rc = RunCommand(doc, mode); }
            catch (Exception ex)
            {
                RhinoApp.WriteLine($"{EnglishName}: {ex}");
                rc = Result.Failure;
            }
            EndCommand?.Invoke(this, new CommandEventArgs(EnglishName));
            return rc;
        }

        /// <summary>Runs the command names in the script in turn; the words after a name answer that command's prompts.</summary>
        internal static bool RunScript(string script, bool echo)
        {
            var words = CommandLine.Push(script);
            try
            {
                bool ok = true;
                while (words.Count > 0)
                {
                    string word = words.Dequeue();
                    // A "!" is only skipped here, whereas in a Rhino macro it cancels any running
                    // command.
                    if (CommandLine.IsEnter(word) || word == "!") continue;
                    bool scripted = false;
                    string name = word;
                    while (name.Length > 0 && (name[0] == '_' || name[0] == '-'))
                    {
                        scripted |= name[0] == '-';
                        name = name.Substring(1);
                    }
                    if (!s_commands.TryGetValue(name, out var cmd))
                    {
                        RhinoApp.WriteLine("Unknown command: " + name);
                        ok = false;
                        continue;
                    }
                    if (echo) RhinoApp.WriteLine("Command: " + word);
                    cmd.Execute(RhinoDoc.ActiveDoc, scripted ? RunMode.Scripted : RunMode.Interactive);
                }
                return ok;
            }
            finally { CommandLine.Pop(); }
        }
    }
}
