/*
 * Builds one camera tile for the alarms view in code and returns its root Border, a StackPanel
 * holding a pick button with a layered preview, a metadata line and a zone button. Every changing
 * part binds by name to the tile's DataContext (IsChosen, IsOff, HasFrame, Name, Badge, Meta,
 * ZoneText, the two commands and others), so the caller must supply a data context carrying those
 * properties. Resources arrive two ways: live resource observables that follow the element's own
 * lookup, and one-time reads through FindStaticResource against the current Application.
 */
#pragma warning disable CS0108

using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views
{
    partial class AlarmsView : UserControl
    {
        private partial class XamlClosure_7
        {
            /// <summary>
            /// The serviceProvider argument is not read; each call builds a fresh, independent
            /// control tree.
            /// </summary>
            public static object Build_15(IServiceProvider serviceProvider)
            {
                Border tile = new Border();
                tile.Classes.Add("cam-tile");
                // BindClass adds or removes the style class as the bound value changes, so
                // selected and off appearance comes from styles matching cam-tile together with
                // chosen or off, not from values set here.
                tile.BindClass("chosen", new Binding("IsChosen"), null);
                tile.BindClass("off", new Binding("IsOff"), null);
                tile.Width = 196.0;
                // Only right and bottom margins are set, so adjacent tiles get a 10-unit gap
                // without extra space on their top or left edges.
                tile.Margin = new Thickness(0.0, 0.0, 10.0, 10.0);

                StackPanel stack = new StackPanel();
                tile.Child = stack;

                Button pick = new Button();
                stack.Children.Add(pick);
                pick.Classes.Add("cam-pick");
                pick.Bind(Button.CommandProperty, new Binding("PickCommand"));
                // Name is bound here as the button's accessible name and again below as the
                // visible caption text.
                pick.Bind(AutomationProperties.NameProperty, new Binding("Name"));
                pick.Bind(ToolTip.TipProperty, new Binding("ToolTipText"));

                // Panel children overlap in the order added: the inset sits at the back, then the
                // off icon or frame, the caption, the check and finally the off chip on top.
                Panel preview = new Panel();
                pick.Content = preview;
                preview.Height = 110.0;

                Border inset = new Border();
                preview.Children.Add(inset);
                // GetResourceObservable resolves the key from this element's place in the tree and
                // keeps updating, so a resource change repaints the inset; FindStaticResource, by
                // contrast, reads its value once.
                inset.Bind(Border.BackgroundProperty, inset.GetResourceObservable("AnalyticsInset"));

                Symbol offIcon = new Symbol();
                preview.Children.Add(offIcon);
                offIcon.SetValue(Symbol.DataProperty, FindStaticResource("IconCameraOff"));
                offIcon.HorizontalAlignment = HorizontalAlignment.Center;
                offIcon.VerticalAlignment = VerticalAlignment.Center;
                // The leading "!" negates HasFrame, so the off icon and the frame image are never
                // visible together.
                offIcon.Bind(Visual.IsVisibleProperty, new Binding("!HasFrame"));

                Image frame = new Image();
                preview.Children.Add(frame);
                frame.Bind(Image.SourceProperty, new Binding("Frame"));
                frame.Stretch = Stretch.UniformToFill;
                // Forcing LeftToRight keeps the picture from being mirrored if an ancestor lays
                // out right-to-left.
                frame.FlowDirection = FlowDirection.LeftToRight;
                frame.Bind(Visual.IsVisibleProperty, new Binding("HasFrame"));

                Border caption = new Border();
                preview.Children.Add(caption);
                caption.VerticalAlignment = VerticalAlignment.Bottom;
                // The taller top padding gives the gradient room to fade in above the caption
                // text.
                caption.Padding = new Thickness(9.0, 18.0, 9.0, 7.0);
                // Relative points (0,0) to (0,1) make the gradient vertical, so the first stop is
                // at the caption's top and the second at its bottom.
                LinearGradientBrush shade = new LinearGradientBrush
                {
                    StartPoint = new RelativePoint(0.0, 0.0, RelativeUnit.Relative),
                    EndPoint = new RelativePoint(0.0, 1.0, RelativeUnit.Relative)
                };
                shade.GradientStops.Add(new GradientStop { Color = Color.FromUInt32(0x00000000u), Offset = 0.0 });
                shade.GradientStops.Add(new GradientStop { Color = Color.FromUInt32(0xC8000000u), Offset = 1.0 });
                caption.Background = shade;

                Grid captionGrid = new Grid();
                caption.Child = captionGrid;
                // "*,Auto" gives the badge its natural width and the name whatever remains; with
                // CharacterEllipsis a long name is trimmed instead of pushing the badge out.
                captionGrid.ColumnDefinitions = new ColumnDefinitions("*,Auto");
                captionGrid.ColumnSpacing = 6.0;

                TextBlock name = new TextBlock();
                captionGrid.Children.Add(name);
                name.Bind(TextBlock.TextProperty, new Binding("Name"));
                name.Foreground = new ImmutableSolidColorBrush(0xFFFFFFFFu);
                name.FontWeight = FontWeight.SemiBold;
                name.FontSize = 13.0;
                name.TextTrimming = TextTrimming.CharacterEllipsis;
                name.VerticalAlignment = VerticalAlignment.Center;

                Border badge = new Border();
                captionGrid.Children.Add(badge);
                Grid.SetColumn(badge, 1);
                badge.CornerRadius = new CornerRadius(6.0);
                badge.Padding = new Thickness(6.0, 1.0, 6.0, 1.0);
                badge.Background = new ImmutableSolidColorBrush(0x59FFFFFFu);
                badge.VerticalAlignment = VerticalAlignment.Center;

                TextBlock badgeText = new TextBlock();
                badge.Child = badgeText;
                badgeText.Bind(TextBlock.TextProperty, new Binding("Badge"));
                badgeText.Foreground = new ImmutableSolidColorBrush(0xFFFFFFFFu);
                badgeText.FontSize = 11.5;
                badgeText.FontWeight = FontWeight.Bold;

                // The check border is always present and styled by tile-check; only the mark
                // inside depends on IsChosen.
                Border check = new Border();
                preview.Children.Add(check);
                check.Classes.Add("tile-check");
                check.HorizontalAlignment = HorizontalAlignment.Left;
                check.VerticalAlignment = VerticalAlignment.Top;
                check.Margin = new Thickness(8.0);

                Avalonia.Controls.Shapes.Path checkMark = new Avalonia.Controls.Shapes.Path();
                check.Child = checkMark;
                checkMark.Data = Geometry.Parse("M4.5 10 L8.3 13.8 L15.5 6.5");
                checkMark.StrokeThickness = 2.4;
                checkMark.StrokeLineCap = PenLineCap.Round;
                checkMark.StrokeJoin = PenLineJoin.Round;
                checkMark.Stroke = new ImmutableSolidColorBrush(0xFFFFFFFFu);
                checkMark.HorizontalAlignment = HorizontalAlignment.Center;
                checkMark.VerticalAlignment = VerticalAlignment.Center;
                checkMark.Bind(Visual.IsVisibleProperty, new Binding("IsChosen"));

                Border offChip = new Border();
                preview.Children.Add(offChip);
                offChip.Classes.Add("chip");
                offChip.HorizontalAlignment = HorizontalAlignment.Right;
                offChip.VerticalAlignment = VerticalAlignment.Top;
                offChip.Margin = new Thickness(8.0);
                // The chip shows only while IsOff is true; its text is a fixed literal, not bound.
                offChip.Bind(Visual.IsVisibleProperty, new Binding("IsOff"));

                TextBlock offText = new TextBlock();
                offChip.Child = offText;
                offText.Text = "خاموش";

                TextBlock meta = new TextBlock();
                stack.Children.Add(meta);
                meta.Bind(TextBlock.TextProperty, new Binding("Meta"));
                // When HasMeta is false the line is hidden and takes no space, so the stack
                // shrinks to the preview and zone button.
                meta.Bind(Visual.IsVisibleProperty, new Binding("HasMeta"));
                meta.Classes.Add("latin");
                meta.Classes.Add("muted");
                meta.FontSize = 12.0;
                meta.Margin = new Thickness(10.0, 7.0, 10.0, 7.0);
                meta.TextTrimming = TextTrimming.CharacterEllipsis;

                Button zone = new Button();
                stack.Children.Add(zone);
                zone.Classes.Add("tile-zone");
                zone.Bind(Button.CommandProperty, new Binding("ToggleZoneCommand"));
                zone.Bind(Visual.IsVisibleProperty, new Binding("CanZone"));
                // The tooltip is a fixed literal, unlike the pick button's bound ToolTipText.
                ToolTip.SetTip(zone, "کشیدن ناحیه");

                Grid zoneGrid = new Grid();
                zone.Content = zoneGrid;
                // Three columns: the icon at natural size, the bound zone text taking the
                // remaining width, and the fixed label at natural size.
                zoneGrid.ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto");
                zoneGrid.ColumnSpacing = 6.0;

                Symbol zoneIcon = new Symbol();
                zoneGrid.Children.Add(zoneIcon);
                zoneIcon.SetValue(Symbol.DataProperty, FindStaticResource("IconGrid"));
                zoneIcon.Width = 14.0;
                zoneIcon.Height = 14.0;
                zoneIcon.VerticalAlignment = VerticalAlignment.Center;

                TextBlock zoneText = new TextBlock();
                zoneGrid.Children.Add(zoneText);
                Grid.SetColumn(zoneText, 1);
                zoneText.Bind(TextBlock.TextProperty, new Binding("ZoneText"));
                zoneText.FontSize = 12.0;
                zoneText.VerticalAlignment = VerticalAlignment.Center;
                // The zoned class tracks IsZoned, letting styles mark a zoned camera's text.
                zoneText.BindClass("zoned", new Binding("IsZoned"), null);

                TextBlock zoneLabel = new TextBlock();
                zoneGrid.Children.Add(zoneLabel);
                Grid.SetColumn(zoneLabel, 2);
                zoneLabel.Text = "ناحیه";
                zoneLabel.FontSize = 12.0;
                // Like the inset, the label brush follows resource changes through an observable
                // rather than a one-time read.
                zoneLabel.Bind(TextBlock.ForegroundProperty, zoneLabel.GetResourceObservable("GalleniaTealBrush"));
                zoneLabel.VerticalAlignment = VerticalAlignment.Center;

                return tile;
            }

            /// <summary>
            /// Returns null when no Application is running, because of the null-conditional;
            /// otherwise the value is read once, and later changes to that resource do not reach
            /// the Symbol that received it.
            /// </summary>
            private static object? FindStaticResource(string key)
            {
                return Application.Current?.FindResource(key);
            }
        }
    }
}
