/*
 * Builds controls in code from data bindings. Build_23 makes a 300-wide button that reads
 * IsSelected, DisplayName and Description from its data context, and Build_24 makes a text block
 * bound to StatusText. Both ignore the service provider and return a new control tree on each
 * call, so no two callers share one instance.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class LiveStreamingView : UserControl
{
    private partial class XamlClosure_43
    {
        public static object Build_23(IServiceProvider _)
        {
            var button = new Button();
            button.Classes.Add("ls-pick");
            button.Classes.Add("ls-preset");
            // The "selected" class is added or removed as IsSelected changes, so the styles can
            // react to it.
            button.BindClass("selected", new Binding("IsSelected"), null!);
            button.Width = 300.0;
            button.Bind(AutomationProperties.NameProperty, new Binding("DisplayName"));
            // The button's own data context is the item, so the command is found on the data
            // context of the nearest ItemsControl ancestor.
            button.Bind(Button.CommandProperty, new Binding("DataContext.SelectCommand")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor)
                {
                    AncestorType = typeof(ItemsControl)
                }
            });
            // An empty binding passes the button's own data context, the item itself, as the
            // command parameter.
            button.Bind(Button.CommandParameterProperty, new Binding());

            // The header row keeps its natural height and the description takes the rest.
            var grid = new Grid
            {
                RowDefinitions = new RowDefinitions("Auto,*"),
                RowSpacing = 4.0
            };
            button.Content = grid;

            var header = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto")
            };
            grid.Children.Add(header);

            var title = new TextBlock
            {
                FontWeight = FontWeight.Bold
            };
            title.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
            header.Children.Add(title);

            var check = new Symbol();
            Grid.SetColumn(check, 1);
            // With no current application the lookup yields null and the symbol gets no icon data.
            check.SetValue(Symbol.DataProperty, Application.Current?.FindResource("IconCheck"));
            check.Classes.Add("small");
            check.Classes.Add("accent");
            // The check mark shows only while the item is selected.
            check.Bind(Visual.IsVisibleProperty, new Binding("IsSelected"));
            header.Children.Add(check);

            var description = new TextBlock
            {
                FontSize = 11.0,
                TextWrapping = TextWrapping.Wrap
            };
            Grid.SetRow(description, 1);
            description.Bind(TextBlock.TextProperty, new Binding("Description"));
            description.Classes.Add("muted");
            grid.Children.Add(description);

            return button;
        }

        public static object Build_24(IServiceProvider _)
        {
            var textBlock = new TextBlock();
            textBlock.Bind(TextBlock.TextProperty, new Binding("StatusText"));
            return textBlock;
        }
    }
}
