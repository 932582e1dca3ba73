/*
 * Builds in code a wizard page that lists network interfaces, shows scan status, lists cameras and
 * offers a shared username and password to apply to all of them. Build_9 puts these into a
 * DockPanel. Every shown value and command is bound by property name on the data context the root
 * inherits. The service provider it receives is used to look up static resources and is passed to
 * Build_10, Build_11, Build_13 and Build_14 to build the list panels and item templates.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;
using Symbol = Gallenia.Device.UI.Controls.Symbol;

namespace Gallenia.Device.UI.Views;

public partial class WizardView : UserControl
{
    private partial class XamlClosure_50
    {
        public static object Build_9(IServiceProvider serviceProvider)
        {
            // Both buttons use this helper for their content. It puts a Symbol beside a vertically
            // centred caption, 8 pixels apart, and sets the Symbol's DataProperty to the static
            // resource named by iconKey, looked up through the captured serviceProvider.
            StackPanel IconLabel(string iconKey, string text)
            {
                var content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
                var symbol = new Symbol();
                symbol.SetValue(Symbol.DataProperty, new StaticResourceExtension(iconKey).ProvideValue(serviceProvider));
                content.Children.Add(symbol);
                content.Children.Add(new TextBlock { Text = text, VerticalAlignment = VerticalAlignment.Center });
                return content;
            }

            // The order of children matters: Top children stack in the order they are added, so
            // the interface list sits above the status panel. The scroll viewer, added last, fills
            // the remaining space because LastChildFill defaults to true.
            var root = new DockPanel();

            // The template lambda ignores both of its arguments and calls Build_11 to build a new
            // control for each NetworkInterfaceInfo item.
            var interfaceList = new ItemsControl
            {
                Margin = new Thickness(0, 0, 0, 12),
                ItemsPanel = new FuncTemplate<Panel?>(() => (Panel)Build_10(serviceProvider)),
                ItemTemplate = new FuncDataTemplate<NetworkInterfaceInfo>((_, _) => (Control)Build_11(serviceProvider))
            };
            root.Children.Add(interfaceList);
            DockPanel.SetDock(interfaceList, Dock.Top);
            interfaceList.Bind(ItemsControl.ItemsSourceProperty, new Binding("NetworkInterfaces"));

            var statusPanel = new StackPanel { Spacing = 8, Margin = new Thickness(0, 0, 0, 12) };
            root.Children.Add(statusPanel);
            DockPanel.SetDock(statusPanel, Dock.Top);

            // The star column gives the status text all the width left after the rescan button,
            // which is sized to its content in column 1.
            var headerGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
            statusPanel.Children.Add(headerGrid);

            var subtitle = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            headerGrid.Children.Add(subtitle);
            subtitle.Bind(TextBlock.TextProperty, new Binding("StatusText"));
            subtitle.Classes.Add("subtitle");

            var rescanButton = new Button { Content = IconLabel("IconRefresh", "جستجوی دوباره") };
            headerGrid.Children.Add(rescanButton);
            Grid.SetColumn(rescanButton, 1);
            rescanButton.Classes.Add("ghost");
            rescanButton.Bind(Button.CommandProperty, new Binding("RescanCommand"));

            // ScanProgress is read on a 0 to 100 scale, so with the default minimum of 0 a value
            // of 45 fills 45 percent of the bar.
            var progressBar = new ProgressBar { Maximum = 100 };
            statusPanel.Children.Add(progressBar);
            progressBar.Bind(ProgressBar.ValueProperty, new Binding("ScanProgress"));
            progressBar.Bind(Visual.IsVisibleProperty, new Binding("IsScanning"));

            var errorText = new TextBlock();
            statusPanel.Children.Add(errorText);
            errorText.Bind(TextBlock.TextProperty, new Binding("ErrorMessage"));
            errorText.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Danger"));
            // IsNotNull hides the error line while ErrorMessage is null, so it takes no space
            // until there is a message.
            errorText.Bind(Visual.IsVisibleProperty, new Binding("ErrorMessage") { Converter = ObjectConverters.IsNotNull });

            var credentialsRow = new Border { Margin = new Thickness(0, 12, 0, 0) };
            root.Children.Add(credentialsRow);
            DockPanel.SetDock(credentialsRow, Dock.Bottom);
            credentialsRow.Classes.Add("glass-row");

            // Column 1 holds the username and column 3 the password, each 170 pixels wide. Column
            // 2 is a spacer, and the star column 4 takes the spare width, which pushes the apply
            // button in column 5 to the far edge. The caption has no Grid.SetColumn call, so it
            // stays in column 0.
            var credentialsGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,170,Auto,170,*,Auto") };
            credentialsRow.Child = credentialsGrid;
            Adapt.SetCollapse(credentialsGrid, "phone:1");

            credentialsGrid.Children.Add(new TextBlock
            {
                Text = "رمز مشترک:",
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 0)
            });

            var usernamePanel = new StackPanel { Spacing = 4 };
            credentialsGrid.Children.Add(usernamePanel);
            Grid.SetColumn(usernamePanel, 1);

            var usernameLabel = new TextBlock { Text = "نام کاربری" };
            usernameLabel.Classes.Add("label");
            usernamePanel.Children.Add(usernameLabel);

            var usernameBox = new TextBox { MinHeight = 36 };
            usernamePanel.Children.Add(usernameBox);
            usernameBox.Bind(TextBox.TextProperty, new Binding("SharedUsername"));
            // The explicit cast throws if the IsTechnicalText resource is not null and not an
            // IValueConverter. The converter's result on SharedUsername decides whether the box
            // has the latin class.
            var technicalTextConverter = (IValueConverter?)new StaticResourceExtension("IsTechnicalText").ProvideValue(serviceProvider);
            usernameBox.BindClass("latin", new Binding("SharedUsername") { Converter = technicalTextConverter }, null);

            var spacer = new TextBlock { Text = " ", Width = 10 };
            credentialsGrid.Children.Add(spacer);
            Grid.SetColumn(spacer, 2);

            var passwordPanel = new StackPanel { Spacing = 4 };
            credentialsGrid.Children.Add(passwordPanel);
            Grid.SetColumn(passwordPanel, 3);

            var passwordLabel = new TextBlock { Text = "رمز" };
            passwordLabel.Classes.Add("label");
            passwordPanel.Children.Add(passwordLabel);

            var passwordBox = new TextBox { PasswordChar = '●', MinHeight = 36 };
            passwordPanel.Children.Add(passwordBox);
            passwordBox.Classes.Add("revealPasswordButton");
            passwordBox.Bind(TextBox.TextProperty, new Binding("SharedPassword"));

            var applyButton = new Button { Content = IconLabel("IconCheck", "اعمال روی همه") };
            credentialsGrid.Children.Add(applyButton);
            Grid.SetColumn(applyButton, 5);
            applyButton.Classes.Add("ghost");
            applyButton.Bind(Button.CommandProperty, new Binding("ApplyCredentialsToAllCommand"));

            var cameraList = new ItemsControl
            {
                ItemsPanel = new FuncTemplate<Panel?>(() => (Panel)Build_13(serviceProvider)),
                ItemTemplate = new FuncDataTemplate<CameraItemViewModel>((_, _) => (Control)Build_14(serviceProvider))
            };
            cameraList.Bind(ItemsControl.ItemsSourceProperty, new Binding("Cameras"));

            // Only the camera list scrolls, so the docked rows above and below it stay in place
            // however many cameras there are.
            var scrollViewer = new ScrollViewer { Content = cameraList };
            root.Children.Add(scrollViewer);

            return root;
        }
    }
}
