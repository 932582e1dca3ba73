using System;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json.Nodes;
using Avalonia.Threading;
using LibVLCSharp.Shared;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Windows.Media;

// One channel's sound from a running source: requests an audio-only ticket for the channel,
// pulls the raw 16 kHz mono PCM stream and plays it through LibVLC.
//
// Lifecycle: Play(channel > 0, source) starts; Play with a different channel or variant restarts;
// Play(0) / Stop / Dispose stops. Playback errors are reported through Failed so the UI can reset.
internal sealed class WindowsLiveAudio : ILiveAudio, IDisposable
{
    private readonly ViewerPlatform _platform;
    private CancellationTokenSource? _cts;
    private bool _main;

    public int Channel { get; private set; }
    public event Action<int, string>? Failed;

    public WindowsLiveAudio(ViewerPlatform platform) => _platform = platform;

    // A `web-main:` prefix selects the web camera's main variant; the variant is part of the
    // source identity, so switching variants on the same channel number restarts the pull.
    public void Play(int channel, string? source)
    {
        bool main = source?.StartsWith("web-main:", StringComparison.Ordinal) == true;
        // Repeating the current channel and variant is a no-op; so is Play(0) when already
        // stopped.
        if (channel == Channel && main == _main) return;
        StopCurrent();
        Channel = channel;
        _main = main;
        if (channel <= 0) return;
        // The runner keeps its own token, so a later Play that replaces _cts cancels only the old
        // run.
        var cts = _cts = new CancellationTokenSource();
        _ = Task.Run(() => RunAsync(channel, main, cts.Token));
    }

    private async Task RunAsync(int channel, bool main, CancellationToken ct)
    {
        try
        {
            var conn = _platform.ConnectionFor(channel, native: false);
            var vlc = DeviceMedia.Vlc;
            if (conn is null || vlc is null) throw new MediaException("پخش صدا در دسترس نیست.");
            var args = new JsonObject
            {
                ["channel"] = LiveChannels.Device(channel),
                ["main"] = main,
                ["audioOnly"] = true,
            };
            var ticket = await DeviceMedia.RequestTicketAsync(conn, args, ct);
            using var response = await DeviceMedia.OpenAsync(conn, ticket.Url, ct);
            await using var stream = await response.Content.ReadAsStreamAsync(ct);
            using var input = new NetworkInput(stream, stall: TimeSpan.FromSeconds(15), ct);
            using var mediaInput = new StreamMediaInput(input);
            using var media = new LibVLCSharp.Shared.Media(vlc, mediaInput);
            // Raw PCM has no header, so the demuxer is told the format: 1 channel, 16000 Hz,
            // 16-bit little-endian, which is 32000 bytes per second.
            foreach (var option in new[] { ":demux=rawaud", ":rawaud-channels=1", ":rawaud-samplerate=16000", ":rawaud-fourcc=s16l", ":no-video" })
                media.AddOption(option);
            using var player = new MediaPlayer(vlc);
            // Asynchronous continuations keep the code after the wait off the LibVLC event
            // callback thread.
            var finished = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            player.EndReached += (_, _) => finished.TrySetResult();
            player.EncounteredError += (_, _) => finished.TrySetResult();
            Exception? playbackError = null;
            try
            {
                if (!player.Play(media)) throw new MediaException("پخش صدا در دسترس نیست.");
                await finished.Task.WaitAsync(ct);
            }
            catch (Exception ex) { playbackError = ex; } // capture before the async Stop awaits
            // Stop off-thread, then dispose on this runner.
            await Task.Run(player.Stop);
            if (playbackError is not null) throw playbackError;
            // The stream ended without a stop request, so the source dropped and the UI is told.
            if (!ct.IsCancellationRequested)
                Fail(channel, "پخش صدا قطع شد؛ دوباره دکمهٔ صدا را بزنید.");
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested) { }
        catch (Exception ex)
        {
            // A cancelled run was stopped on purpose and reports nothing.
            if (!ct.IsCancellationRequested)
                Fail(channel, ex is MediaException ? ex.Message : "پخش صدا در دسترس نیست؛ دوباره تلاش کنید.");
        }
    }

    private void Fail(int channel, string message) => Dispatcher.UIThread.Post(() =>
    {
        // Failures are posted from the runner, so a stale run must not reset a newer channel's
        // playback.
        if (Channel != channel) return; // a different channel took over
        StopCurrent();
        // Clearing Channel lets a later Play with the same channel restart instead of returning
        // early.
        Channel = 0;
        Failed?.Invoke(channel, message);
    });

    private void StopCurrent() { _cts?.Cancel(); _cts = null; }

    public void Stop() => Play(0, null);
    public void Dispose() => Stop();
}
