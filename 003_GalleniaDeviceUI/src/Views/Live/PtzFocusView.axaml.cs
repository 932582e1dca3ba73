using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.VisualTree;

namespace Gallenia.Device.UI.Views.Live;

// Fokus modunda Live ekranının üzerine bindiren kabuk: solda video çerçevesi,
// sağda PTZ paneli (7:3). Yerleşim ölçüleri buradan değil Adapt.Rows/Adapt.Collapse
// ile xaml'dan yönetiliyor.
public partial class PtzFocusView : UserControl
{
    public event Action? CloseRequested;

    public PtzFocusView()
    {
        InitializeComponent();

        // Klavyeden Esc geldiğinde kapanalım.
        KeyDown += (_, e) =>
        {
            if (e.Key == Key.Escape) { CloseRequested?.Invoke(); e.Handled = true; }
        };
    }

    private void RaiseCloseRequested()
    {
        CloseRequested?.Invoke();
    }

    public PtzPanelView Panel => Controls;

    // Video hedefi: çerçeve alanının tamamı.
    public Control Destination => VideoDestination;

    // Kabuğun saydam arka planı boş alana yapılan tıklamaları da yakalıyor.
    // Tıklanan öğe panelin içinde değilse ve video alanına düşmüyorsa kapat.
    private void OnBackdropPressed(object? sender, PointerPressedEventArgs e)
    {
        // Presses on the panel or anything inside it are left to the panel.
        if (e.Source is Visual v && v.GetSelfAndVisualAncestors().Contains(Controls)) return;
        // The video grid is not hit-testable, so presses over the video reach this handler and
        // must be tested by position.
        var dest = VideoDestination.Bounds;
        // Bounds is in parent coordinates; a same-size rect at the origin matches positions taken
        // relative to the border.
        var bounds = new Rect(dest.Size);
        if (bounds.Contains(e.GetPosition(VideoDestination)))
        {
            _ = Controls.Focus(); // Enter/Esc yönlendirilsin
            return;
        }
        CloseRequested?.Invoke();
        e.Handled = true;
    }
}
