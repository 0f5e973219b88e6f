using System;
using System.IO;
using System.Threading.Tasks;
using Avalonia.Threading;

namespace ObdaZa.Core;

/// <summary>Падение окна не теряется: необработанное исключение пишется в файл в папке логов.</summary>
public static class CrashGuard
{
    /// <summary>From the first line of Main: exceptions of any thread, and faulted tasks nobody awaited.</summary>
    public static void Early()
    {
        AppDomain.CurrentDomain.UnhandledException += (_, e) => Write(e.ExceptionObject as Exception);
        TaskScheduler.UnobservedTaskException += (_, e) => Write(e.Exception);
    }

    /// <summary>Once the UI thread runs: its exceptions are written, then the program ends as it would.</summary>
    public static void Install() => Dispatcher.UIThread.UnhandledException += (_, e) => Write(e.Exception);

    /// <summary>Writes the exception to gui-crash-*.log under the logs folder and returns the file, or "" when it could not.</summary>
    public static string Write(Exception? error)
    {
        try
        {
            var file = Path.Combine(Paths.Logs, $"gui-crash-{DateTime.Now:yyyyMMdd-HHmmss-fff}.log");
            File.WriteAllText(file, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss}  {error}{Environment.NewLine}");
            return file;
        }
        catch { return ""; }
    }
}
