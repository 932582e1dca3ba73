using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Gallenia.Device.UI.Views;

public partial class AnalyticsPlateBadge : UserControl
{
    public AnalyticsPlateBadge()
    {
        // Loads the AXAML layout, whose bindings expect the AnalyticsEventViewModel of the row it sits in.
        InitializeComponent();
    }
}
