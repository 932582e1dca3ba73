/*
 * Supplies factory methods for this view's pieces: a fresh converter instance and a code-built
 * control template that draws a ContentControl as a rounded, bordered card.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Gallenia.Device.UI.Converters;

namespace Gallenia.Device.UI.Views
{
    public partial class FaceEventDetailView : UserControl
    {
        /// <summary>
        /// Each call returns a new instance, so callers do not share one converter.
        /// </summary>
        private static IsTechnicalTextConverter CreateIsTechnicalTextConverter() => new IsTechnicalTextConverter();

        /// <summary>
        /// Background, border brush and padding follow the templated control through template
        /// bindings, while thickness 1 and radius 10 are fixed; content is centered both ways.
        /// </summary>
        private static FuncControlTemplate<ContentControl> CreateCardTemplate() =>
            new FuncControlTemplate<ContentControl>((control, scope) => new Border
            {
                [!Border.BackgroundProperty] = new TemplateBinding(TemplatedControl.BackgroundProperty),
                [!Border.BorderBrushProperty] = new TemplateBinding(TemplatedControl.BorderBrushProperty),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(10),
                [!Decorator.PaddingProperty] = new TemplateBinding(TemplatedControl.PaddingProperty),
                Child = new ContentPresenter
                {
                    [!ContentPresenter.ContentProperty] = new TemplateBinding(ContentControl.ContentProperty),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                }
            });
    }
}
