/*
 * Runs the wizard step that reads the device's network interfaces and discovers cameras through
 * the agent client. Entering the step loads the interfaces once and starts a scan if no cameras
 * are listed yet. The scan polls the agent every 400 ms and merges new cameras by host until the
 * agent reports completion. Leaving the step copies the selected cameras into the shared setup for
 * later steps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>Discover the cameras reachable on the device's own networks.</summary>
public sealed partial class CamerasStepViewModel : WizardStepViewModel
{
    private readonly AgentClient _agent;
    private readonly WizardSetup _setup;

    public CamerasStepViewModel(AgentClient agent, WizardSetup setup)
    {
        _agent = agent;
        _setup = setup;
        Interfaces = new ObservableCollection<NetworkInterfaceInfo>();
        Cameras = new ObservableCollection<CameraItemViewModel>();
    }

    public override string Title => "شبکه و دوربین‌ها";
    public override string Subtitle => "دستگاه شبکهٔ متصل را برای پیدا کردن دوربین‌ها جستجو می‌کند.";

    public ObservableCollection<NetworkInterfaceInfo> Interfaces { get; }
    public ObservableCollection<CameraItemViewModel> Cameras { get; }

    [ObservableProperty] private bool _scanning;
    [ObservableProperty] private double _progress;
    [ObservableProperty] private string _status = "";
    [ObservableProperty] private string? _error;

    /// <summary>Credentials applied to every selected camera that needs them,
    /// since most cameras on one network share one login.</summary>
    [ObservableProperty] private string _sharedUsername = "admin";
    [ObservableProperty] private string _sharedPassword = "";

    public override async Task OnEnterAsync()
    {
        CanContinue = true;
        // Interfaces load only while the list is empty, so re-entering does not duplicate them,
        // and a failed read is retried on the next entry.
        if (Interfaces.Count == 0)
        {
            try
            {
                foreach (var nic in await _agent.GetNetworkAsync())
                    Interfaces.Add(nic);
            }
            catch (Exception)
            {
                Error = "خواندن تنظیمات شبکه ناموفق بود. ارتباط دستگاه را بررسی کنید.";
            }
        }

        // Re-entering keeps earlier discoveries and does not start a second scan while one is
        // running.
        if (Cameras.Count == 0 && !Scanning)
            await ScanAsync();
    }

    [RelayCommand]
    private async Task ScanAsync()
    {
        Scanning = true;
        Error = null;
        Progress = 0;
        Status = "در حال جستجوی شبکه";
        try
        {
            var scan = await _agent.StartCameraScanAsync(new CameraScanRequest("", "", ""));
            while (true)
            {
                Merge(scan.Cameras);
                // Example: 30 of 120 hosts probed gives 25; a zero total gives 0 rather than NaN.
                Progress = scan.TotalHosts == 0 ? 0 : 100.0 * scan.ProbedHosts / scan.TotalHosts;
                Status = $"{Cameras.Count} دوربین پیدا شد، {scan.ProbedHosts} از {scan.TotalHosts} آدرس بررسی شد";
                if (scan.Completed) break;
                await Task.Delay(400);
                // Each poll replaces the snapshot, and Merge skips hosts already listed, so
                // repeated cameras are not added twice.
                scan = await _agent.GetCameraScanAsync(scan.ScanId);
            }
            Status = Cameras.Count == 0
                ? "دوربینی پیدا نشد. اتصال دوربین‌ها و شبکه را بررسی کنید."
                : $"{Cameras.Count} دوربین پیدا شد";
        }
        catch (Exception)
        {
            Error = "جستجوی دوربین‌ها ناموفق بود. اتصال شبکه را بررسی کنید.";
        }
        finally
        {
            Scanning = false;
            // Runs on success, empty results or failure alike, so the bar always ends full.
            Progress = 100;
        }
    }

    [RelayCommand]
    private void ApplySharedCredentials()
    {
        // Only cameras flagged as needing credentials are touched, and any values already typed on
        // them are overwritten.
        foreach (var camera in Cameras.Where(c => c.NeedsCredentials))
        {
            camera.Username = SharedUsername;
            camera.Password = SharedPassword;
        }
    }

    private void Merge(IReadOnlyList<DiscoveredCamera> found)
    {
        // The filter is evaluated lazily against the live collection, so a host repeated within
        // one batch is also added once.
        foreach (var camera in found.Where(f => Cameras.All(c => c.Camera.Host != f.Host)))
            Cameras.Add(new CameraItemViewModel(camera));
    }

    public override Task<bool> OnLeavingAsync()
    {
        // Clearing first makes a repeated exit replace the selection instead of appending to it;
        // leaving is never blocked.
        _setup.Cameras.Clear();
        _setup.Cameras.AddRange(Cameras.Where(c => c.IsSelected));
        return Task.FromResult(true);
    }
}
