using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Media;
using Avalonia.VisualTree;

namespace ObdaZa;

/// <summary>
/// Tints the buttons themselves. The border rests at a fraction of the tint's own
/// strength; the fill colours warm 10% toward the palette's text colour, and the
/// switched-on fill shifts 16% toward the accent.
/// </summary>
public static class ButtonTints
{
    public const double RimShare = 0.30;
    public const double HoverLift = 0.10;
    public const double OnLift = 0.16;
    public const double BrandWash = 0.28;
    private static bool _hooked;

    private static readonly string[] RimKeys = ["BorderSoft", "SwitchBorder", "RunBorder", "WarnBorder", "DangerBorder", "AmberBorder", "PinBorder"];
    private static readonly string[] FillKeys = ["ButtonBg", "SwitchBg", "RunBg", "WarnBg", "DangerBg", "PinBg", "ActFill", "ActBurnFill"];

    private static readonly Dictionary<string, IBrush> Rims = new();
    private static readonly Dictionary<string, IBrush> States = new();

    /// <summary>
    /// Only solid brushes can be faded this way; gradients and other brushes pass through
    /// unchanged. Example: opacity 1.0 rests at 0.30.
    /// </summary>
    private static IBrush Dim(IBrush brush)
    {
        if (brush is not ISolidColorBrush solid) return brush;
        return new SolidColorBrush(solid.Color, brush.Opacity * RimShare);
    }

    /// <summary>
    /// Alpha and opacity are kept; only red, green and blue move. Example: red 40 toward 240 at
    /// 0.10 gives 60.
    /// </summary>
    private static IBrush Towards(IBrush brush, IBrush other, double share)
    {
        if (brush is not ISolidColorBrush from || other is not ISolidColorBrush to) return brush;
        var color = from.Color;
        var goal = to.Color;
        return new SolidColorBrush(Color.FromArgb(color.A, Step(color.R, goal.R), Step(color.G, goal.G), Step(color.B, goal.B)), brush.Opacity);

        // The step never leaves the range between value and target while share is between 0 and 1,
        // so the byte cast cannot wrap.
        byte Step(byte value, byte target) => (byte)Math.Round(value + (target - value) * share);
    }

    /// <summary>
    /// Re-reads the palette's resting rims and fill washes and stamps them onto every
    /// open button; buttons that load later get them when they load.
    /// </summary>
    public static void Tint()
    {
        // Without a running application there are no resources to read or write.
        if (Application.Current is not { } app) return;
        foreach (var key in RimKeys) Rims[key] = Dim(App.Ink(key));
        app.Resources["RimAccent"] = Dim(App.Ink("Accent"));
        app.Resources["RimBurn"] = Dim(App.Ink("BurnInk"));
        app.Resources["RimFocus"] = Dim(App.Ink("FocusBorder"));
        app.Resources["RestFill"] = App.Ink("ButtonBg");
        IBrush ink = App.Ink("TextMain");
        foreach (var key in FillKeys) States[key] = Towards(App.Ink(key), ink, HoverLift);
        States["SwitchOn"] = Towards(App.Ink("SwitchOn"), App.Ink("Accent"), OnLift);
        // The class handler is global and would fire once per registration, so it is added only on
        // the first call.
        if (!_hooked)
        {
            _hooked = true;
            Control.LoadedEvent.AddClassHandler<Button>(static (button, _) => Wear(button));
        }
        // Only a classic desktop lifetime exposes a window list; otherwise newly loading buttons
        // still pick up the tints.
        if (app.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop) return;
        // Palette switches repaint every open window; windows opened afterwards pick
        // the fresh dictionaries up in Wear when their buttons load.
        foreach (var window in desktop.Windows)
            foreach (var button in window.GetVisualDescendants().OfType<Button>())
                Wear(button);
    }

    // The states live on the ContentPresenter.
    private static void Wear(Button button)
    {
        foreach ((string key, IBrush brush) in Rims)
            button.Resources[key] = brush;
        // Until the template is applied there is no presenter, so only the rims land; the fill
        // states arrive when Wear runs again.
        if (button.Presenter is not { } presenter) return;
        foreach ((string key, IBrush brush) in States)
            presenter.Resources[key] = brush;
    }
}
