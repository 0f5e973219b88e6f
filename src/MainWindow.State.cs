/*
 * Holds the main window's shared state and wires its startup. The constructor restores placement,
 * hooks up every control, loads the manifest through Door, seeds the folder history with the
 * product's input and output, and builds the tabs before the first status message. A folder
 * changes by typing, dropping, reset or the pick buttons, through Choose, which updates the box,
 * the history and the pins; `Busy` holds paths still while a run is going. Status text goes
 * through Say, where a five-second timer returns a transient message to the steady one. Journal
 * lines arrive by event, are moved onto the UI thread and are capped at LogLimit. Language and
 * theme choices are saved to Settings, and SelfCheck clicks through the built tabs to report their
 * coverage as JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using ObdaZa.Core;
using ObdaZa.Views;

namespace ObdaZa;

/// <summary>Сердце окна: поля состояния, сборка и проводка разметки, строка состояния, журнал, язык, тема и самопроверка.</summary>
public partial class MainWindow : Window
{
    private const string AppTitle = "ObdaZa";
    private const int StopWaitSeconds = 120;
    // Lines the journal panel keeps.
    private const int LogLimit = 3000;
    // How long a window closed under a run waits for it to stop.
    private const int CloseWaitMilliseconds = 3000;

    private readonly Settings _settings;
    private readonly Runner _runner = new();
    private readonly Values _values = new();
    private readonly Form _form;
    private readonly DispatcherTimer _clock = new() { Interval = TimeSpan.FromSeconds(1) };
    // A transient status message gives way to the steady one when this ticks.
    private readonly DispatcherTimer _calm = new() { Interval = TimeSpan.FromSeconds(5) };
    /// <summary>
    /// Stays null when Door.Load fails, so every use goes through `?.` and falls back to folders
    /// beside the door. SelfCheck then reports not ok.
    /// </summary>
    private Manifest? _manifest;
    private PathHistory? _history;
    /// <summary>
    /// These hold full paths, while the boxes show `Paths.Short` of them. TakeTyped compares the
    /// box text against that short form to tell whether anything was edited.
    /// </summary>
    private string _source = "", _target = "";
    private Node? _tab;
    private readonly Dictionary<string, string> _partOf = new();
    private readonly List<Button> _runButtons = new(), _topRunButtons = new();
    private readonly List<(Button, List<Field>)> _resetButtons = new();
    // Operations with a run button, hosts of nested cards, and what was already said once.
    private readonly HashSet<string> _withButton = new(), _nested = new(), _noSign = new(), _unknownKinds = new(), _noOptions = new(), _noSignSaid = new();
    /// <summary>
    /// Maps an operation id to the ids of its fields that were built. SelfCheck counts any form
    /// field absent from this map as unbuilt.
    /// </summary>
    private readonly Dictionary<string, HashSet<string>> _builtOf = new();
    private bool _clearing, _closeAfterClearing, _closeAfterRun, _closeAsking, _stopAsked, _killed;
    /// <summary>
    /// `_pathRefused` holds the last typed source that was refused. Together with `_refusedAt` it
    /// drives PathJustRefused, and Choose clears it.
    /// </summary>
    private string _steady = "", _runName = "", _pathRefused = "";
    private DateTime _started, _refusedAt;
    private DoorEvent? _finish;
    private DispatcherTimer? _killTimer;
    /// <summary>
    /// Keeps each clear item with its untranslated header, so the flyout can translate the headers
    /// again on every opening.
    /// </summary>
    private readonly List<(MenuItem Item, string Header)> _clearItems = new();

    /// <summary>
    /// Restore runs before the window is shown, so the saved size, place and maximized state apply
    /// from the start.
    /// </summary>
    public MainWindow(Settings settings)
    {
        _settings = settings;
        _form = new Form(_values);
        InitializeComponent();
        Restore();
        foreach (var block in new[] { StatusText, StateText, CardsNote, VersionText }) Lang.Follow(block);
        // Unsubscribed on Closed, so lines added after the window closes no longer reach its
        // panel.
        Journal.Lines += ShowLines;
        Closed += (_, _) => Journal.Lines -= ShowLines;
        Wire();

        // A null manifest leaves the window usable: Door.Trouble is shown in the cards note and
        // written to the journal. The tabs are still built.
        _manifest = Door.Load();
        if (_manifest == null)
        {
            CardsNote.Text = Door.Trouble;
            CardsNote.IsVisible = true;
            Journal.Add(Lang.T("[окно] ") + Door.Trouble, LogTone.Bad);
        }
        // The history file lives in the configuration folder. It is first seeded with the
        // product's input and output folders.
        _history = new PathHistory(Path.Combine(Paths.Config, "gui-history.json"));
        var (input, output) = Folders();
        _history.EnsureInitial(input, output);
        // Show, not Choose: the starting folders fill the boxes without being remembered again in
        // the history.
        Show(true, input);
        Show(false, output);
        ShowPins();
        BuildTabs();
        ShowVersion();
        ShowLanguage();
        ShowLook();
        SetState("idle");
        // Not transient, so this message becomes the steady text that later transient messages
        // return to.
        Say(_manifest == null ? "запуск невозможен: причина в журнале" : "готово к работе");
        // The window's texts are written in Russian, so the walk that translates them is only
        // needed for another language.
        if (Lang.Code != "ru") Lang.Walk(this);
    }

    private void Wire()
    {
        LangRu.Click += (_, _) => SetLanguage("ru");
        LangEn.Click += (_, _) => SetLanguage("en");
        foreach (var (item, look) in new[] { (ThemeVault, "vault"), (ThemeDark, "dark"), (ThemeCode, "codedark"), (ThemeLight, "light") })
            item.Click += (_, _) => SetLook(look);
        PickFolderButton.Click += (_, _) => PickFolder(true);
        PickTargetButton.Click += (_, _) => PickFolder(false);
        WireHistory(SourceHistoryButton, true);
        WireHistory(TargetHistoryButton, false);
        SourcePinButton.Click += (_, _) => TogglePin(true);
        TargetPinButton.Click += (_, _) => TogglePin(false);
        SourceOpenButton.Click += (_, _) => OpenFolder(_source);
        TargetOpenButton.Click += (_, _) => OpenFolder(_target);
        ResetPathsButton.Click += (_, _) => ResetPaths();
        ListFilesButton.Click += (_, _) => ListSource();
        var clear = new MenuFlyout();
        // Each entry carries which folders it clears: source only, target only, or both.
        foreach (var (header, source, target) in new[] { ("ИСТОЧНИК", true, false), ("НАЗНАЧЕНИЕ", false, true), ("ОБА", true, true) })
        {
            var item = new PressableMenuItem { Header = header };
            item.Click += (_, _) => ClearFolders(source, target);
            clear.Items.Add(item);
            _clearItems.Add((item, header));
        }
        // Headers are translated again each time the menu opens, so a language switch since the
        // last opening shows up.
        clear.Opening += (_, _) => { foreach (var (item, header) in _clearItems) item.Header = Lang.T(header); };
        ClearFoldersButton.Flyout = clear;
        // Either uses the local folder when there is no manifest or the manifest leaves this path
        // empty.
        LogsButton.Click += (_, _) => OpenFolder(Either(_manifest?.Paths.Logs, Paths.Logs));
        ReportsButton.Click += (_, _) => OpenFolder(Either(_manifest?.Paths.Report, Path.Combine(Paths.Root, "report")));
        ConfigButton.Click += (_, _) => OpenFolder(Either(_manifest?.Paths.Config, Paths.ProjectConfig));
        CopyLogButton.Click += (_, _) => CopyLog();
        ClearLogButton.Click += (_, _) => ClearLogPanel();
        // Hides or shows the input and output frame, giving the journal more room. The button is
        // marked "on" while the frame is hidden.
        WideLogButton.Click += (_, _) => { IoFrame.IsVisible = !IoFrame.IsVisible; WideLogButton.Classes.Set("on", !IoFrame.IsVisible); };
        foreach (var (box, source) in new[] { (SourceBox, true), (TargetBox, false) })
        {
            box.LostFocus += (_, _) => TakeTyped(source);
            // Only a bare Enter takes the path. Marking the key handled keeps it from going on to
            // other handlers.
            box.KeyDown += (_, e) => { if (e.Key == Key.Enter && e.KeyModifiers == KeyModifiers.None) { TakeTyped(source); e.Handled = true; } };
        }
        DragDrop.SetAllowDrop(this, true);
        // The drop handler sits on the whole window, so a folder dropped anywhere sets the source.
        AddHandler(DragDrop.DropEvent, (_, e) => DropFolder(e));
        _values.Changed += _ => ShowChanged();
        // The timer stops itself, so each transient message gets exactly one tick. It then puts
        // back the steady text and removes the warning colour.
        _calm.Tick += (_, _) => { _calm.Stop(); StatusText.Text = _steady; StatusText.Classes.Set("refused", false); };
        WireRun();
        Closing += OnClosing;
    }

    /// <summary>
    /// Null and empty both give the fallback: `Either("", "/x")` is "/x", `Either("/a", "/x")` is
    /// "/a".
    /// </summary>
    private static string Either(string? path, string fallback) => string.IsNullOrEmpty(path) ? fallback : path;

    /// <summary>The product's input and output folders, from the manifest or beside the door.</summary>
    private (string Input, string Output) Folders() =>
        (Either(_manifest?.Paths.Input, Path.Combine(Paths.Root, "input")), Either(_manifest?.Paths.Output, Path.Combine(Paths.Root, "output")));

    /// <summary>The product's own working folders named by the manifest (its root aside).</summary>
    private List<string> WorkingFolders => _manifest is not { } manifest ? new List<string>()
        : new[] { manifest.Paths.Input, manifest.Paths.Output, manifest.Paths.Workspace, manifest.Paths.Logs, manifest.Paths.Report, manifest.Paths.Config }
            .Where(path => !string.IsNullOrEmpty(path)).ToList();

    private void ShowVersion()
    {
        // The version from Paths wins; otherwise the manifest's is used. If both are empty, only
        // the operation count is shown, e.g. "операций 14".
        var version = Either(Paths.Version, _manifest?.Version ?? "");
        VersionText.Text = version.Length > 0 ? Lang.F("версия {0} · операций {1}", version, CountOperations()) : Lang.F("операций {0}", CountOperations());
    }

    #region Пути

    /// <summary>
    /// Stores the full path but displays the short form. Nothing is written to the history here.
    /// </summary>
    private void Show(bool source, string path)
    {
        if (source) _source = path; else _target = path;
        (source ? SourceBox : TargetBox).Text = Paths.Short(path);
    }

    /// <summary>Sets the folder and its box, remembers it in the history and refreshes the pins; a refused typed path no longer holds a run back.</summary>
    private void Choose(bool source, string path)
    {
        _pathRefused = "";
        Show(source, path);
        _history?.Remember(source, path);
        ShowPins();
    }

    /// <summary>
    /// The check runs on the thread pool. Any exception, such as one from a malformed path, counts
    /// as the folder being absent.
    /// </summary>
    private static Task<bool> FolderExists(string? path) => Task.Run(() =>
    {
        try { return !string.IsNullOrEmpty(path) && Directory.Exists(path); }
        catch { return false; }
    });

    private void ResetPaths()
    {
        // While a run is busy the paths stay as they are, and the user sees a warning instead.
        if (Busy) { Say("идёт операция: пути не меняются", true); return; }
        var (input, output) = Folders();
        // The history loses everything but its pins, then the two Choose calls remember input and
        // output again.
        _history?.ClearKeepPins();
        Choose(true, input);
        Choose(false, output);
        Say("пути возвращены к input и output", false, true);
    }

    /// <summary>A typed path is taken on Enter or when the box loses focus; a source that isn't there is refused.</summary>
    private void TakeTyped(bool source)
    {
        var box = source ? SourceBox : TargetBox;
        var held = source ? _source : _target;
        var typed = box.Text ?? "";
        // Text that still equals the held path's short form means nothing was edited. Losing focus
        // after no change neither checks nor remembers anything.
        if (typed == Paths.Short(held)) return;
        var path = Paths.Full(typed);
        // A path that resolves to nothing, or any edit made during a run, just puts the held path
        // back into the box.
        if (path.Length == 0 || Busy) { box.Text = Paths.Short(held); return; }
        // Checked here and now: a run pressed right after the box lost focus must already see the refusal.
        if (source && !Directory.Exists(path))
        {
            // Text and time feed PathJustRefused. Refused at 10:00:00, a run pressed at 10:00:01.5
            // is refused too; from 10:00:02 it is not. Only the source is checked; a typed target
            // is taken as it is.
            _pathRefused = typed;
            _refusedAt = DateTime.Now;
            box.Text = Paths.Short(held);
            Say(Lang.F("источника нет на диске: {0}", path), true);
            return;
        }
        Choose(source, path);
    }

    /// <summary>True for a moment after a typed path was refused, so the run pressed with it is refused too.</summary>
    private bool PathJustRefused() => _pathRefused.Length > 0 && DateTime.Now - _refusedAt < TimeSpan.FromSeconds(2);

    private void DropFolder(DragEventArgs e)
    {
        // Picks the first dropped item whose local path is an existing directory. Dropped files
        // and items without a local path (null, for which Directory.Exists is false) are skipped.
        var folder = e.DataTransfer.TryGetFiles()?.Select(item => item.TryGetLocalPath()).FirstOrDefault(Directory.Exists);
        if (folder == null) return;
        if (Busy) { Say("идёт операция: пути не меняются", true); return; }
        // A drop always sets the source, never the target.
        Choose(true, Paths.Full(folder));
    }

    private async void OpenFolder(string path)
    {
        // The existence check is awaited off the UI thread. A missing folder and a launcher that
        // reports failure each give their own warning.
        if (!await FolderExists(path)) { Say(Lang.F("папки нет на диске: {0}", path), true); return; }
        if (!await Launcher.LaunchDirectoryInfoAsync(new DirectoryInfo(path))) Say(Lang.F("папка не открылась: {0}", path), true);
    }

    /// <summary>The folder's drive and whether what is deleted there can come back.</summary>
    private static string LocationForAsk(string path)
    {
        string root;
        // For `C:\data\in` the root is `C:\`. If resolving throws or gives no root, the path
        // itself is shown instead.
        try { root = Path.GetPathRoot(Path.GetFullPath(path)) ?? path; }
        catch { root = path; }
        return Lang.F("{0}: {1}", root, Lang.T(RecycleNote(path)));
    }

    #endregion

    #region Строка состояния

    /// <summary>
    /// The status line. A transient message gives way to the steady one after a while; a warning is
    /// coloured. The text is the Russian source: Follow shows it in the window's language.
    /// </summary>
    private void Say(string text, bool warn = false, bool transient = false)
    {
        StatusText.Text = text;
        StatusText.Classes.Set("refused", warn);
        // Stopping first restarts the countdown. Two transient messages a second apart leave the
        // second visible for the full five seconds.
        _calm.Stop();
        if (transient) _calm.Start();
        else _steady = text;
    }

    private void SetState(string state)
    {
        foreach (var name in States)
        {
            // Exactly one state name is marked on the dot and the label. A name outside States
            // marks none.
            StateDot.Classes.Set(name, name == state);
            StateText.Classes.Set(name, name == state);
        }
        // StateText follows the language (set up in the constructor), so the Russian label is what
        // is set here. Any unknown state shows the waiting label.
        StateText.Text = state switch
        {
            "run" => "ИДЁТ",
            "done" => "ГОТОВО",
            "partial" => "НЕ ПОЛНОСТЬЮ",
            "failed" => "ОШИБКА",
            "stopped" => "ОСТАНОВЛЕНО",
            _ => "ОЖИДАНИЕ",
        };
    }

    #endregion

    #region Журнал

    private void ShowLines(IReadOnlyList<LogLine> lines)
    {
        // Lines may be added from any thread; the panel is the window's.
        if (!Dispatcher.CheckAccess()) { Dispatcher.Post(() => ShowLines(lines)); return; }
        // Only a reader already at the end is taken along to the new end.
        var follow = LogScroll.Offset.Y + LogScroll.Viewport.Height >= LogScroll.Extent.Height - 40;
        foreach (var line in lines)
        {
            var block = new SelectableTextBlock { Text = line.Text, TextWrapping = TextWrapping.Wrap, FontWeight = line.Bold ? FontWeight.Bold : FontWeight.Normal };
            // The colour is bound to a resource key, not copied, so a theme switch recolours lines
            // already shown.
            BindResource(block, TextBlock.ForegroundProperty, Journal.ToneKey(line.Tone));
            LogPages.Children.Add(block);
        }
        // The oldest lines go first. With 2990 shown and 25 arriving, the first 15 are removed,
        // leaving 3000.
        if (LogPages.Children.Count > LogLimit) LogPages.Children.RemoveRange(0, LogPages.Children.Count - LogLimit);
        // Posted at background priority so the scroll happens after the new blocks have been laid
        // out.
        if (follow) Dispatcher.UIThread.Post(LogScroll.ScrollToEnd, DispatcherPriority.Background);
    }

    private void ClearLogPanel() => LogPages.Children.Clear();

    private async void CopyLog()
    {
        // Copies only what the panel still holds: lines cleared or trimmed away are not included.
        var text = string.Join(Environment.NewLine, LogPages.Children.OfType<TextBlock>().Select(block => block.Text));
        // Without a clipboard nothing is copied and no message is shown.
        if (Clipboard is not { } clipboard) return;
        await clipboard.SetTextAsync(text);
        Say("журнал скопирован", false, true);
    }

    /// <summary>The brush if it reads on the journal's ground, else the fallback's.</summary>
    private static IBrush ReadableInJournal(string key, string fallback)
    {
        var ink = App.Ink(key);
        // The ratio is computed only when both the brush and the journal background are solid
        // colours; any other brush is returned as it is. A ratio below 3 switches to the fallback
        // key.
        return ink is ISolidColorBrush solid && App.Ink("AppBg") is ISolidColorBrush ground && Contrast(solid.Color, ground.Color) < 3 ? App.Ink(fallback) : ink;

        static double Contrast(Color a, Color b)
        {
            double one = Luma(a) + 0.05, two = Luma(b) + 0.05;
            // Contrast ratio of relative luminances plus 0.05 each. Pure white on pure black gives
            // 1.05 / 0.05 = 21; equal colours give 1.
            return Math.Max(one, two) / Math.Min(one, two);
        }
        static double Luma(Color c) => 0.2126 * Linear(c.R) + 0.7152 * Linear(c.G) + 0.0722 * Linear(c.B);
        // Turns an sRGB channel into linear light: values up to 0.03928 are divided by 12.92, and
        // higher ones go through the 2.4 power curve.
        static double Linear(byte value) => value / 255.0 is var s && s <= 0.03928 ? s / 12.92 : Math.Pow((s + 0.055) / 1.055, 2.4);
    }

    #endregion

    #region Язык, тема, место окна

    private void SetLanguage(string code)
    {
        Lang.Set(code);
        // The code is read back from Lang after Set, so what is saved is the language actually in
        // use.
        _settings.LanguageInUse = Lang.Code;
        _settings.Save();
        // Door-supplied names are picked when tabs and cards are built, so they are built again.
        BuildTabs();
        ShowVersion();
        Lang.Walk(this);
        ShowLanguage();
    }

    private void ShowLanguage()
    {
        LangRu.IsChecked = Lang.Code == "ru";
        // Any language other than Russian checks the English item.
        LangEn.IsChecked = Lang.Code != "ru";
    }

    private void SetLook(string look)
    {
        // Settings are saved and button tints refreshed even when there is no current application
        // to take the theme variant.
        if (Application.Current is { } app) app.RequestedThemeVariant = App.Variant(look);
        _settings.Look = look;
        _settings.Save();
        ButtonTints.Tint();
        ShowLook();
    }

    private void ShowLook()
    {
        // A saved look outside these four leaves every theme item unchecked.
        ThemeVault.IsChecked = _settings.Look == "vault";
        ThemeDark.IsChecked = _settings.Look == "dark";
        ThemeCode.IsChecked = _settings.Look == "codedark";
        ThemeLight.IsChecked = _settings.Look == "light";
    }

    private void Restore()
    {
        // Size is restored only when both values are positive; the position only once it has been
        // saved at least once.
        if (_settings.Width > 0 && _settings.Height > 0) { Width = _settings.Width; Height = _settings.Height; }
        if (_settings.Placed) { WindowStartupLocation = WindowStartupLocation.Manual; Position = new PixelPoint(_settings.X, _settings.Y); }
        if (_settings.Maximized) WindowState = WindowState.Maximized;
    }

    /// <summary>Keeps the size and place of a normal window, and whether it was maximized.</summary>
    private void SaveWindow()
    {
        _settings.Maximized = WindowState == WindowState.Maximized;
        // Size and place are taken only from a normal window, so a maximized or minimized window
        // keeps the last normal bounds for the next start.
        if (WindowState == WindowState.Normal)
        {
            _settings.Width = Width;
            _settings.Height = Height;
            _settings.X = Position.X;
            _settings.Y = Position.Y;
            _settings.Placed = true;
        }
        _settings.Save();
    }

    #endregion

    /// <summary>
    /// Walks every tab and part as a user would, then checks that each operation has a run button or
    /// sits in a nested card and that each field of it was built. Writes the report as JSON to the
    /// file; 0 when everything is covered.
    /// </summary>
    public async Task<int> SelfCheck(string file)
    {
        var tabs = new JsonArray();
        // The children are copied first, because clicking a tab can rebuild the part row while it
        // is being walked.
        foreach (var tab in TabRow.Children.OfType<ToggleButton>().ToList())
        {
            tab.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            foreach (var part in PartRow.Children.OfType<ToggleButton>().ToList())
            {
                part.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                // Waiting for a background-priority no-op lets the part's pending building and
                // layout finish before the next click.
                await Dispatcher.UIThread.InvokeAsync(() => { }, DispatcherPriority.Background);
            }
            // Records each tab's tag as the tabs are visited.
            tabs.Add((string?)tab.Tag);
        }
        var operations = _manifest?.Operations().ToList() ?? new List<Node>();
        // An operation counts as nested when any of its ancestors hosts nested cards, checked up
        // the Parent chain.
        bool Nested(Node node) => node.Parent is { } parent && (_nested.Contains(parent.Id) || Nested(parent));
        var missing = operations.Where(node => !_withButton.Contains(node.Id) && !_nested.Contains(node.Id) && !Nested(node)).Select(node => node.Id).ToList();
        // Nested operations are left out. For the rest, every form field missing from `_builtOf`
        // is listed as "operation.field".
        var unbuilt = operations.Where(node => !Nested(node))
            .SelectMany(node => node.FormFields.Where(field => !(_builtOf.TryGetValue(node.Id, out var built) && built.Contains(field.Id))).Select(field => node.Id + "." + field.Id))
            .ToList();
        // Without a manifest the check fails even if both lists are empty.
        var ok = _manifest != null && missing.Count == 0 && unbuilt.Count == 0;
        JsonArray List(IEnumerable<string> items) => new(items.Select(item => (JsonNode?)item).ToArray());
        var report = new JsonObject
        {
            ["ok"] = ok,
            ["trouble"] = Door.Trouble,
            ["tabs"] = tabs,
            ["operations"] = operations.Count,
            ["missing"] = List(missing),
            ["unbuilt"] = List(unbuilt),
            ["unknown_kinds"] = List(_unknownKinds),
            ["no_options"] = List(_noOptions),
            ["no_sign"] = List(_noSignSaid),
        };
        try
        {
            // Creates the report's folder first, so a report path in a new folder can still be
            // written.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file))!);
            File.WriteAllText(file, report.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }
        catch (Exception error)
        {
            Journal.Add(Lang.F("[окно] отчёт самопроверки не записан: {0}", error.Message), LogTone.Bad);
            // Exit codes: 2 when the report could not be written, 1 when the manifest is missing
            // or coverage has gaps, 0 when everything is covered.
            return 2;
        }
        return ok ? 0 : 1;
    }
}
