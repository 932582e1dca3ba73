using System;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// One addressing change, shown to the operator before it is applied.
/// </summary>
public sealed record NetworkChangeRow(string Label, string Before, string After, bool Latin);

/// <summary>
/// One UPnP port mapping and its status.
/// </summary>
public sealed record NetworkMappingRow(UpnpMappingStatus Info)
{
    public string Port => Info.Protocol + " / " + Info.Port;
    public string Message => Info.Message;
    public bool Ok => Info.Ok;
}

/// <summary>
/// One adapter on the Network page. The XAML binds the flat accessors below,
/// most of them pre-translated Persian strings or plain flags.
/// </summary>
public sealed class NetworkAdapterRow : ObservableObject
{
    public NetworkAdapterRow(NetworkAdapterDetails info)
    {
        Info = info;
    }

    public NetworkAdapterDetails Info { get; private set; }

    public string Name => Info.Name;
    public string Mac => Info.Mac;

    /// <summary>
    /// Empty parts are skipped so the separators never double up.
    /// </summary>
    public string Hardware => string.Join(" / ", new[]
        { Info.Driver, Info.Model, Info.PhysicalPath }.Where(s => s.Length > 0));

    public string Link => Info.LinkUp
        ? "متصل" + (Info.SpeedMbps is { } s
            ? "، " + PersianDisplay.Digits(s.ToString()) + " مگابیت"
            : "")
        : IsWireless ? "به شبکهٔ بی\u200Cسیم وصل نیست" : "کابل قطع است";

    public string Addresses => string.Join("  ", Info.Addresses ?? Array.Empty<string>());
    public string Gateway => string.IsNullOrEmpty(Info.Gateway) ? "—" : Info.Gateway;
    public string Dns => string.Join(" / ", Info.Dns ?? Array.Empty<string>());
    public bool Primary => Info.Primary;

    public void Update(NetworkAdapterDetails value)
    {
        Info = value;
        // Update must raise a change for every accessor derived from Info, or the bound text stays
        // stale. A new accessor needs its name added here or in NotifyPresentation.
        NotifyPresentation();
        OnPropertyChanged(nameof(Info));
        OnPropertyChanged(nameof(Name));
        OnPropertyChanged(nameof(Mac));
        OnPropertyChanged(nameof(Hardware));
        OnPropertyChanged(nameof(Link));
        OnPropertyChanged(nameof(Addresses));
        OnPropertyChanged(nameof(Gateway));
        OnPropertyChanged(nameof(Dns));
        OnPropertyChanged(nameof(Primary));
        OnPropertyChanged(nameof(IsWireless));
        OnPropertyChanged(nameof(KindText));
        OnPropertyChanged(nameof(RoleText));
        OnPropertyChanged(nameof(HasRole));
        OnPropertyChanged(nameof(WifiSummary));
        OnPropertyChanged(nameof(WifiConnected));
    }

    // The flat, translated accessors the XAML binds.

       public bool Connected => Info.LinkUp;
        public string LinkState => Connected
            ? "متصل"
            : IsWireless ? "وصل نیست" : "کابل قطع است";

        /// <summary>True for a wireless card; false for a wired NIC.</summary>
        public bool IsWireless => Info.Kind == "wireless";

        /// <summary>The adapter kind as a Persian word.</summary>
        public string KindText => IsWireless ? "بی\u200Cسیم" : "سیمی";

        /// <summary>
        /// Roles other than uplink and camera give an empty text, which makes HasRole false.
        /// </summary>
        public string RoleText => Info.Role switch
        {
            "uplink"  => "اینترنت",
            "camera"  => "دوربین\u200Cها",
            _         => "",
        };

        /// <summary>True only for the uplink/camera roles.</summary>
        public bool HasRole => RoleText.Length > 0;

        /// <summary>True when this card is actually associated with a network.</summary>
        public bool WifiConnected => Info.Wifi?.State == "COMPLETED";

        public string WifiSummary
        {
            get
            {
                var w = Info.Wifi;
                if (w is null) return "";
                // Blocked is checked before State, so a switched-off card never shows an SSID.
                if (w.Blocked) return "کارت بی\u200Cسیم خاموش است (rfkill)";
                // Frequencies of 4900 MHz and above count as 5GHz, the same rule that Band uses.
                if (w.State == "COMPLETED")
                    return w.Ssid + (w.Quality is { } q ? " · سیگنال " + PersianDisplay.Digits(q.ToString()) + "٪" : "")
                                  + (w.FrequencyMhz is { } f ? (f >= 4900 ? " · 5GHz" : " · 2.4GHz") : "");
                // With no configured SSID the card reads as not connected. Otherwise the raw state
                // is appended when it is non-empty.
                return string.IsNullOrEmpty(w.ConfiguredSsid)
                    ? "به شبکه\u200Cای وصل نیست"
                    : "در حال اتصال به " + w.ConfiguredSsid + (w.State.Length > 0 ? $" ({w.State})" : "");
            }
        }

        // Editor display helpers: live link state, a Persian speed string,
        // and the current address and DNS values so the editor can pre-fill.
        public string Speed => Info.SpeedMbps is { } s
            ? PersianDisplay.Digits(s.ToString()) + " مگابیت بر ثانیه"
            : "سرعت نامشخص";

        /// <summary>
        /// Only the first address is used, with its "/prefix" stripped.
        /// </summary>
        public string CurrentAddress => Info.Addresses?.FirstOrDefault()?.Split('/')[0] ?? "—";
        public string CurrentDns1    => Info.Dns?.ElementAtOrDefault(0) ?? "—";
        public string CurrentDns2    => Info.Dns?.ElementAtOrDefault(1) ?? "—";

        /// <summary>Dotted-quad subnet mask of the first address's CIDR.</summary>
        public string CurrentMask
        {
            get
            {
                var cidr = Info.Addresses?.FirstOrDefault()?.Split('/').ElementAtOrDefault(1);
                // An address without "/n", or a prefix outside 0..32, shows the dash instead of a
                // mask.
                if (!int.TryParse(cidr, out var prefix) || prefix is < 0 or > 32) return "—";
                // A prefix of 0 is handled apart because C# masks a uint shift count to its low
                // five bits, so 1u << 32 equals 1 and would yield 255.255.255.255. For prefix 24:
                // (1u << 8) - 1 = 0xFF, inverted gives 0xFFFFFF00, shown as 255.255.255.0.
                uint mask = prefix == 0 ? 0u : ~((1u << (32 - prefix)) - 1);
                // i = 0 shifts right by 24 for the first octet, and i = 3 shifts by 0 for the
                // last.
                return string.Join('.', Enumerable.Range(0, 4).Select(i => (mask >> (24 - 8 * i)) & 0xFF));
            }
        }

        private void NotifyPresentation()
        {
            // These names are plain strings, so renaming one of these properties does not update
            // them.
            foreach (var name in new[] { "Connected", "LinkState", "Speed",
                                         "CurrentAddress", "CurrentMask", "CurrentDns1", "CurrentDns2" })
                OnPropertyChanged(name);
        }
}

/// <summary>One role the adapter can be given, worded as what it does.</summary>
public sealed record NetworkRoleOption(string Name, string Label);

/// <summary>
/// One security mode the editor can request, with the label shown for it.
/// </summary>
public sealed record NetworkSecurityOption(string Value, string Label);

/// <summary>
/// One row of the routing table.
/// </summary>
public sealed record NetworkRouteRow(NetworkRoute Info)
{
    public string Destination => Info.Destination;
    /// <summary>
    /// An empty gateway means the route is on-link.
    /// </summary>
    public string Gateway => Info.Gateway.Length == 0 ? "مستقیم" : Info.Gateway;
    /// <summary>
    /// The invariant culture fixes the digits before they are turned into Persian ones.
    /// </summary>
    public string Metric => PersianDisplay.Digits(Info.Metric.ToString(System.Globalization.CultureInfo.InvariantCulture));
    public string Adapter => Info.Adapter;
    public static string Describe(NetworkRoute r)
        => $"{r.Destination} → {(r.Gateway.Length == 0 ? "on-link" : r.Gateway)} ({r.Adapter}, metric {r.Metric})";
}

/// <summary>One row of the Wi-Fi list. The signal bars are four plain flags.</summary>
public sealed record NetworkWifiRow(NetworkWifiNetwork Info, bool Connected = false)
{
    public string Ssid => Info.Ssid;
    /// <summary>
    /// Any unlisted security value is labelled WPA2, and Secured still treats it as protected.
    /// </summary>
    public string Security => Info.Security switch
    {
        "open" => "باز", "wep" => "WEP", "wpa3" => "WPA3", "wpa2/wpa3" => "WPA2/WPA3",
        "enterprise" => "سازمانی", _ => "WPA2",
    };
    public string Signal => PersianDisplay.Digits(Info.Quality.ToString(System.Globalization.CultureInfo.InvariantCulture)) + "٪";
    /// <summary>The band, "2.4GHz" or "5GHz", from the frequency.</summary>
    public string Band => Info.FrequencyMhz >= 4900 ? "5GHz" : "2.4GHz";
    public bool Known => Info.Known;
    public bool Secured => Info.Security != "open";

    /// <summary>
    /// Quality of 75 or more gives four bars, and 60 gives three. Only a quality of 0 or below
    /// gives no bars.
    /// </summary>
    public int Level =>
        Info.Quality >= 75 ? 4 :
        Info.Quality >= 50 ? 3 :
        Info.Quality >= 25 ? 2 :
        Info.Quality >  0  ? 1 : 0;

    public bool Bar1 => Level >= 1;
    public bool Bar2 => Level >= 2;
    public bool Bar3 => Level >= 3;
    public bool Bar4 => Level >= 4;
    public bool Strong => Level >= 3;
    public bool Medium => Level == 2;
    /// <summary>
    /// Weak covers both level 0 and level 1, matching the shared "weak" text in SignalText.
    /// </summary>
    public bool Weak => Level <= 1;

    public string SignalText => Level switch
    {
        4 => "عالی",
        3 => "خوب",
        2 => "متوسط",
        _ => "ضعیف",
    };

    /// <summary>The level as a readable number, beside the bars.</summary>
    public string Dbm => Bidi.Ltr(Info.SignalDbm.ToString(System.Globalization.CultureInfo.InvariantCulture) + " dBm");

    /// <summary>A known network that is not the connected one.</summary>
    public bool ShowKnown => Known && !Connected;
}
