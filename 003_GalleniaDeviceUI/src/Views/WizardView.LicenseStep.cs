/*
 * Builds the wizard's license step in code as a DockPanel whose controls bind by path to the
 * current DataContext, so they show and edit view-model state without code-behind handlers. The
 * header, activation form, shortfall warning and error line are docked to the top in the order
 * they are added, and the camera ScrollViewer is added last so it takes whatever height remains.
 * Buttons only forward to bound commands (RefreshLicenseCommand, SubmitLicenseRequestCommand), and
 * the form's inputs write back through two-way bindings. The camera list gets its panel and
 * per-item content from BuildCameraItemsPanel and BuildCameraItem.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class WizardView : UserControl
{
    // License step: capacity header, dongle check / activation request form,
    // warning and error lines, then the camera list filling the rest.
    private Control BuildLicenseStep()
    {
        // DockPanel fills its last child by default, which is what lets the undocked ScrollViewer
        // added at the end take all leftover space; inserting another child after it would change
        // which element fills.
        var root = new DockPanel();

        var header = new Border { Margin = new Thickness(0, 0, 0, 12) };
        DockPanel.SetDock(header, Dock.Top);
        header.Classes.Add("glass-row");
        // "*,Auto" gives the capacity and device text all spare width and sizes the trial badge in
        // column 1 to its own content at the right edge.
        var headerGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };

        var headerText = new StackPanel { Spacing = 4 };
        var capacity = new TextBlock { FontSize = 15, FontWeight = FontWeight.Bold };
        capacity.Inlines!.Add(new Run("ظرفیت لایسنس: "));
        capacity.Inlines.Add(" ");
        var capacityRun = new Run();
        // FallbackValue "0" keeps the header reading as zero channels while License is null or the
        // path cannot be resolved.
        capacityRun.Bind(Run.TextProperty, new Binding("License.TotalChannels") { FallbackValue = "0" });
        capacity.Inlines.Add(capacityRun);
        capacity.Inlines.Add(" ");
        capacity.Inlines.Add(new Run(" کانال"));
        headerText.Children.Add(capacity);

        var deviceId = new TextBlock();
        deviceId.Classes.Add("muted");
        deviceId.Inlines!.Add(new Run("Device ID سخت\u200Cافزاری: "));
        deviceId.Inlines.Add(" ");
        var deviceIdRun = new Run();
        deviceIdRun.Bind(Run.TextProperty, new Binding("DeviceSerialText"));
        deviceId.Inlines.Add(deviceIdRun);
        headerText.Children.Add(deviceId);
        headerGrid.Children.Add(headerText);

        var trial = new TextBlock { Text = "لایسنس آزمایشی" };
        Grid.SetColumn(trial, 1);
        // Binding to the resource observable rather than reading the brush once lets the colour
        // follow changes to the "Warning" resource.
        trial.Bind(TextBlock.ForegroundProperty, trial.GetResourceObservable("Warning"));
        trial.VerticalAlignment = VerticalAlignment.Center;
        // The false fallback hides the trial badge whenever License is null, so it only appears
        // for an actual development license.
        trial.Bind(Visual.IsVisibleProperty, new Binding("License.IsDevelopmentLicense") { FallbackValue = false });
        headerGrid.Children.Add(trial);

        header.Child = headerGrid;
        root.Children.Add(header);

        var activation = new Border { Margin = new Thickness(0, 0, 0, 12) };
        DockPanel.SetDock(activation, Dock.Top);
        activation.Classes.Add("glass-row");
        // The whole activation form, with its three numbered steps, is hidden or shown as one
        // block by ShowActivation.
        activation.Bind(Visual.IsVisibleProperty, new Binding("ShowActivation"));

        var steps = new StackPanel { Spacing = 10 };
        steps.Children.Add(new TextBlock
        {
            Text = "۱. فلش آماده\u200Cشده با ابزار پاتیکا را به همین دستگاه وصل کنید و بررسی را بزنید. فلش باید همیشه متصل بماند.",
            TextWrapping = TextWrapping.Wrap
        });

        var checkButton = new Button { Content = "بررسی فلش و مجوز" };
        checkButton.Bind(Button.CommandProperty, new Binding("RefreshLicenseCommand"));
        checkButton.HorizontalAlignment = HorizontalAlignment.Left;
        steps.Children.Add(checkButton);

        steps.Children.Add(new TextBlock
        {
            Text = "۲. اگر فلش ندارید، درخواست فعال\u200Cسازی را با اطلاعات مشتری در پنل ثبت کنید.",
            TextWrapping = TextWrapping.Wrap
        });

        var requestGrid = new Grid();
        Adapt.SetCollapse(requestGrid, "phone:1");
        // Two equal star columns share the width between name and phone, while the Auto column
        // holds the fixed 86-wide channel picker.
        requestGrid.ColumnDefinitions = new ColumnDefinitions("*,*,Auto");
        requestGrid.ColumnSpacing = 8;

        var customerName = new TextBox { Watermark = "نام مشتری یا شرکت" };
        customerName.Bind(TextBox.TextProperty, new Binding("CustomerName"));
        requestGrid.Children.Add(customerName);

        var customerPhone = new TextBox();
        Grid.SetColumn(customerPhone, 1);
        customerPhone.Watermark = "شمارهٔ تماس";
        customerPhone.Bind(TextBox.TextProperty, new Binding("CustomerMobile"));
        customerPhone.Classes.Add("latin");
        requestGrid.Children.Add(customerPhone);

        var channels = new ComboBox();
        Grid.SetColumn(channels, 2);
        channels.Bind(ItemsControl.ItemsSourceProperty, new Binding("ChannelOptions"));
        // SelectedItem only shows a selection when RequestedChannels holds a value equal to one of
        // the ChannelOptions items.
        channels.Bind(ComboBox.SelectedItemProperty, new Binding("RequestedChannels"));
        channels.Width = 86;
        requestGrid.Children.Add(channels);
        steps.Children.Add(requestGrid);

        var dongle = new CheckBox { Content = "درخواست مجوز با فلش دائمی (در غیر این صورت آنلاین)" };
        dongle.Bind(CheckBox.IsCheckedProperty, new Binding("RequestUsb"));
        steps.Children.Add(dongle);

        var submitButton = new Button { Content = "ثبت درخواست در پنل" };
        submitButton.Bind(Button.CommandProperty, new Binding("SubmitLicenseRequestCommand"));
        submitButton.HorizontalAlignment = HorizontalAlignment.Left;
        steps.Children.Add(submitButton);

        steps.Children.Add(new TextBlock
        {
            Text = "۳. پس از صدور مجوز در پنل، فلش را وصل کنید یا برای مجوز آنلاین دوباره بررسی را بزنید.",
            TextWrapping = TextWrapping.Wrap
        });

        var activationStatus = new TextBlock();
        // RequestStatus is shown as plain muted text under the steps, giving feedback on the check
        // and submit actions.
        activationStatus.Bind(TextBlock.TextProperty, new Binding("RequestStatus"));
        activationStatus.Classes.Add("muted");
        activationStatus.TextWrapping = TextWrapping.Wrap;
        steps.Children.Add(activationStatus);

        activation.Child = steps;
        root.Children.Add(activation);

        var warning = new Border();
        DockPanel.SetDock(warning, Dock.Top);
        warning.Classes.Add("glass-row");
        warning.Bind(Border.BackgroundProperty, warning.GetResourceObservable("TintWarning"));
        warning.Bind(Border.BorderBrushProperty, warning.GetResourceObservable("WarningEdge"));
        warning.Margin = new Thickness(0, 0, 0, 12);
        // IsNotNull means an empty string still shows the tinted border; only a null Shortfall
        // hides it.
        warning.Bind(Visual.IsVisibleProperty, new Binding("Shortfall") { Converter = ObjectConverters.IsNotNull });
        var warningText = new TextBlock();
        warningText.Bind(TextBlock.TextProperty, new Binding("Shortfall"));
        warningText.TextWrapping = TextWrapping.Wrap;
        warningText.FontSize = 15;
        warning.Child = warningText;
        root.Children.Add(warning);

        var error = new TextBlock();
        DockPanel.SetDock(error, Dock.Top);
        error.Bind(TextBlock.TextProperty, new Binding("Error"));
        // Danger is tracked as a live resource so the error colour follows resource changes the
        // same way the warning tints do.
        error.Bind(TextBlock.ForegroundProperty, error.GetResourceObservable("Danger"));
        // Same rule as the warning: only a null Error hides this line.
        error.Bind(Visual.IsVisibleProperty, new Binding("Error") { Converter = ObjectConverters.IsNotNull });
        root.Children.Add(error);

        var cameras = new ItemsControl();
        cameras.Bind(ItemsControl.ItemsSourceProperty, new Binding("Channels"));
        // The template factory is invoked when the ItemsControl needs its panel, so each list
        // instance gets its own panel.
        cameras.ItemsPanel = new FuncTemplate<Panel?>(() => BuildCameraItemsPanel());
        // The template matches CameraItemViewModel items and ignores both builder arguments; each
        // built item receives its camera as DataContext, so bindings inside BuildCameraItem
        // resolve against that camera.
        cameras.ItemTemplate = new FuncDataTemplate<CameraItemViewModel>((_, _) => BuildCameraItem());
        // Wrapping the list in a ScrollViewer lets many cameras scroll inside the remaining space
        // instead of pushing the docked rows away.
        root.Children.Add(new ScrollViewer { Content = cameras });

        return root;
    }
}
