/*
 * Builds the wizard's language picker in code: a centered three-column grid of buttons, one per
 * language. Each button sends its language code to the view model's SelectCommand and shows a
 * bound native-language title above a fixed English caption.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Gallenia.Device.UI.Converters;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class WizardView : UserControl
{
    private static Control BuildLanguagePicker()
    {
        // With three columns and three buttons everything sits in one row; a fourth button would
        // wrap to a second row of equal-sized cells.
        var grid = new UniformGrid
        {
            Columns = 3,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            MaxWidth = 900
        };

        // Call order sets left-to-right order.
        grid.Children.Add(BuildLanguageButton("fa", "IsFa", "FaName", "Persian"));
        grid.Children.Add(BuildLanguageButton("en", "IsEn", "EnName", "English"));
        grid.Children.Add(BuildLanguageButton("ar", "IsAr", "ArName", "Arabic"));

        return grid;
    }

    private static Button BuildLanguageButton(string languageCode, string selectedPath, string titlePath, string caption)
    {
        // The code travels as CommandParameter, so clicking the "ar" button runs SelectCommand
        // with "ar" and one command serves every language.
        var button = new Button
        {
            CommandParameter = languageCode,
            Margin = new Thickness(8),
            Padding = new Thickness(24),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Center
        };
        button.Classes.Add("glass-row");
        // Bindings without a source resolve against the inherited DataContext, so the view model
        // must expose this bool and SelectCommand. The "primary" class is present only
        // while the bool is true.
        button.BindClass("primary", new Binding(selectedPath), null);
        button.Bind(Button.CommandProperty, new Binding("SelectCommand"));

        var title = new TextBlock
        {
            FontSize = 30,
            FontWeight = FontWeight.Bold,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        // The title text comes from the view model, for example FaName, while the caption stays a
        // literal.
        title.Bind(TextBlock.TextProperty, new Binding(titlePath));

        var subtitle = new TextBlock
        {
            Text = caption,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        subtitle.Classes.Add("muted");
        subtitle.Classes.Add("latin");

        // Stacks the title above the caption, 6 units apart.
        var content = new StackPanel { Spacing = 6 };
        content.Children.Add(title);
        content.Children.Add(subtitle);
        button.Content = content;

        return button;
    }
}
