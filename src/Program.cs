/*
 * Starts the Avalonia desktop app after reading command-line switches for a self-check output file
 * and a data root folder. Outside self-check mode, a named mutex built from a hash of the resolved
 * root keeps one instance per root. A second launch tries to bring the running window forward and
 * exits with 0. Self-check runs never create the mutex, so they do not block or get blocked by a
 * normal instance.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Avalonia;
using Avalonia.Media;
using ObdaZa.Core;
namespace ObdaZa;

class Program
{
    /// <summary>
    /// Null means a normal run; the bare switch sets an empty string, which is replaced by a
    /// default file in the logs folder after parsing.
    /// </summary>
    public static string? SelfCheckFile { get; private set; }

    [STAThread]
    public static int Main(string[] args)
    {
        CrashGuard.Early();
        for (int i = 0; i < args.Length; i++)
        {
            string arg = args[i];
            if (string.Equals(arg, "--self-check", StringComparison.OrdinalIgnoreCase))
            {
                SelfCheckFile = "";
            }
            else if (arg.StartsWith("--self-check=", StringComparison.OrdinalIgnoreCase))
            {
                SelfCheckFile = arg[(arg.IndexOf('=') + 1)..].Trim().Trim('"');
            }
            // Reset on every argument, so Paths.Use runs only for root switches, and a later root
            // switch overrides an earlier one.
            string? root = null;
            if (string.Equals(arg, "-Root", StringComparison.OrdinalIgnoreCase) || string.Equals(arg, "--root", StringComparison.OrdinalIgnoreCase))
            {
                // A trailing switch with no value passes an empty string to Paths.Use.
                root = i + 1 < args.Length ? args[i + 1] : "";
            }
            else if (arg.StartsWith("--root=", StringComparison.OrdinalIgnoreCase) || arg.StartsWith("-Root:", StringComparison.OrdinalIgnoreCase))
            {
                // The value starts after the first '=' or ':', so "-Root:C:\x" yields "C:\x".
                root = arg[(arg.IndexOfAny("=:".ToCharArray()) + 1)..];
            }
            if (root is not null)
            {
                Paths.Use(root.Trim().Trim('"'));
            }
        }
        // Resolved after the loop so the default path uses the final root.
        if (SelfCheckFile is "")
        {
            SelfCheckFile = Path.Combine(Paths.Logs, "gui-self-check.json");
        }
        System.Threading.Mutex? guard = null;
        if (SelfCheckFile is null)
        {
            // Lowercasing the resolved path makes roots differing only in case share one mutex
            // name, which holds the first 24 hex characters of its SHA-256.
            string key = FolderCleaner.Real(Paths.Root).ToLowerInvariant();
            guard = new System.Threading.Mutex(true, "ObdaZa-" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key))).Substring(0, 24), out bool owner);
            if (!owner)
            {
                BringForward();
                return 0;
            }
        }
        int code = BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
        // Keeps the mutex reachable until the UI loop returns, so it is not collected while the
        // app runs.
        GC.KeepAlive(guard);
        return code;
    }

    [System.Runtime.InteropServices.DllImport("user32.dll")] private static extern bool SetForegroundWindow(nint window);
    [System.Runtime.InteropServices.DllImport("user32.dll")] private static extern bool ShowWindow(nint window, int command);
    [System.Runtime.InteropServices.DllImport("user32.dll")] private static extern bool IsIconic(nint window);

    private static void BringForward()
    {
        try
        {
            Process me = Process.GetCurrentProcess();
            string self = FolderCleaner.Real(me.MainModule?.FileName ?? "");
            // Same-named processes are matched by resolved executable path, and only those with a
            // main window qualify.
            foreach (Process process in Process.GetProcessesByName(me.ProcessName).Where(process => process.Id != me.Id))
            {
                string image;
                try
                {
                    image = FolderCleaner.Real(process.MainModule?.FileName ?? "");
                }
                catch
                {
                    continue;
                }
                if (string.Equals(image, self, StringComparison.OrdinalIgnoreCase) && process.MainWindowHandle != IntPtr.Zero)
                {
                    if (IsIconic(process.MainWindowHandle))
                    {
                        // Command 9 restores a minimized window before focusing it.
                        ShowWindow(process.MainWindowHandle, 9);
                    }
                    SetForegroundWindow(process.MainWindowHandle);
                    return;
                }
            }
        }
        catch
        {
        }
    }

    public static AppBuilder BuildAvaloniaApp()
    {
        // Registers embedded JetBrains Mono under the fonts:JetBrainsMono key alongside Inter.
        return AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .ConfigureFonts(fonts => fonts.AddFontCollection(new global::Avalonia.Media.Fonts.EmbeddedFontCollection(
                new System.Uri("fonts:JetBrainsMono"),
                new System.Uri("avares://ObdaZa/Assets/Fonts/JetBrainsMono"))))
            .With(new Win32PlatformOptions { OverlayPopups = true })
            .LogToTrace();
    }
}
