/*
 * Keeps two lists of recently used paths, "sources" and "targets", in one JSON file. Every public
 * call reads the whole file again, and every change writes it back, so no list is cached between
 * calls. Load turns raw items into entries through Coerce, then Normalize merges, sorts and trims
 * them. If the file cannot be read, Load returns null; if it cannot be parsed, the file is renamed
 * aside and empty lists are used instead. Every method that changes data returns without saving
 * when Load gives null, so a file that could not be read or moved aside is never overwritten.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ObdaZa.Core;

/// <summary>Одна запись с листа: путь, сколько раз и когда им пользовались, закреплён или нет.</summary>
public sealed class HistoryEntry
{
    public string Path { get; set; } = "";
    public int Count { get; set; } = 1;
    /// <summary>
    /// The timestamp format written by Now sorts in time order as plain text, which is why this
    /// value is compared with ordinal string comparison.
    /// </summary>
    public string LastUsed { get; set; } = "";
    public bool Pinned { get; set; }
}

/// <summary>История источников и результатов — у обоих одна и та же история формы, которой пользуются обе ее папки.</summary>
public sealed class PathHistory
{
    /// <summary>
    /// This is the maximum per list, and Normalize applies it on every load and change. Pinned
    /// entries sort first, so unpinned entries are the first to fall off a full list.
    /// </summary>
    public const int Limit = 100;
    private readonly string _file;

    public PathHistory(string file) => _file = file;
    public static string Key(bool source) => source ? "sources" : "targets";

    /// <summary>
    /// Both keys always exist, so callers can index data["sources"] and data["targets"] without
    /// checking. Each call builds new lists.
    /// </summary>
    private static Dictionary<string, List<HistoryEntry>> Empty() =>
        new() { ["sources"] = new(), ["targets"] = new() };

    /// <returns>Пустая история, если файла нет или испорченный файл отложен; null, если файл не прочитался или испорченный файл не удалось отложить.</returns>
    private Dictionary<string, List<HistoryEntry>>? Load()
    {
        var data = Empty();
        string text;
        try
        {
            // A missing file is an ordinary empty history and is not treated as an error.
            if (!File.Exists(_file)) return data;
            text = File.ReadAllText(_file);
        }
        catch { return null; }    // диск не дал прочитать — это не порча истории, и ее сейчас не отнесешь в сторону

        try
        {
            var node = JsonNode.Parse(text);
            // A top-level array is the older layout: every item becomes a source, and the targets
            // list stays empty.
            if (node is JsonArray legacy)
            {
                data["sources"] = Normalize(legacy);
                return data;
            }
            if (node is not JsonObject wrapped) throw new JsonException("neither a list nor a table");
            // The singular keys are used only when the plural key is absent. A missing or
            // non-array value ends up as an empty list.
            data["sources"] = Normalize(wrapped["sources"] ?? wrapped["source"]);
            data["targets"] = Normalize(wrapped["targets"] ?? wrapped["target"]);
            return data;
        }
        catch (Exception error)
        {
            // The suffix carries the time down to the second, so each broken file gets its own
            // name.
            var moved = $"{_file}.broken-{DateTime.Now:yyyyMMdd-HHmmss}";
            try { File.Move(_file, moved); }
            catch { return null; }    // не отогнали в сторонку — тогда точно ничего не трогать и не затирать

            Journal.Add(Lang.F("[окно] {0} испорчен ({1}); отложен как {2}, история начата с чистого",
                Path.GetFileName(_file), error.Message, Path.GetFileName(moved)));
            // This returns fresh lists instead of data, because data may already hold sources from
            // the failed parse.
            return Empty();
        }
    }

    private void Save(Dictionary<string, List<HistoryEntry>> data)
    {
        var root = new JsonObject();
        foreach (var key in new[] { "sources", "targets" })
        {
            var array = new JsonArray();
            foreach (var entry in data[key])
                array.Add(new JsonObject
                {
                    ["path"] = entry.Path,
                    ["count"] = entry.Count,
                    ["last_used"] = entry.LastUsed,
                    ["pinned"] = entry.Pinned,
                });
            root[key] = array;
        }
        var options = new JsonSerializerOptions
        {
            WriteIndented = true,
            IndentSize = 2,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,    // это пути файлов, не разметка
        };
        var text = root.ToJsonString(options);
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_file)!);
            // The text goes to a .tmp file first and is then moved over the real file. If the
            // write fails, the previous history stays in place.
            var tmp = _file + ".tmp";
            // UTF8Encoding(false) writes the file without a byte-order mark.
            File.WriteAllText(tmp, text, new System.Text.UTF8Encoding(false));
            File.Move(tmp, _file, true);
        }
        catch (Exception error) { Journal.Add(Lang.F("[окно] не сохранилось {0}: {1}", Path.GetFileName(_file), error.Message)); }
    }

    private static HistoryEntry? Coerce(JsonNode? item)
    {
        // A bare string item is the older layout. It becomes an entry with count 1, an empty
        // LastUsed and no pin, while blank strings are dropped.
        if (item is JsonValue value && value.TryGetValue<string>(out var raw))
            return raw.Trim().Length > 0 ? new HistoryEntry { Path = raw.Trim() } : null;
        if (item is not JsonObject obj) return null;
        var path = (obj["path"]?.ToString() ?? "").Trim();
        if (path.Length == 0) return null;
        var count = 1;
        // Any count that cannot be parsed or is below 1 becomes 1. For example, "0", "abc" and
        // "2.5" all give 1.
        try { count = Math.Max(1, int.Parse(obj["count"]?.ToString() ?? "1")); } catch { }
        // JSON true prints as "true", so it counts as pinned, and so do several text spellings in
        // any case. Every other value means not pinned.
        var pinned = (obj["pinned"]?.ToString() ?? "").Trim().ToLowerInvariant()
            is "true" or "1" or "yes" or "on" or "pinned";
        return new HistoryEntry { Path = path, Count = count, LastUsed = (obj["last_used"]?.ToString() ?? "").Trim(), Pinned = pinned };
    }

    private static List<HistoryEntry> Normalize(JsonNode? entries)
    {
        var loaded = new List<HistoryEntry>();
        if (entries is JsonArray array)
            foreach (var node in array)
                if (Coerce(node) is { } entry) loaded.Add(entry);
        return Normalize(loaded);
    }

    private static List<HistoryEntry> Normalize(IEnumerable<HistoryEntry> entries)
    {
        // Paths that differ only by letter case merge into one entry. The order list remembers the
        // first-seen position, so ties keep their file order.
        var merged = new Dictionary<string, HistoryEntry>(StringComparer.OrdinalIgnoreCase);
        var order = new List<string>();
        foreach (var entry in entries)
        {
            if (!merged.TryGetValue(entry.Path, out var current))
            {
                merged[entry.Path] = entry;
                order.Add(entry.Path);
                continue;
            }
            // Counts add up and a pin from either copy survives. For example, copies with counts 2
            // and 3 become one entry with count 5.
            current.Count += entry.Count;
            current.Pinned = current.Pinned || entry.Pinned;
            // The spelling is taken from whichever copy has the later or equal LastUsed. This
            // check has to run before LastUsed is overwritten on the next line.
            if (string.CompareOrdinal(entry.LastUsed, current.LastUsed) >= 0) current.Path = entry.Path;
            current.LastUsed = string.CompareOrdinal(entry.LastUsed, current.LastUsed) > 0 ? entry.LastUsed : current.LastUsed;
        }
        // Entries sort by pinned first, then by higher count, then by later LastUsed. LINQ
        // ordering is stable, so full ties stay in first-seen order, and anything past Limit is
        // dropped.
        return order.Select(path => merged[path])
            .OrderByDescending(entry => entry.Pinned)
            .ThenByDescending(entry => entry.Count)
            .ThenByDescending(entry => entry.LastUsed, StringComparer.Ordinal)
            .Take(Limit).ToList();
    }

    private static string Now => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
    private static string Clean(string? path) => (path ?? "").Trim();

    /// <summary>
    /// If the file cannot be read, this returns an empty list instead of null. The list is rebuilt
    /// on each call, so editing it changes nothing on disk.
    /// </summary>
    public List<HistoryEntry> Entries(bool source) => (Load() ?? Empty())[Key(source)];
    public bool IsPinned(bool source, string path)
    {
        var wanted = Clean(path);
        return Entries(source).Any(entry => entry.Pinned && string.Equals(entry.Path, wanted, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Puts the given path into each list that is empty, and saves when that happened or when the
    /// file did not exist yet.
    /// </summary>
    public void EnsureInitial(string input, string output)
    {
        var data = Load();
        if (data is null) return;    // история не прочиталась — не затираем ничем
        var touched = !File.Exists(_file);
        if (data["sources"].Count == 0) { data["sources"].Add(new HistoryEntry { Path = input }); touched = true; }
        if (data["targets"].Count == 0) { data["targets"].Add(new HistoryEntry { Path = output }); touched = true; }
        if (touched) Save(data);
    }

    public void Remember(bool source, string path)
    {
        path = Clean(path);
        if (path.Length == 0) return;
        var data = Load();
        if (data is null) return;    // испорчен и так и не был отнесен в сторонку — не затираем ничем
        var key = Key(source);
        var entries = data[key];
        // The match ignores case. An existing entry takes the newly typed spelling, gains one use
        // and gets the current time.
        var current = entries.FirstOrDefault(entry => string.Equals(entry.Path, path, StringComparison.OrdinalIgnoreCase));
        if (current is not null)
        {
            current.Path = path;
            current.Count++;
            current.LastUsed = Now;
        }
        else entries.Add(new HistoryEntry { Path = path, LastUsed = Now });
        // Normalizing again re-sorts the list. On a full list, a new entry with count 1 can drop
        // straight off if every other entry is pinned or used more often.
        data[key] = Normalize(entries);
        Save(data);
    }

    /// <summary>
    /// An unknown path is added with count 1 and the requested pin state. Unpinning keeps the entry
    /// in the list and refreshes its LastUsed.
    /// </summary>
    public void SetPinned(bool source, string path, bool pinned)
    {
        path = Clean(path);
        if (path.Length == 0) return;
        var data = Load();
        if (data is null) return;    // испорчен и так и не был отнесен в сторонку — не затираем ничем
        var key = Key(source);
        var entries = data[key];
        var current = entries.FirstOrDefault(entry => string.Equals(entry.Path, path, StringComparison.OrdinalIgnoreCase));
        if (current is not null)
        {
            current.Path = path;
            current.Pinned = pinned;
            current.LastUsed = Now;
        }
        else entries.Add(new HistoryEntry { Path = path, LastUsed = Now, Pinned = pinned });
        data[key] = Normalize(entries);
        Save(data);
    }

    public void Forget(bool source, string path)
    {
        path = Clean(path);
        var data = Load();
        if (data is null) return;    // испорчен и так и не был отнесен в сторонку — не затираем ничем
        // The removal ignores case. With an empty path nothing matches, because stored entries
        // always have a non-blank path, but the file is still rewritten.
        data[Key(source)] = Normalize(data[Key(source)].Where(entry => !string.Equals(entry.Path, path, StringComparison.OrdinalIgnoreCase)));
        Save(data);
    }

    /// <summary>
    /// Keeps only pinned entries in both lists and returns how many remain in total. It also
    /// returns 0 when the file could not be read.
    /// </summary>
    public int ClearKeepPins()
    {
        var data = Load();
        if (data is null) return 0;    // испорчен и так и не был отнесен в сторонку — не затираем ничем
        var kept = 0;
        foreach (var key in new[] { "sources", "targets" })
        {
            data[key] = Normalize(data[key].Where(entry => entry.Pinned));
            kept += data[key].Count;
        }
        Save(data);
        return kept;
    }
}
