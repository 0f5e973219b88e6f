/*
 * Builds and shows a modal question window. Its title, lines and buttons all go through Lang.T, so
 * they follow the current interface language. Ask lays out a heading, one wrapped text block per
 * line, and a right-aligned row with cancel before confirm. It returns the task from ShowDialog,
 * which completes with the untranslated confirm string when agreed, or with null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using ObdaZa.Core;

namespace ObdaZa.Views;

/// <summary>Тон вопроса: опасный красит кнопку согласия.</summary>
public enum Tone { Danger }

/// <summary>Модальный вопрос окна на языке интерфейса.</summary>
public static class Dialog
{
    /// <summary>Shows the question over the owner; the confirm text when agreed, null when declined or closed.</summary>
    public static Task<string?> Ask(Window owner, string title, IEnumerable<string> lines, string confirm, Tone tone)
    {
        var dialog = new Window
        {
            Title = Lang.T(title),
            SizeToContent = SizeToContent.WidthAndHeight,
            MaxWidth = 640,
            CanResize = false,
            ShowInTaskbar = false,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
        };
        // Background and text colours are bound to the AppBg and TextMain resources rather than
        // read once, so a theme switch repaints an open dialog.
        dialog.Bind(Window.BackgroundProperty, dialog.GetResourceObservable("AppBg"));
        dialog.Bind(Window.ForegroundProperty, dialog.GetResourceObservable("TextMain"));
        var body = new StackPanel { Margin = new Thickness(18, 14), Spacing = 4 };
        body.Children.Add(new TextBlock { Text = Lang.T(title), FontWeight = FontWeight.SemiBold, FontSize = 14, Margin = new Thickness(0, 0, 0, 8) });
        // Each line is translated on its own. An empty line keeps a height of 6, so it acts as a
        // gap between paragraphs instead of collapsing.
        foreach (var line in lines)
            body.Children.Add(new TextBlock { Text = Lang.T(line), TextWrapping = TextWrapping.Wrap, MinHeight = line.Length == 0 ? 6 : 0 });
        var yes = new Button { Classes = { "act" }, Content = Lang.T(confirm) };
        // Only the Danger tone adds the actburn class; with any other tone the class is removed
        // and the button keeps the plain act look.
        yes.Classes.Set("actburn", tone == Tone.Danger);
        // The result is the untranslated confirm text, so a caller can compare it with the string
        // it passed whatever the language.
        yes.Click += (_, _) => dialog.Close(confirm);
        // IsCancel makes Escape press this button, which closes with null, the same result as
        // closing the window.
        var no = new Button { Content = Lang.T("ОТМЕНА"), IsCancel = true, Margin = new Thickness(6, 0, 0, 0) };
        no.Click += (_, _) => dialog.Close(null);
        body.Children.Add(new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 14, 0, 0),
            Children = { no, yes },
        });
        dialog.Content = body;
        return dialog.ShowDialog<string?>(owner);
    }
}
