using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading.Tasks;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>
    /// Opens or activates only the selected System Settings tab's popup or
    /// poller and closes or deactivates the others.
    /// </summary>
    private void SyncSystemTabs(bool active)
    {
        // The flag stops nested calls while a sync is running. A negative SelectedSystemTab means
        // no tab is selected, so nothing is opened or closed.
        if (_syncingSystemTabs || SelectedSystemTab < 0)
            return;

        _syncingSystemTabs = true;
        try
        {
            var tab = (SystemSettingsTab)SelectedSystemTab;
            Network.IsOpen = active && tab == SystemSettingsTab.Network;

            // Admins only; inactive closes it.
            if (active && tab == SystemSettingsTab.Phones && _shell.IsAdmin)
            {
                if (!Phones.IsOpen)
                    Phones.OpenCommand.Execute(null);
            }
            else if (Phones.IsOpen)
            {
                Phones.Close();
            }
            SystemTime.SetActive(active && tab == SystemSettingsTab.Clock && _shell.IsAdmin);
            SystemUpdate.SetActive(active && tab == SystemSettingsTab.Update && _shell.IsAdmin);
            // Activation goes through the property, but deactivation uses the field with ?., so
            // nothing happens when the field is null.
            if (active && tab == SystemSettingsTab.LiveStreaming && _shell.IsAdmin)
                LiveStreaming.SetActive(true);
            else 
                _liveStreaming?.SetActive(false);
            // Monitoring/Reports also stay active while their own section is the one the shell shows.
            string? shownSection = _shell.Section == Section ? Section : null;
            // && binds tighter than ||, so the admin check covers both the selected tab and the
            // shown section.
            if (_shell.IsAdmin && (active && tab == SystemSettingsTab.Monitoring || shownSection == "monitoring"))
                Monitoring.SetActive(true);
            else
                _monitoring?.SetActive(false);
            if (_shell.IsAdmin && (active && tab == SystemSettingsTab.Reports || shownSection == "reports"))
                Reports.SetActive(true);
            else
                _reports?.SetActive(false);
            if (active && tab == SystemSettingsTab.Displays && ShowDisplaysTab)
                Displays.SetActive(true);
            else
                _displays?.SetActive(false);
            // Lazy startup status, loaded on first showing.
            if (active && tab == SystemSettingsTab.Startup && !_shell.IsContainer && !_shell.Startup.Loaded)
                _shell.Startup.LoadAsync();
        }
        finally
        {
            // This is reset in finally so that one failing tab cannot block every later sync.
            _syncingSystemTabs = false;
        }
    }

    /// <summary>
    /// Deactivates every system tab and selects the first one again.
    /// </summary>
    private void ResetSystemTabs()
    {
        // With a negative selection this returns early and leaves every tab as it was.
        SyncSystemTabs(active: false);
        SelectedSystemTab = 0;
    }

    /// <summary>
    /// In the viewer, drops the cached Monitoring and Reports view models and
    /// the license after a server switch, then restores their selected
    /// sections and range on the new server.
    /// </summary>
    public void ServerChanged()
    {
        if (!UiPlatform.IsViewer)
            return;

        // The sections and range must be read before the fields are cleared, because after that
        // they cannot be recovered.
        string? viewerTab = _monitoring?.Section;
        string? monitoringRange = _monitoring?.Range;
        string? reportsTab = _reports?.Section;
        // The old view models are stopped before being dropped so they do not keep polling the
        // previous server.
        _monitoring?.SetActive(false);
        _reports?.SetActive(false);
        _monitoring = null;
        _reports = null;
        License = null;
        if (viewerTab is not null)
            Monitoring.ShowSectionCommand.Execute(viewerTab);
        if (monitoringRange is not null)
            Monitoring.SelectRangeCommand.Execute(monitoringRange);
        if (reportsTab is not null)
            Reports.ShowSectionCommand.Execute(reportsTab);
        // Bindings still hold the old instances until these notifications are raised.
        OnPropertyChanged(nameof(Monitoring));
        OnPropertyChanged(nameof(Reports));
    }
}
