using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using Avalonia.Threading;
using ObdaZa.Core;
using ObdaZa.Views;

namespace ObdaZa;

public partial class MainWindow : Window
{
    /// Части раздела для вкладки: (ключ блока, первая карточка блока) - по одной на блок; если карточек с полями не
    /// больше одной, частей нет.
    private List<(string, Node)> PartsOf(Node section)
    {
        List<(string, Node)> parts = new();

        // Parts come only from leaf cards; a card with children is never a part, and a block key
        // already taken is skipped, so each block is listed once and by its first leaf card in
        // order.
        foreach ((Node host, List<Node> guests) in section.Cards())
        {
            if (host.Children.Count > 0 || parts.Any(block => block.Item1 == BlockKey(host)))
            {
                continue;
            }

            parts.Add((BlockKey(host), host));
        }

        // Counted over leaf cards that have form fields; with zero or one such card the section is
        // not split and an empty list is returned, even when several blocks were collected above.
        bool single = section.Cards().Count(card => card.Card.Children.Count == 0 && card.Card.FormFields.Any()) <= 1;

        return single ? new List<(string, Node)>() : parts;
    }

    /// Часть, выбранная в прошлый раз, а если раньше не выбирали или выбранной больше нет - первая по порядку.
    private string PartOf(Node section, List<(string, Node)> parts)
    {
        // An empty key means "no parts": callers treat a zero-length key as showing every card of
        // the section.
        if (parts.Count == 0)
        {
            return "";
        }

        // The remembered key is used only if it still names one of the current parts; otherwise
        // the first part wins, so a changed manifest never leaves the row with nothing checked.
        return _partOf.TryGetValue(section.Id, out string? kept) && parts.Any(part => part.Item1 == kept)
            ? kept!
            : parts[0].Item1;
    }

    /// Кнопки выбора части раздела над карточками (на вкладках с одним набором полей их нет и полоса
    /// ничего не занимает).
    private void BuildParts(Node section, List<(string, Node)> parts, string shown)
    {
        PartRow.Children.Clear();
        PartRow.ColumnDefinitions.Clear();
        // With no parts the row is hidden, so it takes no room above the cards.
        PartRow.IsVisible = parts.Count > 0;

        foreach ((string key, Node node) in parts)
        {
            StackPanel row = new()
            {
                Orientation = Avalonia.Layout.Orientation.Horizontal,
                Spacing = 7,
                HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Center
            };

            Avalonia.Controls.Shapes.Path? sign = SignOf(node);

            if (sign != null)
            {
                row.Children.Add(sign);
            }

            row.Children.Add(new TextBlock
            {
                Classes = { "bigname" },
                Text = Upper(node.BlockName.Length > 0 ? node.BlockName : node.Name)
            });

            ToggleButton toggle = new()
            {
                Classes = { "switch", "part" },
                Content = row,
                Tag = key,
                IsChecked = key == shown
            };

            AutomationProperties.SetAutomationId(toggle, "part_" + node.Id);
            ToolTip.SetTip(toggle, TipOf(node));
            toggle.Click += (_, _) =>
            {
                // The choice is remembered per section id, so coming back to the tab shows the
                // same part; the whole card area is rebuilt rather than toggling buttons in place.
                _partOf[section.Id] = key;
                BuildCards();
            };

            // A fixed 6-pixel gap column goes between buttons only, never before the first; each
            // button then takes the last star column, so three parts use five columns.
            if (PartRow.ColumnDefinitions.Count > 0)
            {
                PartRow.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(6)));
            }

            PartRow.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            Grid.SetColumn(toggle, PartRow.ColumnDefinitions.Count - 1);
            PartRow.Children.Add(toggle);
        }
    }

    /// <summary>
    ///     Карточки показанной вкладки: у карточки с полями - кнопки её пункта и пришедших к нему, под ними поля
    ///     манифеста; пункты без полей собираются кнопками в общую карточку блока. Если раздел разделён на части
    ///     (<see cref="BuildParts" />), показывается только выбранная. Поля неизвестного вида, поля без вариантов и
    ///     недостающие значки пишутся в журнал по одному разу.
    /// </summary>
    private void BuildCards()
    {
        // Everything built for the previous tab is dropped first: form state, the button lists
        // used by ApplyBusy and ShowChanged, and the scroll position.
        Cards.Children.Clear();
        CardsNote.IsVisible = false;
        _form.Forget();
        _runButtons.Clear();
        _resetButtons.Clear();
        CardScroll.Offset = new Vector();
        // Hidden here so that a tab of null leaves no stale part row; BuildParts turns it back on
        // when there are parts.
        PartRow.IsVisible = false;

        if (_tab == null)
        {
            return;
        }

        List<(string, Node)> parts = PartsOf(_tab);
        string shown = PartOf(_tab, parts);
        BuildParts(_tab, parts, shown);

        Dictionary<string, WrapPanel> sharedBlocks = new();

        foreach ((Node host, List<Node> guests) in _tab.Cards())
        {
            if (host.Children.Count > 0)
            {
                // Cards with children are not shown; their ids are only recorded.
                _nested.Add(host.Id);

                continue;
            }

            if (shown.Length > 0 && BlockKey(host) != shown)
            {
                continue;
            }

            // When a part is chosen the part button already carries the block name, so card
            // headers drop it to avoid showing it twice.
            bool named = shown.Length == 0;

            if (host.FormFields.Any())
            {
                Cards.Children.Add(Card(host, guests, named));
            }
            else
            {
                string id = BlockKey(host);

                // Cards without fields of one block share a single card made on first sight; later
                // ones just add their run button to its wrap panel.
                if (!sharedBlocks.TryGetValue(id, out WrapPanel? shared))
                {
                    shared = new WrapPanel { Orientation = Avalonia.Layout.Orientation.Horizontal };
                    sharedBlocks[id] = shared;

                    StackPanel inner = new();

                    if (named)
                    {
                        inner.Children.Add(new TextBlock
                        {
                            Classes = { "grp", "cardname" },
                            Text = Upper(host.BlockName.Length > 0 ? host.BlockName : _tab.Name)
                        });
                    }

                    inner.Children.Add(shared);
                    Cards.Children.Add(new Border { Classes = { "opcard" }, Child = inner });
                }

                shared.Children.Add(RunButton(host));
            }
        }

        // Set Add returns false for names already seen, so each unknown kind, option-less field or
        // missing sign reaches the journal only once per window, however often the tab is rebuilt.
        List<string> unknown = _form.Unknown.Where(_unknownKinds.Add).ToList();
        List<string> noOptions = _form.NoOptions.Where(_noOptions.Add).ToList();
        List<string> noSign = _form.NoSign.Concat(_noSign).Where(_noSignSaid.Add).ToList();
        // Cleared after reading, so the next build reports only what it finds itself.
        _form.Unknown.Clear();
        _form.NoOptions.Clear();
        _form.NoSign.Clear();

        if (unknown.Count > 0)
        {
            Journal.Add(Lang.F("[окно] поля неизвестного вида не показаны: {0}", string.Join("; ", unknown)));
        }

        if (noOptions.Count > 0)
        {
            Journal.Add(Lang.F("[окно] у поля нет вариантов: {0}", string.Join("; ", noOptions)));
        }

        if (noSign.Count > 0)
        {
            Journal.Add(Lang.F("[окно] в наборе значков окна нет: {0}", string.Join("; ", noSign)));
        }

        // Buttons made just now start enabled; this brings them in line with a running or clearing
        // job and the reset arrows in line with current values.
        ApplyBusy();
        ShowChanged();
    }

    /// Карточка одного пункта: в шапке имя блока, стрелка сброса полей и кнопки запуска пришедших пунктов и самого
    /// пункта; под шапкой - поля его манифеста.
    private Control Card(Node node, List<Node> guests, bool named = true)
    {
        List<Field> fields = node.FormFields.ToList();

        Grid head = new() { ColumnDefinitions = new ColumnDefinitions("*,Auto") };

        if (named && node.BlockName.Length > 0)
        {
            head.Children.Add(new TextBlock
            {
                Classes = { "grp", "cardname", "inhead" },
                Text = Upper(node.BlockName)
            });
        }

        StackPanel actions = new() { Orientation = Avalonia.Layout.Orientation.Horizontal };

        // The reset arrow acts only on this card's fields, not on the guests' run buttons beside
        // it.
        actions.Children.Add(ResetButton(fields));

        foreach (Node guest in guests)
        {
            actions.Children.Add(RunButton(guest, true));
        }

        // The card's own run button comes last, after the guests' buttons.
        actions.Children.Add(RunButton(node, true));
        Grid.SetColumn(actions, 1);
        head.Children.Add(actions);

        StackPanel inner = new()
        {
            Children =
            {
                head,
                _form.Build(node)
            }
        };

        foreach (Node item in guests.Prepend(node))
        {
            // Called right after Build, so Built belongs to this card; the card and each guest map
            // to the same built form.
            _builtOf[item.Id] = _form.Built;
        }

        return new Border { Classes = { "opcard" }, Child = inner };
    }

    /// Кнопка запуска: в шапке карточки - с именем пункта прописными, в общей карточке блока - со значком, именем и
    /// описанием.
    private Button RunButton(Node node, bool ofForm = false)
    {
        Button button = new() { Tag = node };

        if (ofForm)
        {
            button.Classes.Add("act");

            if (node.Dangerous)
            {
                button.Classes.Add("actburn");
            }

            button.Content = Upper(node.Name);
            // Only notes a sign the icon set lacks; the header button shows no sign.
            SignOf(node);
        }
        else
        {
            button.Classes.Add(node.Dangerous ? "warn" : "run");
            button.Classes.Add("go");
            button.Content = Face(SignOf(node, "play"), node.Name, node.About);
        }

        AutomationProperties.SetAutomationId(button, "run_" + node.Id);
        // The long tooltip is used only when there is both a description and a tip and they
        // differ; otherwise the shared TipOf text is shown.
        ToolTip.SetTip(button,
            ofForm && node.About.Length > 0 && node.Tip.Length > 0 && node.Tip != node.About
                ? node.Name + "\n" + node.About + "\n\n" + node.Tip
                : TipOf(node));

        if (ofForm)
        {
            ToolTip.SetShowDelay(button, 400);
        }

        button.Click += (_, _) => Press(node);
        _runButtons.Add(button);
        // Every node given a run button is recorded here, whether in a card header or a shared
        // block card.
        _withButton.Add(node.Id);

        return button;
    }

    /// Стрелка возврата в шапке карточки: возвращает к умолчаниям манифеста лишь её поля, не всю страницу.
    private Button ResetButton(List<Field> fields)
    {
        Button button = new()
        {
            Classes = { "tool", "io" },
            Content = Icons.Sign("undo-2"),
            VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 2, 0)
        };

        ToolTip.SetTip(button, Lang.T("К умолчаниям: вернуть настройки этой карточки к значениям манифеста."));
        button.Click += (_, _) => _values.Reset(fields);
        _resetButtons.Add((button, fields));

        return button;
    }

    /// Стрелка возврата доступна, только пока хоть одно поле её карточки отличается от умолчания манифеста.
    private void ShowChanged()
    {
        foreach ((Button button, List<Field> fields) in _resetButtons)
        {
            // Disabled when no field differs from the manifest default, so a click would change
            // nothing.
            button.IsEnabled = fields.Any(_values.IsChanged);
        }
    }

    /// <summary>
    ///     Пункт, который запускается с клавиатуры: единственный запускаемый пункт с полями на показанной части
    ///     вкладки; если таких нет или их несколько - ничего.
    /// </summary>
    private Node? CardOperation()
    {
        if (_tab is not { } tab)
        {
            return null;
        }

        // Uses the same part choice as BuildCards, so the keyboard runs only what is on screen.
        string shown = PartOf(tab, PartsOf(tab));

        var runnable = tab.Cards()
            .Where(card => card.Card.Runs && card.Card.FormFields.Any() && card.Card.Children.Count == 0
                                           && (shown.Length == 0 || BlockKey(card.Card) == shown))
            .ToList();

        // With none or several runnable cards there is no single target, and null is returned.
        return runnable.Count == 1 ? runnable[0].Card : null;
    }

    private void WireRun()
    {
        _runner.Output += OnOutput;
        _runner.RunningChanged += _ => ApplyBusy();
        _runner.Finished += OnFinished;
        StopButton.Click += (_, _) => StopRun(false);
        _clock.Tick += (_, _) => ShowClock();

        // Tunnel routing catches Ctrl+Enter before a focused text box or other control can handle
        // it.
        AddHandler(KeyDownEvent, (_, e) =>
        {
            // Only Ctrl with no other modifier counts; Ctrl+Shift+Enter is ignored.
            if (e.Key != Key.Enter || e.KeyModifiers != KeyModifiers.Control)
            {
                return;
            }

            e.Handled = true;

            // Focus moves away from the edited field before running, so the value being typed is
            // committed first.
            Shell.Focus();

            if (CardOperation() is { } node)
            {
                Press(node);
            }
            else
            {
                Say("в разделе несколько операций: нажмите кнопку нужной", false, true);
            }
        }, RoutingStrategies.Tunnel);
    }

    /// Идёт запуск или очистка папок: новая операция и правка путей ждут их конца.
    private bool Busy => _runner.Running || _clearing;

    private void ApplyBusy()
    {
        // Run buttons also need a loaded manifest and a ready door; path controls depend only on
        // Busy.
        bool idle = !Busy && _manifest != null && Door.Ready;

        foreach (Button button in _runButtons)
        {
            button.IsEnabled = idle;
        }

        foreach (Button button in _topRunButtons)
        {
            button.IsEnabled = idle;
        }

        foreach (Control control in new Control[] { SourceBox, TargetBox, PickFolderButton, PickTargetButton, ResetPathsButton, ClearFoldersButton })
        {
            control.IsEnabled = !Busy;
        }

        StopButton.IsVisible = _runner.Running;
        // Stays visible but disabled once a stop was asked, so it cannot be asked twice.
        StopButton.IsEnabled = _runner.Running && !_stopAsked;

        if (!_runner.Running)
        {
            Title = AppTitle;
        }
    }

    /// <summary>
    ///     Запускает пункт манифеста: проверяет, что ничего не мешает, собирает значения полей, у опасного пункта
    ///     просит подтверждения и передаёт запуск в <see cref="Begin" />.
    /// </summary>
    private async void Press(Node node)
    {
        if (node == null || !node.Runs)
        {
            return;
        }

        if (_runner.Running)
        {
            Say("идёт другая операция");

            return;
        }

        if (_clearing)
        {
            Say("идёт очистка папок: дождитесь её конца");

            return;
        }

        // Missing manifest or a door problem: the reason goes to the journal and the status line
        // only points there.
        if (_manifest == null || Door.Trouble is { Length: > 0 })
        {
            if (Door.Trouble is { Length: > 0 } lacked)
            {
                Journal.Add(Lang.T("[окно] ") + lacked, LogTone.Bad);
            }

            Say("запуск невозможен: причина в журнале");

            return;
        }

        if (PathJustRefused())
        {
            Say(Lang.F("запуск отменён - введённый путь не принят: {0}", _pathRefused));

            return;
        }

        // Папки запуска запоминаются до подтверждения опасного пункта.
        string source = _source;
        string target = _target;

        // Only checkbox fields with a positive minimum are checked; the first one short of its
        // count stops the run.
        foreach (Field field in node.FormFields.Where(field => field.Kind == "checkboxes" && field.MinSelected > 0))
        {
            if (_values.Picked(field).Count < field.MinSelected)
            {
                Say(Lang.F("«{0}»: отметьте не меньше {1}", field.Name, field.MinSelected));

                return;
            }
        }

        // Values are gathered before the dialog, so edits made while it is open do not reach this
        // run.
        string values = _values.ForDoor(node);
        // Поля пункта, изменённые пользователем: они идут в строку запуска в журнале.
        Dictionary<string, string> changed = _values.ChangedOf(node);

        if (node.Dangerous)
        {
            List<string> says = new();

            // The dialog shows the tip, or the description when there is no tip, never both.
            if (node.Tip.Length > 0)
            {
                says.Add(node.Tip);
            }
            else if (node.About.Length > 0)
            {
                says.Add(node.About);
            }

            // A null answer means the user declined or closed the dialog.
            if (await Dialog.Ask(this, Lang.F("Выполнить «{0}»?", PathName(node)), says, "ВЫПОЛНИТЬ",
                    Tone.Danger) == null)
            {
                return;
            }

            // Пока шёл диалог, могла начаться другая операция или окно могли закрыть.
            if (Busy || !IsVisible)
            {
                return;
            }
        }

        Begin(node, source, target, values, changed);
    }

    /// Имя пункта вместе с именем родителя: для подтверждения, журнала и заголовка окна.
    private static string PathName(Node node) =>
        node.Parent is { } parent ? parent.Name + " → " + node.Name : node.Name;

    /// Заводит запуск: пишет его строку в журнал, готовит значения для двери и включает прогресс и часы.
    private void Begin(Node node, string source, string target, string values, Dictionary<string, string> changed)
    {
        _runName = PathName(node);
        _started = DateTime.Now;
        _finish = null;
        _stopAsked = _killed = false;
        ClearLogPanel();
        Journal.Add("===== " + _runName + " =====");
        Journal.Add(Lang.T("[окно] ") + Door.RunLine(node.Id, source, target, changed));

        // A failed prepare is reported as a finish with code -1, so the usual end path runs even
        // though nothing started.
        if (!Door.Prepare(values))
        {
            OnFinished(-1);

            return;
        }

        // If the runner refuses to start, progress, clock and title are left untouched.
        if (!_runner.Start(Door.Make(Door.RunArgs(node.Id, source, target))))
        {
            return;
        }

        SetState("run");
        Say(_runName);
        Title = "ObdaZa — " + _runName;
        ProgressBar.IsVisible = true;
        ProgressBar.IsIndeterminate = true;
        CourseText.Text = "";
        ShowClock();
        _clock.Start();
    }

    /// Строки вывода: служебные события двери разбираются (прогресс, пульс, конец), остальное идёт в журнал.
    private void OnOutput(IReadOnlyList<string> lines)
    {
        List<string> plain = new(lines.Count);
        string? pulse = null;

        foreach (string line in lines)
        {
            DoorEvent? doorEvent = Door.Read(line);

            if (doorEvent == null)
            {
                plain.Add(line);
                // Only a pulse with no plain line after it is kept; any later plain line cancels
                // it.
                pulse = null;

                continue;
            }

            switch (doorEvent.Kind)
            {
                case "progress":
                    ShowProgress(doorEvent.Progress);

                    break;
                case "pulse":
                    pulse = doorEvent.Pulse;

                    break;
                case "finished":
                    // Only the last finish event of the batch is kept.
                    _finish = doorEvent;

                    break;
            }
        }

        Journal.Show(plain);

        // A pending pulse is shown instead of hiding, even if plain lines came before it.
        if (pulse != null)
        {
            ShowPulse(pulse);

            return;
        }

        if (plain.Count > 0)
        {
            HidePulse();
        }
    }
}
