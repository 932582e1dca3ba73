using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Gallenia.Device.UI.Windows;

namespace Gallenia.Tests.Viewer;

/// <summary>A recorder's sign-in over HTTPS on a loopback port, with the key it presents switchable.</summary>
internal sealed class LoopbackDevice : IDisposable
{
    private readonly TcpListener _listener = new(IPAddress.Loopback, 0);
    private readonly CancellationTokenSource _stop = new();

    public LoopbackDevice()
    {
        _listener.Start();
        _ = Task.Run(AcceptAsync);
    }

    public X509Certificate2 Certificate { get; set; } = Load(ViewerTestData.SelfSigned("localhost"));
    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    /// <summary>What <c>/api/cameras</c> answers.</summary>
    public string Cameras { get; set; } = "[]";

    /// <summary>What a video ticket's <c>/api/web/media/</c> address serves.</summary>
    public byte[] Media { get; set; } = [];

    public static X509Certificate2 Load(X509Certificate2 certificate) =>
        X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pkcs12), null);

    private async Task AcceptAsync()
    {
        while (!_stop.IsCancellationRequested)
        {
            TcpClient client;
            try { client = await _listener.AcceptTcpClientAsync(_stop.Token); }
            catch (Exception) { return; }
            _ = Task.Run(() => ServeAsync(client));
        }
    }

    private async Task ServeAsync(TcpClient client)
    {
        using var _ = client;
        try
        {
            await using var tls = new SslStream(client.GetStream());
            await tls.AuthenticateAsServerAsync(Certificate);
            var reader = new StreamReader(tls, Encoding.UTF8, false, 1024, leaveOpen: true);
            while (await reader.ReadLineAsync() is { Length: > 0 } requestLine)
            {
                var length = 0;
                var chunked = false;
                for (string? header; (header = await reader.ReadLineAsync()) is { Length: > 0 };)
                {
                    if (header.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(header[15..].Trim());
                    chunked |= header.Equals("Transfer-Encoding: chunked", StringComparison.OrdinalIgnoreCase);
                }
                var body = new StringBuilder();
                for (var size = length; size > 0 || chunked;)
                {
                    if (chunked && (size = Convert.ToInt32(await reader.ReadLineAsync(), 16)) == 0) { await reader.ReadLineAsync(); break; }
                    var part = new char[size];
                    for (var read = 0; read < size;) read += await reader.ReadAsync(part, read, size - read);
                    body.Append(part);
                    if (!chunked) break;
                    await reader.ReadLineAsync();
                }
                var (status, reply) = requestLine.Split(' ')[1] switch
                {
                    "/api/auth/login" when body.ToString().Contains("\"password\":\"right\"") =>
                        (200, "{\"token\":\"t-1\",\"username\":\"admin\",\"role\":\"admin\",\"channels\":[]}"),
                    "/api/auth/login" => (401, "{\"message\":\"wrong password\"}"),
                    "/api/system" => (200, "{\"deviceSerial\":\"PTK-AB12CD34EF\"}"),
                    "/api/cameras" => (200, Cameras),
                    "/api/web/exports/clip" => (200, "clip-bytes"),
                    "/api/web/ticket" when body.ToString() is var b && b.Contains("\"channel\":3") && b.Contains("\"audioOnly\":true") =>
                        (403, "{\"message\":\"camera 3 sends no sound\"}"),
                    "/api/web/ticket" => (200, "{\"url\":\"/api/web/media/1\",\"codec\":\"h264\"}"),
                    "/api/web/media/1" => (200, ""),
                    _ => (404, "{}"),
                };
                var bytes = requestLine.Contains(" /api/web/media/1 ") ? Media : Encoding.UTF8.GetBytes(reply);
                await tls.WriteAsync(Encoding.ASCII.GetBytes($"HTTP/1.1 {status} X\r\nContent-Type: application/json\r\nContent-Length: {bytes.Length}\r\n\r\n"));
                await tls.WriteAsync(bytes);
                await tls.FlushAsync();
            }
        }
        catch (Exception) { }
    }

    public void Dispose()
    {
        _stop.Cancel();
        _listener.Stop();
    }
}

[Collection(TestApp.OffTheSession)]
public class ViewerConnectTests
{
    [Fact]
    public async Task ConnectByAddressPinsTheKeyAndRefusesAChangedOne()
    {
        using var device = new LoopbackDevice();
        Assert.True(ServerAddress.TryParse($"localhost:{device.Port}", out var server));

        using (var wrong = new ViewerConnection(server!))
        {
            var refused = await wrong.SignInAsync("admin", "nope", CancellationToken.None);
            Assert.Equal(ViewerConnection.Failure.Rejected, refused.Failure);
            Assert.Equal("wrong password", refused.Message);
        }

        using (var connection = new ViewerConnection(server!))
        {
            var result = await connection.SignInAsync("admin", "right", CancellationToken.None);
            Assert.Equal(ViewerConnection.Failure.None, result.Failure);
            Assert.Equal("t-1", result.Login!.Token);
            connection.Tls.CommitFirstUse();
            Assert.Equal("PTK-AB12CD34EF", await connection.ReadSerialAsync(result.Login.Token, CancellationToken.None));
        }

        device.Certificate = LoopbackDevice.Load(ViewerTestData.SelfSigned("localhost"));
        using var changed = new ViewerConnection(server!);
        var outcome = await changed.SignInAsync("admin", "right", CancellationToken.None);
        Assert.Equal(ViewerConnection.Failure.ChangedKey, outcome.Failure);
        Assert.NotEqual(ViewerStore.ReadPin(server!.Display), changed.Tls.PresentedPin);
    }

    /// <summary>A saved server that comes back with another key waits for a person (the trust dialog) instead of
    /// retrying as if it were unreachable.</summary>
    [Fact]
    public async Task ASavedServerWhoseKeyChangedWaitsForAPerson()
    {
        using var device = new LoopbackDevice();
        var entry = new Gallenia.Device.UI.Windows.MultiServer.ServerEntry { Method = "ip", Address = $"localhost:{device.Port}", Username = "admin", Remember = true };
        Gallenia.Device.UI.Windows.MultiServer.ServerStore.SavePassword(entry.Id, "right");
        ServerAddress.TryParse(entry.Address, out var server);
        using (var connection = new ViewerConnection(server!))
        {
            await connection.SignInAsync("admin", "right", CancellationToken.None);
            connection.Tls.CommitFirstUse();
        }
        device.Certificate = LoopbackDevice.Load(ViewerTestData.SelfSigned("localhost"));

        using var session = new Gallenia.Device.UI.Windows.MultiServer.ServerSession(entry);
        await Task.WhenAny(session.ReconnectAsync(), Task.Delay(10000));

        Assert.Equal(Gallenia.Device.UI.Windows.MultiServer.ServerState.KeyChanged, session.State);
        Assert.Null(session.NextAttempt);
    }

    /// <summary>Job 39: a recorder answering the LAN probe is listed with its serial, and is signed in to at the address
    /// its answer came from; a server saved by serial that moved there is reconnected and remembered at that address.</summary>
    [Fact]
    public async Task ARecorderFoundOnTheLanIsSignedInToAtItsAddress()
    {
        using var device = new LoopbackDevice();
        using var recorder = new UdpClient(new IPEndPoint(IPAddress.Loopback, ViewerTestData.DiscoveryPort));
        _ = Task.Run(async () =>
        {
            try
            {
                while (true)
                {
                    var probe = await recorder.ReceiveAsync();
                    var answer = $$"""{"serial":"ab12cd34ef","name":"North","httpsPort":{{device.Port}}}""";
                    await recorder.SendAsync(Encoding.UTF8.GetBytes(answer), probe.RemoteEndPoint);
                }
            }
            catch (Exception) { }
        });

        var found = Assert.Single(await Gallenia.Device.UI.Windows.Remote.LanDiscovery.ScanAsync(CancellationToken.None));
        Assert.Equal(("PTK-AB12CD34EF", $"127.0.0.1:{device.Port}"), (found.Serial, found.Address));
        Assert.True(ServerAddress.TryParse(found.Address, out var server));
        using var connection = new ViewerConnection(server!);
        var result = await connection.SignInAsync("admin", "right", CancellationToken.None);
        Assert.Equal("t-1", result.Login!.Token);
        Assert.Equal(found.Serial, await connection.ReadSerialAsync(result.Login.Token, CancellationToken.None));

        // Saved by serial at an address it has left: the reconnect finds it by the LAN probe and remembers where.
        var left = new TcpListener(IPAddress.Loopback, 0);
        left.Start();
        ViewerStore.SaveDevice(new ViewerStore.DeviceProfile(found.Serial, $"127.0.0.1:{((IPEndPoint)left.LocalEndpoint).Port}"));
        left.Stop();
        var entry = new Gallenia.Device.UI.Windows.MultiServer.ServerEntry { Method = "serial", Serial = found.Serial, Username = "admin", Remember = true };
        Gallenia.Device.UI.Windows.MultiServer.ServerStore.SavePassword(entry.Id, "right");
        // The sign-in by serial goes to the LAN for this reconnect alone; no other test runs beside this class.
        Environment.SetEnvironmentVariable("GALLENIA_VIEWER_NO_DISCOVERY", null);
        try
        {
            using var session = new Gallenia.Device.UI.Windows.MultiServer.ServerSession(entry);
            await Task.WhenAny(session.ReconnectAsync(), Task.Delay(10000));
        }
        finally { Environment.SetEnvironmentVariable("GALLENIA_VIEWER_NO_DISCOVERY", "1"); }
        Assert.Equal(found.Address, ViewerStore.ReadDevice(found.Serial)!.Address);
    }

    [Fact]
    public async Task ConnectBySerialUsesTheAddressRememberedForIt()
    {
        using var device = new LoopbackDevice();
        ViewerStore.SaveDevice(new ViewerStore.DeviceProfile("PTK-AB12CD34EF", $"localhost:{device.Port}"));

        var outcome = await Gallenia.Device.UI.Windows.Remote.SerialLadder.ConnectAsync("PTK-AB12CD34EF", "admin", "right", null, CancellationToken.None);

        using var connection = outcome.Connection;
        Assert.NotNull(connection);
        Assert.Equal(Rung.Device, connection!.Rung);
        Assert.Equal("t-1", connection.Token);
        Assert.Equal("local", connection.RouteKey);
    }

    [Fact]
    public async Task DownloadsGoToTheChosenFolderUnderAFreeName()
    {
        using var device = new LoopbackDevice();
        var platform = new ViewerPlatform();
        ServerAddress.TryParse($"localhost:{device.Port}", out var address);
        var connection = new ViewerConnection(address!);
        var login = (await connection.SignInAsync("admin", "right", CancellationToken.None)).Login!;
        var session = platform.Hub.Adopt(new Gallenia.Device.UI.Windows.MultiServer.ServerEntry { Address = address!.Display }, connection, login);
        var folder = Directory.CreateTempSubdirectory("gallenia-downloads-").FullName;
        platform.WritePreference("downloadFolder", folder);
        try
        {
            Assert.Equal(folder, platform.DownloadFolder);
            var first = await platform.DownloadToFolderAsync("/api/web/exports/clip", "Gallenia-clip.mp4", null, CancellationToken.None);
            var second = await platform.DownloadToFolderAsync("/api/web/exports/clip", "Gallenia-clip.mp4", null, CancellationToken.None);
            Assert.Equal(Path.Combine(folder, "Gallenia-clip.mp4"), first);
            Assert.Equal(Path.Combine(folder, "Gallenia-clip (2).mp4"), second);
            Assert.Equal("clip-bytes", await File.ReadAllTextAsync(second));
        }
        finally
        {
            platform.WritePreference("downloadFolder", "");
            session.Dispose();
            Directory.Delete(folder, true);
        }
    }
}
