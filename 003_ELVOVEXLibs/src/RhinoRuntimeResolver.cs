/*
 * Lets a process outside Rhino load RhinoCommon and Rhino.UI by hooking AppDomain.AssemblyResolve
 * and answering only for those two names. Both are loaded from the Rhino 8 System folder, found
 * through the registry install path or a fixed Program Files path.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace ELVOVEX.Libs;

/// <summary>
/// Resolves Rhino's runtime assemblies (RhinoCommon, Rhino.UI) for code that runs
/// outside the Rhino host process, looking in the Rhino 8 install folder.
///
/// Call <see cref="EnsureRegistered"/> once before any RhinoCommon-touching code.
/// </summary>
public static class RhinoRuntimeResolver
{
    private static bool _registered;

    public static void EnsureRegistered()
    {
        // The flag makes repeated calls no-ops, so the handler is attached only once.
        if (_registered) return;
        _registered = true;
        AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
    }

    private static Assembly? OnAssemblyResolve(object? sender, ResolveEventArgs args)
    {
        var asmName = new AssemblyName(args.Name);
        // Returning null for any other name leaves resolution to other handlers or the default
        // failure.
        if (asmName.Name != "RhinoCommon" && asmName.Name != "Rhino.UI")
            return null;

        var sysFolder = FindRhinoSystemFolder();
        if (sysFolder == null) return null;

        var candidate = Path.Combine(sysFolder, asmName.Name + ".dll");
        return File.Exists(candidate) ? Assembly.LoadFrom(candidate) : null;
    }

    private static string? FindRhinoSystemFolder()
    {
        string? fromRegistry = ReadRhinoInstallPathFromRegistry();
        if (fromRegistry != null)
        {
            string candidate = Path.Combine(fromRegistry, "System");
            // The registry path is accepted only if its System folder holds RhinoCommon.dll;
            // otherwise the fixed path is tried.
            if (File.Exists(Path.Combine(candidate, "RhinoCommon.dll")))
                return candidate;
        }

        const string fallback = @"C:\Program Files\Rhino 8\System";
        return File.Exists(Path.Combine(fallback, "RhinoCommon.dll")) ? fallback : null;
    }

    private static string? ReadRhinoInstallPathFromRegistry()
    {
        try
        {
            using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\McNeel\Rhinoceros\8.0\Install");
            return key?.GetValue("Path") as string;
        }
        catch (Exception)
        {
            // Any registry read error is treated like a missing key.
            return null;
        }
    }
}
