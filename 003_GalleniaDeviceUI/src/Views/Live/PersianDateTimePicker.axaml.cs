using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.Live;

/// <summary>Date + time picker using the Persian calendar.</summary>
public partial class PersianDateTimePicker : UserControl
{
    public PersianDateTimePicker()
    {
        // Loads the XAML; its compiled bindings expect a PersianDateTimeSelection
        // DataContext.
        InitializeComponent();
    }
}
