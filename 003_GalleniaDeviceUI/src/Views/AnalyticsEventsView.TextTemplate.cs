/*
 * Creates a text block that shows the Name property of its bound data item at font size 13.
 */
using System;
using Avalonia.Controls;
using Avalonia.Data;

namespace Gallenia.Device.UI.Views;

public partial class AnalyticsEventsView : UserControl
{
    private partial class EventTextTemplate
    {
        public static object Build(IServiceProvider serviceProvider)
        {
            TextBlock textBlock = new TextBlock();
            // The binding and font size are set between BeginInit and EndInit, so initialization
            // completes once afterward.
            textBlock.BeginInit();
            textBlock.Bind(TextBlock.TextProperty, new Binding("Name"));
            textBlock.FontSize = 13.0;
            textBlock.EndInit();
            return textBlock;
        }
    }
}
