/*
 * Builds, entirely in code, the tile context menu that a live camera view shows for one tile.
 * Every row is a Button whose Tag is a short string key, and each one reports clicks to the same
 * OnAction handler. Nearly all text, visibility and enabled state come from bindings against the
 * inherited DataContext, so this class holds no menu state of its own. InitializeComponent adds
 * the local styles, creates StateDot, then assembles the header, the add-camera row and the camera
 * actions inside a scrolling glass border. Last, it publishes the name scope so StateDot can be
 * found by name.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.Live;

public partial class TileMenuView : UserControl
{
    /// <summary>
    /// Status dot in the header, filled from the Warning resource. It is created as a field before
    /// Content is built because CreateHeader places this same instance into its layout.
    /// </summary>
    private Ellipse StateDot;

    public TileMenuView()
    {
        InitializeComponent();
        // Tunnel routing lets OnMenuKeyDown see key presses on the way down, before the focused
        // row button handles them.
        AddHandler(KeyDownEvent, OnMenuKeyDown, RoutingStrategies.Tunnel);
    }

    /// <summary>
    /// The order is fixed: styles, then StateDot, then Content, then the name scope. CreateHeader
    /// reads the StateDot field, so assigning it after Content would leave the header without its
    /// dot. Complete is called only after all names are registered. FlowDirection follows the
    /// LocFlow resource, and because that is a dynamic resource the menu can switch direction at
    /// runtime.
    /// </summary>
    private void InitializeComponent()
    {
        var nameScope = new NameScope();

        MaxWidth = 420;
        this[!FlowDirectionProperty] = new DynamicResourceExtension("LocFlow");
        KeyDown += OnMenuKeyDown;

        Styles.Add(new Style(x => x.OfType<Button>().Class("live-menu-row"))
        {
            Setters =
            {
                new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch),
                new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch),
                new Setter(Layoutable.HeightProperty, 30d),
                new Setter(Layoutable.MinHeightProperty, 28d),
                new Setter(TemplatedControl.FontSizeProperty, 12d),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(7, 2)),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(7)),
            }
        });
        Styles.Add(new Style(x => x.Is<UserControl>().Class("touch").Descendant().OfType<Button>().Class("live-menu-row"))
        {
            Setters =
            {
                new Setter(Layoutable.HeightProperty, 44d),
                new Setter(Layoutable.MinHeightProperty, 44d),
                new Setter(TemplatedControl.FontSizeProperty, 14d),
            }
        });
        Styles.Add(new Style(x => x.OfType<Button>().Class("live-menu-row").Class(":focus").Template().OfType<ContentPresenter>())
        {
            Setters =
            {
                new Setter(ContentPresenter.BackgroundProperty, new DynamicResourceExtension("TintTeal")),
                new Setter(ContentPresenter.BorderBrushProperty, new DynamicResourceExtension("AccentEdge")),
            }
        });
        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("live-value"))
        {
            Setters =
            {
                new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap),
                new Setter(TextBlock.FontSizeProperty, 12d),
            }
        });

        StateDot = new Ellipse
        {
            Name = "StateDot",
            Width = 6,
            Height = 6,
            VerticalAlignment = VerticalAlignment.Center,
            [!Shape.FillProperty] = new DynamicResourceExtension("Warning")
        };
        nameScope.Register("StateDot", StateDot);

        Content = new Border
        {
            Classes = { "glass", "modal" },
            CornerRadius = new CornerRadius(12),
            Padding = new Thickness(5),
            [!Border.BorderBrushProperty] = new DynamicResourceExtension("GlassEdge"),
            Child = new ScrollViewer
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
                Content = new StackPanel
                {
                    Spacing = 2,
                    Children =
                    {
                        CreateHeader(),
                        CreateAddButton(),
                        CreateCameraActions()
                    }
                }
            }
        };

        NameScope.SetNameScope(this, nameScope);
        nameScope.Complete();
    }

    /// <summary>
    /// Header row, shown only when HasCamera is true. Column 0 holds the small camera icon and
    /// column 1 holds the title, the optional channel label and the state line. The title is
    /// trimmed with an ellipsis, while the state text wraps within a 320 width cap.
    /// </summary>
    private Border CreateHeader()
    {
        var cameraIcon = CreateSymbol("IconCamera", small: true);
        // Centers the icon against the stacked text lines, which can be two or three lines tall.
        cameraIcon.VerticalAlignment = VerticalAlignment.Center;

        return new Border
        {
            Padding = new Thickness(5, 3, 5, 6),
            Margin = new Thickness(3, 0, 3, 2),
            [!Border.BorderBrushProperty] = new DynamicResourceExtension("ButtonEdge"),
            BorderThickness = new Thickness(0, 0, 0, 1),
            [!Visual.IsVisibleProperty] = new Binding("HasCamera"),
            Child = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*"),
                ColumnSpacing = 7,
                Children =
                {
                    cameraIcon,
                    new StackPanel
                    {
                        [Grid.ColumnProperty] = 1,
                        Spacing = 2,
                        Children =
                        {
                            new TextBlock
                            {
                                // Title is cut to one line so long camera names cannot push the
                                // header taller.
                                [!TextBlock.TextProperty] = new Binding("Title"),
                                FontWeight = FontWeight.SemiBold,
                                TextTrimming = TextTrimming.CharacterEllipsis
                            },
                            new TextBlock
                            {
                                [!TextBlock.TextProperty] = new Binding("ChannelLabel"),
                                Classes = { "muted" },
                                [!Visual.IsVisibleProperty] = new Binding("ShowChannelLabel")
                            },
                            new StackPanel
                            {
                                Orientation = Orientation.Horizontal,
                                Spacing = 6,
                                Children =
                                {
                                    StateDot,
                                    new TextBlock
                                    {
                                        [!TextBlock.TextProperty] = new Binding("StateText"),
                                        Classes = { "muted" },
                                        TextWrapping = TextWrapping.Wrap,
                                        MaxWidth = 320
                                    }
                                }
                            }
                        }
                    }
                }
            }
        };
    }

    /// <summary>
    /// Row for an empty tile. Its visibility binding is the negation of the one on the header and
    /// camera actions, so a tile shows either this row or the camera menu, never both. It is also
    /// disabled when CanEdit is false.
    /// </summary>
    private Button CreateAddButton()
    {
        // The same fixed text is used for the visible label and the automation name, so screen
        // readers announce exactly what is shown.
        var addButton = CreateMenuRow("add", CreateIconLabel("IconPlus", "افزودن دوربین"), "افزودن دوربین");
        addButton[!Visual.IsVisibleProperty] = new Binding("!HasCamera");
        addButton[!InputElement.IsEnabledProperty] = new Binding("CanEdit");
        return addButton;
    }

    /// <summary>
    /// Camera-only section. It contains the quick playback pair, the expandable playback options,
    /// edit, the view and orientation controls, login or PTZ, snapshot, and the details block. The
    /// outer StackPanel binds to HasCamera, so nothing here appears for an empty tile.
    /// </summary>
    private StackPanel CreateCameraActions()
    {
        // This row's content is a composite panel rather than plain text, so the third argument
        // supplies the screen reader name separately.
        var instantButton = CreateMenuRow(
            "instant",
            new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 5,
                Children = { CreateSymbol("IconPlay", small: true), new TextBlock { Text = "پخش ۱۰ ثانیه قبل" } }
            },
            "پخش لحظه\u200Cای از ۱۰ ثانیه قبل");
        // Adds a tooltip on top of the automation name set by CreateMenuRow.
        ToolTip.SetTip(instantButton, "از ۱۰ ثانیه قبل");

        var quickPlaybackButton = CreateMenuRow(
            "quick-playback",
            new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 5,
                Children = { CreateSymbol("IconClock", small: true), new TextBlock { Text = "بازپخش سریع" } }
            },
            "بازپخش سریع");

        // Made directly instead of through CreateMenuRow, so it gets the primary and compact
        // classes and not the live-menu-row sizing. It still uses the shared click handler, with
        // the range-apply tag.
        var applyButton = new Button
        {
            Classes = { "primary", "compact" },
            Tag = "range-apply",
            Content = "اعمال و بازپخش"
        };
        applyButton.Click += OnAction;

        // Custom range editor, shown only while CustomPlaybackExpanded is true. Each
        // PersianDateTimePicker gets RangeStart or RangeEnd as its own DataContext rather than the
        // menu's. RangeError appears in the Danger brush just above the apply button.
        var customRange = new StackPanel
        {
            Spacing = 5,
            [!Visual.IsVisibleProperty] = new Binding("CustomPlaybackExpanded"),
            Children =
            {
                new TextBlock { Text = "شروع (شمسی)", FontSize = 11 },
                new PersianDateTimePicker { [!StyledElement.DataContextProperty] = new Binding("RangeStart") },
                new TextBlock { Text = "پایان (شمسی)", FontSize = 11 },
                new PersianDateTimePicker { [!StyledElement.DataContextProperty] = new Binding("RangeEnd") },
                new TextBlock
                {
                    [!TextBlock.TextProperty] = new Binding("RangeError"),
                    [!TextBlock.ForegroundProperty] = new DynamicResourceExtension("Danger"),
                    FontSize = 11,
                    TextWrapping = TextWrapping.Wrap
                },
                applyButton
            }
        };

        // Playback choices, shown only while PlaybackExpanded is true. The preset grid sits above
        // the custom range editor, which stays hidden until its own flag is set.
        var playbackOptions = new Border
        {
            Classes = { "glass-row" },
            Padding = new Thickness(4),
            [!Visual.IsVisibleProperty] = new Binding("PlaybackExpanded"),
            Child = new StackPanel
            {
                Spacing = 4,
                Children =
                {
                    new UniformGrid
                    {
                        // Two columns over six rows gives a 3 by 2 grid. The range-custom and
                        // playback cells are the last pair.
                        Columns = 2,
                        Children =
                        {
                            CreateMenuRow("range-1", "۱ روز گذشته"),
                            CreateMenuRow("range-3", "۳ روز گذشته"),
                            CreateMenuRow("range-7", "هفته گذشته"),
                            CreateMenuRow("range-month", "ماه گذشته"),
                            CreateMenuRow("range-custom", "بازه دلخواه"),
                            CreateMenuRow("playback", "بازپخش عادی", "بازپخش این دوربین")
                        }
                    },
                    customRange
                }
            }
        };

        // Edit is hidden, not just disabled, when CanEdit is false, unlike the add row, which
        // stays visible but is disabled.
        var editButton = CreateMenuRow("edit", CreateIconLabel("IconEdit", "ویرایش دوربین"), "ویرایش دوربین");
        editButton[!Visual.IsVisibleProperty] = new Binding("CanEdit");

        // The label text changes with state, so the automation name on the next line is bound to
        // the same property instead of fixed.
        var fullscreenButton = CreateMenuRow("fullscreen", CreateIconLabel("IconFullscreen", new Binding("FullscreenLabel")));
        fullscreenButton[!AutomationProperties.NameProperty] = new Binding("FullscreenLabel");

        var focusButton = CreateMenuRow("focus", CreateIconLabel("IconGrid1", new Binding("FocusLabel")));
        focusButton[!AutomationProperties.NameProperty] = new Binding("FocusLabel");

        // Offered only when CanControl is false. The orientation panel binds to CanControl, so
        // exactly one of the two appears.
        var loginButton = CreateMenuRow(
            "login",
            new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 7,
                Children =
                {
                    CreateSymbol("IconUser"),
                    new StackPanel
                    {
                        Spacing = 1,
                        Children =
                        {
                            new TextBlock { Text = "ورود برای کنترل دوربین", VerticalAlignment = VerticalAlignment.Center }
                        }
                    }
                }
            },
            "ورود برای کنترل دوربین");
        // A local Height beats the style setters, so this row stays 30 high even under the touch
        // class, which sets 44.
        loginButton.Height = 30;
        loginButton[!Visual.IsVisibleProperty] = new Binding("!CanControl");

        // Shown only when ShowPtz is true.
        var ptzButton = CreateMenuRow("ptz", CreateIconLabel("IconPtzControl", "کنترل PTZ"), "کنترل PTZ");
        ptzButton[!Visual.IsVisibleProperty] = new Binding("ShowPtz");

        var snapshotButton = CreateMenuRow("snapshot", CreateIconLabel("IconDownload", "عکس لحظه\u200Cای"), "عکس لحظه\u200Cای");
        snapshotButton[!Visual.IsVisibleProperty] = new Binding("CanSnapshot");
        // Disabled while SnapshotBusy is true, so a second capture cannot start until the first
        // one finishes.
        snapshotButton[!InputElement.IsEnabledProperty] = new Binding("!SnapshotBusy");

        // ObjectConverters.IsNotNull hides the status lines only when their value is null; an
        // empty string still leaves the TextBlock visible.
        return new StackPanel
        {
            Spacing = 4,
            [!Visual.IsVisibleProperty] = new Binding("HasCamera"),
            Children =
            {
                new UniformGrid
                {
                    Columns = 2,
                    Children = { instantButton, quickPlaybackButton }
                },
                playbackOptions,
                editButton,
                new Border
                {
                    Height = 1,
                    Margin = new Thickness(12, 4),
                    [!Border.BackgroundProperty] = new DynamicResourceExtension("ButtonEdge")
                },
                fullscreenButton,
                focusButton,
                CreateOrientationPanel(),
                loginButton,
                ptzButton,
                snapshotButton,
                new TextBlock
                {
                    [!TextBlock.TextProperty] = new Binding("SnapshotStatus"),
                    Classes = { "muted" },
                    Margin = new Thickness(12, 0),
                    TextWrapping = TextWrapping.Wrap,
                    [!Visual.IsVisibleProperty] = new Binding("SnapshotStatus") { Converter = ObjectConverters.IsNotNull }
                },
                CreateDetailsButton(),
                CreateDetailsPanel()
            }
        };
    }

    /// <summary>
    /// Rotation and mirror controls, shown when CanControl is true. The WrapPanel binds IsEnabled
    /// to the negation of OrientationBusy, so while a change is pending all five buttons inside it
    /// are disabled together.
    /// </summary>
    private Border CreateOrientationPanel()
    {
        var mirrorButton = CreateOrientationButton("mirror", "آینه افقی", "IconMirrorImage", "segment");
        // BindClass adds the active class while Orientation.Mirror is true and removes it when
        // false, so the segment button shows the current state.
        mirrorButton.BindClass("active", new Binding("Orientation.Mirror"), null);

        var flipButton = CreateOrientationButton("flip", "وارونگی عمودی", "IconFlipImage", "segment");
        flipButton.BindClass("active", new Binding("Orientation.Flip"), null);

        return new Border
        {
            Padding = new Thickness(6, 3),
            [!Visual.IsVisibleProperty] = new Binding("CanControl"),
            Child = new StackPanel
            {
                Spacing = 8,
                Children =
                {
                    new Grid
                    {
                        // The caption fills the star column and the RotationLabel value sits at
                        // its natural width on the trailing side, which depends on FlowDirection.
                        ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                        Children =
                        {
                            new TextBlock { Text = "چرخش و جهت تصویر", FontSize = 12 },
                            new TextBlock
                            {
                                [Grid.ColumnProperty] = 1,
                                [!TextBlock.TextProperty] = new Binding("RotationLabel"),
                                FontSize = 12,
                                Classes = { "muted" }
                            }
                        }
                    },
                    new WrapPanel
                    {
                        Orientation = Orientation.Horizontal,
                        ItemSpacing = 3,
                        LineSpacing = 6,
                        [!InputElement.IsEnabledProperty] = new Binding("!OrientationBusy"),
                        Children =
                        {
                            CreateOrientationButton("rotate-left", "چرخش به چپ", "IconRotateLeft", "subtle"),
                            CreateOrientationButton("rotate-right", "چرخش به راست", "IconRotateRight", "subtle"),
                            mirrorButton,
                            flipButton,
                            CreateOrientationButton("reset", "بازنشانی جهت", "IconRestart", "subtle")
                        }
                    },
                    new TextBlock
                    {
                        [!TextBlock.TextProperty] = new Binding("OrientationStatus"),
                        Classes = { "muted" },
                        TextWrapping = TextWrapping.Wrap,
                        [!Visual.IsVisibleProperty] = new Binding("OrientationStatus") { Converter = ObjectConverters.IsNotNull }
                    }
                }
            }
        };
    }

    /// <summary>
    /// Details toggle row. The plus and minus symbols both sit in column 2 with opposite
    /// DetailsExpanded bindings, so only one shows at a time and the label keeps its position.
    /// </summary>
    private Button CreateDetailsButton()
    {
        var expandIcon = CreateSymbol("IconPlus", small: true);
        Grid.SetColumn(expandIcon, 2);
        expandIcon[!Visual.IsVisibleProperty] = new Binding("!DetailsExpanded");

        var collapseIcon = CreateSymbol("IconMinus", small: true);
        Grid.SetColumn(collapseIcon, 2);
        collapseIcon[!Visual.IsVisibleProperty] = new Binding("DetailsExpanded");

        return CreateMenuRow(
            "details",
            new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
                ColumnSpacing = 7,
                Children =
                {
                    CreateSymbol("IconInfo"),
                    new TextBlock
                    {
                        [Grid.ColumnProperty] = 1,
                        Text = "جزئیات دوربین",
                        VerticalAlignment = VerticalAlignment.Center
                    },
                    expandIcon,
                    collapseIcon
                }
            },
            "جزئیات دوربین");
    }

    /// <summary>
    /// Read-only details, shown while DetailsExpanded is true. The network, hardware and stream
    /// fields come first, then a divider, then the recording figures. The recording rows pass latin
    /// false because their values are not marked with the latin text class.
    /// </summary>
    private static Border CreateDetailsPanel()
    {
        return new Border
        {
            [!Visual.IsVisibleProperty] = new Binding("DetailsExpanded"),
            [!Border.BackgroundProperty] = new DynamicResourceExtension("SurfaceRaised"),
            CornerRadius = new CornerRadius(12),
            Padding = new Thickness(12),
            Margin = new Thickness(4, 0, 4, 4),
            Child = new StackPanel
            {
                Spacing = 5,
                Children =
                {
                    CreateDetailRow("نشانی دوربین", "Host"),
                    CreateDetailRow("سازنده", "Vendor"),
                    CreateDetailRow("مدل", "Model"),
                    CreateDetailRow("نسخه فریمور", "Firmware", wrap: true),
                    CreateDetailRow("شماره سریال", "Serial", wrap: true),
                    CreateDetailRow("نشانی MAC", "Mac"),
                    CreateDetailRow("وضوح تصویر", "Resolution"),
                    CreateDetailRow("کدک", "Codec"),
                    new Border
                    {
                        Height = 1,
                        [!Border.BackgroundProperty] = new DynamicResourceExtension("ButtonEdge")
                    },
                    CreateDetailRow("وضعیت ضبط", "Recording", latin: false),
                    CreateDetailRow("روزهای ضبط", "RecordedDays", latin: false),
                    CreateDetailRow("حجم ضبط", "RecordedSize", latin: false),
                    new TextBlock
                    {
                        [!TextBlock.TextProperty] = new Binding("DetailsStatus"),
                        Classes = { "muted" },
                        TextWrapping = TextWrapping.Wrap,
                        [!Visual.IsVisibleProperty] = new Binding("DetailsStatus") { Converter = ObjectConverters.IsNotNull }
                    }
                }
            }
        };
    }

    /// <summary>
    /// Builds one label/value line. The label column is a fixed 92 wide, so values line up across
    /// rows, and the value fills the rest. For example, CreateDetailRow with the Firmware path and
    /// wrap true gives a value TextBlock bound to Firmware with the latin and live-value classes
    /// and TextWrapping set locally.
    /// </summary>
    private static Grid CreateDetailRow(string label, string path, bool latin = true, bool wrap = false)
    {
        // The binding path is relative to the inherited DataContext, so the panel shows whatever
        // that object exposes under this name.
        var value = new TextBlock { [!TextBlock.TextProperty] = new Binding(path) };
        Grid.SetColumn(value, 1);
        if (latin)
        {
            value.Classes.Add("latin");
        }
        value.Classes.Add("live-value");
        if (wrap)
        {
            value.TextWrapping = TextWrapping.Wrap;
        }

        return new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("92,*"),
            ColumnSpacing = 8,
            Children =
            {
                new TextBlock { Text = label, Classes = { "muted" } },
                value
            }
        };
    }

    /// <summary>
    /// Shared factory for menu rows. The tag is what OnAction receives on the sender to tell rows
    /// apart. The content may be a plain string or a control. When automationName is null, no name
    /// is set, and the row's text content is left for accessibility, as in the range presets.
    /// </summary>
    private Button CreateMenuRow(string tag, object? content, string? automationName = null)
    {
        var button = new Button
        {
            Classes = { "subtle", "live-menu-row" },
            Tag = tag,
            Content = content
        };
        // Every row subscribes to the same handler, so adding a row needs only a new tag value
        // that OnAction handles.
        button.Click += OnAction;
        if (automationName != null)
        {
            AutomationProperties.SetName(button, automationName);
        }
        return button;
    }

    /// <summary>
    /// Icon-only buttons have no visible text, so the caption serves as both the tooltip and the
    /// automation name. The styleClass argument selects subtle or segment looks.
    /// </summary>
    private Button CreateOrientationButton(string tag, string caption, string iconKey, string styleClass)
    {
        var button = new Button
        {
            Classes = { "icon", "small", styleClass },
            Tag = tag,
            Content = CreateSymbol(iconKey)
        };
        button.Click += OnAction;
        ToolTip.SetTip(button, caption);
        AutomationProperties.SetName(button, caption);
        return button;
    }

    /// <summary>
    /// Overload for fixed label text.
    /// </summary>
    private static StackPanel CreateIconLabel(string iconKey, string text)
    {
        return new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 7,
            Children =
            {
                CreateSymbol(iconKey),
                new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center }
            }
        };
    }

    /// <summary>
    /// Overload for label text that tracks a binding, used where the wording changes with state.
    /// </summary>
    private static StackPanel CreateIconLabel(string iconKey, IBinding textBinding)
    {
        return new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 7,
            Children =
            {
                CreateSymbol(iconKey),
                new TextBlock { [!TextBlock.TextProperty] = textBinding, VerticalAlignment = VerticalAlignment.Center }
            }
        };
    }

    /// <summary>
    /// Looks up the icon geometry once, when the symbol is created, rather than through a dynamic
    /// resource, so later resource changes do not refresh existing symbols. When
    /// Application.Current is null, null is passed as the data. The small flag only adds the small
    /// style class.
    /// </summary>
    private static Symbol CreateSymbol(string iconKey, bool small = false)
    {
        var symbol = new Symbol();
        symbol.SetValue(Symbol.DataProperty, Application.Current?.FindResource(iconKey));
        if (small)
        {
            symbol.Classes.Add("small");
        }
        return symbol;
    }
}
