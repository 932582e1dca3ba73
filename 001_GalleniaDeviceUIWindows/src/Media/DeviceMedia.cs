using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using LibVLCSharp.Shared;
using Gallenia.Device.UI.Windows.Remote;
using Gallenia.Logging;

namespace Gallenia.Device.UI.Windows.Media;

/// <summary>LibVLC, loaded once for the process, and the requests the viewer makes for its pictures.
/// The engine is created on first use.</summary>
internal static class DeviceMedia
{
    /// <summary>
    /// ExecutionAndPublication runs CreateEngine once even when first used from several threads. A
    /// null result is kept too, so a failed load is never retried.
    /// </summary>
    private static readonly Lazy<LibVLC?> Engine = new(CreateEngine, LazyThreadSafetyMode.ExecutionAndPublication);

    /// <summary>GALLENIA_VIEWER_HWDEC names the hardware decoder to request; d3d11va when unset, none to request no decoder.</summary>
    private static readonly string Choice = Environment.GetEnvironmentVariable("GALLENIA_VIEWER_HWDEC")?.Trim().ToLowerInvariant() is { Length: > 0 } set ? set : "d3d11va";

    /// <summary>
    /// Read with Volatile.Read by HardwareDecoder and only ever raised with Interlocked.Increment,
    /// so any thread may report an outcome.
    /// </summary>
    private static int _hardwareFailures;
    private static int _hardwareSuccesses;

    /// <summary>GALLENIA_VIEWER_HWDEC_TEST: "fail" gives 0, "fail@N" gives N; anything else gives null.</summary>
    public static int? SimulateHardwareFailureAfter { get; } = Environment.GetEnvironmentVariable("GALLENIA_VIEWER_HWDEC_TEST") switch
    {
        "fail" => 0,
        { } value when value.StartsWith("fail@", StringComparison.Ordinal) && int.TryParse(value.AsSpan(5), out var after) && after >= 0 => after,
        _ => null,
    };

    /// <summary>The shared engine, or null when LibVLC could not be loaded.</summary>
    public static LibVLC? Vlc => Engine.Value;

    /// <summary>The hardware decoder every player asks for; null when none was chosen, or once three failures have been
    /// reported without a single success.</summary>
    public static string? HardwareDecoder => Choice == "none" || (Volatile.Read(ref _hardwareFailures) >= 3 && Volatile.Read(ref _hardwareSuccesses) == 0) ? null : Choice;

    /// <summary>
    /// A single HardwareWorked call keeps the decoder enabled from then on, however many failures
    /// follow.
    /// </summary>
    public static void HardwareFailed() => Interlocked.Increment(ref _hardwareFailures);
    public static void HardwareWorked() => Interlocked.Increment(ref _hardwareSuccesses);

    private static LibVLC? CreateEngine()
    {
        try
        {
            var location = Path.Combine(AppContext.BaseDirectory, "libvlc", "win-x64");
            // The bundled win-x64 folder is used when it exists. Otherwise null leaves the search
            // for the native library to LibVLCSharp.
            Core.Initialize(Directory.Exists(location) ? location : null);
            var options = new List<string>
            {
                "--no-video-title-show", "--no-osd", "--no-snapshot-preview", "--no-stats", "--quiet",
                "--no-avcodec-hurry-up", "--no-drop-late-frames", "--no-skip-frames",
                "--network-caching=1000", "--live-caching=1000", "--file-caching=1000", "--no-lua", "--no-media-library",
                "--swscale-mode=1",
            };
            var extra = Environment.GetEnvironmentVariable("GALLENIA_VIEWER_VLC_ARGS");
            // Split on spaces with no quoting, so one option cannot itself contain a space. These
            // options come after the defaults above.
            if (!string.IsNullOrEmpty(extra)) options.AddRange(extra.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
            var vlc = new LibVLC([.. options]);
            var verbose = Environment.GetEnvironmentVariable("GALLENIA_VIEWER_TRACE_VLC") == "all";
            // Traced only when request tracing is on: warnings, errors and decoder messages, or everything when asked for all.
            if (RequestTrace.Enabled) vlc.Log += (_, entry) =>
            {
                if (verbose || entry.Level >= LogLevel.Warning || DecoderMessage(entry.Message)) RequestTrace.Note($"vlc {entry.Level} {entry.Module}: {entry.Message}");
            };
            // An exit request arms the guarantee that the process really ends.
            if (Application.Current?.ApplicationLifetime is IControlledApplicationLifetime lifetime)
                lifetime.Exit += (_, _) =>
                {
                    RequestTrace.Note("app: lifetime exit");
                    EnsureExit();
                    // "hang" keeps this handler blocked, so the guarantee thread armed just above
                    // has to end the process.
                    if (Environment.GetEnvironmentVariable("GALLENIA_VIEWER_EXIT_TEST") == "hang") Thread.Sleep(Timeout.Infinite);
                };
            if (RequestTrace.Enabled)
            {
                Dispatcher.UIThread.ShutdownStarted += (_, _) => RequestTrace.Note("app: UI dispatcher shutdown started");
                Dispatcher.UIThread.ShutdownFinished += (_, _) => RequestTrace.Note("app: UI dispatcher shutdown finished");
                AppDomain.CurrentDomain.ProcessExit += (_, _) => RequestTrace.Note("app: process exit");
            }
            return vlc;
        }
        catch (Exception error) when (error is DllNotFoundException or VLCException or BadImageFormatException or EntryPointNotFoundException or InvalidOperationException)
        {
            return null;
        }
    }

    /// <summary>Once an exit has been requested, a background thread ends the process if it is still running after this grace.</summary>
    private static readonly TimeSpan ExitGrace = TimeSpan.FromSeconds(5);
    private static int _exiting;

    private static void EnsureExit()
    {
        // Exchange lets only the first exit request start a thread; later ones return at once.
        if (Interlocked.Exchange(ref _exiting, 1) != 0) return;
        // A background thread does not keep the process alive, so a normal exit within the grace
        // simply ends it.
        new Thread(() =>
        {
            Thread.Sleep(ExitGrace);
            RequestTrace.Note($"app: still running {ExitGrace.TotalSeconds:0} s after exit; ending the process");
            // A failing Kill is ignored; nothing else is left to try.
            try { Process.GetCurrentProcess().Kill(); } catch (Exception) { }
        }) { IsBackground = true, Name = "Gallenia exit guarantee" }.Start();
    }

    /// <summary>Engine messages about decoder selection, traced whatever their level.</summary>
    private static bool DecoderMessage(string? message) => message is { } text
        && (text.Contains("hardware decoding", StringComparison.Ordinal) || text.Contains("trying format", StringComparison.Ordinal)
            || text.Contains("chroma:", StringComparison.Ordinal) || text.Contains("middle man", StringComparison.Ordinal) || text.Contains("adapt decoder", StringComparison.Ordinal)
            || text.Contains("D3D11", StringComparison.Ordinal) || text.Contains("DXVA", StringComparison.Ordinal) || text.Contains("hardware acceleration", StringComparison.Ordinal));

    /// <summary>Asks the server for a playback ticket: body in, a ticket out, or the reason there is not one.
    /// Used for both live and recorded pictures, which differ only in the body.</summary>
    public static async Task<MediaTicket> RequestTicketAsync(ViewerConnection connection, JsonObject body, CancellationToken ct)
    {
        // The path is relative, so the media client's base address supplies the host.
        using var request = new HttpRequestMessage(HttpMethod.Post, "api/web/ticket") { Content = JsonContent.Create(body) };
        Authorize(connection, request);
        var response = await connection.Media.SendAsync(request, ct);
        using (response)
        {
            if (!response.IsSuccessStatusCode) throw await ErrorAsync(response, ct);
            var reply = await response.Content.ReadFromJsonAsync<JsonObject>(ct)
                ?? throw new MediaException("دریافت تصویر انجام نشد.");
            var url = reply["url"]?.GetValue<string>() ?? "";
            // The ticket must stay under /api/web/media/ with no ".." or "//". OpenAsync then
            // requests only that prefix on the same host.
            if (!url.StartsWith("/api/web/media/", StringComparison.Ordinal) || url.Contains("..", StringComparison.Ordinal) || url.Contains("//", StringComparison.Ordinal))
                throw new MediaException("نشانی تصویر معتبر نیست.");
            // A missing codec gives an empty string, and missing flags give false.
            return new MediaTicket(url, reply["codec"]?.GetValue<string>() ?? "", reply["transcoding"]?.GetValue<bool>() ?? false, reply["audio"]?.GetValue<bool>() ?? false);
        }
    }

    /// <summary>The picture itself, on the connection's own media client, read as it arrives; anything but a success is
    /// consumed and turned into an error.</summary>
    public static async Task<HttpResponseMessage> OpenAsync(ViewerConnection connection, string url, CancellationToken ct)
    {
        // Trimming the leading slash keeps any path in the client's base address. A rooted path
        // would replace it.
        using var request = new HttpRequestMessage(HttpMethod.Get, url.TrimStart('/'));
        Authorize(connection, request);
        // ResponseHeadersRead returns once headers arrive. On success the caller owns the response
        // and its streaming body and must dispose it.
        var response = await connection.Media.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
        if (response.IsSuccessStatusCode) return response;
        // The failing response is disposed only after ErrorAsync has read its body.
        using (response) throw await ErrorAsync(response, ct);
    }

    /// <summary>Asks the cloud relay for a picture, naming the device, the channel, and either live or a recorded range.
    /// A recording name that cannot be turned into a range is refused before any request is made.</summary>
    public static async Task<MediaTicket> RequestRelayAsync(
        ViewerConnection connection, int channel, bool main, string? file, double offset, CancellationToken ct)
    {
        var cloud = connection?.Cloud;
        // All five values must be present and the token non-empty. Otherwise this fails as
        // Unauthorized before anything is sent.
        if (connection is null || cloud is null || connection.Serial is not { } serial || connection.CloudLink is not { } link || connection.Token is not { Length: > 0 } token) throw new MediaException("برای دیدن تصویر وارد شوید.", System.Net.HttpStatusCode.Unauthorized);
        // A null file means live, and main picks the main or sub stream. Otherwise the file and
        // offset are turned into a from/to range.
        var target = file is null
            ? (object)new { kind = "live", channel, quality = main ? "main" : "sub" }
            : RelayConnection.TryRange(file, offset, out var start, out var end)
                ? new { kind = "playback", channel, from = start, to = end }
                : throw new MediaException("این بخش ضبط از راه ابری در دسترس نیست.");
        // The relay returns only a URL, so the codec is empty and both flags are false.
        try { return new MediaTicket(await cloud.MediaAsync(serial, link, token, target, ct), "", false, false); }
        catch (ViewerCloud.CloudException error) { throw new MediaException(error.Message, (System.Net.HttpStatusCode)error.Status); }
    }

    /// <summary>A relayed picture, on the cloud client with no bearer token in the request. Failures take the same path
    /// as a direct one.</summary>
    public static async Task<HttpResponseMessage> OpenRelayAsync(ViewerConnection connection, string url, CancellationToken ct)
    {
        // Cloud must be set; the null-forgiving operator only silences the compiler. No Authorize
        // here, as the relay request carries no bearer token.
        var response = await connection.Cloud!.Http.GetAsync(url.TrimStart('/'), HttpCompletionOption.ResponseHeadersRead, ct);
        if (response.IsSuccessStatusCode) return response;
        using (response) throw await ErrorAsync(response, ct);
    }

    private static void Authorize(ViewerConnection connection, HttpRequestMessage request)
    {
        // Thrown before the request is sent, with the same Unauthorized status the server would
        // give.
        if (connection.Token is not { Length: > 0 } token) throw new MediaException("برای دیدن تصویر وارد شوید.", System.Net.HttpStatusCode.Unauthorized);
        request.Headers.Authorization = new("Bearer", token);
    }

    private static async Task<MediaException> ErrorAsync(HttpResponseMessage response, CancellationToken ct)
    {
        string? message = null;
        // The body is optional. A non-JSON or empty body just leaves message null.
        try { message = (await response.Content.ReadFromJsonAsync<JsonObject>(ct))?["message"]?.GetValue<string>(); }
        catch (Exception) { }
        // 401 and 429 always get fixed texts, even when the server sent its own message.
        var text = response.StatusCode switch
        {
            System.Net.HttpStatusCode.Unauthorized => "نشست پایان یافته؛ دوباره وارد شوید.",
            System.Net.HttpStatusCode.TooManyRequests => "ظرفیت پخش تصویر تکمیل است؛ یک تصویر را ببندید.",
            _ => message is { Length: > 0 } ? message : "دریافت تصویر انجام نشد.",
        };
        return new MediaException(text, response.StatusCode);
    }
}
