/*
 * Avalonia user control whose constructor loads its markup-defined layout via InitializeComponent.
 */
using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.SystemSettings;

public partial class TopologyReportView : UserControl
{
    public TopologyReportView()
    {
        InitializeComponent();
    }
}
