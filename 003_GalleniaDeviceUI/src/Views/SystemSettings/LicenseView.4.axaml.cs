/*
 * Loads the settings view's layout from XAML and can also build the license warning banner in
 * code. The banner's two texts are bound to LicenseWarning and LicenseWarningLatin on the data
 * context it inherits once it is placed in the tree. Its icon and colour come from resources
 * looked up through this control.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings
{
    public class LicenseView : UserControl
    {
        public LicenseView()
        {
            AvaloniaXamlLoader.Load(this);
        }

        /// <summary>
        /// Returns the banner detached, so the caller must add it to the tree before its bindings
        /// can resolve.
        /// </summary>
        private Control BuildWarningBanner()
        {
            var banner = new Border
            {
                Margin = new Thickness(0, 0, 0, 6)
            };
            banner.Classes.Add("banner");
            banner.Classes.Add("warning");

            var panel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 10
            };
            banner.Child = panel;

            var icon = new Symbol();
            // The icon resource is read only once here, so later resource changes are not picked
            // up; the message colour follows them through an observable.
            icon.SetValue(Symbol.DataProperty, this.FindResource("IconWarning"));
            icon.Classes.Add("small");
            icon.Classes.Add("warning");
            panel.Children.Add(icon);

            var message = new TextBlock
            {
                FontSize = 13,
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center
            };
            // The ! indexer binds Text to the inherited data context's property.
            message[!TextBlock.TextProperty] = new Binding("LicenseWarning");
            message.Bind(TextBlock.ForegroundProperty, this.GetResourceObservable("Warning"));
            panel.Children.Add(message);

            var latinMessage = new TextBlock
            {
                FontSize = 11,
                VerticalAlignment = VerticalAlignment.Center
            };
            latinMessage[!TextBlock.TextProperty] = new Binding("LicenseWarningLatin");
            latinMessage.Classes.Add("latin");
            latinMessage.Classes.Add("muted");
            panel.Children.Add(latinMessage);

            return banner;
        }
    }
}
