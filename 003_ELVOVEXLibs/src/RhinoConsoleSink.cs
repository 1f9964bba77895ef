/*
 * Serilog sink that writes each event at or above a chosen level to the Rhino command line.
 */
using Serilog.Core;
using Serilog.Events;

namespace ELVOVEX.Libs;

/// <summary>Serilog → Rhino.WriteLine ブリッジ（外部依存なし版）。</summary>
internal sealed class RhinoConsoleSink : ILogEventSink
{
    private readonly LogEventLevel _minLevel;
    public RhinoConsoleSink(LogEventLevel minLevel) => _minLevel = minLevel;

    public void Emit(LogEvent logEvent)
    {
        if (logEvent.Level < _minLevel) return;
        // Failures while writing are swallowed, so logging never throws into the caller.
        try
        {
            string lvl = logEvent.Level.ToString().ToUpperInvariant();
            // Level names are cut to three letters, so Information prints as INF and Warning as
            // WAR.
            if (lvl.Length > 3) lvl = lvl[..3];
            Rhino.RhinoApp.WriteLine($"[{lvl}] {logEvent.RenderMessage()}");
            if (logEvent.Exception is not null)
                Rhino.RhinoApp.WriteLine(logEvent.Exception.ToString());
        }
        catch { /* Sink 内例外は無視 */ }
    }
}
