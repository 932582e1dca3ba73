using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Avalonia.Media.Imaging;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>One live-alarm row for the main window.</summary>
public sealed partial class AlarmNotice : ObservableObject
{
    public AlarmNotice(AlarmLiveEvent alarm)
    {
        Alarm = alarm;
        Title = alarm.AlarmName;
        var trigger = Loc.T(AlarmNotices.Trigger(alarm.Trigger));
        // A channel of zero or less has no camera, so the detail is just the trigger. A blank
        // camera name falls back to the channel number.
        Detail = alarm.Channel > 0
            ? string.IsNullOrWhiteSpace(alarm.CameraName)
                ? trigger + " — " + Loc.T("کانال " + PersianDisplay.Digits(alarm.Channel.ToString(System.Globalization.CultureInfo.InvariantCulture)))
                : trigger + " — " + alarm.CameraName
            : trigger;
        // The target stamps `at` on its own clock, so it is read through AlertClock.
        Time = PersianDisplay.Digits(AlertClock.Local(alarm.At).ToString("HH:mm:ss",
            System.Globalization.CultureInfo.InvariantCulture));
    }

    public AlarmLiveEvent Alarm { get; }
    public string Title { get; }
    public string Detail { get; }
    public string Time { get; }
    /// <summary>
    /// Severity matches are exact and case-sensitive. Null or unknown values count as Normal.
    /// </summary>
    public bool Critical => Alarm.Severity == "critical";
    public bool Important => Alarm.Severity == "important";
    public bool Normal => Alarm.Severity != "critical" && Alarm.Severity != "important";

    /// <summary>Whether the alarm came from a camera channel.</summary>
    public bool HasCamera => Alarm.Channel > 0;

    /// <summary>
    /// The thumbnail is set after construction, so HasThumbnail is raised together with it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasThumbnail))]
    private Bitmap? _thumbnail;

    public bool HasThumbnail => Thumbnail is not null;

    internal int Version;
}

public static class AlarmNotices
{
    /// <summary>The live strip's cap.</summary>
    public const int Max = 4;

    /// <summary>Severity ranks worst-first for the banner's tone pick.</summary>
    public static int Rank(string? severity) => severity switch
    {
        "critical" => 2,
        "important" => 1,
        _ => 0
    };

    /// <summary>
    /// The returned text goes through Loc.T in the caller. Unknown or null triggers fall through to
    /// AlarmTriggers.Name.
    /// </summary>
    public static string Trigger(string? trigger) => trigger switch
    {
        "person" => "تشخیص انسان",
        "animal" => "تشخیص حیوان",
        "vehicle" => "تشخیص خودرو",
        "motion" => "حرکت",
        "tamper" => "تغییر تصویر",
        _ => AlarmTriggers.Name(trigger)
    };

    /// <summary>How long a notice shows before it is dropped: critical 30 seconds, every
    /// other kind 15 seconds.</summary>
    public static TimeSpan Lifetime(string? severity) => TimeSpan.FromSeconds(severity == "critical" ? 30 : 15);
}
