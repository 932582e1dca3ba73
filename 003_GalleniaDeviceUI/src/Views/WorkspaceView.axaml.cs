/*
 * Builds the visual tree for one cell of a video wall in code rather than markup. The cell reads
 * everything from its DataContext, one tile item exposing Channel, playback state, StatusBrush,
 * Title, ShowPlaceholder, IsLoading and ClearCommand. The one exception is the swap button, which
 * reaches past the tile to the view's own DataContext through the element named Root. Brushes come
 * from DynamicResource lookups, so they follow theme changes after the cell is built. The method
 * has to run on an instance that already has its name scope, because it reads that scope when it
 * is called.
 */
using System;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views;

public partial class WorkspaceView : UserControl
{
    /// <summary>
    /// Returns a fresh Border per call, so every tile gets its own controls and its own decoded
    /// logo bitmap. Inside, a Panel stacks its children in order, each later child drawn on top:
    /// the video surface, the centred placeholder, the top-left chip with the swap and clear
    /// buttons, and a bottom progress bar. The close icon is fetched with FindResource once, at
    /// build time, so unlike the DynamicResource brushes it does not update if the resource changes
    /// later.
    /// </summary>
    private Control BuildTileCell()
    {
        // Only the top edge has thickness, 3 units, so the status colour shows as a stripe above
        // the video. The 1-unit margin on every side leaves a 2-unit gap between neighbouring
        // cells. ClipToBounds keeps the video and the overlays from drawing outside the cell.
        return new Border
        {
            Classes = { "sync-cell" },
            [!Border.BackgroundProperty] = new DynamicResourceExtension("VideoBlack"),
            [!Border.BorderBrushProperty] = new Binding("StatusBrush"),
            BorderThickness = new Thickness(0.0d, 3.0d, 0.0d, 0.0d),
            Margin = new Thickness(1.0d, 1.0d, 1.0d, 1.0d),
            ClipToBounds = true,
            Child = new Panel
            {
                Children =
                {
                    new VideoTile
                    {
                        // Each of the seven playback inputs is bound by name to the tile item, so
                        // the item's property changes alone drive what this VideoTile shows. No
                        // values are pushed from this method. Being the first Panel child, the
                        // tile sits beneath the placeholder, chip and progress bar.
                        [!VideoTile.ChannelProperty] = new Binding("Channel"),
                        [!VideoTile.PlaybackFileProperty] = new Binding("PlaybackFile"),
                        [!VideoTile.PlaybackOffsetProperty] = new Binding("PlaybackOffset"),
                        [!VideoTile.PlaybackSpeedProperty] = new Binding("PlaybackSpeed"),
                        [!VideoTile.PlaybackReverseProperty] = new Binding("PlaybackReverse"),
                        [!VideoTile.OriginalAspectProperty] = new Binding("OriginalAspect"),
                        [!VideoTile.PlaybackPlayingProperty] = new Binding("PlaybackPlaying")
                    },
                    new Viewbox
                    {
                        Stretch = Stretch.Uniform,
                        StretchDirection = StretchDirection.DownOnly,
                        Margin = new Thickness(8.0d, 8.0d, 8.0d, 8.0d),
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        [!Visual.IsVisibleProperty] = new Binding("ShowPlaceholder"),
                        Child = new StackPanel
                        {
                            Spacing = 6.0d,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            Children =
                            {
                                new Image
                                {
                                    // The asset is opened and decoded into a new Bitmap on every
                                    // call, so a wall of N cells holds N copies of the logo. The
                                    // Viewbox around this stack uses DownOnly, which shrinks the
                                    // logo and captions inside small cells but never enlarges them
                                    // past their natural size. The Viewbox is shown only while
                                    // ShowPlaceholder is true.
                                    Source = new Bitmap(AssetLoader.Open(new Uri("avares://gallenia-ui/Assets/logo-icon.png"))),
                                    Width = 64.0d,
                                    Height = 64.0d,
                                    HorizontalAlignment = HorizontalAlignment.Center,
                                    Opacity = 0.9d
                                },
                                new TextBlock
                                {
                                    Text = @"پاتیکا",
                                    FontSize = 28.0d,
                                    FontWeight = FontWeight.Bold,
                                    HorizontalAlignment = HorizontalAlignment.Center,
                                    [!TextBlock.ForegroundProperty] = new DynamicResourceExtension("VideoWhite"),
                                    Opacity = 0.9d
                                },
                                new Border
                                {
                                    Classes =
                                    {
                                        @"video-chip", @"muted"
                                    },
                                    HorizontalAlignment = HorizontalAlignment.Center,
                                    Child = new TextBlock
                                    {
                                        Text = @"در این زمان ضبطی نیست",
                                        Classes =
                                        {
                                            @"muted"
                                        },
                                        FontSize = 12.0d
                                    }
                                }
                            }
                        }
                    },
                    new Border
                    {
                        VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Margin = new Thickness(6.0d, 6.0d, 6.0d, 6.0d),
                        Classes =
                        {
                            @"video-chip"
                        },
                        MaxWidth = 260.0d,
                        Child = new StackPanel
                        {
                            Orientation = Orientation.Horizontal,
                            Spacing = 4.0d,
                            Children =
                            {
                                new Button
                                {
                                    // The command binding resolves ElementName Root in the name
                                    // scope captured here from this view. If the view has no scope
                                    // yet, or has no element named Root, the button gets no
                                    // command. CommandParameter is an empty Binding, so it passes
                                    // the tile item itself, which lets one view-level
                                    // SwapTileCommand know which tile was clicked. Width is NaN
                                    // and the minimums are zero, so the button sizes to its dot
                                    // and title. The clear button beside it binds ClearCommand on
                                    // the tile item directly.
                                    Classes =
                                    {
                                        @"icon", @"small", @"subtle", @"video-tool"
                                    },
                                    [!Button.CommandProperty] = new Binding("DataContext.SwapTileCommand")
                                    {
                                        ElementName = "Root",
                                        NameScope = new WeakReference<INameScope?>(NameScope.GetNameScope(this))
                                    },
                                    [!Button.CommandParameterProperty] = new Binding(),
                                    [!TemplatedControl.ForegroundProperty] = new DynamicResourceExtension("VideoWhite"),
                                    Width = double.NaN,
                                    MinWidth = 0.0d,
                                    Height = 24.0d,
                                    MinHeight = 0.0d,
                                    Padding = new Thickness(6.0d, 2.0d, 6.0d, 2.0d),
                                    [ToolTip.TipProperty] = @"تعویض دوربین این کاشی",
                                    [AutomationProperties.NameProperty] = @"تعویض دوربین این کاشی",
                                    Content = new StackPanel
                                    {
                                        Orientation = Orientation.Horizontal,
                                        Spacing = 6.0d,
                                        Children =
                                        {
                                            new Ellipse
                                            {
                                                // The dot uses the same StatusBrush as the top
                                                // stripe, so both always show the same state. The
                                                // title is trimmed with an ellipsis at 190 units.
                                                // Together with the 9-unit dot, the 6-unit spacing
                                                // and the button padding, that keeps the swap button
                                                // inside the chip's 260-unit MaxWidth with room left
                                                // for the 22-unit clear button. For example, 9 + 6 +
                                                // 190 + 12 of padding is 217, and 4 of spacing plus
                                                // 22 brings the row to 243.
                                                Width = 9.0d,
                                                Height = 9.0d,
                                                [!Shape.FillProperty] = new Binding("StatusBrush"),
                                                VerticalAlignment = VerticalAlignment.Center
                                            },
                                            new TextBlock
                                            {
                                                [!TextBlock.TextProperty] = new Binding("Title"),
                                                FontSize = 12.0d,
                                                VerticalAlignment = VerticalAlignment.Center,
                                                TextTrimming = TextTrimming.CharacterEllipsis,
                                                MaxWidth = 190.0d
                                            }
                                        }
                                    }
                                },
                                new Button
                                {
                                    Classes =
                                    {
                                        @"icon", @"small", @"subtle", @"video-tool"
                                    },
                                    [!Button.CommandProperty] = new Binding("ClearCommand"),
                                    [!TemplatedControl.ForegroundProperty] = new DynamicResourceExtension("VideoWhite"),
                                    [ToolTip.TipProperty] = @"خالی کردن این کاشی",
                                    [AutomationProperties.NameProperty] = @"خالی کردن این کاشی",
                                    Padding = new Thickness(2.0d, 2.0d, 2.0d, 2.0d),
                                    Width = 22.0d,
                                    Height = 22.0d,
                                    MinWidth = 0.0d,
                                    MinHeight = 0.0d,
                                    Content = new Symbol
                                    {
                                        [Symbol.DataProperty] = this.FindResource("IconClose"),
                                        Classes =
                                        {
                                            @"small"
                                        }
                                    }
                                }
                            }
                        }
                    },
                    new ProgressBar
                    {
                        IsIndeterminate = true,
                        Width = 64.0d,
                        VerticalAlignment = VerticalAlignment.Bottom,
                        Margin = new Thickness(0.0d, 0.0d, 0.0d, 8.0d),
                        [!Visual.IsVisibleProperty] = new Binding("IsLoading")
                    }
                }
            }
        };
    }
}
