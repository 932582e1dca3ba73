/*
 * Builds the live-streaming settings page entirely in code: the constructor stacks a header, a
 * notice line, several cards, an editor and a list of stream cards into one vertical column. Text,
 * visibility and commands are bound by property name to whatever view model is set as DataContext.
 * Colours come from dynamic resources such as Danger and TintTeal, so they follow resource changes
 * at run time, while icon geometry is read from resources once when each icon is built. Local
 * styles keyed on ls- class names give picker tiles, step badges, status dots and banners their
 * look. Editor, stream cards, brand chips and history rows are produced by item templates that
 * pass each view-model item to a builder method.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.SystemSettings;

/// <summary>
/// «پخش زنده اینترنتی» — ساخت ترکیب چند دوربین به یک تصویر سامانه و فرستادن زنده به سرویس‌های
/// آپارات/یوتیوب/RTMP.
/// </summary>
public partial class LiveStreamingView : UserControl
{
    /// <summary>
    /// Everything is built eagerly in the constructor; the bindings resolve later, once a
    /// DataContext is assigned, so no view-model value is read here.
    /// </summary>
    public LiveStreamingView() => BuildLayout();

    /// <summary>
    /// Wraps a resource key in a DynamicResourceExtension; binding a property to it keeps that
    /// property in step with the resource, so a theme or language change updates it without
    /// rebuilding the page.
    /// </summary>
    private static DynamicResourceExtension Dyn(string key) => new(key);

    /// <summary>
    /// Creates a Binding whose path is resolved against the DataContext; paths are plain strings,
    /// so a renamed view-model property is not caught by the compiler.
    /// </summary>
    private static Binding Vm(string path) => new(path);

    private void BuildLayout()
    {
        // FlowDirection follows the LocFlow resource, so the whole page can mirror between
        // right-to-left and left-to-right layouts together with the language.
        this.Bind(FlowDirectionProperty, Dyn("LocFlow"));

        AddStyles();

        // Both templates go into this control's Resources before BuildHeader runs, because
        // BuildHeader calls FindResource("BrandMark") and stores the result directly; registered
        // afterwards, that lookup would come too early.
        Resources.Add("BrandMark", CreateStreamBrandTemplate());
        Resources.Add("StreamTestPanel", CreateStreamTestTemplate());

        // MaxWidth caps the column at 1240 on wide screens; the cards appear top to bottom in the
        // order they are added below.
        var root = new StackPanel { Spacing = 16, MaxWidth = 1240 };
        Content = root;

        root.Children.Add(BuildHeader());

        // The notice line stays in the tree at all times and is shown only while HasNotice is
        // true; the Danger brush marks it as an error.
        var error = new TextBlock { TextWrapping = TextWrapping.Wrap };
        error.Bind(TextBlock.TextProperty, Vm("Notice"));
        error.Bind(TextBlock.ForegroundProperty, Dyn("Danger"));
        error.Bind(IsVisibleProperty, Vm("HasNotice"));
        root.Children.Add(error);

        // The license and empty-state cards sit above the editor and the list, and each hides
        // itself through its own flag, ShowLock or ShowEmpty.
        root.Children.Add(BuildLicenseCard());
        root.Children.Add(BuildEmptyCard());

        var editor = new ContentControl
        {
            ContentTemplate = new FuncDataTemplate<StreamEditorViewModel>((model, _) => BuildStreamEditor(model)),
        };
        editor.Bind(ContentControl.ContentProperty, Vm("Editor"));
        // A set ContentTemplate is built even for null content, so the closed editor is hidden.
        editor.Bind(IsVisibleProperty, Vm("EditorOpen"));
        root.Children.Add(editor);

        // One card per item in Cards, each built by BuildStreamCard from its StreamCardViewModel.
        var streams = new ItemsControl
        {
            ItemTemplate = new FuncDataTemplate<StreamCardViewModel>((card, _) => BuildStreamCard(card)),
        };
        streams.Bind(ItemsControl.ItemsSourceProperty, Vm("Cards"));
        root.Children.Add(streams);

        root.Children.Add(BuildHistoryCard());
    }

    /// <summary>
    /// Styles go into this control's own Styles, so they reach only its descendants; when two
    /// matching styles set the same property, the one added later wins, which is why the order of
    /// the ls-pick styles matters.
    /// </summary>
    private void AddStyles()
    {
        // ls-pick is the base look for selectable tile buttons: row colours, a 1.5 border, radius
        // 14, stretched content and a hand cursor.
        Styles.Add(new Style(x => x.OfType<Button>().Class("ls-pick"))
        {
            Setters =
            {
                new Setter(TemplatedControl.BackgroundProperty, Dyn("RowFill")),
                new Setter(TemplatedControl.BorderBrushProperty, Dyn("RowEdge")),
                new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1.5)),
                new Setter(TemplatedControl.CornerRadiusProperty, new CornerRadius(14)),
                new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch),
                new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Stretch),
                new Setter(InputElement.CursorProperty, new Cursor(StandardCursorType.Hand)),
            },
        });

        // Hover colours are set on the ContentPresenter inside the button template rather than on
        // the Button, so they apply where the template paints the tile.
        Styles.Add(new Style(x => x.OfType<Button>().Class("ls-pick").Class(":pointerover").Template().OfType<ContentPresenter>())
        {
            Setters =
            {
                new Setter(ContentPresenter.BackgroundProperty, Dyn("RowHover")),
                new Setter(ContentPresenter.BorderBrushProperty, Dyn("RowHoverEdge")),
            },
        });

        // The selected state also lists the hovered case, so a selected tile keeps its teal fill
        // and border under the pointer; added after the hover style, it wins wherever both match.
        Styles.Add(new Style(x => Selectors.Or(
            x.OfType<Button>().Class("ls-pick").Class("selected").Template().OfType<ContentPresenter>(),
            x.OfType<Button>().Class("ls-pick").Class("selected").Class(":pointerover").Template().OfType<ContentPresenter>()))
        {
            Setters =
            {
                new Setter(ContentPresenter.BackgroundProperty, Dyn("TintTeal")),
                new Setter(ContentPresenter.BorderBrushProperty, Dyn("GalleniaTealBrush")),
            },
        });

        // Added last among the ls-pick styles, the disabled look overrides both hover and
        // selected: a disabled selected tile shows plain row colours at 0.6 opacity.
        Styles.Add(new Style(x => x.OfType<Button>().Class("ls-pick").Class(":disabled").Template().OfType<ContentPresenter>())
        {
            Setters =
            {
                new Setter(ContentPresenter.BackgroundProperty, Dyn("RowFill")),
                new Setter(ContentPresenter.BorderBrushProperty, Dyn("RowEdge")),
                new Setter(OpacityProperty, 0.6),
            },
        });

        // The size classes set only width, minimum height and padding, so on a button that also
        // carries ls-pick they combine with its look; for example ls-service gives a tile 184 wide
        // and at least 112 high.
        Styles.Add(new Style(x => x.OfType<Button>().Class("ls-service"))
        {
            Setters =
            {
                new Setter(WidthProperty, 184d),
                new Setter(MinHeightProperty, 112d),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(14, 12)),
            },
        });

        // Camera tiles have zero padding, so their content reaches the tile edges.
        Styles.Add(new Style(x => x.OfType<Button>().Class("ls-camera"))
        {
            Setters =
            {
                new Setter(WidthProperty, 184d),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(0)),
            },
        });

        Styles.Add(new Style(x => x.OfType<Button>().Class("ls-preset"))
        {
            Setters =
            {
                new Setter(WidthProperty, 200d),
                new Setter(MinHeightProperty, 86d),
                new Setter(TemplatedControl.PaddingProperty, new Thickness(14, 12)),
            },
        });

        // ls-step is a 32 by 32 border with radius 16, so it renders as a circle; the next style
        // centres its text inside it.
        Styles.Add(new Style(x => x.OfType<Border>().Class("ls-step"))
        {
            Setters =
            {
                new Setter(WidthProperty, 32d),
                new Setter(HeightProperty, 32d),
                new Setter(Border.CornerRadiusProperty, new CornerRadius(16)),
                new Setter(Border.BackgroundProperty, Dyn("TintTeal")),
                new Setter(Border.BorderBrushProperty, Dyn("AccentEdge")),
                new Setter(Border.BorderThicknessProperty, new Thickness(1)),
                new Setter(VerticalAlignmentProperty, VerticalAlignment.Top),
            },
        });

        // Descendant() matches a TextBlock at any depth inside an ls-step border, not only a
        // direct child.
        Styles.Add(new Style(x => x.OfType<Border>().Class("ls-step").Descendant().OfType<TextBlock>())
        {
            Setters =
            {
                new Setter(TextBlock.ForegroundProperty, Dyn("GalleniaTealBrush")),
                new Setter(TextBlock.FontWeightProperty, FontWeight.Bold),
                new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Center),
                new Setter(VerticalAlignmentProperty, VerticalAlignment.Center),
            },
        });

        Styles.Add(new Style(x => x.OfType<Border>().Class("ls-divider"))
        {
            Setters =
            {
                new Setter(HeightProperty, 1d),
                new Setter(Border.BackgroundProperty, Dyn("RowEdge")),
                new Setter(MarginProperty, new Thickness(0, 6)),
            },
        });

        Styles.Add(new Style(x => x.OfType<Border>().Class("ls-strip"))
        {
            Setters =
            {
                new Setter(Border.BackgroundProperty, Dyn("RowFill")),
                new Setter(Border.BorderBrushProperty, Dyn("RowEdge")),
                new Setter(Border.BorderThicknessProperty, new Thickness(1)),
                new Setter(Border.CornerRadiusProperty, new CornerRadius(12)),
                new Setter(Decorator.PaddingProperty, new Thickness(16, 10)),
            },
        });

        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("ls-stat-label"))
        {
            Setters =
            {
                new Setter(TextBlock.FontSizeProperty, 11d),
                new Setter(TextBlock.ForegroundProperty, Dyn("TextMuted")),
            },
        });

        Styles.Add(new Style(x => x.OfType<TextBlock>().Class("ls-stat-value"))
        {
            Setters =
            {
                new Setter(TextBlock.FontSizeProperty, 15d),
                new Setter(TextBlock.FontWeightProperty, FontWeight.SemiBold),
            },
        });

        // ls-dot is a 10-pixel status light, grey by default; adding live, starting or attention
        // switches its fill to Success, Warning or Danger, and because attention is added last it
        // wins if a dot carries several of these classes.
        Styles.Add(new Style(x => x.OfType<Ellipse>().Class("ls-dot"))
        {
            Setters =
            {
                new Setter(WidthProperty, 10d),
                new Setter(HeightProperty, 10d),
                new Setter(Shape.FillProperty, Dyn("TextMuted")),
                new Setter(VerticalAlignmentProperty, VerticalAlignment.Center),
            },
        });

        Styles.Add(new Style(x => x.OfType<Ellipse>().Class("ls-dot").Class("live"))
        {
            Setters = { new Setter(Shape.FillProperty, Dyn("Success")) },
        });

        Styles.Add(new Style(x => x.OfType<Ellipse>().Class("ls-dot").Class("starting"))
        {
            Setters = { new Setter(Shape.FillProperty, Dyn("Warning")) },
        });

        Styles.Add(new Style(x => x.OfType<Ellipse>().Class("ls-dot").Class("attention"))
        {
            Setters = { new Setter(Shape.FillProperty, Dyn("Danger")) },
        });

        // ls-banner and ls-ok share border, radius and padding and differ only in their danger or
        // success brushes.
        Styles.Add(new Style(x => x.OfType<Border>().Class("ls-banner"))
        {
            Setters =
            {
                new Setter(Border.BackgroundProperty, Dyn("DangerBanner")),
                new Setter(Border.BorderBrushProperty, Dyn("DangerBannerEdge")),
                new Setter(Border.BorderThicknessProperty, new Thickness(1)),
                new Setter(Border.CornerRadiusProperty, new CornerRadius(12)),
                new Setter(Decorator.PaddingProperty, new Thickness(14, 12)),
            },
        });

        Styles.Add(new Style(x => x.OfType<Border>().Class("ls-ok"))
        {
            Setters =
            {
                new Setter(Border.BackgroundProperty, Dyn("SuccessBanner")),
                new Setter(Border.BorderBrushProperty, Dyn("SuccessEdge")),
                new Setter(Border.BorderThicknessProperty, new Thickness(1)),
                new Setter(Border.CornerRadiusProperty, new CornerRadius(12)),
                new Setter(Decorator.PaddingProperty, new Thickness(14, 12)),
            },
        });

        // ls-help is a borderless tinted box with the same 12 radius as the banners.
        Styles.Add(new Style(x => x.OfType<Border>().Class("ls-help"))
        {
            Setters =
            {
                new Setter(Border.BackgroundProperty, Dyn("TintBlue")),
                new Setter(Border.CornerRadiusProperty, new CornerRadius(12)),
                new Setter(Decorator.PaddingProperty, new Thickness(14, 10)),
            },
        });
    }

    /// <summary>
    /// Each card on the page starts from these two class names, which give it the shared panel
    /// look; callers add padding, content and visibility bindings.
    /// </summary>
    private static Border Card() => new() { Classes = { "glass", "settings-card" } };

    private static Border Chip(string text) => new()
    {
        Classes = { "chip" },
        VerticalAlignment = VerticalAlignment.Center,
        Child = new TextBlock { Text = text },
    };

    /// <summary>
    /// Looks the geometry up by key once and assigns it with SetValue, so unlike the Dyn bindings
    /// it does not follow later resource changes; extra classes such as large, small or accent are
    /// added as given.
    /// </summary>
    private Symbol Icon(string key, params string[] classes)
    {
        var symbol = new Symbol();
        symbol.SetValue(Symbol.DataProperty, this.FindResource(key));
        foreach (var cls in classes)
            symbol.Classes.Add(cls);
        return symbol;
    }

    private static StackPanel IconAndText(Symbol icon, string text) => new()
    {
        Orientation = Orientation.Horizontal,
        Spacing = 8,
        Children =
        {
            icon,
            new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center },
        },
    };

    /// <summary>
    /// Three columns: the logo, the title block taking the remaining width, and the add button at
    /// the end; with right-to-left flow the order mirrors.
    /// </summary>
    private Border BuildHeader()
    {
        var card = Card();
        card.Padding = new Thickness(24, 22);

        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"), ColumnSpacing = 18 };
        card.Child = grid;

        // Binds to the first entry of Brands and draws it with the BrandMark template taken from
        // Resources.
        var brandMark = new ContentControl { Width = 34, Height = 34 };
        brandMark.Bind(ContentControl.ContentProperty, Vm("Brands[0]"));
        brandMark.SetValue(ContentControl.ContentTemplateProperty, this.FindResource("BrandMark"));

        var logo = new Border
        {
            Width = 64,
            Height = 64,
            CornerRadius = new CornerRadius(20),
            BorderThickness = new Thickness(1),
            VerticalAlignment = VerticalAlignment.Top,
            Child = brandMark,
        };
        logo.Bind(Border.BackgroundProperty, Dyn("TintTeal"));
        logo.Bind(Border.BorderBrushProperty, Dyn("AccentEdge"));
        grid.Children.Add(logo);

        var text = new StackPanel { Spacing = 8, VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(text, 1);
        grid.Children.Add(text);

        text.Children.Add(new TextBlock { Text = "پخش زنده اینترنتی", Classes = { "title" }, FontSize = 24 });
        text.Children.Add(new TextBlock
        {
            Text = "تصویر یک یا چند دوربین را به\u200Cصورت زنده به آپارات، یوتیوب یا هر سرور RTMP بفرستید؛ چند دوربین کنار هم در یک تصویر چیده می\u200Cشوند.",
            Classes = { "muted" },
            FontSize = 13,
            TextWrapping = TextWrapping.Wrap,
        });

        // A WrapPanel lets the brand list, the fixed chips and the encoder summary flow onto
        // further lines when the middle column is narrow.
        var chips = new WrapPanel
        {
            Orientation = Orientation.Horizontal,
            ItemSpacing = 10,
            LineSpacing = 8,
            Margin = new Thickness(0, 4, 0, 0),
        };
        text.Children.Add(chips);

        // The whole brand list is a single child of the chip row; its panel comes from
        // BuildBrandItemsPanel and each StreamBrand is drawn by BuildBrandItem.
        var brands = new ItemsControl
        {
            ItemsPanel = new FuncTemplate<Panel?>(BuildBrandItemsPanel),
            ItemTemplate = new FuncDataTemplate<StreamBrand>((brand, _) => BuildBrandItem(brand)),
        };
        brands.Bind(ItemsControl.ItemsSourceProperty, Vm("Brands"));
        chips.Children.Add(brands);

        chips.Children.Add(Chip("تا ۹ دوربین در یک تصویر"));
        chips.Children.Add(Chip("آزمایش اتصال با پیام روشن"));

        // The encoder summary chip shows only while HasEncoderText is true, so an empty summary
        // leaves no blank chip.
        var summaryText = new TextBlock();
        summaryText.Bind(TextBlock.TextProperty, Vm("EncoderText"));
        var summary = new Border
        {
            Classes = { "chip", "muted" },
            VerticalAlignment = VerticalAlignment.Center,
            Child = summaryText,
        };
        summary.Bind(IsVisibleProperty, Vm("HasEncoderText"));
        chips.Children.Add(summary);

        // The add button is bound to AddCommand and also hidden while CanAdd is false, so the view
        // model decides when a new destination may be added.
        var add = new Button
        {
            Classes = { "primary" },
            VerticalAlignment = VerticalAlignment.Top,
            Padding = new Thickness(16, 10),
            Content = IconAndText(Icon("IconPlus"), "افزودن مقصد پخش"),
        };
        Grid.SetColumn(add, 2);
        add.Bind(Button.CommandProperty, Vm("AddCommand"));
        add.Bind(IsVisibleProperty, Vm("CanAdd"));
        grid.Children.Add(add);

        return card;
    }

    /// <summary>
    /// Visible only while ShowLock is true; it states that a module is required and offers a button
    /// bound to OpenLicenseCommand.
    /// </summary>
    private Border BuildLicenseCard()
    {
        var card = Card();
        card.Bind(IsVisibleProperty, Vm("ShowLock"));

        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"), ColumnSpacing = 16 };
        card.Child = grid;

        grid.Children.Add(new Border { Classes = { "icon-badge" }, Child = Icon("IconLock", "large") });

        var text = new StackPanel { Spacing = 4, VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(text, 1);
        text.Children.Add(new TextBlock
        {
            Text = "این امکان به ماژول «پخش زنده اینترنتی» نیاز دارد",
            FontWeight = FontWeight.Bold,
            TextWrapping = TextWrapping.Wrap,
        });
        text.Children.Add(new TextBlock
        {
            Text = "برای فعال\u200Cسازی، مجوز این ماژول را تهیه و در زبانهٔ «مجوز دستگاه» نصب کنید.",
            Classes = { "muted" },
            TextWrapping = TextWrapping.Wrap,
        });
        grid.Children.Add(text);

        var license = new Button
        {
            Classes = { "compact" },
            Content = "مجوز دستگاه",
            VerticalAlignment = VerticalAlignment.Center,
        };
        Grid.SetColumn(license, 2);
        license.Bind(Button.CommandProperty, Vm("OpenLicenseCommand"));
        grid.Children.Add(license);

        return card;
    }

    /// <summary>
    /// Empty state, visible only while ShowEmpty is true; it has no command of its own and directs
    /// the user, in text, to the header's add button.
    /// </summary>
    private Border BuildEmptyCard()
    {
        var card = Card();
        card.Bind(IsVisibleProperty, Vm("ShowEmpty"));
        card.Padding = new Thickness(24, 28);

        var icon = Icon("IconLink", "large", "accent");
        icon.HorizontalAlignment = HorizontalAlignment.Center;

        card.Child = new StackPanel
        {
            Spacing = 10,
            HorizontalAlignment = HorizontalAlignment.Center,
            MaxWidth = 560,
            Children =
            {
                icon,
                new TextBlock
                {
                    Text = "هنوز مقصدی برای پخش زنده ندارید",
                    FontWeight = FontWeight.Bold,
                    FontSize = 16,
                    HorizontalAlignment = HorizontalAlignment.Center,
                },
                new TextBlock
                {
                    Text = "هنوز مقصدی برای پخش زنده ندارید. «افزودن مقصد پخش» را بزنید، سرویس (مثلاً آپارات) را انتخاب و کلید پخش را وارد کنید.",
                    Classes = { "muted" },
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Center,
                },
            },
        };

        return card;
    }

    /// <summary>
    /// History card, hidden while HasHistory is false; rows come from History, each built by
    /// BuildHistoryRow.
    /// </summary>
    private Border BuildHistoryCard()
    {
        var card = Card();
        card.Bind(IsVisibleProperty, Vm("HasHistory"));
        card.Padding = new Thickness(22, 18);

        var body = new StackPanel { Spacing = 12 };
        card.Child = body;

        // Header row: the clock badge in the Auto column, the titles in the remaining width.
        var header = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*"), ColumnSpacing = 12 };
        header.Children.Add(new Border { Classes = { "icon-badge" }, Child = Icon("IconClock") });

        var titles = new StackPanel { Spacing = 2, VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(titles, 1);
        titles.Children.Add(new TextBlock { Text = "پخش\u200Cهای قبلی", Classes = { "section-title" } });
        titles.Children.Add(new TextBlock
        {
            Text = "زمان، مدت، حجم ارسال\u200Cشده و دوربین\u200Cهای هر پخش",
            Classes = { "muted" },
            FontSize = 12,
        });
        header.Children.Add(titles);
        body.Children.Add(header);

        var rows = new ItemsControl
        {
            ItemTemplate = new FuncDataTemplate<StreamHistoryRow>((row, _) => BuildHistoryRow(row)),
        };
        rows.Bind(ItemsControl.ItemsSourceProperty, Vm("History"));
        body.Children.Add(rows);

        var more = new Button
        {
            Classes = { "ghost", "compact" },
            HorizontalAlignment = HorizontalAlignment.Center,
            Content = IconAndText(Icon("IconChevronDown", "small"), "پخش\u200Cهای قدیمی\u200Cتر"),
        };
        // The button runs ShowMoreHistoryCommand and stays visible only while HistoryHasMore is
        // true, so it disappears once no older entries remain.
        more.Bind(Button.CommandProperty, Vm("ShowMoreHistoryCommand"));
        more.Bind(IsVisibleProperty, Vm("HistoryHasMore"));
        body.Children.Add(more);

        return card;
    }
}
