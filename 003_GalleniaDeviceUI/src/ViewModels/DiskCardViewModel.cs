/*
 * Three read-only display adapters. DiskCardViewModel combines a storage volume, optional physical
 * disk info and an optional retention figure into formatted card text. RetentionOption labels a
 * day-count choice, with null meaning no limit. LicensePackRowViewModel maps a license pack's
 * source and status codes to fixed labels once, in its constructor. Identifiers are wrapped with
 * Bidi.Ltr, and numbers and dates pass through PersianDisplay.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed class DiskCardViewModel
{
    private readonly StorageVolumeInfo _volume;
    private readonly DiskInfo? _disk;
    private readonly double? _retention;

    public DiskCardViewModel(StorageVolumeInfo volume, DiskInfo? disk, double? retention)
    {
        _volume = volume;
        _disk = disk;
        _retention = retention;
        // With no disk info, the health view is built from null.
        HealthView = new DiskHealthViewModel(_disk?.Health);
    }
    public string RawDiskPath => _volume.DiskPath;
    /// <summary>
    /// Falls back from the volume's model to the disk's model and then to a fixed label.
    /// </summary>
    public string Model => Bidi.Ltr(_volume.Model ?? _disk?.Model ?? "هارد ذخیره‌سازی");
    public string Path => Bidi.Ltr(_volume.DiskPath);
    /// <summary>
    /// Any SMART result other than PASSED or FAILED, or missing disk info, shows the unknown label.
    /// </summary>
    public string Health => _disk?.SmartHealth switch
    {
        "PASSED" => "سالم",
        "FAILED" => "نیازمند بررسی",
        _ => "نامشخص"
    };
    public DiskHealthViewModel HealthView { get; }
    public string Total => DiskItemViewModel.FormatSize(_volume.Total);
    public string Used => DiskItemViewModel.FormatSize(_volume.Used);
    public string Free => DiskItemViewModel.FormatSize(_volume.Free);
    /// <summary>
    /// Zero or negative totals give 0; otherwise Used/Total as a percentage clamped to 0–100. For
    /// example, 250 used of 1000 gives 25.
    /// </summary>
    public double UsagePercent => _volume.Total <= 0 ? 0 : Math.Clamp(_volume.Used * 100d / _volume.Total, 0, 100);
    public string Channels => PersianDisplay.Digits(string.Join("، ", _volume.RecordingChannels.OrderBy(x => x)));
    public string Oldest => PersianDisplay.Date(_volume.OldestRecording);
    public string Newest => PersianDisplay.Date(_volume.NewestRecording);
    /// <summary>
    /// Shows at most one decimal, so 12.0 gives "12" and 3.46 gives "3.5".
    /// </summary>
    public string Retention => _retention is { } value ? PersianDisplay.Digits($"{value:0.#} روز") : "نامشخص";
    public StorageVolumeInfo Volume => _volume;
    public DiskInfo? Disk => _disk;
}

public sealed record RetentionOption(int? Days)
{
    public string Label => Days is { } value ? PersianDisplay.Digits($"{value} روز") : "بدون محدودیت";
}

public sealed class LicensePackRowViewModel
{
    private readonly LicensePack _pack;

    public LicensePackRowViewModel(LicensePack pack)
    {
        _pack = pack;
        PackId = Bidi.Ltr(_pack.PackId);
        Channels = _pack.Channels;
        SourceText = _pack.Source switch
        {
            "factory" => "کارخانه",
            "dongle" => "دانگل " + Bidi.Ltr("USB"),
            "demo" => "لایسنس دمو",
            "remote" => "فعال‌سازی از راه دور",
            "code" => "کد فعال‌سازی",
            _ => "نامشخص"
        };
        // Any status other than active or grace is shown as inactive.
        StatusText = _pack.Status switch { "active" => "فعال", "grace" => "مهلت باقی‌مانده", _ => "غیرفعال" };
        // The invariant culture keeps the Gregorian calendar and ASCII digits whatever the current
        // culture is.
        AddedAt = _pack.AddedAt.ToLocalTime().ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
    }

    public string PackId { get; }
    /// <summary>
    /// Known module features show their module name; anything else, including a null feature
    /// (looked up as ""), shows the channel count.
    /// </summary>
    public string FeatureText => ModuleFeatures.All.Contains(_pack.Feature ?? "")
        ? ModuleFeatures.Name(_pack.Feature)
        : PersianDisplay.Digits($"{_pack.Channels} کانال");
    public int Channels { get; }
    public string SourceText { get; }
    public string StatusText { get; }
    public string AddedAt { get; }
}
