using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

/// <summary>Report of detected camera tampering events and the cameras involved.</summary>
public partial class TamperReportView : UserControl
{
    public TamperReportView()
    {
        // Loads the paired XAML markup; its controls exist only after this call.
        InitializeComponent();
    }
}
