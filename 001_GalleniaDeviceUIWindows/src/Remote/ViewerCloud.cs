/*
 * Client for a cloud service that pairs this machine with a device by serial and credentials,
 * reads device state, relays device API calls, unpairs, and asks for media URLs. Every call goes
 * through one shared HttpClient rooted at BaseUri and carries the caller's `link` string as a
 * Bearer token. Relayed device calls also carry the session in an X-Gallenia-Session header.
 * ReadAsync is the common exit: it returns parsed JSON on success and turns any other status into
 * a CloudException.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Gallenia.Device.UI.Windows.Remote;

/// <summary>پاتیکا ابر: جفت‌سازی لینکی جهانی و پراکسی ادمین.</summary>
internal sealed class ViewerCloud
{
    /// <summary>
    /// An absolute URL in GALLENIA_CLOUD_URL wins; a missing or relative value falls back to the
    /// built-in address.
    /// </summary>
    public static Uri BaseUri { get; } = Uri.TryCreate(Environment.GetEnvironmentVariable("GALLENIA_CLOUD_URL"), UriKind.Absolute, out var envUrl)
        ? envUrl : new Uri("https://cloud-service.example/");
    /// <summary>
    /// The echo endpoint reuses the cloud host, so overriding the cloud URL moves it too.
    /// </summary>
    public static string EchoHost => BaseUri.Host;
    /// <summary>
    /// Only values 1 to 65535 are accepted, so "0", "70000" or text all yield 3478.
    /// </summary>
    public static int EchoPort => int.TryParse(Environment.GetEnvironmentVariable("GALLENIA_P2P_ECHO_PORT"), out var port) && port is > 0 and < 65536 ? port : 3478;
    public HttpClient Http { get; }

    public ViewerCloud()
    {
        var client = new HttpClient(new SocketsHttpHandler
        {
            ConnectTimeout = TimeSpan.FromSeconds(8),
            PooledConnectionIdleTimeout = TimeSpan.FromSeconds(60),
            AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Brotli,
            UseCookies = false,
        });
        client.BaseAddress = BaseUri;
        // With no overall timeout, each request lasts until its caller's token cancels it; only
        // the connect phase is limited, to 8 seconds.
        client.Timeout = Timeout.InfiniteTimeSpan;
        Http = client;
    }

    /// <summary>
    /// "Gallenia Client · " is 18 characters, so the slice only ever trims when the machine name is
    /// over 62 characters. A 70-character name gives 88 characters, which is cut to 80.
    /// </summary>
    private static object Identity() => new { name = ("Gallenia Client · " + Environment.MachineName)[..Math.Min(80, 18 + Environment.MachineName.Length)], installId = ViewerStore.InstallId(), model = $"Windows {Environment.OSVersion.Version.ToString(2)}" };

    public async Task<Paired> PairLoginAsync(string serial, string username, string password, CancellationToken ct)
    {
        // The identity object is turned into a mutable JsonObject so the serial and credentials
        // can sit beside name, installId and model in one body.
        var body = JsonSerializer.SerializeToNode(Identity())!.AsObject();
        body["serial"] = serial; body["username"] = username; body["password"] = password;
        using var response = await Http.PostAsync("api/app/v1/pair-login", JsonContent.Create(body), ct);
        // A success response whose body is empty, invalid or JSON null becomes a 502
        // CloudException here.
        var data = await ReadAsync(response, ct)
            ?? throw new CloudException("پاسخ سرور پاتیکا معتبر نبود.", 502, null);
        var token = data["token"]?.GetValue<string>()
            ?? throw new CloudException("پاسخ سرور پاتیکا معتبر نبود.", 502, null);
        return new Paired(token,
            JsonSerializer.Deserialize<JsonElement>(data["login"]!.ToJsonString()),
            DeviceView.Parse(data["device"]));
    }

    public async Task<DeviceView> DeviceAsync(string serial, string link, CancellationToken ct)
    {
        // The serial is escaped so that characters such as '/' cannot split it into extra path
        // segments.
        using var request = new HttpRequestMessage(HttpMethod.Get, $"api/app/v1/devices/{Uri.EscapeDataString(serial)}");
        request.Headers.Authorization = new("Bearer", link);
        using var response = await Http.SendAsync(request, ct);
        return DeviceView.Parse(await ReadAsync(response, ct));
    }

    /// <summary>
    /// The request is returned unsent, and the caller owns it. A path of "/auth/login" becomes
    /// devices/{serial}/api/auth/login, because leading slashes are trimmed.
    /// </summary>
    public HttpRequestMessage Forward(string serial, string link, string? session,
        HttpMethod method, string pathAndQuery, HttpContent? content = null)
    {
        var request = new HttpRequestMessage(method,
            $"api/app/v1/devices/{Uri.EscapeDataString(serial)}/api/{pathAndQuery.TrimStart('/')}") { Content = content };
        request.Headers.Authorization = new("Bearer", link);
        // An empty or null session adds no header, which is how LoginAsync calls before any
        // session exists.
        if (!string.IsNullOrEmpty(session)) request.Headers.TryAddWithoutValidation("X-Gallenia-Session", session);
        return request;
    }

    public async Task<JsonElement> LoginAsync(string serial, string link, string username, string password, CancellationToken ct)
    {
        using var request = Forward(serial, link, null, HttpMethod.Post, "auth/login", JsonContent.Create(new { username, password }));
        using var response = await Http.SendAsync(request, ct);
        return JsonSerializer.Deserialize<JsonElement>((await ReadAsync(response, ct))!.ToJsonString());
    }

    public async Task<JsonNode?> PostAsync(string serial, string link, string session, string path, object? body, CancellationToken ct)
    {
        using var request = Forward(serial, link, session, HttpMethod.Post, path, JsonContent.Create(body));
        using var response = await Http.SendAsync(request, ct);
        return await ReadAsync(response, ct);
    }

    /// <summary>
    /// Best effort: the delete gets a fixed 4-second budget, its status is never checked, and every
    /// exception is swallowed.
    /// </summary>
    public async Task UnpairAsync(string serial, string link)
    {
        try
        {
            using var budget = new CancellationTokenSource(TimeSpan.FromSeconds(4));
            using var request = new HttpRequestMessage(HttpMethod.Delete, $"api/app/v1/devices/{Uri.EscapeDataString(serial)}");
            request.Headers.Authorization = new("Bearer", link);
            using var response = await Http.SendAsync(request, budget.Token);
        }
        catch (Exception) { }
    }

    public async Task<string> MediaAsync(string serial, string link, string session, object body, CancellationToken ct)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, $"api/app/v1/devices/{Uri.EscapeDataString(serial)}/media") { Content = JsonContent.Create(body) };
        request.Headers.Authorization = new("Bearer", link);
        request.Headers.TryAddWithoutValidation("X-Gallenia-Session", session);
        using var response = await Http.SendAsync(request, ct);
        // A missing url field becomes "", which then fails the prefix check below.
        var url = (await ReadAsync(response, ct))?["url"]?.GetValue<string>() ?? "";
        // Only relative paths under /api/app/v1/media/ without ".." are returned. An absolute URL
        // or "/api/app/v1/media/../x" is rejected with 502.
        if (!url.StartsWith("/api/app/v1/media/", StringComparison.Ordinal) || url.Contains(".."))
            throw new CloudException("نشانی پخش معتبر نیست.", 502, null);
        return url;
    }

    /// <summary>
    /// A body that does not parse is treated as null. On failure, the message comes from "error",
    /// then "message", then fixed text, along with the HTTP status and any "code" field.
    /// </summary>
    public static async Task<JsonNode?> ReadAsync(HttpResponseMessage response, CancellationToken ct)
    {
        JsonNode? body = null;
        try { body = JsonNode.Parse(await response.Content.ReadAsStringAsync(ct)); } catch (JsonException) { }
        if (response.IsSuccessStatusCode) return body;
        throw new CloudException(body?["error"]?.GetValue<string>() ?? body?["message"]?.GetValue<string>() ?? "سرور پاتیکا درخواست را نپذیرفت.", (int)response.StatusCode, body?["code"]?.GetValue<string>());
    }

    public sealed record DeviceView(string Serial, bool Online, bool Remote, bool TunnelConnected, IReadOnlyList<string> LocalIps, int HttpsPort, string? Pin, string? PublicHost, int PublicPort)
    {
        /// <summary>
        /// Tolerates a null node and missing fields, which yields an empty serial, false flags and
        /// zero ports. Non-string IP entries are dropped, and at most 8 IPs are kept.
        /// </summary>
        public static DeviceView Parse(JsonNode? node)
        {
            var lan = node?["lan"];
            return new(node?["serial"]?.GetValue<string>() ?? "", node?["online"]?.GetValue<bool>() == true,
                node?["remote"]?.GetValue<bool>() == true, node?["tunnelConnected"]?.GetValue<bool>() == true,
                node?["localIps"]?.AsArray().Select(i => i?.GetValue<string>()).OfType<string>().Take(8).ToArray() ?? [],
                lan?["httpsPort"]?.GetValue<int>() ?? 0, lan?["pin"]?.GetValue<string>(), lan?["publicHost"]?.GetValue<string>(), lan?["publicPort"]?.GetValue<int>() ?? 0);
        }
    }
    public sealed record Paired(string LinkToken, JsonElement Login, DeviceView Device);
    /// <summary>
    /// Status holds the HTTP code, or 502 for malformed replies, so callers can tell rejection from
    /// bad data.
    /// </summary>
    public sealed class CloudException(string message, int status, string? code = null) : Exception(message)
    {
        public int Status { get; } = status;
        public string? Code { get; } = code;
    }
}
