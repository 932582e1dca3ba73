using System.Net.Http.Json;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text.Json;
using System.Text.Json.Nodes;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Windows.Remote;

namespace Gallenia.Device.UI.Windows;

/// <summary>
/// One route to one device: HTTPS with the device's pinned key (or the cloud relay), the agent client and the
/// media client over it, and the session token once signed in.
/// </summary>
internal sealed class ViewerConnection : IDisposable
{
    public enum Failure { None, Rejected, Unreachable, Timeout, NotSetUp, Tls, UntrustedKey, ChangedKey, WrongDevice, Declined }

    public sealed record Result(Failure Failure, LoginResponse? Login = null, string? Message = null);

    /// <summary>A sign-in that hears nothing for this long is a timeout.</summary>
    private static readonly TimeSpan SignInBudget = TimeSpan.FromSeconds(15);

    public ViewerConnection(ServerAddress server, string? pin = null)
    {
        Server = server;
        Tls = new PinnedTls(server, pin);
        var handler = new SocketsHttpHandler
        {
            ConnectTimeout = TimeSpan.FromSeconds(8),
            PooledConnectionIdleTimeout = TimeSpan.FromSeconds(60),
            UseCookies = false,
        };
        handler.SslOptions.RemoteCertificateValidationCallback = Tls.Validate;
        Pipeline = handler;
        Media = new HttpClient(handler, false) { BaseAddress = server.BaseUri, Timeout = Timeout.InfiniteTimeSpan };
        Agent = AgentClient.CreateRemote(server.BaseUri, handler);
        Rung = Rung.Direct;
    }

    private ViewerConnection(HttpMessageHandler pipeline, string serial, string link, ViewerCloud cloud)
    {
        Server = new ServerAddress(ViewerCloud.BaseUri.Host, ViewerCloud.BaseUri.Port);
        Tls = new PinnedTls(Server);
        Pipeline = pipeline;
        Media = new HttpClient(pipeline, false) { BaseAddress = RelayHandler.Base, Timeout = Timeout.InfiniteTimeSpan };
        Agent = AgentClient.CreateRemote(RelayHandler.Base, pipeline);
        Serial = serial;
        CloudLink = link;
        Cloud = cloud;
        Rung = Rung.Relay;
    }

    /// <summary>A connection whose every request goes through the cloud relay to the device with this serial.</summary>
    public static ViewerConnection OverRelay(RelayHandler handler, string serial, string link, ViewerCloud cloud) =>
        new(handler, serial, link, cloud);

    public ServerAddress Server { get; }
    public PinnedTls Tls { get; }
    public Rung Rung { get; set; }
    public string? Serial { get; set; }
    public string? Token { get; set; }
    public HttpMessageHandler Pipeline { get; }
    public HttpClient Media { get; }
    public AgentClient Agent { get; }
    public ViewerCloud? Cloud { get; set; }
    public string? CloudLink { get; set; }

    /// <summary>"cloud" for a route through the cloud, "local" for a direct one; what the tree's route chip shows.</summary>
    public string RouteKey => Rung is Rung.Relay or Rung.P2p ? "cloud" : "local";

    public async Task<Result> SignInAsync(string username, string? password, CancellationToken ct)
    {
        using var budget = CancellationTokenSource.CreateLinkedTokenSource(ct);
        budget.CancelAfter(SignInBudget);
        try
        {
            using var response = await Media.PostAsJsonAsync("api/auth/login", new { username, password = password ?? "" }, budget.Token);
            var body = await response.Content.ReadAsStringAsync(budget.Token);
            if (response.IsSuccessStatusCode)
            {
                LoginResponse? login = null;
                try { login = JsonSerializer.Deserialize(body, AgentJson.Default.LoginResponse); } catch (JsonException) { }
                if (login is null || string.IsNullOrEmpty(login.Token)) return new(Failure.WrongDevice);
                return new(Failure.None, login);
            }
            string? message = null;
            try { message = JsonNode.Parse(body)?["message"]?.GetValue<string>(); } catch (Exception) { }
            return (int)response.StatusCode switch
            {
                401 or 403 => new(Failure.Rejected, null, message),
                409 => new(Failure.NotSetUp, null, message),
                _ => new(Failure.WrongDevice, null, message),
            };
        }
        catch (OperationCanceledException) when (!ct.IsCancellationRequested) { return new(Failure.Timeout); }
        catch (HttpRequestException exception) when (exception.InnerException is AuthenticationException)
        {
            // The handshake was refused: by the pin when the key differs from the one trusted, else by TLS itself.
            return new(Tls.Last switch
            {
                PinnedTls.Outcome.Changed => Failure.ChangedKey,
                PinnedTls.Outcome.Unknown => Failure.UntrustedKey,
                _ => Failure.Tls,
            });
        }
        catch (HttpRequestException exception) when (exception.InnerException is SocketException || exception.HttpRequestError == HttpRequestError.ConnectionError)
        {
            return new(Failure.Unreachable);
        }
        catch (HttpRequestException) { return new(Failure.Unreachable); }
    }

    /// <summary>The serial the device reports for itself; null when it names none or the read fails.</summary>
    public async Task<string?> ReadSerialAsync(string token, CancellationToken ct)
    {
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, "api/system");
            request.Headers.Authorization = new("Bearer", token);
            using var response = await Media.SendAsync(request, ct);
            if (!response.IsSuccessStatusCode) return null;
            var serial = JsonSerializer.Deserialize(await response.Content.ReadAsStringAsync(ct), AgentJson.Default.SystemInfo)?.DeviceSerial;
            return serial is { Length: > 0 } && DeviceSerial.TryNormalize(serial, out var normal) ? normal : null;
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { throw; }
        catch (Exception) { return null; }
    }

    public void Dispose()
    {
        Media.Dispose();
        Pipeline.Dispose();
    }
}
