using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Avalonia.Threading;

namespace ObdaZa.Core;

/// <summary>
/// Runs one door process at a time: its stdout and stderr are read as UTF-8 lines and handed on in
/// batches. Every event arrives on the UI thread; Finished comes after the last batch.
/// </summary>
public sealed class Runner
{
    private readonly object _gate = new();
    private List<string> _pending = new();
    private Process? _process;
    private int _open;

    public event Action<IReadOnlyList<string>>? Output;
    public event Action<bool>? RunningChanged;
    public event Action<int>? Finished;

    public bool Running => _process is not null;

    /// <summary>
    /// Starts the launch; false when another run is on, or when the program won't start: then the
    /// reason goes to the journal and Finished comes with -1.
    /// </summary>
    public bool Start(Launch launch)
    {
        if (Running) return false;
        var process = new Process { StartInfo = StartInfo(launch), EnableRaisingEvents = true };
        process.OutputDataReceived += (_, e) => Take(process, e.Data);
        process.ErrorDataReceived += (_, e) => Take(process, e.Data);
        process.Exited += (_, _) => Take(process, null);
        _open = 3;
        try { process.Start(); }
        catch (Exception error)
        {
            Journal.Add(Lang.F("[окно] не запустилось {0}: {1}", launch.Exe, error.Message), LogTone.Bad);
            process.Dispose();
            Finished?.Invoke(-1);
            return false;
        }
        _process = process;
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        RunningChanged?.Invoke(true);
        return true;
    }

    /// <summary>The launch with both outputs read as UTF-8, in the product root, without a console window.</summary>
    internal static ProcessStartInfo StartInfo(Launch launch)
    {
        var start = new ProcessStartInfo(launch.Exe)
        {
            RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false, CreateNoWindow = true,
            StandardOutputEncoding = Encoding.UTF8, StandardErrorEncoding = Encoding.UTF8, WorkingDirectory = Paths.Root,
        };
        launch.Args.ForEach(start.ArgumentList.Add);
        foreach (var (key, value) in launch.Env) start.Environment[key] = value;
        return start;
    }

    // A null closes one of the two streams or tells the exit; after all three the run has ended.
    private void Take(Process process, string? line)
    {
        bool first, last = false;
        lock (_gate)
        {
            if (line is not null) _pending.Add(line);
            else last = --_open == 0;
            first = _pending.Count == 1 && line is not null;
        }
        // Lines that arrive while a batch waits for the UI thread join that batch.
        if (first) Dispatcher.UIThread.Post(Flush, DispatcherPriority.Background);
        if (last) Dispatcher.UIThread.Post(() => End(process), DispatcherPriority.Background);
    }

    private void Flush()
    {
        List<string> batch;
        lock (_gate) { batch = _pending; _pending = new(); }
        if (batch.Count > 0) Output?.Invoke(batch);
    }

    private void End(Process process)
    {
        Flush();
        process.WaitForExit();
        var code = process.ExitCode;
        process.Dispose();
        _process = null;
        RunningChanged?.Invoke(false);
        Finished?.Invoke(code);
    }

    /// <summary>Ends the whole process tree at once.</summary>
    public void Kill()
    {
        try { _process?.Kill(true); } catch { }
    }

    /// <summary>Waits up to the given milliseconds; true when the process has ended.</summary>
    public bool WaitForExit(int milliseconds)
    {
        try { return _process?.WaitForExit(milliseconds) ?? true; } catch { return true; }
    }
}
