/*
 * Builds the device-update page in code as an Avalonia control tree: a header, two version
 * columns, an optional built-in version, a status line, a progress bar with step details, an error
 * line, and two mutually exclusive button rows. Nearly everything past the header is bound by
 * relative path to the data context the returned ScrollViewer inherits. The check/download row and
 * the confirm row switch on the same Confirming value, so only one is visible at a time. Text
 * alignment follows a dynamic resource so it updates with locale, and icons come from
 * FindStaticResource.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views;

public partial class WorkspaceView : UserControl
{
    /// <summary>
    /// Each call creates a new, uncached tree, so calling it twice gives two independent pages that
    /// share only the data context they are given.
    /// </summary>
    private Control BuildDeviceUpdatePage()
    {
        var header = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            ColumnSpacing = 12,
        };
        header.Children.Add(new Border
        {
            Classes = { "icon-badge" },
            Child = new Symbol
            {
                [Symbol.DataProperty] = FindStaticResource("IconDownload"),
                Classes = { "large" },
            },
        });
        var title = new TextBlock
        {
            [Grid.ColumnProperty] = 1,
            Text = "به\u200Cروزرسانی دستگاه",
            Classes = { "section-title" },
            VerticalAlignment = VerticalAlignment.Center,
        };
        AlignToLocale(title);
        header.Children.Add(title);

        var versionsGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,*"),
            ColumnSpacing = 14,
        };
        Adapt.SetCollapse(versionsGrid, "phone:1;narrow:2");
        // The third argument sets Grid.Column, so the installed version sits in the first star
        // column and the available one in the second.
        versionsGrid.Children.Add(BuildVersionColumn("نسخهٔ نصب\u200Cشده", "CurrentVersion", 0));
        versionsGrid.Children.Add(BuildVersionColumn("نسخهٔ آمادهٔ نصب", "AvailableVersion", 1));
        var versionsRow = new Border
        {
            Classes = { "glass-row" },
            Padding = new Thickness(14),
            Child = versionsGrid,
        };

        var baselineLabel = new TextBlock { Text = "نسخهٔ اولیه" };
        AlignToLocale(baselineLabel);
        var baselineValue = new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("BuiltInVersion"),
            Classes = { "latin" },
        };
        AlignToLocale(baselineValue);
        var baselinePanel = new StackPanel
        {
            [!Visual.IsVisibleProperty] = new Binding("ShowBuiltInVersion"),
            Spacing = 4,
            Children = { baselineLabel, baselineValue },
        };

        var status = new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("Summary"),
        };
        AlignToLocale(status);
        status.TextWrapping = TextWrapping.Wrap;
        // A polite live region lets screen readers announce Summary changes without cutting off
        // speech already in progress.
        AutomationProperties.SetLiveSetting(status, AutomationLiveSetting.Polite);

        // With the range fixed at 0 to 100, ProgressValue is read as a percentage: 40 fills 40
        // percent of the bar. When IsIndeterminate is true, the bar animates regardless of the
        // value.
        var progress = new ProgressBar
        {
            [!Visual.IsVisibleProperty] = new Binding("Working"),
            [!ProgressBar.IsIndeterminateProperty] = new Binding("IsIndeterminate"),
            Minimum = 0,
            Maximum = 100,
            [!RangeBase.ValueProperty] = new Binding("ProgressValue"),
            Height = 8,
        };

        var progressDetail = new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("StepText"),
            Classes = { "muted" },
            FontSize = 12,
            TextWrapping = TextWrapping.Wrap,
        };
        AlignToLocale(progressDetail);
        var progressPercent = new TextBlock
        {
            [Grid.ColumnProperty] = 1,
            [!TextBlock.TextProperty] = new Binding("ProgressText"),
            FontWeight = FontWeight.SemiBold,
            FontSize = 14,
        };
        AlignToLocale(progressPercent);
        // The step text takes the star column and wraps, while the percentage stays in the Auto
        // column at its natural width and is never squeezed.
        var progressDetails = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto"),
            [!Visual.IsVisibleProperty] = new Binding("ShowSteps"),
            Children = { progressDetail, progressPercent },
        };

        // Text and visibility both read Error, and IsNotNullOrEmpty hides the block for both null
        // and "". The Danger brush is a dynamic resource, so the colour follows theme changes.
        var error = new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("Error"),
            [!Visual.IsVisibleProperty] = new Binding("Error") { Converter = StringConverters.IsNotNullOrEmpty },
            [!TextBlock.ForegroundProperty] = new DynamicResourceExtension("Danger"),
            TextWrapping = TextWrapping.Wrap,
        };
        AlignToLocale(error);

        var checkLabel = new TextBlock { Text = "بررسی نسخهٔ جدید" };
        AlignToLocale(checkLabel);
        // The right margin of 8 spaces this button from the download button, because the enclosing
        // WrapPanel sets no item spacing. Enablement comes from CanCheck on top of the command
        // binding.
        var checkButton = new Button
        {
            Classes = { "compact" },
            Margin = new Thickness(0, 0, 8, 0),
            [!Button.CommandProperty] = new Binding("CheckCommand"),
            [!InputElement.IsEnabledProperty] = new Binding("CanCheck"),
            Content = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 7,
                Children =
                {
                    new Symbol
                    {
                        [Symbol.DataProperty] = FindStaticResource("IconRefresh"),
                        Classes = { "small" },
                    },
                    checkLabel,
                },
            },
        };
        // This button only invokes ConfirmCommand. The actual install is bound separately, on the
        // primary button inside the confirm row.
        var downloadButton = new Button
        {
            Classes = { "primary", "compact" },
            [!Button.CommandProperty] = new Binding("ConfirmCommand"),
            [!Visual.IsVisibleProperty] = new Binding("CanInstall"),
            Content = "دریافت و نصب",
        };
        // The leading "!" negates Confirming, so this row is visible exactly when confirmRow is
        // hidden.
        var actions = new WrapPanel
        {
            Orientation = Orientation.Horizontal,
            [!Visual.IsVisibleProperty] = new Binding("!Confirming"),
            Children = { checkButton, downloadButton },
        };

        var confirmText = new TextBlock
        {
            Text = "در زمان نصب و راه\u200Cاندازی مجدد، نمایش زنده و ضبط برای مدت کوتاهی متوقف می\u200Cشوند.",
            TextWrapping = TextWrapping.Wrap,
        };
        AlignToLocale(confirmText);
        var confirmRow = new Border
        {
            Classes = { "glass-row" },
            Padding = new Thickness(14),
            [!Visual.IsVisibleProperty] = new Binding("Confirming"),
            Child = new StackPanel
            {
                Spacing = 10,
                Children =
                {
                    confirmText,
                    new WrapPanel
                    {
                        Orientation = Orientation.Horizontal,
                        ItemSpacing = 8,
                        LineSpacing = 6,
                        Children =
                        {
                            new Button
                            {
                                // InstallCommand can be reached only from this row, which is shown
                                // only while Confirming is true.
                                Classes = { "primary", "compact" },
                                [!Button.CommandProperty] = new Binding("InstallCommand"),
                                Content = "نصب و راه\u200Cاندازی مجدد",
                            },
                            new Button
                            {
                                Classes = { "compact" },
                                [!Button.CommandProperty] = new Binding("CancelCommand"),
                                Content = "انصراف",
                            },
                        },
                    },
                },
            },
        };

        // Every relative binding path inside the card, such as Summary or CheckCommand, resolves
        // against the SystemUpdateViewModel the tab host hands down.
        var card = new Border
        {
            Classes = { "glass", "settings-card" },
            MaxWidth = 920,
            VerticalAlignment = VerticalAlignment.Top,
            Child = new StackPanel
            {
                Spacing = 14,
                Children =
                {
                    header,
                    versionsRow,
                    baselinePanel,
                    status,
                    progress,
                    progressDetails,
                    error,
                    actions,
                    confirmRow,
                },
            },
        };

        // With horizontal scrolling disabled, the card is measured against the viewport width.
        // Wrapping text then wraps, and the card stays within MaxWidth 920 or the viewport width,
        // whichever is smaller.
        return new ScrollViewer
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            Content = card,
        };
    }

    /// <summary>
    /// Builds one column: a fixed label above a value bound to valuePath, placed in the given grid
    /// column. For example, "CurrentVersion" with column 0 shows that property in the left column.
    /// </summary>
    private static StackPanel BuildVersionColumn(string label, string valuePath, int column)
    {
        var labelText = new TextBlock
        {
            Text = label,
            Classes = { "label" },
        };
        AlignToLocale(labelText);
        // The value uses TextAlignment.Start rather than AlignToLocale, so it aligns by the
        // block's flow direction and not by the LocTextAlign resource.
        var valueText = new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding(valuePath),
            Classes = { "latin" },
            TextAlignment = TextAlignment.Start,
        };
        return new StackPanel
        {
            [Grid.ColumnProperty] = column,
            Spacing = 4,
            Children = { labelText, valueText },
        };
    }

    /// <summary>
    /// The alignment is a dynamic resource binding rather than a fixed value, so switching
    /// LocTextAlign at runtime realigns every block passed here. It is static so BuildVersionColumn
    /// can use it too.
    /// </summary>
    private static void AlignToLocale(TextBlock text) =>
        text[!TextBlock.TextAlignmentProperty] = new DynamicResourceExtension("LocTextAlign");

    private object? FindStaticResource(string key)
    {
        // The control's own resource lookup runs first and the application's runs second. When
        // Application.Current is null, the ?. yields null, which does not equal true, so execution
        // falls through.
        if (this.TryFindResource(key, out var value) || Application.Current?.TryFindResource(key, out value) == true)
            return value;
        // UnsetValue is returned rather than null so that assigning the result leaves the target
        // property at its default.
        return AvaloniaProperty.UnsetValue;
    }
}
