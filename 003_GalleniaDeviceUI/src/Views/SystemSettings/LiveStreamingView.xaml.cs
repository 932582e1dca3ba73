/*
 * Code-behind for a user control that loads its XAML when constructed and can build, in code, a
 * bordered strip that reports a stream test result. The strip stacks a step list, a success box, a
 * plain summary line and a failure banner, each bound by name to its inherited data context. Which
 * parts appear depends only on boolean bindings, so the view model must keep IsTestPassed,
 * ShowPlainTestSummary and IsTestFailed consistent with each other.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class LiveStreamingView : UserControl
{
    public LiveStreamingView()
    {
        // Loads the XAML markup, which must happen before anything declared in it is used.
        InitializeComponent();
    }

    /// <summary>
    /// Builds a new control tree on every call. Icons and the technical font are fetched once with
    /// FindResource, so later resource changes do not reach them, unlike the Danger brush bound
    /// dynamically below.
    /// </summary>
    private Control BuildTestResultStrip()
    {
        // The row template ignores its item argument, so each row's bindings resolve against the
        // TestSteps item set as that row's data context.
        var steps = new ItemsControl
        {
            [!ItemsControl.ItemsSourceProperty] = new Binding("TestSteps"),
            ItemsPanel = new FuncTemplate<Panel>(() => BuildStepsPanel()),
            ItemTemplate = new FuncDataTemplate<StreamTestStepRow>((_, _) => BuildStepRow()),
        };

        var okIcon = new Symbol();
        okIcon.SetValue(Symbol.DataProperty, this.FindResource("IconCheck"));
        okIcon.Classes.Add("accent");
        okIcon.VerticalAlignment = VerticalAlignment.Top;

        var okText = new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("TestSummary"),
            TextWrapping = TextWrapping.Wrap,
        };
        // Column 1 is the star column, so the summary wraps within the width left after the
        // Auto-sized icon.
        Grid.SetColumn(okText, 1);

        var okGrid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            ColumnSpacing = 10,
        };
        okGrid.Children.Add(okIcon);
        okGrid.Children.Add(okText);

        // TestSummary also feeds the muted line below, which is shown separately through
        // ShowPlainTestSummary.
        var okBorder = new Border
        {
            Classes = { "ls-ok" },
            [!Visual.IsVisibleProperty] = new Binding("IsTestPassed"),
            Child = okGrid,
        };

        var summaryText = new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("TestSummary"),
            [!Visual.IsVisibleProperty] = new Binding("ShowPlainTestSummary"),
            Classes = { "muted" },
        };

        var warningIcon = new Symbol();
        warningIcon.SetValue(Symbol.DataProperty, this.FindResource("IconWarning"));
        warningIcon.Classes.Add("danger");
        warningIcon.VerticalAlignment = VerticalAlignment.Top;

        var errorTitle = new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("TestErrorTitle"),
            FontWeight = FontWeight.SemiBold,
            TextWrapping = TextWrapping.Wrap,
        };
        Grid.SetColumn(errorTitle, 1);
        // A dynamic binding keeps the title brush following the Danger resource whenever that
        // resource changes.
        errorTitle.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Danger"));

        var errorHeader = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto,*"),
            ColumnSpacing = 10,
        };
        errorHeader.Children.Add(warningIcon);
        errorHeader.Children.Add(errorTitle);

        var errorMessage = new TextBlock
        {
            [!TextBlock.TextProperty] = new Binding("TestErrorMessage"),
            TextWrapping = TextWrapping.Wrap,
            FontSize = 13,
        };

        // The button only runs ToggleTestDetailsCommand; the details text appears only when the
        // view model sets IsTestDetailsVisible.
        var detailsButton = new Button
        {
            Classes = { "ghost", "compact" },
            HorizontalAlignment = HorizontalAlignment.Left,
            Content = "جزئیات فنی",
            [!Button.CommandProperty] = new Binding("ToggleTestDetailsCommand"),
            [!Visual.IsVisibleProperty] = new Binding("HasTestDetails"),
        };

        var detailsText = new SelectableTextBlock
        {
            [!TextBlock.TextProperty] = new Binding("TestDetails"),
            [!Visual.IsVisibleProperty] = new Binding("IsTestDetailsVisible"),
            FontSize = 11,
            FlowDirection = FlowDirection.LeftToRight,
            TextWrapping = TextWrapping.Wrap,
            TextAlignment = TextAlignment.Left,
        };
        detailsText.SetValue(TextBlock.FontFamilyProperty, this.FindResource("FontTechnical"));

        var bannerContent = new StackPanel { Spacing = 5 };
        bannerContent.Children.Add(errorHeader);
        bannerContent.Children.Add(errorMessage);
        bannerContent.Children.Add(detailsButton);
        bannerContent.Children.Add(detailsText);

        var banner = new Border
        {
            Classes = { "ls-banner" },
            [!Visual.IsVisibleProperty] = new Binding("IsTestFailed"),
            Child = bannerContent,
        };

        // Stack order sets the vertical order, and hidden parts take no space.
        var content = new StackPanel { Spacing = 10 };
        content.Children.Add(steps);
        content.Children.Add(okBorder);
        content.Children.Add(summaryText);
        content.Children.Add(banner);

        return new Border
        {
            Classes = { "ls-strip" },
            Padding = new Thickness(16, 14, 16, 14),
            Child = content,
        };
    }
}
