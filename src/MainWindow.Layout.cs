/*
 * Builds the main window's whole control tree in code: a header with language toggles and a theme
 * menu, a tab row, a two-zone area (cards on the left and paths plus journal on the right, split
 * by a draggable splitter) and a status row. InitializeComponent creates every named control,
 * nests it into Shell, and then registers it in a NameScope so it can be looked up by name. Theme
 * colours and fonts are attached through dynamic resource bindings, so they follow resource
 * changes. The helpers build icons that carry only the "icon" class and the icon name in Tag, with
 * no geometry of their own.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform;
using System;

namespace ObdaZa;

// Разметка окна собирается в коде.
public partial class MainWindow : Window
{
    #region Поля

    // Именованные элементы разметки
    private Grid Shell = null!;
    /// <summary>
    /// These fields are assigned only in InitializeComponent. The null! initialisers silence
    /// nullability warnings, so any access before that method runs finds null.
    /// </summary>
    private TextBlock VersionText = null!;
    private StackPanel TopButtons = null!;
    private ToggleButton LangRu = null!;
    private ToggleButton LangEn = null!;
    private ToggleButton ThemeButton = null!;
    private MenuItem ThemeVault = null!;
    private MenuItem ThemeDark = null!;
    private MenuItem ThemeCode = null!;
    private MenuItem ThemeLight = null!;
    private Grid TabRow = null!;
    /// <summary>
    /// Zones has three columns: cards (star, at least 520), a 9‑pixel splitter column, and the side
    /// panel (520 pixels, at least 460). At the default width of 1400, Shell's margins leave 1380.
    /// That gives 1380 − 9 − 520 = 851 for the cards. At the minimum width of 1100, the column
    /// minimums plus margins need 1009, which still fits.
    /// </summary>
    private Grid Zones = null!;
    private Grid PartRow = null!;
    private ScrollViewer CardScroll = null!;
    private StackPanel Cards = null!;
    private TextBlock CardsNote = null!;
    private GridSplitter SideSplitter = null!;
    private Grid Side = null!;
    private Border IoFrame = null!;
    private TextBox SourceBox = null!;
    private Button PickFolderButton = null!;
    private Button SourceHistoryButton = null!;
    private Button SourcePinButton = null!;
    private Button SourceOpenButton = null!;
    private TextBox TargetBox = null!;
    private Button PickTargetButton = null!;
    private Button TargetHistoryButton = null!;
    private Button TargetPinButton = null!;
    private Button TargetOpenButton = null!;
    private Button ResetPathsButton = null!;
    private Button ClearFoldersButton = null!;
    private Button ListFilesButton = null!;
    private Border JournalFrame = null!;
    private Button LogsButton = null!;
    private Button ReportsButton = null!;
    private Button ConfigButton = null!;
    private Button CopyLogButton = null!;
    private Button ClearLogButton = null!;
    private Button WideLogButton = null!;
    private ScrollViewer LogScroll = null!;
    private StackPanel LogPages = null!;
    /// <summary>
    /// PulseRow starts hidden and sits after LogPages in the same scrolled stack, so when shown it
    /// appears below the last log page.
    /// </summary>
    private Grid PulseRow = null!;
    private Ellipse PulseDot = null!;
    private TextBlock PulseText = null!;
    private Ellipse StateDot = null!;
    private TextBlock StateText = null!;
    private TextBlock StatusText = null!;
    private TextBlock CourseText = null!;
    private ProgressBar ProgressBar = null!;
    private TextBlock ClockText = null!;
    private Button StopButton = null!;

    #endregion

    #region Разметка

    /// <summary>
    /// Every element in the registration list has its Name set above. Register takes that name, so
    /// a new named control must get both a Name and a place in the list. Complete is called only
    /// after the scope is attached to the window.
    /// </summary>
    private void InitializeComponent()
    {
        Title = AppTitle;
        Width = 1400;
        Height = 860;
        MinWidth = 1100;
        MinHeight = 680;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        BindResource(this, BackgroundProperty, "AppBg");
        BindResource(this, ForegroundProperty, "TextMain");
        BindResource(this, FontFamilyProperty, "FontUi");
        Icon = new WindowIcon(AssetLoader.Open(new Uri("avares://ObdaZa/Assets/app.ico")));
        BindResource(this, FontSizeProperty, "FontBase");

        // Шапка: название, версия, язык и тема
        VersionText = new TextBlock { Name = "VersionText", Classes = { "caption" } };
        TopButtons = new StackPanel
        {
            Name = "TopButtons",
            Orientation = Orientation.Horizontal,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 8, 0)
        };
        LangRu = new ToggleButton
        {
            Name = "LangRu",
            Classes = { "switch" },
            Content = "RU",
            Margin = new Thickness(0, 0, 4, 0),
            VerticalAlignment = VerticalAlignment.Center,
            [ToolTip.TipProperty] = "Язык окна: русский."
        };
        LangEn = new ToggleButton
        {
            Name = "LangEn",
            Classes = { "switch" },
            Content = "EN",
            Margin = new Thickness(0, 0, 8, 0),
            VerticalAlignment = VerticalAlignment.Center,
            [ToolTip.TipProperty] = "Язык окна: английский."
        };
        ThemeVault = ThemeItem("ThemeVault", "Briterel Vault Dark");
        ThemeDark = ThemeItem("ThemeDark", "Briterel Dark");
        ThemeCode = ThemeItem("ThemeCode", "Briterel Code Dark");
        ThemeLight = ThemeItem("ThemeLight", "Briterel Light");
        ThemeButton = new ToggleButton
        {
            Name = "ThemeButton",
            Classes = { "switch", "icon" },
            Margin = new Thickness(0),
            VerticalAlignment = VerticalAlignment.Center,
            [ToolTip.TipProperty] = "Тема: Briterel Vault Dark (по умолчанию), Briterel Dark, Briterel Code Dark или Briterel Light.",
            Flyout = new MenuFlyout
            {
                Placement = PlacementMode.BottomEdgeAlignedRight,
                Items = { ThemeVault, ThemeDark, ThemeCode, ThemeLight }
            },
            Content = Glyph("sun")
        };

        var header = new Grid
        {
            [Grid.RowProperty] = 0,
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            Margin = new Thickness(2, 0, 0, 8),
            Children =
            {
                new StackPanel
                {
                    [Grid.ColumnProperty] = 0,
                    Orientation = Orientation.Horizontal,
                    Spacing = 10,
                    VerticalAlignment = VerticalAlignment.Center,
                    Children =
                    {
                        new TextBlock
                        {
                            Text = "OBDAZA",
                            FontSize = 15,
                            FontWeight = FontWeight.Bold,
                            VerticalAlignment = VerticalAlignment.Center
                        },
                        VersionText
                    }
                },
                new StackPanel
                {
                    [Grid.ColumnProperty] = 2,
                    Orientation = Orientation.Horizontal,
                    VerticalAlignment = VerticalAlignment.Center,
                    Children = { TopButtons, LangRu, LangEn, ThemeButton }
                }
            }
        };

        TabRow = new Grid { Name = "TabRow", [Grid.RowProperty] = 1, Margin = new Thickness(0, 0, 0, 8) };

        // Левая зона: карточки
        PartRow = new Grid
        {
            Name = "PartRow",
            [Grid.RowProperty] = 0,
            Margin = new Thickness(10, 8, 10, 0),
            IsVisible = false
        };
        Cards = new StackPanel { Name = "Cards", Margin = new Thickness(10, 8, 10, 4) };
        CardScroll = new ScrollViewer
        {
            Name = "CardScroll",
            [Grid.RowProperty] = 1,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            Content = Cards
        };
        CardsNote = new TextBlock
        {
            Name = "CardsNote",
            [Grid.RowProperty] = 1,
            Classes = { "note" },
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            TextAlignment = TextAlignment.Center,
            MaxWidth = 520,
            IsVisible = false
        };
        var cardsFrame = new Border
        {
            [Grid.ColumnProperty] = 0,
            Classes = { "frame" },
            MinWidth = 520,
            Child = new Grid
            {
                RowDefinitions = new RowDefinitions("Auto,*"),
                Children = { PartRow, CardScroll, CardsNote }
            }
        };

        SideSplitter = new GridSplitter
        {
            Name = "SideSplitter",
            [Grid.ColumnProperty] = 1,
            ResizeDirection = GridResizeDirection.Columns
        };

        // Правая зона: пути
        SourceBox = new TextBox
        {
            Name = "SourceBox",
            [Grid.ColumnProperty] = 1,
            Classes = { "field" },
            [ToolTip.TipProperty] = "Где лежат готовые сборки: папка одной сборки или папка с несколькими. Её читают «Проверить», «Обновить», «Обновить только DLL» и «Добавить в сборку». Путь внутри программы показан от её корня. При старте окна - папка input. Папку можно бросить в окно."
        };
        PickFolderButton = IoButton("PickFolderButton", "ПАПКА: выбрать папку-источник.", "folder");
        SourceHistoryButton = IoButton("SourceHistoryButton", "Прежние источники: закреплённые сверху.", "history");
        SourcePinButton = IoButton("SourcePinButton", "Закрепить этот путь в списке источников или открепить.", "pin");
        SourceOpenButton = IoButton("SourceOpenButton", "Открыть источник в проводнике.", "external-link");

        TargetBox = new TextBox
        {
            Name = "TargetBox",
            [Grid.ColumnProperty] = 1,
            Classes = { "field" },
            [ToolTip.TipProperty] = "Куда кладутся готовые сборки, архивы и скачанные файлы. Путь внутри программы показан от её корня. При старте окна - папка output."
        };
        PickTargetButton = IoButton("PickTargetButton", "ПАПКА: выбрать папку назначения.", "folder");
        TargetHistoryButton = IoButton("TargetHistoryButton", "Прежние назначения: закреплённые сверху.", "history");
        TargetPinButton = IoButton("TargetPinButton", "Закрепить этот путь в списке назначений или открепить.", "pin");
        TargetOpenButton = IoButton("TargetOpenButton", "Открыть назначение в проводнике.", "external-link");

        ResetPathsButton = new Button
        {
            Name = "ResetPathsButton",
            Classes = { "small", "word" },
            Margin = new Thickness(0, 0, 4, 4),
            [ToolTip.TipProperty] = "Вернуть оба пути к папкам input и output программы. Закрепления остаются.",
            Content = GlyphLabel("rotate-ccw", "СБРОСИТЬ")
        };
        ClearFoldersButton = new Button
        {
            Name = "ClearFoldersButton",
            Classes = { "small", "word", "burn" },
            Margin = new Thickness(0, 0, 4, 4),
            [ToolTip.TipProperty] = "Удалить содержимое источника или назначения; сами папки остаются. Перед удалением окно спрашивает, называет пути и говорит, уйдёт ли удалённое в Корзину: у флешки и сетевой папки её нет.",
            Content = GlyphLabel("eraser", "ОЧИСТИТЬ")
        };
        ListFilesButton = new Button
        {
            Name = "ListFilesButton",
            Classes = { "small", "word" },
            Margin = new Thickness(0, 0, 4, 4),
            [ToolTip.TipProperty] = "Назвать в журнале, что лежит в источнике: папки и файлы первого уровня, по алфавиту.",
            Content = GlyphLabel("list", "СПИСОК")
        };

        IoFrame = new Border
        {
            Name = "IoFrame",
            [Grid.RowProperty] = 0,
            Classes = { "frame" },
            Padding = new Thickness(9, 8, 8, 4),
            Margin = new Thickness(0, 0, 0, 8),
            Child = new StackPanel
            {
                Children =
                {
                    PathRow("ИСТОЧНИК", SourceBox, 4, PickFolderButton, SourceHistoryButton, SourcePinButton, SourceOpenButton),
                    PathRow("НАЗНАЧЕНИЕ", TargetBox, 6, PickTargetButton, TargetHistoryButton, TargetPinButton, TargetOpenButton),
                    new WrapPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Children =
                        {
                            ResetPathsButton,
                            ClearFoldersButton,
                            new Border { Classes = { "vsep" }, Margin = new Thickness(4, 3, 8, 0) },
                            ListFilesButton
                        }
                    }
                }
            }
        };

        // Правая зона: журнал
        LogsButton = new Button
        {
            Name = "LogsButton",
            Classes = { "small", "word" },
            [ToolTip.TipProperty] = "Открыть папку logs: журнал каждой операции и журнал окна.",
            Content = GlyphLabel("file-text", "LOGS")
        };
        ReportsButton = new Button
        {
            Name = "ReportsButton",
            Classes = { "small", "word" },
            [ToolTip.TipProperty] = "Открыть папку report: отчёты операций, по папке на запуск.",
            Content = GlyphLabel("scroll-text", "REPORT")
        };
        ConfigButton = new Button
        {
            Name = "ConfigButton",
            Classes = { "small", "word" },
            [ToolTip.TipProperty] = "Открыть папку config: манифест и настройки.",
            Content = GlyphLabel("settings", "CONFIG")
        };
        CopyLogButton = IoButton("CopyLogButton", "Весь журнал окна - в буфер обмена.", "copy");
        CopyLogButton.Margin = new Thickness(0, 0, 4, 0);
        ClearLogButton = IoButton("ClearLogButton", "Очистить панель журнала. Файлы журналов в logs остаются.", "trash-2");
        ClearLogButton.Margin = new Thickness(0, 0, 4, 0);
        WideLogButton = IoButton("WideLogButton", "Развернуть журнал на всю правую колонку и вернуть обратно.", "maximize-2");
        WideLogButton.Margin = new Thickness(0);

        var journalHeader = new Grid
        {
            [Grid.RowProperty] = 0,
            ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
            Margin = new Thickness(0, 0, 0, 5),
            Children =
            {
                new TextBlock
                {
                    [Grid.ColumnProperty] = 0,
                    Classes = { "panelname" },
                    Text = "ЖУРНАЛ",
                    Margin = new Thickness(0, 0, 10, 0)
                },
                new StackPanel
                {
                    [Grid.ColumnProperty] = 1,
                    Orientation = Orientation.Horizontal,
                    Children = { LogsButton, ReportsButton, ConfigButton }
                },
                new StackPanel
                {
                    [Grid.ColumnProperty] = 2,
                    Orientation = Orientation.Horizontal,
                    Children = { CopyLogButton, ClearLogButton, WideLogButton }
                }
            }
        };

        LogPages = new StackPanel { Name = "LogPages" };
        PulseDot = new Ellipse { Name = "PulseDot", Classes = { "pulsedot" } };
        PulseText = new TextBlock
        {
            Name = "PulseText",
            [Grid.ColumnProperty] = 1,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        PulseRow = new Grid
        {
            Name = "PulseRow",
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            IsVisible = false,
            Children = { PulseDot, PulseText }
        };
        var logLines = new StackPanel
        {
            Margin = new Thickness(8, 6, 8, 6),
            Children = { LogPages, PulseRow }
        };
        BindResource(logLines, TextElement.FontFamilyProperty, "FontGrid");
        BindResource(logLines, TextElement.FontSizeProperty, "FontLog");
        BindResource(logLines, TextElement.ForegroundProperty, "LogPlain");
        LogScroll = new ScrollViewer
        {
            Name = "LogScroll",
            [Grid.RowProperty] = 1,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            Content = logLines
        };

        JournalFrame = new Border
        {
            Name = "JournalFrame",
            [Grid.RowProperty] = 1,
            Classes = { "frame" },
            Padding = new Thickness(9, 7, 8, 8),
            Child = new Grid
            {
                RowDefinitions = new RowDefinitions("Auto,*"),
                Children =
                {
                    journalHeader,
                    new Border
                    {
                        [Grid.RowProperty] = 1,
                        Classes = { "listbg" },
                        CornerRadius = new CornerRadius(5)
                    },
                    LogScroll
                }
            }
        };

        Side = new Grid
        {
            Name = "Side",
            [Grid.ColumnProperty] = 2,
            RowDefinitions = new RowDefinitions("Auto,*"),
            MinWidth = 460,
            Children = { IoFrame, JournalFrame }
        };

        Zones = new Grid { Name = "Zones", [Grid.RowProperty] = 2 };
        Zones.ColumnDefinitions.Add(new ColumnDefinition(1, GridUnitType.Star) { MinWidth = 520 });
        Zones.ColumnDefinitions.Add(new ColumnDefinition(9, GridUnitType.Pixel));
        Zones.ColumnDefinitions.Add(new ColumnDefinition(520, GridUnitType.Pixel) { MinWidth = 460 });
        Zones.Children.Add(cardsFrame);
        Zones.Children.Add(SideSplitter);
        Zones.Children.Add(Side);

        // Строка состояния
        StateDot = new Ellipse
        {
            Name = "StateDot",
            [Grid.ColumnProperty] = 0,
            Classes = { "state" },
            Margin = new Thickness(0, 0, 7, 0)
        };
        StateText = new TextBlock
        {
            Name = "StateText",
            [Grid.ColumnProperty] = 1,
            Classes = { "state" },
            Margin = new Thickness(0, 0, 12, 0)
        };
        StatusText = new TextBlock
        {
            Name = "StatusText",
            [Grid.ColumnProperty] = 2,
            Classes = { "status" },
            VerticalAlignment = VerticalAlignment.Center,
            TextTrimming = TextTrimming.CharacterEllipsis
        };
        CourseText = new TextBlock
        {
            Name = "CourseText",
            [Grid.ColumnProperty] = 3,
            Classes = { "status" },
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(12, 0, 0, 0)
        };
        ProgressBar = new ProgressBar
        {
            Name = "ProgressBar",
            [Grid.ColumnProperty] = 4,
            Minimum = 0,
            Maximum = 100,
            Width = 220,
            Height = 6,
            Margin = new Thickness(12, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            IsVisible = false
        };
        ClockText = new TextBlock
        {
            Name = "ClockText",
            [Grid.ColumnProperty] = 5,
            Classes = { "clock" },
            Margin = new Thickness(12, 0, 0, 0)
        };
        StopButton = new Button
        {
            Name = "StopButton",
            [Grid.ColumnProperty] = 6,
            Classes = { "warn", "stop" },
            IsVisible = false,
            [ToolTip.TipProperty] = "Остановить идущую операцию. Она останавливается сама в ближайшей безопасной точке: готовые сборки остаются, исключение Defender снимается.",
            Content = GlyphLabel("square", "СТОП")
        };
        var statusRow = new Grid
        {
            [Grid.RowProperty] = 3,
            ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*,Auto,Auto,Auto,Auto"),
            Height = 28,
            Margin = new Thickness(2, 6, 0, 0),
            Children = { StateDot, StateText, StatusText, CourseText, ProgressBar, ClockText, StopButton }
        };

        Shell = new Grid
        {
            Name = "Shell",
            RowDefinitions = new RowDefinitions("Auto,Auto,*,Auto"),
            Margin = new Thickness(10, 8, 10, 6),
            Focusable = true,
            Children = { header, TabRow, Zones, statusRow }
        };
        Content = Shell;

        var scope = new NameScope();
        foreach (var element in new StyledElement[]
        {
            Shell, VersionText, TopButtons, LangRu, LangEn, ThemeButton,
            ThemeVault, ThemeDark, ThemeCode, ThemeLight, TabRow, Zones,
            PartRow, CardScroll, Cards, CardsNote, SideSplitter, Side, IoFrame,
            SourceBox, PickFolderButton, SourceHistoryButton, SourcePinButton, SourceOpenButton,
            TargetBox, PickTargetButton, TargetHistoryButton, TargetPinButton, TargetOpenButton,
            ResetPathsButton, ClearFoldersButton, ListFilesButton, JournalFrame,
            LogsButton, ReportsButton, ConfigButton, CopyLogButton, ClearLogButton, WideLogButton,
            LogScroll, LogPages, PulseRow, PulseDot, PulseText,
            StateDot, StateText, StatusText, CourseText, ProgressBar, ClockText, StopButton
        })
        {
            scope.Register(element.Name!, element);
        }
        NameScope.SetNameScope(this, scope);
        scope.Complete();
    }

    // Привязка свойства к динамическому ресурсу темы
    private static void BindResource(Control target, AvaloniaProperty property, string key) =>
        target.Bind(property, target.GetResourceObservable(key));

    // Значок из набора иконок по имени
    private static Path Glyph(string name) => new()
    {
        Classes = { "icon" },
        Tag = name
    };

    // Значок с подписью для кнопок-слов
    private static StackPanel GlyphLabel(string glyph, string text) => new()
    {
        Orientation = Orientation.Horizontal,
        Spacing = 6,
        Children = { Glyph(glyph), new TextBlock { Text = text } }
    };

    // Кнопка-значок панели путей и журнала
    private static Button IoButton(string name, string tip, string glyph) => new()
    {
        Name = name,
        Classes = { "tool", "io" },
        [ToolTip.TipProperty] = tip,
        Content = Glyph(glyph)
    };

    // Пункт меню темы
    private static MenuItem ThemeItem(string name, string header) => new()
    {
        Name = name,
        Header = header,
        ToggleType = MenuItemToggleType.Radio
    };

    // Строка пути: подпись, поле и кнопки
    private static Grid PathRow(string caption, TextBox box, double bottom, Button pick, Button history, Button pin, Button open) => new()
    {
        ColumnDefinitions = new ColumnDefinitions("88,*,Auto"),
        Margin = new Thickness(0, 0, 0, bottom),
        Children =
        {
            new TextBlock { [Grid.ColumnProperty] = 0, Classes = { "ioname" }, Text = caption },
            box,
            new StackPanel
            {
                [Grid.ColumnProperty] = 2,
                Orientation = Orientation.Horizontal,
                Children =
                {
                    pick,
                    new Border
                    {
                        Classes = { "vsep" },
                        Margin = new Thickness(6, 0, 2, 0),
                        VerticalAlignment = VerticalAlignment.Center
                    },
                    history,
                    pin,
                    open
                }
            }
        }
    };

    #endregion
}
