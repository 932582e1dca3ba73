using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Linq;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Walls;

// Owns the workspace section (Bandwidth | Disks) and the chart range (Live |
// 1h | 24h | 7d | 30d), then forwards both to whichever section child
// currently exists.
namespace Gallenia.Device.UI.ViewModels;
public sealed partial class MonitoringViewModel : ObservableObject
{
    public BandwidthMonitorViewModel Bandwidth { get; }
    public DiskMonitorViewModel Disks { get; }

    [ObservableProperty] private string _section = "bandwidth";
    [ObservableProperty] private string _range = "live";
    private bool _active;

    public MonitoringViewModel(AgentClient agent, Func<bool> isAdmin)
    {
        Bandwidth = new BandwidthMonitorViewModel(agent, isAdmin);
        Disks = new DiskMonitorViewModel(agent, isAdmin);
    }

    public bool IsBandwidth => Section == "bandwidth";
    public bool IsDisks => Section == "disks";
    public bool IsLive => Range == "live";
    public bool IsRange1h => Range == "1h";
    public bool IsRange24h => Range == "24h";
    public bool IsRange7d => Range == "7d";
    public bool IsRange30d => Range == "30d";

    partial void OnSectionChanged(string value)
    {
        OnPropertyChanged(nameof(IsBandwidth));
        OnPropertyChanged(nameof(IsDisks));
        // Polling stops as soon as the user switches away from a section in
        // use, even while the workspace tab itself stays active.
        Apply();
    }

    partial void OnRangeChanged(string value)
    {
        OnPropertyChanged(nameof(IsLive));
        OnPropertyChanged(nameof(IsRange1h));
        OnPropertyChanged(nameof(IsRange24h));
        OnPropertyChanged(nameof(IsRange7d));
        OnPropertyChanged(nameof(IsRange30d));
        // Both children get the range, not only the visible one, so switching section keeps the
        // chosen range. The generated setter skips equal values, so picking the current range
        // again does not reach the children.
        Bandwidth.SelectRangeCommand.Execute(value);
        Disks.SelectRangeCommand.Execute(value);
    }

    // Called whenever the whole Workspace tab becomes visible or hidden; the
    // per-section gating below still applies.
    public void SetActive(bool active)
    {
        // Store the flag before Apply, because Apply reads it.
        _active = active;
        Apply();
    }

    private void Apply()
    {
        // At most one child polls at a time, and neither does while the tab is hidden.
        Bandwidth.SetActive(_active && IsBandwidth);
        Disks.SetActive(_active && IsDisks);
    }

    [RelayCommand]
    private void ShowSection(string section)
    {
        // Any other section name is ignored and the current section stays.
        if (section is "bandwidth" or "disks")
            Section = section;
    }

    [RelayCommand]
    private void SelectRange(string range)
    {
        // Keys are checked against the bandwidth list for both sections; an unknown key leaves
        // Range unchanged.
        if (BandwidthMonitorViewModel.RangeKeys.Contains(range))
            Range = range;
    }
}
