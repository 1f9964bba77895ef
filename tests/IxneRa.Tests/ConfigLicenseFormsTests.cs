/*
 * Opens the settings, camera, licence and progress forms, drives them by control name, and checks
 * both the objects passed in and what reaches the registry and property files. Answer handles the
 * modal dialogs a button opens. It must be armed before the click, because the click does not
 * return until the dialog closes; its timer then fills in a path or presses a button from inside
 * the dialog's loop. The licence tests write registry values that other tests read, so they end by
 * restoring the local-mode initial licence. Dispose restores the default property profile.
 */
using System.Windows.Forms;
using ELVOVEX.Forms;
using ELVOVEX.Libs;

namespace IxneRa.Tests;

/// <summary>ConfigForm, ConfigCameraForm, LicenseForm and ProgressCancelForm under Xvfb, and the licence rules they rest on.</summary>
public class ConfigLicenseFormsTests : IDisposable
{
    /// <summary>
    /// The tests switch the property profile; restoring the default keeps later tests on the usual
    /// files.
    /// </summary>
    public void Dispose() => ElvovexDataStore.PropertyProfile = ElvovexDataStore.DefaultPropertyProfile;

    static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();
    /// <summary>
    /// Depth-first list of every nested control, each control followed by its own descendants.
    /// </summary>
    static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k)));

    /// <summary>Answers the next modal dialog from inside its modal loop: a file dialog gets the path typed and Save/Open pressed, a message box the named button.</summary>
    static void Answer(string pathOrButton)
    {
        // The click that opens the dialog blocks in the dialog's modal loop, and this timer keeps
        // ticking there on the UI thread.
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            var dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
            if (dlg == null) return;
            // Disposed on the first dialog found, so one Answer serves exactly one dialog.
            timer.Dispose();
            // The last control whose type is exactly ComboBox is taken as the file-name box. A
            // message box has none, which is how the two kinds are told apart.
            var name = All(dlg).OfType<ComboBox>().LastOrDefault(c => c.GetType() == typeof(ComboBox));   // file name box
            if (name != null) name.Text = pathOrButton;
            // File dialogs are confirmed with their Save or Open button, message boxes with the
            // button whose text was passed.
            All(dlg).OfType<Button>().First(b => name != null ? b.Text is "Save" or "Open" : b.Text == pathOrButton).PerformClick();
        };
        timer.Start();
    }

    [Fact]
    public void ConfigFormOkKeepsTheSettingsAndSwitchesTheProfile()
    {
        // the demo1 profile's property files, and something in the SIM work folder
        Directory.CreateDirectory(ElvovexDataStore.PropertyFolder());
        // demo1's files are written while demo1 is the profile. Switching back to user gives the
        // form a different profile to load when demo1 is picked.
        ElvovexDataStore.PropertyProfile = "demo1";
        var demo = new CamPropertyData();
        demo.Machines.Items.Add(MachineData.GetDefault());
        demo.Machines.Items[0].Name = "Demo1Mill";
        demo.Tools.Items.Add(ToolData.GetDefault());
        demo.Paths.Items.Add(PathData.GetDefault());
        demo.SaveToLocalFile();
        ElvovexDataStore.PropertyProfile = "user";
        string sim = ElvovexDataStore.SimWorkFolder();
        Directory.CreateDirectory(Path.Combine(sim, "run1"));
        // 3 << 20 = 3,145,728 bytes (3 MiB), enough for the size label to read above "0.0 MB".
        File.WriteAllBytes(Path.Combine(sim, "run1", "a.pv.xml"), new byte[3 << 20]);

        var config = new ElvovexConfig { Lang = "ja", SimAutoSelectAll = false, PVListPlotInterval = 5 };
        var cam = new CamPropertyData();
        using var form = new ConfigForm(config, cam);
        form.Show();
        Assert.NotEqual("0.0 MB", Find<Label>(form, "LblSimWorkSize").Text);
        // Index 0 is English, which is stored as "en" below.
        Find<ComboBox>(form, "CmboxLang").SelectedIndex = 0;                  // English
        Find<ComboBox>(form, "CmboxPropertyProfile").SelectedItem = "demo1";
        Find<CheckBox>(form, "ChkSimAutoSelectAll").Checked = true;
        Find<NumericUpDown>(form, "NudPVListPlotInterval").Value = 2.5m;
        // OK writes the values into config and switches to demo1, loading its property data into
        // cam.
        Find<Button>(form, "BtnOk").PerformClick();

        Assert.Equal(("en", true, 2.5), (config.Lang, config.SimAutoSelectAll, config.PVListPlotInterval));
        var stored = new ElvovexConfig();
        Assert.True(stored.LoadFromRegistry());
        // A fresh config read from the registry has the same values, so OK stored them and did not
        // just update the object.
        Assert.Equal(("en", true, 2.5), (stored.Lang, stored.SimAutoSelectAll, stored.PVListPlotInterval));
        Assert.Equal("demo1", ElvovexDataStore.PropertyProfile);
        Assert.True(form.PropertyDataChanged);
        // cam now holds demo1's data, whose only machine is Demo1Mill.
        Assert.Equal("Demo1Mill", cam.Machines.Items.Single().Name);

        // machine, tool and path files: save each, empty the data, load each back
        string dir = Path.Combine(Path.GetTempPath(), "cfgform" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        var kinds = new[] { "Machines", "Tools", "Paths" };
        foreach (var kind in kinds)
        {
            // Armed before each click; the path goes into the dialog's file-name box.
            Answer(Path.Combine(dir, "x." + kind.ToLower() + ".dat"));
            Find<Button>(form, "BtnSave" + kind).PerformClick();
        }
        (cam.Machines, cam.Tools, cam.Paths) = (new MachineDataList(), new ToolDataList(), new PathDataList());
        foreach (var kind in kinds)
        {
            Answer(Path.Combine(dir, "x." + kind.ToLower() + ".dat"));
            // Each load reads back the file saved above under the same name.
            Find<Button>(form, "BtnLoad" + kind).PerformClick();
        }
        Assert.Equal("Demo1Mill", cam.Machines.Items.Single().Name);
        Assert.Equal(demo.Tools.Items[0].Name, cam.Tools.Items.Single().Name);
        Assert.Equal(demo.Paths.Items[0].Name, cam.Paths.Items.Single().Name);

        // SIM work folder: clearing asks first, then empties it
        Answer("Yes");
        // Answer("Yes") was armed just above to confirm the clear prompt.
        Find<Button>(form, "BtnSimWorkClear").PerformClick();
        Assert.Empty(Directory.EnumerateFileSystemEntries(sim));
        // The size label is refreshed once the folder is emptied.
        Assert.Equal("0.0 MB", Find<Label>(form, "LblSimWorkSize").Text);
        form.Close();
        Directory.Delete(dir, true);
    }

    [Fact]
    public void ConfigCameraFormNeedsACameraAndStoresItsSettings()
    {
        var config = new ElvovexConfig();
        using var form = new ConfigCameraForm(config);
        form.Show();
        Find<CheckBox>(form, "ChkToolCamera").Checked = false;
        Find<CheckBox>(form, "ChkPersCamera").Checked = false;
        Find<NumericUpDown>(form, "_nudFps").Value = 24;
        // Armed to close the refusal message with OK; the form stays open afterwards.
        Answer("OK");
        Find<Button>(form, "_btnOk").PerformClick();                          // refused: no camera chosen
        Assert.True(form.Visible);
        // A refused OK leaves config untouched.
        Assert.NotEqual(24, config.CamFps);

        Find<CheckBox>(form, "ChkPersCamera").Checked = true;
        Find<ComboBox>(form, "_cbxContainer").Text = ".mov";
        // On store, ".mov" becomes "mov" and the ffmpeg path loses its surrounding spaces.
        Find<TextBox>(form, "_txtFfmpegPath").Text = " /usr/bin/ffmpeg ";
        Find<Button>(form, "_btnOk").PerformClick();
        Assert.Equal(DialogResult.OK, form.DialogResult);
        var stored = new ElvovexConfig();
        Assert.True(stored.LoadFromRegistry());
        Assert.Equal((false, true, 24, "mov", "/usr/bin/ffmpeg"),
            (stored.CamToolCameraEnabled, stored.CamPersCameraEnabled, stored.CamFps, stored.CamVideoContainer, stored.FfmpegPath));
    }

    [Fact]
    public void LicenseFormOpensOnTheCurrentLicenceState()
    {
        // Uses the local-server settings; the server is disposed when the using block ends.
        var (user, server) = LicenseBootstrap.Create(AppSecretSettings.AppSecretSettings_LocalServer());
        using (server)
        {
            user.Email = "cam@example.com";
            user.UserName = "Tester";
            // The stored status is trial OK, expiring in 20 days.
            user.ServerStatusValue = (int)ServerResponseStatus.OK_TrialLic;
            user.SetExpireDateFromUTC(DateTime.UtcNow.AddDays(20));
            user.SaveToRegistry();
            // noServerDebug 0 means server mode, so the form reports server authentication.
            SetRegistry(noServerDebug: 0, axisFlags: 0, maxMachines: 1);
            user.LoadFromRegistry();
            using (var form = Open(user, server))
            {
                // The status is shown as its name followed by its numeric value in parentheses.
                Assert.Equal("OK_TrialLic(2001)", Find<TextBox>(form, "TxtLicense").Text);
                Assert.Equal(user.ServerStatusExpireDate.ToString(), Find<TextBox>(form, "TxtLicExpireDt").Text);
                Assert.True(Find<TextBox>(form, "TxtEMail").ReadOnly);
                Assert.Equal("認証モード: サーバー認証", Find<Label>(form, "LblAuthMode").Text);
                // A server-registered licence shows every axis enabled even though the stored axis
                // bits are 0.
                Assert.True(Find<CheckBox>(form, "CbxXYZAC").Checked);          // registered on the server: every axis
                Assert.Equal("最大機械定義数: 1", Find<Label>(form, "LblMaxMachineCount").Text);
            }

            // local mode, never registered, first launch today: the stored axis bits decide, the grace end is shown
            user.ClearRegistry();
            // Creates a config only to set the first-launch date to today; the instance itself is
            // not kept.
            new ElvovexConfig { FirstLaunchDate = DateTime.Today };
            // Local mode with only the XYZB bit set and −1 as the machine count.
            SetRegistry(noServerDebug: 1, axisFlags: (int)MachineAxisAllowFlags.XYZB, maxMachines: -1);
            user.LoadFromRegistry();
            using (var form = Open(user, server))
            {
                Assert.Equal("Unknown Status(0)", Find<TextBox>(form, "TxtLicense").Text);
                // Never registered, so the shown end is the first-launch date plus 7 days,
                // formatted as yyyy/MM/dd.
                Assert.StartsWith(DateTime.Today.AddDays(7).ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture),
                    Find<TextBox>(form, "TxtLicExpireDt").Text);
                Assert.Equal("認証モード: ローカル認証", Find<Label>(form, "LblAuthMode").Text);
                // XYZ is checked as well as the stored XYZB bit, since XYZ is allowed without a
                // bit, as the initial-licence test also shows.
                Assert.Equal(new[] { true, false, true, false, false },
                    new[] { "CbxXYZ", "CbxXYZA", "CbxXYZB", "CbxXYZAC", "CbxAX6BF" }.Select(n => Find<CheckBox>(form, n).Checked));
                // A machine count of −1 is shown as unlimited.
                Assert.Equal("最大機械定義数: 無制限", Find<Label>(form, "LblMaxMachineCount").Text);
                // Unlike the server-registered case, the email field can be edited in local mode.
                Assert.False(Find<TextBox>(form, "TxtEMail").ReadOnly);
            }
            // Leaves the registry at the initial licence: local mode, no axis bits, one machine.
            SetRegistry(noServerDebug: 1, axisFlags: 0, maxMachines: 1);       // back to the initial licence
        }

        static void SetRegistry(int noServerDebug, int axisFlags, int maxMachines)
        {
            // Writes under the application's HKCU key, creating it if missing.
            using var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(BaseUtils.RegKeyPath());
            key.SetValue("NoServerDebug", noServerDebug);
            key.SetValue("AllowedMachineAxisFlags", axisFlags);
            key.SetValue("MaxMachineCount", maxMachines);
        }

        static LicenseForm Open(UserLicInfo user, ServerLic server)
        {
            var form = new LicenseForm();
            form.SetInitialInfo(user, server);
            form.Show();
            // Pumps pending messages so the form's Shown handler runs and fills the controls
            // before they are read.
            Application.DoEvents();                                          // Shown
            return form;
        }
    }

    [Fact]
    public void ProgressCancelFormShowsProgressAndCancelsTheToken()
    {
        using var cts = new CancellationTokenSource();
        using var form = new ProgressCancelForm("荒加工パス生成中...", cts);
        form.Show();
        form.UpdateProgress(3, 4);
        // 3 of 4 gives 75 %.
        Assert.Equal(75, Find<ProgressBar>(form, "ProgressBar").Value);
        Assert.Equal("処理中... (3/4)", Find<Label>(form, "LblStatus").Text);
        // 9 of 4 would be 225 %; the bar stops at 100.
        form.UpdateProgress(9, 4);                                   // over the total: held at 100 %
        Assert.Equal(100, Find<ProgressBar>(form, "ProgressBar").Value);

        var cancel = Find<Button>(form, "BtnCancel");
        cancel.PerformClick();
        // Cancel cancels the token that was passed to the form.
        Assert.True(cts.IsCancellationRequested);
        Assert.False(cancel.Enabled);
        form.Close();
    }

    [Fact]
    public void InitialLicenseAllowsOnlyXyzInLocalMode()
    {
        var config = new ElvovexConfig();
        // ApplyTo writes the initial licence into config: local mode, one machine and the axis
        // allowances checked below.
        InitialLicense.ApplyTo(config);
        Assert.True(config.NoServerDebug);
        Assert.Equal(1, config.MaxMachineCount);
        // IsMachineAxisAllowed is static, yet its answer follows the flags set on this config
        // instance below.
        Assert.True(ElvovexConfig.IsMachineAxisAllowed(MachineAxis.XYZ));
        foreach (var axis in new[] { MachineAxis.XYZA, MachineAxis.XYZB, MachineAxis.XYZAC, MachineAxis.BF6Ax, MachineAxis.Robo6Ax })
            Assert.False(ElvovexConfig.IsMachineAxisAllowed(axis));

        // XYZA | AX6BF enables XYZA and BF6Ax and nothing else.
        config.AllowedMachineAxisFlags = (int)(MachineAxisAllowFlags.XYZA | MachineAxisAllowFlags.AX6BF);
        Assert.True(ElvovexConfig.IsMachineAxisAllowed(MachineAxis.XYZA));
        Assert.True(ElvovexConfig.IsMachineAxisAllowed(MachineAxis.BF6Ax));
        Assert.False(ElvovexConfig.IsMachineAxisAllowed(MachineAxis.XYZB));
        // Robo6Ax has no flag bit, so local mode can never allow it.
        Assert.False(ElvovexConfig.IsMachineAxisAllowed(MachineAxis.Robo6Ax));   // no bit: never in local mode
    }

    [Fact]
    public async Task LocalServerSettingsLetNoServerModeCheckPass()
    {
        var settings = AppSecretSettings.AppSecretSettings_LocalServer();
        Assert.Equal("", settings.ApiKey);
        // The local server is reached over plain HTTP on the loopback address.
        Assert.StartsWith("http://127.0.0.1:", settings.BaseUrl);
        var (user, server) = LicenseBootstrap.Create(settings);
        using (server)
        {
            // server mode: the final date refuses before anything else, even inside the first-launch grace
            new ElvovexConfig { FirstLaunchDate = DateTime.Now };
            // showMessage false keeps message boxes away; the refusal leaves AppGradeExpired on
            // user.
            Assert.False(await LicenseBootstrap.CheckLicenseAsync(user, server, noServerDebug: false, showMessage: false));
            Assert.Equal((int)ServerResponseStatus.AppGradeExpired, user.ServerStatusValue);
            // IsLicensedNow refuses afterwards as well.
            Assert.False(await user.IsLicensedNow(server, showMessage: false));
        }
    }
}
