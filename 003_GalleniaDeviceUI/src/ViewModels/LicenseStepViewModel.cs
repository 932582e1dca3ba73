using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// Present the device's signed license and wire the selected cameras onto the
/// licensed channels.
///
/// Every channel index is displayed because the licensed subset can be any of
/// them, and the cameras disabled by the cap are shown rather than silently
/// removed so the operator understands nothing was dropped.
/// </summary>
public sealed partial class LicenseStepViewModel : WizardStepViewModel
{
    private readonly AgentClient _agent;
    private readonly WizardSetup _setup;

    public LicenseStepViewModel(AgentClient agent, WizardSetup setup)
    {
        _agent = agent;
        _setup = setup;
        Channels = new ObservableCollection<CameraItemViewModel>();
        Packs = new ObservableCollection<LicensePack>();
        ChannelOptions = [1, 2, 4, 8, 16, 32, 64];
    }

    public override string Title => "لایسنس دستگاه";
    public override string Subtitle => "کانال‌ها به ترتیب جستجو چیده و تا سقف لایسنس فعال می‌شوند.";

    public ObservableCollection<CameraItemViewModel> Channels { get; }
    public ObservableCollection<LicensePack> Packs { get; }
    public IReadOnlyList<int> ChannelOptions { get; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DeviceSerialText))]
    [NotifyPropertyChangedFor(nameof(ShowActivation))]
    private LicenseSummary? _license;
    [ObservableProperty] private string? _error;

    /// <summary>Set when discoveries exceed the licensed cap.</summary>
    [ObservableProperty] private string? _shortfall;

    /// <summary>True while the license still authorizes nothing, so the step can
    /// offer a self-service request instead of a dead end.</summary>
    public bool ShowActivation => (License?.TotalChannels ?? 0) == 0;

    public string DeviceSerialText => Bidi.Ltr(License?.DeviceSerial ?? "—");

    // Request form. Kept separate from License so a fresh request does not
    // wipe what the operator typed.
    [ObservableProperty] private string _customerName = "";
    [ObservableProperty] private string _customerMobile = "";
    [ObservableProperty] private int _requestedChannels = 4;
    [ObservableProperty] private bool _requestUsb;
    [ObservableProperty] private string? _requestStatus;

    [RelayCommand]
    private async Task RefreshLicenseAsync()
    {
        try
        {
            // Pick up a USB license inserted mid-commissioning, then re-read.
            await _agent.RefreshLicenseAsync();

            // With no channels licensed yet, try pulling the license from upstream.
            if ((await _agent.GetLicenseAsync())?.TotalChannels == 0)
            {
                // A failed sync is ignored so the refresh still re-reads whatever license the
                // device has.
                try { await _agent.SyncLicenseAsync(); }
                catch (System.Exception) { /* network may be briefly unavailable */ }
            }

            // Re-entering renumbers the channels against the license just read.
            await OnEnterAsync();
        }
        catch (System.Exception)
        {
            Error = "بررسی فلش و مجوز ناموفق بود.";
        }
    }

    [RelayCommand]
    private async Task SubmitLicenseRequestAsync()
    {
        Error = null;
        try
        {
            await _agent.RequestLicenseAsync(
                CustomerName,
                CustomerMobile,
                RequestedChannels,
                RequestUsb ? "usb" : "online");
            RequestStatus = "درخواست در پنل ثبت شد. پس از صدور، فلش مجوز را وصل کنید یا وضعیت آنلاین را دوباره بررسی کنید.";
        }
        catch (System.Exception)
        {
            Error = "ثبت درخواست انجام نشد؛ اطلاعات و اتصال اینترنت را بررسی کنید.";
        }
    }

    public override async Task OnEnterAsync()
    {
        Error = null;
        try
        {
            var license = await _agent.GetLicenseAsync();
            License = license;
            Packs.Clear();
            // With no license, the pack list is left empty.
            foreach (var pack in License?.Packs ?? [])
                Packs.Add(pack);
        }
        catch (System.Exception)
        {
            Error = "خواندن لایسنس ناموفق بود. ارتباط دستگاه را بررسی کنید.";
        }

        // If the read fails, License keeps its previous value. If no license was ever read, the
        // count is 0 and every camera is unlicensed.
        var licensed = License?.TotalChannels ?? 0;
        _setup.LicensedChannels = licensed;

        // Index cameras onto channels in discovery order, licensed subset first.
        Channels.Clear();
        var index = 1;
        foreach (var camera in _setup.Cameras)
        {
            // Numbering restarts at 1 on every entry and follows the order the cameras were
            // selected in. With 6 cameras and 4 licensed channels, channels 1–4 are licensed and
            // 5–6 are not.
            camera.Channel = index;
            camera.Licensed = index <= licensed;
            Channels.Add(camera);
            index++;
        }

        // In that example the overflow is 2. It is 0 or negative when the license covers every
        // camera, and then no shortfall is shown.
        var overflow = _setup.Cameras.Count - licensed;
        Shortfall = overflow > 0
            ? $"{overflow} کانال به‌دلیل محدودیت لایسنس غیرفعال است. برای فعال‌سازی، بستهٔ افزایشی تهیه کنید."
            : null;
        // The wizard cannot go on until at least one channel is licensed.
        CanContinue = licensed > 0;
    }
}
