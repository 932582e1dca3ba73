using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

/// <summary>
/// صفحهٔ «مانیتورینگ»: تب‌های جداگانه برای پهنای باند شبکه و هاردها.
/// </summary>
public partial class MonitoringView : UserControl
{
    /// <summary>
    /// Sets no DataContext; bindings expect a MonitoringViewModel from the host.
    /// </summary>
    public MonitoringView() => InitializeComponent();
}
