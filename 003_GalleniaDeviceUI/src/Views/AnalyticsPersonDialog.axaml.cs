/*
 * Shows a dialog that, when it becomes visible, remembers the element that had focus and then
 * focuses the input that fits the view model's current mode. When hidden, it gives focus back to
 * that element, and Escape closes it through the view model's command.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

public partial class AnalyticsPersonDialog : UserControl
{
  private IInputElement? _previousFocus;

  public AnalyticsPersonDialog()
  {
    InitializeComponent();
  }

  protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
  {
    base.OnPropertyChanged(change);

    if (change.Property != IsVisibleProperty)
    {
      return;
    }

    if (IsVisible)
    {
      _previousFocus = TopLevel.GetTopLevel(this)?.FocusManager?.GetFocusedElement();
      // Focus is moved later through the dispatcher, so the callback checks IsVisible again in
      // case the dialog was hidden in the meantime.
      Avalonia.Threading.Dispatcher.UIThread.Post(FocusRelevantField);
      return;
    }

    _previousFocus?.Focus();
  }

  private void OnDialogKeyDown(object? sender, KeyEventArgs e)
  {
    if (e.Key == Key.Escape && DataContext is AnalyticsViewModel viewModel)
    {
      viewModel.ClosePersonDialogCommand.Execute(null);
      // Marking the key handled stops Escape from reaching enclosing handlers.
      e.Handled = true;
    }
  }

  private void FocusRelevantField()
  {
    if (!IsVisible || DataContext is not AnalyticsViewModel viewModel)
    {
      return;
    }

    // Name fields take priority over the picker, and the save button is the fallback.
    if (viewModel.ShowPersonFields)
    {
      this.FindControl<TextBox>("PersonNameField")?.Focus();
    }
    else if (viewModel.ShowPersonPicker)
    {
      this.FindControl<ComboBox>("EnrollmentPicker")?.Focus();
    }
    else
    {
      this.FindControl<Button>("DialogSaveButton")?.Focus();
    }
  }
}
