/*
 * Builds one selectable drive row for a list template. Build_8 creates a glass-styled border
 * around a five-column grid. The grid holds a checkbox, an HDD/SSD icon badge, a name and subtitle
 * stack, an info text and a size text. Each of these binds to the row's data context through the
 * properties IsSelected, IsSelectable, Name, Subtitle, Info, SizeText and Drive.IsHdd. Converters
 * and icon geometry come from static resources that FindResource resolves through the same service
 * provider passed to Build_8.
 */
namespace Gallenia.Device.UI.Views
{
    using System;
    using Avalonia;
    using Avalonia.Controls;
    using Avalonia.Controls.Primitives;
    using Avalonia.Data;
    using Avalonia.Data.Converters;
    using Avalonia.Input;
    using Avalonia.Layout;
    using Avalonia.Markup.Xaml.MarkupExtensions;
    using Avalonia.Media;
    using Gallenia.Device.UI.Controls;

    public partial class WizardView : global::Avalonia.Controls.UserControl
    {
        private partial class XamlClosure_50
        {
            /// <summary>
            /// Returns the root border. Each call produces a fresh, independent control tree.
            /// </summary>
            public static global::System.Object Build_8(global::System.IServiceProvider serviceProvider)
            {
                var row = new Border();
                row.Classes.Add("glass-row");

                var grid = new Grid();
                row.Child = grid;
                // Only the third column stretches, so long names take the leftover width while the
                // other four columns size to their content.
                grid.ColumnDefinitions = new ColumnDefinitions("Auto,Auto,*,Auto,Auto");
                grid.ColumnSpacing = 12d;

                var selectBox = new CheckBox();
                grid.Children.Add(selectBox);
                selectBox.Bind(ToggleButton.IsCheckedProperty, new Binding("IsSelected"));
                selectBox.Bind(InputElement.IsEnabledProperty, new Binding("IsSelectable"));
                // The right margin adds to the 12 of column spacing, leaving 24 between the
                // checkbox and the badge. The checkbox has no column set, so it sits in column 0.
                selectBox.Margin = new Thickness(0d, 0d, 12d, 0d);

                var textPanel = new StackPanel();
                grid.Children.Add(textPanel);
                Grid.SetColumn(textPanel, 2);
                textPanel.Spacing = 4d;

                var title = new TextBlock();
                textPanel.Children.Add(title);
                title.Bind(TextBlock.TextProperty, new Binding("Name")
                {
                    Converter = (IValueConverter)FindResource(serviceProvider, "PersianAwareDisplayText")
                });
                title.FontSize = 15d;
                title.FontWeight = FontWeight.Bold;
                // Adds the "latin" class to the title while the IsTechnicalText converter returns
                // true for Name, and removes it otherwise.
                title.BindClass("latin", new Binding("Name")
                {
                    Converter = (IValueConverter)FindResource(serviceProvider, "IsTechnicalText")
                }, null);

                var subtitle = new TextBlock();
                textPanel.Children.Add(subtitle);
                subtitle.Bind(TextBlock.TextProperty, new Binding("Subtitle")
                {
                    Converter = (IValueConverter)FindResource(serviceProvider, "PersianAwareDisplayText")
                });
                subtitle.Classes.Add("muted");

                var info = new TextBlock();
                grid.Children.Add(info);
                Grid.SetColumn(info, 3);
                info.Bind(TextBlock.TextProperty, new Binding("Info"));
                info.Classes.Add("muted");
                info.FontSize = 15d;
                info.VerticalAlignment = VerticalAlignment.Center;
                // With the grid's spacing, this gives 28 of gap on each side of the info text.
                info.Margin = new Thickness(16d, 0d, 16d, 0d);

                var size = new TextBlock();
                grid.Children.Add(size);
                Grid.SetColumn(size, 4);
                size.Bind(TextBlock.TextProperty, new Binding("SizeText"));
                size.FontSize = 20d;
                size.FontWeight = FontWeight.Bold;
                size.VerticalAlignment = VerticalAlignment.Center;

                var badge = new Border();
                grid.Children.Add(badge);
                // Grid placement comes from the column index, not the order children are added, so
                // the badge lands between the checkbox and the text even though it is added last.
                Grid.SetColumn(badge, 1);
                badge.Classes.Add("icon-badge");
                badge.Classes.Add("large");

                var iconPanel = new Panel();
                badge.Child = iconPanel;

                var hddIcon = new Symbol();
                iconPanel.Children.Add(hddIcon);
                hddIcon.SetValue(Symbol.DataProperty, FindResource(serviceProvider, "IconHdd"));
                hddIcon.Classes.Add("large");
                hddIcon.HorizontalAlignment = HorizontalAlignment.Center;
                // The two icons share one panel cell. The "!" in the SSD binding negates IsHdd, so
                // exactly one icon is visible for a given drive.
                hddIcon.Bind(Visual.IsVisibleProperty, new Binding("Drive.IsHdd"));

                var ssdIcon = new Symbol();
                iconPanel.Children.Add(ssdIcon);
                ssdIcon.SetValue(Symbol.DataProperty, FindResource(serviceProvider, "IconSsd"));
                ssdIcon.Classes.Add("large");
                ssdIcon.HorizontalAlignment = HorizontalAlignment.Center;
                ssdIcon.Bind(Visual.IsVisibleProperty, new Binding("!Drive.IsHdd"));

                return row;
            }

            /// <summary>
            /// Resolves the key as a static resource in the context of the given provider, so
            /// lookup fails if the key is not reachable from there.
            /// </summary>
            private static object FindResource(IServiceProvider serviceProvider, string key)
            {
                return new StaticResourceExtension(key).ProvideValue(serviceProvider);
            }
        }
    }
}
