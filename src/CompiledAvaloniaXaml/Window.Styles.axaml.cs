/*
 * Builds a window's style set in code by filling a given Styles collection in place. ur creates
 * one XAML runtime context rooted at that collection and registers a deferred "OnAccent" resource.
 * It then appends styles in a fixed order, each made from a selector lambda and a list of setter
 * factories. Fixed-value setters only wrap a value, while dynamic setters resolve a resource key
 * through the shared context. The context's parent stack is pushed and popped in matched pairs
 * around the whole collection, each style and each dynamic setter, and the name scope is completed
 * once all styles are in.
 */
using Avalonia;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using System;
using System.ComponentModel;
using System.Globalization;
using XamlIl = global::Avalonia.Markup.Xaml.XamlIl.Runtime.XamlIlRuntimeHelpers;

namespace CompiledAvaloniaXaml {
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class dc {
        /// <summary>
        /// Returns nothing; all output goes into the styles argument, whose Resources must already
        /// exist. Styles are appended in the order of the calls below. Where two styles match the
        /// same control and set the same property, the one added later takes effect, so the order
        /// of these lines is part of the look.
        /// </summary>
        public static unsafe void ur(IServiceProvider services, Styles styles) {
            // The single context is captured by every local function below, so its parent stack
            // and ProvideTargetProperty are mutable state they all share. The string gives the
            // resource path that resolution in this context is relative to.
            var context = new XamlIlContext.Context<Styles>(services, new object[] { dc.dg.Singleton }, "avares://ObdaZa/Window.Styles.axaml");
            context.RootObject = styles;
            context.IntermediateRoot = styles;
            // This push is balanced by the pop after the last style. The push keeps the collection
            // at the bottom of the parent stack while setters resolve.
            context.PushParent(styles);
            ((ResourceDictionary)styles.Resources).AddDeferred("OnAccent", XamlIl.DeferredTransformationFactoryV3<object>((nint)(delegate*<IServiceProvider, object>)&dc.XamlClosure_2.Build_1, context));

            // Returns a factory rather than a Setter, so each setter is made only when AddStyle
            // runs it, after its style is on the parent stack.
            Func<Setter> Set(AvaloniaProperty property, object value) => () => new Setter(property, value);

            // The order of steps matters. The setter is pushed before ProvideValue so the
            // extension sees it as its parent, and the target property is set only for that one
            // call. Clearing it and popping afterwards stops the next setter from inheriting a
            // stale target or parent.
            Func<Setter> Dyn(AvaloniaProperty property, string key) => () => {
                var setter = new Setter();
                context.PushParent(setter);
                setter.Property = property;
                // Reset to null two lines below, so it is non-null only while this one
                // ProvideValue call runs.
                context.ProvideTargetProperty = XamlIlHelpers.uq();
                setter.Value = new DynamicResourceExtension(key).ProvideValue(context);
                context.ProvideTargetProperty = null;
                context.PopParent();
                return setter;
            };

            // The Style constructor builds its selector from the lambda. Setters are created in
            // argument order while the style is on the parent stack. The style joins the
            // collection only after all its setters are added and it has been popped.
            void AddStyle(Func<Selector?, Selector> selector, params Func<Setter>[] setters) {
                var style = new Style(selector);
                context.PushParent(style);
                foreach (var makeSetter in setters) {
                    style.Add(makeSetter());
                }
                context.PopParent();
                styles.Add(style);
            }

            // The selector reaches into the button's template to the presenter named
            // PART_ContentPresenter. The rim colour therefore changes on that inner part, not on
            // the Button itself.
            AddStyle(s => s.OfType<Button>().Class(":pointerover").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"), Dyn(ContentPresenter.BorderBrushProperty, "RimAccent"));
            AddStyle(s => s.OfType<ToggleButton>().Class("switch").Class(":pointerover").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"), Dyn(ContentPresenter.BorderBrushProperty, "RimAccent"));
            // Every control the second branch matches also matches the first. The Or keeps both
            // forms under one style with one shared setter.
            AddStyle(s => Selectors.Or(
                s.OfType<ToggleButton>().Class("switch").Class(":checked").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"),
                s.OfType<ToggleButton>().Class("switch").Class(":checked").Class(":pointerover").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter")), Dyn(ContentPresenter.BorderBrushProperty, "RimAccent"));
            AddStyle(s => s.OfType<Button>().Class(":disabled").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"), Dyn(ContentPresenter.BackgroundProperty, "RestFill"));
            // Height and MinHeight are both 52, so a bigtab switch stays at that height even if
            // layout would give it less. Its corners are rounded by 8 on all sides.
            AddStyle(s => s.OfType<ToggleButton>().Class("switch").Class("bigtab"), Set(Layoutable.HeightProperty, 52d), Set(Layoutable.MinHeightProperty, 52d), Set(TemplatedControl.PaddingProperty, new Thickness(5d, 0d, 5d, 0d)), Set(Layoutable.MarginProperty, new Thickness(0d, 0d, 0d, 0d)), Set(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center), Set(TemplatedControl.CornerRadiusProperty, new CornerRadius(8d, 8d, 8d, 8d)));
            AddStyle(s => s.OfType<TextBlock>().Class("bigname"), Dyn(TextBlock.FontSizeProperty, "FontPanel"), Set(TextBlock.FontWeightProperty, FontWeight.SemiBold), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            AddStyle(s => s.OfType<TextBlock>().Class("bigabout"), Dyn(TextBlock.FontSizeProperty, "FontButton"), Set(TextBlock.FontWeightProperty, FontWeight.Normal), Dyn(TextBlock.ForegroundProperty, "TextMuted"), Set(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center), Set(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis), Set(Layoutable.MarginProperty, new Thickness(0d, 3d, 0d, 0d)));
            // Only TextBlocks with class "bigname" somewhere inside a checked bigtab switch get
            // the TextMain colour. The base "bigname" style on the line above sets no foreground.
            AddStyle(s => s.OfType<ToggleButton>().Class("switch").Class("bigtab").Class(":checked").Descendant().OfType<TextBlock>().Class("bigname"), Dyn(TextBlock.ForegroundProperty, "TextMain"));
            AddStyle(s => s.OfType<ToggleButton>().Class("switch").Class("part"), Set(Layoutable.HeightProperty, 32d), Set(Layoutable.MinHeightProperty, 32d), Set(TemplatedControl.PaddingProperty, new Thickness(10d, 0d, 10d, 0d)), Set(Layoutable.MarginProperty, new Thickness(0d, 0d, 0d, 0d)), Set(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch), Set(TemplatedControl.CornerRadiusProperty, new CornerRadius(8d, 8d, 8d, 8d)));
            AddStyle(s => s.OfType<ToggleButton>().Class("switch").Class("part").Class(":checked").Descendant().OfType<TextBlock>().Class("bigname"), Dyn(TextBlock.ForegroundProperty, "TextMain"));
            // Every opcard border gets an 8-pixel bottom margin as a gap to the next card. The
            // style two lines down removes it from the last card.
            AddStyle(s => s.OfType<Border>().Class("opcard"), Dyn(Border.BackgroundProperty, "ListBg"), Dyn(Border.BorderBrushProperty, "BorderSoft"), Set(Border.BorderThicknessProperty, new Thickness(1d, 1d, 1d, 1d)), Set(Border.CornerRadiusProperty, new CornerRadius(8d, 8d, 8d, 8d)), Set(Decorator.PaddingProperty, new Thickness(12d, 8d, 10d, 4d)), Set(Layoutable.MarginProperty, new Thickness(0d, 0d, 0d, 8d)));
            // NthLastChild(0, 1) picks only the first child counted from the end. With three
            // opcards in the panel named Cards, the first two keep the bottom margin of 8 and the
            // third gets 0, so no gap is left under the stack.
            AddStyle(s => s.OfType<StackPanel>().Name("Cards").Child().OfType<Border>().Class("opcard").NthLastChild(0, 1), Set(Layoutable.MarginProperty, new Thickness(0d, 0d, 0d, 0d)));
            AddStyle(s => s.OfType<TextBlock>().Class("grp").Class("cardname"), Dyn(TextBlock.FontSizeProperty, "FontButton"), Dyn(TextBlock.ForegroundProperty, "SeaInk"), Set(Layoutable.MarginProperty, new Thickness(1d, 0d, 0d, 10d)));
            // A go button is at least 232 wide and exactly 52 high, with a 6-pixel right margin to
            // separate buttons placed side by side.
            AddStyle(s => s.OfType<Button>().Class("go"), Set(Layoutable.HeightProperty, 52d), Set(Layoutable.MinHeightProperty, 52d), Set(Layoutable.MinWidthProperty, 232d), Set(TemplatedControl.PaddingProperty, new Thickness(14d, 0d, 14d, 0d)), Set(Layoutable.MarginProperty, new Thickness(0d, 0d, 6d, 0d)), Set(TemplatedControl.CornerRadiusProperty, new CornerRadius(8d, 8d, 8d, 8d)), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Top));
            AddStyle(s => s.OfType<Button>().Class("go").Class("run").Descendant().OfType<TextBlock>().Class("bigname"), Dyn(TextBlock.ForegroundProperty, "Run"));
            AddStyle(s => s.OfType<Button>().Class("go").Class("warn").Descendant().OfType<TextBlock>().Class("bigname"), Dyn(TextBlock.ForegroundProperty, "BurnInk"));
            // This style is added after the base go style, so when a go button sits directly in a
            // WrapPanel this margin replaces it. It keeps the right gap of 6 and adds a bottom gap
            // of 4 between wrapped rows.
            AddStyle(s => s.OfType<WrapPanel>().Child().OfType<Button>().Class("go"), Set(Layoutable.MarginProperty, new Thickness(0d, 0d, 6d, 4d)));
            // The foreground comes from the deferred "OnAccent" resource registered at the top.
            // Background and border share one key so the rim blends with the fill.
            AddStyle(s => s.OfType<Button>().Class("act"), Set(Layoutable.HeightProperty, 32d), Set(Layoutable.MinHeightProperty, 32d), Set(TemplatedControl.PaddingProperty, new Thickness(18d, 0d, 18d, 0d)), Set(Layoutable.MarginProperty, new Thickness(6d, 0d, 0d, 0d)), Set(TemplatedControl.CornerRadiusProperty, new CornerRadius(6d, 6d, 6d, 6d)), Dyn(TemplatedControl.FontSizeProperty, "FontPanel"), Dyn(TemplatedControl.BackgroundProperty, "ActFill"), Dyn(TemplatedControl.BorderBrushProperty, "ActFill"), Dyn(TemplatedControl.ForegroundProperty, "OnAccent"), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            AddStyle(s => s.OfType<Button>().Class("act").Class(":pointerover").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"), Dyn(ContentPresenter.BackgroundProperty, "ActFill"), Dyn(ContentPresenter.BorderBrushProperty, "Accent"), Dyn(ContentPresenter.ForegroundProperty, "OnAccent"));
            // This style comes later than the base act style, so on a button with both classes its
            // fill and border replace the ActFill ones. Height, padding and font still come from
            // the base style.
            AddStyle(s => s.OfType<Button>().Class("act").Class("actburn"), Dyn(TemplatedControl.BackgroundProperty, "ActBurnFill"), Dyn(TemplatedControl.BorderBrushProperty, "ActBurnFill"));
            // The hover rule for actburn is added after the general act hover rule, so the burn
            // colours take effect when both match.
            AddStyle(s => s.OfType<Button>().Class("act").Class("actburn").Class(":pointerover").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"), Dyn(ContentPresenter.BackgroundProperty, "ActBurnFill"), Dyn(ContentPresenter.BorderBrushProperty, "BurnInk"));
            AddStyle(s => s.OfType<TextBlock>().Class("grp").Class("cardname").Class("inhead"), Set(Layoutable.MarginProperty, new Thickness(1d, 0d, 0d, 0d)), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            AddStyle(s => s.OfType<Border>().Class("grp").Class("fblock"), Set(Decorator.PaddingProperty, new Thickness(10d, 8d, 10d, 2d)), Set(Layoutable.MarginProperty, new Thickness(0d, 0d, 0d, 8d)));
            // Group titles inside an fblock border get a 10-pixel bottom margin as space below the
            // heading.
            AddStyle(s => s.OfType<Border>().Class("grp").Class("fblock").Descendant().OfType<TextBlock>().Class("grp"), Set(Layoutable.MarginProperty, new Thickness(1d, 0d, 0d, 10d)));
            // Titles that are also marked inhead lose that bottom margin and centre vertically,
            // because this rule follows the one above.
            AddStyle(s => s.OfType<Border>().Class("grp").Class("fblock").Descendant().OfType<TextBlock>().Class("grp").Class("inhead"), Set(Layoutable.MarginProperty, new Thickness(1d, 0d, 0d, 0d)), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            AddStyle(s => s.OfType<Border>().Class("fsep"), Set(Layoutable.WidthProperty, 1d), Set(Layoutable.HeightProperty, 11d), Set(Layoutable.MarginProperty, new Thickness(8d, 0d, 0d, 0d)), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center), Dyn(Border.BackgroundProperty, "BorderSoft"));
            AddStyle(s => s.OfType<Grid>().Class("fcell"), Set(Layoutable.MarginProperty, new Thickness(0d, 0d, 0d, 10d)));
            // The note text is fixed at size 9 rather than taken from a font resource, and it
            // wraps onto more lines.
            AddStyle(s => s.OfType<TextBlock>().Class("fnote"), Set(TextBlock.FontSizeProperty, 9d), Dyn(TextBlock.ForegroundProperty, "TextMuted"), Set(TextBlock.TextWrappingProperty, TextWrapping.Wrap), Set(Layoutable.MarginProperty, new Thickness(0d, 1d, 0d, 2d)));
            // Inline notes switch wrapping off and trim with an ellipsis, so they stay on one line
            // beside other content.
            AddStyle(s => s.OfType<TextBlock>().Class("fnote").Class("inline"), Set(TextBlock.TextWrappingProperty, TextWrapping.NoWrap), Set(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center), Set(Layoutable.MarginProperty, new Thickness(0d, 0d, 0d, 0d)));
            // A Height of NaN leaves the height unset, so the card grows with its content while
            // MinHeight keeps it at least 28.
            AddStyle(s => s.OfType<ToggleButton>().Class("switch").Class("flagcard"), Set(Layoutable.HeightProperty, double.NaN), Set(Layoutable.MinHeightProperty, 28d), Set(TemplatedControl.PaddingProperty, new Thickness(9d, 5d, 9d, 6d)), Set(Layoutable.MarginProperty, new Thickness(0d, 0d, 0d, 0d)), Set(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch), Set(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch), Set(TemplatedControl.CornerRadiusProperty, new CornerRadius(6d, 6d, 6d, 6d)));
            AddStyle(s => s.OfType<TextBlock>().Class("flagname"), Dyn(TextBlock.FontSizeProperty, "FontSwitch"), Set(TextBlock.TextWrappingProperty, TextWrapping.NoWrap), Set(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis));
            AddStyle(s => s.OfType<TextBlock>().Class("flagnote"), Set(TextBlock.FontSizeProperty, 9d), Dyn(TextBlock.ForegroundProperty, "TextMuted"), Set(TextBlock.TextWrappingProperty, TextWrapping.NoWrap), Set(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis), Set(Layoutable.MarginProperty, new Thickness(0d, 3d, 0d, 0d)));
            // The rim colour is set on the template's presenter, not on the ToggleButton, for both
            // checked and checked-while-hovered states.
            AddStyle(s => Selectors.Or(
                s.OfType<ToggleButton>().Class("switch").Class("flagcard").Class(":checked").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"),
                s.OfType<ToggleButton>().Class("switch").Class("flagcard").Class(":checked").Class(":pointerover").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter")), Dyn(ContentPresenter.BorderBrushProperty, "RimFocus"));
            AddStyle(s => s.OfType<ToggleButton>().Class("switch").Class("logo"), Set(Layoutable.HeightProperty, 32d), Set(Layoutable.MinHeightProperty, 32d), Set(TemplatedControl.PaddingProperty, new Thickness(11d, 0d, 11d, 0d)), Set(Layoutable.MarginProperty, new Thickness(0d, 0d, 5d, 4d)), Set(TemplatedControl.CornerRadiusProperty, new CornerRadius(7d, 7d, 7d, 7d)), Dyn(TemplatedControl.FontSizeProperty, "FontPanel"));
            AddStyle(s => s.OfType<ToggleButton>().Class("switch").Class("brand").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"), Dyn(ContentPresenter.BorderBrushProperty, "BrandRim"));
            AddStyle(s => s.OfType<ToggleButton>().Class("switch").Class("brand").Class(":pointerover").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"), Dyn(ContentPresenter.BorderBrushProperty, "BrandInk"), Dyn(ContentPresenter.ForegroundProperty, "TextMain"));
            // Checked brand switches get the wash fill, ink border and main text colour together.
            // Every control the second branch matches also matches the first.
            AddStyle(s => Selectors.Or(
                s.OfType<ToggleButton>().Class("switch").Class("brand").Class(":checked").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"),
                s.OfType<ToggleButton>().Class("switch").Class("brand").Class(":checked").Class(":pointerover").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter")), Dyn(ContentPresenter.BackgroundProperty, "BrandWash"), Dyn(ContentPresenter.BorderBrushProperty, "BrandInk"), Dyn(ContentPresenter.ForegroundProperty, "TextMain"));
            AddStyle(s => s.OfType<Grid>().Class("fpart"), Set(Layoutable.HeightProperty, 20d), Set(Layoutable.MarginProperty, new Thickness(2d, 0d, 0d, 4d)));
            AddStyle(s => s.OfType<TextBlock>().Class("grouptitle"), Dyn(TextBlock.FontSizeProperty, "FontButton"), Set(TextBlock.FontWeightProperty, FontWeight.SemiBold), Dyn(TextBlock.ForegroundProperty, "SeaInk"));
            AddStyle(s => s.OfType<Border>().Class("frule"), Set(Layoutable.HeightProperty, 1d), Set(Layoutable.MarginProperty, new Thickness(10d, 1d, 0d, 0d)), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center), Dyn(Border.BackgroundProperty, "SepInk"));
            // Every switch anywhere inside an fguest StackPanel is shifted 5 pixels right, not
            // only its direct children.
            AddStyle(s => s.OfType<StackPanel>().Class("fguest").Descendant().OfType<ToggleButton>().Class("switch"), Set(Layoutable.MarginProperty, new Thickness(5d, 0d, 0d, 0d)));
            AddStyle(s => s.OfType<TextBlock>().Class("flabel"), Dyn(TextBlock.FontSizeProperty, "FontSwitch"), Dyn(TextBlock.ForegroundProperty, "TextMuted"), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center), Set(Layoutable.MarginProperty, new Thickness(0d, 0d, 7d, 0d)));
            // Fields are fixed at 24 high, and their text is centred vertically inside that
            // height.
            AddStyle(s => s.OfType<TextBox>().Class("field"), Set(Layoutable.HeightProperty, 24d), Set(Layoutable.MinHeightProperty, 24d), Set(TemplatedControl.PaddingProperty, new Thickness(7d, 0d, 7d, 0d)), Set(TextBox.VerticalContentAlignmentProperty, VerticalAlignment.Center), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center), Dyn(TemplatedControl.FontSizeProperty, "FontSwitch"), Dyn(TemplatedControl.BackgroundProperty, "InputBg"), Dyn(TemplatedControl.BorderBrushProperty, "BorderSoft"), Set(TemplatedControl.CornerRadiusProperty, new CornerRadius(5d, 5d, 5d, 5d)));
            // The number form narrows the field to 62 wide and right-aligns its text. Height,
            // padding and colours still come from the base field style.
            AddStyle(s => s.OfType<TextBox>().Class("field").Class("number"), Set(Layoutable.WidthProperty, 62d), Set(TextBox.HorizontalContentAlignmentProperty, HorizontalAlignment.Right));
            AddStyle(s => s.OfType<Ellipse>().Class("changed"), Set(Layoutable.WidthProperty, 5d), Set(Layoutable.HeightProperty, 5d), Dyn(Shape.FillProperty, "Tangerine"), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center), Set(Layoutable.MarginProperty, new Thickness(0d, 0d, 5d, 0d)));
            // A changed dot in a header gets 3 pixels on both sides instead of only the 5-pixel
            // right margin of the base style.
            AddStyle(s => s.OfType<Ellipse>().Class("changed").Class("inhead"), Set(Layoutable.MarginProperty, new Thickness(3d, 0d, 3d, 0d)));
            AddStyle(s => s.OfType<TextBlock>().Class("ioname"), Dyn(TextBlock.FontSizeProperty, "FontButton"), Set(TextBlock.FontWeightProperty, FontWeight.SemiBold), Dyn(TextBlock.ForegroundProperty, "TextMuted"), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            AddStyle(s => s.OfType<Button>().Class("tool").Class("io"), Set(Layoutable.MarginProperty, new Thickness(4d, 0d, 0d, 0d)), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            AddStyle(s => s.OfType<Button>().Class("small").Class("word"), Set(Layoutable.MarginProperty, new Thickness(0d, 0d, 4d, 0d)), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            AddStyle(s => s.OfType<Button>().Class("small").Class("burn"), Dyn(TemplatedControl.BorderBrushProperty, "WarnBorder"), Dyn(TemplatedControl.ForegroundProperty, "BurnInk"));
            AddStyle(s => s.OfType<Button>().Class("small").Class("burn").Class(":pointerover").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"), Dyn(ContentPresenter.ForegroundProperty, "BurnInk"), Dyn(ContentPresenter.BorderBrushProperty, "RimBurn"));
            // The stroke changes on every Path with class "icon" anywhere inside the small burn
            // button, so its icons match the BurnInk text colour.
            AddStyle(s => s.OfType<Button>().Class("small").Class("burn").Descendant().OfType<Path>().Class("icon"), Dyn(Shape.StrokeProperty, "BurnInk"));
            AddStyle(s => s.OfType<Ellipse>().Class("pulsedot"), Set(Layoutable.WidthProperty, 6d), Set(Layoutable.HeightProperty, 6d), Set(Layoutable.MarginProperty, new Thickness(0d, 0d, 7d, 0d)), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center), Dyn(Shape.FillProperty, "Accent"));
            // Added directly rather than through AddStyle because it carries an animation instead
            // of setters, so nothing is pushed on the context here. Opacity runs from 1 to 0.2
            // over 0.9 seconds and then back, with direction Alternate, repeating forever. One
            // full pulse takes 1.8 seconds. Size and fill still come from the pulsedot style
            // above.
            styles.Add(new Style(s => s.OfType<Ellipse>().Class("pulsedot").Class("live")) { Animations = { new Avalonia.Animation.Animation() { Duration = TimeSpan.Parse("00:00:00.9000000", CultureInfo.InvariantCulture), IterationCount = IterationCount.Parse("INFINITE"), PlaybackDirection = PlaybackDirection.Alternate, Easing = Easing.Parse("SineEaseInOut"), Children = { new KeyFrame { Cue = Cue.Parse("0%", CultureInfo.InvariantCulture), Setters = { new Setter() { Property = Visual.OpacityProperty, Value = 1d }, }, }, new KeyFrame { Cue = Cue.Parse("100%", CultureInfo.InvariantCulture), Setters = { new Setter() { Property = Visual.OpacityProperty, Value = 0.2d }, }, }, } }, } });
            AddStyle(s => s.OfType<TextBlock>().Class("panelname"), Dyn(TextBlock.FontSizeProperty, "FontButton"), Set(TextBlock.FontWeightProperty, FontWeight.SemiBold), Dyn(TextBlock.ForegroundProperty, "TextMuted"), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            // The idle fill is listed first, so each state-specific fill after it replaces it on a
            // dot that also has that class.
            AddStyle(s => s.OfType<Ellipse>().Class("state"), Set(Layoutable.WidthProperty, 8d), Set(Layoutable.HeightProperty, 8d), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center), Dyn(Shape.FillProperty, "DotIdle"));
            AddStyle(s => s.OfType<Ellipse>().Class("state").Class("run"), Dyn(Shape.FillProperty, "Accent"));
            AddStyle(s => s.OfType<Ellipse>().Class("state").Class("done"), Dyn(Shape.FillProperty, "DotOk"));
            AddStyle(s => s.OfType<Ellipse>().Class("state").Class("partial"), Dyn(Shape.FillProperty, "DotWarn"));
            AddStyle(s => s.OfType<Ellipse>().Class("state").Class("failed"), Dyn(Shape.FillProperty, "DotBad"));
            // If a dot carried several state classes at once, the one whose style is listed last
            // among these lines would decide the fill.
            AddStyle(s => s.OfType<Ellipse>().Class("state").Class("stopped"), Dyn(Shape.FillProperty, "MarkInk"));
            // State labels follow the same pattern as the dots: a muted base colour, replaced by
            // the per-state rules that follow.
            AddStyle(s => s.OfType<TextBlock>().Class("state"), Dyn(TextBlock.FontSizeProperty, "FontCaption"), Set(TextBlock.FontWeightProperty, FontWeight.SemiBold), Dyn(TextBlock.ForegroundProperty, "TextMuted"), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            AddStyle(s => s.OfType<TextBlock>().Class("state").Class("run"), Dyn(TextBlock.ForegroundProperty, "Accent"));
            AddStyle(s => s.OfType<TextBlock>().Class("state").Class("done"), Dyn(TextBlock.ForegroundProperty, "Run"));
            AddStyle(s => s.OfType<TextBlock>().Class("state").Class("partial"), Dyn(TextBlock.ForegroundProperty, "AmberInk"));
            AddStyle(s => s.OfType<TextBlock>().Class("state").Class("failed"), Dyn(TextBlock.ForegroundProperty, "BurnInk"));
            AddStyle(s => s.OfType<TextBlock>().Class("state").Class("stopped"), Dyn(TextBlock.ForegroundProperty, "MarkInk"));
            AddStyle(s => s.OfType<TextBlock>().Class("status").Class("refused"), Dyn(TextBlock.ForegroundProperty, "AmberInk"));
            AddStyle(s => s.OfType<TextBlock>().Class("clock"), Dyn(TextBlock.FontFamilyProperty, "FontGrid"), Dyn(TextBlock.FontSizeProperty, "FontCaption"), Dyn(TextBlock.ForegroundProperty, "TextMuted"), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            AddStyle(s => s.OfType<Button>().Class("stop"), Set(Layoutable.HeightProperty, 24d), Set(Layoutable.MinHeightProperty, 24d), Set(TemplatedControl.PaddingProperty, new Thickness(12d, 0d, 12d, 0d)), Set(Layoutable.MarginProperty, new Thickness(10d, 0d, 0d, 0d)), Dyn(TemplatedControl.FontSizeProperty, "FontSwitch"), Set(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            // An io tool button with class "on" gets the pin fill and border instead of the theme
            // defaults.
            AddStyle(s => s.OfType<Button>().Class("tool").Class("io").Class("on"), Dyn(TemplatedControl.BackgroundProperty, "PinBg"), Dyn(TemplatedControl.BorderBrushProperty, "PinBorder"));
            // Keeps the pin fill on hover by setting it on the template's presenter, where hover
            // colours are applied.
            AddStyle(s => s.OfType<Button>().Class("tool").Class("io").Class("on").Class(":pointerover").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"), Dyn(ContentPresenter.BackgroundProperty, "PinBg"));
            // One setter covers two unrelated targets: icons inside an active io button, and any
            // icon also marked amber.
            AddStyle(s => Selectors.Or(
                s.OfType<Button>().Class("tool").Class("io").Class("on").Descendant().OfType<Path>().Class("icon"),
                s.OfType<Path>().Class("icon").Class("amber")), Dyn(Shape.StrokeProperty, "AmberInk"));
            // Row buttons have no border and a fixed height of 24. They stretch across the row
            // with content aligned left.
            AddStyle(s => s.OfType<Button>().Class("histrow"), Set(TemplatedControl.BackgroundProperty, new ImmutableSolidColorBrush(16777215u)), Set(TemplatedControl.BorderThicknessProperty, new Thickness(0d, 0d, 0d, 0d)), Set(TemplatedControl.CornerRadiusProperty, new CornerRadius(4d, 4d, 4d, 4d)), Set(Layoutable.HeightProperty, 24d), Set(Layoutable.MinHeightProperty, 24d), Set(TemplatedControl.PaddingProperty, new Thickness(8d, 0d, 8d, 0d)), Set(Layoutable.MarginProperty, new Thickness(0d, 0d, 0d, 0d)), Dyn(TemplatedControl.FontSizeProperty, "FontPanel"), Set(TemplatedControl.FontWeightProperty, FontWeight.Normal), Set(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch), Set(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Left));
            AddStyle(s => s.OfType<Button>().Class("histrow").Class(":pointerover").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"), Dyn(ContentPresenter.BackgroundProperty, "RowHover"));
            // This rule comes after the hover rule above, so a current row keeps RowPickedIdle as
            // its background while the pointer is over it.
            AddStyle(s => s.OfType<Button>().Class("histrow").Class("current").Template().OfType<ContentPresenter>().Name("PART_ContentPresenter"), Dyn(ContentPresenter.BackgroundProperty, "RowPickedIdle"));
            AddStyle(s => s.OfType<Button>().Class("histrow").Class("gone"), Dyn(TemplatedControl.ForegroundProperty, "CrumbInk"));
            // Pops the collection pushed before the first style, so the parent stack ends as it
            // was when the context was created.
            context.PopParent();

            // The name scope is attached only when the collection is also a StyledElement;
            // otherwise this step is skipped.
            if ((object)styles is StyledElement styledElement) {
                NameScope.SetNameScope(styledElement, context.AvaloniaNameScope);
            }
            // Runs whether or not a scope was attached above, and closes the scope once all styles
            // are registered.
            context.AvaloniaNameScope.Complete();
        }
    }
}
