using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Styling;
using Avalonia.VisualTree;
using ObdaZa.Core;

namespace ObdaZa;

/// <summary>
/// Starts the app, loads the language and look you saved last time, and opens the window.
/// </summary>
public partial class App : Application
{
    // Icons are drawn a little larger than their glyph box.
    const double IconScale = 1.26;

    // Remembers each icon path's last placement, so the settle pass below can skip a path that hasn't moved.
    static readonly ConditionalWeakTable<Avalonia.Controls.Shapes.Path, Place> Settled = new();

    /// <summary>An icon's last placement, as SettleIcon wrote it.</summary>
    sealed class Place { public string At = ""; }

    /// <summary>The app's own dark theme variants, both based on the dark theme.</summary>
    public static ThemeVariant CodeDark { get; } = new("CodeDark", ThemeVariant.Dark);
    /// <inheritdoc cref="CodeDark"/>
    public static ThemeVariant VaultDark { get; } = new("VaultDark", ThemeVariant.Dark);

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
        RegisterResources();
        var styles = new Styles();
        CompiledAvaloniaXaml.dc.ur(Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers.CreateRootServiceProviderV2(), styles);
        Styles.Add(styles);

        ToolTip.TipProperty.Changed.AddClassHandler<Control>(static (target, _) =>
        {
            target.SetValue(ToolTip.ShowDelayProperty, 1500);
            // Once one tip has shown, the next shows at once.
            target.SetValue(ToolTip.BetweenShowDelayProperty, 0);
        });

        Control.LoadedEvent.AddClassHandler<Avalonia.Controls.Shapes.Path>((path, a) =>
        {
            // Only fills an empty icon. If Glyph returns null, Data stays empty and the centering
            // below does nothing.
            if (path.Data is null && path.Tag is string key && path.Classes.Contains("icon")) { if (Icons.Glyph(key) is { } g) path.Data = g; }
            CenterIcon(path);   // centered when first shown
            if (path.Classes.Contains("icon") && !Settled.TryGetValue(path, out _))
            {
                // An icon's final size is only known after layout, so it is settled again on each layout pass.
                Settled.Add(path, new Place());
                // The table entry is added before hooking, so a path that loads again won't get a
                // second handler.
                path.LayoutUpdated += (_, _) => SettleIcon(path);
            }
        }, Avalonia.Interactivity.RoutingStrategies.Direct | Avalonia.Interactivity.RoutingStrategies.Bubble);

        Avalonia.Controls.Shapes.Path.DataProperty.Changed.AddClassHandler<Avalonia.Controls.Shapes.Path>(static (path, _) => CenterIcon(path));

        // A toggle's dot takes the theme's "Tangerine" brush.
        Control.LoadedEvent.AddClassHandler<Ellipse>((dot, _) =>
        {
            object? brush;
            // The brush is read once at load, so a later theme change doesn't recolor a dot that
            // is already shown.
            if (dot.Parent is ContentControl { Name: "PART_ToggleIconPresenter" }
                && Application.Current?.TryGetResource("Tangerine", Application.Current.ActualThemeVariant, out brush) == true
                && brush is IBrush ember)
                dot.Fill = ember;
        }, Avalonia.Interactivity.RoutingStrategies.Direct | Avalonia.Interactivity.RoutingStrategies.Bubble);
    }

    static void CenterIcon(Avalonia.Controls.Shapes.Path path)
    {
        if (!path.Classes.Contains("icon") || path.Data is not { } data) return;

        // Center the icon's tight box (the advance width makes one look off-center, and the source SVGs aren't all centered either).
        var b = data.Bounds;
        // Moves the tight box's center to (5, 5). For example, X = 1 and Width = 6 give a center
        // of 4, so dx = 1.
        double dx = 5 - (b.X + b.Width / 2), dy = 5 - (b.Y + b.Height / 2);

        path.RenderTransformOrigin = RelativePoint.Center;
        // Reuse the third transform so that re-centering after a Data change keeps the offset
        // SettleIcon applied. SettleIcon only acts when the group has exactly three children and
        // the third is a TranslateTransform.
        Transform? offset = (path.RenderTransform as TransformGroup)?.Children is { Count: 3 } existing ? existing[2] : new TranslateTransform();

        path.RenderTransform = new TransformGroup
        {
            Children =
            {
                new TranslateTransform(dx, dy),
                new ScaleTransform(IconScale, IconScale),
                offset,
            },
        };
    }

    /// <summary>Moves a visible icon that sits alone in its button onto the button's center, once its layout has changed.</summary>
    static void SettleIcon(Avalonia.Controls.Shapes.Path path)
    {
        if (!Settled.TryGetValue(path, out var place)
            || path.RenderTransform is not TransformGroup { Children.Count: 3 } transforms
            || transforms.Children[2] is not TranslateTransform off
            || !path.IsEffectivelyVisible)
            return;

        if (path.FindAncestorOfType<Button>() is not { } button || TopLevel.GetTopLevel(path) is not { } window) return;

        // The icon's offset inside the button, summed up the visual tree.
        double scaling = window.RenderScaling, x = 0, y = 0;
        // Bounds exclude render transforms, so the offset applied below doesn't feed back into
        // this sum.
        for (Visual? v = path; v is not null && v != button; v = v.GetVisualParent()) { x += v.Bounds.X; y += v.Bounds.Y; }

        // Skip if scaling, button size, offset and icon size are all unchanged since the last
        // pass.
        string at = $"{scaling}|{button.Bounds.Size}|{x}|{y}|{path.Bounds.Size}";
        if (at == place.At) return;
        place.At = at;

        // Any visible, non-empty text in the button resets the offset to 0.
        bool alone = !button.GetVisualDescendants().OfType<TextBlock>()
                            .Any(text => text.IsVisible && !string.IsNullOrEmpty(text.Text));
        // For example, a 40-wide button with x = 8 and a 20-wide icon gives 20 - (8 + 10) = 2.
        off.X = alone ? button.Bounds.Width / 2 - (x + path.Bounds.Width / 2) : 0;
        off.Y = alone ? button.Bounds.Height / 2 - (y + path.Bounds.Height / 2) : 0;
    }

    /// <summary>Once the look and language are set, open the window (or run the self-check, if asked).</summary>
    public override void OnFrameworkInitializationCompleted()
    {
        Resources["Grain"] = Avalonia.Media.Brushes.Transparent;
        Resources["Zebra"] = Avalonia.Media.Brushes.Transparent;
        Resources["ListOpacity"] = 1.0;

        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            CrashGuard.Install();              // before anything that could throw, so even a failed start is logged (not silently closed)
            Settings settings = Settings.Load();
            Lang.Set(settings.LanguageInUse);
            RequestedThemeVariant = Variant(settings.Look);
            ButtonTints.Tint();

            if (Program.SelfCheckFile is { } checks)   // run the self-check on the given file, then exit with its result.
            {
                // The check's window is never made MainWindow. Only the explicit Shutdown below
                // ends the app.
                desktop.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                var host = new MainWindow(settings);
                // Runs after startup finishes. The exit code is the self-check's result.
                Avalonia.Threading.Dispatcher.UIThread.Post(async () => desktop.Shutdown(await host.SelfCheck(checks)));
            }
            else { desktop.MainWindow = new MainWindow(settings); }
        }

        base.OnFrameworkInitializationCompleted();
    }

    /// <summary>Reads the color mode you saved (any value this build doesn't know falls back to the plain dark theme).</summary>
    public static ThemeVariant Variant(string theme) => theme switch
    {
        "light" => ThemeVariant.Light,
        "codedark" => CodeDark,
        "vault" => VaultDark,
        _ => ThemeVariant.Dark,
    };

    /// <summary>Takes a brush from the current theme by its key, or gray if there is none.</summary>
    public static IBrush Ink(string key) =>
        Application.Current is { } app
        && app.TryGetResource(key, app.ActualThemeVariant, out var found) && found is IBrush brush
            ? brush : Brushes.Gray;
}
