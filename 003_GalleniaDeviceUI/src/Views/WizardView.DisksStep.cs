/*
 * Builds the wizard's disk-selection page entirely in code as a partial of WizardView. One method
 * assembles a DockPanel with a footer (erase warning and confirmation, summary with refresh
 * button, error line) docked at the bottom and a body that fills the rest with a loading bar over
 * a scrolling disk list. Every dynamic value comes from bindings to the inherited DataContext, and
 * each disk row is built by BuildDiskItemTemplate.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class WizardView : UserControl
{
    /// <summary>
    /// Builds the page in code. All bindings are by property name against the inherited
    /// DataContext, so the view model must expose HasExistingData, EraseConfirmed,
    /// Summary, RefreshCommand, Error, Loading and Disks.
    /// </summary>
    private Control BuildDiskSelectionPage()
    {
        // DockPanel fills its last child by default, so the footer must be added and docked first
        // and the body added last to take the remaining space.
        var root = new DockPanel();

        var footer = new StackPanel
        {
            Spacing = 12,
            Margin = new Thickness(0, 16, 0, 0)
        };
        DockPanel.SetDock(footer, Dock.Bottom);
        root.Children.Add(footer);

        var warning = new Border();
        warning.Classes.Add("glass-row");
        // Resource observables keep the tint and edge brushes current if the resources change
        // later, such as on a theme switch.
        warning.Bind(Border.BackgroundProperty, warning.GetResourceObservable("TintDanger"));
        warning.Bind(Border.BorderBrushProperty, warning.GetResourceObservable("DangerEdge"));
        warning.Bind(Visual.IsVisibleProperty, new Binding("HasExistingData"));
        footer.Children.Add(warning);

        var warningContent = new StackPanel { Spacing = 12 };
        warning.Child = warningContent;

        warningContent.Children.Add(new TextBlock
        {
            FontWeight = FontWeight.Bold,
            FontSize = 15,
            TextWrapping = TextWrapping.Wrap,
            Text = "همهٔ اطلاعات هاردهای انتخاب\u200Cشده برای همیشه حذف می\u200Cشود. هاردهای USB نیز ممکن است حاوی فایل\u200Cهای خروجی باشند."
        });

        var confirm = new CheckBox
        {
            FontSize = 15,
            Content = "حذف همهٔ اطلاعات هاردهای انتخاب\u200Cشده را تأیید می\u200Cکنم"
        };
        // Avalonia binds CheckBox.IsChecked two-way by default, so ticking the box writes
        // EraseConfirmed back to the view model.
        confirm.Bind(CheckBox.IsCheckedProperty, new Binding("EraseConfirmed"));
        warningContent.Children.Add(confirm);

        // Column "*" lets the summary take all spare width, while "Auto" sizes the refresh button
        // to its icon and label.
        var summaryRow = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("*,Auto")
        };
        footer.Children.Add(summaryRow);

        var summary = new TextBlock
        {
            FontSize = 15,
            VerticalAlignment = VerticalAlignment.Center
        };
        summary.Bind(TextBlock.TextProperty, new Binding("Summary"));
        summary.Classes.Add("muted");
        summaryRow.Children.Add(summary);

        var refresh = new Button();
        Grid.SetColumn(refresh, 1);
        refresh.Classes.Add("ghost");
        refresh.Bind(Button.CommandProperty, new Binding("RefreshCommand"));
        summaryRow.Children.Add(refresh);

        var refreshContent = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8
        };
        refresh.Content = refreshContent;

        var refreshIcon = new Symbol();
        // If neither lookup finds IconRefresh, Data is set to null and the button shows only its
        // text.
        refreshIcon.SetValue(Symbol.DataProperty,
            this.FindResource("IconRefresh") ?? Application.Current?.FindResource("IconRefresh"));
        refreshContent.Children.Add(refreshIcon);

        refreshContent.Children.Add(new TextBlock
        {
            Text = "جستجوی دوباره",
            VerticalAlignment = VerticalAlignment.Center
        });

        var error = new TextBlock();
        error.Bind(TextBlock.TextProperty, new Binding("Error"));
        error.Bind(TextBlock.ForegroundProperty, error.GetResourceObservable("Danger"));
        // The error line shows whenever Error is non-null.
        error.Bind(Visual.IsVisibleProperty, new Binding("Error") { Converter = ObjectConverters.IsNotNull });
        footer.Children.Add(error);

        // A plain Panel stacks its children in the same area, so the progress bar draws over the
        // top of the scrolling list instead of pushing it down.
        var body = new Panel();
        root.Children.Add(body);

        var progress = new ProgressBar
        {
            IsIndeterminate = true,
            VerticalAlignment = VerticalAlignment.Top
        };
        progress.Bind(Visual.IsVisibleProperty, new Binding("Loading"));
        body.Children.Add(progress);

        var scroller = new ScrollViewer();
        body.Children.Add(scroller);

        var disks = new ItemsControl();
        scroller.Content = disks;
        disks.Bind(ItemsControl.ItemsSourceProperty, new Binding("Disks"));
        disks.ItemsPanel = new FuncTemplate<Panel?>(() => new StackPanel { Spacing = 12 });
        // The factory ignores the item and name scope, so each row gets its data only through its
        // DataContext; only DiskItemViewModel items match this template.
        disks.ItemTemplate = new FuncDataTemplate<DiskItemViewModel>((_, _) => BuildDiskItemTemplate());

        return root;
    }
}
