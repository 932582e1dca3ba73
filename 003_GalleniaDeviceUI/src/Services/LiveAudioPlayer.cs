using System.Diagnostics;
using System.Runtime.Versioning;
using Avalonia.Threading;
using Gallenia.Device.Media;

namespace Gallenia.Device.UI.Services;

/// <summary>
/// Plays audio embedded in the selected RTSP stream through a local ALSA output. It is limited to one
/// process and is stopped whenever camera playback stops or changes.
/// </summary>
[SupportedOSPlatform("linux")]
public sealed class LiveAudioPlayer : ILiveAudio, IDisposable
{
    private Process? _process;
    private string? _url;
    private int _generation;

    public int Channel { get; private set; }

    /// <summary>Raised (on the UI thread) when the audio output could not be opened, so the page can
    /// say the sound is unavailable instead of silently playing video without sound.</summary>
    public event Action<int, string>? Failed;

    /// <summary>
    /// ffmpeg over TCP with only errors logged. Video is discarded and audio is converted to a
    /// 2-channel, 48 kHz stream written to the default ALSA device.
    /// </summary>
    public static ProcessStartInfo StartInfo(string url) =>
        new("ffmpeg")
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardError = true,
            ArgumentList =
            {
                "-nostdin", "-loglevel", "error",
                "-rtsp_transport", "tcp", "-i", url,
                "-vn", "-ac", "2", "-ar", "48000", "-f", "alsa", "default",
            },
        };

    public void Play(int channel, string url)
    {
        // Repeating the current channel and URL does nothing, so rebinding the same camera never
        // restarts ffmpeg and never drops the sound.
        if (channel == Channel && url == _url) return;
        Stop();
        if (channel <= 0 || string.IsNullOrEmpty(url)) return;

        // Read after Stop() has raised the counter. Any later Stop or Play makes this value stale,
        // so this process's observer and failure report then do nothing.
        var generation = _generation;
        try
        {
            // Process.Start can return null. That case is turned into an exception so it is
            // reported like any other failure to start.
            var process = Process.Start(StartInfo(RelayClient.ForConsumer(url, "ui"))) ?? throw new InvalidOperationException();
            _process = process;
            _url = url;
            Channel = channel;
            _ = ObserveAsync(process, channel, generation);
        }
        catch (Exception)
        {
            ReportFailure(channel, generation);
        }
    }

    // Watch output and exit off the UI thread. An output-device failure is reported to the page; any
    // other exit of the still-current process restarts it after a short pause.
    private async Task ObserveAsync(Process process, int channel, int generation)
    {
        var outputFailure = false;
        try
        {
            var drain = DrainErrorsAsync();
            await process.WaitForExitAsync();
            await drain;
        }
        catch (Exception)
        {
        }
        // The pause keeps a stream that keeps dropping from restarting ffmpeg in a tight loop.
        await Task.Delay(2000);
        Dispatcher.UIThread.Post(() =>
        {
            // A stale observer, after a channel switch or a stop, must not touch the current
            // process.
            if (generation != _generation) return;
            if (outputFailure)
            {
                ReportFailure(channel, generation);
                return;
            }
            // Stop() bumps the generation, so the restart branch only ever runs for an involuntary exit.
            var url = _url;
            // The URL was read first because Stop() clears it. Play then starts a new process
            // under a new generation.
            Stop();
            if (url is not null) Play(channel, url);
        });

        async Task DrainErrorsAsync()
        {
            var buffer = new char[2048];
            while (true)
            {
                var count = await process.StandardError.ReadAsync(buffer);
                // Zero means stderr has closed, which happens when the process exits.
                if (count <= 0) break;
                // ALSA is the output device; its errors mean no sound. Other error lines are not surfaced.
                outputFailure |= new string(buffer, 0, count).Contains("alsa", StringComparison.OrdinalIgnoreCase);
            }
        }
    }

    // Only the requested (still current) process may report; a stale failure after a channel switch is
    // ignored, so the message can never refer to the wrong channel.
    private void ReportFailure(int channel, int generation)
    {
        if (generation != _generation) return;
        Stop();
        Failed?.Invoke(channel, "پخش صدا در دسترس نیست؛ خروجی صدا را بررسی کنید.");
    }

    public void Stop()
    {
        // Raised before the kill so the observer of the killed process sees a stale generation and
        // does not restart it.
        _generation++;
        var process = _process;
        _process = null;
        Channel = 0;
        _url = null;
        if (process is null) return;
        try
        {
            // Kills the whole process tree. An exception, such as the process having already
            // exited, is ignored so Dispose still runs.
            process.Kill(true);
        }
        catch (Exception)
        {
        }
        process.Dispose();
    }

    public void Dispose() => Stop();
}
