/*
 * Builds in code the visual tree for one entry in a list of analytics events and returns it
 * wrapped in an AnalyticsReveal. Each control reads its values through bindings on the data
 * context it inherits, such as EntryIndex, ShowTimeGroup, IsPlate, Image, DisplayPersonName and
 * EnrollCommand. The tree has an optional time-group header above a tappable row. The row shows
 * either a face thumbnail and name or a plate thumbnail and badge, chosen by IsPlate. It also
 * shows kind and clock labels and an enroll button, and tapping the row calls OnOpenEvent.
 */
namespace Gallenia.Device.UI.Views
{
    using Gallenia.Device.UI.Controls;
    using Avalonia;
    using Avalonia.Automation;
    using Avalonia.Controls;
    using Avalonia.Data;
    using Avalonia.Data.Converters;
    using Avalonia.Input;
    using Avalonia.Layout;
    using Avalonia.Media;
    
    
    public partial class AnalyticsEventsView : global::Avalonia.Controls.UserControl
    {
        
        /// <summary>
        /// Each call creates a new set of controls, stacked vertically inside the reveal: header
        /// first, then the row.
        /// </summary>
        private Control BuildEventRow()
        {
            var reveal = new AnalyticsReveal();
            reveal.Bind(AnalyticsReveal.IndexProperty, new Binding("EntryIndex"));

            var content = new StackPanel();
            reveal.Child = content;

            var header = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("Auto,*"),
                ColumnSpacing = 10,
                Margin = new Thickness(8, 14, 8, 8),
            };
            content.Children.Add(header);
            // When ShowTimeGroup is false, the header is hidden and takes no layout space, so the
            // row sits directly under the previous entry.
            header.Bind(Visual.IsVisibleProperty, new Binding("ShowTimeGroup"));

            var headerText = new TextBlock();
            header.Children.Add(headerText);
            headerText.Bind(TextBlock.TextProperty, new Binding("RelativeGroup"));
            headerText.Classes.Add("label");

            var headerLine = new Border();
            header.Children.Add(headerLine);
            // Column 1 is the star column, so the one-pixel rule fills whatever width the
            // Auto-sized group text leaves, centred on the text vertically.
            Grid.SetColumn(headerLine, 1);
            headerLine.Height = 1;
            // GetResourceObservable keeps the brush updated if the AnalyticsEdge resource changes
            // later, unlike a one-time lookup.
            headerLine.Bind(Border.BackgroundProperty, headerLine.GetResourceObservable("AnalyticsEdge"));
            headerLine.VerticalAlignment = VerticalAlignment.Center;

            var row = new Border();
            content.Children.Add(row);
            row.Classes.Add("a-row");
            row.Padding = new Thickness(8, 8, 8, 8);
            row.Margin = new Thickness(0, 2, 0, 2);
            // A tap anywhere on the row border, including its padding, raises Tapped and reaches
            // OnOpenEvent.
            row.AddHandler(InputElement.TappedEvent, OnOpenEvent);
            row.Cursor = new Cursor(StandardCursorType.Hand);

            // The columns are a fixed 64 for the thumbnail (wide enough for the 60-wide face frame
            // and the 64-wide plate frame), a star column for the details, and 30 for the enroll
            // button.
            var rowGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("64,*,30"),
                ColumnSpacing = 10,
                MinHeight = 68,
            };
            row.Child = rowGrid;

            var faceFrame = new Border();
            rowGrid.Children.Add(faceFrame);
            faceFrame.Width = 60;
            faceFrame.Height = 60;
            faceFrame.CornerRadius = new CornerRadius(22);
            faceFrame.ClipToBounds = true;
            faceFrame.Bind(Border.BackgroundProperty, faceFrame.GetResourceObservable("AnalyticsInset"));
            // The face and plate frames share column 0, and their opposite IsPlate bindings keep
            // only one of them visible.
            faceFrame.Bind(Visual.IsVisibleProperty, new Binding("!IsPlate"));

            var facePanel = new Panel();
            faceFrame.Child = facePanel;

            var faceIcon = new Symbol();
            facePanel.Children.Add(faceIcon);
            // FindResource resolves the icon once, when the row is built, so it does not follow
            // later resource changes.
            faceIcon.SetValue(Symbol.DataProperty, this.FindResource("IconFaceScan"));
            faceIcon.Classes.Add("large");
            faceIcon.HorizontalAlignment = HorizontalAlignment.Center;

            // The image is added after the icon in the same Panel, so it draws on top of it. The
            // icon is only seen where no image covers it. UniformToFill with ClipToBounds crops
            // the picture to fill the rounded 60x60 frame.
            var faceImage = new Image();
            facePanel.Children.Add(faceImage);
            faceImage.Bind(Image.SourceProperty, new Binding("Image"));
            faceImage.Stretch = Stretch.UniformToFill;
            // Pinning LeftToRight keeps the image independent of any right-to-left direction it
            // would otherwise inherit.
            faceImage.FlowDirection = FlowDirection.LeftToRight;

            var plateFrame = new Border();
            rowGrid.Children.Add(plateFrame);
            plateFrame.Width = 64;
            plateFrame.Height = 42;
            plateFrame.CornerRadius = new CornerRadius(9);
            plateFrame.ClipToBounds = true;
            plateFrame.Bind(Border.BackgroundProperty, plateFrame.GetResourceObservable("AnalyticsInset"));
            plateFrame.Bind(Visual.IsVisibleProperty, new Binding("IsPlate"));
            plateFrame.VerticalAlignment = VerticalAlignment.Center;

            var platePanel = new Panel();
            plateFrame.Child = platePanel;

            var plateIcon = new Symbol();
            platePanel.Children.Add(plateIcon);
            plateIcon.SetValue(Symbol.DataProperty, this.FindResource("IconPlate"));
            plateIcon.HorizontalAlignment = HorizontalAlignment.Center;

            var plateImage = new Image();
            platePanel.Children.Add(plateImage);
            plateImage.Bind(Image.SourceProperty, new Binding("Image"));
            // Uniform, unlike the face image, fits the whole picture inside the 64x42 frame
            // without cropping.
            plateImage.Stretch = Stretch.Uniform;
            plateImage.FlowDirection = FlowDirection.LeftToRight;

            var details = new StackPanel();
            rowGrid.Children.Add(details);
            Grid.SetColumn(details, 1);
            details.Spacing = 7;
            details.VerticalAlignment = VerticalAlignment.Center;

            var title = new TextBlock();
            details.Children.Add(title);
            title.Bind(TextBlock.TextProperty, new Binding("DisplayPersonName"));
            title.Bind(Visual.IsVisibleProperty, new Binding("!IsPlate"));
            title.FontWeight = FontWeight.Bold;
            title.TextTrimming = TextTrimming.CharacterEllipsis;
            // The converter is looked up once by the key IsTechnicalText. If the resource is not
            // an IValueConverter, the as-cast leaves the binding without one.
            var latinBinding = new Binding("DisplayPersonName")
            {
                Converter = this.FindResource("IsTechnicalText") as IValueConverter,
            };
            // The latin class is added or removed as the converted DisplayPersonName value
            // changes.
            title.BindClass("latin", latinBinding, null);

            var plateBadge = new AnalyticsPlateBadge();
            details.Children.Add(plateBadge);
            plateBadge.Bind(Visual.IsVisibleProperty, new Binding("IsPlate"));

            var meta = new StackPanel();
            details.Children.Add(meta);
            meta.Orientation = Orientation.Horizontal;
            meta.Spacing = 8;

            var sourceBox = new Border();
            meta.Children.Add(sourceBox);
            sourceBox.Bind(Border.BackgroundProperty, sourceBox.GetResourceObservable("AnalyticsInset"));
            sourceBox.CornerRadius = new CornerRadius(5);
            sourceBox.Padding = new Thickness(6, 2, 6, 2);

            var sourceText = new TextBlock();
            sourceBox.Child = sourceText;
            sourceText.Bind(TextBlock.TextProperty, new Binding("KindText"));
            sourceText.FontSize = 11;
            sourceText.Bind(TextBlock.ForegroundProperty, sourceText.GetResourceObservable("TextSecondary"));

            var timeText = new TextBlock();
            meta.Children.Add(timeText);
            timeText.Bind(TextBlock.TextProperty, new Binding("ClockLabel"));
            timeText.Classes.Add("label");
            timeText.VerticalAlignment = VerticalAlignment.Center;
            // The label shows ClockLabel, while hovering shows the fuller TimeLabel in a tooltip.
            timeText.Bind(ToolTip.TipProperty, new Binding("TimeLabel"));

            var enrollButton = new Button();
            rowGrid.Children.Add(enrollButton);
            Grid.SetColumn(enrollButton, 2);
            enrollButton.Classes.Add("icon");
            enrollButton.Classes.Add("small");
            enrollButton.Classes.Add("subtle");
            enrollButton.Classes.Add("a-enroll");
            enrollButton.Bind(Button.CommandProperty, new Binding("EnrollCommand"));
            // The button runs EnrollCommand and is shown only while CanEnroll is true. When
            // hidden, it leaves its 30-wide column empty.
            enrollButton.Bind(Visual.IsVisibleProperty, new Binding("CanEnroll"));
            // The tooltip and the automation name are fixed strings. The tooltip adds a trailing
            // ellipsis that the accessible name lacks.
            ToolTip.SetTip(enrollButton, "ثبت برای فرد…");
            AutomationProperties.SetName(enrollButton, "ثبت برای فرد");
            enrollButton.VerticalAlignment = VerticalAlignment.Center;

            var enrollIcon = new Symbol();
            enrollButton.Content = enrollIcon;
            enrollIcon.SetValue(Symbol.DataProperty, this.FindResource("IconUserAdd"));
            enrollIcon.Classes.Add("small");
            enrollIcon.Classes.Add("accent");

            // The reveal wrapper, not the inner StackPanel, is the root handed back to the caller.
            return reveal;
        }
    }
}
