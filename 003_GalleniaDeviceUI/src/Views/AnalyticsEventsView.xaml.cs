/*
 * Builds the visual for one row of the analytics events list: a 64-pixel bordered row holding a
 * three-column grid with a thumbnail, the item's name and status, and a pair of toggles. Every
 * binding path is resolved against the row's data context, apart from the toggle handlers, which
 * are wired to the enclosing AnalyticsEventsView found through the service provider. Visibility
 * and enabled bindings keep the warning text, status line and switches consistent with the item's
 * recording, analytics and lock flags.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
using System;

namespace Gallenia.Device.UI.Views;

public partial class AnalyticsEventsView : UserControl
{
    private partial class XamlClosure_9
    {
        public static object Build_2(IServiceProvider serviceProvider)
        {
            // The view instance is needed only so the two toggle handlers further down can be
            // attached to its methods.
            var root = (AnalyticsEventsView)((IRootObjectProvider)serviceProvider.GetService(typeof(IRootObjectProvider))!).RootObject;

            var row = new Border
            {
                Height = 64,
                Padding = new Thickness(6, 6, 6, 6),
                Margin = new Thickness(0, 0, 0, 5)
            };
            row.Classes.Add("a-row");

            // The columns are 52 px for the thumbnail, whatever width remains for the text, and 32
            // px for the toggles, separated by 8 px gaps.
            var grid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions
                {
                    new ColumnDefinition(new GridLength(52, GridUnitType.Pixel)),
                    new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(32, GridUnitType.Pixel))
                },
                ColumnSpacing = 8
            };
            row.Child = grid;

            // Thumbnail with a camera-off icon underneath
            var thumbnailFrame = new Border
            {
                Width = 52,
                Height = 42,
                CornerRadius = new CornerRadius(10, 10, 10, 10),
                ClipToBounds = true
            };
            thumbnailFrame.Bind(Border.BackgroundProperty, new DynamicResourceExtension("AnalyticsInset"));
            grid.Children.Add(thumbnailFrame);

            var thumbnailPanel = new Panel();
            thumbnailFrame.Child = thumbnailPanel;

            // The icon is added to the panel before the image, so the image draws over it. While
            // Thumbnail is null the image draws nothing and the camera-off icon shows through.
            var cameraOffIcon = new Symbol();
            thumbnailPanel.Children.Add(cameraOffIcon);
            cameraOffIcon.SetValue(Symbol.DataProperty, new StaticResourceExtension("IconCameraOff").ProvideValue(serviceProvider));
            cameraOffIcon.Classes.Add("small");
            cameraOffIcon.HorizontalAlignment = HorizontalAlignment.Center;

            var thumbnail = new Image();
            thumbnailPanel.Children.Add(thumbnail);
            thumbnail.Bind(Image.SourceProperty, new Binding("Thumbnail"));
            thumbnail.Stretch = Stretch.UniformToFill;
            // Pins the thumbnail to left-to-right so that an inherited right-to-left flow
            // direction does not mirror the picture.
            thumbnail.FlowDirection = FlowDirection.LeftToRight;

            // Name and status
            var infoPanel = new StackPanel();
            grid.Children.Add(infoPanel);
            Grid.SetColumn(infoPanel, 1);
            infoPanel.Spacing = 3;
            infoPanel.VerticalAlignment = VerticalAlignment.Center;

            var nameText = new TextBlock();
            infoPanel.Children.Add(nameText);
            nameText.Bind(TextBlock.TextProperty, new Binding("Name"));
            // The "latin" class is applied only while the IsTechnicalText converter returns true
            // for the current Name.
            nameText.BindClass("latin", new Binding("Name")
            {
                Converter = (IValueConverter)new StaticResourceExtension("IsTechnicalText").ProvideValue(serviceProvider)
            }, null);
            nameText.TextTrimming = TextTrimming.CharacterEllipsis;
            nameText.FontWeight = FontWeight.Medium;
            nameText.FontSize = 13;

            var recordingOffText = new TextBlock();
            infoPanel.Children.Add(recordingOffText);
            // Fixed Persian warning label. It shows only while IsRecordingOff is true, and its
            // tooltip carries RecordingHint.
            recordingOffText.Text = "ضبط خاموش است";
            recordingOffText.Bind(Visual.IsVisibleProperty, new Binding("IsRecordingOff"));
            recordingOffText.Bind(TextBlock.ForegroundProperty, new DynamicResourceExtension("Warning"));
            recordingOffText.FontSize = 11;
            recordingOffText.Bind(ToolTip.TipProperty, new Binding("RecordingHint"));

            var statusPanel = new StackPanel();
            infoPanel.Children.Add(statusPanel);
            statusPanel.Orientation = Orientation.Horizontal;
            statusPanel.Spacing = 6;
            // The "!" negates the bound value, so exactly one of the warning label and this status
            // line is visible at a time.
            statusPanel.Bind(Visual.IsVisibleProperty, new Binding("!IsRecordingOff"));

            var activeDot = new Ellipse();
            statusPanel.Children.Add(activeDot);
            activeDot.Classes.Add("a-dot");
            // The dot gets the "active" class while analytics is enabled for the item.
            activeDot.BindClass("active", new Binding("IsAnalyticsEnabled"), null);

            var statusText = new TextBlock();
            statusPanel.Children.Add(statusText);
            statusText.Bind(TextBlock.TextProperty, new Binding("StatusText"));
            statusText.Classes.Add("label");
            statusText.BindClass("latin", new Binding("StatusText")
            {
                Converter = (IValueConverter)new StaticResourceExtension("IsTechnicalText").ProvideValue(serviceProvider)
            }, null);

            var lockIcon = new Symbol();
            statusPanel.Children.Add(lockIcon);
            lockIcon.SetValue(Symbol.DataProperty, new StaticResourceExtension("IconLock").ProvideValue(serviceProvider));
            lockIcon.Width = 12;
            lockIcon.Height = 12;
            lockIcon.Bind(Visual.IsVisibleProperty, new Binding("IsLocked"));

            // Switches
            var togglePanel = new StackPanel();
            grid.Children.Add(togglePanel);
            Grid.SetColumn(togglePanel, 2);
            togglePanel.VerticalAlignment = VerticalAlignment.Center;
            // The whole toggle column is hidden unless the parent object reached through Owner
            // reports CanManage.
            togglePanel.Bind(Visual.IsVisibleProperty, new Binding("Owner.CanManage"));

            var channelSwitch = new ToggleButton();
            togglePanel.Children.Add(channelSwitch);
            channelSwitch.Classes.Add("a-switch");
            // This two-way binding writes the user's choice back to IsAnalyticsEnabled.
            // OnChannelToggled on the view is also called on each checked-state change.
            channelSwitch.Bind(ToggleButton.IsCheckedProperty, new Binding("IsAnalyticsEnabled", BindingMode.TwoWay));
            channelSwitch.Bind(InputElement.IsEnabledProperty, new Binding("CanToggle"));
            channelSwitch.AddHandler(ToggleButton.IsCheckedChangedEvent, root.OnChannelToggled, RoutingStrategies.Direct | RoutingStrategies.Bubble);
            // Tooltips normally stay hidden on disabled controls. Showing this one lets
            // RecordingHint explain why the switch is disabled when CanToggle is false.
            ToolTip.SetShowOnDisabled(channelSwitch, true);
            channelSwitch.Bind(ToolTip.TipProperty, new Binding("RecordingHint"));
            AutomationProperties.SetName(channelSwitch, "فعال\u200Cسازی پردازش تصویر");

            var attendanceToggle = new ToggleButton();
            togglePanel.Children.Add(attendanceToggle);
            attendanceToggle.Classes.Add("a-attendance");
            attendanceToggle.Bind(ToggleButton.IsCheckedProperty, new Binding("IsAttendanceCamera", BindingMode.TwoWay));
            // The attendance toggle can be used only while analytics is enabled for the item.
            // Turning analytics off disables the toggle but does not clear IsAttendanceCamera.
            attendanceToggle.Bind(InputElement.IsEnabledProperty, new Binding("IsAnalyticsEnabled"));
            attendanceToggle.AddHandler(ToggleButton.IsCheckedChangedEvent, root.OnAttendanceToggled, RoutingStrategies.Direct | RoutingStrategies.Bubble);
            ToolTip.SetTip(attendanceToggle, "دوربین حضور و غیاب");
            AutomationProperties.SetName(attendanceToggle, "دوربین حضور و غیاب");
            attendanceToggle.Height = 22;

            // The border is the root of the row that gets returned.
            return row;
        }
    }
}
