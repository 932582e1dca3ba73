using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

#nullable disable
namespace Gallenia.Device.UI.Views
{
    public partial class WizardView : UserControl
    {
        private Border BuildWizardStep()
        {
            var border = new Border();
            border.Classes.Add("wizard-step");
            border.BindClass("active", new Binding("IsActive"), null);
            border.BindClass("done", new Binding("IsDone"), null);

            var grid = new Grid();
            border.Child = grid;
            grid.ColumnDefinitions = new ColumnDefinitions
            {
                new ColumnDefinition(new GridLength(0.0, GridUnitType.Auto)),
                new ColumnDefinition(new GridLength(1.0, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(0.0, GridUnitType.Auto))
            };
            grid.ColumnSpacing = 12.0;

            var icon = new Symbol();
            grid.Children.Add(icon);
            icon.Bind(Symbol.DataProperty, new Binding("Title")
            {
                Converter = (IValueConverter)this.FindResource("Presentation"),
                ConverterParameter = "step-icon"
            });

            var title = new TextBlock();
            grid.Children.Add(title);
            Grid.SetColumn(title, 1);
            title.Bind(TextBlock.TextProperty, new Binding("Title"));
            title.FontSize = 14.0;
            title.VerticalAlignment = VerticalAlignment.Center;

            var check = new Symbol();
            grid.Children.Add(check);
            Grid.SetColumn(check, 2);
            check.Data = this.FindResource("IconCheck") as Geometry;
            check.Classes.Add("small");
            check.Classes.Add("success");
            check.Bind(Visual.IsVisibleProperty, new Binding("IsDone"));

            return border;
        }
    }
}
