using Avalonia;
using Avalonia.Controls;
using Avalonia.VisualTree;

namespace Gallenia.Device.UI.Controls;

/// <summary>Closes an open drop-down when the page under it scrolls, so the list never floats away from its box.</summary>
public static class PopupScrollGuard
{
    static readonly HashSet<ComboBox> Open = [];
    static bool _registered;

    public static void Register()
    {
        if (_registered) return;
        _registered = true;
        ComboBox.IsDropDownOpenProperty.Changed.AddClassHandler<ComboBox>((box, _) =>
        {
            if (box.IsDropDownOpen) Open.Add(box); else Open.Remove(box);
        });
        ScrollViewer.ScrollChangedEvent.AddClassHandler<ScrollViewer>((viewer, e) =>
        {
            if (Open.Count == 0 || e.OffsetDelta.X == 0 && e.OffsetDelta.Y == 0) return;
            foreach (var box in Open.Where(b => b.GetVisualAncestors().Contains(viewer)).ToArray())
                box.IsDropDownOpen = false;
        });
    }
}
