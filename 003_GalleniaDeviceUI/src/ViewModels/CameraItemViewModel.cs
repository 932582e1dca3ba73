/*
 * Wraps one discovered camera as a row in a selection list. New rows start selected, with
 * recording, audio and license on, user name "admin" and an empty password. The editable flags,
 * credentials and channel are observable properties a view can bind to. Name and Details build
 * display text from the camera's own fields.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class CameraItemViewModel : ObservableObject
{
    public CameraItemViewModel(DiscoveredCamera camera)
    {
        Camera = camera;
        _isSelected = true;
        _username = "admin";
        _password = "";
        _recordingEnabled = true;
        _audioEnabled = true;
        _licensed = true;
    }

    public DiscoveredCamera Camera { get; }

    [ObservableProperty]
    private bool _recordingEnabled;

    [ObservableProperty]
    private bool _audioEnabled;

    [ObservableProperty]
    private bool _isSelected;

    [ObservableProperty]
    private string _username;

    [ObservableProperty]
    private string _password;

    [ObservableProperty]
    private int _channel;

    /// <summary>Whether the license covers this camera.</summary>
    [ObservableProperty]
    private bool _licensed;

    /// <summary>
    /// Witness cameras show only their model. Other cameras join manufacturer and model, skipping
    /// blank parts; if both are blank, a fixed label is shown instead.
    /// </summary>
    public string Name => Camera.IsWitness
        ? Bidi.Ltr("Witness " + Camera.Model)
        : string.Join(" ", new[] { Camera.Manufacturer, Camera.Model }.Where(s => !string.IsNullOrWhiteSpace(s))) is { Length: > 0 } n
            ? Bidi.Ltr(n)
            : "دوربین IP";

    /// <summary>
    /// Host, MAC, firmware and an outside-subnet marker are joined, and null or blank entries are
    /// dropped, so a camera with only a host shows just the host.
    /// </summary>
    public string Details => string.Join(
        " ،  ",
        new[]
        {
            Camera.Host,
            Camera.MacAddress,
            Camera.Firmware,
            Camera.OutsideSubnet ? "خارج از زیرشبکه" : null,
        }.Where(s => !string.IsNullOrWhiteSpace(s)));

    public bool NeedsCredentials => Camera.NeedsCredentials;
}
