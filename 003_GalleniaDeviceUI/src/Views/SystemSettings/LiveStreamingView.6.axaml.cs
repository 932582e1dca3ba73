/*
 * Builds one selectable camera tile as a Button whose state and content all bind to its data
 * context: IsSelected, SelectCommand, DisplayName, HasPreview, Preview, SelectionNumber, Subtitle
 * and Address. The button holds a vertical stack with two parts. The top is a 101-high preview
 * area, with a numbered badge laid over the video frame. The bottom is a text block with the name,
 * a subtitle and the address. Brushes are looked up as live resource observables, while the camera
 * icon is resolved once through the passed service provider.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings
{
    public partial class LiveStreamingView : UserControl
    {
        private partial class XamlClosure_43
        {
            /// <summary>
            /// The bindings name no source, so they resolve against whatever DataContext the
            /// returned button receives; serviceProvider is used only for the IconCamera static
            /// resource lookup.
            /// </summary>
            public static object Build_14(IServiceProvider serviceProvider)
            {
                var button = new Button();
                button.Classes.Add("ls-pick");
                button.Classes.Add("ls-camera");
                // The "selected" style class is added while IsSelected is true and removed when it
                // turns false.
                button.BindClass("selected", new Binding("IsSelected"), null);
                button.Bind(Button.CommandProperty, new Binding("SelectCommand"));
                button.Bind(AutomationProperties.NameProperty, new Binding("DisplayName"));

                var content = new StackPanel();
                button.Content = content;

                // A Panel stacks its children in the same space, so the badge, added after the
                // video frame, is drawn on top of it.
                var preview = new Panel();
                content.Children.Add(preview);
                preview.Height = 101d;

                var videoFrame = new Border();
                preview.Children.Add(videoFrame);
                // Only the top corners are rounded so the frame meets the text area below
                // squarely; ClipToBounds makes the preview image follow those rounded corners.
                videoFrame.CornerRadius = new CornerRadius(12d, 12d, 0d, 0d);
                videoFrame.ClipToBounds = true;
                // GetResourceObservable re-applies the brush whenever the resource lookup result
                // changes, unlike the one-time static lookup used for the icon.
                videoFrame.Bind(Border.BackgroundProperty, videoFrame.GetResourceObservable("VideoBlack"));
                videoFrame.Margin = new Thickness(1d, 1d, 1d, 0d);

                var videoContent = new Panel();
                videoFrame.Child = videoContent;

                // The placeholder and the image bind visibility to HasPreview and its negation
                // ("!"), so only one of them shows at a time.
                var placeholder = new Symbol();
                videoContent.Children.Add(placeholder);
                placeholder.SetValue(Symbol.DataProperty, new StaticResourceExtension("IconCamera").ProvideValue(serviceProvider));
                placeholder.Classes.Add("large");
                placeholder.Opacity = 0.35d;
                placeholder.HorizontalAlignment = HorizontalAlignment.Center;
                placeholder.VerticalAlignment = VerticalAlignment.Center;
                placeholder.Bind(Visual.IsVisibleProperty, new Binding("!HasPreview"));

                var previewImage = new Image();
                videoContent.Children.Add(previewImage);
                previewImage.Bind(Image.SourceProperty, new Binding("Preview"));
                // UniformToFill fills the frame and crops any overflow rather than leaving bars.
                previewImage.Stretch = Stretch.UniformToFill;
                previewImage.Bind(Visual.IsVisibleProperty, new Binding("HasPreview"));

                var badge = new Border();
                preview.Children.Add(badge);
                badge.Width = 28d;
                badge.Height = 28d;
                // A radius of 14 on a 28 by 28 box makes the badge a full circle.
                badge.CornerRadius = new CornerRadius(14d, 14d, 14d, 14d);
                badge.Bind(Border.BackgroundProperty, badge.GetResourceObservable("GalleniaTealBrush"));
                badge.Margin = new Thickness(8d, 8d, 8d, 8d);
                badge.HorizontalAlignment = HorizontalAlignment.Right;
                badge.VerticalAlignment = VerticalAlignment.Top;
                badge.Bind(Visual.IsVisibleProperty, new Binding("IsSelected"));
                // Shadow: x offset 0, y offset 2, blur 8, spread 0, black with alpha 0x66.
                badge.BoxShadow = BoxShadows.Parse("0 2 8 0 #66000000");

                var badgeText = new TextBlock();
                badge.Child = badgeText;
                badgeText.Bind(TextBlock.TextProperty, new Binding("SelectionNumber"));
                badgeText.Bind(TextBlock.ForegroundProperty, badgeText.GetResourceObservable("OnAccent"));
                badgeText.FontWeight = FontWeight.Bold;
                badgeText.HorizontalAlignment = HorizontalAlignment.Center;
                badgeText.VerticalAlignment = VerticalAlignment.Center;

                var details = new StackPanel();
                content.Children.Add(details);
                details.Margin = new Thickness(12d, 8d, 12d, 10d);
                details.Spacing = 2d;

                var title = new TextBlock();
                details.Children.Add(title);
                title.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
                title.FontWeight = FontWeight.SemiBold;
                title.TextTrimming = TextTrimming.CharacterEllipsis;

                var infoRow = new Grid();
                details.Children.Add(infoRow);
                // The Auto column takes the subtitle's natural width and the star column gets what
                // remains, so a long address is trimmed with an ellipsis while the subtitle keeps
                // its full width.
                infoRow.ColumnDefinitions = new ColumnDefinitions
                {
                    new ColumnDefinition(new GridLength(0d, GridUnitType.Auto)),
                    new ColumnDefinition(new GridLength(1d, GridUnitType.Star))
                };
                infoRow.ColumnSpacing = 8d;

                var subtitle = new TextBlock();
                infoRow.Children.Add(subtitle);
                subtitle.Bind(TextBlock.TextProperty, new Binding("Subtitle"));
                subtitle.Classes.Add("muted");
                subtitle.FontSize = 11d;

                var address = new TextBlock();
                infoRow.Children.Add(address);
                Grid.SetColumn(address, 1);
                address.Bind(TextBlock.TextProperty, new Binding("Address"));
                address.Classes.Add("latin");
                address.Classes.Add("muted");
                address.FontSize = 11d;
                address.TextTrimming = TextTrimming.CharacterEllipsis;
                address.HorizontalAlignment = HorizontalAlignment.Right;

                // The button is the root of this tile's element tree.
                return button;
            }
        }
    }
}
