using Avalonia;
using Avalonia.Controls;

namespace Gallenia.Device.UI.Controls;

/// <summary>Marks a control with the "lite" style class while lite display mode is on, so styles can drop costly visuals.</summary>
public static class LiteVisuals
{
    public static readonly AttachedProperty<bool> EnabledProperty =
        AvaloniaProperty.RegisterAttached<Control, bool>("Enabled", typeof(LiteVisuals));

    static LiteVisuals()
    {
        EnabledProperty.Changed.AddClassHandler<Control>((control, e) => control.Classes.Set("lite", e.NewValue is true));
    }
}
