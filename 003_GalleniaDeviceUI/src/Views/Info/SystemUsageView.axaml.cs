using Avalonia.Controls;
using Avalonia.Layout;

namespace Gallenia.Device.UI.Views.Info;

/// <summary>
/// نمای سبک مانیتورینگ منابع؛ داده فقط از طریق DataContext وصل می‌شود.
/// </summary>
public partial class SystemUsageView : UserControl
{
    public SystemUsageView()
    {
        InitializeComponent();
    }

    public bool Dense
    {
        // No backing field; the state is read back from Metrics.Spacing, which the setter sets to
        // 4 or 8.
        get => Metrics.Spacing < 8;
        set
        {
            Metrics.Spacing = value ? 4 : 8;
            ReceivePanel.MinWidth = SendPanel.MinWidth = value ? 70 : 90;
            ReceiveText.FontSize = SendText.FontSize = value ? 15 : 18;
        }
    }
}
