/*
 * Collects log lines for the panel and a daily file. AddMany translates each line through Lang.T,
 * picks a tone (the one passed in, or the one Tone detects), appends the batch to a file under
 * Paths.Logs, and then raises Lines with the rendered lines. Show and List only raise the event:
 * they neither translate nor write to the file. ToneKey turns a tone into the resource key name
 * the panel looks up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ObdaZa.Core;

public static class Journal
{
    /// <summary>
    /// Subscribers get each batch as one list. With no subscriber, AddMany still writes the file.
    /// </summary>
    public static event Action<IReadOnlyList<LogLine>>? Lines;
    /// <summary>
    /// The name is rebuilt from the current local date on every access, so a batch added after
    /// midnight goes to the next day's file.
    /// </summary>
    private static string LogFile => Path.Combine(Paths.Logs,
        $"gui-{DateTime.Now:yyyyMMdd}.log");

    public static void Add(string line) => AddMany([line]);
    public static void Add(string line, LogTone tone) => AddMany([line], tone);

    /// <summary>
    /// Each line is translated before it is shown or written, so the file holds the interface
    /// language of that moment. One timestamp covers the whole batch. A tone that is passed in
    /// overrides per-line detection for every line.
    /// </summary>
    public static void AddMany(IReadOnlyList<string> lines, LogTone? tone = null)
    {
        // An empty batch neither writes nor raises the event.
        if (lines.Count == 0) return;
        var shown = new List<LogLine>(lines.Count);
        var written = new StringBuilder();
        var stamp = DateTime.Now.ToString("HH:mm:ss");
        foreach (var line in lines)
        {
            var text = Lang.T(line);
            // Detection runs on the translated text, which is why the patterns below carry both
            // Russian and English phrases.
            shown.Add(new LogLine(text, tone ?? Tone(text)));
            written.Append(stamp).Append("  ").AppendLine(text);
        }
        // A failed write, such as a missing folder or a locked file, is swallowed, and the lines
        // are still raised to the panel afterwards.
        try { File.AppendAllText(LogFile, written.ToString(), Encoding.UTF8); }
        catch { }
        Lines?.Invoke(shown);
    }

    public static void Show(IReadOnlyList<string> lines)
    {
        if (lines.Count == 0) return;
        // Lines are shown as given: untranslated, unlogged, with the Plain tone and in bold.
        Lines?.Invoke(lines.Select(line => new LogLine(line, LogTone.Plain, Bold: true)).ToList());
    }

    public static void List(IReadOnlyList<string> lines)
    {
        if (lines.Count == 0) return;
        // Only the first line gets the Head tone and the rest are Plain, for example a title
        // followed by its items.
        Lines?.Invoke(lines.Select((line, index) =>
                new LogLine(line, index == 0 ? LogTone.Head : LogTone.Plain))
            .ToList());
    }

    /// <summary>
    /// Header patterns need ": " before the status word and " · " or the end of the line after it.
    /// HeadWarn also accepts ":" or " - ". A status word elsewhere in the header does not count.
    /// </summary>
    private static readonly Regex HeadGood = new(@": (готово|done)( · |$)", RegexOptions.Compiled);
    private static readonly Regex HeadWarn = new(@": (остановлено|stopped|готово не полностью|done in part)( · |:| - |$)", RegexOptions.Compiled);
    private static readonly Regex HeadBad = new(@": (ошибка|failed|отказ до начала|rejected before the start|не запустилось|did not start)( · |$)", RegexOptions.Compiled);
    private static readonly Regex Bad = new(@"не запустилось|did not start|нет файла|no such file", RegexOptions.Compiled);
    private static readonly Regex Warn = new(@"остановлено|stopped by", RegexOptions.Compiled);
    private static readonly Regex Muted = new(@"^\[dev\]|^(программа|дверь|program|door)\s*:", RegexOptions.Compiled);

    public static LogTone Tone(string line)
    {
        // Trailing whitespace is trimmed before matching, and a blank line is Plain.
        var text = line.TrimEnd();
        if (text.Trim().Length == 0) return LogTone.Plain;
        // Headers are checked Warn, then Good, then Bad. A header with none of these statuses is
        // Head, e.g. "===== build: done" is Good and "===== build" is Head.
        if (text.StartsWith("====="))
        {
            if (HeadWarn.IsMatch(text)) return LogTone.Warn;
            if (HeadGood.IsMatch(text)) return LogTone.Good;
            if (HeadBad.IsMatch(text)) return LogTone.Bad;
            return LogTone.Head;
        }
        // Plain lines are checked Bad, then Warn, then Muted, so a "[dev]" line that mentions "no
        // such file" comes out Bad.
        if (Bad.IsMatch(text)) return LogTone.Bad;
        if (Warn.IsMatch(text)) return LogTone.Warn;
        if (Muted.IsMatch(text)) return LogTone.Muted;
        if (text.StartsWith("[окно]") || text.StartsWith("[window]")) return LogTone.Muted;
        return LogTone.Plain;
    }

    /// <summary>
    /// Plain and any value not listed map to "LogPlain".
    /// </summary>
    public static string ToneKey(LogTone tone) => tone switch
    {
        LogTone.Muted => "LogMuted",
        LogTone.Head => "LogHead",
        LogTone.Good => "LogGood",
        LogTone.Warn => "LogWarn",
        LogTone.Bad => "LogBad",
        _ => "LogPlain",
    };
}

/// <summary>Тон строки журнала: по нему панель выбирает цвет.</summary>
public enum LogTone { Plain, Muted, Head, Good, Warn, Bad }

/// <summary>Одна строка журнала, как её показывает панель.</summary>
public sealed record LogLine(string Text, LogTone Tone, bool Bold = false);
