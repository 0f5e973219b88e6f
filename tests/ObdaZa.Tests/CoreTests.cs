/*
 * Unit tests for the core helpers, each group driving one type through its public calls: the
 * two-list path history and its JSON file, manifest parsing and card layout, translation and
 * fallback, journal tones and the daily log, path normalising, field values sent to the door, door
 * event lines and exchange files, the folder cleaner's guards, and the process runner. Tests that
 * need a product root get a fresh one from Stand.Root, which also points Paths at it, so no test
 * sees another's files. Lang is process-wide, so tests that switch language restore Russian in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Avalonia.Headless.XUnit;
using ObdaZa.Core;
using Xunit;

namespace ObdaZa.Tests;

public class CoreTests
{
    // ---------- PathHistory ----------

    private static PathHistory History(out string file, string? text = null)
    {
        // The history file sits in a fresh temporary folder, so every test starts without one;
        // given text is written first to act as an existing file in any format.
        file = Path.Combine(Stand.Temp(), "config", "gui-history.json");
        if (text != null) { Directory.CreateDirectory(Path.GetDirectoryName(file)!); File.WriteAllText(file, text); }
        return new PathHistory(file);
    }

    /// <summary>
    /// Reduces one list to its paths in display order, which is what most assertions compare.
    /// </summary>
    private static string[] PathsOf(PathHistory history, bool source) => history.Entries(source).Select(e => e.Path).ToArray();

    [Fact]
    public void Remember_counts_uses_case_insensitively_and_saves_under_the_list_key()
    {
        var history = History(out var file);
        history.Remember(true, "/data/In");
        // Spaces are trimmed and case is ignored, so this is a second use of the first path; the
        // test expects the later spelling /data/in kept with count 2.
        history.Remember(true, " /data/in ");
        // A blank path adds nothing.
        history.Remember(true, "   ");
        history.Remember(false, "/out");
        var entry = Assert.Single(history.Entries(true));
        Assert.Equal(("/data/in", 2), (entry.Path, entry.Count));
        Assert.Equal(new[] { "/out" }, PathsOf(history, false));
        // The saved file holds each list under the key PathHistory.Key gives for it, as an array
        // of objects with a path property.
        var saved = JsonNode.Parse(File.ReadAllText(file))!;
        Assert.Equal("/data/in", (string?)saved[PathHistory.Key(true)]![0]!["path"]);
        Assert.Equal("/out", (string?)saved[PathHistory.Key(false)]![0]!["path"]);
    }

    [Fact]
    public void SetPinned_puts_pinned_paths_first_and_IsPinned_ignores_case()
    {
        var history = History(out _);
        history.Remember(true, "/a");
        history.Remember(true, "/a");
        history.Remember(true, "/b");
        // Pinning keeps the spelling given, /B, and pinning an unknown path adds it; pinned
        // entries come first, ahead of /a.
        history.SetPinned(true, "/B", true);
        history.SetPinned(true, "/new", true);
        Assert.Equal(new[] { "/B", "/new", "/a" }, PathsOf(history, true));
        Assert.True(history.IsPinned(true, "/b"));
        Assert.False(history.IsPinned(false, "/b"));
        // Unpinning keeps the entry; the test expects it back among the unpinned ones, after /a
        // with its two uses.
        history.SetPinned(true, "/b", false);
        Assert.False(history.IsPinned(true, "/B"));
        Assert.Equal(new[] { "/new", "/a", "/b" }, PathsOf(history, true));
    }

    [Fact]
    public void Forget_removes_every_spelling_from_one_list_only()
    {
        var history = History(out _, """{"sources":["/x","/X","/y"],"targets":["/x"]}""");
        // Forgetting trims and ignores case, so both /x and /X leave the sources while the targets
        // keep their /x.
        history.Forget(true, " /x ");
        Assert.Equal(new[] { "/y" }, PathsOf(history, true));
        Assert.Equal(new[] { "/x" }, PathsOf(history, false));
    }

    [Fact]
    public void ClearKeepPins_keeps_only_pinned_entries_in_both_lists()
    {
        var history = History(out _);
        history.Remember(true, "/a");
        history.SetPinned(true, "/p", true);
        history.Remember(false, "/b");
        history.SetPinned(false, "/q", true);
        // ClearKeepPins returns how many entries it dropped across both lists, here /a and /b.
        Assert.Equal(2, history.ClearKeepPins());
        Assert.Equal(new[] { "/p" }, PathsOf(history, true));
        Assert.Equal(new[] { "/q" }, PathsOf(history, false));
    }

    [Fact]
    public void EnsureInitial_fills_only_empty_lists()
    {
        var history = History(out var file);
        // With no file both lists are empty, so each gets its initial path and the file is
        // written.
        history.EnsureInitial("/in", "/out");
        Assert.True(File.Exists(file));
        Assert.Equal(new[] { "/in" }, PathsOf(history, true));
        Assert.Equal(new[] { "/out" }, PathsOf(history, false));

        // Only the empty targets list is filled; the sources keep /mine.
        var kept = History(out _, """{"sources":["/mine"],"targets":[]}""");
        kept.EnsureInitial("/in", "/out");
        Assert.Equal(new[] { "/mine" }, PathsOf(kept, true));
        Assert.Equal(new[] { "/out" }, PathsOf(kept, false));
    }

    [Fact]
    public void A_broken_history_is_moved_aside_and_a_fresh_one_started()
    {
        // Unparseable text is not thrown to the caller: the file is renamed with a .broken-
        // suffix, keeping its text, and the history starts empty.
        var history = History(out var file, "{ not json");
        Assert.Empty(history.Entries(true));
        Assert.False(File.Exists(file));
        var broken = Assert.Single(Directory.GetFiles(Path.GetDirectoryName(file)!, "gui-history.json.broken-*"));
        Assert.Equal("{ not json", File.ReadAllText(broken));
        // A history started after the rename records paths as usual.
        history.Remember(true, "/fresh");
        Assert.Equal(new[] { "/fresh" }, PathsOf(history, true));
    }

    [Fact]
    public void Legacy_array_is_read_as_sources_merged_by_case_and_ranked_pinned_first()
    {
        // A bare array is the legacy form and is read as the sources only. /Data and /data merge
        // into one entry with 2 + 1 = 3 uses and the later last_used; counts and flags may be
        // strings, the empty entry is dropped, and /pin ranks first because its pinned value is a
        // non-empty string.
        var history = History(out _, """
            ["/low",
             {"path":"/Data","count":"2","last_used":"2024-01-01T00:00:00"},
             {"path":"/data","count":1,"last_used":"2025-01-01T00:00:00"},
             {"path":"/pin","pinned":"yes"}, ""]
            """);
        var entries = history.Entries(true);
        Assert.Equal(new[] { "/pin", "/data", "/low" }, entries.Select(e => e.Path));
        Assert.Equal(3, entries[1].Count);
        Assert.Equal("2025-01-01T00:00:00", entries[1].LastUsed);
        Assert.Empty(history.Entries(false));
    }

    // ---------- Manifest and fields ----------

    private const string Tree = """
        {"nodes":[{"id":"tab","runs":false,"children":[
            {"id":"a","title_ru":"А","runs":true,"fields":[{"id":"n","kind":"number","min":"1","max":"9","min_selected":"2"}]},
            {"id":"b","runs":true,"beside":"a"},
            {"id":"c","runs":true,"children":[{"id":"c1","runs":true}]},
            {"id":"d","runs":true,"beside":"c"},
            {"id":"dup","runs":true}]}],
         "maintenance":[{"id":"wipe","runs":true},{"id":"dup","runs":true,"title":"maintenance"}]}
        """;

    /// <summary>
    /// Tree has a tab that does not run, holding runnable children: b and d ask to sit beside a and
    /// c, c has its own child c1, and dup appears both in the tree and in maintenance.
    /// </summary>
    [Fact]
    public void Parse_reads_snake_case_and_numbers_written_as_strings_and_binds_parents()
    {
        var manifest = Manifest.Parse(Tree);
        var a = manifest.Find("a")!;
        Assert.Equal("А", a.TitleRu);
        // Min and max written as strings come back as the doubles 1 and 9, and min_selected as the
        // integer 2.
        Assert.Equal((1.0, 9.0, 2), (a.Fields[0].Min, a.Fields[0].Max, a.Fields[0].MinSelected));
        // Parse links each node to its parent, so a child of the tab points back to it.
        Assert.Equal("tab", a.Parent!.Id);
        // A JSON null root is refused with JsonException instead of giving an empty manifest.
        Assert.Throws<JsonException>(() => Manifest.Parse("null"));
    }

    [Fact]
    public void Operations_are_runnable_nodes_of_the_tree_then_maintenance()
    {
        var ids = Manifest.Parse(Tree).Operations().Select(node => node.Id);
        // Operations walks the tree depth-first, taking only nodes that run, so c1 follows c and
        // the tab is skipped; maintenance comes after, so dup appears twice.
        Assert.Equal(new[] { "a", "b", "c", "c1", "d", "dup", "wipe", "dup" }, ids);
    }

    [Fact]
    public void Find_searches_the_tree_before_maintenance()
    {
        var manifest = Manifest.Parse(Tree);
        // The tree's untitled dup is found before the maintenance one, so Title is empty.
        Assert.Equal("", manifest.Find("dup")!.Title);
        Assert.Equal("c1", manifest.Find("c1")!.Id);
        Assert.NotNull(manifest.Find("wipe"));
        Assert.Null(manifest.Find("nope"));
    }

    [Fact]
    public void Cards_seat_a_guest_beside_a_host_with_fields_but_not_beside_a_non_host()
    {
        var cards = Manifest.Parse(Tree).Find("tab")!.Cards();
        // b joins a's card because a has fields; d names c, which has none, so d keeps a card of
        // its own.
        Assert.Equal(new[] { "a", "c", "d", "dup" }, cards.Select(card => card.Card.Id));
        Assert.Equal(new[] { "b" }, cards[0].Guests.Select(guest => guest.Id));
        Assert.All(cards.Skip(1), card => Assert.Empty(card.Guests));
    }

    [Fact]
    public void FieldKinds_Text_gives_option_keys_for_every_json_kind()
    {
        // Parses a JSON literal and hands its root element to FieldKinds.Text.
        string Text(string json) => FieldKinds.Text(JsonDocument.Parse(json).RootElement);
        Assert.Equal("zip", Text("\"zip\""));
        // Numbers take their shortest form: 1.0 gives 1 and 2.5 stays 2.5.
        Assert.Equal("1", Text("1.0"));
        Assert.Equal("2.5", Text("2.5"));
        Assert.Equal("true", Text("true"));
        Assert.Equal("false", Text("false"));
        // JSON null and a default element, whose kind is Undefined, both give an empty key.
        Assert.Equal("", Text("null"));
        Assert.Equal("", FieldKinds.Text(default));
        // An array keeps its raw JSON text.
        Assert.Equal("[1,2]", Text("[1,2]"));
    }

    [Fact]
    public void GroupName_names_known_groups_and_spells_out_others()
    {
        Assert.Equal("Источник", new Field { Group = "source" }.GroupName);
        Assert.Equal("Параметры", new Field { Group = "" }.GroupName);
        // An unknown group has its underscore turned into a space and its first letter raised:
        // extra_options gives Extra options.
        Assert.Equal("Extra options", new Field { Group = "extra_options" }.GroupName);
    }

    // ---------- Lang ----------

    [Fact]
    public void T_translates_the_shipped_texts_templates_with_translated_captures_and_lines()
    {
        // Lang is process-wide, so the finally puts Russian back for the other tests.
        try
        {
            // In Russian the text is its own key and comes back unchanged.
            Assert.Equal("готово к работе", Lang.T("готово к работе"));
            Lang.Set("en");
            Assert.Equal("ready to work", Lang.T("готово к работе"));
            // A template matches the fixed part and keeps the captured path as written.
            Assert.Equal("the source is not on disk: /x", Lang.T("источника нет на диске: /x"));
            // A captured part is translated as well, and the guillemets become curly quotes.
            Assert.Equal("Run “done”?", Lang.T("Выполнить «готово»?"));
            // Multiline text is translated line by line.
            Assert.Equal("ready to work\ncleared", Lang.T("готово к работе\nочищено"));
            Assert.Equal("тест-неизвестно", Lang.T("тест-неизвестно"));
            // An unsupported code such as de falls back to English.
            Lang.Set("de");
            Assert.Equal("ready to work", Lang.T("готово к работе"));
        }
        finally { Lang.Set("ru"); }
    }

    [Fact]
    public void Pick_takes_the_chosen_language_and_falls_back_to_the_other()
    {
        try
        {
            // Pick returns the text for the current language; when that one is empty or null it
            // takes the other, and with nothing in either it gives an empty string.
            Assert.Equal("рус", Lang.Pick("рус", "eng"));
            Assert.Equal("eng", Lang.Pick("", "eng"));
            Lang.Set("en");
            Assert.Equal("eng", Lang.Pick("рус", "eng"));
            Assert.Equal("рус", Lang.Pick("рус", null));
            Assert.Equal("", Lang.Pick(null, ""));
        }
        finally { Lang.Set("ru"); }
    }

    // ---------- Journal ----------

    [Fact]
    public void Tone_colours_outcome_headers_and_plain_lines()
    {
        // A header starting with ===== is coloured by the outcome after the colon: done is good,
        // done partly is a warning, error is bad; a header with no outcome is a heading.
        Assert.Equal(LogTone.Good, Journal.Tone("===== copy: готово · 00:01"));
        Assert.Equal(LogTone.Warn, Journal.Tone("===== copy: готово не полностью · 00:01"));
        Assert.Equal(LogTone.Bad, Journal.Tone("===== copy: ошибка · 00:01"));
        Assert.Equal(LogTone.Head, Journal.Tone("===== copy"));
        // A plain line reporting a missing file is bad.
        Assert.Equal(LogTone.Bad, Journal.Tone("нет файла: a.txt"));
        // Lines the window writes itself, starting with [окно], are muted unless they report a
        // problem.
        Assert.Equal(LogTone.Muted, Journal.Tone("[окно] история сохранена"));
        Assert.Equal(LogTone.Bad, Journal.Tone("[окно] нет файла двери"));
        Assert.Equal(LogTone.Plain, Journal.Tone("скопирован: a.txt"));
    }

    [Fact]
    public void Add_appends_to_the_days_log_file()
    {
        // The random suffix proves the line found in the file was written by this call.
        var line = "проверка журнала " + Guid.NewGuid();
        Journal.Add(line);
        // The log file is named by the local date and lies in the logs folder of the current Paths
        // root.
        var file = Path.Combine(Paths.Logs, $"gui-{DateTime.Now:yyyyMMdd}.log");
        Assert.Contains(line, File.ReadAllText(file));
    }

    // ---------- Paths ----------

    [Fact]
    public void Full_unquotes_expands_variables_and_resolves_relative_paths_from_the_root()
    {
        var root = Stand.Root("{}");
        Environment.SetEnvironmentVariable("OBDAZA_TEST_DIR", "sub");
        // Outer spaces and quotes go, then the inner spaces and trailing slash, so the value
        // resolves to root/input.
        Assert.Equal(Path.Combine(root, "input"), Paths.Full("  \" input/ \"  "));
        // %NAME% is expanded on every platform before the path is resolved from the root.
        Assert.Equal(Path.Combine(root, "sub", "a"), Paths.Full("%OBDAZA_TEST_DIR%/a"));
        Assert.Equal("/tmp/x", Paths.Full("/tmp/x/"));
        // The filesystem root keeps its only slash.
        Assert.Equal("/", Paths.Full("/"));
        // Empty quotes give an empty string, not the root.
        Assert.Equal("", Paths.Full(" \"\" "));
    }

    [Fact]
    public void Short_gives_paths_inside_the_root_relative_and_others_full()
    {
        var root = Stand.Root("{}");
        // The root itself is shown as a dot.
        Assert.Equal(".", Paths.Short(root));
        Assert.Equal(Path.Combine("input", "a"), Paths.Short(Path.Combine(root, "input", "a")));
        // A sibling whose name merely starts with the root's name is outside it and stays full.
        Assert.Equal(root + "Other", Paths.Short(root + "Other"));
        Assert.Equal("/etc", Paths.Short("/etc"));
        Assert.Equal("", Paths.Short(null));
    }

    // ---------- Values ----------

    private static readonly Node Form = Manifest.Parse("""
        {"nodes":[{"id":"op","runs":true,"fields":[
            {"id":"flag","kind":"checkbox","default":true},
            {"id":"level","kind":"number","default":6},
            {"id":"kinds","kind":"checkboxes","default":["text","data"],
             "options":[{"value":"text"},{"value":"data"},{"value":"other"}]},
            {"id":"mode","kind":"radio","default":1,"options":[{"value":1},{"value":2}]},
            {"id":"name","kind":"text","default":"archive"}]}]}
        """).Find("op")!;

    /// <summary>
    /// Looks up a field of the op form, whose defaults are: checkbox true, number 6, checkboxes
    /// text and data, radio 1, text archive.
    /// </summary>
    private static Field F(string id) => Form.Fields.First(field => field.Id == id);

    [Fact]
    public void IsChanged_compares_checkboxes_as_a_set()
    {
        var values = new Values();
        // A checkboxes value is its options separated by newlines, and the same set in another
        // order counts as unchanged.
        values.Set(F("kinds"), "data\ntext");
        Assert.False(values.IsChanged(F("kinds")));
        values.Set(F("kinds"), "text");
        Assert.True(values.IsChanged(F("kinds")));
    }

    [Fact]
    public void ForDoor_types_each_value_by_its_field_kind()
    {
        var values = new Values();
        values.Set(F("level"), "2.5");
        values.Set(F("kinds"), "data\nother");
        values.Set(F("mode"), "2");
        // ForDoor writes every field of the node, unset ones at their defaults, each typed by its
        // kind.
        var sent = JsonNode.Parse(values.ForDoor(Form))!;
        Assert.Equal(JsonValueKind.True, sent["flag"]!.GetValueKind());
        Assert.Equal(2.5, (double)sent["level"]!);
        Assert.Equal(new[] { "data", "other" }, sent["kinds"]!.AsArray().Select(item => (string)item!));
        // The radio options are numbers in the manifest, so the chosen 2 goes out as a JSON
        // number.
        Assert.Equal(JsonValueKind.Number, sent["mode"]!.GetValueKind());
        Assert.Equal(2, (int)sent["mode"]!);
        Assert.Equal("archive", (string)sent["name"]!);
    }

    [Fact]
    public void ChangedOf_lists_only_fields_that_differ_from_the_manifest()
    {
        var values = new Values();
        values.Set(F("name"), "pack");
        values.Set(F("kinds"), "data\ntext");
        // Re-entering the default kinds in another order is no change, so only name is listed.
        Assert.Equal(new Dictionary<string, string> { ["name"] = "pack" }, values.ChangedOf(Form));
    }

    // ---------- Door ----------

    [Fact]
    public void Read_takes_progress_pulse_and_finished_events()
    {
        // Door lines start with @door and a JSON object; progress gives its share and pulse its
        // text.
        Assert.Equal(0.4, Door.Read("""@door {"event":"progress","share":0.4}""")!.Progress);
        Assert.Equal("a / b | c", Door.Read("""@door {"event":"pulse","text":"a / b | c"}""")!.Pulse);
        var end = Door.Read("""@door {"event":"finished","outcome":"partial","failed":2,"message":"м"}""")!;
        Assert.Equal(("finished", "partial", 2, "м"), (end.Kind, end.Outcome, end.Failed, end.Message));
    }

    [Fact]
    public void Read_gives_null_for_plain_and_unreadable_lines()
    {
        Assert.Null(Door.Read("скопирован: a.txt"));
        // Leading spaces, broken JSON and an unknown event name each make the line plain.
        Assert.Null(Door.Read("""  @door {"event":"progress"}"""));
        Assert.Null(Door.Read("@door {broken"));
        Assert.Null(Door.Read("""@door {"event":"other"}"""));
    }

    [Fact]
    public void Load_from_a_failing_door_says_its_exit_code_and_errors()
    {
        var root = Stand.Root("{}");
        // This door is a shell script that writes to stderr and exits with 4.
        File.WriteAllText(Path.Combine(root, Paths.DoorName), "#!/bin/sh\necho сломано >&2\nexit 4\n");
        // Load gives null and keeps the exit code and the error text in Trouble.
        Assert.Null(Door.Load());
        Assert.Contains("4", Door.Trouble);
        Assert.Contains("сломано", Door.Trouble);
    }

    [Fact]
    public void RunLine_shows_short_folders_and_changed_values()
    {
        var root = Stand.Root("{}");
        // The source inside the root is shortened and the target outside it is not; a multi-line
        // value is joined with +.
        var line = Door.RunLine("copy", Path.Combine(root, "input"), "/elsewhere",
            new Dictionary<string, string> { ["suffix"] = "_c", ["kinds"] = "text\ndata" });
        Assert.Equal("запуск copy: input → /elsewhere · suffix=_c, kinds=text+data", line);
        Assert.Equal("запуск list: . → .", Door.RunLine("list", root, root, new()));
    }

    [Fact]
    public void Prepare_writes_the_values_and_clears_what_a_previous_run_left()
    {
        // RunArgs carries the paths of the exchange files after --result, --stop and --values; Arg
        // reads the value after a name.
        var args = Door.RunArgs("copy", "/in", "/out");
        string Arg(string name) => args[args.IndexOf(name) + 1];
        // A result file and a stop request are left as if by an earlier run.
        File.WriteAllText(Arg("--result"), "{}");
        Assert.Equal("", Door.AskToStop());
        Assert.True(File.Exists(Arg("--stop")));
        // Prepare writes the values and removes both leftovers, so ReadResult then finds nothing.
        Assert.True(Door.Prepare("""{"a":1}"""));
        Assert.Equal("""{"a":1}""", File.ReadAllText(Arg("--values")));
        Assert.False(File.Exists(Arg("--stop")));
        Assert.Null(Door.ReadResult());
    }

    // ---------- FolderCleaner ----------

    [Fact]
    public void Refusal_guards_roots_the_program_and_folders_holding_working_ones()
    {
        var root = Stand.Root("{}");
        var parent = Stand.Temp();
        var working = new[] { Path.Combine(parent, "work") };
        // Refusal gives a reason, or an empty string when clearing is allowed. Blank paths, the
        // filesystem root, the product root, the test binaries, the program's folder and a parent
        // of a working folder are all refused.
        Assert.NotEqual("", FolderCleaner.Refusal("  ", working));
        Assert.NotEqual("", FolderCleaner.Refusal("/", working));
        Assert.NotEqual("", FolderCleaner.Refusal(root, working));
        Assert.NotEqual("", FolderCleaner.Refusal(AppContext.BaseDirectory, working));
        Assert.NotEqual("", FolderCleaner.Refusal(Path.GetDirectoryName(Paths.App)!, working));
        Assert.NotEqual("", FolderCleaner.Refusal(parent, working));
        // A working folder itself may be cleared, as may an unrelated temporary folder.
        Assert.Equal("", FolderCleaner.Refusal(working[0], working));
        Assert.Equal("", FolderCleaner.Refusal(Stand.Temp(), working));
    }

    [Fact]
    public void Clear_removes_the_contents_for_good_and_keeps_the_folder()
    {
        var folder = Stand.Temp();
        File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
        Directory.CreateDirectory(Path.Combine(folder, "sub", "deep"));
        File.WriteAllText(Path.Combine(folder, "sub", "deep", "b.txt"), "b");
        Assert.False(FolderCleaner.HasBin(folder));
        // Removed counts top-level entries, a.txt and sub, giving 2 although four items go.
        var result = FolderCleaner.Clear(folder, [], IntPtr.Zero);
        Assert.Equal(("cleared", 2), (result.Kind, result.Removed));
        Assert.True(Directory.Exists(folder));
        Assert.Empty(Directory.GetFileSystemEntries(folder));
    }

    [Fact]
    public void Clear_reports_a_missing_folder_and_throws_for_a_refused_one()
    {
        var missing = Path.Combine(Stand.Temp(), "gone");
        // A folder that is not there gives missing with 0 removed and is not created.
        var result = FolderCleaner.Clear(missing, [], IntPtr.Zero);
        Assert.Equal(("missing", 0), (result.Kind, result.Removed));
        Assert.False(Directory.Exists(missing));
        // A refused folder throws instead of returning a result.
        Assert.Throws<InvalidOperationException>(() => FolderCleaner.Clear("/", [], IntPtr.Zero));
    }

    // ---------- Runner ----------

    [AvaloniaFact]
    public async Task Runner_hands_on_both_streams_and_the_exit_code()
    {
        Stand.Root("{}");
        var runner = new Runner();
        var lines = new List<string>();
        var running = new List<bool>();
        int? code = null;
        // Output hands over a batch of lines at a time, hence AddRange.
        runner.Output += lines.AddRange;
        runner.RunningChanged += running.Add;
        runner.Finished += exit => code = exit;
        Assert.True(runner.Start(new Launch { Exe = "/bin/sh", Args = ["-c", "echo one; echo two >&2; exit 3"] }));
        await Stand.Until(() => code != null);
        Assert.Equal(3, code);
        // stdout and stderr arrive in no fixed order, so the lines are sorted before comparing.
        Assert.Equal(new[] { "one", "two" }, lines.Order());
        // RunningChanged fires once on start and once on end.
        Assert.Equal(new[] { true, false }, running);
        Assert.False(runner.Running);
    }

    [AvaloniaFact]
    public async Task Runner_Kill_ends_the_process_at_once()
    {
        Stand.Root("{}");
        var runner = new Runner();
        var finished = false;
        runner.Finished += _ => finished = true;
        Assert.True(runner.Start(new Launch { Exe = "sleep", Args = ["30"] }));
        // Kill right after start must end the 30-second sleep within the 5-second wait.
        runner.Kill();
        await Stand.Until(() => finished, 5);
        Assert.False(runner.Running);
    }
}
