/*
 * Translates Russian interface text into English or German using config/i18n.json, which is loaded
 * on the first lookup. T tries exact keys first, then patterns built from keys with {n}
 * placeholders, then multiline text line by line, and it can append untranslated Cyrillic text to
 * a file named by an environment variable. F formats a string and remembers its Russian format and
 * arguments so the Russian text can be rebuilt later. Walk and Follow push Translate into Avalonia
 * controls, remembering for each control property the source text and the text last sent, so every
 * later switch starts again from the Russian source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Avalonia;
using Avalonia.Controls;
using Avalonia.LogicalTree;

namespace ObdaZa.Core;

public static class Lang
{
    /// <summary>
    /// The value is always "ru", "en" or "de"; Russian passes text through unchanged.
    /// </summary>
    public static string Code { get; private set; } = "ru";

    public static event Action? Changed;

    public static void Set(string code)
    {
        // Any other code, null included, falls back to "ru", e.g. "fr" becomes "ru".
        Code = code is "en" or "de" ? code : "ru";
        // Raised even when the code did not change.
        Changed?.Invoke();
    }

    /// <summary>
    /// Maps a Russian key with no placeholders to its English and German text.
    /// </summary>
    private static readonly Dictionary<string, (string En, string De)> Exact = new();
    private static readonly List<Template> Templates = new();
    private static bool _loaded;
    private static readonly object LoadGate = new();

    /// <summary>
    /// When the variable is unset, misses are not recorded.
    /// </summary>
    private static readonly string? Misses = Environment.GetEnvironmentVariable("BRITEREL_I18N_MISSES");

    private sealed record Template(Regex Pattern, string En, string De);

    /// <summary>
    /// This runs at most once. The flag is set before the read, so a missing or broken file is
    /// never retried. Entries loaded before an exception are kept. Another thread waits at the
    /// gate until the tables are filled.
    /// </summary>
    private static void Load()
    {
        lock (LoadGate)
        {
            if (_loaded) return;
            _loaded = true;
            try
            {
                var path = Path.Combine(AppContext.BaseDirectory, "config", "i18n.json");
                if (!File.Exists(path)) return;
                using var doc = JsonDocument.Parse(File.ReadAllText(path));
                foreach (var pair in doc.RootElement.EnumerateObject())
                {
                    // A missing "en" falls back to the key itself, and a missing "de" falls back
                    // to the English text.
                    var en = pair.Value.TryGetProperty("en", out var e) ? e.GetString() ?? pair.Name : pair.Name;
                    var de = pair.Value.TryGetProperty("de", out var d) ? d.GetString() ?? en : en;
                    if (Regex.IsMatch(pair.Name, @"\{\d+\}"))
                    {
                        // The key is split at its placeholders and the literal pieces are escaped.
                        // For "Шаг {0}: {1}" the pieces are "Шаг ", ": " and "", which gives ^Шаг\
                        // (.+):\ (.+?)$. Groups are taken in the order the placeholders appear,
                        // whatever their numbers.
                        var parts = Regex.Split(pair.Name, @"\{\d+\}").Select(Regex.Escape).ToArray();
                        var pattern = "^" + parts[0];
                        for (var i = 1; i < parts.Length; i++)
                            pattern += (i == 1 ? "(.+)" : "(.+?)") + parts[i];
                        Templates.Add(new Template(new Regex(pattern + "$", RegexOptions.Singleline), en, de));
                    }
                    else Exact[pair.Name] = (en, de);
                }
                // Longer patterns are tried first, so a template with more literal text wins over
                // a shorter one that also matches.
                Templates.Sort((a, b) => b.Pattern.ToString().Length.CompareTo(a.Pattern.ToString().Length));
            }
            catch { }
        }
    }

    public static string T(string text) => T(text, 0);

    private static string T(string text, int depth)
    {
        // Null and empty text, and every lookup in Russian, return at once; null comes back as "".
        if (string.IsNullOrEmpty(text) || Code == "ru") return text ?? "";
        Load();
        // An exact key wins over any template.
        if (Exact.TryGetValue(text, out var pair)) return Code == "de" ? pair.De : pair.En;
        // Captured values and split lines are translated again, and the depth limit stops this
        // after four levels of nesting.
        if (depth < 4)
        {
            foreach (var item in Templates)
            {
                var match = item.Pattern.Match(text);
                if (!match.Success) continue;
                // Each captured value goes through T as well, so Russian words inside an argument
                // are translated too. Only the first matching template is used, and a format error
                // returns the text unchanged.
                var args = match.Groups.Cast<Group>().Skip(1).Select(g => (object)T(g.Value, depth + 1)).ToArray();
                try { return string.Format(Code == "de" ? item.De : item.En, args); }
                catch { return text; }
            }
            // Многострочный текст (например, подсказка режима с двумя блоками) переводится
            // построчно, а переносы возвращаются на месте.
            if (text.Contains('\n'))
                return string.Join("\n", text.Split('\n').Select(line => T(line, depth + 1)));
        }
        // Промах записывается только для исходной строки и только если в ней есть кириллица.
        if (depth == 0 && Misses != null && text.Any(IsCyrillic))
        {
            // Newlines are written as ⏎ so that each miss takes one line of the file.
            try { File.AppendAllText(Misses, text.Replace("\n", "⏎") + Environment.NewLine); }
            catch { }
        }
        return text;
    }

    /// <summary>
    /// Uses the current language's text and falls back to the other one when it is empty, e.g. in
    /// "en" with an empty en it returns ru. Both empty or null give "".
    /// </summary>
    public static string Pick(string? ru, string? en) => Code == "ru"
        ? (string.IsNullOrEmpty(ru) ? en : ru) ?? ""
        : (string.IsNullOrEmpty(en) ? ru : en) ?? "";

    // Склеенная строка к языку не привязана: при переключении языка её нужно
    // собрать заново из русского шаблона и значений. Держим эталоны.
    private static readonly Dictionary<string, (string Format, object?[] Args)> Made = new();
    /// <summary>
    /// Holds keys in first-insertion order. Past 512 entries the oldest is dropped. Re-adding a
    /// known text updates its arguments but does not move it in the queue.
    /// </summary>
    private static readonly Queue<string> MadeOrder = new();
    private const int MadeLimit = 512;

    /// <summary>
    /// Keyed weakly by control, so entries go away with the control. For each property it stores
    /// the source text and the text last set.
    /// </summary>
    private static readonly ConditionalWeakTable<AvaloniaObject, Dictionary<string, (string Source, string Sent)>> Seen = new();

    public static string F(string format, params object?[] args)
    {
        // In Russian nothing is recorded, because the text on screen is already its own source.
        if (Code == "ru") return string.Format(format, args);
        // The formatted result is the key from which Russian can later rebuild the Russian
        // version.
        var text = string.Format(T(format), args);
        lock (Made)
        {
            if (!Made.ContainsKey(text))
            {
                MadeOrder.Enqueue(text);
                if (MadeOrder.Count > MadeLimit) Made.Remove(MadeOrder.Dequeue());
            }
            Made[text] = (format, args);
        }
        return text;
    }

    private static string? Russian(string text)
    {
        (string Format, object?[] Args) made;
        lock (Made) if (!Made.TryGetValue(text, out made)) return null;
        try { return string.Format(made.Format, made.Args); }
        catch { return null; }
    }

    private static string? Translate(AvaloniaObject owner, string property, string current)
    {
        var seen = Seen.GetOrCreateValue(owner);
        // If the property still shows what was last sent, the stored source is used. Otherwise
        // someone else set it, and the current text becomes the new source. Example: "Готово" is
        // sent as "Done"; the next pass sees "Done", takes "Готово" and translates it for the new
        // language.
        var state = seen.TryGetValue(property, out var prior) && prior.Sent == current ? prior.Source : current;
        // Text produced by F is swapped for its Russian rebuild, so it can be translated in the
        // current language.
        if (Russian(state) is string rebuilt) state = rebuilt;
        // Строку без кириллицы, которую ещё не переводили, не трогаем.
        if (!seen.ContainsKey(property) && !state.Any(IsCyrillic)) return null;
        var target = T(state);
        // Recorded even when the text does not change, so later passes track this property; in
        // Russian, T returns the source, which restores the Russian text.
        seen[property] = (state, target);
        return target;
    }

    // Русские буквы А–я, а также Ё и ё.
    private static bool IsCyrillic(char ch) => ch is >= '\u0410' and <= '\u044f' or '\u0401' or '\u0451';

    /// <summary>
    /// Setting Text here raises the event again. That time Translate sees the sent text, takes the
    /// source, gets the same result, and the inequality check stops the loop.
    /// </summary>
    public static void Follow(TextBlock block) => block.PropertyChanged += (_, e) =>
    {
        if (e.Property != TextBlock.TextProperty || block.Text is not { } text) return;
        if (Translate(block, "Text", text) is { } next && next != text) block.Text = next;
    };

    /// <summary>
    /// Items of a ComboBox and anything inside them are skipped. Text, a string Header and string
    /// Content are tried in that order, and only the first case that applies runs. Placeholders and
    /// string tooltips are handled for every control; non-string tips are left alone.
    /// </summary>
    public static void Walk(ILogical root)
    {
        foreach (var item in root.GetSelfAndLogicalDescendants())
        {
            if (item is not Control control) continue;
            if (control.FindLogicalAncestorOfType<ComboBoxItem>() is not null || control is ComboBoxItem)
                continue;
            switch (control)
            {
                case TextBlock block when block.Text is { } text && Translate(block, "Text", text) is { } next && next != text:
                    block.Text = next;
                    break;
                case MenuItem menu when menu.Header is string header && Translate(menu, "Header", header) is { } next && next != header:
                    menu.Header = next;
                    break;
                case ContentControl head when head.Content is string text && Translate(head, "Content", text) is { } next && next != text:
                    head.Content = next;
                    break;
            }
            if (control is TextBox { PlaceholderText: { } placeholder } input
                && Translate(input, "Placeholder", placeholder) is { } hint && hint != placeholder)
                input.PlaceholderText = hint;
            if (control is ComboBox { PlaceholderText: { } prompt } combo
                && Translate(combo, "Placeholder", prompt) is { } promptText && promptText != prompt)
                combo.PlaceholderText = promptText;
            if (Avalonia.Controls.ToolTip.GetTip(control) is string tip
                && Translate(control, "Tip", tip) is { } tipText && tipText != tip)
                Avalonia.Controls.ToolTip.SetTip(control, tipText);
        }
    }
}
