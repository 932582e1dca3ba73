/*
 * Builds the clip export sheet's whole control tree in code. The tree has a header, a scrolling
 * body and a footer of action buttons. The body holds the clip title, the cut range, an audio-only
 * option, the camera layout choice and the destination cards. Checked states, enabled states,
 * texts and visibility are bound by path to the data context. Named controls share one name scope,
 * which is attached and completed after the tree is built. Static helpers create icons, text
 * blocks and layout glyphs.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class ExportSheet : UserControl
{
    private static void InitializeComponent(System.IServiceProvider services, ExportSheet sheet)
    {
        var scope = new NameScope();
        sheet.Bind(Visual.FlowDirectionProperty, new DynamicResourceExtension("LocFlow"));

        var root = new Border { CornerRadius = new CornerRadius(18) };
        root.Classes.Add("glass");
        root.Classes.Add("modal");
        root.Bind(Border.BackgroundProperty, new DynamicResourceExtension("Surface"));
        sheet.Content = root;

        var layout = new Grid { RowDefinitions = new RowDefinitions("Auto,*,Auto"), RowSpacing = 18 };
        KeyboardNavigation.SetTabNavigation(layout, KeyboardNavigationMode.Cycle);
        root.Child = layout;

        // Header
        var header = new Grid { ColumnDefinitions = new ColumnDefinitions("40,*,36"), ColumnSpacing = 12 };
        layout.Children.Add(header);

        var badge = new Border { Child = Icon("IconScissors") };
        badge.Classes.Add("icon-badge");
        header.Children.Add(badge);

        var heading = new StackPanel { Spacing = 3 };
        Grid.SetColumn(heading, 1);
        heading.Children.Add(Text("خروجی کلیپ", "section-title"));
        heading.Children.Add(Text("یک بازه، چند مقصد", "muted"));
        header.Children.Add(heading);

        var close = new Button { Content = Icon("IconClose") };
        Grid.SetColumn(close, 2);
        close.Classes.Add("icon");
        close.Classes.Add("subtle");
        close.Bind(Button.CommandProperty, new Binding("CloseExportSheetCommand"));
        ToolTip.SetTip(close, "بستن");
        AutomationProperties.SetName(close, "بستن خروجی");
        header.Children.Add(close);

        // Body
        var scroller = new ScrollViewer { HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled };
        Grid.SetRow(scroller, 1);
        layout.Children.Add(scroller);

        var body = new StackPanel { Spacing = 14, Margin = new Thickness(2) };
        scroller.Content = body;

        // Clip title
        var titleSection = new StackPanel { Spacing = 6 };
        body.Children.Add(titleSection);
        titleSection.Children.Add(Text("عنوان کلیپ", "label"));

        var titleFrame = new Border();
        titleFrame.Classes.Add("a-field");
        titleSection.Children.Add(titleFrame);

        var titleRow = new Grid { ColumnDefinitions = new ColumnDefinitions("36,*") };
        titleFrame.Child = titleRow;
        var editIcon = Icon("IconEdit", "small");
        editIcon.HorizontalAlignment = HorizontalAlignment.Center;
        titleRow.Children.Add(editIcon);

        var titleField = new TextBox { Name = "ExportTitleField", MaxLength = 120, Watermark = "مثلاً ورود به محوطه" };
        scope.Register("ExportTitleField", titleField);
        Grid.SetColumn(titleField, 1);
        titleField.Bind(TextBox.TextProperty, new Binding("ExportTitle"));
        AutomationProperties.SetName(titleField, "عنوان کلیپ");
        titleRow.Children.Add(titleField);

        // Time range
        var rangeCard = new Border { Padding = new Thickness(12) };
        rangeCard.Classes.Add("p-inset");
        body.Children.Add(rangeCard);

        var rangeStack = new StackPanel { Spacing = 7 };
        rangeCard.Child = rangeStack;

        var rangeSummary = BoundText("CutSummary");
        rangeSummary.FontWeight = FontWeight.Bold;
        rangeStack.Children.Add(rangeSummary);

        var rangeGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("30,*"),
            RowDefinitions = new RowDefinitions("Auto,Auto"),
            RowSpacing = 6
        };
        rangeStack.Children.Add(rangeGrid);
        rangeGrid.Children.Add(Text("از", "label"));
        var fromText = BoundText("CutStartLabel");
        Grid.SetColumn(fromText, 1);
        rangeGrid.Children.Add(fromText);
        var toLabel = Text("تا", "label");
        Grid.SetRow(toLabel, 1);
        rangeGrid.Children.Add(toLabel);
        var toText = BoundText("CutEndLabel");
        Grid.SetRow(toText, 1);
        Grid.SetColumn(toText, 1);
        rangeGrid.Children.Add(toText);

        var startNote = Text("آغاز کلیپ ممکن است کمی پیش از زمان انتخاب\u200Cشده باشد.", "muted");
        startNote.TextWrapping = TextWrapping.Wrap;
        rangeStack.Children.Add(startNote);

        // Audio only
        var audioCard = new Border();
        audioCard.Classes.Add("p-destination");
        audioCard.BindClass("selected", new Binding("ExportAudioOnly"), null);
        body.Children.Add(audioCard);

        var audioStack = new StackPanel { Spacing = 6 };
        audioCard.Child = audioStack;

        var audioRow = new Grid { ColumnDefinitions = new ColumnDefinitions("28,*"), ColumnSpacing = 10 };
        audioStack.Children.Add(audioRow);
        audioRow.Children.Add(Icon("IconAudioOn", "accent"));

        var audioOnly = new CheckBox { Name = "ExportAudioOnlyCheck", Content = "فقط صدا (MP3)" };
        scope.Register("ExportAudioOnlyCheck", audioOnly);
        Grid.SetColumn(audioOnly, 1);
        audioOnly.Bind(ToggleButton.IsCheckedProperty, new Binding("ExportAudioOnly"));
        audioOnly.Bind(InputElement.IsEnabledProperty, new Binding("CanExportAudio"));
        AutomationProperties.SetName(audioOnly, "خروجی فقط صدا با قالب MP3");
        audioRow.Children.Add(audioOnly);

        var audioHint = BoundText("ExportAudioHint", "muted");
        audioHint.FontSize = 12;
        audioHint.TextWrapping = TextWrapping.Wrap;
        audioStack.Children.Add(audioHint);

        // Cameras
        var camerasPanel = new StackPanel { Name = "ExportCamerasPanel", Spacing = 10 };
        scope.Register("ExportCamerasPanel", camerasPanel);
        camerasPanel.Bind(Visual.IsVisibleProperty, new Binding("IsMultiPlayback"));
        body.Children.Add(camerasPanel);

        var camerasTitle = Text("دوربین\u200Cها");
        camerasTitle.FontWeight = FontWeight.Bold;
        camerasPanel.Children.Add(camerasTitle);

        var cameraList = new ItemsControl
        {
            Name = "ExportCameraList",
            ItemsPanel = new FuncTemplate<Panel?>(CreateCameraListPanel),
            ItemTemplate = new FuncDataTemplate<PlaybackStreamViewModel>(CreateCameraItem)
        };
        scope.Register("ExportCameraList", cameraList);
        cameraList.Bind(ItemsControl.ItemsSourceProperty, new Binding("PlaybackLanes"));
        camerasPanel.Children.Add(cameraList);

        var layoutChoices = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*"), ColumnSpacing = 10 };
        camerasPanel.Children.Add(layoutChoices);

        var separate = new RadioButton { Name = "ExportSeparateChoice" };
        scope.Register("ExportSeparateChoice", separate);
        separate.Classes.Add("layout-option");
        separate.Bind(ToggleButton.IsCheckedProperty, new Binding("ExportSeparate"));
        AutomationProperties.SetName(separate, "فایل جدا برای هر دوربین");
        layoutChoices.Children.Add(separate);

        var separateContent = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"), ColumnSpacing = 10 };
        separate.Content = separateContent;

        var separateGlyph = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 3,
            VerticalAlignment = VerticalAlignment.Center
        };
        separateGlyph.Children.Add(Glyph(9, 18));
        separateGlyph.Children.Add(Glyph(9, 18));
        separateGlyph.Children.Add(Glyph(9, 18));
        separateContent.Children.Add(separateGlyph);
        separateContent.Children.Add(ChoiceText("فایل جدا", "هر دوربین یک کلیپ، با صدا"));
        separateContent.Children.Add(CheckMark());

        var composite = new RadioButton { Name = "ExportCompositeChoice" };
        scope.Register("ExportCompositeChoice", composite);
        Grid.SetColumn(composite, 1);
        composite.Classes.Add("layout-option");
        composite.Bind(ToggleButton.IsCheckedProperty, new Binding("ExportComposite"));
        composite.Bind(InputElement.IsEnabledProperty, new Binding("!ExportAudioOnly"));
        AutomationProperties.SetName(composite, "یک فایل ترکیبی با همین چیدمان");
        layoutChoices.Children.Add(composite);

        var compositeContent = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"), ColumnSpacing = 10 };
        composite.Content = compositeContent;

        var compositeGlyph = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            RowDefinitions = new RowDefinitions("*,*"),
            Width = 30,
            Height = 18,
            VerticalAlignment = VerticalAlignment.Center
        };
        var topLeft = Glyph();
        topLeft.Margin = new Thickness(0, 0, 1, 1);
        compositeGlyph.Children.Add(topLeft);
        var topRight = Glyph();
        Grid.SetColumn(topRight, 1);
        topRight.Margin = new Thickness(1, 0, 0, 1);
        compositeGlyph.Children.Add(topRight);
        var bottomLeft = Glyph();
        Grid.SetRow(bottomLeft, 1);
        bottomLeft.Margin = new Thickness(0, 1, 1, 0);
        compositeGlyph.Children.Add(bottomLeft);
        var bottomRight = Glyph();
        Grid.SetRow(bottomRight, 1);
        Grid.SetColumn(bottomRight, 1);
        bottomRight.Margin = new Thickness(1, 1, 0, 0);
        compositeGlyph.Children.Add(bottomRight);
        compositeContent.Children.Add(compositeGlyph);
        compositeContent.Children.Add(ChoiceText("یک فایل ترکیبی", "کنار هم، بدون صدا"));
        compositeContent.Children.Add(CheckMark());

        var compositeHint = Text(
            "همان چیدمان صفحه در یک MP4؛ زمان\u200Cهایی که دوربینی ضبط ندارد سیاه می\u200Cماند. حداکثر ۶۰ دقیقه.",
            "muted");
        compositeHint.FontSize = 11;
        compositeHint.TextWrapping = TextWrapping.Wrap;
        compositeHint.Bind(Visual.IsVisibleProperty, new Binding("ExportComposite"));
        camerasPanel.Children.Add(compositeHint);

        // Destinations
        var destinationsTitle = Text("مقصدهای خروجی");
        destinationsTitle.FontWeight = FontWeight.Bold;
        body.Children.Add(destinationsTitle);

        // Download
        var downloadCard = new Border();
        downloadCard.Classes.Add("p-destination");
        downloadCard.BindClass("selected", new Binding("ExportToDownload"), null);
        downloadCard.Bind(Visual.IsVisibleProperty, new Binding("IsBrowser"));
        body.Children.Add(downloadCard);

        var downloadStack = new StackPanel { Spacing = 6 };
        downloadCard.Child = downloadStack;

        var downloadRow = new Grid { ColumnDefinitions = new ColumnDefinitions("28,*"), ColumnSpacing = 10 };
        downloadStack.Children.Add(downloadRow);
        downloadRow.Children.Add(Icon("IconDownload", "accent"));

        var download = new CheckBox { Name = "ExportDownloadCheck" };
        scope.Register("ExportDownloadCheck", download);
        Grid.SetColumn(download, 1);
        download.Bind(ContentControl.ContentProperty, new Binding("ExportDownloadLabel"));
        download.Bind(ToggleButton.IsCheckedProperty, new Binding("ExportToDownload"));
        download.Bind(InputElement.IsEnabledProperty, new Binding("!ModuleBusy"));
        downloadRow.Children.Add(download);

        var downloadHint = BoundText("ExportDownloadHint", "muted");
        downloadHint.TextWrapping = TextWrapping.Wrap;
        downloadStack.Children.Add(downloadHint);

        var downloadFolder = new Grid
        {
            Name = "ExportDownloadFolder",
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            ColumnSpacing = 8
        };
        scope.Register("ExportDownloadFolder", downloadFolder);
        downloadFolder.Bind(Visual.IsVisibleProperty, new Binding("SavesToComputer"));
        downloadStack.Children.Add(downloadFolder);

        var folderField = new Border { Padding = new Thickness(10, 0, 10, 0), MinHeight = 34 };
        folderField.Classes.Add("a-field");
        downloadFolder.Children.Add(folderField);

        var folderRow = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*"), ColumnSpacing = 8 };
        folderField.Child = folderRow;
        var folderIcon = Icon("IconFolder", "small");
        folderIcon.VerticalAlignment = VerticalAlignment.Center;
        folderRow.Children.Add(folderIcon);

        var folderPath = BoundText("DownloadFolderLabel", "latin");
        Grid.SetColumn(folderPath, 1);
        folderPath.FontSize = 12;
        folderPath.TextTrimming = TextTrimming.CharacterEllipsis;
        folderPath.VerticalAlignment = VerticalAlignment.Center;
        folderPath.Bind(ToolTip.TipProperty, new Binding("DownloadFolderLabel"));
        folderRow.Children.Add(folderPath);

        var pickFolder = new Button { Content = "انتخاب پوشه…" };
        Grid.SetColumn(pickFolder, 1);
        pickFolder.Classes.Add("ghost");
        pickFolder.Classes.Add("compact");
        pickFolder.Bind(Button.CommandProperty, new Binding("ChooseDownloadFolderCommand"));
        pickFolder.Bind(InputElement.IsEnabledProperty, new Binding("!ModuleBusy"));
        ToolTip.SetTip(pickFolder, "انتخاب پوشهٔ دانلود");
        AutomationProperties.SetName(pickFolder, "انتخاب پوشهٔ دانلود");
        downloadFolder.Children.Add(pickFolder);

        // USB drive
        var usbCard = new Border();
        usbCard.Classes.Add("p-destination");
        usbCard.BindClass("selected", new Binding("ExportToUsb"), null);
        usbCard.Bind(Visual.IsVisibleProperty, new Binding("!IsBrowser"));
        body.Children.Add(usbCard);

        var usbStack = new StackPanel { Spacing = 10 };
        usbCard.Child = usbStack;

        var usbRow = new Grid { ColumnDefinitions = new ColumnDefinitions("28,*,Auto"), ColumnSpacing = 10 };
        usbStack.Children.Add(usbRow);
        usbRow.Children.Add(Icon("IconUsb", "accent"));

        var usb = new CheckBox { Content = "فلش USB" };
        Grid.SetColumn(usb, 1);
        usb.Bind(ToggleButton.IsCheckedProperty, new Binding("ExportToUsb"));
        usb.Bind(InputElement.IsEnabledProperty, new Binding("!ModuleBusy"));
        usbRow.Children.Add(usb);

        var refreshUsb = new Button { Content = Icon("IconRefresh", "small") };
        Grid.SetColumn(refreshUsb, 2);
        refreshUsb.Classes.Add("icon");
        refreshUsb.Classes.Add("subtle");
        refreshUsb.Bind(Button.CommandProperty, new Binding("RefreshUsbCommand"));
        refreshUsb.Bind(Visual.IsVisibleProperty, new Binding("!IsBrowser"));
        refreshUsb.Bind(InputElement.IsEnabledProperty, new Binding("!ModuleBusy"));
        ToolTip.SetTip(refreshUsb, "تازه\u200Cسازی فلش\u200Cها");
        AutomationProperties.SetName(refreshUsb, "تازه\u200Cسازی فلش\u200Cها");
        usbRow.Children.Add(refreshUsb);

        var usbPicker = new ComboBox
        {
            Name = "ExportUsbPicker",
            HorizontalAlignment = HorizontalAlignment.Stretch,
            PlaceholderText = "فلش مقصد را انتخاب کنید",
            ItemTemplate = new FuncDataTemplate<UsbChoice>(CreateUsbChoiceItem)
        };
        scope.Register("ExportUsbPicker", usbPicker);
        usbPicker.Bind(Visual.IsVisibleProperty, new Binding("!IsBrowser"));
        usbPicker.Classes.Add("a-input");
        usbPicker.Bind(ItemsControl.ItemsSourceProperty, new Binding("UsbDevices"));
        usbPicker.Bind(SelectingItemsControl.SelectedItemProperty, new Binding("SelectedUsb"));
        usbPicker.Bind(InputElement.IsEnabledProperty, new Binding("!ModuleBusy"));
        AutomationProperties.SetName(usbPicker, "فلش مقصد");
        usbStack.Children.Add(usbPicker);

        var usbHint = BoundText("UsbReason", "muted");
        usbHint.TextWrapping = TextWrapping.Wrap;
        usbStack.Children.Add(usbHint);

        // Cloud
        var cloudCard = new Border();
        cloudCard.Classes.Add("p-destination");
        cloudCard.BindClass("selected", new Binding("ExportToCloud"), null);
        body.Children.Add(cloudCard);

        var cloudStack = new StackPanel { Spacing = 8 };
        cloudCard.Child = cloudStack;

        var cloudRow = new Grid { ColumnDefinitions = new ColumnDefinitions("28,*,Auto"), ColumnSpacing = 10 };
        cloudStack.Children.Add(cloudRow);
        cloudRow.Children.Add(Icon("IconCloud", "accent"));

        var cloud = new CheckBox { Content = "فضای ابری پاتیکا" };
        Grid.SetColumn(cloud, 1);
        cloud.Bind(ToggleButton.IsCheckedProperty, new Binding("ExportToCloud"));
        cloud.Bind(InputElement.IsEnabledProperty, new Binding("CanUseCloud"));
        cloudRow.Children.Add(cloud);

        var cloudLock = Icon("IconLock", "small");
        Grid.SetColumn(cloudLock, 2);
        cloudLock.Bind(Visual.IsVisibleProperty, new Binding("!CanUseCloud"));
        cloudRow.Children.Add(cloudLock);

        var cloudMeter = new ProgressBar { Name = "ExportCloudMeter", Maximum = 100, Height = 5 };
        scope.Register("ExportCloudMeter", cloudMeter);
        cloudMeter.Bind(RangeBase.ValueProperty, new Binding("CloudUsagePercent"));
        cloudStack.Children.Add(cloudMeter);

        var cloudUsage = BoundText("CloudUsageLabel", "muted");
        cloudUsage.TextWrapping = TextWrapping.Wrap;
        cloudStack.Children.Add(cloudUsage);

        var cloudStatus = BoundText("CloudReason");
        cloudStatus.FontSize = 12;
        cloudStatus.TextWrapping = TextWrapping.Wrap;
        cloudStack.Children.Add(cloudStatus);

        // Messenger
        var melbeliaCard = new Border();
        melbeliaCard.Classes.Add("p-destination");
        melbeliaCard.BindClass("selected", new Binding("ExportToMelbelia"), null);
        body.Children.Add(melbeliaCard);

        var melbeliaStack = new StackPanel { Spacing = 6 };
        melbeliaCard.Child = melbeliaStack;

        var melbeliaRow = new Grid { ColumnDefinitions = new ColumnDefinitions("28,*,Auto"), ColumnSpacing = 10 };
        melbeliaStack.Children.Add(melbeliaRow);
        melbeliaRow.Children.Add(Icon("IconMessage", "accent"));

        var melbelia = new CheckBox { Content = "ویسپا" };
        Grid.SetColumn(melbelia, 1);
        melbelia.Bind(ToggleButton.IsCheckedProperty, new Binding("ExportToMelbelia"));
        melbelia.Bind(InputElement.IsEnabledProperty, new Binding("MelbeliaLicensed"));
        melbeliaRow.Children.Add(melbelia);

        var melbeliaLock = Icon("IconLock", "small");
        Grid.SetColumn(melbeliaLock, 2);
        melbeliaLock.Bind(Visual.IsVisibleProperty, new Binding("!MelbeliaLicensed"));
        melbeliaRow.Children.Add(melbeliaLock);

        var melbeliaStatus = BoundText("MelbeliaReason", "muted");
        melbeliaStatus.TextWrapping = TextWrapping.Wrap;
        melbeliaStack.Children.Add(melbeliaStatus);

        var recipientsPanel = new StackPanel { Spacing = 4 };
        recipientsPanel.Bind(Visual.IsVisibleProperty, new Binding("ShowExportMelbeliaRecipients"));
        melbeliaStack.Children.Add(recipientsPanel);
        recipientsPanel.Children.Add(Text("گیرنده", "label"));

        var recipientsList = new ItemsControl
        {
            Name = "ExportMelbeliaRecipientsList",
            ItemTemplate = new FuncDataTemplate<ExportMelbeliaRecipientRow>(CreateMelbeliaRecipientItem)
        };
        scope.Register("ExportMelbeliaRecipientsList", recipientsList);
        recipientsList.Bind(ItemsControl.ItemsSourceProperty, new Binding("ExportMelbeliaRecipients"));
        recipientsPanel.Children.Add(recipientsList);

        var largeClipNote = Text("کلیپ\u200Cهای بزرگ با پیوند ابری فرستاده می\u200Cشوند.", "muted");
        largeClipNote.TextWrapping = TextWrapping.Wrap;
        melbeliaStack.Children.Add(largeClipNote);

        // Error
        var error = BoundText("ModuleError");
        error.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Danger"));
        error.TextWrapping = TextWrapping.Wrap;
        error.Bind(Visual.IsVisibleProperty, new Binding("ModuleError") { Converter = ObjectConverters.IsNotNull });
        body.Children.Add(error);

        // Footer
        var footer = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto"), ColumnSpacing = 10 };
        Grid.SetRow(footer, 2);
        layout.Children.Add(footer);

        var start = new Button { HorizontalAlignment = HorizontalAlignment.Stretch };
        start.Classes.Add("primary");
        start.Bind(Button.CommandProperty, new Binding("CreateExportCommand"));
        start.Bind(InputElement.IsEnabledProperty, new Binding("!ModuleBusy"));
        var startContent = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        startContent.Children.Add(Icon("IconDownload"));
        startContent.Children.Add(new TextBlock { Text = "ساخت و ارسال کلیپ" });
        start.Content = startContent;
        footer.Children.Add(start);

        var back = new Button { Content = "بازگشت" };
        Grid.SetColumn(back, 1);
        back.Classes.Add("ghost");
        back.Bind(Button.CommandProperty, new Binding("CloseExportSheetCommand"));
        footer.Children.Add(back);

        NameScope.SetNameScope(sheet, scope);
        scope.Complete();
    }

    /// <summary>
    /// Yields null when no application is running or the key is absent for the active theme
    /// variant, so Icon gets null data instead of an exception.
    /// </summary>
    private static object? Resource(string key) =>
        Application.Current is { } app && app.TryGetResource(key, app.ActualThemeVariant, out var value)
            ? value
            : null;

    private static Symbol Icon(string key, params string[] classes)
    {
        var symbol = new Symbol();
        symbol.SetValue(Symbol.DataProperty, Resource(key));
        symbol.Classes.AddRange(classes);
        return symbol;
    }

    private static TextBlock Text(string text, params string[] classes)
    {
        var block = new TextBlock { Text = text };
        block.Classes.AddRange(classes);
        return block;
    }

    private static TextBlock BoundText(string path, params string[] classes)
    {
        var block = new TextBlock();
        block.Bind(TextBlock.TextProperty, new Binding(path));
        block.Classes.AddRange(classes);
        return block;
    }

    /// <summary>
    /// NaN width and height leave the border to size from its slot: the separate-file glyph passes
    /// 9 by 18, while the composite cells fill its 30 by 18 grid.
    /// </summary>
    private static Border Glyph(double width = double.NaN, double height = double.NaN)
    {
        var glyph = new Border { Width = width, Height = height };
        glyph.Classes.Add("layout-glyph");
        return glyph;
    }

    /// <summary>
    /// Sits in column 1, the star column between glyph and check mark.
    /// </summary>
    private static StackPanel ChoiceText(string title, string subtitle)
    {
        var stack = new StackPanel { Spacing = 2, VerticalAlignment = VerticalAlignment.Center };
        Grid.SetColumn(stack, 1);
        var titleBlock = Text(title);
        titleBlock.FontWeight = FontWeight.SemiBold;
        titleBlock.FontSize = 13;
        stack.Children.Add(titleBlock);
        var subtitleBlock = Text(subtitle, "muted");
        subtitleBlock.FontSize = 11;
        subtitleBlock.TextWrapping = TextWrapping.Wrap;
        stack.Children.Add(subtitleBlock);
        return stack;
    }

    /// <summary>
    /// Goes in column 2, the trailing Auto column of each choice grid, and aligns to the top.
    /// </summary>
    private static Symbol CheckMark()
    {
        var check = Icon("IconCheck", "small", "accent", "layout-check");
        Grid.SetColumn(check, 2);
        check.VerticalAlignment = VerticalAlignment.Top;
        return check;
    }
}
