/*
 * Test support shared by every test class. It hosts the real App on Avalonia's headless platform,
 * builds throwaway product roots and points Paths at them, opens the main window, finds and
 * presses controls, and waits for conditions while pumping the UI thread. Parallel tests are off
 * for the whole assembly because Paths, Lang and the theme are process-wide.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using ObdaZa;
using ObdaZa.Core;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(ObdaZa.Tests.Stand))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObdaZa.Tests;

/// <summary>The real App in the headless platform, and the stand-in door copied to a fresh product root.</summary>
public static class Stand
{
    /// <summary>
    /// With UseHeadlessDrawing off the headless platform draws through Skia, and the JetBrains Mono
    /// fonts are registered under fonts: from the app's assets.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
        .UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false })
        .WithInterFont()
        .ConfigureFonts(fonts => fonts.AddFontCollection(new Avalonia.Media.Fonts.EmbeddedFontCollection(
            new Uri("fonts:JetBrainsMono"), new Uri("avares://ObdaZa/Assets/Fonts/JetBrainsMono"))));

    public static string Repo { get; } = FindRepo();

    private static string FindRepo()
    {
        // Walks up from the test binaries to the first folder holding stubs/ with the door file,
        // and throws if none does.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, "stubs", Paths.DoorName))) return dir.FullName;
        throw new InvalidOperationException("no stubs/ above the tests");
    }

    public static string Temp(string name = "obdaza")
    {
        // Eight hex digits of a new GUID keep each folder name unique.
        var dir = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N")[..8]);
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>A product root holding a copy of the stand-in door (or a door that prints the given manifest), in use.</summary>
    public static string Root(string? manifest = null)
    {
        var root = Temp();
        // Without a manifest the root gets copies of the door and cli.py from stubs/; with one,
        // the door is a shell script that prints the manifest.json beside it.
        if (manifest == null)
        {
            Directory.CreateDirectory(Path.Combine(root, "system_core"));
            File.Copy(Path.Combine(Repo, "stubs", "system_core", "cli.py"), Path.Combine(root, "system_core", "cli.py"));
            File.Copy(Path.Combine(Repo, "stubs", Paths.DoorName), Path.Combine(root, Paths.DoorName));
        }
        else
        {
            File.WriteAllText(Path.Combine(root, "manifest.json"), manifest);
            File.WriteAllText(Path.Combine(root, Paths.DoorName), "#!/bin/sh\ncat \"$(dirname \"$0\")/manifest.json\"\n");
        }
        if (File.Exists(Path.Combine(root, Paths.DoorName)))
            File.SetUnixFileMode(Path.Combine(root, Paths.DoorName), (UnixFileMode)0b111_101_101);
        Paths.Use(root);
        // The window keeps its history beside itself: each product root starts with none.
        File.Delete(Path.Combine(Paths.Config, "gui-history.json"));
        return root;
    }

    public static MainWindow Open(Settings? settings = null)
    {
        var window = new MainWindow(settings ?? new Settings());
        window.Show();
        // Running pending jobs lets the window finish opening before the test looks at it.
        Dispatcher.UIThread.RunJobs();
        return window;
    }

    public static T Named<T>(this Window window, string name) where T : Control => window.FindControl<T>(name)!;

    /// <summary>
    /// Throws if no control carries the automation id.
    /// </summary>
    public static T ById<T>(this Window window, string id) where T : Control =>
        window.GetLogicalDescendants().OfType<T>().First(control => AutomationProperties.GetAutomationId(control) == id);

    public static void Press(this Control control)
    {
        // Menu items and buttons raise different click events; the jobs run afterwards so handlers
        // finish before the test goes on.
        control.RaiseEvent(new RoutedEventArgs(control is MenuItem ? MenuItem.ClickEvent : Button.ClickEvent));
        Dispatcher.UIThread.RunJobs();
    }

    public static string Log(this Window window) =>
        string.Join("\n", window.Named<StackPanel>("LogPages").Children.OfType<TextBlock>().Select(block => block.Text));

    public static string Status(this Window window) => window.Named<TextBlock>("StatusText").Text ?? "";

    /// <summary>Lets the UI thread work until the condition holds; fails after the time.</summary>
    public static async Task Until(Func<bool> condition, double seconds = 30, Func<string>? seen = null)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            // seen, when given, adds context such as the log to the failure message.
            Assert.True(DateTime.Now < end, "timed out waiting: " + seen?.Invoke());
            await Task.Delay(30);
            Dispatcher.UIThread.RunJobs();
        }
    }
}
