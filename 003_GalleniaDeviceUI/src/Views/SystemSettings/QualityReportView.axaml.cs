/*
 * Avalonia user control whose content is defined in its paired markup.
 */
using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class QualityReportView : UserControl
{
    public QualityReportView()
    {
        // Builds the markup-defined content; without it the control renders empty.
        InitializeComponent();
    }
}
