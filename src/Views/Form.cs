/*
 * Builds the Avalonia controls for one node's form fields and keeps them in step with a shared
 * Values store in both directions. Build sorts the fields into group blocks. It lays out
 * half-width blocks in two balanced columns and stretches full-width blocks across. Each input's
 * factory writes edits through Values.Set and registers a repaint action under its field id, so
 * when Values raises Changed for an id, every control for that field rereads the stored value.
 * Build does not clear these registrations, so repaints from an earlier build stay registered
 * until Forget runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using ObdaZa.Core;

namespace ObdaZa.Views;

public sealed class Form
{
    /// <summary>
    /// Entries read "id: kind" for fields whose kind is not in FieldKinds.Known; such fields get no
    /// control. Neither Build nor Forget clears this list, so entries add up across builds.
    /// </summary>
    public List<string> Unknown { get; } = [];
    /// <summary>
    /// Entries read "id: message", added each time a choice or flag field with no options is built;
    /// the message is the field's OptionsError or the localized fallback.
    /// </summary>
    public List<string> NoOptions { get; } = [];
    /// <summary>
    /// Entries read "id=key: icon" for options whose icon Icons.Face could not resolve; those
    /// options fall back to a plain text caption.
    /// </summary>
    public List<string> NoSign { get; } = [];
    /// <summary>
    /// Ids of every field given a cell in the latest Build, including guest chips and the second
    /// field of a paired text row; fields of unknown kind are absent. Build and Forget assign a new
    /// set rather than clearing the old one.
    /// </summary>
    public HashSet<string> Built { get; private set; } = [];

    private readonly Values _values;
    /// <summary>
    /// Repaint actions per field id. One field usually has several, for example its change mark and
    /// its input, and all of them run on each change.
    /// </summary>
    private readonly Dictionary<string, List<Action>> _cells = [];
    /// <summary>
    /// Id of the node being built, read by Named to prefix automation ids; set at the start of
    /// Build.
    /// </summary>
    private string _card = "";

    public Form(Values values)
    {
        _values = values;
        // Один набор ячеек остаётся на весь путь. Перерисовки находятся по
        // идентификатору поля, а не по месту строки.
        _values.Changed += id =>
        {
            // Iterates a copy so the enumeration stays valid if the list changes while callbacks
            // run. Ids with no registered cell are ignored.
            if (_cells.TryGetValue(id, out var repaint)) foreach (var action in repaint.ToArray()) action();
        };
    }

    /// <summary>
    /// Unregisters every repaint action so controls from a discarded build stop reacting to
    /// Changed, and empties Built.
    /// </summary>
    public void Forget()
    {
        _cells.Clear();
        Built = [];
    }

    private T Named<T>(T control, Field field, string? value = null) where T : Control
    {
        // Produces ids like field_<card>_<field>, with _<value> appended for option buttons and
        // the all/none tools; card "n1", field "mode" and option "fast" give "field_n1_mode_fast".
        AutomationProperties.SetAutomationId(control, "field_" + _card + "_" + field.Id + (value == null ? "" : "_" + value));
        return control;
    }

    private void Watch(Field field, Action repaint)
    {
        // Creates the list on first use of an id; later registrations are appended without
        // deduplication.
        if (!_cells.TryGetValue(field.Id, out var list)) _cells[field.Id] = list = [];
        list.Add(repaint);
        // Running the action at once gives the new control its initial state from Values, so no
        // separate initialization step is needed.
        repaint();
    }

    /// <summary>
    /// Upper-cases with the current culture; used for group titles and the advanced-section header.
    /// </summary>
    private static string Upper(string text) => text.ToUpper(System.Globalization.CultureInfo.CurrentCulture);

    public Control Build(Node node)
    {
        // Reset before laying out, so Built covers only this node; the repaint registrations in
        // _cells are not reset here.
        Built = [];
        _card = node.Id;
        var body = new StackPanel { Margin = new Thickness(0, 4, 0, 0) };

        var all = node.FormFields.ToList();
        var main = all.Where(field => !field.Advanced).ToList();
        // Both lists keep manifest order. Advanced fields get their own blocks under a separate
        // header, which appears only when at least one such field exists.
        var advanced = all.Where(field => field.Advanced).ToList();

        body.Children.Add(Blocks(main));
        if (advanced.Count == 0) return body;

        var title = new TextBlock { Classes = { "grouptitle" }, Text = Upper(Lang.T("Дополнительно")), VerticalAlignment = VerticalAlignment.Center };
        var line = new Border { Classes = { "frule" } };
        Grid.SetColumn(line, 1);
        var head = new Grid { Classes = { "fpart" }, ColumnDefinitions = new("Auto,*") };
        head.Children.Add(title);
        head.Children.Add(line);
        ToolTip.SetTip(title, Lang.T("Редко нужные поля: без них операция работает как обычно."));

        body.Children.Add(head);
        body.Children.Add(Blocks(advanced));
        return body;
    }

    /// <summary>
    /// Lays out one list of fields as group blocks, one per distinct Group value in first-seen
    /// order. Blocks containing text or checkbox-list fields span the full width. Other blocks go
    /// into two-column grids, each block into the column with the smaller estimated height.
    /// </summary>
    private Control Blocks(List<Field> fields)
    {
        var stack = new StackPanel();
        StackPanel? left = null, right = null;
        double leftWeight = 0, rightWeight = 0;

        foreach (var part in fields.GroupBy(field => field.Group))
        {
            var flat = new List<Field>();
            foreach (var field in part)
                if (FieldKinds.Known.Contains(field.Kind)) flat.Add(field);
                else Unknown.Add(field.Id + ": " + field.Kind);
            // A group whose fields are all of unknown kinds produces no block at all.
            if (flat.Count == 0) continue;

            // Гостевые поля набираются чипами рядом с хозяйским полем.
            var hosts = flat.Where(field => field.Beside.Length == 0).Select(field => field.Id).ToHashSet();
            var guests = flat.Where(field => hosts.Contains(field.Beside)).ToLookup(field => field.Beside);
            flat = flat.Where(field => !hosts.Contains(field.Beside)).ToList();

            var panel = new StackPanel();
            var title = Upper(part.First().GroupName);
            // The group title moves into the first field's own header row when that field draws a
            // header (Heads is true) and has no guests. Otherwise the title becomes a separate
            // line above the fields.
            var titleInHead = Heads(flat[0]) && !guests[flat[0].Id].Any();
            if (!titleInHead)
                panel.Children.Add(new TextBlock { Classes = { "grp" }, Text = title });

            for (var index = 0; index < flat.Count; index++)
            {
                var field = flat[index];
                Built.Add(field.Id);
                foreach (var guest in guests[field.Id]) Built.Add(guest.Id);

                // Only the first field can receive the title. The guest check in titleInHead means
                // that when it does, it has no guests, so Cell passes the title on.
                var main = Cell(field, [.. guests[field.Id]], index == 0 && titleInHead ? title : "");

                // Два текстовых поля подряд без гостей встают в одну строку.
                if (field.Kind == "text" && index + 1 < flat.Count && flat[index + 1].Kind == "text"
                    && !guests[field.Id].Any() && !guests[flat[index + 1].Id].Any())
                {
                    // The pre-increment consumes the next field so the loop does not visit it
                    // again; the pair shares one *,2,* grid with equal halves.
                    var second = flat[++index];
                    Built.Add(second.Id);
                    var rightCell = Cell(second, [], "");
                    Grid.SetColumn(rightCell, 2);

                    panel.Children.Add(new Grid { ColumnDefinitions = new("*,2,*"), Children = { main, rightCell } });
                }
                else panel.Children.Add(main);
            }

            // A full-width block ends the current two-column grid, so the next half-width block
            // starts a fresh grid below it with both weights back at zero.
            var fullWidth = flat.Any(field => field.Kind is "checkboxes" or "text");
            var block = new Border { Classes = { "grp", "fblock" }, Child = panel };

            if (fullWidth)
            {
                left = null; right = null; leftWeight = rightWeight = 0;
                stack.Children.Add(block);
                continue;
            }
            // Both columns are created together, which happens for the first half-width block and
            // after each full-width block.
            if (left is null || right is null)
            {
                var pair = new Grid { ColumnDefinitions = new("*,8,*") };
                left = new StackPanel(); right = new StackPanel();
                Grid.SetColumn(right, 2);
                pair.Children.Add(left); pair.Children.Add(right);
                stack.Children.Add(pair);
            }

            // Rough height estimate: 10 when the title sits in a header, 33 for a separate title
            // line, plus an amount per field by kind and note. A group starting with a plain
            // checkbox, followed by a number with a note, has a title line and weighs 33 + 38 + 52
            // = 123. A group holding one choice field with the title in its header weighs 10 + 57
            // = 67.
            var weight = (titleInHead ? 10d : 33) + flat.Sum(field => field.Kind switch
            {
                "checkbox" when field.Note.Length <= 0 => 38,
                "checkbox" => 53,
                "number" when field.Note.Length <= 0 => 38,
                "number" => 52,
                _ => 57,
            });
            // Ties go to the left column, so blocks of equal weight alternate left, right, left.
            if (leftWeight <= rightWeight) { left.Children.Add(block); leftWeight += weight; }
            else { right.Children.Add(block); rightWeight += weight; }
        }

        return stack;
    }

    // Отметка «здесь отличается от умолчания манифеста».
    private Ellipse Mark(Field field)
    {
        var mark = new Ellipse { Classes = { "changed" } };
        ToolTip.SetTip(mark, Lang.T("Значение отличается от умолчания манифеста."));
        // The dot always stays in the layout and only its opacity changes, so showing it does not
        // shift neighbouring controls.
        Watch(field, () => mark.Opacity = _values.IsChanged(field) ? 1 : 0);
        return mark;
    }

    private static TextBlock Label(Field field)
    {
        var label = new TextBlock { Classes = { "flabel" }, Text = field.Name };
        // An empty tip sets no tooltip.
        if (field.Tip.Length > 0) ToolTip.SetTip(label, field.Tip);
        return label;
    }

    /// <summary>
    /// Returns null for an empty note so callers can skip adding it.
    /// </summary>
    private static TextBlock? Note(Field field) =>
        field.Note.Length > 0 ? new TextBlock { Classes = { "fnote" }, Text = field.Note } : null;

    // Гостевые поля встают в правый столбик рядом с хозяйской строкой.
    private Control Cell(Field field, List<Field> guests, string block = "")
    {
        // The block title is dropped when there are guests, because the guest layout below needs
        // the plain layout with its control in column 1.
        var whole = Cell(field, guests.Count == 0 ? block : "");
        if (guests.Count == 0) return whole;

        // Гости лежат одной компактной строкой справа от хозяйского поля.
        var row = whole.Children[1];
        // In the plain layout Children[0] is the change mark and Children[1] is the field's
        // control. The control moves into a *,Auto grid whose Auto column holds the guest chips,
        // and that grid takes column 1.
        whole.Children.Remove(row);

        var cell = new Grid { ColumnDefinitions = new("*,Auto") };
        Grid.SetColumn(row, 0);
        cell.Children.Add(row);

        var chips = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
        foreach (var guest in guests) chips.Children.Add(Guest(guest));
        Grid.SetColumn(chips, 1);
        cell.Children.Add(chips);

        Grid.SetColumn(cell, 1);
        whole.Children.Add(cell);
        return whole;
    }

    /// <summary>
    /// Builds one compact chip: a change mark followed by the guest's input. Guests have no label
    /// of their own, so each input's tooltip carries the field name, plus the tip after a blank
    /// line when there is one. Kinds other than checkbox, checkboxes, text and number are built as
    /// choices.
    /// </summary>
    private Control Guest(Field field)
    {
        var mark = Mark(field);
        mark.VerticalAlignment = VerticalAlignment.Center;
        mark.Margin = new Thickness(9, 0, 0, 0);

        var controls = field.Kind switch
        {
            "checkbox" => new List<Control> { Flag(field) },
            "checkboxes" => new List<Control> { FlagRow(field).Main },
            "text" => new List<Control> { TextBox(field) },
            "number" => new List<Control> { NumberBox(field) },
            _ => Choice(field),
        };

        var name = field.Tip.Length > 0 ? field.Name + "\n\n" + field.Tip : field.Name;
        var row = new StackPanel { Orientation = Orientation.Horizontal, Classes = { "fguest" }, Children = { mark } };
        foreach (var control in controls)
        {
            ToolTip.SetTip(control, name);
            row.Children.Add(control);
        }
        return row;
    }

    /// <summary>
    /// Builds a field's cell in a 10,* grid, with the change mark in the narrow column and the
    /// input in the wide one. With a block title, the title, mark, label and tools share one header
    /// row spanning both columns, and the input sits below it in column 1.
    /// </summary>
    private Grid Cell(Field field, string block = "")
    {
        var cell = new Grid { Classes = { "fcell" }, ColumnDefinitions = new("10,*") };
        // Blocks sends a title only for kinds where Heads is true, so checkbox and number fields
        // never reach this branch.
        if (block.Length > 0)
        {
            // Переключателям и путям нужна вся ширина ряда под шапкой, а не полоска
            // между заголовком и значком.
            var (body, tools) = field.Kind switch
            {
                "checkboxes" => FlagRow(field),
                "text" => (TextBox(field) as Control, (Control?)null),
                _ => (Row(Choice(field)) as Control, (Control?)null),
            };
            cell.RowDefinitions = new("Auto,Auto");
            // Here the mark goes into the header next to the title instead of into column 0.
            var head = Head(field, tools, block, Mark(field));
            Grid.SetColumnSpan(head, 2);
            cell.Children.Add(head);
            Grid.SetRow(body, 1);
            Grid.SetColumn(body, 1);
            cell.Children.Add(body);
            return cell;
        }

        var mark = Mark(field);
        mark.VerticalAlignment = VerticalAlignment.Top;
        mark.Margin = new Thickness(0, 10, 0, 0);
        cell.Children.Add(mark);

        // A checkbox is a self-labelled card and a number puts its label inline; checkbox lists,
        // text and choices get a header row above the input.
        Control control;
        switch (field.Kind)
        {
            case "checkbox":
                control = Flag(field);
                break;
            case "checkboxes":
                var (main, tools) = FlagRow(field);
                control = Titled(field, main, true, tools);
                break;
            case "text":
                control = Titled(field, TextBox(field), true);
                break;
            case "number":
                control = Titled(field, NumberBox(field), false);
                break;
            default:
                control = Titled(field, Row(Choice(field)), true);
                break;
        }
        Grid.SetColumn(control, 1);
        cell.Children.Add(control);
        return cell;
    }

    /// <summary>
    /// With above set, returns a header row followed by the control. Otherwise the label and
    /// control share a wrapping line, so in a narrow column the control drops below the label, and
    /// the note follows on its own line.
    /// </summary>
    private Control Titled(Field field, Control control, bool above, Control? tools = null)
    {
        var stack = new StackPanel();
        if (above)
        {
            stack.Children.Add(Head(field, tools));
            stack.Children.Add(control);
            return stack;
        }

        var label = Label(field);
        var note = Note(field);
        var line = new WrapPanel { Orientation = Orientation.Horizontal };
        label.Height = 24;
        label.Padding = new Thickness(0, 5, 0, 0);
        line.Children.Add(label);
        line.Children.Add(control);
        stack.Children.Add(line);
        if (note is not null) stack.Children.Add(note);
        return stack;
    }

    /// <summary>
    /// Header columns are 0 for the block title, 1 for the rule, 2 for the change mark, 3 for the
    /// label, 4 for the note filling the remaining width and 5 for the tools at the right. Columns
    /// 0 to 2 stay empty without a block title.
    /// </summary>
    private static Grid Head(Field field, Control? tools, string block = "", Control? mark = null)
    {
        var head = new Grid { ColumnDefinitions = new("Auto,Auto,Auto,Auto,*,Auto"), Margin = new(0, 0, 0, 6) };
        if (block.Length > 0)
        {
            head.Children.Add(new TextBlock { Classes = { "grp", "inhead" }, Text = block });
            var rule = new Border { Classes = { "fsep" } };
            Grid.SetColumn(rule, 1);
            head.Children.Add(rule);
            // «Изменено» живёт в этой ячейке, пока у блока есть заголовок над ним.
            if (mark is not null)
            {
                mark.Classes.Add("inhead");
                Grid.SetColumn(mark, 2);
                head.Children.Add(mark);
            }
        }
        var label = Label(field);
        label.Margin = new(0, 0, 9, 0);
        Grid.SetColumn(label, 3);
        head.Children.Add(label);
        var note = Note(field);
        if (note is not null)
        {
            note.Classes.Add("inline");
            if (field.Tip.Length > 0) ToolTip.SetTip(note, field.Tip);
            Grid.SetColumn(note, 4);
            head.Children.Add(note);
        }
        if (tools is not null) { Grid.SetColumn(tools, 5); head.Children.Add(tools); }
        return head;
    }

    /// <summary>
    /// Kinds that draw a header row above their input; checkbox and number show their label inline
    /// instead.
    /// </summary>
    private static bool Heads(Field field) => field.Kind is not ("checkbox" or "number");

    private static Panel Row(IEnumerable<Control> controls)
    {
        var row = new WrapPanel { Orientation = Orientation.Horizontal };
        foreach (var control in controls) row.Children.Add(control);
        return row;
    }

    private static Border TickBox()
    {
        var box = new Border { Classes = { "tickbox" } };
        box.Child = new Path { Classes = { "tick" }, Data = Geometry.Parse("M 1.5,5 L 4,7.5 L 8.5,2.5") };
        return box;
    }

    private ToggleButton Flag(Field field)
    {
        var caption = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
        caption.Children.Add(new TextBlock { Classes = { "flagname" }, Text = field.Name });
        if (field.Note.Length > 0)
            caption.Children.Add(new TextBlock { Classes = { "flagnote" }, Text = field.Note });

        var tick = TickBox();
        tick.VerticalAlignment = VerticalAlignment.Top;
        tick.Margin = new Thickness(0, 2, 0, 0);
        var body = new Grid { ColumnDefinitions = new("Auto,8,*"), Children = { tick } };
        Grid.SetColumn(caption, 2);
        body.Children.Add(caption);

        var flag = Named(new ToggleButton { Classes = { "switch", "flagcard" }, Content = body }, field);
        if (field.Tip.Length > 0) ToolTip.SetTip(flag, field.Tip);
        // Click fires after the toggle has flipped, so IsChecked already holds the new state,
        // which is stored as "true" or "false".
        flag.Click += (_, _) => _values.Set(field, flag.IsChecked == true ? "true" : "false");
        // The shown state comes from Values.IsOn rather than from the stored text directly.
        Watch(field, () => flag.IsChecked = _values.IsOn(field));
        return flag;
    }

    /// <summary>
    /// Builds one toggle button per option, acting as a single-choice group. A click stores that
    /// option's key, and repaint checks only the button whose key equals the stored value. With no
    /// options, a warning note is returned instead of buttons.
    /// </summary>
    private List<Control> Choice(Field field)
    {
        var buttons = new List<(ToggleButton Button, string Key)>();

        foreach (var option in field.Options)
        {
            var button = Named(new ToggleButton { Classes = { "switch" }, Content = Face(field, option) }, field, option.Key);
            Paint(button, option);
            if (field.Tip.Length > 0) ToolTip.SetTip(button, field.Tip);
            var key = option.Key;
            button.Click += (_, _) =>
            {
                _values.Set(field, key);
                // A second click on the selected button would untick it; resetting IsChecked from
                // the stored value keeps it checked while the value is still this key.
                button.IsChecked = _values.Get(field) == key;
            };
            buttons.Add((button, key));
        }

        Watch(field, () =>
        {
            var current = _values.Get(field);
            foreach (var (button, key) in buttons) button.IsChecked = key == current;
        });

        var controls = buttons.Select(item => (Control)item.Button).ToList();
        if (controls.Count == 0) controls.Add(NoOptionsNote(field));
        return controls;
    }

    /// <summary>
    /// Builds a multiple-choice row whose stored value is the keys of all checked buttons, in
    /// option order, joined by newlines. For options a, b and c with a and c checked, the value is
    /// "a\nc". More than two options add all/none tool buttons, which are returned separately so
    /// the caller can put them in the header.
    /// </summary>
    private (Control Main, Control? Tools) FlagRow(Field field)
    {
        var row = new WrapPanel { Orientation = Orientation.Horizontal };
        var flags = new List<(ToggleButton Button, string Key)>();

        foreach (var option in field.Options)
        {
            var flag = Named(new ToggleButton { Classes = { "switch", "logo" }, Content = Face(field, option) }, field, option.Key);
            Paint(flag, option);
            if (field.Tip.Length > 0) ToolTip.SetTip(flag, field.Tip);
            flags.Add((flag, option.Key));
            row.Children.Add(flag);
        }

        void Repaint()
        {
            // Reads the set back from Values, so the buttons follow the stored value even when it
            // was changed elsewhere.
            var picked = _values.Picked(field);
            foreach (var (button, key) in flags) button.IsChecked = picked.Contains(key);
        }
        // Each click rebuilds the whole value from every button's current state, which already
        // includes the button just toggled.
        foreach (var (button, _) in flags)
            button.Click += (_, _) => _values.Set(field, string.Join('\n', flags.Where(item => item.Button.IsChecked == true).Select(item => item.Key)));
        Watch(field, Repaint);

        // Repaint is registered before this return, even when there are no buttons to paint.
        if (flags.Count == 0) { row.Children.Add(NoOptionsNote(field)); return (row, null); }
        // При двух флагах и меньше кнопки «все» и «ни одного» не нужны.
        if (flags.Count <= 2) return (row, null);

        // Selecting all joins every key; clearing stores an empty string, and the Changed repaint
        // then updates the buttons.
        void SetAll(bool on) => _values.Set(field, on ? string.Join('\n', flags.Select(item => item.Key)) : "");

        Button Tool(string sign, string tip, string id, bool on)
        {
            var tool = Named(new Button { Classes = { "tool", "io" }, Content = Icons.Sign(sign) }, field, id);
            ToolTip.SetTip(tool, Lang.T(tip));
            tool.Click += (_, _) => SetAll(on);
            return tool;
        }

        var tools = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
        tools.Children.Add(Tool("check-check", "Отметить все.", "all", true));
        tools.Children.Add(Tool("list-x", "Снять все отметки.", "none", false));
        return (row, tools);
    }

    // Знак и название, где пакет его даёт: знак идёт впереди подписи, не вместо неё.
    // Без знака остаётся подпись.
    private Control Face(Field field, Option option)
    {
        // An option without an icon, or whose icon cannot be resolved, shows only its name as
        // text.
        if (option.Icon.Length == 0)
            return new TextBlock { Text = option.Name, VerticalAlignment = VerticalAlignment.Center };

        // An unparsable Tone gives a null brush, which is passed on to Icons.Face as is.
        var tone = Color.TryParse(option.Tone, out var rgb) ? new SolidColorBrush(rgb) : null;
        if (Icons.Face(option.Icon, tone, 14) is not { } sign)
        {
            // Путь не найден: пустая кнопка хуже кнопки с подписью.
            NoSign.Add($"{field.Id}={option.Key}: {option.Icon}");
            return new TextBlock { Text = option.Name, VerticalAlignment = VerticalAlignment.Center };
        }

        var face = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 7 };
        face.Children.Add(sign);
        face.Children.Add(new TextBlock { Text = option.Name, VerticalAlignment = VerticalAlignment.Center });
        return face;
    }

    // Фирменный цвет из манифеста становится подкладкой кнопки и тонкой границей.
    private static void Paint(ToggleButton button, Option option)
    {
        // Options without a parsable Tone keep the default switch look. Otherwise the button gets
        // the brand class and three brushes of the same colour, at opacities 0.30, 0.165 and
        // ButtonTints.BrandWash, stored as resources local to this button.
        if (!Color.TryParse(option.Tone, out var rgb)) return;
        button.Classes.Add("brand");
        button.Resources["BrandInk"] = new SolidColorBrush(rgb, 0.30);
        button.Resources["BrandRim"] = new SolidColorBrush(rgb, 0.165);
        button.Resources["BrandWash"] = new SolidColorBrush(rgb, ButtonTints.BrandWash);
    }

    private TextBlock NoOptionsNote(Field field)
    {
        // The message is also recorded in NoOptions each time a note is made.
        var text = field.OptionsError.Length > 0 ? field.OptionsError : Lang.T("вариантов нет");
        NoOptions.Add(field.Id + ": " + text);
        return new TextBlock { Classes = { "note", "warn" }, Text = text, VerticalAlignment = VerticalAlignment.Center, TextWrapping = Avalonia.Media.TextWrapping.Wrap };
    }

    private TextBox TextBox(Field field)
    {
        var box = Named(new TextBox { Classes = { "field" }, PlaceholderText = field.Placeholder }, field);
        if (field.Tip.Length > 0) ToolTip.SetTip(box, field.Tip);
        // Every keystroke stores the text at once, with null as empty. The repaint below writes
        // only text that differs, so the Changed raised by typing does not feed back into the box.
        box.TextChanged += (_, _) => _values.Set(field, box.Text ?? "");
        // Перерисовка не трогает строку, если текст уже совпадает.
        Watch(field, () => { if ((box.Text ?? "") != _values.Get(field)) box.Text = _values.Get(field); });
        return box;
    }

    /// <summary>
    /// Keeps the typed text apart from the stored value while editing: the text is parsed and
    /// stored only on focus loss, Enter, Up or Down, and Up and Down then step the stored value.
    /// </summary>
    private TextBox NumberBox(Field field)
    {
        var box = Named(new TextBox { Classes = { "field", "number" } }, field);
        if (field.Tip.Length > 0) ToolTip.SetTip(box, field.Tip);
        // A missing, zero or negative Step falls back to 1.
        var step = field.Step is > 0 ? field.Step.Value : 1;

        // Accepts a comma as the decimal mark and parses invariantly; unparsable, infinite or NaN
        // input stores nothing. The box is then rewritten from the stored value either way, so bad
        // input reverts and accepted input shows its clamped, formatted form.
        void Commit()
        {
            if (double.TryParse(box.Text?.Trim().Replace(',', '.'), System.Globalization.NumberStyles.Float,
                                System.Globalization.CultureInfo.InvariantCulture, out var number)
                && double.IsFinite(number))
                _values.Set(field, Fit(field, number));
            box.Text = _values.Get(field);
        }

        void Nudge(int direction)
        {
            if (!double.TryParse(_values.Get(field), System.Globalization.NumberStyles.Float,
                                 System.Globalization.CultureInfo.InvariantCulture, out var current)
                || !double.IsFinite(current)) current = 0;
            // Rounding to six decimals removes float drift: 0.2 plus a step of 0.1 gives
            // 0.30000000000000004, stored as "0.3". A stored value that does not parse counts as
            // 0.
            _values.Set(field, Fit(field, Math.Round(current + direction * step, 6)));
        }

        box.LostFocus += (_, _) => Commit();
        // Up and Down commit first, so a number typed but not yet committed is the one stepped
        // from.
        box.KeyDown += (_, e) =>
        {
            if (e.Key == Key.Enter) { Commit(); e.Handled = true; }
            else if (e.Key == Key.Up) { Commit(); Nudge(1); e.Handled = true; }
            else if (e.Key == Key.Down) { Commit(); Nudge(-1); e.Handled = true; }
        };
        // Перерисовка не трогает строку посреди ввода, если текст уже совпадает.
        Watch(field, () => { if (!box.IsFocused || (box.Text ?? "") != _values.Get(field)) box.Text = _values.Get(field); });
        return box;
    }

    /// <summary>
    /// Clamps to Min and Max when they are set, then formats invariantly with up to six decimals
    /// and no trailing zeros. With Max 10, 12.5 becomes "10" and 1.25 stays "1.25"; 0.0000001
    /// prints as "0".
    /// </summary>
    private static string Fit(Field field, double number)
    {
        if (field.Min is double low && number < low) number = low;
        if (field.Max is double high && number > high) number = high;
        return number.ToString("0.######", System.Globalization.CultureInfo.InvariantCulture);
    }
}
