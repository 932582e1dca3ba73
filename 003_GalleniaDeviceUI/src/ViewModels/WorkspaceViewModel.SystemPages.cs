/*
 * Supplies the system-settings pages of the workspace and keeps the selected system tab in step
 * with them. Most page view models are built on first read, share the shell's agent, and check the
 * admin role through a delegate, so each check sees the current session. ObserveSystemTabs
 * subscribes to changes in the walls, the session, and the network and phone pages, and
 * republishes or moves the tab. The OpenRequested methods each act on a one-shot request flag.
 */
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Walls;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel
{
    // ---------- سامانه ----------

    /// <summary>به‌روزرسانی سامانه</summary>
    public SystemUpdateViewModel SystemUpdate { get; }

    /// <summary>تنظیمات پخش زنده</summary>
    public LiveStreamingViewModel LiveStreaming => _liveStreaming ??=
        new(_shell.Agent, () => _shell.IsAdmin, () => SelectedSystemTab = (int)SystemSettingsTab.License);

    public MonitoringViewModel Monitoring => _monitoring ??=
        new(_shell.Agent, () => _shell.IsAdmin);

    /// <summary>
    /// Reports also reads License through a delegate and can switch the selection to the License
    /// tab.
    /// </summary>
    public ReportsViewModel Reports => _reports ??=
        new(_shell.Agent, () => _shell.IsAdmin, () => License, () => SelectedSystemTab = (int)SystemSettingsTab.License);

    public DisplaysViewModel Displays => _displays ??= new DisplaysViewModel(_shell);

    public bool DisplaysAvailable => WallsAccess.Current.Available;

    public bool ShowDisplaysTab => _shell.IsAdmin && DisplaysAvailable;

    /// <summary>اگر زبانهٔ پایش درخواست شده باشد، برای مدیر باز می‌شود.</summary>
    private void OpenRequestedMonitoringTab()
    {
        if (!MonitoringRequested) return;
        MonitoringRequested = false;
        // The flag is cleared even for a non-admin, so the request is dropped rather than kept for
        // a later admin.
        if (_shell.IsAdmin) SelectedSystemTab = (int)SystemSettingsTab.Monitoring;
    }

    /// <summary>زبانه‌های سامانه را با باز و بسته شدن صفحه‌های شبکه و تلفن هماهنگ نگه می‌دارد.</summary>
    private void ObserveSystemTabs()
    {
        // The Displays tab follows both the walls' availability and the signed-in role.
        WallsAccess.Current.Changed += () =>
        {
            OnPropertyChanged(nameof(DisplaysAvailable));
            OnPropertyChanged(nameof(ShowDisplaysTab));
        };
        _shell.PropertyChanged += (_, e) =>
        {
            // A new session can change IsAdmin, which is one half of ShowDisplaysTab.
            if (e.PropertyName == nameof(ShellViewModel.Session)) OnPropertyChanged(nameof(ShowDisplaysTab));
        };
        Network.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(Network.IsOpen)) FollowSystemPage(SystemSettingsTab.Network, Network.IsOpen);
        };
        Phones.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(Phones.IsOpen)) FollowSystemPage(SystemSettingsTab.Phones, Phones.IsOpen);
        };
    }

    private void FollowSystemPage(SystemSettingsTab tab, bool opened)
    {
        // Changes made while the tabs are syncing, or outside the "system" section, leave the
        // selection alone.
        if (_syncingSystemTabs || _shell.Section != "system") return;
        // Closing Network while Phones is selected keeps Phones; closing it while Network is
        // selected falls back to Login.
        if (opened) SelectedSystemTab = (int)tab;
        else if (SelectedSystemTab == (int)tab) SelectedSystemTab = (int)SystemSettingsTab.Login;
    }

    private void OpenRequestedLicenseTab()
    {
        if (!LicenseCardRequested) return;
        SelectedSystemTab = (int)SystemSettingsTab.License;
        LicenseCardRequested = false;
    }
}
