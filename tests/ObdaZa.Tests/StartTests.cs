/*
 * End-to-end tests that start the built program with dotnet in a separate process. They check its
 * exit code and the JSON report it writes for --self-check. Start redirects both streams and
 * drains them asynchronously, so the child never blocks on a full pipe. Run adds a time limit that
 * kills the process tree and fails the test. Roots come from Stand.Root, holding either the door
 * from stubs/ or a one-tab manifest from OneTab.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using ObdaZa.Core;
using Xunit;

namespace ObdaZa.Tests;

/// <summary>The real program, started with dotnet as a user would (needs an X display: run under xvfb-run -a).</summary>
public class StartTests
{
    private static readonly string Dll = Path.Combine(AppContext.BaseDirectory, "ObdaZa.dll");

    private static Process Start(string? folder, params string[] args)
    {
        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        if (folder != null) info.WorkingDirectory = folder;
        info.ArgumentList.Add(Dll);
        foreach (var arg in args) info.ArgumentList.Add(arg);
        var process = Process.Start(info)!;
        process.OutputDataReceived += (_, _) => { };
        process.ErrorDataReceived += (_, _) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        return process;
    }

    /// <summary>Runs the program to its end and gives its exit code; a run that hangs is killed and fails.</summary>
    private static int Run(double seconds, string? folder, params string[] args)
    {
        using var process = Start(folder, args);
        if (!process.WaitForExit(TimeSpan.FromSeconds(seconds)))
        {
            // Kill(true) takes child processes too, so a hung run leaves nothing behind.
            process.Kill(true);
            Assert.Fail($"hung for {seconds} s: {string.Join(' ', args)}");
        }
        // The wait without a limit lets the asynchronous readers reach the end of output before
        // ExitCode is read.
        process.WaitForExit();
        return process.ExitCode;
    }

    private static int Run(params string[] args) => Run(90, null, args);

    private static JsonNode Report(string file) => JsonNode.Parse(File.ReadAllText(file))!;

    private static string[] Strings(JsonNode? list) => list!.AsArray().Select(item => (string)item!).ToArray();

    /// <summary>
    /// A manifest with one tab that does not run, holding a single runnable op whose field f has
    /// the given kind.
    /// </summary>
    private static string OneTab(string tab, string kind = "text") =>
        $$"""{"nodes":[{"id":"{{tab}}","title":"T","runs":false,"children":[{"id":"op","title":"Op","runs":true,"fields":[{"id":"f","kind":"{{kind}}","default":1}]}]}]}""";

    [Fact]
    public void Self_check_on_the_stand_in_door_passes_and_writes_its_report()
    {
        var root = Stand.Root();
        var file = Path.Combine(Stand.Temp(), "sub", "check.json");
        // The report goes into a folder that does not exist yet, which the program must create.
        Assert.Equal(0, Run("--root", root, "--self-check=" + file));
        var report = Report(file);
        Assert.True((bool)report["ok"]!, report.ToJsonString());
        Assert.Equal(new[] { "files", "pack", "checks" }, Strings(report["tabs"]));
        // The door from stubs/ offers three tabs and nine operations in all.
        Assert.Equal(9, (int)report["operations"]!);

        // Without a path the report goes to logs/gui-self-check.json beside the binaries; it is
        // deleted first, so the check sees a new one.
        var standard = Path.Combine(AppContext.BaseDirectory, "logs", "gui-self-check.json");
        File.Delete(standard);
        Assert.Equal(0, Run("--root", root, "--self-check"));
        Assert.True(File.Exists(standard), standard);
        Assert.True((bool)Report(standard)["ok"]!);
    }

    [Fact]
    public void Self_check_fails_and_names_a_field_of_an_unknown_kind()
    {
        // slider is a kind the window cannot build, so the report lists op.f as unbuilt and names
        // the kind.
        var root = Stand.Root(OneTab("t", "slider"));
        var file = Path.Combine(root, "check.json");
        Assert.NotEqual(0, Run("--root", root, "--self-check=" + file));
        var report = Report(file);
        Assert.False((bool)report["ok"]!);
        Assert.Contains("op.f", Strings(report["unbuilt"]));
        Assert.Equal(new[] { "f: slider" }, Strings(report["unknown_kinds"]));
    }

    [Fact]
    public void Every_root_spelling_picks_its_folder()
    {
        // Both -Root value and --root=value must select the root; a different tab id in each
        // proves which manifest was read.
        foreach (var (tab, spell) in new (string, Func<string, string[]>)[]
        {
            ("spaced", dir => ["-Root", dir]),
            ("equals", dir => ["--root=" + dir]),
        })
        {
            var root = Stand.Root(OneTab(tab));
            var file = Path.Combine(root, "check.json");
            Assert.Equal(0, Run([.. spell(root), "--self-check=" + file]));
            Assert.Equal(new[] { tab }, Strings(Report(file)["tabs"]));
        }
    }

    [Fact]
    public void A_second_start_on_the_same_root_exits_at_once_and_leaves_the_first_open()
    {
        var root = Stand.Root();
        using var first = Start(null, "--root", root);
        try
        {
            // Three seconds without exiting shows the first window is up.
            Assert.False(first.WaitForExit(3000), $"the first window ended by itself with {(first.HasExited ? first.ExitCode : 0)}");
            // A trailing slash, and a relative --root= from the parent folder, name the same root;
            // each second start exits with 0.
            Assert.Equal(0, Run(15, null, "--root", root + "/"));
            Assert.Equal(0, Run(15, Path.GetDirectoryName(root), "--root=" + Path.GetFileName(root)));
            Assert.False(first.HasExited, "the second start closed the first");
        }
        finally
        {
            if (!first.HasExited) first.Kill(true);
            Assert.True(first.WaitForExit(15000), "the first window outlived its kill");
        }
    }

    [Fact]
    public void A_crash_is_written_to_the_logs_folder()
    {
        var message = "boom-" + Guid.NewGuid().ToString("N");
        // CrashGuard.Write returns the file it wrote, which must lie directly in the logs folder.
        var file = CrashGuard.Write(new InvalidOperationException(message));
        Assert.NotEqual("", file);
        Assert.Equal(Paths.Logs, Path.GetDirectoryName(file));
        Assert.Contains(message, File.ReadAllText(file));
    }
}
