/*
 * Avalonia user control whose constructor only builds the visual tree declared in its paired
 * markup.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Gallenia.Device.UI.Controls;
 
namespace Gallenia.Device.UI.Views;
 
/// <summary>
/// SMART disk health.
/// </summary>
public partial class DiskHealthView : UserControl
{
    public DiskHealthView()
    {
        InitializeComponent();
    }
}
