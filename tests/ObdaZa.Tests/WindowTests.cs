/*
 * Headless UI tests that open the real main window on a root served by the door from stubs/ or by
 * a small manifest. They drive it only through its controls and keys: pressing buttons by
 * automation id, typing paths, answering dialogs, dropping folders. Results are read from the log
 * text, the status line and the classes on the StateDot ellipse. Runs start real processes, so
 * every wait goes through Stand.Until, which pumps the UI thread.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Ellipse = Avalonia.Controls.Shapes.Ellipse;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.Platform.Storage;
using Avalonia.Input.Platform;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.Threading;
using ObdaZa.Core;
using Xunit;

namespace ObdaZa.Tests;

/// <summary>What the window does, on the stand-in door, through its own controls.</summary>
public class WindowTests
{
    /// <summary>
    /// The state is the first main state class found on the dot; with none of them it is idle.
    /// </summary>
    private static string State(Window window) => MainStates.FirstOrDefault(window.Named<Ellipse>("StateDot").Classes.Contains) ?? "idle";
    private static readonly string[] MainStates = { "run", "done", "partial", "failed", "stopped" };

    private static async Task<Window> Asked(Window window)
    {
        // A question shows as an owned window, so waiting for one proves the window asked.
        await Stand.Until(() => window.OwnedWindows.Count > 0);
        return window.OwnedWindows[0];
    }

    /// <summary>
    /// Only the confirm button carries the act class, so yes and no are picked by it.
    /// </summary>
    private static void Answer(Window dialog, bool yes) =>
        dialog.GetLogicalDescendants().OfType<Button>().First(button => button.Classes.Contains("act") == yes).Press();

    /// <summary>
    /// Headers read ===== name: headline · time, so matching ": headline ·" waits for that exact
    /// outcome and готово does not match готово не полностью.
    /// </summary>
    private static async Task Finished(Window window, string headline) =>
        await Stand.Until(() => window.Log().Contains(": " + headline + " ·"), 30, window.Log);

    [AvaloniaFact]
    public async Task Runs_an_operation_from_its_button_and_shows_the_headline()
    {
        var root = Stand.Root();
        var window = Stand.Open();
        Directory.CreateDirectory(Path.Combine(root, "input", "sub"));
        File.WriteAllText(Path.Combine(root, "input", "a.txt"), "a");
        window.ById<Button>("run_list").Press();
        await Finished(window, "готово");
        Assert.Contains("a.txt", window.Log());
        Assert.Equal("done", State(window));
        // The last header is the outcome line, and done paints it with the LogGood ink.
        var headline = window.Named<StackPanel>("LogPages").Children.OfType<TextBlock>().Last(block => block.Text!.StartsWith("====="));
        Assert.Equal(App.Ink("LogGood"), headline.Foreground);
    }

    [AvaloniaFact]
    public void Shows_tabs_parts_cards_fields_and_top_buttons()
    {
        Stand.Root();
        var window = Stand.Open();
        // The door from stubs/ gives three tabs, and files, the first, is shown at start.
        Assert.Equal(3, window.Named<Grid>("TabRow").Children.OfType<ToggleButton>().Count());
        Assert.NotNull(window.ById<Button>("run_stats"));
        Assert.NotNull(window.ById<Button>("run_wipe_workspace"));
        // Ids are made of the operation and field id, so pattern_* keeps its asterisk.
        foreach (var id in new[] { "field_copy_pattern_*", "field_copy_recursive", "field_copy_overwrite", "field_copy_suffix", "field_copy_limit", "run_verify" })
            Assert.NotNull(window.ById<Control>(id));
        window.ById<ToggleButton>("tab_pack").Press();
        var parts = window.Named<Grid>("PartRow");
        // The pack tab has two parts, and only the chosen part's cards exist, so run_remove
        // appears only after switching parts.
        Assert.True(parts.IsVisible);
        Assert.Equal(2, parts.Children.Count);
        Assert.NotNull(window.ById<Button>("run_pack"));
        Assert.DoesNotContain(window.GetLogicalDescendants(), item => AutomationId(item) == "run_remove");
        window.ById<ToggleButton>("part_remove").Press();
        Assert.NotNull(window.ById<Button>("run_remove"));
        Assert.DoesNotContain(window.GetLogicalDescendants(), item => AutomationId(item) == "run_pack");
    }

    private static string? AutomationId(object item) => item is Control control ? Avalonia.Automation.AutomationProperties.GetAutomationId(control) : null;

    [AvaloniaFact]
    public void Without_a_door_or_a_manifest_the_card_area_says_why_and_nothing_runs()
    {
        // A bare temporary folder has no door, so both the card area and the log say so and no top
        // buttons are made.
        var root = Stand.Temp();
        Paths.Use(root);
        var window = Stand.Open();
        Assert.True(window.Named<TextBlock>("CardsNote").IsVisible);
        Assert.Contains("нет файла двери", window.Named<TextBlock>("CardsNote").Text);
        Assert.Contains("нет файла двери", window.Log());
        Assert.Empty(window.Named<StackPanel>("TopButtons").Children);

        // A door whose output is not JSON gets its own note.
        Stand.Root("not a manifest");
        window = Stand.Open();
        Assert.Contains("дверь не дала манифест", window.Named<TextBlock>("CardsNote").Text);
    }

    [AvaloniaFact]
    public void Unknown_kinds_fields_without_options_and_unknown_icons_are_named_once()
    {
        // One field of an unknown kind, one radio without options and one unknown tab icon; each
        // must be logged exactly once.
        Stand.Root("""
            {"nodes":[{"id":"t","title":"T","icon":"no-such-sign","children":[
              {"id":"a","title":"A","runs":true,"fields":[{"id":"s","kind":"slider"},{"id":"c","kind":"radio"}]}]}]}
            """);
        var window = Stand.Open();
        window.ById<ToggleButton>("tab_t").Press();
        var log = window.Log();
        Assert.Single(log.Split('\n'), line => line.Contains("поля неизвестного вида не показаны: s: slider"));
        Assert.Single(log.Split('\n'), line => line.Contains("у поля нет вариантов: c"));
        Assert.Single(log.Split('\n'), line => line.Contains("в наборе значков окна нет: t: no-such-sign"));
    }

    [AvaloniaFact]
    public async Task Ctrl_Enter_runs_the_one_card_of_the_part_and_values_on_screen_reach_the_door()
    {
        var root = Stand.Root();
        var window = Stand.Open();
        File.WriteAllText(Path.Combine(root, "input", "a.txt"), "a");
        window.ById<ToggleButton>("tab_pack").Press();
        var name = window.ById<TextBox>("field_pack_name");
        name.Text = "bundle";
        // The name was set without Enter; Ctrl+Enter runs pack, the part's only card, and the
        // on-screen value must arrive as bundle.zip.
        window.KeyPress(Key.Enter, RawInputModifiers.Control, PhysicalKey.Enter, null);
        await Finished(window, "готово");
        Assert.True(File.Exists(Path.Combine(root, "output", "bundle.zip")));
    }

    [AvaloniaFact]
    public async Task Ctrl_Enter_passes_over_a_card_with_children_that_is_not_shown()
    {
        // n has children, so it does not count as a card; Ctrl+Enter must run A, as the T → A
        // header shows.
        Stand.Root("""
            {"nodes":[{"id":"t","title":"T","children":[
              {"id":"a","title":"A","runs":true,"fields":[{"id":"x","kind":"text"}]},
              {"id":"n","title":"N","runs":true,"fields":[{"id":"y","kind":"text"}],"children":[{"id":"n1","runs":true}]}]}]}
            """);
        var window = Stand.Open();
        window.ById<ToggleButton>("tab_t").Press();
        window.KeyPress(Key.Enter, RawInputModifiers.Control, PhysicalKey.Enter, null);
        Assert.Contains("===== T → A =====", window.Log());
        await Stand.Until(() => State(window) != "run", 30, window.Log);
    }

    [AvaloniaFact]
    public async Task A_run_is_refused_below_the_minimum_asked_when_dangerous_and_not_started_beside_another()
    {
        Stand.Root();
        var window = Stand.Open();
        window.ById<ToggleButton>("tab_pack").Press();
        // none unticks every kind, going below the minimum of 1, so the run is refused in the
        // status line and never starts.
        window.ById<Button>("field_pack_kinds_none").Press();
        window.ById<Button>("run_pack").Press();
        Assert.Contains("отметьте не меньше 1", window.Status());
        Assert.Equal("idle", State(window));

        window.ById<ToggleButton>("part_remove").Press();
        // remove asks first, and no leaves the window idle.
        window.ById<Button>("run_remove").Press();
        Answer(await Asked(window), false);
        Dispatcher.UIThread.RunJobs();
        Assert.Equal("idle", State(window));

        window.ById<ToggleButton>("tab_checks").Press();
        window.ById<Button>("run_long").Press();
        await Stand.Until(() => State(window) == "run");
        // A second press while long runs is refused with a status message only.
        window.ById<Button>("run_long").Press();
        Assert.Equal("идёт другая операция", window.Status());
        window.Named<Button>("StopButton").Press();
        await Finished(window, "остановлено");
    }

    [AvaloniaFact]
    public async Task Outcomes_in_part_failed_refused_and_not_started_get_their_headlines()
    {
        var root = Stand.Root();
        var window = Stand.Open();
        File.WriteAllText(Path.Combine(root, "input", "a.txt"), "x");
        // The test expects verify on this input to end partly, with one failure counted in the
        // headline.
        window.ById<Button>("run_verify").Press();
        await Finished(window, "готово не полностью - не вышло: 1");
        Assert.Equal("partial", State(window));
        // A file named afile as the target makes copy fail with FileExistsError.
        File.WriteAllText(Path.Combine(root, "afile"), "x");
        Type(window, "TargetBox", "afile");
        window.ById<Button>("run_copy").Press();
        await Finished(window, "ошибка");
        Assert.Contains("FileExistsError", window.Log());
        // The source is taken while the folder exists and deleted before the run, so the door
        // refuses before starting.
        Directory.CreateDirectory(Path.Combine(root, "gone"));
        Type(window, "SourceBox", "gone");
        Directory.Delete(Path.Combine(root, "gone"));
        window.ById<Button>("run_list").Press();
        await Finished(window, "отказ до начала");
        Assert.Equal("failed", State(window));

        // With read-only permission the door cannot be executed, so the run never starts and the
        // status points to the journal.
        File.SetUnixFileMode(Path.Combine(root, Paths.DoorName), UnixFileMode.UserRead);
        window.ById<Button>("run_list").Press();
        await Finished(window, "не запустилось");
        Assert.Equal("failed", State(window));
        Assert.Equal("Файлы → Список: не запустилось - причина в журнале", window.Status());
    }

    private static void Type(Window window, string name, string text)
    {
        var box = window.Named<TextBox>(name);
        // A typed path is taken when Enter is pressed in the focused box.
        box.Focus();
        box.Text = text;
        window.KeyPress(Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, null);
    }

    [AvaloniaFact]
    public async Task Stop_asks_the_door_and_closing_during_a_run_asks_stops_and_closes()
    {
        Stand.Root();
        var window = Stand.Open();
        window.ById<ToggleButton>("tab_checks").Press();
        window.ById<Button>("run_long").Press();
        // The first elapsed-second line shows the door is really running before stop is pressed.
        await Stand.Until(() => window.Log().Contains("прошло 1 с"));
        Assert.True(window.Named<ProgressBar>("ProgressBar").IsVisible);
        window.Named<Button>("StopButton").Press();
        await Finished(window, "остановлено");
        // The stop goes through the door, which reports being stopped by the window's signal.
        Assert.Contains("остановлено по сигналу окна", window.Log());
        Assert.Equal("stopped", State(window));

        window.ById<Button>("run_long").Press();
        await Stand.Until(() => State(window) == "run");
        var closed = false;
        window.Closed += (_, _) => closed = true;
        // Closing during a run asks first; yes stops the run and closes, and the stop is written
        // to the day's log file.
        window.Close();
        Answer(await Asked(window), true);
        await Stand.Until(() => closed);
        Assert.Contains("остановлено закрытием окна", string.Join("\n", File.ReadAllLines(Path.Combine(Paths.Logs, $"gui-{System.DateTime.Now:yyyyMMdd}.log"))));
    }

    [AvaloniaFact]
    public async Task A_forced_close_during_a_run_asks_the_door_to_stop_and_drops_the_session()
    {
        Stand.Root();
        var window = Stand.Open();
        window.ById<ToggleButton>("tab_checks").Press();
        window.ById<Button>("run_long").Press();
        await Stand.Until(() => State(window) == "run");
        // CloseCore is reached by reflection to close as at application shutdown, which skips the
        // question; the window must vanish and its per-process temporary folder be removed.
        typeof(Window).GetMethod("CloseCore", BindingFlags.NonPublic | BindingFlags.Instance)!
            .Invoke(window, [WindowCloseReason.ApplicationShutdown, true, false]);
        Assert.False(window.IsVisible);
        Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), $"browsers_window_{System.Environment.ProcessId}")));
    }

    [AvaloniaFact]
    public void Field_edits_show_change_dots_and_the_reset_arrow_and_numbers_clamp_and_nudge()
    {
        Stand.Root();
        var window = Stand.Open();
        window.ById<ToggleButton>("tab_pack").Press();
        var level = window.ById<TextBox>("field_pack_level");
        // The reset arrow is the first button beside run_pack.
        var reset = window.ById<Button>("run_pack").GetLogicalSiblings().OfType<Button>().First();
        Assert.False(reset.IsEnabled);
        level.Focus();
        // A comma decimal is accepted, and 12,5 clamps to the maximum 9 on Enter.
        level.Text = "12,5";
        window.KeyPress(Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, null);
        Assert.Equal("9", level.Text);
        // Each Down lowers the value by 1, taking 9 to 7.
        window.KeyPress(Key.Down, RawInputModifiers.None, PhysicalKey.ArrowDown, null);
        window.KeyPress(Key.Down, RawInputModifiers.None, PhysicalKey.ArrowDown, null);
        Assert.Equal("7", level.Text);
        level.Text = "-3";
        // Up on -3 gives 1, the minimum, rather than -2.
        window.KeyPress(Key.Up, RawInputModifiers.None, PhysicalKey.ArrowUp, null);
        Assert.Equal("1", level.Text);
        Assert.True(reset.IsEnabled);
        // all ticks every kind, including other, which is off by default.
        window.ById<Button>("field_pack_kinds_all").Press();
        Assert.True(window.ById<ToggleButton>("field_pack_kinds_other").IsChecked);
        var dots = window.GetLogicalDescendants().OfType<Ellipse>().Where(dot => dot.Classes.Contains("changed"));
        // level and kinds differ from their defaults, so exactly two change dots are fully opaque.
        Assert.Equal(2, dots.Count(dot => dot.Opacity == 1));
        // Reset brings back level 6 and the default kinds, hides the dots and disables itself.
        reset.Press();
        Assert.Equal("6", level.Text);
        Assert.False(window.ById<ToggleButton>("field_pack_kinds_other").IsChecked);
        Assert.DoesNotContain(dots, dot => dot.Opacity == 1);
        Assert.False(reset.IsEnabled);
    }

    [AvaloniaFact]
    public async Task Typed_paths_are_taken_or_refused_and_a_refused_source_blocks_the_run_pressed_after_it()
    {
        var root = Stand.Root();
        var window = Stand.Open();
        var box = window.Named<TextBox>("SourceBox");
        Directory.CreateDirectory(Path.Combine(root, "elsewhere"));
        // A typed folder that exists is taken and shown relative to the root.
        Type(window, "SourceBox", "elsewhere");
        Assert.Equal("elsewhere", box.Text);
        window.Named<Button>("SourcePinButton").Press();
        Assert.Contains("on", window.Named<Button>("SourcePinButton").Classes);
        // The pin is saved to the history file at once, under the full path.
        Assert.True(new PathHistory(Path.Combine(Paths.Config, "gui-history.json")).IsPinned(true, Path.Combine(root, "elsewhere")));

        box.Focus();
        // A path typed but not yet taken is checked when run is pressed: it is refused, the box
        // returns to the last taken path, and nothing starts.
        box.Text = "missing-folder";
        window.ById<Button>("run_list").Focus();
        window.ById<Button>("run_list").Press();
        Assert.Equal("elsewhere", box.Text);
        Assert.Contains("запуск отменён - введённый путь не принят: missing-folder", window.Status());
        Assert.Equal("idle", State(window));
        Directory.CreateDirectory(Path.Combine(root, "other"));
        Type(window, "SourceBox", "other");
        window.ById<Button>("run_list").Press();
        await Finished(window, "готово");

        // Resetting paths restores input and output, and the test expects the pinned elsewhere
        // first in the sources history, then input.
        window.Named<Button>("ResetPathsButton").Press();
        Assert.Equal("input", box.Text);
        Assert.Equal("output", window.Named<TextBox>("TargetBox").Text);
        var history = new PathHistory(Path.Combine(Paths.Config, "gui-history.json"));
        Assert.Equal(new[] { "elsewhere", "input" }, history.Entries(true).Select(entry => Paths.Short(entry.Path)));
        // Listing the source is done by the window itself and counts folders and files in input.
        window.Named<Button>("ListFilesButton").Press();
        await Stand.Until(() => window.Log().Contains("[окно] в источнике input: папок 0, файлов 0"));
    }

    [AvaloniaFact]
    public async Task A_dropped_folder_becomes_the_source_and_the_history_shows_pins_first_and_gone_folders()
    {
        var root = Stand.Root();
        var window = Stand.Open();
        var kept = Directory.CreateDirectory(Path.Combine(root, "kept")).FullName;
        var data = new DataTransfer();
        // The dropped folder carries a trailing slash, which must not change the source it
        // becomes.
        data.Add(DataTransferItem.CreateFile((await window.StorageProvider.TryGetFolderFromPathAsync(kept + "/"))!));
        window.DragDrop(new Point(200, 200), RawDragEventType.DragEnter, data, DragDropEffects.Copy, RawInputModifiers.None);
        window.DragDrop(new Point(200, 200), RawDragEventType.Drop, data, DragDropEffects.Copy, RawInputModifiers.None);
        var box = window.Named<TextBox>("SourceBox");
        Assert.Equal("kept", box.Text);
        window.Named<Button>("SourcePinButton").Press();
        // Taking the same path again keeps its pin.
        Type(window, "SourceBox", "kept");
        Assert.Contains("on", window.Named<Button>("SourcePinButton").Classes);
        var gone = Directory.CreateDirectory(Path.Combine(root, "gone")).FullName;
        Type(window, "SourceBox", "gone");
        // gone enters the history and is then deleted, so its row must be marked gone.
        Directory.Delete(gone);

        var button = window.Named<Button>("SourceHistoryButton");
        // The history button draws its icon as a path.
        Assert.NotNull(button.GetLogicalDescendants().OfType<Avalonia.Controls.Shapes.Path>().Single().Data);
        var flyout = (Flyout)button.Flyout!;
        flyout.ShowAt(button);
        var rows = ((StackPanel)((ScrollViewer)flyout.Content!).Content!).Children.OfType<Button>().ToList();
        // The first row is the pinned kept, with its full path as the tooltip.
        Assert.Equal(kept, ToolTip.GetTip(rows[0]));
        // The gone class appears only after a later check, hence the wait.
        await Stand.Until(() => rows.Any(row => row.Classes.Contains("gone")));
        Assert.Contains(gone, (string)ToolTip.GetTip(rows.Single(row => row.Classes.Contains("gone")))!);
        Assert.Equal(3, rows.Count);
        // Choosing a row makes it the source.
        rows[0].Press();
        await Stand.Until(() => box.Text == "kept");
    }

    [AvaloniaFact]
    public async Task Clearing_asks_then_empties_the_folder_and_refuses_the_product_root()
    {
        var root = Stand.Root();
        var window = Stand.Open();
        Directory.CreateDirectory(Path.Combine(root, "input", "sub"));
        File.WriteAllText(Path.Combine(root, "input", "a.txt"), "a");
        var menu = (MenuFlyout)window.Named<Button>("ClearFoldersButton").Flyout!;
        var item = menu.Items.OfType<MenuItem>().First();
        ((Avalonia.Automation.Provider.IInvokeProvider)Avalonia.Automation.Peers.ControlAutomationPeer.CreatePeerForElement(item)).Invoke();
        var dialog = await Asked(window);
        Assert.Contains(dialog.GetLogicalDescendants().OfType<TextBlock>(), block => block.Text == "Сами папки остаются.");
        Answer(dialog, true);
        await Stand.Until(() => window.Log().Contains("[окно] очищен ИСТОЧНИК"));
        Assert.True(Directory.Exists(Path.Combine(root, "input")));
        Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(root, "input")));

        // With the product root as the source, clearing is refused in the status before any
        // question, and the door file stays.
        Type(window, "SourceBox", ".");
        ((Avalonia.Automation.Provider.IInvokeProvider)Avalonia.Automation.Peers.ControlAutomationPeer.CreatePeerForElement(item)).Invoke();
        Dispatcher.UIThread.RunJobs();
        Assert.Contains("корень программы не очищается", window.Status());
        Assert.Empty(window.OwnedWindows);
        Assert.True(File.Exists(Path.Combine(root, Paths.DoorName)));
    }

    [AvaloniaFact]
    public async Task The_journal_panel_copies_clears_and_widens()
    {
        var root = Stand.Root();
        var window = Stand.Open();
        File.WriteAllText(Path.Combine(root, "input", "a.txt"), "a");
        window.ById<Button>("run_list").Press();
        await Finished(window, "готово");
        window.Named<Button>("CopyLogButton").Press();
        // Reading the clipboard is asynchronous, so the wait polls until the copied log holds
        // a.txt.
        await Stand.Until(() => window.Clipboard!.TryGetTextAsync().Result?.Contains("a.txt") == true);
        window.Named<Button>("WideLogButton").Press();
        // Widening the journal hides the folder frame.
        Assert.False(window.Named<Border>("IoFrame").IsVisible);
        window.Named<Button>("ClearLogButton").Press();
        Assert.Empty(window.Named<StackPanel>("LogPages").Children);
    }

    [AvaloniaFact]
    public void Language_and_look_switch_the_whole_window_and_are_kept()
    {
        Stand.Root();
        var settings = new Settings();
        var window = Stand.Open(settings);
        try
        {
            window.Named<ToggleButton>("LangEn").Press();
            // The language choice is saved to settings at once.
            Assert.Equal("en", Settings.Load().LanguageInUse);
            Assert.Contains("FILES", window.ById<ToggleButton>("tab_files").GetLogicalDescendants().OfType<TextBlock>().Select(block => block.Text));
            Assert.Equal("ready to work", window.Status());
            Assert.Equal("SOURCE", window.GetLogicalDescendants().OfType<TextBlock>().First(block => block.Classes.Contains("ioname")).Text);
            window.Named<ToggleButton>("LangRu").Press();
            Assert.Equal("готово к работе", window.Status());

            // Vault is the dark look; its AppBg ink is kept to compare against the light one.
            window.Named<MenuItem>("ThemeVault").Press();
            var dark = App.Ink("AppBg");
            window.Named<MenuItem>("ThemeLight").Press();
            Assert.Equal(ThemeVariant.Light, Application.Current!.RequestedThemeVariant);
            Assert.True(window.Named<MenuItem>("ThemeLight").IsChecked);
            Assert.NotEqual(((ISolidColorBrush)dark).Color, ((ISolidColorBrush)App.Ink("AppBg")).Color);
            Assert.Equal("light", Settings.Load().Look);
            // A button built before the switch shows the new ButtonBg, so the look reaches
            // existing controls.
            Assert.Equal(((ISolidColorBrush)App.Ink("ButtonBg")).Color, ((ISolidColorBrush)window.Named<Button>("ResetPathsButton").Background!).Color);
        }
        finally
        {
            // Language and theme are process-wide and are reset for the next tests.
            Lang.Set("ru");
            Application.Current!.RequestedThemeVariant = App.VaultDark;
        }
    }

    [AvaloniaFact]
    public void Window_size_and_place_come_back()
    {
        Stand.Root();
        var window = Stand.Open(new Settings());
        // Size and position are saved on close and come back through Settings.Load for the next
        // window.
        window.Width = 1234;
        window.Height = 777;
        window.Position = new PixelPoint(40, 30);
        window.Close();
        var again = Stand.Open(Settings.Load());
        Assert.Equal(1234, again.Width);
        Assert.Equal(777, again.Height);
        Assert.Equal(new PixelPoint(40, 30), again.Position);
    }
}
