/*
 * Builds one wizard step in code as a vertical panel with two masked password fields, a warning
 * line and a time zone picker. Every control binds by path to the inherited DataContext, which
 * must expose Password, Confirm, Hint, TimeZones and TimeZone. The panel does no validation
 * itself: it only shows whatever Hint holds. Each call returns a fresh panel and keeps no state.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views
{
    /// <summary>گام ویزارد: رمز مدیر و منطقهٔ زمانی در یک فرم.</summary>
    public partial class WizardView : UserControl
    {
        private static Control BuildPasswordAndTimeZoneStep()
        {
            // Stretch lets the form fill its host but never beyond 460 pixels.
            var panel = new StackPanel
            {
                Spacing = 12d,
                MaxWidth = 460d,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            var passwordLabel = new TextBlock { Text = "رمز مدیر" };
            passwordLabel.Classes.Add("label");
            panel.Children.Add(passwordLabel);

            // The dot PasswordChar masks typed text, and the revealPasswordButton class asks the
            // theme for a button that shows it.
            var passwordBox = new TextBox
            {
                PasswordChar = '●',
                FontSize = 15d
            };
            passwordBox.Classes.Add("revealPasswordButton");
            // TextBox.Text binds two-way by default, so typing writes straight back to Password.
            passwordBox.Bind(TextBox.TextProperty, new Binding("Password"));
            panel.Children.Add(passwordBox);

            var confirmLabel = new TextBlock { Text = "تکرار رمز" };
            confirmLabel.Classes.Add("label");
            panel.Children.Add(confirmLabel);

            var confirmBox = new TextBox
            {
                PasswordChar = '●',
                FontSize = 15d
            };
            confirmBox.Classes.Add("revealPasswordButton");
            confirmBox.Bind(TextBox.TextProperty, new Binding("Confirm"));
            panel.Children.Add(confirmBox);

            var errorText = new TextBlock();
            errorText.Bind(TextBlock.TextProperty, new Binding("Hint"));
            // A dynamic resource lets the Warning brush follow theme changes.
            errorText.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Warning"));
            // The warning line is hidden only while Hint is null.
            errorText.Bind(Visual.IsVisibleProperty, new Binding("Hint")
            {
                Converter = ObjectConverters.IsNotNull
            });
            panel.Children.Add(errorText);

            // The top margin adds to the panel's 12 pixel spacing, giving a 22 pixel gap before
            // the time zone section.
            var timeZoneLabel = new TextBlock
            {
                Text = "منطقهٔ زمانی",
                Margin = new Thickness(0d, 10d, 0d, 0d)
            };
            timeZoneLabel.Classes.Add("label");
            panel.Children.Add(timeZoneLabel);

            var timeZoneBox = new ComboBox
            {
                MinWidth = 260d,
                FlowDirection = FlowDirection.LeftToRight,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            timeZoneBox.Bind(ItemsControl.ItemsSourceProperty, new Binding("TimeZones"));
            // TimeZone must be an item of TimeZones, or nothing appears selected.
            timeZoneBox.Bind(ComboBox.SelectedItemProperty, new Binding("TimeZone"));
            timeZoneBox.Classes.Add("latin");
            panel.Children.Add(timeZoneBox);

            return panel;
        }
    }
}
