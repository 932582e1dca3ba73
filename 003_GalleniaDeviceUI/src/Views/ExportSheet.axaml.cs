using Avalonia.Controls;
using Avalonia.Interactivity;
using AvaloniaUI = Avalonia;

namespace Gallenia.Device.UI.Views;

/// <summary>
/// The panel that appears when the user presses Export in the top bar. Lets them
/// name the export, pick which camera(s) to save or audio only, choose separate or
/// combined files, pick where the result goes, and shows a progress bar for the upload.
/// </summary>
public partial class ExportSheet : UserControl
{
    public ExportSheet()
    {
        // Builds the sheet's controls in code; named controls are registered in its name scope.
        InitializeComponent(null!, this);
    }
}
