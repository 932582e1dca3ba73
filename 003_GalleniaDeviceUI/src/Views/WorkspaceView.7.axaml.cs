/*
 * Builds three template trees in code for the workspace view: a selectable input row with a
 * preview tile, a title text, and a three-column items panel. Each static builder takes the
 * service provider used to resolve static resources and returns a new root control. Data reaches
 * these controls only through bindings to whatever data context the host assigns. In the row's
 * preview, a camera symbol, an unavailability overlay and a thumbnail share one panel, so the
 * order they are added in decides which draws on top.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Gallenia.Device.UI.Controls;

namespace Gallenia.Device.UI.Views
{
    public partial class WorkspaceView : UserControl
    {
        private partial class XamlClosure_51
        {
            /// <summary>
            /// The row binds to IsSelected, DisplayName, IsPreviewUnavailable and Thumbnail on its
            /// data context.
            /// </summary>
            public static object Build_36(IServiceProvider serviceProvider)
            {
                var row = new Border
                {
                    Margin = new Thickness(3),
                    Padding = new Thickness(6),
                    CornerRadius = new CornerRadius(9)
                };
                row.Classes.Add("glass-row");

                // The star column gives the checkbox and label all width left over after the fixed
                // 96 by 54 preview in the Auto column.
                var grid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitions("*,Auto"),
                    ColumnSpacing = 8
                };
                row.Child = grid;

                var checkBox = new CheckBox
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Stretch
                };
                // TwoWay makes ticking the box write back to IsSelected, not just mirror it.
                checkBox.Bind(ToggleButton.IsCheckedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay });
                grid.Children.Add(checkBox);

                var label = new TextBlock
                {
                    TextWrapping = TextWrapping.Wrap,
                    FontSize = 12
                };
                label.Bind(TextBlock.TextProperty, new Binding("DisplayName"));
                // Placing the label inside the checkbox makes clicks on the text toggle the
                // selection too.
                checkBox.Content = label;

                var preview = new Border
                {
                    Width = 96,
                    Height = 54,
                    CornerRadius = new CornerRadius(5),
                    ClipToBounds = true
                };
                Grid.SetColumn(preview, 1);
                // A dynamic resource is re-read when the resource changes, so the preview
                // background follows theme switches.
                preview.Bind(Border.BackgroundProperty, new DynamicResourceExtension("VideoBlack"));
                grid.Children.Add(preview);

                var previewPanel = new Panel();
                preview.Child = previewPanel;

                var cameraSymbol = new Symbol
                {
                    Opacity = 0.55,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                cameraSymbol.Classes.Add("small");
                // The static resource is resolved once here through serviceProvider, so later
                // changes to IconCamera do not reach this symbol.
                cameraSymbol.SetValue(Symbol.DataProperty, new StaticResourceExtension("IconCamera").ProvideValue(serviceProvider));
                cameraSymbol.Bind(Symbol.StrokeProperty, new DynamicResourceExtension("VideoWhite"));
                previewPanel.Children.Add(cameraSymbol);

                // Added after the camera symbol, this overlay covers it with an opaque background
                // whenever IsPreviewUnavailable is true.
                var unavailableOverlay = new Border();
                unavailableOverlay.Bind(Visual.IsVisibleProperty, new Binding("IsPreviewUnavailable"));
                unavailableOverlay.Bind(Border.BackgroundProperty, new DynamicResourceExtension("VideoBlack"));
                // The tooltip text is shown only while the overlay is visible, because a hidden
                // control gets no pointer hover.
                ToolTip.SetTip(unavailableOverlay, "تصویر این ورودی در دسترس نیست");
                previewPanel.Children.Add(unavailableOverlay);

                var cameraOffSymbol = new Symbol
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                cameraOffSymbol.Classes.Add("small");
                cameraOffSymbol.SetValue(Symbol.DataProperty, new StaticResourceExtension("IconCameraOff").ProvideValue(serviceProvider));
                cameraOffSymbol.Bind(Symbol.StrokeProperty, new DynamicResourceExtension("VideoWhite"));
                unavailableOverlay.Child = cameraOffSymbol;

                var thumbnail = new Image
                {
                    Stretch = Stretch.Uniform
                };
                thumbnail.Bind(Image.SourceProperty, new Binding("Thumbnail"));
                // Added last, the thumbnail draws above both the symbol and the overlay. It is
                // hidden while Thumbnail is null, so whatever lies beneath shows through.
                thumbnail.Bind(Visual.IsVisibleProperty, new Binding("Thumbnail") { Converter = ObjectConverters.IsNotNull });
                previewPanel.Children.Add(thumbnail);

                return row;
            }

            public static object Build_37(IServiceProvider serviceProvider)
            {
                var textBlock = new TextBlock();
                textBlock.Bind(TextBlock.TextProperty, new Binding("Title"));
                return textBlock;
            }

            public static object Build_38(IServiceProvider serviceProvider)
            {
                var panel = new UniformGrid();
                // Template priority lets a local Columns value set on the panel override this
                // default of 3.
                panel.SetValue(UniformGrid.ColumnsProperty, 3, BindingPriority.Template);
                return panel;
            }
        }
    }
}
