/*
 * Builds one bandwidth row in code as a Border around a five-column Grid. Every Binding here
 * carries only a path, so it resolves against the DataContext the returned row inherits. Per-item
 * values such as Icon, Accent, Name, Route, RouteBrush, Segments and Rate come from those
 * bindings. Theme colours come from resource observables. The IsTechnicalText converter decides
 * whether the title and route text get the "latin" class.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Collections;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings
{
    public partial class BandwidthMonitorView : UserControl
    {
        private Control BuildBandwidthRow()
        {
            // The as cast yields null unless the resource found is an IValueConverter; it is
            // looked up once here, not tracked afterwards.
            var technicalText = this.FindResource("IsTechnicalText") as IValueConverter;

            var row = new Border();
            row.Classes.Add("bw-row");

            // Columns hold badge, text, route, share track and rate. Only the star column
            // stretches, so long names are ellipsized instead of pushing route and rate aside. The
            // fixed 90 gives every row built here an equally wide track.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto,90,Auto"),
                ColumnSpacing = 12
            };
            row.Child = grid;

            var badge = new Border
            {
                Width = 40,
                Height = 40,
                CornerRadius = new CornerRadius(12)
            };
            badge.Classes.Add("bw-badge");
            // GetResourceObservable re-applies RowFill whenever that resource resolves to a new
            // value, unlike the one-time lookup above.
            badge.Bind(Border.BackgroundProperty, badge.GetResourceObservable("RowFill"));

            var icon = new Symbol
            {
                Width = 20,
                Height = 20
            };
            icon.Bind(Symbol.DataProperty, new Binding("Icon"));
            icon.Bind(Symbol.StrokeProperty, new Binding("Accent"));
            badge.Child = icon;
            grid.Children.Add(badge);

            var text = new StackPanel
            {
                Spacing = 1,
                VerticalAlignment = VerticalAlignment.Center
            };
            Grid.SetColumn(text, 1);

            var title = new TextBlock
            {
                FontWeight = FontWeight.SemiBold,
                TextTrimming = TextTrimming.CharacterEllipsis,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            title.Bind(TextBlock.TextProperty, new Binding("Name"));
            // BindClass adds "latin" while the converted Name is true and removes it otherwise.
            title.BindClass("latin", new Binding("Name") { Converter = technicalText }, null);
            text.Children.Add(title);

            var detail = new TextBlock
            {
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            detail.Bind(TextBlock.TextProperty, new Binding("Detail"));
            detail.Classes.Add("bw-label");
            text.Children.Add(detail);
            grid.Children.Add(text);

            var route = new Border();
            Grid.SetColumn(route, 2);
            route.Classes.Add("bw-route");
            route.Bind(Border.BorderBrushProperty, new Binding("RouteBrush"));

            var routeText = new TextBlock
            {
                FontSize = 11.5
            };
            routeText.Bind(TextBlock.TextProperty, new Binding("Route"));
            routeText.Bind(TextBlock.ForegroundProperty, new Binding("RouteBrush"));
            routeText.BindClass("latin", new Binding("Route") { Converter = technicalText }, null);
            route.Child = routeText;
            grid.Children.Add(route);

            // ClipToBounds keeps the ShareBar segments inside the rounded 6-pixel track.
            var track = new Border
            {
                Height = 6,
                CornerRadius = new CornerRadius(3),
                VerticalAlignment = VerticalAlignment.Center,
                ClipToBounds = true
            };
            Grid.SetColumn(track, 3);
            track.Bind(Border.BackgroundProperty, track.GetResourceObservable("RowEdge"));

            var share = new ShareBar
            {
                Height = 6,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            share.Bind(ShareBar.SegmentsProperty, new Binding("Segments"));
            track.Child = share;
            grid.Children.Add(track);

            // MinWidth 78 with right alignment keeps the rate column from shrinking as the text
            // changes, so figures line up across rows.
            var rate = new TextBlock
            {
                FontWeight = FontWeight.Bold,
                MinWidth = 78,
                VerticalAlignment = VerticalAlignment.Center,
                TextAlignment = TextAlignment.Right
            };
            Grid.SetColumn(rate, 4);
            rate.Bind(TextBlock.TextProperty, new Binding("Rate"));
            // Unlike title and route, the rate always carries "latin".
            rate.Classes.Add("latin");
            grid.Children.Add(rate);

            // The row has no DataContext of its own; its bindings resolve once one is inherited
            // from a parent.
            return row;
        }
    }
}
