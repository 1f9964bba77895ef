namespace ELVOVEX.Forms;

using ELVOVEX.Libs;

/// <summary>
/// Embedded copy of <c>lic.info.json</c> values used when writing the local <see cref="ElvovexConfig"/> snapshot.
/// Values are always reapplied at runtime, overriding any legacy <c>lic.info.json</c> left next to the binary.
/// <para>
/// Edit these constants as the canonical licensing surface. MaxMachineCount and AllowedMachineAxisFlags
/// remain <b>licensing policy</b> at the integration layer (not user CAM preferences in toolpath.v1).
/// </para>
/// </summary>
public static class InitialLicense {
    #region License surface (JSON export)

    /// <summary>Service / package discriminator.</summary>
    public const string ServiceCode = "LS0001";

    /// <summary>Maximum days since first launch for offline grace (FLG). After this, days remaining show 0 and the trial hint defers to the normal expire-date flow.</summary>
    public const int FirstLaunchGraceDays = 7;

    /// <summary>Whether server debug mode is disabled.</summary>
    public const bool NoServerDebug = true;

    /// <summary>Maximum allowed machines declared by the package.</summary>
    public const int MaxMachineCount = 1;

    /// <summary>Allowed axis bits (<see cref="MachineAxisAllowFlags"/>). Typically <c>OneAxisMachine</c>.</summary>
    public const MachineAxisAllowFlags AllowedMachineAxisFlags = MachineAxisAllowFlags.OneAxisMachine;

    /// <summary>When true, show confirmation before running generation.</summary>
    public const bool ConfirmCAMPropertyBeforeGenerate = true;

    /// <summary>Verbose log intent for troubleshooting.</summary>
    public const bool CAMDebugInfo = false;

    /// <summary>Whether sim picks select the whole part by default.</summary>
    public const bool SimAutoSelectAll = true;

    /// <summary>toolpath.v1 / PV list sampling interval (mm).</summary>
    public const double PVListPlotInterval = 5.0;

    /// <summary>toolpath.v1 / PV list vector length (mm).</summary>
    public const double PVListVectorLength = 5.0;
    #endregion

    /// <summary>
    /// Applies all of the above onto <paramref name="config"/> so that licensing checks and CAM / preview code stay
    /// consistent even when <c>lic.info.json</c> is absent or outdated.
    /// </summary>
    public static void ApplyTo(ElvovexConfig config) {
        // Every field below is overwritten unconditionally, so values read earlier from a
        // lic.info.json never survive this call. A null config throws NullReferenceException here,
        // before any field is set.
        config.NoServerDebug = NoServerDebug;
        config.MaxMachineCount = MaxMachineCount;
        // The config keeps the flags as a plain int, so the enum's bit pattern is stored
        // unchanged; with the current constant the stored int equals OneAxisMachine alone.
        config.AllowedMachineAxisFlags = (int)AllowedMachineAxisFlags;
        config.ConfirmCAMPropertyBeforeGenerate = ConfirmCAMPropertyBeforeGenerate;
        config.CAMDebugInfo = CAMDebugInfo;
        config.SimAutoSelectAll = SimAutoSelectAll;
        // Both mm values are copied without clamping, so editing the constants changes toolpath.v1
        // sampling directly.
        config.PVListPlotInterval = PVListPlotInterval;
        config.PVListVectorLength = PVListVectorLength;
    }
}
