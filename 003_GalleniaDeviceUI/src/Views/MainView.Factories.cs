/*
 * Builds parts of the main view in code rather than markup. The converter and child-view factories
 * return a new instance on every call. The process-row button and the setup warning banner bind to
 * their inherited DataContext by property name. The process button's command is the exception: it
 * is taken from the DataContext of the element named "MainRoot". Each Symbol icon gets its
 * geometry from a resource lookup in SetSymbolData.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Styling;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Converters;
namespace Gallenia.Device.UI.Views
{
    public partial class MainView : UserControl
    {
        /// <summary>
        /// Each of these factories creates a fresh object per call, so no converter or view
        /// instance is shared between callers.
        /// </summary>
        private static SectionMatchConverter CreateSectionMatchConverter()
        {
            return new SectionMatchConverter();
        }

        private static PresentationConverter CreatePresentationConverter()
        {
            return new PresentationConverter();
        }

        private static IsTechnicalTextConverter CreateIsTechnicalTextConverter()
        {
            return new IsTechnicalTextConverter();
        }

        private static WizardView CreateWizardView()
        {
            return new WizardView();
        }

        private static PostSetupView CreatePostSetupView()
        {
            return new PostSetupView();
        }

        private static WorkspaceView CreateWorkspaceView()
        {
            return new WorkspaceView();
        }

        /// <summary>
        /// Bindings such as Score, StatusText, AccentBrush and IsProcessActive resolve against the
        /// button's own DataContext, typically one process item.
        /// </summary>
        private Button CreateProcessButton()
        {
            var button = new Button
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(10, 6, 10, 6)
            };
            button.Classes.Add("subtle");
            // The "!" negates the bound value, so the button is disabled while IsBusy is true.
            button.Bind(InputElement.IsEnabledProperty, new Binding("!IsBusy"));
            // Resolving "MainRoot" through this view's name scope reaches that element's
            // DataContext, so the command comes from the root instead of the item; the element
            // must be registered in this scope.
            button.Bind(Button.CommandProperty, new Binding("DataContext.RestartShellCommand")
            {
                ElementName = "MainRoot",
                NameScope = new WeakReference<INameScope>(NameScope.GetNameScope(this))
            });
            // The item's Score becomes the argument to RestartShellCommand.
            button.Bind(Button.CommandParameterProperty, new Binding("Score"));

            // Columns hold the accent bar (Auto), the status text filling the remaining width (*),
            // and the check icon (Auto).
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
                ColumnSpacing = 8
            };
            button.Content = grid;

            // No Grid.SetColumn call is made here, so the accent bar stays in column 0.
            var accent = new Border();
            grid.Children.Add(accent);
            accent.Width = 3;
            accent.Height = 14;
            accent.CornerRadius = new CornerRadius(2, 2, 2, 2);
            accent.Bind(Border.BackgroundProperty, new Binding("AccentBrush"));
            accent.VerticalAlignment = VerticalAlignment.Center;

            var status = new TextBlock();
            grid.Children.Add(status);
            Grid.SetColumn(status, 1);
            status.Bind(TextBlock.TextProperty, new Binding("StatusText"));
            status.VerticalAlignment = VerticalAlignment.Center;

            var check = new Symbol();
            grid.Children.Add(check);
            Grid.SetColumn(check, 2);
            check.Classes.Add("small");
            SetSymbolData(check, "IconCheck");
            // The check mark is shown only while IsProcessActive is true; otherwise column 2
            // collapses to zero width.
            check.Bind(Visual.IsVisibleProperty, new Binding("IsProcessActive"));

            return button;
        }

        private Border CreateSetupTouchWarningBanner()
        {
            var banner = new Border
            {
                Margin = new Thickness(24, 0, 24, 6)
            };
            banner.Classes.Add("banner");
            banner.Classes.Add("warning");

            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto"),
                ColumnSpacing = 12
            };
            banner.Child = grid;

            // The icon takes column 0 by default, the same way the accent bar does in the process
            // button.
            var icon = new Symbol();
            grid.Children.Add(icon);
            SetSymbolData(icon, "IconWarning");
            icon.Classes.Add("warning");

            var message = new TextBlock();
            grid.Children.Add(message);
            Grid.SetColumn(message, 1);
            message.Bind(TextBlock.TextProperty, new Binding("SetupTouchWarning"));
            message.TextWrapping = TextWrapping.Wrap;
            message.FontSize = 14;

            var close = new Button();
            grid.Children.Add(close);
            Grid.SetColumn(close, 2);
            close.Content = "✕";
            close.Classes.Add("compact");
            // Only the close button's visibility follows SetupTouchWarningVisible; nothing in this
            // method hides the banner or its message.
            close.Bind(Visual.IsVisibleProperty, new Binding("SetupTouchWarningVisible"));
            close.Bind(Button.CommandProperty, new Binding("DismissSetupTouchWarningCommand"));
            // A path-less Binding passes the whole DataContext as the command parameter.
            close.Bind(Button.CommandParameterProperty, new Binding());
            // The button shows only a glyph, so this sets the name that assistive tools announce.
            AutomationProperties.SetName(close, "بستن پیام");

            return banner;
        }

        /// <summary>
        /// The key is looked up through this control's resource chain. If it is not found,
        /// DataProperty is left unchanged and the symbol gets no new geometry.
        /// </summary>
        private void SetSymbolData(Symbol symbol, string key)
        {
            if (this.TryFindResource(key, out var data))
            {
                symbol.SetValue(Symbol.DataProperty, data);
            }
        }
    }
}
