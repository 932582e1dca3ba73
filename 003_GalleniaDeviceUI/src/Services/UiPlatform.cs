using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using System.Diagnostics;
using System.Globalization;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Services;

/// <summary>
/// The UI's boundary to its host. The console build uses <see cref="ConsoleUiPlatform"/>;
/// a browser build supplies its own implementation. App/window code consults this
/// member and never compiles a browser special case inline.
/// </summary>
public interface IUiPlatform
{
    bool IsBrowser { get; }

    /// <summary>The agent session handle.</summary>
    AgentClient CreateAgent();

    IVideoEngine? CreateVideoEngine();

    /// <summary>Live viewport audio.</summary>
    ILiveAudio CreateAudio();

    /// <summary>No-op in a browser; otherwise starts the evdev keyboard and mouse readers.</summary>
    void AttachConsoleInput(Control view);

    void Fullscreen(bool enabled);

    void SessionChanged(string? token);

    Task SaveAsync(TopLevel? top, string name, string contentType, byte[] bytes);

    Task DownloadAsync(string url, string name);

    void PlaybackVolume(double value) { }

    /// <summary>Plays the alarm tone for an alarm severity.</summary>
    void AlarmBeep(string severity) { }

    /// <summary>Restarts the whole app; does nothing unless the host supports it.</summary>
    void Reload() { }

    /// <summary>
    /// The default ignores the agent and forwards only the token.
    /// </summary>
    void SessionChanged(AgentClient agent, string? token)
        => SessionChanged(token);

    IReadOnlyList<ILiveSource>? LiveSources => null;

    event Action LiveSourcesChanged { add { } remove { } }

    object? CreateLiveSidePanel(HomeViewModel home) => null;

    /// <summary>
    /// int.MaxValue means no limit; hosts that cap live streams override these.
    /// </summary>
    int LiveStreamLimit => int.MaxValue;

    int LiveStreamLimitFor(ILiveSource? source) => int.MaxValue;

    int LiveMainStreamLimit => int.MaxValue;

    void ActivateLiveSource(ILiveSource? source)
    {
    }

    IReadOnlyList<SavedLiveView>? ReadLocalLayouts() => null;
    void WriteLocalLayouts(IReadOnlyList<SavedLiveView> layouts)
    {
    }

    string? DownloadFolder => null;

    Task<string?> ChooseDownloadFolderAsync(TopLevel? top) => Task.FromResult<string?>(null);

    /// <summary>
    /// Hosts without folder downloads leave this throwing.
    /// </summary>
    Task<string> DownloadToFolderAsync(string url, string name, IProgress<double>? progress, CancellationToken ct) => throw new NotSupportedException();

    void RevealFile(string path)
    {
    }

    void HoldStreams(IEnumerable<(string CameraId, int Profile)> streams, bool originalAspect)
    {
    }

    /// <summary>
    /// The default ignores the current streams and holds next and previous together, with
    /// duplicates removed.
    /// </summary>
    void HoldNeighbors(IEnumerable<(string CameraId, int Profile)> next, IEnumerable<(string CameraId, int Profile)> previous, bool originalAspect, IEnumerable<(string CameraId, int Profile)>? current = null)
        => HoldStreams(next.Concat(previous).Distinct(), originalAspect);

    Task<bool> WaitForHeldStreamsAsync(TimeSpan timeout, CancellationToken ct) => Task.FromResult(true);

    bool BatchesTileRestarts => false;
    /// <summary>A stored UI preference; null when none is stored.</summary>
    string? ReadPreference(string name) => null;

    /// <summary>Persists a UI preference (best-effort).</summary>
    void WritePreference(string name, string value)
    {
    }

    /// <summary>The hosted viewer role.</summary>
    bool IsViewer => false;

    bool StartApplication(Avalonia.Application app) => false;

    void SignedOut() { }

}

/// <summary>The process-wide platform; defaults to the console implementation.</summary>
public static class UiPlatform
{
    public static bool IsBrowser => Current.IsBrowser;
    public static bool IsViewer => Current.IsViewer;
    /// <summary>
    /// Settable so a browser build can install its own implementation.
    /// </summary>
    public static IUiPlatform Current { get; set; } = new ConsoleUiPlatform();
}

/// <summary>The console shell's implementation of the boundary — local agent,
/// evdev input, ffmpeg alarm tones and the native save dialog.</summary>
public sealed class ConsoleUiPlatform : IUiPlatform
{
    // The device decodes in-process: libVLC supplies the decode loop the tiles and walls run.
    public ConsoleUiPlatform() => NativeVideoDecoder.RunAsync ??= VlcVideoLoop.RunAsync;

    public bool IsBrowser => false;

    public AgentClient CreateAgent() => AgentClient.CreateLocal();
    public IVideoEngine? CreateVideoEngine() => null;
    public ILiveAudio CreateAudio() => new LiveAudioPlayer();

    public void AttachConsoleInput(Control view)
    {
        // The readers get a delegate rather than a top-level because the view may not be attached
        // yet.
        EvdevKeyboard.Start(() => TopLevel.GetTopLevel(view));
        EvdevMouseButtons.Start();
        EvdevMousePointer.Start(() => TopLevel.GetTopLevel(view));
        var top = TopLevel.GetTopLevel(view);
        // Attach the cursor now if the view is in a window, otherwise once it joins one.
        if (top is not null) SoftwareCursor.Attach(top, true);
        else view.AttachedToVisualTree += (_, e) => { if (e.Root is TopLevel t) SoftwareCursor.Attach(t, true); };
    }

    public void Fullscreen(bool enabled)
    {
    }

    // ffmpeg plays the generated tone on the ALSA default device.
    public void AlarmBeep(string severity)
    {
        var tones = AlarmBeepTones(severity);
        var start = new ProcessStartInfo("ffmpeg")
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardError = true
        };
        foreach (var argument in new[] { "-nostdin", "-loglevel", "error", "-f", "lavfi", "-i", tones, "-ac", "2", "-ar", "48000", "-f", "alsa", "default" })
            start.ArgumentList.Add(argument);

        // Failures such as a missing ffmpeg are ignored, so the alarm is just silent.
        try
        {
            var process = Process.Start(start);
            if (process is null) return;
            // Stderr is redirected, so it is drained to keep ffmpeg from blocking on a full pipe.
            // The process is disposed once the stream ends. This is not awaited, so the caller
            // never waits for the tone.
            process.StandardError.ReadToEndAsync().ContinueWith(_ => process.Dispose(), TaskScheduler.Default);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>The lavfi source for an alarm: one 0.18s beep every 0.3s, one to three beeps by severity.</summary>
    public static string AlarmBeepTones(string severity)
    {
        // Any other severity, including null, gives one beep.
        var beeps = severity switch
        {
            "critical" => 3,
            "important" => 2,
            _ => 1
        };
        // For example, "critical" gives 3 × 0.3 = 0.9 s, written "0.9". Invariant culture keeps
        // the dot separator lavfi needs. The volume expression sounds the first 0.18 s of each 0.3
        // s.
        var duration = beeps * 0.3;
        return "sine=frequency=880:sample_rate=48000:duration=" + duration.ToString("0.##", CultureInfo.InvariantCulture) + ",volume='if(lt(mod(t,0.3),0.18),0.6,0)':eval=frame";
    }

    public void SessionChanged(string? token)
    {
    }

    public void HoldStreams(IEnumerable<(string CameraId, int Profile)> streams, bool originalAspect)
        => LiveDecoder.HoldStreams(streams, originalAspect);

    public Task<bool> WaitForHeldStreamsAsync(TimeSpan timeout, CancellationToken ct)
        => LiveDecoder.WaitForHeldStreamsAsync(timeout, ct);

    public Task DownloadAsync(string url, string name) => Task.CompletedTask;

    public async Task SaveAsync(TopLevel? top, string name, string contentType, byte[] bytes)
    {
        var storage = top?.StorageProvider;
        // Without a save-capable storage provider, nothing is saved and no error is raised.
        if (storage is null || !storage.CanSave) return;
        // For example, "clip.mp4" gives the "MP4" type with pattern "*.mp4".
        var extension = Path.GetExtension(name).TrimStart('.');
        var file = await storage.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = "ذخیرهٔ فایل",
            SuggestedFileName = name,
            DefaultExtension = extension,
            FileTypeChoices = [new FilePickerFileType(extension.ToUpperInvariant()) { Patterns = ["*." + extension] }]
        });
        // Null means the user cancelled the dialog.
        if (file is null) return;
        await using var stream = await file.OpenWriteAsync();
        await stream.WriteAsync(bytes);
    }
}
