/*
 * Backs an information screen for the device UI. It shows the app version, a quick guide and a
 * product list, and loads device, network, port and graphics facts from an AgentClient. It also
 * runs two independent polling loops: one shows a phone-pairing QR code with a countdown, and one
 * creates and counts down a temporary access code. Each load or loop owns a
 * CancellationTokenSource field. Starting a new one cancels the previous one, and every loop
 * checks its own token before writing properties, so a stale run cannot overwrite newer state.
 * ConfigurePairing also calls ConfigureTempCode, so one call sets up both features.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Avalonia.Media.Imaging;
using Gallenia.Device.UI.Services;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class InfoViewModel : ObservableObject
{
    /// <summary>
    /// Index of the tab currently selected in the view.
    /// </summary>
    [ObservableProperty] private int _selectedTab;

    public IReadOnlyList<ProductInfo> Products => ProductCatalog;

    /// <summary>
    /// Token source for the device load in flight; LoadDeviceAsync and ClearDevice cancel and
    /// replace it so only the newest load writes results.
    /// </summary>
    private CancellationTokenSource? _deviceLoad;

    /// <summary>
    /// Builds the version label from the informational version, cut at the first '+' or '-'. For
    /// example, "2.3.1-beta+abc" becomes "2.3.1". If the attribute is missing, v is null and
    /// TryParse fails, so the assembly version is used, and 1.0.0 if that is also missing. Build is
    /// -1 when only major.minor was parsed, so Math.Max turns "2.3" into "2.3.0".
    /// </summary>
    private static string ReadVersion()
    {
        var a = typeof(InfoViewModel).Assembly;
        var v = a.GetCustomAttribute<System.Reflection.AssemblyInformationalVersionAttribute>()?
            .InformationalVersion.Split('+', '-')[0];
        if (!Version.TryParse(v, out var version))
            version = a.GetName().Version ?? new Version(1, 0, 0);
        return "نسخه " + PersianDisplay.Digits($"{version.Major}.{version.Minor}.{Math.Max(0, version.Build)}");
    }

    public string VersionLabel { get; } = ReadVersion();

    /// <summary>
    /// Guide entries hold a title, a text and an icon resource key. Only the first text is passed
    /// through PersianDisplay.Digits because it contains numerals.
    /// </summary>
    public IReadOnlyList<QuickGuideItem> Guide { get; } = new QuickGuideItem[]
    {
        new("نمای زنده", PersianDisplay.Digits("چیدمان 1، 4، 9 یا 16 دوربین را انتخاب کنید. «گردش» صفحه‌ها را خودکار عوض می‌کند. برای نمایش تکی، روی تصویر دوبار کلیک کنید یا «نمایش تکی» را بزنید."), "IconGrid"),
        new("کنترل تصویر و صدا", "راست‌کلیک روی تصویر، منوی دوربین را باز می‌کند. دکمهٔ تمام‌صفحه را بزنید؛ برای بازگشت، کلید خروج یا دکمهٔ خروج از تمام‌صفحه را بزنید. فقط دوربین انتخاب‌شده یا نمای تکی صدا دارد؛ صدا را با دکمهٔ بلندگو کنترل کنید.", "IconCamera"),
        new("بازپخش و خروجی", "دوربین و روز را انتخاب کنید. روی خط زمان جابه‌جا شوید و رو به جلو یا عقب پخش کنید. با قیچی، ابتدا و انتهای برش را مشخص کنید؛ سپس خروجی را روی حافظهٔ همراه، فضای ابری یا ویسپا بفرستید.", "IconClock"),
        new("دوربین‌ها", "دوربین را دستی اضافه کنید یا شبکه را اسکن کنید. برای اصلاح نام کاربری و رمز دوربین، «ویرایش» را باز کنید.", "IconCamera"),
        new("ذخیره‌سازی", "در «هاردها»، ظرفیت، فضای مصرف‌شده و وضعیت هاردهای ضبط را ببینید. نوارهای کنار ساعت، مصرف پردازنده، حافظه و فضای ضبط را نشان می‌دهند.", "IconHdd"),
        new("کاربران و هشدارها", "مدیر دستگاه می‌تواند کاربر بسازد، نقش و دسترسی دوربین‌ها را تعیین کند. در تنظیمات هشدار، رویداد، زمان‌بندی و گیرندگان را انتخاب کنید و ارسال آزمایشی انجام دهید.", "IconUsers"),
    };

    /// <summary>
    /// Static catalog exposed through Products. Each entry holds a display name, a Latin name, a
    /// description, an image file name and a flag that is true only for the first entry.
    /// </summary>
    private static readonly IReadOnlyList<ProductInfo> ProductCatalog = new ProductInfo[]
    {
        new("پاتیکا", "Gallenia", "نظارت تصویری و مدیریت ضبط دوربین‌ها", "product-gallenia.png", true),
        new("ویسپا گپ", "Weldetra Gap", "پیام‌رسان و همکاری تیمی فارسی: پیام، ویس، فایل، گروه‌ها، اتاق گفت‌وگو و تماس", "product-weldetra.png", false),
        new("ویسپاکو", "WELDETRA CO", "نرم‌افزار مدیریت فرایندهای تولید: تعریف محصول و ساختار مواد، برنامه‌ریزی منابع، ثبت عملیات و پیگیری کیفیت", "product-vispaco.png", false),
        new("ویسپا دسک", "Weldetra Desk", "کنترل و پشتیبانی از راه دور: مشاهده و کنترل مجاز دستگاه، گفت‌وگو و انتقال فایل", "product-weldetra-desk.png", false),
    };

    /// <summary>
    /// Callback supplied by the owner of this view model; ShowPorts does nothing while it is null.
    /// </summary>
    public System.Action? OpenPorts { get; set; }

    [RelayCommand]
    private void ShowPorts() => OpenPorts?.Invoke();

    /// <summary>
    /// The initial values below are what the view shows before the first load finishes; ClearDevice
    /// restores most of them.
    /// </summary>
    [ObservableProperty] private string _deviceNotice = "در حال دریافت اطلاعات…";
    [ObservableProperty] private IReadOnlyList<DeviceFact> _deviceFacts = Array.Empty<DeviceFact>();
    [ObservableProperty] private IReadOnlyList<AdapterFacts> _adapters = Array.Empty<AdapterFacts>();
    [ObservableProperty] private IReadOnlyList<DeviceFact> _servicePorts = Array.Empty<DeviceFact>();
    [ObservableProperty] private string _rtspPattern = "rtsp://<ip>:<port>/live/<channel>/main|sub";
    [ObservableProperty] private bool _canOpenPorts;
    [ObservableProperty] private bool _deviceGraphicsAvailable = true;
    [ObservableProperty] private IReadOnlyList<AdapterFacts> _graphicsAdapters = Array.Empty<AdapterFacts>();
    [ObservableProperty] private string _graphicsRendering = "گزارش نشده";
    [ObservableProperty] private string _graphicsRenderer = "";
    [ObservableProperty] private string _graphicsVideoDecode = "گزارش نشده";
    [ObservableProperty] private bool _graphicsWarning;
    [ObservableProperty] private string _graphicsNotice = "اطلاعات کارت گرافیک در دسترس نیست.";

    /// <summary>
    /// Cancels any load in flight and empties the device lists. It passes null to ApplyGpuInfo so
    /// the graphics fields show their not-reported texts.
    /// </summary>
    public void ClearDevice()
    {
        _deviceLoad?.Cancel();
        _deviceLoad?.Dispose();
        _deviceLoad = null;
        DeviceFacts = Array.Empty<DeviceFact>();
        Adapters = Array.Empty<AdapterFacts>();
        ServicePorts = Array.Empty<DeviceFact>();
        ApplyGpuInfo(null);
        DeviceNotice = "در حال دریافت اطلاعات…";
    }

    /// <summary>
    /// Replaces any running load with a new token. It fetches the snapshot first, then four further
    /// requests in parallel. ConfigureAwait(true) keeps each continuation on the captured context,
    /// so property changes reach bound views from the UI thread.
    /// </summary>
    public async Task LoadDeviceAsync(AgentClient agent, bool authenticated)
    {
        _deviceLoad?.Cancel();
        _deviceLoad?.Dispose();
        _deviceLoad = new CancellationTokenSource();
        var ct = _deviceLoad.Token;
        try
        {
            var deviceData = await agent.GetDeviceInfoSnapshotAsync(ct);
            var systemTask = agent.GetSystemAsync();
            var networkTask = agent.GetNetworkSettingsAsync();
            var portsTask = agent.GetPortsAsync();
            var resourcesTask = agent.GetDeviceResourcesAsync();
            await Task.WhenAll(systemTask, networkTask, portsTask, resourcesTask).ConfigureAwait(true);
            // A newer LoadDeviceAsync or ClearDevice may have cancelled this run while the
            // requests were pending; returning here leaves their state untouched.
            if (ct.IsCancellationRequested)
                return;
            var system = await systemTask.ConfigureAwait(true);
            var network = await networkTask.ConfigureAwait(true);
            var ports = await portsTask.ConfigureAwait(true);
            var resources = await resourcesTask.ConfigureAwait(true);
            // A null snapshot is shown as limited access: every list is emptied, ports cannot be
            // opened, and the notice asks for an owner or admin login.
            if (deviceData is null)
            {
                DeviceFacts = Array.Empty<DeviceFact>();
                Adapters = Array.Empty<AdapterFacts>();
                ServicePorts = Array.Empty<DeviceFact>();
                RtspPattern = "";
                DeviceGraphicsAvailable = false;
                GraphicsAdapters = Array.Empty<AdapterFacts>();
                GraphicsRendering = "گزارش نشده";
                GraphicsRenderer = "";
                GraphicsVideoDecode = "گزارش نشده";
                GraphicsWarning = false;
                GraphicsNotice = "اطلاعات کارت گرافیک در دسترس نیست.";
                CanOpenPorts = false;
                DeviceNotice = "اطلاعات کامل برای کاربر عادی در دسترس نیست. با حساب ایجادکننده یا مدیر دستگاه وارد شوید.";
                return;
            }
            var info = new DeviceInfoSnapshot(deviceData.System, deviceData.Network, deviceData.Ports, deviceData.Resources, deviceData.Gpu);
            DeviceNotice = "";
            DeviceFacts = new DeviceFact[]
            {
                new("شماره سریال", info.System.DeviceSerial ?? ""),
                new("شماره نصب", info.System.InstallSerial ?? ""),
                new("نام میزبان", info.System.Hostname ?? ""),
                new("مدل", info.System.Model ?? ""),
                new("نسخه سامانه", info.System.FirmwareVersion ?? ""),
                new("زمان کاری", info.System.Uptime ?? ""),
                new("زمان سرور", info.System.Time ?? ""),
            }.ToArray();
            // One group per network adapter. Missing address or DNS arrays are shown as empty
            // strings, and a missing speed is shown as a dash.
            Adapters = deviceData.Network.Adapters.Select(a => new AdapterFacts(a.Name, new DeviceFact[]
            {
                new("نشانی سخت‌افزاری", a.Mac),
                new("اتصال", a.LinkUp ? "متصل" : "قطع"),
                new("سرعت", a.SpeedMbps is { } speed ? PersianDisplay.Digits($"{speed} مگابیت بر ثانیه") : "—"),
                new("نوع نشانی", a.Settings is null ? "گزارش نشده" : a.Settings.Dhcp ? "خودکار (DHCP)" : "ثابت"),
                new("IPv4 / پیشوند", string.Join("، ", a.Addresses ?? Array.Empty<string>())),
                new("دروازه", a.Gateway),
                new("DNS", string.Join("، ", a.Dns ?? Array.Empty<string>())),
            })).ToArray();
            // Port numbers come from the separately fetched ports result, not from the snapshot.
            ServicePorts = new[]
            {
                new DeviceFact("سرور اربابان", ports.Msdp.ToString()),
                new DeviceFact("ورودی سرور پشتیبانی", ports.Mstp.ToString()),
                new DeviceFact("دوربین (ONVIF)", ports.Settings.Onvif.ToString()),
                new DeviceFact("رابط وب دستگاه", ports.Settings.Http.ToString()),
                new DeviceFact("جریان RTSP", ports.Settings.Rtsp.ToString()),
            };
            RtspPattern = info.Resources.LiveRtsp;
            DeviceGraphicsAvailable = info.Resources.Features.GraphicsCard;
            ApplyGpuInfo(info.Gpu);
            // Opening the ports screen is allowed only when the device reports the device-settings
            // feature.
            CanOpenPorts = info.Resources.Features.DeviceSettings;
        }
        catch (Exception ex)
        {
            // Cancellation by a newer run also ends up here; it is ignored so the newer run keeps
            // control.
            if (ct.IsCancellationRequested)
                return;
            ClearDevice();
            // A 401 or 403 from the agent gets a message about login or permissions; any other
            // failure gets a generic message.
            DeviceNotice = ex is AgentApiException { StatusCode: 401 or 403 }
                ? "اجازه دسترسی به اطلاعات دستگاه ندارید (ورود یا سطح دسترسی را بررسی کنید)."
                : "اطلاعات دستگاه دریافت نشد.";
        }
    }

    private static DeviceFact Port(string name, int port, bool on)
        => new(name, PersianDisplay.Digits(port.ToString()) + "، " + (on ? "فعال" : "خاموش"));

    /// <summary>
    /// Maps GPU data to display facts. Null info gives an empty adapter list and not-reported
    /// texts. Each adapter gets five facts plus one per connected output. An output shows its
    /// current mode, else its first available mode, else a not-reported text.
    /// </summary>
    public void ApplyGpuInfo(GpuInfo? info)
    {
        GraphicsAdapters = (info?.Adapters ?? Array.Empty<GpuAdapter>()).Select(a => new AdapterFacts(a.Name, new List<DeviceFact>
        {
            new("سازنده", a.Vendor),
            new("شناسه PCI", a.PciId),
            new("درایور هسته", a.KernelDriver ?? "گزارش نشده"),
            new("حافظه ویدیو", a.VideoMemoryBytes is { } memory ? PersianDisplay.Size(memory) : "گزارش نشده / اشتراکی"),
            new("نمایشگر اصلی", a.IsPrimary ? "بله" : "خیر"),
        }.Concat(a.ConnectedOutputs.Where(o => o.Connected).Select(o => new DeviceFact(o.Name, o.CurrentMode ?? (o.AvailableModes is { Length: > 0 } modes ? "متصل؛ حالت قابل پشتیبانی: " + modes[0] : "متصل؛ وضوح جاری گزارش نشده")))).ToArray())).ToArray();
        // Only the modes "gpu" and "software" are recognised; any other value, or null info, gives
        // the not-reported text.
        GraphicsRendering = info?.Rendering.Mode switch { "gpu" => "شتاب‌دار با GPU", "software" => "نرم‌افزاری (بدون شتاب GPU)", _ => "گزارش نشده" };
        GraphicsRenderer = info?.Rendering.GlRenderer ?? "";
        GraphicsVideoDecode = info is null ? "گزارش نشده" : info.VideoDecode.Vaapi ? "سخت‌افزاری (VA-API)" : "نرم‌افزاری";
        // Warns only when rendering is software and at least one adapter's vendor is outside the
        // listed virtual or placeholder vendors. With null info the left side is false and the
        // adapter check never runs.
        GraphicsWarning = info?.Rendering.Mode == "software" && info.Adapters.Any(a => a.Vendor is not ("VMware" or "VirtualBox" or "Virtio" or "QEMU" or "Microsoft" or "0000"));
        // Null info, zero adapters and at least one adapter each give a different notice; an empty
        // notice means there is nothing to report.
        GraphicsNotice = info is null ? "اطلاعات کارت گرافیک در دسترس نیست." : info.Adapters.Length == 0 ? "کارت گرافیک شناسایی نشد." : "";
    }

    /// <summary>
    /// Agent used by the pairing loop; it is null when pairing is unavailable, and
    /// StartInfoPairingAsync then returns at once.
    /// </summary>
    private AgentClient? _pairingAgent;
    private CancellationTokenSource? _infoPairing;
    /// <summary>
    /// True outside the browser. It selects the local pairing endpoints instead of the cloud ones,
    /// and is copied at loop start so one run never mixes the two.
    /// </summary>
    private bool _localPairing;
    [ObservableProperty] private bool _pairingPaused;
    [ObservableProperty] private bool _canStartInfoPairing;
    [ObservableProperty] private string _pairingMessage = "";
    [ObservableProperty] private string _pairingCode = "";
    [ObservableProperty] private Bitmap? _pairingImage;
    [ObservableProperty] private double _pairingOpacity = 1;

    /// <summary>
    /// Configures the temporary code first, then pairing. Pairing needs an active connection, no
    /// pause, and either a non-browser platform or an admin. Paused is reported only when active is
    /// true.
    /// </summary>
    public void ConfigurePairing(AgentClient agent, bool active, bool admin, bool paused = false)
    {
        bool hasToken = !UiPlatform.IsBrowser;
        ConfigureTempCode(agent, active, admin);
        PairingPaused = active && paused;
        bool available = active && !paused && (hasToken || admin);
        if (available && ReferenceEquals(_pairingAgent, agent) && _localPairing == hasToken)
            return; // همان تنظیم دوباره اعمال شده، حلقه و بارکد فعلی را دست‌نخورده می‌گذاریم
        // Any change tears down the current loop and QR image before the new agent and mode are
        // stored.
        ClearInfoPairing();
        _pairingAgent = available ? agent : null;
        _localPairing = hasToken;
        PairingMessage = PairingPaused
            ? "اتصال ابری خاموش است."
            : active && !available
            ? "برای نمایش بارکد در مرورگر با حساب مدیر وارد شوید."
            : "پس از راه‌اندازی دستگاه، بارکد اتصال نمایش داده می‌شود.";
        // Fire-and-forget start; the loop reports its own errors through PairingMessage.
        if (available)
            _ = StartInfoPairingAsync();
    }

    /// <summary>
    /// Clears the bound property before disposing the old bitmap, so the view never holds a
    /// disposed image. It also restores full opacity for the next code.
    /// </summary>
    private void ResetPairingImage()
    {
        var old = PairingImage;
        PairingImage = null;
        old?.Dispose();
        PairingCode = "";
        PairingOpacity = 1;
    }

    /// <summary>
    /// Cancels the pairing loop and hides the restart button; a loop that ends on its own
    /// re-enables it.
    /// </summary>
    private void ClearInfoPairing()
    {
        _infoPairing?.Cancel();
        _infoPairing?.Dispose();
        _infoPairing = null;
        CanStartInfoPairing = false;
        ResetPairingImage();
    }

    /// <summary>
    /// Concurrent executions are allowed so the restart button works while a loop runs. Each call
    /// cancels the previous loop through ClearInfoPairing, and the old loop then exits silently in
    /// its cancellation handler.
    /// </summary>
    [RelayCommand(AllowConcurrentExecutions = true)]
    private async Task StartInfoPairingAsync()
    {
        var agent = _pairingAgent;
        if (agent is null)
            return;
        ClearInfoPairing();
        var pairingLoop = _infoPairing = new CancellationTokenSource();
        var ct = pairingLoop.Token;
        bool local = _localPairing;
        try
        {
            PairingMessage = "در حال آماده‌سازی بارکد…";
            // The outer loop creates a fresh pairing and QR code each round; the inner loop polls
            // status every 1.5 seconds until the code is used, fails or expires.
            while (!ct.IsCancellationRequested)
            {
                ResetPairingImage();
                var pairing = local
                    ? await agent.CreateLocalInfoPairingAsync(ct)
                    : await agent.CreateCloudPairingAsync(ct);
                var qr = local
                    ? await agent.GetLocalInfoPairingQrAsync(pairing.Token, ct)
                    : await agent.GetCloudPairingQrAsync(ct);
                ct.ThrowIfCancellationRequested();
                using var stream = new MemoryStream(qr);
                PairingImage = new Bitmap(stream);
                // Groups the token in fours for reading, so a token "ABCDEFGHIJ" is shown as
                // "ABCD-EFGH-IJ".
                PairingCode = string.Join("-", pairing.Token.Chunk(4).Select(chars => new string(chars)));
                while (!ct.IsCancellationRequested)
                {
                    var status = local
                        ? await agent.GetLocalInfoPairingStatusAsync(ct)
                        : await agent.GetPhonePairingAsync(ct);
                    ct.ThrowIfCancellationRequested();
                    // Once dimmed by a scan, PairingOpacity stays below 1, so later polls stay in
                    // this branch until the state becomes confirmed, even if the status changes.
                    if (status?.State is "scanned" or "confirmed" || PairingOpacity < 1)
                    {
                        PairingOpacity = 0.28;
                        PairingCode = "";
                        CanStartInfoPairing = true;
                        PairingMessage = status?.State == "confirmed" ? "گوشی متصل شد." : "بارکد اسکن شد. در اپلیکیشن وارد شوید.";
                        if (status?.State == "confirmed")
                            return;
                    }
                    else
                    {
                        // A failed pairing removes the QR code and waits for the user to restart,
                        // rather than creating a new code.
                        if (status?.State == "failed")
                        {
                            ResetPairingImage();
                            CanStartInfoPairing = true;
                            PairingMessage = "اتصال تأیید نشد.";
                            return;
                        }
                        // Expiry is checked against the local clock as well as the server state,
                        // so an expired code is replaced even if the server still reports it as
                        // pending.
                        var left = pairing.ExpiresAt - DateTimeOffset.UtcNow;
                        if (left <= TimeSpan.Zero || status?.State == "expired")
                        {
                            PairingMessage = "مهلت بارکد تمام شد. در حال تازه‌سازی…";
                            PairingOpacity = 0.28;
                            await Task.Delay(1500, ct);
                            // Leaving the inner loop makes the outer loop reset the image, which
                            // restores opacity 1, and request a new pairing.
                            break;
                        }
                        // Rounds up so the display reaches 00:00 only at expiry. For example,
                        // 125.2 seconds left becomes 126, shown as "02:06".
                        int seconds = (int)Math.Ceiling(left.TotalSeconds);
                        PairingMessage = "زمان باقی‌مانده: " + PersianDisplay.Digits($"{seconds / 60:00}:{seconds % 60:00}");
                    }
                    await Task.Delay(1500, ct);
                }
            }
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
        }
        catch (Exception)
        {
            // An error raised after cancellation belongs to a replaced loop and must not overwrite
            // the new loop's message.
            if (ct.IsCancellationRequested)
                return;
            ResetPairingImage();
            CanStartInfoPairing = true;
            PairingMessage = "دریافت بارکد یا وضعیت اتصال انجام نشد.";
        }
    }

    /// <summary>
    /// Agent for temporary codes; null while the feature is unavailable, which makes
    /// GetTempCodeAsync return at once.
    /// </summary>
    private AgentClient? _tempCodeAgent;
    private CancellationTokenSource? _tempCodeLoop;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanGetTempCode))]
    private bool _tempCodeAvailable;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanGetTempCode))]
    [NotifyPropertyChangedFor(nameof(TempCodeShown))]
    [NotifyPropertyChangedFor(nameof(TempCodeOpacity))]
    private bool _tempCodeActive;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TempCodeShown))]
    private bool _tempCodeExpired;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanGetTempCode))]
    private bool _tempCodeBusy;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TempCodeShown))]
    [NotifyPropertyChangedFor(nameof(TempCodeFirst))]
    [NotifyPropertyChangedFor(nameof(TempCodeSecond))]
    private string _tempCodeDisplay = "";

    [ObservableProperty] private string _tempCodeCountdown = "";
    [ObservableProperty] private string _tempCodeNote = "";
    [ObservableProperty] private bool _tempCodeRemote;

    /// <summary>
    /// Enables the button only after the agent has answered, while no code is showing and no
    /// creation is running.
    /// </summary>
    public bool CanGetTempCode => TempCodeAvailable && !TempCodeActive && !TempCodeBusy;

    /// <summary>
    /// &amp;&amp; binds tighter than ||. An expired code therefore stays visible, dimmed to 0.38 by
    /// TempCodeOpacity, as long as its text is non-empty.
    /// </summary>
    public bool TempCodeShown => TempCodeActive || TempCodeExpired && TempCodeDisplay.Length > 0;

    public double TempCodeOpacity => TempCodeActive ? 1 : 0.38;

    /// <summary>
    /// Format splits a six-character code into two halves with a space. A display with exactly one
    /// space is shown as two parts; anything else goes whole into TempCodeFirst and leaves
    /// TempCodeSecond empty.
    /// </summary>
    public string TempCodeFirst => TempCodeDisplay.Split(' ') is { Length: 2 } parts ? parts[0] : TempCodeDisplay;

    public string TempCodeSecond => TempCodeDisplay.Split(' ') is { Length: 2 } parts ? parts[1] : "";

    /// <summary>
    /// Availability needs an active connection, plus admin rights in the browser. The early return
    /// keeps a running countdown when the same agent is applied again after it has already
    /// answered.
    /// </summary>
    public void ConfigureTempCode(AgentClient agent, bool active, bool admin = false)
    {
        bool available = active && (!UiPlatform.IsBrowser || admin);
        if (available && ReferenceEquals(_tempCodeAgent, agent) && TempCodeAvailable)
            return;
        StopTempCode();
        _tempCodeAgent = available ? agent : null;
        // The button stays disabled until ResumeTempCodeAsync gets a reply from the agent.
        TempCodeAvailable = false;
        if (available)
            _ = ResumeTempCodeAsync(agent);
    }

    private void StopTempCode()
    {
        _tempCodeLoop?.Cancel();
        _tempCodeLoop?.Dispose();
        _tempCodeLoop = null;
        TempCodeActive = false;
        TempCodeBusy = false;
        TempCodeExpired = false;
        TempCodeDisplay = TempCodeCountdown = TempCodeNote = "";
    }

    /// <summary>
    /// Asks the agent for its current code and drops the reply if another agent was configured
    /// meanwhile. An active server code is shown only when none is active or being created locally.
    /// </summary>
    private async Task ResumeTempCodeAsync(AgentClient agent)
    {
        try
        {
            var state = await agent.GetTempCodeAsync(default);
            if (!ReferenceEquals(_tempCodeAgent, agent))
                return;
            TempCodeAvailable = true;
            if (state.Active && !TempCodeActive && !TempCodeBusy)
                Show(state);
        }
        catch (AgentApiException ex) when (ex.StatusCode is 404 or 405)
        {
        }
        catch (Exception)
        {
            // Any other error still enables the button, so the user can try creating a code.
            if (ReferenceEquals(_tempCodeAgent, agent))
                TempCodeAvailable = true;
        }
    }

    /// <summary>
    /// Stops any current code first, because StopTempCode also resets TempCodeBusy. Busy is set
    /// after that, and it disables the button through CanGetTempCode until the request ends.
    /// </summary>
    [RelayCommand]
    private async Task GetTempCodeAsync()
    {
        var agent = _tempCodeAgent;
        if (agent is null || TempCodeBusy)
            return;
        StopTempCode();
        TempCodeBusy = true;
        TempCodeNote = "در حال ساخت کد…";
        try
        {
            var state = await agent.CreateTempCodeAsync(default);
            TempCodeBusy = false;
            // The reply is dropped if the agent was replaced while the request was pending; Busy
            // has already been cleared above.
            if (!ReferenceEquals(_tempCodeAgent, agent))
                return;
            if (state.Active)
            {
                Show(state);
                return;
            }
            TempCodeNote = "ساخت کد انجام نشد.";
        }
        catch (Exception)
        {
            TempCodeBusy = false;
            TempCodeNote = "ساخت کد انجام نشد.";
        }
    }

    /// <summary>
    /// Cancels the previous countdown and gives the new one its own token, so only the newest
    /// countdown keeps running.
    /// </summary>
    private void Show(TempCodeState state)
    {
        _tempCodeLoop?.Cancel();
        var loop = _tempCodeLoop = new CancellationTokenSource();
        TempCodeExpired = false;
        TempCodeActive = true;
        TempCodeRemote = state.Remote;
        TempCodeDisplay = PersianDisplay.Digits(Format(state.Code ?? ""));
        TempCodeNote = Note(state);
        _ = CountdownAsync(state, loop.Token);
    }

    public static string Format(string code)
        => code.Length != 6 ? code : code.Substring(0, 3) + " " + code.Substring(3);

    /// <summary>
    /// Note for the user: a remote code works both remotely and on the local network. Otherwise
    /// RemoteReason chooses the explanation, and unknown or null reasons fall to the last case.
    /// </summary>
    public static string Note(TempCodeState state)
        => state.Remote
            ? "این کد از راه دور و روی شبکهٔ محلی کار می‌کند."
            : state.RemoteReason switch
            {
                "cloud-disabled" => "اتصال ابری خاموش است؛ این کد فقط روی شبکهٔ محلی کار می‌کند.",
                "no-remote-module" => "ماژول دسترسی از راه دور فعال نیست؛ این کد فقط روی شبکهٔ محلی کار می‌کند.",
                "error" => "ثبت کد در سرور انجام نشد؛ این کد فقط روی شبکهٔ محلی کار می‌کند.",
                _ => "دستگاه به سرور پاتیکا وصل نیست؛ این کد فقط روی شبکهٔ محلی کار می‌کند.",
            };

    /// <summary>
    /// Counts down with Stopwatch timestamps, so the count does not depend on wall-clock changes.
    /// SecondsLeft is clamped to 0–120: 300 becomes 120, and a negative value ends the code on the
    /// first pass.
    /// </summary>
    private async Task CountdownAsync(TempCodeState state, CancellationToken ct)
    {
        long started = Stopwatch.GetTimestamp();
        var total = TimeSpan.FromSeconds(Math.Clamp(state.SecondsLeft, 0, 120));
        int tick = 0;
        try
        {
            while (!ct.IsCancellationRequested)
            {
                var left = total - Stopwatch.GetElapsedTime(started);
                if (left <= TimeSpan.Zero)
                {
                    Ended("زمان کد تمام شد. برای کد تازه دوباره دکمه را بزنید.");
                    return;
                }
                int seconds = (int)Math.Ceiling(left.TotalSeconds);
                TempCodeCountdown = PersianDisplay.Digits($"{seconds / 60:00}:{seconds % 60:00}");
                // Every fourth one-second tick, about every four seconds, the server is asked
                // whether the code is still active, so a code used or revoked elsewhere ends
                // early.
                if (++tick % 4 == 0 && _tempCodeAgent is { } agent)
                {
                    try
                    {
                        if (!(await agent.GetTempCodeAsync(ct)).Active)
                        {
                            Ended("کد استفاده شد یا باطل شد. برای کد تازه دوباره دکمه را بزنید.");
                            return;
                        }
                    }
                    catch (Exception) when (!ct.IsCancellationRequested)
                    {
                    }
                }
                await Task.Delay(1000, ct);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    /// <summary>
    /// Keeps TempCodeDisplay so the used or expired code stays visible in dimmed form.
    /// TempCodeActive becoming false enables the button again.
    /// </summary>
    private void Ended(string note)
    {
        TempCodeActive = false;
        TempCodeExpired = true;
        TempCodeCountdown = "";
        TempCodeNote = note;
    }
}
