/*
 * Builds, in code, the pieces the wizard uses to show a grid of features: a three-column panel and
 * a template for one row. Each row is a bordered grid holding a glyph badge, a title and a detail
 * line bound to the item. It also holds a fixed warning label that shows only while the item's
 * IsDeviceSerialConfigured is false.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;

namespace Gallenia.Device.UI.Views
{
    public partial class WizardView : UserControl
    {
        private static Control CreateFeaturePanel()
        {
            UniformGrid panel = new UniformGrid();
            // Template priority lets a style or a local value override the three columns.
            panel.SetValue(UniformGrid.ColumnsProperty, 3, BindingPriority.Template);
            return panel;
        }

        private Control CreateFeatureRow()
        {
            Border row = new Border();
            row.Classes.Add("glass-row");
            row.Margin = new Thickness(0, 0, 10, 10);
            row.Opacity = 1;

            Grid grid = new Grid();
            row.Child = grid;
            // The badge takes its own width, the text stack fills what is left, and the warning
            // label on the right sizes to its content.
            grid.ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto");

            Border badge = new Border();
            grid.Children.Add(badge);
            badge.Width = 40;
            badge.Height = 40;
            badge.CornerRadius = new CornerRadius(12);
            // A resource observable rather than a one-time lookup, so the badge background follows
            // any later change to TintTeal.
            badge.Bind(Border.BackgroundProperty, badge.GetResourceObservable("TintTeal"));
            badge.Margin = new Thickness(0, 0, 12, 0);

            TextBlock badgeText = new TextBlock();
            badge.Child = badgeText;
            badgeText.Bind(TextBlock.TextProperty, new Binding("Glyph"));
            badgeText.FontWeight = FontWeight.Bold;
            badgeText.FontSize = 15;
            badgeText.HorizontalAlignment = HorizontalAlignment.Center;
            badgeText.VerticalAlignment = VerticalAlignment.Center;

            StackPanel texts = new StackPanel();
            grid.Children.Add(texts);
            Grid.SetColumn(texts, 1);

            TextBlock title = new TextBlock();
            texts.Children.Add(title);
            // The converter is looked up once, when the row is built; if the key resolves to
            // nothing, the binding runs without a converter.
            title.Bind(TextBlock.TextProperty, new Binding("Label")
            {
                Converter = (IValueConverter?)this.FindResource("PersianAwareDisplayText")
            });
            title.FontWeight = FontWeight.Bold;
            // The "latin" class is added only while the converter returns true for the label.
            title.BindClass("latin", new Binding("Label")
            {
                Converter = (IValueConverter?)this.FindResource("IsTechnicalText")
            }, null);

            TextBlock detail = new TextBlock();
            texts.Children.Add(detail);
            detail.Bind(TextBlock.TextProperty, new Binding("Info.Detail"));
            detail.Classes.Add("muted");
            detail.Classes.Add("latin");
            // Detail text always runs left to right, whatever flow direction the row inherits.
            detail.FlowDirection = FlowDirection.LeftToRight;

            TextBlock disabled = new TextBlock();
            grid.Children.Add(disabled);
            Grid.SetColumn(disabled, 2);
            disabled.VerticalAlignment = VerticalAlignment.Center;
            disabled.FontSize = 14;
            disabled.Text = "غیرفعال (لایسنس)";
            disabled.Bind(TextBlock.ForegroundProperty, disabled.GetResourceObservable("Warning"));
            // The "!" negates the bound value, so the label shows only when
            // IsDeviceSerialConfigured is false.
            disabled.Bind(Visual.IsVisibleProperty, new Binding("!IsDeviceSerialConfigured"));

            return row;
        }
    }
}
