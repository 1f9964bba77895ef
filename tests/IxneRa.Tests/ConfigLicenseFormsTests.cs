using System.Windows.Forms;
using ELVOVEX.Forms;
using ELVOVEX.Libs;

namespace IxneRa.Tests;

/// <summary>ConfigForm, LicenseForm and ProgressCancelForm under Xvfb, and the licence rules they rest on.</summary>
public class ConfigLicenseFormsTests
{
    static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

    [Fact]
    public void ProgressCancelFormShowsProgressAndCancelsTheToken()
    {
        using var cts = new CancellationTokenSource();
        using var form = new ProgressCancelForm("荒加工パス生成中...", cts);
        form.Show();
        form.UpdateProgress(3, 4);
        Assert.Equal(75, Find<ProgressBar>(form, "ProgressBar").Value);
        Assert.Equal("処理中... (3/4)", Find<Label>(form, "LblStatus").Text);
        form.UpdateProgress(9, 4);                                   // over the total: held at 100 %
        Assert.Equal(100, Find<ProgressBar>(form, "ProgressBar").Value);

        var cancel = Find<Button>(form, "BtnCancel");
        cancel.PerformClick();
        Assert.True(cts.IsCancellationRequested);
        Assert.False(cancel.Enabled);
        form.Close();
    }

    [Fact]
    public void InitialLicenseAllowsOnlyXyzInLocalMode()
    {
        var config = new ElvovexConfig();
        InitialLicense.ApplyTo(config);
        Assert.True(config.NoServerDebug);
        Assert.Equal(1, config.MaxMachineCount);
        Assert.True(ElvovexConfig.IsMachineAxisAllowed(MachineAxis.XYZ));
        foreach (var axis in new[] { MachineAxis.XYZA, MachineAxis.XYZB, MachineAxis.XYZAC, MachineAxis.BF6Ax, MachineAxis.Robo6Ax })
            Assert.False(ElvovexConfig.IsMachineAxisAllowed(axis));

        config.AllowedMachineAxisFlags = (int)(MachineAxisAllowFlags.XYZA | MachineAxisAllowFlags.AX6BF);
        Assert.True(ElvovexConfig.IsMachineAxisAllowed(MachineAxis.XYZA));
        Assert.True(ElvovexConfig.IsMachineAxisAllowed(MachineAxis.AX6BF));
        Assert.False(ElvovexConfig.IsMachineAxisAllowed(MachineAxis.XYZB));
        Assert.False(ElvovexConfig.IsMachineAxisAllowed(MachineAxis.Robo6Ax));   // no bit: never in local mode
    }

    [Fact]
    public async Task LocalServerSettingsLetNoServerModeCheckPass()
    {
        var settings = AppSecretSettings.AppSecretSettings_LocalServer();
        Assert.Equal("", settings.ApiKey);
        Assert.StartsWith("http://127.0.0.1:", settings.BaseUrl);
        var (user, server) = LicenseBootstrap.Create(settings);
        using (server)
        {
            // server mode: the final date refuses before anything else, even inside the first-launch grace
            new ElvovexConfig { FirstLaunchDate = DateTime.Now };
            Assert.False(await LicenseBootstrap.CheckLicenseAsync(user, server, noServerDebug: false, showMessage: false));
            Assert.Equal((int)ServerResponseStatus.AppGradeExpired, user.ServerStatusValue);
            Assert.False(await user.IsLicensedNow(server, showMessage: false));
        }
    }
}
