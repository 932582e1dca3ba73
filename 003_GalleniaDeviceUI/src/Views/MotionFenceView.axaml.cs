using Avalonia.Controls;

namespace Gallenia.Device.UI.Views;

/// <summary>صفحهٔ رسم محدودهٔ فنس مجازی روی تصویر زندهٔ دوربین.</summary>
public partial class MotionFenceView : UserControl
{
    /// <summary>
    /// Loads the XAML layout; its bindings resolve against the inherited DataContext.
    /// </summary>
    public MotionFenceView()
        => InitializeComponent();
}
