/*
 * Builds in code the visual tree for one tamper incident card, with every dynamic value coming
 * from bindings by property name, so each card displays whatever object it inherits as its
 * DataContext. Build returns a bordered two-column grid. The left column holds the reference and
 * offender shots side by side. The right column holds a header, the date and time, a description,
 * three metric bars, the delivery state and the action buttons. Shot and AddMetric are helpers
 * that each create their controls and place them by grid column or row into the grid that Build
 * owns.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

/// <summary>
/// Tamper incidents: a DETAILED evidence page, because a camera-blocking
/// alert that a nurse cannot judge is worse than nothing.
///
/// <para>
/// The view owns NO pipeline, buffers, comparison, or storage — everything
/// arrives pre-decoded from <c>TamperReportViewModel</c>: the reference and
/// offender images, the recorded metrics and their bar widths.
/// </para>
///
/// <para>
/// THE CAMERA-DRIFT CONTROL is this window's single verb beyond closing an
/// incident: a DELIBERATE camera move is the one thing that can make this
/// detector repeatedly wrong, and it is the operator who knows why. Accepting
/// the new angle has the reference image captured afresh.
/// </para>
/// </summary>
public partial class TamperReportView : UserControl
{
    private static partial class EventCardTemplate
    {
        public static Control Build()
        {
            // Root of the card; the bottom margin spaces cards apart when several are stacked.
            var card = new Border
            {
                Classes = { "t-event" },
                Margin = new Thickness(0, 0, 0, 12),
            };
            // The "open" style class stays on the card only while the bound IsOpen value is true.
            // The same binding also hides the action buttons further down.
            card.BindClass("open", new Binding("IsOpen"), null);

            // Star sizing divides the width left after the 16 spacing in a 1.5 to 1 ratio. For
            // example, 500 available minus 16 leaves 484, giving about 290 for the shots and 194
            // for the details.
            var layout = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("1.5*,*"),
                ColumnSpacing = 16,
                RowSpacing = 12,
            };
            Adapt.SetCollapse(layout, "compact:1");
            card.Child = layout;

            // No column is set here, so this grid sits in column 0 of the layout. Its two equal
            // columns put the reference image on the left and the offender image on the right.
            var shots = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,*"),
                ColumnSpacing = 8,
            };
            shots.Children.Add(Shot(0, "ReferenceImage", "ReferenceCaption", 0xBF06101Cu));
            // The offender shot is captioned with the same TimeText that appears in the details
            // line, and it gets its own caption colour constant.
            shots.Children.Add(Shot(1, "OffenderImage", "TimeText", 0xE6DC3B44u));
            layout.Children.Add(shots);

            var details = new StackPanel { Spacing = 8 };
            // Column 1 is the narrower star column, to the right of the shots.
            Grid.SetColumn(details, 1);
            layout.Children.Add(details);

            var header = new WrapPanel
            {
                Orientation = Orientation.Horizontal,
                ItemSpacing = 8,
                LineSpacing = 4,
            };
            // Stroke is bound to SeverityBrush, the same brush the status pill's text uses, so the
            // icon and the status always share a colour.
            var alertIcon = new Symbol
            {
                [!Symbol.StrokeProperty] = new Binding("SeverityBrush"),
                Width = 20,
                Height = 20,
                VerticalAlignment = VerticalAlignment.Center,
            };
            // The geometry comes from a resource observable rather than a one-off lookup, so the
            // icon updates if the "IconLensAlert" resource changes later.
            alertIcon.Bind(Symbol.DataProperty, alertIcon.GetResourceObservable("IconLensAlert"));
            header.Children.Add(alertIcon);
            header.Children.Add(new TextBlock
            {
                [!TextBlock.TextProperty] = new Binding("Title"),
                FontSize = 15,
                FontWeight = FontWeight.Bold,
                VerticalAlignment = VerticalAlignment.Center,
            });
            header.Children.Add(new Border
            {
                Classes = { "t-pill" },
                [!Border.BackgroundProperty] = new Binding("StatusBackground"),
                Child = new TextBlock
                {
                    [!TextBlock.TextProperty] = new Binding("StatusText"),
                    [!TextBlock.ForegroundProperty] = new Binding("SeverityBrush"),
                },
            });
            details.Children.Add(header);

            // Date and time share one wrapping TextBlock as three Runs with a fixed separator, so
            // they wrap as a single line of text.
            details.Children.Add(new TextBlock
            {
                Classes = { "t-label" },
                TextWrapping = TextWrapping.Wrap,
                Inlines = new InlineCollection
                {
                    new Run { [!Run.TextProperty] = new Binding("DateText") },
                    new Run { Text = " · " },
                    new Run { [!Run.TextProperty] = new Binding("TimeText") },
                },
            });

            details.Children.Add(new TextBlock
            {
                [!TextBlock.TextProperty] = new Binding("Description"),
                FontSize = 12.5,
                TextWrapping = TextWrapping.Wrap,
            });

            // Column roles: the label column is Auto with a 110 minimum so the three labels line
            // up, the bar column is Auto around its fixed 150 track, and the star column takes
            // what is left for the value text.
            var metrics = new Grid
            {
                RowDefinitions = new RowDefinitions("Auto,Auto,Auto"),
                ColumnSpacing = 8,
                RowSpacing = 6,
            };
            metrics.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto, MinWidth = 110 });
            metrics.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            metrics.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Rows 0 to 2 are detail, similarity and brightness in that order. Each row pairs a
            // bar-width property with a text property.
            AddMetric(metrics, 0, "جزئیات تصویر", "DetailBarWidth", 0xFF1FB8D3u, "DetailText");
            AddMetric(metrics, 1, "شباهت به مرجع", "SimilarityBarWidth", 0xFF9D8CFFu, "SimilarityText");
            AddMetric(metrics, 2, "روشنایی", "BrightnessBarWidth", 0xFFE9AE3Fu, "BrightnessText");
            details.Children.Add(metrics);

            // Static explanatory note placed under the metrics; it has no binding.
            details.Children.Add(new TextBlock
            {
                Text = "درصدها نسبت به تصویر مرجع است (۱۰۰٪ یعنی مثل قبل).",
                Classes = { "t-label" },
                FontSize = 11,
                TextWrapping = TextWrapping.Wrap,
            });

            var delivery = new WrapPanel
            {
                Orientation = Orientation.Horizontal,
                ItemSpacing = 12,
            };
            // The whole icon-and-label pair is shown only while WasNotified is true; the label
            // itself is fixed text.
            var sent = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 5,
                [!Visual.IsVisibleProperty] = new Binding("WasNotified"),
            };
            // The stroke uses the same ARGB constant as the detail bar.
            var messageIcon = new Symbol
            {
                Stroke = new ImmutableSolidColorBrush(0xFF1FB8D3u),
                Width = 15,
                Height = 15,
            };
            messageIcon.Bind(Symbol.DataProperty, messageIcon.GetResourceObservable("IconMessage"));
            sent.Children.Add(messageIcon);
            sent.Children.Add(new TextBlock
            {
                Text = "به ویسپا فرستاده شد",
                Classes = { "t-label" },
            });
            delivery.Children.Add(sent);
            // The resolution text is shown only while IsResolved is true. This is independent of
            // the sent indicator, so both can appear together.
            delivery.Children.Add(new TextBlock
            {
                [!TextBlock.TextProperty] = new Binding("ResolvedText"),
                Classes = { "t-label" },
                [!Visual.IsVisibleProperty] = new Binding("IsResolved"),
            });
            details.Children.Add(delivery);

            // Bound to IsOpen, so closed incidents show no buttons at all.
            var actions = new WrapPanel
            {
                Orientation = Orientation.Horizontal,
                ItemSpacing = 8,
                LineSpacing = 6,
                [!Visual.IsVisibleProperty] = new Binding("IsOpen"),
            };
            // Whether the button is enabled follows the bound command's CanExecute, as usual for
            // Avalonia buttons.
            actions.Children.Add(new Button
            {
                Classes = { "primary", "compact" },
                Content = "بستن رخداد",
                [!Button.CommandProperty] = new Binding("ResolveCommand"),
            });
            var acceptDrift = new Button
            {
                Classes = { "compact" },
                Content = "زاویهٔ جدید درست است",
                [!Button.CommandProperty] = new Binding("AcceptDriftCommand"),
            };
            // U+200C is a zero-width non-joiner. It keeps the parts of a word visually separate
            // without inserting a space.
            ToolTip.SetTip(acceptDrift, "دوربین عمداً جابه\u200Cجا شده؛ تصویر مرجع تازه گرفته می\u200Cشود");
            actions.Children.Add(acceptDrift);
            details.Children.Add(actions);

            // The caller is responsible for supplying the DataContext that all the bindings above
            // resolve against.
            return card;
        }

        private static Border Shot(int column, string imagePath, string captionPath, uint captionColor)
        {
            // A Panel stacks all three children in the same area, so later children draw over
            // earlier ones.
            var frame = new Panel();
            // The empty 160x90 Border, scaled uniformly by the Viewbox, gives the frame a 16:9
            // shape that follows the column width. For example, a width of 240 gives a height of
            // 135.
            frame.Children.Add(new Viewbox
            {
                Stretch = Stretch.Uniform,
                Child = new Border { Width = 160, Height = 90 },
            });
            // UniformToFill covers the whole frame and crops the overflow instead of letterboxing
            // the picture.
            frame.Children.Add(new Image
            {
                [!Image.SourceProperty] = new Binding(imagePath),
                Stretch = Stretch.UniformToFill,
            });
            // Added last so the caption draws on top of the image.
            frame.Children.Add(new Border
            {
                Classes = { "t-cap" },
                Background = new ImmutableSolidColorBrush(captionColor),
                Child = new TextBlock { [!TextBlock.TextProperty] = new Binding(captionPath) },
            });

            var shot = new Border
            {
                Classes = { "t-shot" },
                Child = frame,
            };
            // The column index comes from the caller: 0 for the reference shot and 1 for the
            // offender shot.
            Grid.SetColumn(shot, column);
            return shot;
        }

        /// <summary>
        /// Adds three controls to the given row: the label in column 0, the bar in column 1 and the
        /// value text in column 2.
        /// </summary>
        private static void AddMetric(Grid grid, int row, string label, string barWidthPath, uint barColor, string valuePath)
        {
            var name = new TextBlock
            {
                Text = label,
                Classes = { "t-label" },
            };
            Grid.SetRow(name, row);
            grid.Children.Add(name);

            // The track is a fixed 150 wide and its left-aligned fill takes its width straight
            // from the bound value in pixels. A bound 75 therefore fills half the track.
            var track = new Border
            {
                Classes = { "t-track" },
                Width = 150,
                Child = new Border
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    CornerRadius = new CornerRadius(3),
                    [!Layoutable.WidthProperty] = new Binding(barWidthPath),
                    Background = new ImmutableSolidColorBrush(barColor),
                },
            };
            Grid.SetRow(track, row);
            Grid.SetColumn(track, 1);
            grid.Children.Add(track);

            var value = new TextBlock
            {
                [!TextBlock.TextProperty] = new Binding(valuePath),
                Classes = { "t-label" },
            };
            Grid.SetRow(value, row);
            Grid.SetColumn(value, 2);
            grid.Children.Add(value);
        }
    }
}
