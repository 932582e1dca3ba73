using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Gallenia.Device.UI.Windows;
using Gallenia.Device.UI.Windows.Remote;

namespace Gallenia.Tests.Viewer;

internal static class ViewerTestData
{
    /// <summary>The loopback port the LAN probe goes to, where a test answers as a recorder.</summary>
    internal static readonly int DiscoveryPort = FreeUdpPort();

    private static int FreeUdpPort()
    {
        using var probe = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0));
        return ((System.Net.IPEndPoint)probe.Client.LocalEndPoint!).Port;
    }

    /// <summary>The viewer keeps its files under GALLENIA_VIEWER_DATA, read once; the tests give it a folder of their own,
    /// keep the sign-in by serial off the LAN and send the LAN probe to a loopback port.</summary>
    [ModuleInitializer]
    internal static void Init()
    {
        Environment.SetEnvironmentVariable("GALLENIA_VIEWER_DISCOVERY", "127.0.0.1:" + DiscoveryPort);
        Environment.SetEnvironmentVariable("GALLENIA_VIEWER_DATA",
            Path.Combine(Path.GetTempPath(), "gallenia-viewer-tests-" + Environment.ProcessId));
        Environment.SetEnvironmentVariable("GALLENIA_VIEWER_NO_DISCOVERY", "1");
        // The cloud is never reached from a test; were it asked, it would be a closed loopback port.
        Environment.SetEnvironmentVariable("GALLENIA_CLOUD_URL", "https://127.0.0.1:1/");
    }

    internal static X509Certificate2 SelfSigned(string host)
    {
        using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
        var request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256);
        return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
    }
}

[Collection(TestApp.OffTheSession)]
public class LanDiscoveryTests
{
    [Theory]
    [InlineData("ab12cd34ef", "PTK-AB12CD34EF")]
    [InlineData(" ptk-ab12\u200Ccd34ef ", "PTK-AB12CD34EF")]
    [InlineData("serial_01", "SERIAL_01")]
    public void SerialIsNormalised(string text, string serial)
    {
        Assert.True(DeviceSerial.TryNormalize(text, out var normal));
        Assert.Equal(serial, normal);
    }

    [Theory]
    [InlineData("abc")]
    [InlineData("AB#1234567")]
    public void SerialIsRefused(string text) => Assert.False(DeviceSerial.TryNormalize(text, out _));

    [Fact]
    public void DiscoveryAnswerNamesTheDeviceAndItsEndpoints()
    {
        var device = LanDiscovery.Parse("""{"serial":"ab12cd34ef","name":"North","httpsPort":8443,"pin":"p","addresses":["10.0.0.7"]}""",
            System.Net.IPAddress.Parse("10.0.0.9"));
        Assert.NotNull(device);
        Assert.Equal("PTK-AB12CD34EF", device!.Serial);
        // The address the answer came from is tried first.
        Assert.Equal("10.0.0.9:8443", device.Address);
        Assert.Equal(["10.0.0.9:8443", "10.0.0.7:8443"], device.Endpoints.Select(e => e.Display));
        Assert.Null(LanDiscovery.Parse("""{"serial":"x"}""", System.Net.IPAddress.Loopback));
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
}
