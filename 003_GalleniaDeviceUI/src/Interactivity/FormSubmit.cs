using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;

namespace Gallenia.Device.UI.Interactivity;

/// <summary>
/// Enter in a single-line text box of the form runs the form's confirming command, under the command's own
/// CanExecute gate.
/// </summary>
public sealed class FormSubmit
{
    public static readonly AttachedProperty<ICommand?> CommandProperty =
        AvaloniaProperty.RegisterAttached<FormSubmit, Control, ICommand?>("Command");

    public static readonly AttachedProperty<object?> ParameterProperty =
        AvaloniaProperty.RegisterAttached<FormSubmit, Control, object?>("Parameter");

    public static ICommand? GetCommand(Control control) => control.GetValue(CommandProperty);
    public static void SetCommand(Control control, ICommand? value) => control.SetValue(CommandProperty, value);

    public static object? GetParameter(Control control) => control.GetValue(ParameterProperty);
    public static void SetParameter(Control control, object? value) => control.SetValue(ParameterProperty, value);

    static FormSubmit()
    {
        // A bubbling key handler on the form. One handler, looked up per event.
        CommandProperty.Changed.AddClassHandler<Control>((control, _) =>
        {
            // Removing first keeps a changed command from adding a second handler, and clearing
            // the command detaches it.
            control.RemoveHandler(InputElement.KeyDownEvent, Submit);
            if (GetCommand(control) is not null)
                control.AddHandler(InputElement.KeyDownEvent, Submit,
                    RoutingStrategies.Bubble, handledEventsToo: false);
        });
    }

    private static void Submit(object? sender, KeyEventArgs e)
    {
        // Only a bare Enter submits; Shift or Ctrl with Enter passes by. The command is read from
        // the form the handler sits on, not from the key's source.
        if (e.Handled || e.Key != Key.Enter || e.KeyModifiers != KeyModifiers.None
            || sender is not Control control) return;
        // Return confirms the form only from a single-line box; a multi-line box takes it as a line break.
        if ((e.Source as TextBox ?? (e.Source as Control)?.FindAncestorOfType<TextBox>()) is { AcceptsReturn: false })
        {
            var command = GetCommand(control);
            var argument = GetParameter(control);
            // A disabled command leaves the key unhandled, so it keeps bubbling.
            if (command is not { } || !command.CanExecute(argument)) return;
            command.Execute(argument);
            // Marking it handled stops an outer form with its own command from submitting too.
            e.Handled = true;
        }
    }
}
