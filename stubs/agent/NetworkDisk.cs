// Stand-in for the device's agent service: the network disk check behind /api/disks/network. An FTP share is
// tried for real with the framework's FTP client (log in, list the folder, write and remove a probe file); an SMB
// share is checked only by whether its host answers on its port, as the stand-in mounts no share. Only loopback
// hosts are dialled.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Gallenia.Device.Contracts;

namespace Gallenia.Stubs.Agent;

public static class NetworkDisk
{
    /// <summary>"\\host\share\folder" and "//host/share" become "host/share/folder"; an FTP address gets "ftp://" if it has none.</summary>
    public static string Address(NetworkDiskRequest r) => r.Kind == "ftp"
        ? (r.Address.Trim().Contains("://") ? r.Address.Trim() : "ftp://" + r.Address.Trim())
        : r.Address.Trim().TrimStart('\\', '/').Replace('\\', '/');

    public static async Task<NetworkDiskTestResult> TestAsync(NetworkDiskRequest r)
    {
        var address = Address(r);
        var ftp = r.Kind == "ftp";
        if (!Uri.TryCreate(ftp ? address : "smb://" + address, UriKind.Absolute, out var uri) || uri.Host.Length == 0)
            return Failed(address, "", "نشانی معتبر نیست.", null);
        var port = r.Port ?? (uri.Port > 0 ? uri.Port : ftp ? 21 : 445);
        if (ftp) address = new UriBuilder(uri) { Port = port }.Uri.AbsoluteUri; // the edit form shows the address, not the port
        if (!uri.IsLoopback) return Failed(address, uri.Host, "سرور در دسترس نیست.", null);
        var clock = Stopwatch.StartNew();
        try
        {
            using var tcp = new TcpClient();
            await tcp.ConnectAsync(uri.Host, port).WaitAsync(TimeSpan.FromSeconds(3));
        }
        catch (Exception) { return Failed(address, uri.Host, $"سرور روی درگاه {port} پاسخ نداد.", null); }
        var ms = clock.Elapsed.TotalMilliseconds;
        if (!ftp)
            return new(true, "", address, uri.Host, [Path(true, ms, null)], false, false, 0, 0,
                Warning: $"سرور روی درگاه {port} پاسخ داد؛ ورود و نوشتن روی پوشهٔ SMB بررسی نشد.");
        var folder = new UriBuilder(uri) { Port = port, Path = uri.AbsolutePath.TrimEnd('/') + "/" }.Uri;
        var probe = new byte[1 << 20];
        try
        {
            await Ftp(r, folder, WebRequestMethods.Ftp.ListDirectory, null);
            clock.Restart();
            var file = new Uri(folder, ".gallenia-probe-" + Guid.NewGuid().ToString("N")[..8]);
            await Ftp(r, file, WebRequestMethods.Ftp.UploadFile, probe);
            var mbps = probe.Length * 8 / clock.Elapsed.TotalSeconds / 1e6;
            await Ftp(r, file, WebRequestMethods.Ftp.DeleteFile, null);
            var size = r.CapacityBytes ?? 0;
            return new(true, "", address, uri.Host, [Path(true, ms, null)], true, true, size, size, Math.Round(mbps, 1));
        }
        catch (Exception ex) when (ex is WebException or TimeoutException or IOException)
        {
            return Failed(address, uri.Host, ex.Message, ms);
        }
    }

    static NetworkDiskPath Path(bool reachable, double? ms, string? error) =>
        new("lo", "uplink", "wired", "127.0.0.1", true, reachable, ms is { } v ? Math.Round(v, 2) : null, null, true, error!);

    static NetworkDiskTestResult Failed(string address, string server, string error, double? ms) =>
        new(false, error, address, server, [Path(ms is not null, ms, error)], false, false, 0, 0);

#pragma warning disable SYSLIB0014 // FtpWebRequest is the framework's own FTP client
    static async Task Ftp(NetworkDiskRequest r, Uri uri, string method, byte[]? upload)
    {
        var q = (FtpWebRequest)WebRequest.Create(uri);
        q.Method = method;
        q.Credentials = new NetworkCredential(r.Username is { Length: > 0 } u ? u : "anonymous", r.Password ?? "");
        q.UsePassive = r.FtpMode != "active";
        q.Timeout = q.ReadWriteTimeout = 5000;
        if (upload is not null)
            await using (var body = await q.GetRequestStreamAsync().WaitAsync(TimeSpan.FromSeconds(5)))
                await body.WriteAsync(upload).AsTask().WaitAsync(TimeSpan.FromSeconds(10));
        using var res = await q.GetResponseAsync().WaitAsync(TimeSpan.FromSeconds(10));
        await res.GetResponseStream().CopyToAsync(Stream.Null);
    }
#pragma warning restore SYSLIB0014
}
