using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Gallenia.Tests.Shell;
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
                    "/api/auth/login" when body.ToString().Contains("\"password\":\"silent\"") => (401, "{}"),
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
public class SignInTests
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

    // A device that refuses the password without a message: the form still says the password was refused.
    [AvaloniaFact]
    public async Task ARefusalWithoutAMessageShowsThePasswordError()
    {
        using var device = new LoopbackDevice();
        var view = new ConnectView(new ViewerPlatform(), ConnectMode.Connect);
        var window = new Window { Content = view };
        window.Show();
        view.TabIp.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        view.ServerBox.Text = $"localhost:{device.Port}";
        view.UserBox.Text = "admin";
        view.PasswordBox.Text = "silent";
        view.ConnectButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        await DeviceUi.Until(() => view.MessageText.Text == ViewerText.Get("err.password"));
        Assert.Contains("invalid", view.PasswordBox.Classes);
        window.Close();
    }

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
}
