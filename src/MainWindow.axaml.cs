/*
 * Part of the main window that handles choosing the source and destination folders, the history
 * flyouts with pins, listing the source into the journal, clearing folder contents, and building
 * the tab row and top buttons from the manifest. The methods share the chosen paths in _source and
 * _target, the _history store and the Busy, _clearing and _tab state. Picking, history and
 * clearing each check Busy again after every await, because an operation can start while a dialog
 * or a disk check is pending. Clearing deletes only after one or two confirmations and a check
 * that both chosen paths are unchanged.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using ObdaZa.Core;
using ObdaZa.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ObdaZa;

/// <summary>
/// Main browser-control window.
/// It renders tabs, direct actions, the active card, and maintenance buttons from the manifest.
/// </summary>
public partial class MainWindow : Window
{
    private async void PickFolder(bool source)
    {
        // The source flag selects which side is changed: true for the source, false for the
        // destination.
        if (Busy) { Say("идёт операция: пути не меняются", true); return; }
        // Start the dialog at the folder already chosen, or next to it, so that it does
        // not show a Windows library with people and pictures while a real path is being picked.
        var held = source ? _source : _target;
        IStorageFolder? start = null;
        try
        {
            // If the held folder still exists the dialog starts in it; otherwise it starts in its
            // parent, and the empty check covers a path that has no parent.
            var from = await FolderExists(held) ? held : Path.GetDirectoryName(held);
            if (!string.IsNullOrEmpty(from) && await FolderExists(from)) start = await StorageProvider.TryGetFolderFromPathAsync(from);
        }
        catch { }
        var picked = await StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = Lang.T(source ? "Папка-источник" : "Папка назначения"),
            AllowMultiple = false,
            SuggestedStartLocation = start
        });
        if (Busy) return;                          // while the dialog was open, something started
        // An empty result means the dialog was cancelled; a folder with no local path is treated
        // the same way.
        if (picked.Count == 0 || picked[0].TryGetLocalPath() is not { } path) { Say("выбор отменён", false, true); return; }
        Choose(source, path);
    }

    private void WireHistory(Button button, bool source)
    {
        var flyout = new Flyout { Placement = PlacementMode.BottomEdgeAlignedRight };
        // The list is rebuilt on every opening, so the current selection, the pins and the disk
        // state are fresh each time.
        flyout.Opening += (_, _) => flyout.Content = HistoryList(source, flyout);
        button.Flyout = flyout;
    }

    private Control HistoryList(bool source, Flyout flyout)
    {
        var panel = new StackPanel { MinWidth = 420, MaxWidth = 760 };
        // With no history store the list is empty, and the "history is empty" note is shown.
        var entries = _history?.Entries(source) ?? new List<HistoryEntry>();
        var current = source ? _source : _target;
        var shown = new List<(Button, string)>();
        foreach (var entry in entries)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 7 };
            var tick = Icons.Sign("pin")!;
            // The pin sign is added to every row and only hidden when unpinned, so the path texts
            // of all rows line up.
            tick.Opacity = entry.Pinned ? 1 : 0;
            if (entry.Pinned) tick.Classes.Add("amber");
            row.Children.Add(tick);
            row.Children.Add(new TextBlock { Text = Paths.Short(entry.Path), TextTrimming = TextTrimming.CharacterEllipsis });
            var button = new Button { Classes = { "histrow" }, Content = row };
            // The row matching the current selection, compared ignoring case, gets the "current"
            // style.
            button.Classes.Set("current", string.Equals(entry.Path, current, StringComparison.OrdinalIgnoreCase));
            ToolTip.SetTip(button, entry.Path);
            var path = entry.Path;
            button.Click += async (_, _) =>
            {
                flyout.Hide();
                if (Busy) { Say("идёт операция: пути не меняются", true); return; }
                // Only the source must exist on disk; a destination from history can be chosen
                // even if it is missing.
                if (source && !await FolderExists(path)) { Say(Lang.F("источника нет на диске: {0}", path), true); return; }
                if (Busy) return;          // working can start while the folder is checked on disk
                Choose(source, path);
            };
            panel.Children.Add(button);
            shown.Add((button, path));
        }
        if (entries.Count == 0) panel.Children.Add(new TextBlock { Classes = { "note" }, Text = Lang.T("история пуста"), Margin = new Thickness(8, 4) });
        _ = MarkGone(shown);                       // some treasures get deleted by people
        return new ScrollViewer { MaxHeight = 420, HorizontalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Disabled, Content = panel };
    }

    private static async Task MarkGone(List<(Button button, string path)> shown)
    {
        // Existence checks run off the UI thread, and any error counts as gone; gone[i] belongs to
        // shown[i] because the list keeps the same order.
        var gone = await Task.Run(() => shown.Select(item => { try { return !Directory.Exists(item.path); } catch { return true; } }).ToList());
        for (var index = 0; index < shown.Count; index++) if (gone[index])
        {
            shown[index].button.Classes.Set("gone", true);
            ToolTip.SetTip(shown[index].button, Lang.F("нет на диске: {0}", shown[index].path));
        }
    }

    private void TogglePin(bool source)
    {
        // Flips the pin of whichever path is currently chosen on that side, then refreshes both
        // pin buttons.
        if (_history == null) return;
        var path = source ? _source : _target;
        var pinned = !_history.IsPinned(source, path);
        _history.SetPinned(source, path, pinned);
        ShowPins();
        Say(Lang.T(pinned ? "путь закреплён" : "закрепление снято"), false, true);
    }

    private void ShowPins()
    {
        if (_history == null) return;
        SourcePinButton.Classes.Set("on", _history.IsPinned(true, _source));
        TargetPinButton.Classes.Set("on", _history.IsPinned(false, _target));
    }

    private async void ListSource()
    {
        var source = _source;                       // whatever was true when the button was pressed
        // The button stays disabled until the finally block, so a second listing cannot start
        // while one is running.
        ListFilesButton.IsEnabled = false;
        try
        {
            var names = await Task.Run(() =>
            {
                var directory = new DirectoryInfo(source);
                // Null marks a missing folder, which differs from an empty folder that yields two
                // empty lists.
                if (!directory.Exists) return ((List<string>, List<string>)?)null;
                return (directory.EnumerateDirectories().Select(item => item.Name)
                        .OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase).ToList(),
                        directory.EnumerateFiles().Select(item => item.Name)
                        .OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase).ToList());
            });
            if (names == null) { Say(Lang.F("источника нет на диске: {0}", source), true); return; }
            var (folders, files) = names.Value;
            var report = new List<string> { Lang.F("[окно] в источнике {0}: папок {1}, файлов {2}", Paths.Short(source), folders.Count, files.Count) };
            // Folders and files share one numbering: with 2 folders and 3 files, the folders are 1
            // and 2 in brackets and the files are 3, 4 and 5, right-aligned to width 4.
            report.AddRange(folders.Select((name, index) => $"{index + 1,4}  [{name}]"));
            report.AddRange(files.Select((name, index) => $"{folders.Count + index + 1,4}  {name}"));
            Journal.List(report);
            Say(Lang.F("в источнике: папок {0}, файлов {1}", folders.Count, files.Count), false, true);
        }
        catch (Exception error) { Say(Lang.F("источник не прочитан: {0}", error.Message), true); }
        finally { ListFilesButton.IsEnabled = true; }
    }

    /// <summary>
    /// Deletes what is inside the source and/or destination folder.
    /// </summary>
    private async void ClearFolders(bool source, bool target)
    {
        // Source and target say which sides to clear. Nothing is deleted until every refusal check
        // and confirmation has passed.
        if (_runner.Running) { Say("идёт другая операция", true); return; }
        if (_clearing) { Say("очистка уже идёт", true); return; }
        var from = _source;
        var to = _target;                               // what is chosen right now: nothing is changed or deleted until the answer arrives
        var same = string.Equals(from, to, StringComparison.OrdinalIgnoreCase);
        var paths = new List<(bool isSource, string path)>();
        if (source) paths.Add((true, from));
        // When both sides point at the same folder, ignoring case, it is listed once as the
        // source, so it is not cleared twice.
        if (target && !(source && same)) paths.Add((false, to));
        var working = WorkingFolders;
        foreach (var (_, path) in paths)
        {
            // One refusal from FolderCleaner stops the whole request before any question is shown.
            var refusal = FolderCleaner.Refusal(path, working);
            if (!string.IsNullOrEmpty(refusal)) { Say(refusal, true); return; }
        }
        // Paths inside none of the working folders need an extra warning question before the usual
        // one.
        var outsidePaths = paths.Where(item => !working.Any(folder => IsWithin(item.path, folder))).ToList();
        if (outsidePaths.Count > 0)
        {
            var detail = new List<string> { "Будут удалены все файлы и вложенные папки - сборки вместе с их профилями: закладками, паролями, расширениями." };
            foreach (var (_, folder) in outsidePaths) { detail.Add(""); detail.Add(folder); detail.Add(LocationForAsk(folder)); }
            // A null answer means the user declined, and the method returns with nothing changed.
            if (await Dialog.Ask(this, "Очистить папку вне программы?", detail, "УДАЛИТЬ", Tone.Danger) == null) return;
        }
        var list = new List<string>();
        foreach (var (isSource, path) in paths) list.Add(Lang.F(isSource ? "ИСТОЧНИК: {0}" : "НАЗНАЧЕНИЕ: {0}", path));
        list.Add(""); list.Add("Сами папки остаются.");
        foreach (var folder in paths.Select(item => LocationForAsk(item.path)).Distinct()) list.Add(folder);
        if (await Dialog.Ask(this, "Удалить содержимое?", list, "УДАЛИТЬ", Tone.Danger) == null) return;
        if (Busy || !IsVisible) { Say("идёт другая операция", true); return; }      // operation could start while it is open
        // Deleting paths that no longer match the current selection would clear folders the user
        // has moved away from.
        if (!string.Equals(from, _source, StringComparison.OrdinalIgnoreCase) || !string.Equals(to, _target, StringComparison.OrdinalIgnoreCase))
        { Say("пути изменились, пока стоял вопрос: ничего не удалено", true); return; }   // nothing was put away yet
        // _clearing is set before ApplyBusy so the busy state shown on screen includes this
        // clearing.
        _clearing = true;
        ApplyBusy();
        // The value of _steady is saved before the progress message and put back after it.
        var steady = _steady;
        Say("очищаю…");
        _steady = steady;
        // The native window handle goes to the cleaner; it is zero when the platform gives none.
        var window = TryGetPlatformHandle()?.Handle ?? IntPtr.Zero;
        int cleared = 0, absent = 0;
        try
        {
            foreach (var (isSource, path) in paths)
            {
                // Folders are cleared one after another, each on a worker thread.
                var result = await Task.Run(() => FolderCleaner.Clear(path, working, window));
                if (result.Kind == "missing") { absent++; Journal.Add(Lang.F(isSource ? "[окно] ИСТОЧНИКА нет на диске, очищать нечего: {0}" : "[окно] НАЗНАЧЕНИЯ нет на диске, очищать нечего: {0}", result.Path)); }
                else
                {
                    cleared++;
                    Journal.Add(Lang.F(isSource ? "[окно] очищен ИСТОЧНИК: {0} · удалено {1}" : "[окно] очищено НАЗНАЧЕНИЕ: {0} · удалено {1}", result.Path, result.Removed));
                }
            }
            // Three outcomes: every folder was present; none was; or some were missing, and the
            // journal names which.
            if (absent == 0) Say("очищено", false, true);
            else if (cleared == 0) Say("папки нет на диске: очищать нечего", true);
            else Say("очищено не всё: одной из папок нет на диске - что именно, сказано в журнале", true);
        }
        catch (OperationCanceledException) { Say("очистка остановлена в вопросе Windows: удалено не всё", true); }
        catch (InvalidOperationException error) { Say(error.Message, true); }
        catch (Exception error) { Say(Lang.F("очистка не вышла: {0} - часть содержимого могла уже уйти", error.Message), true); }
        finally
        {
            _clearing = false;
            ApplyBusy();
            if (_closeAfterClearing) Close();   // a close asked for during clearing happens now
        }
    }

    /// <summary>
    /// Compares full paths ignoring case and trailing slashes. C:\A\B is within C:\A, but C:\AB is
    /// not, because a separator is added to the root before the prefix test. Any error returns
    /// false, and the path then counts as outside.
    /// </summary>
    private static bool IsWithin(string path, string folder)
    {
        try
        {
            var full = Path.GetFullPath(path).TrimEnd('\\', '/');
            var root = Path.GetFullPath(folder).TrimEnd('\\', '/');
            return string.Equals(full, root, StringComparison.OrdinalIgnoreCase) || full.StartsWith(root + "\\", StringComparison.OrdinalIgnoreCase);
        }
        catch { return false; }
    }

    // How many operations the manifest holds.
    private int CountOperations() => _manifest?.Operations().Count() ?? 0;

    private static string Upper(string text)
    {
        // Upper-cases by the current culture's rules.
        return text.ToUpper(System.Globalization.CultureInfo.CurrentCulture);
    }

    // Tooltip of a button or tab: the name, then the tip or else the description.
    private static string TipOf(Node node)
    {
        var lines = new List<string> { node.Name };
        if (node.Tip.Length > 0) lines.Add(node.Tip);
        else if (node.About.Length > 0) lines.Add(node.About);
        return string.Join("\n", lines);
    }

    // The sign that stands in front of a button or a tab. An unknown key is noted and the fallback is used.
    private Avalonia.Controls.Shapes.Path? SignOf(Node node, string fallback = "")
    {
        // An icon key that is set but unknown is recorded as "id: key"; an empty key is not
        // recorded.
        if (node.Icon.Length > 0 && !Icons.Has(node.Icon)) _noSign.Add(node.Id + ": " + node.Icon);
        // If the key gives no sign, the fallback is tried; the result can still be null.
        return Icons.Face(node.Icon, null, 10) ?? Icons.Face(fallback, null, 10);
    }

    // Face of a tab: the sign and the upper-case name in a row, the description under it.
    private static Control Face(Avalonia.Controls.Shapes.Path? sign, string name, string about)
    {
        var nameRow = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 7, HorizontalAlignment = HorizontalAlignment.Center };
        if (sign != null) nameRow.Children.Add(sign);
        nameRow.Children.Add(new TextBlock { Classes = { "bigname" }, Text = Upper(name) });
        var wrapper = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Children = { nameRow } };
        if (about.Length > 0) wrapper.Children.Add(new TextBlock { Classes = { "bigabout" }, Text = about });
        return wrapper;
    }

    private void BuildTabs()
    {
        if (_manifest == null) return;
        // Everything is rebuilt from scratch, so the method can run again after the manifest
        // changes.
        TabRow.Children.Clear(); TabRow.ColumnDefinitions.Clear(); TopButtons.Children.Clear(); _topRunButtons.Clear();
        var tabs = _manifest.Nodes.Where(node => !node.Direct).ToList();
        // The top row brings together actions that run immediately and do not need to share space in a wide tabs grid.
        foreach (var node in _manifest.Nodes)
            if (node.Direct) TopButtons.Children.Add(TopButton(node));
            else
            {
                var tab = new ToggleButton { Classes = { "switch", "bigtab" }, Tag = node.Id, Content = Face(SignOf(node), node.Name, node.About) };
                AutomationProperties.SetAutomationId(tab, "tab_" + node.Id);
                ToolTip.SetTip(tab, TipOf(node));
                tab.Click += (_, _) => SelectTab(node);
                // Tabs get star columns with a 6-pixel gap column between them: three tabs give
                // columns star, 6, star, 6, star, and the tabs sit in columns 0, 2 and 4.
                if (TabRow.ColumnDefinitions.Count > 0) TabRow.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(6)));
                TabRow.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
                Grid.SetColumn(tab, TabRow.ColumnDefinitions.Count - 1);
                TabRow.Children.Add(tab);
            }
        // Maintenance is part of the command set, but it belongs in the top row rather than a planning tab.
        foreach (var node in _manifest.Maintenance.Where(node => node.Runs && !node.Workbench)) TopButtons.Children.Add(TopButton(node));
        // The previously selected tab is kept if its Id still exists; otherwise the first tab is
        // selected.
        var before = tabs.FirstOrDefault(node => node.Id == _tab?.Id) ?? tabs.FirstOrDefault();
        if (before != null) SelectTab(before);
        // Applies the current busy state to the freshly made buttons.
        ApplyBusy();
    }

    private Button TopButton(Node node)
    {
        var content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        // Without a sign of its own, a dangerous node shows "eraser" and any other node shows
        // "play".
        var sign = SignOf(node, node.Dangerous ? "eraser" : "play");
        if (sign != null) content.Children.Add(sign);
        content.Children.Add(new TextBlock { Text = Upper(node.Name) });
        var button = new Button { Classes = { "small", "word" }, Tag = node, Content = content };
        button.Classes.Set("burn", node.Dangerous);
        AutomationProperties.SetAutomationId(button, "run_" + node.Id);
        ToolTip.SetTip(button, TipOf(node));
        button.Click += (_, _) => Press(node);
        // The button is registered in _topRunButtons, and the node's Id is noted in _withButton.
        _topRunButtons.Add(button); _withButton.Add(node.Id); return button;
    }

    private void SelectTab(Node node)
    {
        _tab = node;
        // Each tab's Tag holds its node Id, so only the matching tab stays checked.
        foreach (var child in TabRow.Children) if (child is ToggleButton toggle) toggle.IsChecked = (string?)toggle.Tag == node.Id;
        BuildCards();
    }

    /// <summary>
    /// Nodes with a non-empty Block share that key; others are keyed by their own Id.
    /// </summary>
    private static string BlockKey(Node host) => host.Block.Length > 0 ? host.Block : host.Id;
}
