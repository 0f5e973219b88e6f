using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace ObdaZa.Core;

/// <summary>Событие двери посреди вывода: прогресс, пульс или конец.</summary>
public sealed class DoorEvent
{
    public string Kind { get; init; } = "";
    public double Progress { get; init; }
    public string? Pulse { get; init; }
    public string? Outcome { get; init; }
    public int? Failed { get; init; }
    public string? Message { get; init; }
}

/// <summary>Итог операции из файла результата.</summary>
public sealed class RunResult
{
    public string Outcome { get; init; } = "";
    public int Failed { get; init; }
    public string Message { get; init; } = "";
}

/// <summary>
/// The window's side of the product's door. The protocol, written once here:
/// <list type="bullet">
/// <item><c>DOOR manifest</c> prints the manifest as one JSON document (see <see cref="Manifest"/>) and exits 0.</item>
/// <item><c>DOOR run ID --source S --target T --values V --result R --stop P</c> runs an operation. V is a JSON
/// object of the field values (<see cref="Values.ForDoor"/>). The door prints plain lines, and event lines
/// <c>@door {"event":"progress","share":0.4}</c>, <c>@door {"event":"pulse","text":"a / b | c"}</c> and
/// <c>@door {"event":"finished","outcome":"done|partial|stopped|refused|failed","failed":N,"message":"…"}</c>;
/// at the end it writes R as <c>{"outcome":…,"failed":N,"message":…}</c> and exits 0 (done, partial),
/// 130 (stopped), 2 (refused) or 1 (failed). When the file P appears, the operation stops at its next
/// safe point.</item>
/// </list>
/// Output is UTF-8. The files V, R and P live in the window's session folder.
/// </summary>
public static class Door
{
    private const string Mark = "@door ";
    private static string ValuesFile => Path.Combine(Paths.Session, "values.json");
    private static string ResultFile => Path.Combine(Paths.Session, "result.json");
    private static string StopFile => Path.Combine(Paths.Session, "stop");

    /// <summary>Why the door can't be used ("" when it can): no door file, a door that failed, no manifest.</summary>
    public static string Trouble { get; private set; } = "";
    public static bool Ready => Trouble.Length == 0 && File.Exists(Paths.Door);

    /// <summary>Asks the door for its manifest; on failure Trouble says why and null comes back.</summary>
    public static Manifest? Load(int waitMs = 60000)
    {
        Trouble = "";
        if (!File.Exists(Paths.Door)) { Trouble = Lang.F("нет файла двери: {0}", Paths.Door); return null; }
        try
        {
            using var process = Process.Start(Runner.StartInfo(Make(["manifest"])))!;
            var output = process.StandardOutput.ReadToEndAsync();
            var errors = process.StandardError.ReadToEndAsync();
            if (!process.WaitForExit(waitMs))
            {
                process.Kill(true);
                Trouble = Lang.F("дверь не ответила за {0} с", waitMs / 1000);
                return null;
            }
            if (process.ExitCode != 0)
            {
                Trouble = Lang.F("дверь не дала манифест (код {0}): {1}", process.ExitCode, errors.Result.Trim());
                return null;
            }
            return Manifest.Parse(output.Result);
        }
        catch (Exception error)
        {
            Trouble = Lang.F("дверь не дала манифест: {0}", error.Message);
            return null;
        }
    }

    public static List<string> RunArgs(string id, string source, string target) =>
        ["run", id, "--source", source, "--target", target, "--values", ValuesFile, "--result", ResultFile, "--stop", StopFile];

    /// <summary>The run as the journal shows it: the operation, the folders and the values the user changed.</summary>
    public static string RunLine(string id, string source, string target, Dictionary<string, string> changed)
    {
        var line = Lang.F("запуск {0}: {1} → {2}", id, Paths.Short(source), Paths.Short(target));
        return changed.Count == 0 ? line : line + " · " + string.Join(", ", changed.Select(pair => pair.Key + "=" + pair.Value.Replace('\n', '+')));
    }

    /// <summary>Writes the values for the door and clears what a previous run left; false (said in the journal) when it can't.</summary>
    public static bool Prepare(string values)
    {
        try
        {
            File.Delete(ResultFile);
            File.Delete(StopFile);
            File.WriteAllText(ValuesFile, values, new UTF8Encoding(false));
            return true;
        }
        catch (Exception error)
        {
            Journal.Add(Lang.F("[окно] значения для двери не записаны: {0}", error.Message), LogTone.Bad);
            return false;
        }
    }

    /// <summary>The bundled python with the door's script where there is one, else the door itself.</summary>
    public static Launch Make(List<string> args)
    {
        var python = Paths.Python;
        return new Launch
        {
            Exe = python.Length > 0 ? python : Paths.Door,
            Args = python.Length > 0 ? [Paths.DoorScript, .. args] : args,
            Env = { ["PYTHONIOENCODING"] = "utf-8", ["PYTHONUNBUFFERED"] = "1" },
        };
    }

    /// <summary>The event a line carries, or null for a plain line (and for an event line that can't be read).</summary>
    public static DoorEvent? Read(string line)
    {
        if (!line.StartsWith(Mark, StringComparison.Ordinal)) return null;
        try
        {
            var json = JsonDocument.Parse(line[Mark.Length..]).RootElement;
            string? Text(string name) => json.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
            var kind = Text("event") ?? "";
            if (kind is not ("progress" or "pulse" or "finished")) return null;
            return new DoorEvent
            {
                Kind = kind,
                Progress = json.TryGetProperty("share", out var share) && share.ValueKind == JsonValueKind.Number ? share.GetDouble() : 0,
                Pulse = Text("text"),
                Outcome = Text("outcome"),
                Failed = json.TryGetProperty("failed", out var failed) && failed.ValueKind == JsonValueKind.Number ? failed.GetInt32() : null,
                Message = Text("message"),
            };
        }
        catch (Exception) { return null; }
    }

    /// <summary>Asks the running operation to stop by the signal file: "" when written, else why not.</summary>
    public static string AskToStop()
    {
        try { File.WriteAllText(StopFile, DateTime.Now.ToString("s")); return ""; }
        catch (Exception error) { return error.Message; }
    }

    /// <summary>What the door wrote as its result, or null when there is no readable result.</summary>
    public static RunResult? ReadResult()
    {
        try
        {
            var json = JsonDocument.Parse(File.ReadAllText(ResultFile)).RootElement;
            return new RunResult
            {
                Outcome = json.TryGetProperty("outcome", out var outcome) ? outcome.GetString() ?? "" : "",
                Failed = json.TryGetProperty("failed", out var failed) && failed.ValueKind == JsonValueKind.Number ? failed.GetInt32() : 0,
                Message = json.TryGetProperty("message", out var message) ? message.GetString() ?? "" : "",
            };
        }
        catch { return null; }
    }
}
