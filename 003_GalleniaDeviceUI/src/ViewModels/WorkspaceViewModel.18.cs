/*
 * Holds the bindable state for the workspace's export-target switches and its per-module detail
 * panel: MELBELIA settings, camera fence options and the camera brand/model catalog search. The
 * change hooks tie this state together. Turning MELBELIA export on reloads its fields from the
 * last device, and an offline cloud on a non-camera device forces MELBELIA on. Typing in the brand
 * search starts a cancellable async filter, while typing in the model search filters
 * synchronously. Both searches are skipped while _suppressBrandFilter is set.
 */
using System.Net.WebSockets;
using System.Text.Json;
using System.Threading;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Infrastructure;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>Forms + the per-module detail panel (MELBELIA / Camera / Sim) for the active device.</summary>
public sealed partial class WorkspaceViewModel : PageViewModel
{
    [ObservableProperty] private bool _exportToDownload;
    [ObservableProperty] private bool _exportToCloud;
    [ObservableProperty] private bool _exportToMelbelia;
    partial void OnExportToMelbeliaChanged(bool value)
    {
        // Turning export to MELBELIA on reloads its settings from the last device seen; turning it
        // off keeps the form as it is.
        if (value && _lastDevice is not null) LoadMelbeliaFromDevice(_lastDevice);
    }

    // ---- Module detail panel ----
    [ObservableProperty] private bool _moduleBusy;
    [ObservableProperty] private string? _moduleError;
    [ObservableProperty] private string? _moduleMessage;
    [ObservableProperty] private CloudStatus _moduleCloud = CloudStatus.Unknown;
    /// <summary>
    /// Only the Offline value acts here; a later change to any other status leaves
    /// MelbeliaCloudOffline and MelbeliaEnabled as they are.
    /// </summary>
    partial void OnModuleCloudChanged(CloudStatus value)
    {
        // No cloud reachable → switch local MELBELIA on (the device applies it via ModuleCommand).
        if (value == CloudStatus.Offline && !IsCameraDevice)
        {
            MelbeliaCloudOffline = true;
            // Only forces MELBELIA on, never off, and keeps any status text already shown.
            if (!MelbeliaEnabled) MelbeliaEnabled = true;
            if (string.IsNullOrEmpty(MelbeliaStatus)) MelbeliaStatus = "Cloud offline — MELBELIA alerts go local panel";
        }
    }
    [ObservableProperty] private UsbChoice? _selectedUsb;

    // MELBELIA
    [ObservableProperty] private string _melbeliaToken;
    [ObservableProperty] private string _melbeliaChatId;
    [ObservableProperty] private string _melbeliaBaseUrl;
    [ObservableProperty] private bool _melbeliaSendExports = true, _melbeliaAlerts = true;
    [ObservableProperty] private bool _melbeliaKnown = true, _melbeliaUnknown = true, _melbeliaPlate = true;
    [ObservableProperty] private string _melbeliaMaxMegabytes = "50";
    [ObservableProperty] private bool _melbeliaHasToken;
    /// <summary>
    /// Whether a token is present changes which module sections are visible, so every change
    /// re-raises the visibility notifications.
    /// </summary>
    partial void OnMelbeliaHasTokenChanged(bool value) => NotifyModuleVisibility();

    // Camera
    [ObservableProperty] private bool _cameraFenceOpen;
    [ObservableProperty] private bool _cameraFenceEnabled;
    [ObservableProperty] private MotionMask[] _cameraFenceRegions;
    [ObservableProperty] private Avalonia.Media.Imaging.Bitmap? _cameraFenceFrame;
    [ObservableProperty] private string? _cameraFenceError;

    // FENCE detect classes + brand/model catalog.
    [ObservableProperty] private bool _fenceAnyMotion;
    [ObservableProperty] private bool _fencePeople = true;
    [ObservableProperty] private bool _fenceAnimals = true;
    [ObservableProperty] private bool _fenceBirds = true;

    /// <summary>
    /// CameraBrandManual, CameraBrandAddHint and CameraBrandShowCurrent are raised with this flag,
    /// so bindings to them refresh whenever auto mode toggles.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CameraBrandManual))]
    [NotifyPropertyChangedFor(nameof(CameraBrandAddHint))]
    [NotifyPropertyChangedFor(nameof(CameraBrandShowCurrent))]
    private bool _cameraBrandAuto = true;
    [ObservableProperty] private string _cameraBrandSearch;
    partial void OnCameraBrandSearchChanged(string value)
    {
        // Lets code fill the search box without starting a catalog filter.
        if (_suppressBrandFilter) return;
        // In auto brand mode, typing never filters the brand list.
        if (CameraBrandAuto) return;
        // Cancels the filter still running from the previous keystroke. The new source is stored
        // before the filter starts, so the next change can cancel it and only the latest text's
        // results matter.
        _brandFilterCts?.Cancel();
        var cts = new CancellationTokenSource();
        _brandFilterCts = cts;
        // Not awaited, so the property setter returns at once.
        _ = FilterBrandsAsync(value, cts);
    }

    [ObservableProperty] private string _cameraModelSearch;
    partial void OnCameraModelSearchChanged(string value)
    {
        if (_suppressBrandFilter) return;
        // Runs synchronously and, unlike the brand search, applies whether or not auto brand mode
        // is on.
        FilterModels(value);
    }

    [ObservableProperty] private bool _cameraBrandListOpen;
    [ObservableProperty] private bool _cameraModelListOpen;
    [ObservableProperty] private bool _cameraCatalogLoading;
}
