using System.Text.Json;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Windows.Remote;

/// <summary>
/// Reaching a device known only by its serial, nearest route first: the address remembered for it, the LAN
/// discovery answer (pinned), then the cloud: the LAN addresses it reports (pinned), its public address as a
/// direct try, and last the relay.
/// </summary>
internal static class SerialLadder
{
    /// <summary>Where a walk ends: a signed-in connection, or the key of the reason there is none.</summary>
    public sealed record Outcome(ViewerConnection? Connection, LoginResponse? Login, string? ErrorKey, string? ErrorMessage, string Tried);

    public static async Task<Outcome> ConnectAsync(string serial, string username, string? password, Action<string>? progress, CancellationToken ct)
    {
        progress ??= _ => { };
        var tried = new List<string>();

        // The address this computer last reached the device at.
        if (ViewerStore.ReadDevice(serial) is { } profile && ServerAddress.TryParse(profile.Address, out var known))
        {
            progress("try.lan");
            tried.Add("device");
            var (connection, login, rejected) = await TryAsync(known!, ViewerStore.ReadPin(known!.Display), Rung.Device, serial, username, password, ct);
            if (connection is not null) return new(connection, login, null, null, Join(tried));
            if (rejected is not null) return new(null, null, "err.password", rejected, Join(tried));
        }

        // Any recorder on this network answering discovery with the serial.
        if (Environment.GetEnvironmentVariable("GALLENIA_VIEWER_NO_DISCOVERY") != "1")
        {
            progress("try.lan");
            tried.Add("mdns");
            IReadOnlyList<DiscoveredDevice> found;
            try { found = await LanDiscovery.ScanAsync(ct); }
            catch (Exception e) when (e is not OperationCanceledException) { found = []; }
            foreach (var device in found.Where(d => d.WebEnabled && d.Serial == serial))
                foreach (var endpoint in device.Endpoints)
                {
                    var (connection, login, rejected) = await TryAsync(endpoint, device.Pin is { Length: > 0 } pin ? pin : null, Rung.MdnsPinned, serial, username, password, ct);
                    if (connection is not null) return new(connection, login, null, null, Join(tried));
                    if (rejected is not null) return new(null, null, "err.password", rejected, Join(tried));
                }
        }

        // The cloud pairs this computer with the device and says where it is.
        progress("try.cloud");
        tried.Add("cloud");
        var cloud = new ViewerCloud();
        ViewerCloud.Paired paired;
        try { paired = await cloud.PairLoginAsync(serial, username, password ?? "", ct); }
        catch (ViewerCloud.CloudException e) when (e.Status is 401 or 403)
        { return new(null, null, "err.password", e.Message, Join(tried)); }
        catch (ViewerCloud.CloudException e) when (e.Status == 404) { return new(null, null, "err.cloud.unknown", null, Join(tried)); }
        catch (ViewerCloud.CloudException e) { return new(null, null, null, e.Message, Join(tried)); }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException && !ct.IsCancellationRequested)
        { return new(null, null, "err.cloud.unreachable", null, Join(tried)); }
        ViewerStore.SaveLink(serial, paired.LinkToken);
        var outcome = await WalkAsync(cloud, serial, paired.LinkToken, paired.Login, paired.Device, progress, ct, username, password);
        return outcome with { Tried = Join(tried) + (outcome.Tried.Length > 0 ? "," + outcome.Tried : "") };
    }

    /// <summary>The cloud half: the device's LAN addresses with the pin it reported, then its public address (handed
    /// back as <c>fallback.direct</c> for a plain sign-in), then the relay with the session the cloud sign-in gave.</summary>
    public static async Task<Outcome> WalkAsync(ViewerCloud cloud, string serial, string link, JsonElement loginJson,
        ViewerCloud.DeviceView device, Action<string>? progress, CancellationToken ct, string? username = null, string? password = null)
    {
        progress ??= _ => { };
        var tried = new List<string>();
        LoginResponse? login = null;
        try { login = loginJson.Deserialize(AgentJson.Default.LoginResponse); } catch (Exception) { }

        if (login is not null && device.HttpsPort > 0 && device.Pin is { Length: > 0 } pin)
        {
            progress("try.lan");
            tried.Add("lan-sweep");
            foreach (var ip in device.LocalIps)
            {
                if (!ServerAddress.TryParse($"{(ip.Contains(':') ? $"[{ip}]" : ip)}:{device.HttpsPort}", out var address)) continue;
                var connection = new ViewerConnection(address!, pin) { Rung = Rung.LanSweepPinned, Serial = serial, Cloud = cloud, CloudLink = link };
                // The session from the cloud sign-in is the device's own: it is tried on the LAN path as it is.
                if (username is not null)
                {
                    var result = await connection.SignInAsync(username, password, ct);
                    if (result.Failure == ViewerConnection.Failure.None) { connection.Token = result.Login!.Token; return new(connection, result.Login, null, null, Join(tried)); }
                }
                else if (await connection.ReadSerialAsync(login.Token, ct) == serial) { connection.Token = login.Token; return new(connection, login, null, null, Join(tried)); }
                connection.Dispose();
            }
        }

        if (device.PublicHost is { Length: > 0 } host && device.PublicPort > 0 && username is not null)
        {
            tried.Add("direct");
            return new(null, null, "fallback.direct", $"{(host.Contains(':') ? $"[{host}]" : host)}:{device.PublicPort}", Join(tried));
        }

        if (login is null) return new(null, null, "err.password", null, Join(tried));
        if (!device.Online) return new(null, null, "err.cloud.offline", null, Join(tried));
        progress("try.relay");
        tried.Add("relay");
        var relay = RelayConnection.Create(cloud, serial, link, login.Token);
        var (support, message) = await relay.SupportedAsync(ct);
        if (support == RelayConnection.Support.Yes) return new(relay.Connection, login, null, null, Join(tried));
        relay.Connection.Dispose();
        return new(null, null, support == RelayConnection.Support.NeedsUpdate ? "err.ladder.relayupdate" : "err.ladder.failed", message, Join(tried));
    }

    private static async Task<(ViewerConnection? Connection, LoginResponse? Login, string? Rejected)> TryAsync(
        ServerAddress address, string? pin, Rung rung, string serial, string username, string? password, CancellationToken ct)
    {
        var connection = new ViewerConnection(address, pin) { Rung = rung, Serial = serial };
        var result = await connection.SignInAsync(username, password, ct);
        if (result.Failure == ViewerConnection.Failure.None)
        {
            connection.Tls.CommitFirstUse();
            var real = await connection.ReadSerialAsync(result.Login!.Token, ct);
            // Another device now answering at a remembered address is not this one.
            if (real is null || real == serial) { connection.Token = result.Login.Token; return (connection, result.Login, null); }
        }
        connection.Dispose();
        return (null, null, result.Failure == ViewerConnection.Failure.Rejected ? result.Message ?? "" : null);
    }

    private static string Join(List<string> tried) => string.Join(",", tried);
}
