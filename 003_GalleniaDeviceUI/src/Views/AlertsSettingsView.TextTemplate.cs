/*
 * Creates a text block for the alerts settings view whose text follows a given property path.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Themes.Fluent;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Views;

public partial class AlertsSettingsView : UserControl
{
    private static class AlertTextTemplate
    {
        public static TextBlock Build(string propertyPath)
        {
            var textBlock = new TextBlock();
            // With no explicit source, the path resolves against the DataContext the block
            // inherits once it is placed in the tree.
            textBlock.Bind(TextBlock.TextProperty, new Binding(propertyPath));
            return textBlock;
        }
    }
}
