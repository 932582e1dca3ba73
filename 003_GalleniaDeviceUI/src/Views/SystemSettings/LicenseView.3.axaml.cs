/*
 * Builds a license status page with one tile for this device and one for each licensed endpoint,
 * all in a single observable collection that serves as the view's DataContext. The constructor
 * starts RefreshAsync without awaiting it. RefreshAsync adds each tile with a loading placeholder
 * detail, then starts a background loader per tile. LoadDeviceInfoAsync reads a shared JSON file
 * and an XML file; LoadHeartbeatAsync makes one HTTP call per endpoint. Each loader fills a fresh
 * detail object and swaps it in on the UI thread. BuildTileTemplate creates the tile visuals from
 * property-name bindings, and OnCloseDetail closes every tile's detail.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.UI.Services;
using Symbol = Gallenia.Device.UI.Controls.Symbol;

namespace Gallenia.Device.UI.Views.SystemSettings;

/// <summary>
/// Lisans durumu — bu cihaz + bağlı tüm endpoint'ler, tek tile'da. Cihaz
/// tüm endpoint'leri kurar, her biri ayrı imza doğrular (aday 11). Lisans
/// süresi biter / yenilenirse 1 saatlik poll Grain'i günceller → bu sayfa
/// da kendi kendine güncellenir (restart gerekmez).
///
/// Detay: cihaz lisansı için sysinfo (CPU/disk), endpoint'ler için
/// heartbeat (canlı bilgi + lisans hâlâ geçerli mi). Detay ikincil UI,
/// satın alım sayfasına yönlendirme; iç modül detaylarının kullanıcıya
/// dökülmesi yok.
/// </summary>
public partial class LicenseView : UserControl
{
    /// <summary>
    /// Holds the device tile first, then endpoint tiles in the order the API returns them;
    /// RefreshAsync only appends to it.
    /// </summary>
    private readonly ObservableCollection<LicenseTile> _tiles = new();
    // Unix kabuğuyla paylaşılan sysinfo.json — cihaz CPU/disk buradan (`sh`
    // aynı dosyayı okuyup aynı formati sysinfo() fonksiyonunda basar; UI
    // install/update.sh'a güvenmez, kendi okur).
    private const string SysInfoPath = "/var/tmp/Gallenia.Device/sysinfo.json";

    public LicenseView()
    {
        InitializeComponent();
        DataContext = _tiles;
        // Not awaited, so the constructor returns before any data arrives; tiles appear one by one
        // as RefreshAsync adds them, and its own catch absorbs failures.
        _ = RefreshAsync();
    }

    /// <summary>Lisans tile şablonu — ikon, onay işareti, ad ve durum.</summary>
    private static Control BuildTileTemplate()
    {
        var tile = new Border();
        tile.Classes.Add("lic-tile");
        // The "on" and "off" style classes follow validity; IsInvalid is bound by a string name,
        // so renaming that property would not be caught at compile time.
        tile.BindClass("on", new Binding(nameof(LicenseTile.IsValid)), null);
        tile.BindClass("off", new Binding("IsInvalid"), null);
        // Gives screen readers the tile's license name.
        tile.Bind(AutomationProperties.NameProperty, new Binding(nameof(LicenseTile.Name)));

        // Row 0 holds the header and row 2 holds the text, while the star row between them
        // stretches so the text sits at the bottom of the tile.
        var root = new Grid { RowDefinitions = new RowDefinitions("Auto,*,Auto") };
        tile.Child = root;

        // The icon takes the stretching left column and the check mark sits at the right in an
        // auto-sized column.
        var header = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
        root.Children.Add(header);

        var icon = new Symbol
        {
            Width = 30,
            Height = 30,
            HorizontalAlignment = HorizontalAlignment.Left,
        };
        icon.Bind(Symbol.DataProperty, new Binding("Icon"));
        header.Children.Add(icon);

        var mark = new Border();
        Grid.SetColumn(mark, 1);
        mark.Classes.Add("lic-mark");
        var check = new Symbol();
        // The check geometry is looked up once per built tile; if there is no application or
        // resource, or the resource is not a Geometry, Data stays unset and the mark is empty.
        if (Application.Current?.TryFindResource("IconCheck", out var checkIcon) == true)
            check.Data = checkIcon as Geometry;
        check.Classes.Add("small");
        // The check shows only for valid licenses, independent of the tile's style classes.
        check.Bind(Visual.IsVisibleProperty, new Binding(nameof(LicenseTile.IsValid)));
        mark.Child = check;
        header.Children.Add(mark);

        var info = new StackPanel { Spacing = 2 };
        // Row 2 is the bottom Auto row, below the stretching spacer row.
        Grid.SetRow(info, 2);
        root.Children.Add(info);

        var name = new TextBlock
        {
            FontWeight = FontWeight.Bold,
            FontSize = 14,
            TextWrapping = TextWrapping.Wrap,
        };
        name.Bind(TextBlock.TextProperty, new Binding(nameof(LicenseTile.Name)));
        info.Children.Add(name);

        var status = new TextBlock
        {
            FontSize = 12,
            FontWeight = FontWeight.SemiBold,
        };
        status.Bind(TextBlock.TextProperty, new Binding(nameof(LicenseTile.Status)));
        status.Classes.Add("lic-status");
        info.Children.Add(status);

        return tile;
    }

    /// <summary>Detay etiketi geri butonu — tile'ı kapat.</summary>
    private void OnCloseDetail(object? sender, Avalonia.Input.PointerPressedEventArgs e)
    {
        // Closes every tile, not only the one whose label was pressed; sender is not used.
        foreach (var t in _tiles) t.IsOpen = false;
    }

    private async System.Threading.Tasks.Task RefreshAsync()
    {
        try
        {
            // Prefers the key from the service result when Found is true; otherwise falls back to
            // the "License" value in the XML under the app base directory.
            var deviceLicense = await LicenseService.GetAsync(CancellationToken.None);
            var deviceKey = deviceLicense?.Found == true
                ? deviceLicense.Key
                : await LicenseService.GetXmlValueAsync(
                    AppDomain.CurrentDomain.BaseDirectory, "License");

            var deviceTile = new LicenseTile
            {
                IsDevice = true,
                Name = "Bu Cihaz",
                Status = LicenseService.ValidationMessage(deviceLicense?.Validation),
                IsValid = deviceLicense?.Validation == Gallenia.Device.Contracts.Security.LicenseValidationResult.Valid,
                ExpireText = LicenseService.ExpireText(deviceLicense),
                Endpoint = deviceKey is { Length: >= 10 } k ? $"{k[..4]}…{k[^4..]}" : "(lisans yok)",
            };

            // Cihaz detayı: iskelet (Loading) anında 0% yerine dolu kurulur —
            // LoadDeviceInfoAsync başlayınca sysinfo.json'dan CPU/disk yazar.
            deviceTile.Detail = new LicenseDetailTile { IsLoading = true };
            // The placeholder detail is set before the tile enters the collection, so the tile is
            // never shown without a detail object.
            _tiles.Add(deviceTile);
            // Started before the endpoint list is fetched, so device info loads in parallel with
            // the API call.
            _ = LoadDeviceInfoAsync(deviceTile);

            // A null result counts as no endpoints; if this call throws, the catch leaves the
            // device tile in place and adds no endpoint tiles.
            var endpoints =
                await LicenseApiClient.GetAsync(CancellationToken.None)
                ?? Array.Empty<EndpointLicense>();

            // Every endpoint's heartbeat runs concurrently, and each one writes only to its own
            // tile.
            foreach (var e in endpoints)
            {
                var tile = new LicenseTile
                {
                    IsDevice = false,
                    Name = e.Name,
                    Endpoint = e.Endpoint,
                    Status = LicenseService.ValidationMessage(e.Validation),
                    IsValid = e.Validation == Gallenia.Device.Contracts.Security.LicenseValidationResult.Valid,
                    ExpireText = e.ExpireText,
                    // İskelet (Loading) — heartbeat arka planda; satır anında
                    // açılıp "Yükleniyor…" gösterir (watcher deseni).
                    Detail = new LicenseDetailTile { IsLoading = true },
                };
                _tiles.Add(tile);
                _ = LoadHeartbeatAsync(tile);
            }
        }
        catch
        {
            // Servis kapalı / device.sql yok — sayfa boş kalır.
        }
    }

    /// <summary>Cihaz detayı — sysinfo.json (install.sh/device.sh yazar).</summary>
    private static async System.Threading.Tasks.Task LoadDeviceInfoAsync(LicenseTile tile)
    {
        // Starts empty, and only the values found below are filled in; everything else keeps its
        // default.
        var detail = new LicenseDetailTile();
        try
        {
            // A missing file is reported through Missing rather than an exception, but the XML
            // version below is still read.
            if (File.Exists(SysInfoPath))
            {
                using var doc = JsonDocument.Parse(await File.ReadAllTextAsync(SysInfoPath));
                var d = doc.RootElement;
                // Each value is copied only when the key exists and is numeric; a string or absent
                // value leaves the default.
                if (d.TryGetProperty("cpu", out var cpu) && cpu.ValueKind == JsonValueKind.Number)
                    detail.Cpu = cpu.GetDouble();
                if (d.TryGetProperty("diskPct", out var dp) && dp.ValueKind == JsonValueKind.Number)
                    detail.DiskPct = dp.GetDouble();
                if (d.TryGetProperty("diskFreeGB", out var fr) && fr.ValueKind == JsonValueKind.Number)
                    detail.DiskFreeGb = fr.GetDouble();
                if (d.TryGetProperty("diskTotalGB", out var tt) && tt.ValueKind == JsonValueKind.Number)
                    detail.DiskTotalGb = tt.GetDouble();
            }
            else
            {
                detail.Missing = "sysinfo toplanamadı (sysinfo() henüz yazmadı)";
            }
            // Inside the same try, so a failure here sets the catch message while keeping CPU and
            // disk values already read.
            var gallenia = LicenseService.ParseXmlFile(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Gallenia.xml"));
            if (gallenia.Version is { Length: > 0 } pv) detail.Version = pv;
        }
        catch
        {
            detail.Missing = "sysinfo okunamadı (uzak erişim kapalı?)";
        }
        // The whole detail object replaces the placeholder in one assignment, made on the UI
        // thread whichever thread the awaits resumed on.
        await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => tile.Detail = detail);
    }

    /// <summary>Endpoint detayı — tek HTTP (watcher deseni) ile Gallenia.Dek
    /// heartbeat'i (CPU/disk/ip/ağ). Lisans geçerliliği liste satırındaki
    /// Validation sinyalinden geliyor; sysinfo'dan ayrı HTTP gerekmez.</summary>
    private static async System.Threading.Tasks.Task LoadHeartbeatAsync(LicenseTile tile)
    {
        var detail = new LicenseDetailTile();
        try
        {
            // A new client per call with a 5-second timeout; a timeout or connection error throws
            // and ends in the "cihaz erişilemiyor" message.
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
            var response = await http.GetFromJsonAsync<Dictionary<string, object?>>(
                $"http://{tile.Endpoint}/v1/pdk/heartbeat");
            // A null body, or an absent or non-element "extras", counts as no response rather than
            // an error.
            if (response != null
                && response.TryGetValue("extras", out var extrasRaw)
                && extrasRaw is JsonElement extras)
            {
                if (extras.TryGetProperty("Cpu", out var c) && c.ValueKind == JsonValueKind.Number)
                    detail.Cpu = c.GetDouble();
                if (extras.TryGetProperty("DiskUsagePct", out var dp) && dp.ValueKind == JsonValueKind.Number)
                    detail.DiskPct = dp.GetDouble();
                // Disk sizes are set only when both byte counts are numeric, and they are
                // converted to GiB, e.g. 536870912000 / 1073741824 = 500.
                if (extras.TryGetProperty("DiskTotalBytes", out var tot) && tot.ValueKind == JsonValueKind.Number
                    && extras.TryGetProperty("DiskFreeBytes", out var fr) && fr.ValueKind == JsonValueKind.Number)
                {
                    detail.DiskTotalGb = tot.GetInt64() / 1073741824d;
                    detail.DiskFreeGb = fr.GetInt64() / 1073741824d;
                }
                if (extras.TryGetProperty("Memory", out var m) && m.ValueKind == JsonValueKind.Number)
                    detail.MemoryPct = m.GetDouble();
                // GetString throws if the value is neither a string nor null; the catch then sets
                // Missing but keeps the values filled so far.
                if (extras.TryGetProperty("Ip", out var ip))
                    detail.Ip = ip.GetString();
                if (extras.TryGetProperty("Network", out var net))
                    detail.Network = net.GetString();
                if (extras.TryGetProperty("Version", out var v))
                    detail.Version = v.GetString();
                if (extras.TryGetProperty("Uptime", out var u))
                    detail.Uptime = u.GetString();
                if (extras.TryGetProperty("OS", out var os))
                    detail.Os = os.GetString();
                // The process list exists only when "total" is present, and the Grain and Host
                // entries are added only if their "running" counts exist.
                if (extras.TryGetProperty("Process", out var proc)
                    && proc.TryGetProperty("total", out var total))
                {
                    detail.Process = new System.Collections.Generic.List<LicenseProcessItem>();
                    if (proc.TryGetProperty("grains", out var grains)
                        && grains.TryGetProperty("running", out var gr))
                    {
                        // Both entries share the same denominator, e.g. running 3 with total 5
                        // shows "3/5".
                        detail.Process.Add(new LicenseProcessItem
                        {
                            Id = "Grain",
                            Label = "Grain",
                            Value = $"{gr.GetInt32()}/{total.GetInt32()}",
                        });
                    }
                    if (proc.TryGetProperty("hosts", out var hosts)
                        && hosts.TryGetProperty("running", out var hr))
                    {
                        detail.Process.Add(new LicenseProcessItem
                        {
                            Id = "Host",
                            Label = "Host",
                            Value = $"{hr.GetInt32()}/{total.GetInt32()}",
                        });
                    }
                }
            }
            else
            {
                // The detail still replaces the placeholder, so the tile stops loading and shows
                // this message instead.
                detail.Missing = "cihaz yanıt vermedi (servis kapalı olabilir)";
            }
        }
        catch
        {
            // Covers timeouts, HTTP errors, invalid JSON and type mismatches in the fields read
            // above.
            detail.Missing = "cihaz erişilemiyor";
        }
        // IsLoading hiç set edilmedi (false) — iskelet yerini alacak şekilde
        // detail file-scope local'da birikti; tek atomik UIThread post'u.
        await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => tile.Detail = detail);
    }
}
