/*
 * Holds shared constants and helpers for the workspace view model: yes/no, digit and date text
 * routed through PersianDisplay, topic matching, checks that an async result still applies,
 * storage incident descriptions, and saving the camera editor. Saving picks a path by editor mode
 * and calls the agent to add, edit or re-address a camera. It then closes the editor, clears the
 * secret fields, reloads the camera rows and starts a brand watch without waiting for it.
 */
using System.Globalization;
using Avalonia.Media;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    public static readonly TimeSpan PushedFallback = TimeSpan.FromSeconds(30);
    private static readonly TimeSpan CatalogDebounce = TimeSpan.FromMilliseconds(250);
    private static readonly CatalogChoice OtherChoice = new("other", "سایر", null, true);
    /// <summary>
    /// Static, so the limit of three concurrent holders is shared by every instance of this view
    /// model.
    /// </summary>
    private static readonly SemaphoreSlim PreviewGate = new(3);
    private static readonly TimeSpan SnapshotMaxAge = TimeSpan.FromMinutes(5);
    private static readonly TimeSpan DaysMaxAge = TimeSpan.FromMinutes(5);
    private static readonly TimeSpan StatsMaxAge = TimeSpan.FromSeconds(30);
    // رنگ هر کانال در امتداد زمان.
    public static IReadOnlyList<Color> LaneColors { get; } = new[]
    {
        "#14B8A6", "#F59E0B", "#A855F7", "#EC4899", "#3B82F6", "#84CC16", "#EF4444", "#06B6D4",
        "#F97316", "#FACC15", "#6366F1", "#22C55E", "#D946EF", "#0EA5E9", "#F43F5E", "#94A3B8",
    }.Select(Color.Parse).ToArray();

    internal static string YesNo(bool value) => value ? "بله" : "خیر";

    /// <summary>
    /// Interpolated values are formatted with the invariant culture first, so the current culture
    /// never affects the number text before it reaches PersianDisplay.Digits.
    /// </summary>
    internal static string FormatDigits(FormattableString value) => PersianDisplay.Digits(FormattableString.Invariant(value));

    /// <summary>
    /// When all is true the topics sequence is not enumerated at all.
    /// </summary>
    private static bool MatchesTopic(string topic, bool all, IEnumerable<string> topics) => all || topics.Contains(topic);

    /// <summary>
    /// Lets an async load drop its result when the camera list version, the shell session or the
    /// edited channel changed during the await, or when the editor was closed.
    /// </summary>
    private bool IsCameraEditorCurrent(int version, object? session, int channel) =>
        version == _cameraStreamsVersion && Equals(session, _shell.Session) && CameraEditorOpen && channel == _editingCameraChannel;

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private Task SaveCameraAsync() => RunAsync(SaveCameraEditorAsync);

    private async Task SaveCameraEditorAsync()
    {
        // An unrecognised mode makes no agent call but still runs the close-and-reload steps
        // below.
        switch (CameraEditorMode)
        {
            case "add":
                if (CameraNvrMode)
                {
                    await ImportSelectedNvrAsync();
                }
                else
                {
                    // Throwing here leaves the method before the editor is closed, so the form
                    // stays open with its values.
                    if (CameraRtspMode && string.IsNullOrWhiteSpace(CameraRtspLink))
                        throw new InvalidOperationException("پیوند RTSP را وارد کنید.");
                    await Agent.AddCameraAsync(BuildAddRequest());
                }
                break;
            case "edit":
                // Built once because the same policy feeds the update request and the motion check
                // below.
                var recording = BuildRecordingPolicy();
                if (CameraStorageLoaded && StorageAssignmentChanged())
                    await Agent.SetCameraStorageAsync(_editingCameraChannel, StorageAssignment() with { ExpectedCameraId = _storageCameraId });
                await _shell.Agent.UpdateCameraAsync(_editingCameraChannel, WithCameraBrand(new UpdateCameraRequest(
                    NullIfEmpty(CameraName),
                    NullIfEmpty(CameraHost),
                    Credential(CameraUsername),
                    Credential(CameraPassword),
                    CameraRecordingEnabled,
                    CameraAudioEnabled)) with { Recording = recording });
                // Passes null when no folder is selected.
                if (CameraFolder?.Id != _editingCameraGroup)
                    await Agent.MoveCameraGroupAsync(_editingCameraChannel, CameraFolder?.Id);
                if (CameraProcessingLoaded)
                    await SaveCameraProcessingAsync();
                if (CameraMotionLoaded)
                {
                    var motion = BuildMotionCamera();
                    // A policy that records on motion forces motion detection on and turns off
                    // camera events, whatever the editor toggles say.
                    if (RecordingSchedule.UsesMotion(recording))
                        motion = motion with { Enabled = true, PreferCameraEvents = false };
                    await Agent.SaveMotionCameraAsync(motion);
                }
                break;
            case "ip":
                // The prefix must parse as an invariant integer from 1 to 32, so "24" passes while
                // "0" or "33" throw.
                if (!int.TryParse(CameraPrefix, CultureInfo.InvariantCulture, out var prefix) || prefix < 1 || prefix > 32)
                    throw new InvalidOperationException("طول پیشوند شبکه باید بین ۱ تا ۳۲ باشد.");
                await _shell.Agent.ChangeCameraIpAsync(_editingCameraChannel, new CameraIpRequest(CameraIp.Trim(), prefix, CameraGateway.Trim()));
                break;
        }

        CameraEditorOpen = false;
        ResetCameraProfiles();
        // Clears the secret fields so they don't carry into the next editor session.
        CameraPassword = CameraRtspLink = "";
        await LoadCameraRowsAsync();
        // Not awaited, so the success message appears without waiting for the brand watch.
        _ = WatchPendingCameraBrandsAsync();
        Message = "تغییرات دوربین ذخیره شد.";
    }

    /// <summary>
    /// Falls back to a placeholder label when the id is missing from the loaded cameras.
    /// </summary>
    private string CameraLabel(Guid id) =>
        Cameras.FirstOrDefault(c => c.CameraId == id)?.Name ?? "دوربین حذف\u200Cشده";

    internal static string FormatDate(DateTimeOffset at) => PersianDisplay.Date(at, true, false);

    /// <summary>
    /// Adds one line for each lost range and each move. A move target shows the disk label, a
    /// replacement placeholder when a volume but no disk is known, or a no-healthy-disk text. The
    /// gap ends at ResumedAt, else EndedAt, else pending, and a recording span is added only when
    /// resumed.
    /// </summary>
    private string DescribeIncident(StorageIncident incident)
    {
        return DiskLabel(incident.Disk)
            + "\nقطع/خرابی: از " + FormatDate(incident.Start)
            + " تا " + (incident.End is { } end ? FormatDate(end) : "ادامه دارد")
            + string.Concat(incident.LostRanges.Select(r =>
                "\nتصاویر از دست رفته: " + CameraLabel(r.CameraId) + "، از " + FormatDate(r.Start) + " تا " + FormatDate(r.End)))
            + string.Concat(incident.Moves.Select(m =>
                "\n" + CameraLabel(m.CameraId) + " ← "
                + (m.ToVolumeId != null ? (m.ToDisk is { } disk ? DiskLabel(disk) : "هارد جایگزین") : "بدون هارد سالم")
                + "، وقفه ضبط: " + FormatDate(m.At) + " — "
                + (m.ResumedAt is { } resumed ? FormatDate(resumed) : m.EndedAt is { } ended ? FormatDate(ended) : "در انتظار ضبط")
                + (m.ResumedAt is { } from
                    ? "، ضبط از " + FormatDate(from) + " تا " + (m.EndedAt is { } to ? FormatDate(to) : "اکنون")
                    : "")));
    }

    /// <summary>
    /// Requires the same session instance, both the shell and this page on playback, and live
    /// access to the channel; a null session always fails.
    /// </summary>
    private bool IsPlaybackCurrent(object? session, int channel) =>
        session != null
        && ReferenceEquals(session, _shell.Session)
        && _shell.Section == "playback"
        && Section == "playback"
        && _shell.CanAccessLiveChannel(channel);
}
