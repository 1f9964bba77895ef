using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using ELVOVEX.Forms;
using ELVOVEX.Libs;
using System.Windows.Forms;

namespace IxneRa.Tests;

/// <summary>The licence-server stand-in (stubs/LicenseServer) run as a child process on a free loopback port.</summary>
public sealed class LicenseServerFixture : IDisposable
{
    readonly Process _proc;
    readonly List<string> _log = new();
    public string BaseUrl { get; }

    public LicenseServerFixture()
    {
        // Port 0 lets the OS pick a free port. The listener is stopped so the child can bind it.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        while (!File.Exists(Path.Combine(root.FullName, "IxneRa.sln"))) root = root.Parent!;
        string exe = Path.Combine(root.FullName, "stubs", "LicenseServer", "bin", "Debug", "net48", "LicenseServer.exe");
        _proc = new Process { StartInfo = new ProcessStartInfo("mono", $"\"{exe}\" {port} {Process.GetCurrentProcess().Id}") { UseShellExecute = false, RedirectStandardOutput = true } };
        // Output arrives on another thread, hence the lock. Null data marks the end of the stream.
        _proc.OutputDataReceived += (_, e) => { if (e.Data != null) lock (_log) _log.Add(e.Data); };
        _proc.Start();
        _proc.BeginOutputReadLine();
        BaseUrl = $"http://127.0.0.1:{port}";
        // No test may use BaseUrl before the server reports it is listening.
        if (!Saw("listening")) throw new InvalidOperationException("licence-server stand-in did not start: " + exe);
    }

    /// <summary>True once the server has logged a line containing text (waits up to 10 s).</summary>
    public bool Saw(string text)
    {
        // 200 × 50 ms = 10 s.
        for (int i = 0; i < 200; i++)
        {
            lock (_log) if (_log.Any(x => x.Contains(text))) return true;
            Thread.Sleep(50);
        }
        return false;
    }

    public void Dispose()
    {
        if (!_proc.HasExited) _proc.Kill();
        _proc.Dispose();
    }
}

/// <summary>The licence stays in force: the axis gate, the server-mode check and the stand-in server's refusals.</summary>
public class LicenseGateTests : IClassFixture<LicenseServerFixture>
{
    readonly LicenseServerFixture _srv;
    public LicenseGateTests(LicenseServerFixture srv) => _srv = srv;

    // the tests stay synchronous (blocking on Task.Run): an awaited test would move the runner, and the tests after it, to another thread,
    // away from the thread Mono's WinForms posts its continuations to
    static void Wait(Func<Task> f) => Task.Run(f).GetAwaiter().GetResult();
    static T Wait<T>(Func<Task<T>> f) => Task.Run(f).GetAwaiter().GetResult();

    [Fact]
    public void ServerModeIsRefusedByTheStandInServerAndKeepsTheAxisGateShut()
    {
        // This test changes the static licence state; the finally block restores it.
        var keep = (ElvovexConfig.CurrentNoServerDebug, ElvovexConfig.CurrentAllowedMachineAxisFlags, ElvovexConfig.CurrentFirstLaunchDate);
        // The variable is read when the settings are made. It is cleared at once so other tests
        // get the default URL.
        Environment.SetEnvironmentVariable("IXNERA_LICENSE_SERVER", _srv.BaseUrl);
        var settings = AppSecretSettings.AppSecretSettings_LocalServer();
        Environment.SetEnvironmentVariable("IXNERA_LICENSE_SERVER", null);
        Assert.Equal(_srv.BaseUrl, settings.BaseUrl);
        var (_, server) = LicenseBootstrap.Create(settings);
        // a client whose final date lies ahead, with an e-mail and no status yet, past the first-launch grace: only the server decides
        var user = new UserLicInfo(settings.AppName, settings.AppGrade, DateTime.Now.AddDays(30)) { Email = "user@example.com" };
        user.SaveToRegistry();
        try
        {
            // Flags -1 set every local axis bit. The first launch 30 days ago is past the grace
            // period.
            new ElvovexConfig { NoServerDebug = false, AllowedMachineAxisFlags = -1, FirstLaunchDate = DateTime.Now.AddDays(-30) };
            Assert.False(Wait(() => LicenseBootstrap.CheckLicenseAsync(user, server, noServerDebug: false, showMessage: false)));
            // The server's 404 on get_lic_state becomes NoLicense, with no expiry date.
            Assert.True(_srv.Saw("POST /get_lic_state -> 404"));
            Assert.Equal((int)ServerResponseStatus.NoLicense, user.ServerStatusValue);
            Assert.Null(user.ServerStatusExpireDate);

            // server mode: only XYZ until the server has registered a licence (all local axis bits set count for nothing)
            user.SaveToRegistry();
            Assert.True(ElvovexConfig.IsMachineAxisAllowed(MachineAxis.XYZ));
            Assert.False(ElvovexConfig.IsMachineAxisAllowed(MachineAxis.XYZAC));
            bool ok = true;
            // The abort prints its message to the console and returns false.
            Assert.Contains("XYZAC はライセンスで許可されていません", TestHost.ConsoleOf(() => ok = ElvovexRhinoWinForms.CheckMachineAxisLicenseOrAbort(MachineAxis.XYZAC)));
            Assert.False(ok);

            // local mode with the initial licence: XYZ only
            var local = new ElvovexConfig();
            // ApplyTo puts the shared state back to local mode with the initial licence.
            InitialLicense.ApplyTo(local);
            Assert.True(ElvovexRhinoWinForms.CheckMachineAxisLicenseOrAbort(MachineAxis.XYZ));
            Assert.Contains("BF6Ax", TestHost.ConsoleOf(() => ok = ElvovexRhinoWinForms.CheckMachineAxisLicenseOrAbort(MachineAxis.BF6Ax)));
            Assert.False(ok);
        }
        finally
        {
            user.ClearRegistry();
            server.Dispose();
            new ElvovexConfig { NoServerDebug = keep.Item1, AllowedMachineAxisFlags = keep.Item2, FirstLaunchDate = keep.Item3 };
        }
    }

    [Fact]
    public void EveryLicenceRequestIsRefused()
    {
        using var server = new ServerLic(_srv.BaseUrl, "");
        var health = Wait(() => server.CheckHealthAsync());
        // Health is the only call the server answers successfully.
        Assert.Equal((0, "stand-in"), (health.Code, health.Environment));
        var calls = new Func<Task>[]
        {
            () => server.GetLicenseStateAsync("IxneRa", "1-Axis", "user@example.com", "UNKNOWN"),
            () => server.RegisterTrialLicenseAsync("IxneRa", "1-Axis", "user@example.com", "user", "UNKNOWN"),
            () => server.RegisterFullLicenseAsync("IxneRa", "1-Axis", "user@example.com", "user", "UNKNOWN", 365, "x"),
            () => server.DeleteLicenseAsync("IxneRa", "1-Axis", "user@example.com", AdminMagic.DiskSerialAny, AdminMagic.DeleteReason),
            () => server.GetServerDateTimeAsync("IxneRa", "1-Axis", "user@example.com", "UNKNOWN"),
        };
        var codes = new List<int>();
        foreach (var call in calls)
            codes.Add(Assert.Throws<HttpRequestError>(() => Wait(call)).ErrorCode);
        // The state query gives 2010. The four other calls each give 4030.
        Assert.Equal(new[] { 2010, 4030, 4030, 4030, 4030 }, codes);
    }

    // LicenseForm's buttons reach the stand-in and show its refusal; message boxes are answered (Yes / OK) as they open
    [Fact]
    public void LicenseFormButtonsShowTheServersRefusal()
    {
        using var server = new ServerLic(_srv.BaseUrl, "");
        var user = new UserLicInfo("IxneRa", "1-Axis", DateTime.Now.AddDays(30)) { Email = "user@example.com", UserName = "user" };
        // Written before the form is made, so it starts in server mode.
        using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(BaseUtils.RegKeyPath()))
            key.SetValue("NoServerDebug", 0);                                  // server mode: the buttons talk to the server
        var boxes = new List<string>();
        // The test swaps in PumpContext; the original goes back in the finally block.
        var ctx = SynchronizationContext.Current;
        var pump = new PumpContext();
        using var form = new LicenseForm();
        using var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (_, _) =>
        {
            foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                boxes.Add(f.Text);
                f.DialogResult = DialogResult.Yes;
                SynchronizationContext.SetSynchronizationContext(pump);        // the box (a new control) put Mono's own context in
            }
        };
        T Get<T>(string name) where T : Control => (T)form.Controls.Find(name, true).Single();
        string ready = "";
        void Pump(Func<bool> done)
        {
            // At most 1000 × 10 ms = 10 s. Each round runs queued continuations, then WinForms
            // messages.
            for (int i = 0; i < 1000 && !done(); i++) { pump.Run(); Application.DoEvents(); Thread.Sleep(10); }
            Assert.True(done());
        }
        void Click(string button, string? svcCode = null)
        {
            boxes.Clear();
            if (svcCode != null) Get<TextBox>("TxtServiceCode").Text = svcCode;
            SynchronizationContext.SetSynchronizationContext(pump);             // the button's awaits come back on this thread
            Get<Button>(button).PerformClick();
            // With a service code, the form empties the code box when done. Otherwise a box must
            // have opened and the status label returned to its idle text.
            Pump(() => svcCode != null ? Get<TextBox>("TxtServiceCode").Text == "" : boxes.Count > 0 && Get<Label>("LblCommStatus").Text == ready);
        }
        try
        {
            form.SetInitialInfo(user, server);
            form.Show();
            // The Shown handler fills the e-mail field.
            Pump(() => Get<TextBox>("TxtEMail").Text == "user@example.com");
            // The status label's text while idle, used as the end mark for each click.
            ready = Get<Label>("LblCommStatus").Text;
            // Started only once the form is up, so no message box is answered early.
            timer.Start();

            Click("BtnServerHealth");
            Assert.Contains("Environment=stand-in", Get<TextBox>("TxtDebug").Text);

            Click("BtnCheckLicense");
            Assert.Equal("NoLicense(2010)", Get<TextBox>("TxtLicense").Text);
            Assert.Equal(2010, user.ServerStatusValue);

            Click("BtnRegisterTrial");
            Assert.Equal(4030, user.ServerStatusValue);                                   // not the 2001 of a granted trial
            Assert.Contains("ErrorCode=4030", Get<TextBox>("TxtDebug").Text);
            Assert.True(_srv.Saw("POST /register_trial -> 403"));
            Assert.Single(boxes);                                                         // the refusal, no success box

            Click("BtnMainte", "SD5963");                                                   // server delete, confirmed with Yes
            Assert.True(_srv.Saw("POST /delete_license -> 403"));
            Assert.Contains("HttpRequestError For Svc Code =SD5963", Get<TextBox>("TxtDebug").Text);
        }
        finally
        {
            // Restored before closing the form, so nothing later posts to PumpContext.
            SynchronizationContext.SetSynchronizationContext(ctx);
            timer.Stop();
            form.Close();
            user.ClearRegistry();
            using var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(BaseUtils.RegKeyPath());
            // false: no exception if the value is already gone.
            key.DeleteValue("NoServerDebug", false);
        }
    }
}

/// <summary>Runs posted continuations on the test's thread when pumped (Mono's WinForms context posts to the thread that first made it).</summary>
sealed class PumpContext : SynchronizationContext
{
    readonly System.Collections.Concurrent.ConcurrentQueue<(SendOrPostCallback, object?)> _q = new();
    /// <summary>
    /// Post only queues. Nothing runs until Run is called on the test's thread.
    /// </summary>
    public override void Post(SendOrPostCallback d, object? state) => _q.Enqueue((d, state));
    /// <summary>
    /// Drains the queue, including work posted while it runs.
    /// </summary>
    public void Run()
    {
        while (_q.TryDequeue(out var w)) w.Item1(w.Item2);
    }
}
