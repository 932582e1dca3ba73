/*
 * Builds code-defined data templates for the live streaming view: one draws each StreamBrand's
 * icon, the other renders a StreamTestViewModel by passing it to CreateStreamTestContent. Bindings
 * resolve against each item's data context.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Gallenia.Device.UI.ViewModels;
using System.Net.Http;
using System.Text.Json;
using Path = Avalonia.Controls.Shapes.Path;

namespace Gallenia.Device.UI.Views.SystemSettings
{
    public partial class LiveStreamingView : UserControl
    {
        private static IDataTemplate CreateStreamBrandTemplate()
        {
            return new FuncDataTemplate<StreamBrand>((brand, _) =>
            {
                // Both paths bind the same Icon geometry and Brush. The opposite IsVisible
                // bindings ("!IsOutline" negates) show exactly one, filled or stroked.
                var filledPath = new Path();
                filledPath.Bind(Path.DataProperty, new Binding("Icon"));
                filledPath.Bind(Shape.FillProperty, new Binding("Brush"));
                filledPath.Bind(Visual.IsVisibleProperty, new Binding("!IsOutline"));

                var outlinedPath = new Path
                {
                    StrokeThickness = 2,
                    StrokeLineCap = PenLineCap.Round
                };
                outlinedPath.Bind(Path.DataProperty, new Binding("Icon"));
                outlinedPath.Bind(Shape.StrokeProperty, new Binding("Brush"));
                outlinedPath.Bind(Visual.IsVisibleProperty, new Binding("IsOutline"));

                // The fixed 24x24 canvas is the icon geometry's coordinate space. Left-to-right
                // flow stops icons mirroring in right-to-left layouts.
                var canvas = new Canvas
                {
                    Width = 24,
                    Height = 24,
                    FlowDirection = FlowDirection.LeftToRight
                };
                canvas.Children.Add(filledPath);
                canvas.Children.Add(outlinedPath);

                // Viewbox scales that 24x24 space uniformly to the host's size.
                return new Viewbox
                {
                    Stretch = Stretch.Uniform,
                    Child = canvas
                };
            });
        }

        private static IDataTemplate CreateStreamTestTemplate()
        {
            return new FuncDataTemplate<StreamTestViewModel>((viewModel, _) => CreateStreamTestContent(viewModel));
        }
    }
}
