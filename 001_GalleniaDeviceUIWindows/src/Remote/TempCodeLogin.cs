using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Text.Json.Nodes;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Windows.Remote;

/// <summary>
/// ورود با نام کاربری و کد سه‌و‌سه‌تایی ۶ رقمی دستگاه — هم در شبکهٔ محلی (چند‌پخشِ
/// شناسایی به‌همراهِ آدرس و شناسهٔ دستگاه) و هم در پاتیکا (جفت‌سازی کد). هر دو از سویِ دستگاه
/// تولید و هر ۶۰ ثانیه تغییر می‌کند؛ کاربر فقط آن را وارد می‌کند.
/// </summary>
internal static class TempCodeLogin
{
    /// <summary>پاک‌سازی کد ورودی: فقط ارقام (لاتین و فارسی) و جداکننده را می‌گیرد؛ جز این ⇒ <c>null</c>.</summary>
    public static string? Normalize(string? text)
    {
        var digits = new System.Text.StringBuilder();
        foreach (var c in text ?? "")
        {
            // Spaces, hyphens, no-break spaces and zero-width non-joiners are skipped, so a pasted
            // "123 456" or "123-456" still passes.
            if (c is ' ' or '-' or '\u00A0' or '\u200C') continue;
            if (c is >= '0' and <= '9') digits.Append(c);
            else if (c is >= '\u06F0' and <= '\u06F9') digits.Append((char)('0' + (c - '\u06F0')));
            else if (c is >= '\u0660' and <= '\u0669') digits.Append((char)('0' + (c - '\u0660')));
            else return null;
        }
        // Only exactly six digits are accepted, so null or empty input, five digits or seven
        // digits all give null. For example, "۱۲۳-۴۵۶" becomes "123456".
        return digits.Length == 6 ? digits.ToString() : null;
    }

    public static string Format(string? text)
    {
        // Unlike Normalize, this never rejects input. Non-digits are dropped, Persian and
        // Arabic-Indic digits are converted, and only the first six are kept.
        var digits = new string((text ?? "").Select(c =>
            c is >= '\u06F0' and <= '\u06F9' ? (char)('0' + (c - '\u06F0')) :
            c is >= '\u0660' and <= '\u0669' ? (char)('0' + (c - '\u0660')) : c)
            .Where(char.IsAsciiDigit).Take(6).ToArray());
        // For example, "12345" becomes "123 45", and "12" stays "12".
        return digits.Length <= 3 ? digits : digits[..3] + " " + digits[3..];
    }

    /// <summary>
    /// شناسایی خودکارِ دستگاه‌هایی که همین کد را الان در شبکه نشان می‌دهند. هرکدام یک‌به‌یک با
    /// لاگینِ موقت تأیید می‌شوند (CertPin ثابت می‌ماند)؛ یک شناسه هم در دو آدرسِ شبکه دیده شود
    /// (سیم + Wi‑Fi) یکی حساب می‌شود.
    /// </summary>
    public static async Task<LanResult> FindClaimsAsync(string code, CancellationToken ct)
    {
        IReadOnlyList<DiscoveredDevice> found;
        using (var scan = CancellationTokenSource.CreateLinkedTokenSource(ct))
        {
            // Discovery is capped at eight seconds. If that limit is hit, the result is an empty
            // list; only the caller's own cancellation propagates.
            scan.CancelAfter(TimeSpan.FromSeconds(8));
            try { found = await LanDiscovery.ScanAsync(scan.Token); }
            catch (OperationCanceledException) when (!ct.IsCancellationRequested) { found = []; }
        }

        var claims = new List<LanClaim>();
        bool old = false;
        await Task.WhenAll(found.Where(d => d.WebEnabled).Select(async device =>
        {
            // The first endpoint that answers with success ends the loop for this device, whether
            // or not the code matched.
            foreach (var server in device.Endpoints.Distinct())
            {
                string? seenPin = null;
                using var handler = new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(2) };
                // Records the SPKI pin that was actually presented, so the claim carries it. When
                // a pin is stored for this address, the certificate must match it.
                handler.SslOptions.RemoteCertificateValidationCallback = (_, certificate, _, _) =>
                {
                    if (certificate is null) return false;
                    // A certificate that is not an X509Certificate2 is reloaded from its raw data
                    // so SpkiPin can read it. That copy is disposed here.
                    using var certificate2 = certificate is X509Certificate2
                        ? null
                        : X509CertificateLoader.LoadCertificate(certificate.GetRawCertData());
                    seenPin = PinnedTls.SpkiPin(certificate as X509Certificate2 ?? certificate2!);
                    var expected = ViewerStore.ReadPin(server.Display);
                    return expected is null || expected == seenPin;
                };
                using var http = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(2) };
                try
                {
                    using var r = await http.GetAsync(
                        $"https://{Uri.EscapeDataString(server.Host)}:{server.Port}/api/auth/code-check", ct);
                    // A 401 marks old firmware and stops trying this device's remaining endpoints.
                    if (r.StatusCode == HttpStatusCode.Unauthorized) { old = true; return; }
                    if (r.IsSuccessStatusCode)
                    {
                        var node = await r.Content.ReadFromJsonAsync<JsonObject>(ct);
                        if (string.Equals((string?)node?["code"], code, StringComparison.OrdinalIgnoreCase))
                            lock (claims)
                                if (!claims.Any(c => c.Serial == device.Serial))
                                    claims.Add(new LanClaim(server, seenPin ?? device.Pin, device.Serial));
                        return;
                    }
                }
                catch { }
            }
        }));
        return new LanResult(claims, old);
    }

    public sealed record LanClaim(ServerAddress Server, string Pin, string Serial);

    public sealed record LanResult(IReadOnlyList<LanClaim> Claims, bool SawOldFirmware);

    /// <summary>
    /// ورود از طریق شبکهٔ محلی با کد دستگاه: همان کانالِ نام‌کاربری/رمزعبور، با این تفاوت که به‌جای
    /// <c>code</c> خودِ دستگاه کد سه‌و‌سه‌تایی را می‌فرستد (باید همین‌الان از همین دستگاه دریافت
    /// شده باشد). CertPin ثابت می‌ماند؛ اگر دستگاه عوض شده باشد TLS قطع می‌شود.
    /// </summary>
    public static async Task<(ViewerConnection? Connection, LoginResponse? Login, string? Message)> LanLoginAsync(
        LanClaim claim, string username, string password, string code, CancellationToken ct)
    {
        // Every failure path disposes this connection. Only a successful login hands it to the
        // caller.
        var connection = new ViewerConnection(claim.Server, claim.Pin) { Serial = claim.Serial };
        try
        {
            using var response = await connection.Media.PostAsJsonAsync(
                "api/auth/login", new { username, password, tempCode = code }, ct);
            string body = await response.Content.ReadAsStringAsync(ct);
            if (!response.IsSuccessStatusCode)
            {
                connection.Dispose();
                string? why = null;
                try { why = JsonNode.Parse(body)?["message"]?.GetValue<string>(); } catch (JsonException) { }
                // The server's message is preferred; a body that is not JSON falls back to this
                // text.
                return (null, null, why ?? "نام کاربری یا رمز عبور درست نیست.");
            }
            var login = JsonSerializer.Deserialize(body, AgentJson.Default.LoginResponse);
            if (login is null || string.IsNullOrEmpty(login.Token))
            {
                connection.Dispose();
                // A null message lets the caller show its own wording.
                return (null, null, null);
            }
            connection.Token = login.Token;
            return (connection, login, null);
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException)
        {
            connection.Dispose();
            return (null, null, null); // شبکه‌ای/خرابِ: ابزارِ معمول پیام بهتری با دکمهٔ تلاشِ مجدد می‌دهد.
        }
    }

    /// <summary>
    /// جفت‌سازی پاتیکا با کد سه‌و‌سه‌تایی: دستگاه کد را برای سرور فال می‌زند و نام‌کاربری/رمز او
    /// به‌عنوان کانالِ ورودِ کاربرِ پاتیکا ساخته می‌شود؛ این ابزار همان نام/رمز را با خودِ کد
    /// می‌فرستد. پاسخ <c>{token, login, device}</c> همان حالاتِ ورودِ لینکیِ پاتیکا را می‌دهد
    /// (وصل می‌شویم / می‌خواهیم واردش کنیم) بدون تغییر در مدلِ توکن یک‌طرفه.
    /// </summary>
    public static async Task<ViewerCloud.Paired> PairCodeAsync(
        ViewerCloud cloud, string code, string username, string password, CancellationToken ct)
    {
        var body = new JsonObject
        {
            ["code"] = code,
            ["username"] = username,
            ["password"] = password,
            ["name"] = ("ZenvaZa · " + Environment.MachineName)[..Math.Min(80, 10 + Environment.MachineName.Length)],
            ["installId"] = ViewerStore.InstallId(),
            ["model"] = "Windows " + Environment.OSVersion.Version.ToString(2),
        };
        using var response = await cloud.Http.PostAsync(
            "api/app/v1/pair-code", JsonContent.Create(body), ct);
        var value = await ViewerCloud.ReadAsync(response, ct);
        // A response without a token becomes a CloudException with status 502.
        var token = value?["token"]?.GetValue<string>()
                    ?? throw new ViewerCloud.CloudException("پاسخ سرور پاتیکا معتبر نبود.", 502);
        return new ViewerCloud.Paired(
            token,
            JsonSerializer.Deserialize<JsonElement>(value!["login"]!.ToJsonString()),
            ViewerCloud.DeviceView.Parse(value["device"]!));
    }
}
