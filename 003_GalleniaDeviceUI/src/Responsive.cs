/*
 * Holds one shared layout state derived from window size and input type, exposed both as bindable
 * properties and as style classes. Update sorts width and height against fixed thresholds and
 * raises notifications for every dependent flag, but only when some bucket changed. SetTouch does
 * the same for the touch flag. Apply copies the current flags onto a root control as classes; the
 * classes do not follow later changes on their own.
 */
namespace Gallenia.Device.UI.Controls;

using System.ComponentModel;
using Avalonia.Controls;

/// Dokunmatik / phone arayüz: genişlik ve yükseklik sınıflarına göre yerleşim durumu.
public sealed class Responsive : INotifyPropertyChanged
{
    public const double PhoneWidth = 640;
    public const double CompactWidth = 1100;

    /// Alt gezinme çubuğunun başladığı genişlik.
    public const double BottomNavWidth = 900;

    /// Kısa yükseklik: yatay telefon, küçük tablet.
    public const double ShortHeight = 520;

    /// <summary>
    /// Single shared instance used as the common state.
    /// </summary>
    public static Responsive State { get; } = new();

    public double Width { get; private set; } = 1920;
    public double Height { get; private set; } = 1080;
    public bool IsPhone { get; private set; }
    public bool IsCompact { get; private set; }

    public bool IsWide => !IsCompact;
    public bool IsShort { get; private set; }

    public bool SlimHeader => IsPhone || IsShort;

    public bool NotSlimHeader => !SlimHeader;
    public bool NotPhone => !IsPhone;

    /// Alt gezinme çubuğu gösterilir (kök öğede `narrow` sınıfı).
    public bool BottomNav { get; private set; }

    public bool NoBottomNav => !BottomNav;
    public bool IsTouch { get; private set; }

    /// Dokunmatik girişte ya da telefon genişliğinde dokunmaya uygun düzen.
    public bool TapMode => IsTouch || IsPhone;

    public void Update(double width, double height)
    {
        // Non-positive sizes are ignored and every earlier value is kept.
        if (width <= 0 || height <= 0)
        {
            return;
        }

        // The thresholds are strict: a width of 640 is not phone but is compact and narrow, and
        // 1100 counts as wide.
        var phone = width < PhoneWidth;
        var compact = width < CompactWidth;
        var tall = height < ShortHeight;
        var narrow = width < BottomNavWidth;
        // Width and Height are stored on every valid call but never announced, so bindings to them
        // only refresh when a flag also changes.
        Width = width;
        Height = height;
        if (phone == IsPhone && compact == IsCompact && tall == IsShort && narrow == BottomNav)
        {
            return;
        }

        IsPhone = phone;
        IsCompact = compact;
        IsShort = tall;
        BottomNav = narrow;
        // Derived properties are raised by name here because they have no notification of their
        // own.
        Raise(nameof(IsPhone), nameof(IsCompact), nameof(IsShort), nameof(BottomNav), nameof(IsWide), nameof(NotPhone), nameof(SlimHeader), nameof(NotSlimHeader), nameof(NoBottomNav), nameof(TapMode));
    }

    public void SetTouch(bool touch)
    {
        if (touch == IsTouch)
        {
            return;
        }

        IsTouch = touch;
        Raise(nameof(IsTouch), nameof(TapMode));
    }

    /// Durumu kök öğeye stil sınıfları olarak uygular.
    public void Apply(Control root)
    {
        root.Classes.Set("phone", IsPhone);
        root.Classes.Set("compact", IsCompact);
        root.Classes.Set("short", IsShort);
        root.Classes.Set("narrow", BottomNav);
        // The touch class follows TapMode, so a phone-width window gets it even without touch
        // input.
        root.Classes.Set("touch", TapMode);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void Raise(params string[] names)
    {
        foreach (var name in names)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
