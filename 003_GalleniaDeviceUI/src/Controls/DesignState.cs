using Avalonia;
using Avalonia.Controls;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// A design state the type sheet can pose: while the attached property is true, the control carries the
/// "active" class, and it loses the class again when the property turns false.
/// </summary>
public sealed class DesignState : AvaloniaObject
{
    public static readonly AttachedProperty<bool> ActiveProperty =
        AvaloniaProperty.RegisterAttached<DesignState, Control, bool>("Active");

    /// <summary>
    /// One class handler covers every control; Set adds or removes "active" to follow the new
    /// value, so the class appears only once the property is first set true.
    /// </summary>
    static DesignState() =>
        ActiveProperty.Changed.AddClassHandler<Control>((control, change) =>
            control.Classes.Set("active", change.GetNewValue<bool>()));

    public static bool GetActive(Control control) => control.GetValue(ActiveProperty);
    public static void SetActive(Control control, bool value) => control.SetValue(ActiveProperty, value);
}
