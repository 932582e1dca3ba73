/*
 * Turns device contract data (license packs, USB keys, USB partitions, camera slots) into bindable
 * display rows, with Persian digits, captions and status flags worked out ahead of time.
 * LicenseEntryRow.KeyOf gives the grouping key for license packs, and the LicenseEntryRow
 * constructor merges one such group into a single row. LicenseUsbCard wraps a USB key together
 * with LicenseEntryRow objects that are already built. Title, Contents, Validity and IssuedText
 * call Loc each time they are read, so they follow the current language. The captions set in the
 * constructors stay fixed once built.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Avalonia;
using Avalonia.Media;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// One camera position with nothing assigned.
/// </summary>
public sealed record EmptyCameraPosition(int Channel)
{
    /// <summary>
    /// The caption is built from the channel number first, and then all of its digits are converted
    /// together.
    /// </summary>
    public string Label => PersianDisplay.Digits($"کانال {Channel} · خالی");
}

public sealed record CloudCameraUsageRow(string Name, string Usage);

public sealed record CloudTestMetric(string Label, string Value);

public sealed class LicenseFeatureTile
{
    public LicenseFeatureTile(string feature, bool active)
    {
        Feature = feature;
        Name = ModuleFeatures.Name(feature);
        Active = active;
        Icon = WorkspaceViewModel.IconFor(feature);
    }

    public string Feature { get; }
    public string Name { get; }
    public bool Active { get; }
    public bool Inactive => !Active;
    public string StatusText => Active ? "فعال" : "غیرفعال";
    public Geometry? Icon { get; }
}

public sealed class LicenseItemRow
{
    public LicenseItemRow(int index, string name, Geometry? icon, int online, int offline,
                          string capacity, bool active, bool grace)
    {
        Index = PersianDisplay.Digits(index.ToString(System.Globalization.CultureInfo.InvariantCulture));
        Name = name;
        Icon = icon;
        Online = online;
        Offline = offline;
        // A count of zero shows a dash instead of a digit, and the same applies to OfflineCount.
        OnlineCount = online == 0 ? "—" : PersianDisplay.Digits(online.ToString(CultureInfo.InvariantCulture));
        OfflineCount = offline == 0 ? "—" : PersianDisplay.Digits(offline.ToString(CultureInfo.InvariantCulture));
        Capacity = capacity;
        // Active and Grace never hold together: grace only counts when the item is active. For
        // example, active=true with grace=true gives Grace, and active=false gives Inactive
        // whatever grace is.
        Active = active && !grace;
        Grace = active && grace;
    }

    public string Index { get; }
    public string Name { get; }
    public Geometry? Icon { get; }
    public int Online { get; }
    public int Offline { get; }
    public string OnlineCount { get; }
    public string OfflineCount { get; }
    public string Capacity { get; }
    public bool Active { get; }
    public bool Grace { get; }
    public bool Inactive => !Active && !Grace;
    public string StatusText => Grace ? "در مهلت" : Active ? "فعال" : "غیرفعال";
}

/// <summary>One license, whatever its entitlement — online, USB or demo.</summary>
public sealed partial class LicenseEntryRow
{
    /// <summary>
    /// Group 1 captures the ONL or OFF prefix and group 2 the number. An optional lowercase suffix
    /// is allowed but dropped, so "ONL-12-abc" and "ONL-12" share a key.
    /// </summary>
    [GeneratedRegex("^(ONL|OFF)-(\\d+)(?:-[a-z]+)?$")]
    private static partial Regex GroupedId();

    /// <summary>The license a pack belongs to: its prefix and number, or the pack's own id when it has neither.</summary>
    public static string KeyOf(LicensePack pack)
    {
        var match = GroupedId().Match(pack.PackId);
        // An id that does not match, such as one with an uppercase suffix, becomes its own key.
        return match is { Success: true } ? match.Groups[1].Value + "-" + match.Groups[2].Value : pack.PackId;
    }

    public LicenseEntryRow(string key, IReadOnlyList<LicensePack> packs)
    {
        // The list must not be empty, or packs[0] throws. The first pack alone decides Online,
        // Offline, the source captions and the title number.
        var head = packs[0];
        Online = WorkspaceViewModel.IsOnline(head);
        Offline = WorkspaceViewModel.IsOffline(head);
        // The first non-empty serial in any pack of the group is used, in list order.
        UsbSerial = packs.Select(p => p.UsbSerial).FirstOrDefault(s => !string.IsNullOrEmpty(s));
        var match = GroupedId().Match(head.PackId);
        _number = match is { Success: true } ? match.Groups[2].Value : null;
        _otherTitle = head.Source == "demo" ? "مجوز دمو" : Bidi.Ltr(key);
        // Packs with no feature or the "channels" feature add their channels together; packs of 4
        // and 8 channels give 12.
        _channels = packs.Where(p => p.Feature is null or "channels").Sum(p => p.Channels);
        // Only features found in ModuleFeatures.All are kept, by display name, with duplicate
        // names removed.
        _features = packs.Where(p => p.Feature is { } f && ModuleFeatures.All.Contains(f))
                         .Select(p => ModuleFeatures.Name(p.Feature!)).Distinct().ToArray();
        _dongle = head.Source == "dongle";
        // Max over nullable dates skips nulls, so the latest expiry wins and the result is null
        // only when no pack has one.
        _expires = packs.Select(p => p.ExpiresAt).Max();
        // An active pack ranks the license above a sibling in grace, pending or expired.
        var status = packs.Any(p => p.Status == "active") ? "active"
                   : packs.Any(p => p.Status == "grace") ? "grace"
                   : packs.Any(p => p.Status == "pending") ? "pending" : "inactive";
        // Live is true for grace as well as active, while Active, Grace, Pending and Inactive are
        // mutually exclusive.
        Live = status is "active" or "grace";
        Active = status == "active";
        Grace = status == "grace";
        Pending = status == "pending";
        Inactive = status == "inactive";
        StatusText = status switch { "active" => "فعال", "grace" => "در مهلت", "pending" => "در انتظار شروع", _ => "غیرفعال" };
        SourceText = head.Source switch
        {
            "online" => "سرور لایسنس", "remote" => "فعال\u200Cسازی از راه دور", "demo" => "دمو",
            "offline" => "فلش USB", "dongle" => "قفل سخت\u200Cافزاری USB", "code" => "کد فعال\u200Cسازی", _ => "دستگاه",
        };
    }

    public bool Online { get; }
    public bool Offline { get; }
    public string? UsbSerial { get; }
    /// <summary>
    /// Ids that match the pattern show a numbered title. Other ids show the demo caption or the raw
    /// key, set left-to-right.
    /// </summary>
    public string Title => _number == null ? _otherTitle : Translated(Loc.T("مجوز ") + Loc.Digits(PersianDisplay.Digits(_number)));

    public string Contents
    {
        get
        {
            var parts = new[]
            {
                _channels > 0 ? Loc.T(PersianDisplay.Digits($"{_channels} کانال")) : null,
                _features.Length > 0 ? string.Join(Loc.Digits("، "), _features.Select(Loc.T)) : null,
            }.OfType<string>();
            var text = string.Join(" · ", parts);
            // When there are no channels and no known features, a fixed caption is returned
            // instead of an empty string.
            return text.Length > 0 ? Translated(text) : "بدون محتوا";
        }
    }

    /// <summary>
    /// A dongle's validity ignores any expiry date, and a non-dongle with no expiry gets its own
    /// caption.
    /// </summary>
    public string Validity => _dongle
        ? "تا وقتی فلش وصل است"
        : _expires is { } x ? Translated(Loc.T("تا ") + PersianDisplay.Date(x)) : "بدون تاریخ پایان";

    /// <summary>
    /// A caption as shown: unchanged in Persian, otherwise passed through the literal translation table.
    /// </summary>
    internal static string Translated(string text) =>
        Loc.Language == "fa" ? text : Loc.Literal(text);

    private readonly string? _number;
    private readonly string _otherTitle;
    private readonly int _channels;
    private readonly string[] _features;
    private readonly bool _dongle;
    private readonly DateTimeOffset? _expires;
    public string SourceText { get; }
    public string StatusText { get; }
    public bool Live { get; }
    public bool Active { get; }
    public bool Grace { get; }
    public bool Pending { get; }
    public bool Inactive { get; }
}

/// <summary>One key attached to the device, with the licenses recorded on it.</summary>
public sealed class LicenseUsbCard
{
    private readonly DateTimeOffset? _issuedAt;

    public LicenseUsbCard(LicenseUsbKey key, IReadOnlyList<LicenseEntryRow> licenses)
    {
        // Serial and model are wrapped left-to-right so Latin text reads correctly inside
        // right-to-left layouts.
        Serial = Bidi.Ltr(key.Serial);
        Model = string.IsNullOrWhiteSpace(key.Model)
            ? key.Kind == "dongle" ? "قفل سخت\u200Cافزاری USB" : "فلش USB مجوز" : Bidi.Ltr(key.Model);
        Valid = key.Valid;
        Message = key.Message;
        _issuedAt = key.IssuedAt;
        Licenses = licenses;
    }

    public string Serial { get; }
    public string Model { get; }
    public bool Valid { get; }
    public bool Invalid => !Valid;
    public string StatusText => Valid ? "متصل و معتبر" : "نامعتبر";
    public string? Message { get; }
    /// <summary>
    /// A message is shown only for an invalid key that has non-empty message text.
    /// </summary>
    public bool HasMessage => !Valid && !string.IsNullOrEmpty(Message);
    public string IssuedText => _issuedAt is { } x ? LicenseEntryRow.Translated(Loc.T("صدور: ") + PersianDisplay.Date(x)) : "";
    /// <summary>
    /// This is true only when the key had an issue date, because IssuedText is empty otherwise.
    /// </summary>
    public bool HasIssued => IssuedText.Length > 0;
    /// <summary>Every license recorded on this key.</summary>
    public IReadOnlyList<LicenseEntryRow> Licenses { get; }
    public bool NoLicenses => Licenses.Count == 0;
    public string LicenseCountText => PersianDisplay.Digits($"{Licenses.Count} مجوز روی این فلش");
}

public sealed record UsbChoice(UsbPartition Partition)
{
    public string Name => Partition.Name;

    /// <summary>
    /// When the free space is unknown (null), a fixed caption replaces the size.
    /// </summary>
    public string Label => Partition.Label + "، " +
        (Partition.Free is { } bytes ? PersianDisplay.Size(bytes) + " آزاد" : "فضای آزاد نامشخص");
}
