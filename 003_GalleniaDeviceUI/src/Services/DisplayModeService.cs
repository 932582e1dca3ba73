using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Styling;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Gallenia.Device.UI.Services;

// One lite toggle owning everything lite has to flip (theme tokens without
// elevation, video interpolation, motion cancellation) so every reader sees
// the same state. Without a device setting the detected fallback applies.
public sealed partial class DisplayModeService : ObservableObject
{
    /// <summary>
    /// Shared instance; every reader of the mode goes through it.
    /// </summary>
    public static DisplayModeService Instance { get; } = new();

    /// <summary>
    /// The source is replaced on every switch, so read this again after Changed.
    /// </summary>
    public CancellationToken MotionToken => _motion.Token;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Label))]
    public partial bool IsLite { get; set; }

    public string Label => IsLite ? "سبک" : "کامل";

    private CancellationTokenSource _motion = new();
    private Application? _app;
    private bool _applied;
    private IResourceDictionary? _lite;
    private IThemeVariantProvider? _dark;
    private IThemeVariantProvider? _light;

    public event Action? Changed;

    public void Initialize(Application app)
    {
        _app = app;
        // The full dictionaries are kept before any swap so that leaving lite restores them. A
        // missing variant stays null, and restoring null removes that variant.
        app.Resources.ThemeDictionaries.TryGetValue(ThemeVariant.Dark, out _dark);
        app.Resources.ThemeDictionaries.TryGetValue(ThemeVariant.Light, out _light);
        // Lite tokens drop every elevation shadow.
        _lite = new ResourceInclude(new Uri("avares://gallenia-ui/")) { Source = new Uri("avares://gallenia-ui/Styles/LiteTokens.axaml") }.Loaded!;
        // A default BoxShadows is empty, which means no shadow.
        var noElevation = new BoxShadows();
        foreach (ResourceDictionary variant in _lite.ThemeDictionaries.Values.Cast<ResourceDictionary>())
        {
            foreach (var key in new[] { "AnalyticsFocus", "ElevationCard", "ElevationModal", "ElevationKeyboard" })
            {
                variant[key] = noElevation;
            }
        }

        // The browser always starts in full mode.
        SetLite(!UiPlatform.IsBrowser && DisplayRendering.InitialLiteMode);
    }

    public void ApplyDevice(bool? value) => SetLite(Resolve(value, UiPlatform.IsBrowser, DisplayRendering.IsSoftwareGl));

    /// <summary>
    /// An explicit device setting wins. Otherwise lite applies only off-browser on software GL, so
    /// Resolve(null, false, true) is true.
    /// </summary>
    public static bool Resolve(bool? device, bool browser, bool software) => device ?? (!browser && software);

    // No-op without an Application (headless tests); the default full themes
    // stay untouched when a test never initializes the service.
    public void SetLite(bool value)
    {
        // _applied makes the first call apply even when value matches the default IsLite.
        if (_app is null || (_applied && IsLite == value))
        {
            return;
        }

        _applied = true;
        // Work bound to the previous mode's motion token stops here.
        _motion.Cancel();
        _motion.Dispose();
        _motion = new CancellationTokenSource();

        IsLite = value;
        if (value)
        {
            // LiteMode turns true before the lite tokens go in, and turns false only after the
            // full tokens are back.
            _app.Resources["LiteMode"] = true;
        }

        foreach (var (theme, full) in new[] { (ThemeVariant.Dark, _dark), (ThemeVariant.Light, _light) })
        {
            var provider = value ? _lite!.ThemeDictionaries[theme] : full;
            if (provider is null)
            {
                _app.Resources.ThemeDictionaries.Remove(theme);
            }
            else
            {
                _app.Resources.ThemeDictionaries[theme] = provider;
            }
        }

        // Lite mode and the software renderer scale video with low quality.
        _app.Resources["VideoInterpolation"] = value || DisplayRendering.IsSoftwareGl
            ? BitmapInterpolationMode.LowQuality
            : BitmapInterpolationMode.Unspecified;

        if (!value)
        {
            _app.Resources["LiteMode"] = false;
        }
        // Raised after every resource has been updated.
        Changed?.Invoke();
    }
}
