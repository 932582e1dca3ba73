/*
 * Event handlers and async loaders that keep the workspace's bound state in step with the shell
 * session, the camera, scan and playback collections, and data fetched from the agent. The session
 * handler closes editors and resets each per-session area. The collection and list handlers only
 * re-raise the derived property names the view binds to. The loaders query the agent, fall back to
 * defaults when a call fails, and then refill observable collections and selections.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>
    /// Uses the measured sample for the row's channel if there is one. Otherwise it returns a copy
    /// of the row, renamed from names, or with an empty name when the channel has no entry. For
    /// example, row channel 3 with no sample and names {3:"Gate"} gives a copy named "Gate".
    /// </summary>
    private static StreamMetric ResolveMeasuredMetric(StreamMetric[] measured, Dictionary<int, string> names, StreamMetric row)
    {
        StreamMetric? streamMetric = measured.FirstOrDefault((StreamMetric sample) => sample.Channel == row.Channel);
        return streamMetric ?? (row with
        {
            Name = names.GetValueOrDefault(row.Channel, "")
        });
    }

    /// <summary>
    /// True when no relay entry has both the row's channel and exactly this profile literal.
    /// </summary>
    private static bool LacksMainRelay(StreamMetric[] relay, StreamMetric row)
    {
        return !relay.Any((StreamMetric r) => r.Channel == row.Channel && r.Profile == "اصلی");
    }

    /// <summary>
    /// Polls every 5 seconds, waiting before the first query. It stops quietly if the camera is
    /// gone, the editor is closed, or another channel is being edited. Once the brand state is no
    /// longer "pending", it shows the status and stops. Cancellation and any agent error end the
    /// loop through the empty catch.
    /// </summary>
    private async Task WatchCameraBrandAsync(int channel, CancellationTokenSource cts)
    {
        try
        {
            while (!cts.IsCancellationRequested)
            {
                await Task.Delay(TimeSpan.FromSeconds(5), cts.Token);
                IReadOnlyList<CameraInfo> cameras = await Agent.GetCamerasAsync(cts.Token);
                CameraInfo? cameraInfo = cameras.FirstOrDefault((CameraInfo c) => c.Channel == channel);
                if (cameraInfo == null || !CameraEditorOpen || _editingCameraChannel != channel)
                {
                    return;
                }
                if (cameraInfo.BrandState != "pending")
                {
                    ShowCameraBrandStatus(cameraInfo);
                    return;
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Only a change of Session matters; it drops every piece of state that belonged to the
    /// previous login.
    /// </summary>
    private void OnShellPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != "Session")
        {
            return;
        }
        Network.SessionChanged();
        Phones.Close();
        SyncSystemTabs(_shell.Section == "system");
        FolderEditorOpen = FolderMoveOpen = false;
        ClearFolders();
        _shell.Info.ClearDevice();
        OnPropertyChanged("CanManageCameras");
        OnPropertyChanged("CanReorderCameras");
        // The order panel is kept open while a reorder is still busy, so an operation in progress
        // is not hidden.
        if (!CanManageCameras && !CameraOrderBusy)
        {
            CameraOrderOpen = false;
        }
        OnPropertyChanged("CameraReadOnly");
        OnPropertyChanged("CanRunBulkCameraAction");
        ResetCameraProfiles();
        ResetNvrInputs();
        ResetModulesSession();
        ResetStorageSession();
    }

    private void OnCameraCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        RefreshCameraSearch();
    }

    private void OnCameraListPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == "Busy")
        {
            OnPropertyChanged("CameraListEmpty");
            OnPropertyChanged("CameraListLoading");
        }
        string? propertyName = e.PropertyName;
        // CameraStatusVisible depends on both the scan state and the read-only flag, so either
        // change re-raises it.
        if (propertyName == "ScanBusy" || propertyName == "CameraReadOnly")
        {
            OnPropertyChanged("CameraStatusVisible");
        }
    }

    private void OnDiscoveredCamerasChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        OnPropertyChanged("HasDiscoveredCameras");
        OnPropertyChanged("ScanTilesVisible");
        OnPropertyChanged("ScanSelectedCount");
        OnPropertyChanged("ScanAllSelected");
    }

    private void OnPlaybackSegmentsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // While segments are being replaced in bulk, the timeline rebuild is skipped; the
        // visibility flags are still refreshed.
        if (!_replacingSegments)
        {
            RebuildTimeline();
        }
        OnPropertyChanged("HasPlaybackSegments");
        OnPropertyChanged("NoPlaybackSegments");
        OnPropertyChanged("CanCut");
    }

    private async Task LoadNetworkDiskAdaptersAsync(string? primary, string? failover)
    {
        NetworkDiskAdapterOption[] options;
        try
        {
            NetworkSettingsResponse result = await Agent.GetNetworkSettingsAsync();
            // Adapters without a name are dropped. A failed call leaves an empty list instead of
            // throwing.
            options = (result.Adapters ?? Array.Empty<NetworkAdapterDetails>())
                .Where((NetworkAdapterDetails a) => a.Name.Length > 0)
                .Select(NetworkDiskAdapterOption.From)
                .ToArray();
        }
        catch (Exception)
        {
            options = Array.Empty<NetworkDiskAdapterOption>();
        }
        // Saved primary or failover names that the agent did not report are appended, built from
        // the name alone, so a stored setting stays selectable. For example, if the agent is
        // unreachable and primary is "eth1", the list becomes just "eth1".
        foreach (string current in new[] { primary, failover }.OfType<string>().Where((string n) => n.Length > 0 && options.All((NetworkDiskAdapterOption o) => o.Name != n)))
        {
            options = [.. options, new NetworkDiskAdapterOption(current, current)];
        }
        NetworkDiskAdapters.Clear();
        NetworkDiskFailoverOptions.Clear();
        // Only the failover list gets the None entry. An unmatched primary becomes null, while an
        // unmatched failover falls back to None.
        NetworkDiskFailoverOptions.Add(NetworkDiskAdapterOption.None);
        foreach (NetworkDiskAdapterOption networkDiskAdapterOption in options)
        {
            NetworkDiskAdapters.Add(networkDiskAdapterOption);
            NetworkDiskFailoverOptions.Add(networkDiskAdapterOption);
        }
        NetworkDiskPrimary = NetworkDiskAdapters.FirstOrDefault((NetworkDiskAdapterOption o) => o.Name == primary);
        NetworkDiskFailover = NetworkDiskFailoverOptions.FirstOrDefault((NetworkDiskAdapterOption o) => o.Name == (failover ?? "")) ?? NetworkDiskAdapterOption.None;
    }

    private async Task LoadPlaybackChannelsAsync()
    {
        PlaybackChannels.Clear();
        IReadOnlyList<int> allowedChannels = _shell.Session?.Channels ?? Array.Empty<int>();
        LoginResponse? session = _shell.Session;
        int[] channels;
        // Non-admins limited by camera ids see only the channels of active home tiles whose camera
        // id is in their list.
        if (session != null && session.Role != "admin" && session.CameraIds is { } ids)
        {
            channels = _shell.Home?.ActiveTiles.Where((LiveTileViewModel t) => ids.Contains(t.DeviceCameraId)).Select((LiveTileViewModel t) => t.DeviceChannel)
                .Order()
                .ToArray() ?? Array.Empty<int>();
        }
        else if (_shell.Session?.Role != "admin" && allowedChannels.Count > 0)
        {
            channels = allowedChannels.Order().ToArray();
        }
        else
        {
            channels = _shell.Home?.ActiveTiles.Select((LiveTileViewModel t) => t.DeviceChannel).Order().ToArray() ?? Array.Empty<int>();
        }
        session = _shell.Session;
        // With no channels found, and unless the user is limited by camera ids, the license total
        // is used. For example, TotalChannels 4 gives 1..4, while a null or zero total or a failed
        // call gives just channel 1.
        if (channels.Length == 0 && !(session != null && session.Role != "admin" && session.CameraIds != null))
        {
            try
            {
                LicenseSummary? result = await _shell.Agent.GetLicenseAsync();
                channels = Enumerable.Range(1, Math.Max(1, result?.TotalChannels ?? 1)).ToArray();
            }
            catch
            {
                channels = [1];
            }
        }
        foreach (int item in channels)
        {
            PlaybackChannels.Add(item);
        }
        PruneSyncStreams();
        // A selection that is still offered only has its days reloaded. Otherwise the first
        // channel is selected, or null when none exist.
        if (SelectedPlaybackChannel.HasValue && PlaybackChannels.Contains(SelectedPlaybackChannel.Value))
        {
            await LoadPlaybackDaysAsync();
        }
        else
        {
            SelectedPlaybackChannel = PlaybackChannels.Count != 0 ? PlaybackChannels.First() : null;
        }
    }

    private async Task RefreshLicenseAsync()
    {
        // The agent is captured before the await, so a result that arrives after the shell has
        // switched agents is discarded.
        AgentClient agent = _shell.Agent;
        try
        {
            LicenseSummary result = await agent.GetLicenseAsync();
            if (!ReferenceEquals(agent, _shell.Agent))
            {
                return;
            }
            License = result;
            _reports?.RefreshLicense();
        }
        catch (Exception)
        {
        }
    }
}
