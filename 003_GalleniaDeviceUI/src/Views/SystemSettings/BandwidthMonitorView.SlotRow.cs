/*
 * Builds, entirely in code, one WAN slot row for the bandwidth monitor. The row is a four-column
 * grid holding an icon badge, a title-and-detail stack, a route label and a throughput figure.
 * Every value comes from bindings to Title, Detail, IconData, IconBrush, RouteBrush, RouteLabel
 * and Throughput. Those bindings resolve against whatever DataContext the returned control
 * receives, so the row has no data until it is placed under an item.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
namespace Gallenia.Device.UI.Views.SystemSettings
{
    /// <summary>
    /// Bandwidth monitor view. Each WAN slot row shows an icon badge, the slot title with a detail
    /// line beneath it, a route label tinted with the route brush, and the live throughput aligned
    /// right.
    /// </summary>
    public partial class BandwidthMonitorView : UserControl
    {
        private Control BuildSlotRow()
        {
            // The converter is looked up once per row from this view's resources. The `as` cast
            // yields null if the resource is not an IValueConverter.
            var technicalText = this.FindResource("IsTechnicalText") as IValueConverter;

            // Only column 1 is star-sized, so the title and detail absorb any shortage of width
            // and trim with ellipses. The badge, route and throughput columns keep their natural
            // widths.
            var row = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto,Auto"),
                ColumnSpacing = 10,
                Margin = new Thickness(0, 5, 0, 5)
            };

            // The badge is never given a column, so it stays in the default column 0.
            var badge = new Border
            {
                Width = 32,
                Height = 32,
                CornerRadius = new CornerRadius(10)
            };
            badge.Classes.Add("bw-badge");
            // Binding through GetResourceObservable keeps the badge fill following the RowFill
            // resource whenever that resource changes.
            badge.Bind(Border.BackgroundProperty, badge.GetResourceObservable("RowFill"));
            var icon = new Symbol
            {
                Width = 17,
                Height = 17
            };
            icon.Bind(Symbol.DataProperty, new Binding("IconData"));
            icon.Bind(Symbol.StrokeProperty, new Binding("IconBrush"));
            badge.Child = icon;
            row.Children.Add(badge);

            var info = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(info, 1);
            var title = new TextBlock
            {
                FontSize = 13,
                FontWeight = FontWeight.SemiBold,
                TextTrimming = TextTrimming.CharacterEllipsis,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            title.Bind(TextBlock.TextProperty, new Binding("Title"));
            // The "latin" class is toggled by the converter's result for the title text.
            title.BindClass("latin", new Binding("Title") { Converter = technicalText }, null);
            info.Children.Add(title);
            var detail = new TextBlock
            {
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            detail.Bind(TextBlock.TextProperty, new Binding("Detail"));
            detail.Classes.Add("bw-label");
            info.Children.Add(detail);
            row.Children.Add(info);

            var route = new Border();
            Grid.SetColumn(route, 2);
            route.Classes.Add("bw-route");
            // One RouteBrush value drives both the border outline and the label colour.
            route.Bind(Border.BorderBrushProperty, new Binding("RouteBrush"));
            var routeText = new TextBlock
            {
                FontSize = 11
            };
            routeText.Bind(TextBlock.TextProperty, new Binding("RouteLabel"));
            routeText.Bind(TextBlock.ForegroundProperty, new Binding("RouteBrush"));
            routeText.BindClass("latin", new Binding("RouteLabel") { Converter = technicalText }, null);
            route.Child = routeText;
            row.Children.Add(route);

            var throughput = new TextBlock
            {
                FontWeight = FontWeight.Bold,
                FontSize = 13,
                MinWidth = 70,
                VerticalAlignment = VerticalAlignment.Center,
                TextAlignment = TextAlignment.Right
            };
            Grid.SetColumn(throughput, 3);
            throughput.Bind(TextBlock.TextProperty, new Binding("Throughput"));
            // Unlike the title and route label, the throughput always carries the "latin" class.
            throughput.Classes.Add("latin");
            row.Children.Add(throughput);

            return row;
        }
    }
}
