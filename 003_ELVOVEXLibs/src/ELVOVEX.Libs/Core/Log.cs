/*
 * Wraps Serilog in a static facade that the rest of the program logs through. Init reads
 * logging.json from the application data folder, creating it with defaults if it is missing. It
 * then builds one logger that writes a daily rolling file and a Rhino console sink, both gated by
 * a shared level switch. Until Init succeeds, and again after CloseAndFlush, calls go to a logger
 * with no sinks, so their messages are dropped. Init and CloseAndFlush both lock one object and
 * toggle one flag, so the pair can be repeated.
 */
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using Serilog;
using Serilog.Configuration;
using Serilog.Context;
using Serilog.Core;
using Serilog.Events;

namespace ELVOVEX.Libs
{
    public static class Log
    {
        /// <summary>
        /// Placeholder logger with no sinks; any message written before a successful Init is
        /// discarded.
        /// </summary>
        static ILogger _logger = new LoggerConfiguration().CreateLogger();

        /// <summary>
        /// Built with ControlledBy, so changing MinimumLevel here changes what the live logger
        /// accepts without rebuilding it.
        /// </summary>
        static readonly LoggingLevelSwitch _levelSwitch = new LoggingLevelSwitch(LogEventLevel.Debug);

        static readonly object _gate = new object();
        /// <summary>
        /// Guarded by _gate; it stays false when Init throws, so a later Init call tries again.
        /// </summary>
        static bool _initialized;

        public static void Init()
        {
            lock (_gate)
            {
                // A second Init is a no-op; call CloseAndFlush first to reload logging.json.
                if (_initialized) return;
                try
                {
                    var cfg = LogConfig.LoadOrCreateDefault();
                    _levelSwitch.MinimumLevel = cfg.MinLevel;

                    string dir = cfg.ResolveDirectory();
                    Directory.CreateDirectory(dir);
                    // With daily rolling, Serilog inserts the date between the dash and the
                    // extension, giving one file per day.
                    string filePattern = Path.Combine(dir, "elvovex-.log");

                    // fileSizeLimitBytes is 1L << 30 = 1,073,741,824 bytes. shared: true lets
                    // several processes append to the same file. The console sink is registered at
                    // Verbose, so only the level switch and the sink's own ConsoleLevel filter
                    // what reaches it.
                    _logger = new LoggerConfiguration()
                        .MinimumLevel.ControlledBy(_levelSwitch)
                        .Enrich.With(new ThreadIdEnricher())
                        .WriteTo.File(
                            filePattern,
                            rollingInterval: RollingInterval.Day,
                            fileSizeLimitBytes: 1L << 30,
                            retainedFileCountLimit: cfg.RetainedFileCountLimit,
                            shared: true,
                            outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level:u3}] (T{ThreadId}) {Message:lj}{NewLine}{Exception}")
                        .WriteTo.Sink(new RhinoConsoleSink(cfg.ConsoleLevel), LogEventLevel.Verbose)
                        .CreateLogger();

                    // The flag is set before the banner message, so the banner goes through the
                    // logger that was just built.
                    _initialized = true;
                    Information("=== Logging initialized. dir=\"{0}\" level={1} console={2} ===",
                        dir, cfg.MinLevel, cfg.ConsoleLevel);
                }
                catch (System.Exception ex)
                {
                    // Reporting to the Rhino command line can itself throw, so it is wrapped, and
                    // the Debug output line still runs.
                    try
                    {
                        Rhino.RhinoApp.WriteLine("[ELVOVEX] Log.Init failed: " + ex.Message);
                    }
                    catch
                    {
                    }
                    System.Diagnostics.Debug.WriteLine("[ELVOVEX] Log.Init failed: " + ex);
                }
            }
        }

        /// <summary>
        /// Takes effect immediately, but a later Init after CloseAndFlush resets it to the
        /// configured MinLevel.
        /// </summary>
        public static void SetLevel(LogEventLevel level)
            => _levelSwitch.MinimumLevel = level;

        public static LogEventLevel CurrentLevel => _levelSwitch.MinimumLevel;

        public static void Verbose(string template, params object[] args) => _logger.Verbose(template, args);
        public static void Debug(string template, params object[] args) => _logger.Debug(template, args);
        public static void Information(string template, params object[] args) => _logger.Information(template, args);
        public static void Warning(string template, params object[] args) => _logger.Warning(template, args);
        public static void Error(string template, params object[] args) => _logger.Error(template, args);
        public static void Error(System.Exception ex, string template, params object[] args) => _logger.Error(ex, template, args);
        public static void Fatal(System.Exception ex, string template, params object[] args) => _logger.Fatal(ex, template, args);

        /// <summary>
        /// These pass the text as a property value rather than as the template, so braces in the
        /// message are printed literally instead of being parsed as placeholders.
        /// </summary>
        public static void DebugRaw(string message) => _logger.Debug("{Message}", message);
        public static void InfoRaw(string message) => _logger.Information("{Message}", message);
        public static void WarnRaw(string message) => _logger.Warning("{Message}", message);
        public static void ErrorRaw(string message) => _logger.Error("{Message}", message);

        /// <summary>
        /// Ignores the category argument; it returns true whenever the minimum level is Debug or
        /// Verbose.
        /// </summary>
        public static bool IsCategoryEnabled(LogCategory category) => _levelSwitch.MinimumLevel <= LogEventLevel.Debug;
        public static void DebugRaw(LogCategory category, string message) => _logger.Debug("[{Category}] {Message}", category, message);
        public static void WarnRaw(LogCategory category, string message) => _logger.Warning("[{Category}] {Message}", category, message);
        public static void ErrorRaw(LogCategory category, string message) => _logger.Error("[{Category}] {Message}", category, message);

        /// <summary>
        /// Runs body, logs any exception at Error with the context label, and swallows it; returns
        /// false only when body threw.
        /// </summary>
        public static bool RunSafe(string context, System.Action body)
        {
            try
            {
                body();
                return true;
            }
            catch (System.Exception ex)
            {
                Error(ex, "例外[{Context}]", context);
                return false;
            }
        }

        /// <summary>
        /// Returns fallback instead of rethrowing when body throws.
        /// </summary>
        public static T RunSafe<T>(string context, System.Func<T> body, T fallback)
        {
            try
            {
                return body();
            }
            catch (System.Exception ex)
            {
                Error(ex, "例外[{Context}]", context);
                return fallback;
            }
        }

        /// <summary>
        /// Disposing the Serilog logger flushes its file sink. The logger is then replaced with a
        /// sinkless one, and the flag is cleared so Init can rebuild it.
        /// </summary>
        public static void CloseAndFlush()
        {
            lock (_gate)
            {
                (_logger as System.IDisposable)?.Dispose();
                _logger = new LoggerConfiguration().CreateLogger();
                _initialized = false;
            }
        }

        /// <summary>
        /// Supplies the {ThreadId} used in the file template; AddPropertyIfAbsent keeps any
        /// ThreadId already on the event.
        /// </summary>
        sealed class ThreadIdEnricher : ILogEventEnricher
        {
            public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
            {
                logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(
                    "ThreadId", System.Environment.CurrentManagedThreadId));
            }
        }

        /// <summary>
        /// Holds the default values, which are used when logging.json is absent, unreadable, or
        /// leaves a field unset.
        /// </summary>
        sealed class LogConfig
        {
            const string FileName = "logging.json";

            public LogEventLevel MinLevel { get; private set; } = LogEventLevel.Debug;
            public LogEventLevel ConsoleLevel { get; private set; } = LogEventLevel.Debug;
            public string Directory { get; private set; } = "logs";
            public int RetainedFileCountLimit { get; private set; } = 14;

            /// <summary>
            /// A relative Directory such as the default "logs" resolves under the application data
            /// folder; a rooted path is used as is.
            /// </summary>
            public string ResolveDirectory()
                => System.IO.Path.IsPathRooted(Directory)
                    ? Directory
                    : System.IO.Path.Combine(ElvovexDataStore.DocumentAppFolder(), Directory);

            /// <summary>
            /// Any exception while reading, parsing or writing is swallowed, and cfg is returned
            /// with whatever values had been applied by then.
            /// </summary>
            public static LogConfig LoadOrCreateDefault()
            {
                var cfg = new LogConfig();
                try
                {
                    string folder = ElvovexDataStore.DocumentAppFolder();
                    System.IO.Directory.CreateDirectory(folder);
                    string path = System.IO.Path.Combine(folder, FileName);

                    if (System.IO.File.Exists(path))
                    {
                        string json = System.IO.File.ReadAllText(path);
                        var dto = JsonSerializer.Deserialize<Dto>(json);
                        if (dto != null)
                        {
                            // An unparseable level string leaves that field at its default;
                            // parsing ignores case, so "warning" and "Warning" both work.
                            if (TryParseLevel(dto.MinimumLevel, out var m)) cfg.MinLevel = m;
                            if (TryParseLevel(dto.ConsoleLevel, out var c)) cfg.ConsoleLevel = c;
                            if (!string.IsNullOrWhiteSpace(dto.Directory)) cfg.Directory = dto.Directory;
                            // A missing, zero or negative count keeps the default of 14 retained
                            // files.
                            if (dto.RetainedFileCountLimit is int r && r > 0)
                                cfg.RetainedFileCountLimit = r;
                        }
                    }
                    else
                    {
                        // Only writes the file when it does not exist; an existing file is never
                        // rewritten with defaults.
                        WriteDefault(path, cfg);
                    }
                }
                catch
                {
                }
                return cfg;
            }

            static bool TryParseLevel(string s, out LogEventLevel level)
                => System.Enum.TryParse(s, ignoreCase: true, out level);

            static void WriteDefault(string path, LogConfig cfg)
            {
                var dto = new Dto
                {
                    MinimumLevel = cfg.MinLevel.ToString(),
                    ConsoleLevel = cfg.ConsoleLevel.ToString(),
                    Directory = cfg.Directory,
                    RetainedFileCountLimit = cfg.RetainedFileCountLimit
                };
                System.IO.File.WriteAllText(path,
                    JsonSerializer.Serialize(dto, new JsonSerializerOptions { WriteIndented = true }));
            }

            /// <summary>
            /// Property names are the JSON keys, and System.Text.Json matches them case-sensitively
            /// by default.
            /// </summary>
            sealed class Dto
            {
                public string MinimumLevel { get; set; }
                public string ConsoleLevel { get; set; }
                public string Directory { get; set; }
                public int? RetainedFileCountLimit { get; set; }
            }
        }
    }
}
