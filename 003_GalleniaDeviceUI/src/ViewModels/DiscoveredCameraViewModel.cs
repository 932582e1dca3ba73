/*
 * Wraps one discovered camera record for a list, exposing formatted brand, model, port and detail
 * text alongside per-camera options the user edits (recording disk, recording and audio toggles,
 * credentials, selection, thumbnail). The record can be swapped through Update, which re-raises
 * change notifications for the listed derived properties, while Host is copied once in the
 * constructor and keeps its first value. IsAdded drives CanAdd, StateText and ShowCredentials
 * through generated notifications.
 */
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class DiscoveredCameraViewModel : ObservableObject
{
    private DiscoveredCamera _camera;

    [ObservableProperty] private StorageDiskChoice _recordingDisk;
    [ObservableProperty] private bool _recordingEnabled = true;
    [ObservableProperty] private bool _audioEnabled = true;
    [ObservableProperty] private string _username = "";
    [ObservableProperty] private string _password = "";
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ShowCredentials))] private bool _askForCredentials;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(CanAdd)), NotifyPropertyChangedFor(nameof(ShowCredentials)), NotifyPropertyChangedFor(nameof(StateText))] private bool _isAdded;
    [ObservableProperty] private bool _selected;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasThumbnail))] private Bitmap? _thumbnail;

    public DiscoveredCameraViewModel(DiscoveredCamera camera, WorkspaceViewModel? owner = null)
    {
        Owner = owner;
        _camera = camera;
        Host = camera.Host;
    }

    public WorkspaceViewModel? Owner { get; }
    public string Host { get; }
    public bool NeedsCredentials => _camera.NeedsCredentials;
    /// <summary>
    /// Credentials are shown only while the camera is not yet added and either the record reports
    /// it needs them or the user asked to enter them.
    /// </summary>
    public bool ShowCredentials => !IsAdded && (NeedsCredentials || AskForCredentials);
    public string Model => _camera.Model ?? _camera.Manufacturer;
    public string DetectedManufacturer => _camera.IsWitness && string.IsNullOrWhiteSpace(_camera.Manufacturer)
        ? "Witness"
        : _camera.Manufacturer;
    public string? DetectedModel => _camera.Model;
    public string Brand => !string.IsNullOrWhiteSpace(_camera.Manufacturer) ? _camera.Manufacturer! :
        _camera.IsWitness ? "Witness" : "برند نامشخص";
    public string ModelText => _camera.Model ?? "مدل نامشخص";
    public string Ports => _camera.OpenPorts.Count == 0 ? "پورت باز شناخته نشد" :
        "پورت " + string.Join("، ", _camera.OpenPorts);
    public string Mac => _camera.MacAddress ?? "";
    public bool OutsideSubnet => _camera.OutsideSubnet;
    /// <summary>
    /// Joins the left-to-right wrapped MAC and a needs-password marker, skipping whichever is
    /// absent; gives an empty string when both are.
    /// </summary>
    public string Details => string.Join("، ",
        new[] { _camera.MacAddress is null ? null : Bidi.Ltr(_camera.MacAddress), _camera.NeedsCredentials ? "نیازمند رمز" : null }.Where(x => x is not null));
    public bool CanAdd => !IsAdded;
    public string StateText => IsAdded ? "افزوده‌شده" : "جدید";
    public bool HasThumbnail => Thumbnail is not null;

    /// <summary>
    /// Takes the first open port, in the record's order, that is in the fixed set of common web
    /// ports; unparsable entries become 0 and never match. For example, open ports "22", "8080",
    /// "80" give 8080, and no match gives null.
    /// </summary>
    public int? HttpPort => _camera.OpenPorts
        .Select(p => int.TryParse(p, out var x) ? x : 0)
        .FirstOrDefault(v => v is 80 or 81 or 82 or 83 or 88 or 8000 or 8080 or 8081 or 8085 or 8088 or 8091 or 8888 or 8899 or 9000 or 9001 or 10080) is var port and > 0 ? port : null;

    /// <summary>
    /// Prefers the first positive parsable entry of RtspPorts, treating a null list as empty;
    /// otherwise falls back to 554 when "554" is among the open ports, else null. For example,
    /// RtspPorts ["x", "8554"] gives 8554.
    /// </summary>
    public int? RtspPort => (_camera.RtspPorts ?? Array.Empty<string>())
        .Select(p => int.TryParse(p, out var x) ? x : 0)
        .FirstOrDefault(v => v > 0) is var actual and > 0 ? actual : _camera.OpenPorts.Any(p => p == "554") ? 554 : null;

    public void Update(DiscoveredCamera camera)
    {
        _camera = camera;
        // Notifies only these names, so views bound to them re-read values from the new record.
        foreach (var property in new[] { nameof(Model), nameof(Brand), nameof(ModelText), nameof(Ports), nameof(Mac), nameof(OutsideSubnet), nameof(Details), nameof(NeedsCredentials), nameof(ShowCredentials) })
            OnPropertyChanged(property);
    }
}
