using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using Gallenia.Device.UI.Windows;
using Gallenia.Device.UI.Windows.Remote;

namespace Gallenia.Tests.Viewer;

/// <summary>A cloud on a loopback port that pairs the code 123456 with the recorder PTK-AB12CD34EF and proxies its
/// agent routes (cameras, playback segments) for the link it handed out.</summary>
internal sealed class LoopbackCloud : IDisposable
{
    private readonly HttpListener _listener = new();

    public LoopbackCloud(JsonObject device)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Base = new Uri($"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/");
        probe.Stop();
        _listener.Prefixes.Add(Base.ToString());
        _listener.Start();
        _ = Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync(); } catch (Exception) { return; }
                var body = await new StreamReader(ctx.Request.InputStream).ReadToEndAsync();
                var linked = ctx.Request.Headers["Authorization"] == "Bearer link-1" && ctx.Request.Headers["X-Gallenia-Session"] == "t-1";
                var (status, reply) = ctx.Request.Url!.AbsolutePath switch
                {
                    "/api/app/v1/pair-code" when body.Contains("\"code\":\"123456\"") => (200, new JsonObject
                    {
                        ["token"] = "link-1", ["login"] = new JsonObject { ["token"] = "t-1" }, ["device"] = device.DeepClone()
                    }.ToJsonString()),
                    "/api/app/v1/pair-code" => (401, "{\"error\":\"wrong code\",\"code\":\"code-or-credentials\"}"),
                    "/api/app/v1/devices/PTK-AB12CD34EF/api/web/live-state" when linked => (200, "{}"),
                    "/api/app/v1/devices/PTK-AB12CD34EF/api/cameras" when linked => (200, "[{\"channel\":4,\"name\":\"Gate\"}]"),
                    "/api/app/v1/devices/PTK-AB12CD34EF/api/playback/segments" when linked => (200, new JsonArray(new JsonObject
                    {
                        ["file"] = "/rec/4/gate.mp4", ["start"] = SegmentStart, ["end"] = SegmentStart.AddHours(1), ["bytes"] = 1000
                    }).ToJsonString()),
                    _ => (404, "{}"),
                };
                var bytes = Encoding.UTF8.GetBytes(reply);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json";
                await ctx.Response.OutputStream.WriteAsync(bytes);
                ctx.Response.Close();
            }
        });
    }

    public Uri Base { get; }

    /// <summary>The recorder's one segment, an hour of channel 4.</summary>
    public static readonly DateTimeOffset SegmentStart = new(2026, 1, 1, 10, 0, 0, TimeSpan.Zero);

    public ViewerCloud Client() => new() { Http = { BaseAddress = Base } };

    public void Dispose() => _listener.Close();
}

[Collection(TestApp.OffTheSession)]
public class TemporaryCodeTests
{
    /// <summary>A temporary code no recorder claims on the LAN pairs through the cloud, and the viewer then reaches the
    /// recorder on the LAN address the cloud reports, pinned to the key it reports.</summary>
    [Fact]
    public async Task TemporaryCodePairsThroughTheCloudAndReachesTheRecorderOnItsLan()
    {
        using var device = new LoopbackDevice();
        using var cloud = new LoopbackCloud(new JsonObject
        {
            ["serial"] = "PTK-AB12CD34EF", ["online"] = true, ["localIps"] = new JsonArray("127.0.0.1"),
            ["lan"] = new JsonObject { ["httpsPort"] = device.Port, ["pin"] = PinnedTls.SpkiPin(device.Certificate) }
        });
        var client = cloud.Client();

        var paired = await TempCodeLogin.PairCodeAsync(client, "123456", "admin", "right", CancellationToken.None);
        var outcome = await SerialLadder.WalkAsync(client, paired.Device.Serial, paired.LinkToken, paired.Login, paired.Device, null, CancellationToken.None);

        using var connection = outcome.Connection;
        Assert.Equal(Rung.LanSweepPinned, connection!.Rung);
        Assert.Equal("t-1", connection.Token);
        await Assert.ThrowsAsync<ViewerCloud.CloudException>(() => TempCodeLogin.PairCodeAsync(client, "654321", "admin", "right", CancellationToken.None));
    }

    [Fact]
    public void TemporaryCodeTakesPersianDigitsAndSixOnly()
    {
        Assert.Equal("123456", TempCodeLogin.Normalize("۱۲۳-۴۵۶"));
        Assert.Null(TempCodeLogin.Normalize("12345"));
        Assert.Equal("123 45", TempCodeLogin.Format("12345"));
    }
}
