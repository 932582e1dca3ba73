using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json.Nodes;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Windows;
using Gallenia.Device.UI.Windows.MultiServer;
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
public class ViewerRulesTests
{
    [Theory]
    [InlineData("https://10.0.0.5:8443/", "10.0.0.5", 8443)]
    [InlineData("  nvr.local ", "nvr.local", 443)]
    [InlineData("[fe80::1]:444", "fe80::1", 444)]
    public void AddressParsingNormalises(string text, string host, int port)
    {
        Assert.True(ServerAddress.TryParse(text, out var address));
        Assert.Equal(new ServerAddress(host, port), address);
    }

    [Theory]
    [InlineData("10.0.5")]
    [InlineData("10.0.0.5:0")]
    [InlineData("nvr.local/admin")]
    public void AddressParsingRefuses(string text) => Assert.False(ServerAddress.TryParse(text, out _));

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

    [Fact]
    public void TemporaryCodeTakesPersianDigitsAndSixOnly()
    {
        Assert.Equal("123456", TempCodeLogin.Normalize("۱۲۳-۴۵۶"));
        Assert.Null(TempCodeLogin.Normalize("12345"));
        Assert.Equal("123 45", TempCodeLogin.Format("12345"));
    }

    [Fact]
    public void StreamLimitIsClampedAndStored()
    {
        StreamLimits.Set(100);
        Assert.Equal(StreamLimits.Max, StreamLimits.Total);
        StreamLimits.Set(3);
        Assert.Equal(StreamLimits.Min, StreamLimits.Total);
        Assert.Equal("16", ViewerStore.ReadPreference("streamLimit"));
        StreamLimits.Set(StreamLimits.Default);
    }

    [Fact]
    public async Task RelayRangeIsAtMostThirtyMinutesInsideTheSegment()
    {
        // The segments a relayed agent lists are the ones the range is taken from.
        using var cloud = new LoopbackCloud(new JsonObject { ["serial"] = "PTK-AB12CD34EF" });
        using var connection = RelayConnection.Create(cloud.Client(), "PTK-AB12CD34EF", "link-1", "t-1").Connection;
        connection.Agent.SetSessionToken("t-1");
        var start = LoopbackCloud.SegmentStart;
        var file = Assert.Single(await connection.Agent.GetPlaybackSegmentsAsync(4, start, start.AddHours(1))).File;

        Assert.True(RelayConnection.TryRange(file, 90, out var from, out var to));
        Assert.Equal(start.AddSeconds(90), from);
        Assert.Equal(start.AddSeconds(90).AddMinutes(30), to);
        Assert.False(RelayConnection.TryRange(file, 3700, out _, out _));
        Assert.False(RelayConnection.TryRange("unknown.mp4", 0, out _, out _));
    }

    [Fact]
    public void TreeCameraStateOrder()
    {
        var camera = new CameraInfo(1, "Gate", "10.0.0.9", "admin", true, true, true, "", "recording", "", "");
        Assert.Equal("offline", ServerTree.CameraState(false, camera, null));
        Assert.Equal("license", ServerTree.CameraState(true, camera with { Licensed = false }, null));
        Assert.Equal("off", ServerTree.CameraState(true, camera with { Active = false }, null));
        Assert.Equal("recording", ServerTree.CameraState(true, camera, null));
        Assert.Equal("offline", ServerTree.CameraState(true, camera, "auth-failed"));
    }

    [Fact]
    public async Task UnreachableServerRetriesOnTheBackoffSchedule()
    {
        var entry = new ServerEntry { Method = "ip", Address = "127.0.0.1:1", Username = "admin", Remember = true };
        ServerStore.SavePassword(entry.Id, "secret");
        using var session = new ServerSession(entry);
        _ = session.ReconnectAsync();
        for (var i = 0; i < 200 && session.State != ServerState.Offline; i++) await Task.Delay(50);
        Assert.Equal(ServerState.Offline, session.State);
        Assert.Equal("err.unreachable", session.Detail);
        // The first retry waits 2 s plus up to a second of jitter.
        var wait = session.NextAttempt!.Value - DateTimeOffset.Now;
        Assert.InRange(wait.TotalSeconds, 1, 3.1);
    }
}
