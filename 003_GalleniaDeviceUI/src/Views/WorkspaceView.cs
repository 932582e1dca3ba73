/*
 * Builds, in code, the item templates and small icon elements that WorkspaceView uses for camera
 * stream metrics and synced playback streams, plus fresh converter instances. Each template
 * ignores its data argument and only sets up bindings by property name, so values come from the
 * DataContext that the hosting ItemsControl or ContentControl gives each generated control. The
 * camera template nests the stream-metric template, so each camera card lists its streams as rows.
 * Icons come from CreateSmallSymbol, which looks up its geometry through the resource system
 * rather than by direct reference.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Converters;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views
{
    public partial class WorkspaceView : UserControl
    {
        /// <summary>
        /// Each factory call returns a new converter instance typed as object, so every caller gets
        /// its own converter.
        /// </summary>
        private static object CreateIsTechnicalTextConverter() => new IsTechnicalTextConverter();

        private static object CreatePersianAwareDisplayTextConverter() => new PersianAwareDisplayTextConverter();

        private static object CreatePresentationConverter() => new PresentationConverter();

        private static object CreateLayoutSelectedConverter() => new LayoutSelectedConverter();

        private static IDataTemplate CreateCameraStreamMetricsTemplate()
        {
            // FuncDataTemplate<CameraStreamMetrics> matches only items of that type and builds a
            // new control tree for each item.
            return new FuncDataTemplate<CameraStreamMetrics>((_, _) =>
            {
                var cameraIcon = CreateSmallSymbol("IconCamera");
                // A dynamic resource binding, so the stroke follows the brush whenever the
                // resource is replaced, for example on a theme change.
                cameraIcon[!Symbol.StrokeProperty] = new DynamicResourceExtension("GalleniaTealBrush");

                var header = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 7d,
                    Children =
                    {
                        cameraIcon,
                        new TextBlock
                        {
                            [!TextBlock.TextProperty] = new Binding("CameraName"),
                            FontWeight = FontWeight.SemiBold,
                            FontSize = 13d,
                            TextTrimming = TextTrimming.CharacterEllipsis
                        }
                    }
                };

                // The nested ItemsControl binds to Streams on the same camera and renders each
                // entry with the stream-metric row template.
                var streams = new ItemsControl
                {
                    [!ItemsControl.ItemsSourceProperty] = new Binding("Streams"),
                    ItemTemplate = CreateStreamMetricTemplate()
                };

                return new Border
                {
                    Classes = { "glass-row" },
                    Padding = new Thickness(10d, 10d, 10d, 10d),
                    Child = new StackPanel
                    {
                        Spacing = 6d,
                        Children = { header, streams }
                    }
                };
            });
        }

        private static IDataTemplate CreateStreamMetricTemplate()
        {
            return new FuncDataTemplate<StreamMetric>((_, _) =>
            {
                // Three star columns share the width left after the Auto codec column and three
                // 5-pixel gaps. For example, at 280 wide with a 40-wide codec: 280 − 40 − 15 =
                // 225, split over 2.8 parts gives about 64 for name and 80 each for resolution and
                // bitrate.
                var grid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions
                    {
                        new ColumnDefinition(new GridLength(0.8d, GridUnitType.Star)),
                        new ColumnDefinition(new GridLength(1d, GridUnitType.Star)),
                        new ColumnDefinition(new GridLength(1d, GridUnitType.Star)),
                        new ColumnDefinition(new GridLength(0d, GridUnitType.Auto))
                    },
                    ColumnSpacing = 5d,
                    Margin = new Thickness(0d, 3d, 0d, 3d)
                };
                Adapt.SetCollapse(grid, "phone:1;narrow:2");

                // Without a column index this name text goes in column 0.
                grid.Children.Add(new TextBlock
                {
                    [!TextBlock.TextProperty] = new Binding("Name"),
                    FontSize = 11d,
                    Classes = { "muted" }
                });

                grid.Children.Add(new StackPanel
                {
                    [Grid.ColumnProperty] = 1,
                    Orientation = Orientation.Horizontal,
                    Spacing = 4d,
                    Children =
                    {
                        CreateSmallSymbol("IconGrid"),
                        new TextBlock
                        {
                            [!TextBlock.TextProperty] = new Binding("Resolution"),
                            FontSize = 11d
                        }
                    }
                });

                grid.Children.Add(new StackPanel
                {
                    [Grid.ColumnProperty] = 2,
                    Orientation = Orientation.Horizontal,
                    Spacing = 4d,
                    Children =
                    {
                        CreateSmallSymbol("IconNetwork"),
                        new TextBlock
                        {
                            [!TextBlock.TextProperty] = new Binding("Bitrate"),
                            FontSize = 11d
                        }
                    }
                });

                // The codec sits in the Auto column, so its width is set by the text and is taken
                // first from the row.
                grid.Children.Add(new TextBlock
                {
                    [Grid.ColumnProperty] = 3,
                    [!TextBlock.TextProperty] = new Binding("Codec"),
                    FontSize = 11d,
                    Classes = { "muted" }
                });

                return grid;
            });
        }

        private static IDataTemplate CreatePlaybackStreamTemplate()
        {
            // Content is built in a separate method so each item gets its own control tree.
            return new FuncDataTemplate<PlaybackStreamViewModel>((_, _) => CreatePlaybackStreamContent());
        }

        // One synced camera: its lane colour, its title and a button that takes it off.
        private static Control CreatePlaybackStreamContent()
        {
            // Command and visibility both bind to the playback stream, and a hidden button takes
            // no space in the horizontal panel.
            var remove = new Button
            {
                Classes = { "icon", "small", "subtle" },
                Content = CreateSmallSymbol("IconClose"),
                [!Button.CommandProperty] = new Binding("RemoveCommand"),
                [!Visual.IsVisibleProperty] = new Binding("CanRemove")
            };
            // The tooltip is a fixed literal and is not bound.
            ToolTip.SetTip(remove, "برداشتن از پخش هم‌زمان");
            return new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 8d,
                Children =
                {
                    new Border { Width = 10d, Height = 10d, CornerRadius = new CornerRadius(5d), [!Border.BackgroundProperty] = new Binding("Brush"), VerticalAlignment = VerticalAlignment.Center },
                    new TextBlock { [!TextBlock.TextProperty] = new Binding("Title"), VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis },
                    remove
                }
            };
        }

        private static Symbol CreateSmallSymbol(string iconKey)
        {
            var symbol = new Symbol();
            symbol.Classes.Add("small");
            // Binding Data to the resource observable resolves the key against the symbol's
            // resource lookup and updates the geometry if that resource changes after the symbol
            // joins the tree.
            symbol.Bind(Symbol.DataProperty, symbol.GetResourceObservable(iconKey));
            return symbol;
        }
    }
}
