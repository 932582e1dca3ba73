using System;
using System.Linq;

namespace Gallenia.Device.Contracts;

/// <summary>
/// The event categories an alert rule can be about.
/// </summary>
public static class AlertCategories
{
    /// <summary>Every category, in display order.</summary>
    public static readonly string[] All =
    {
        "motion", "fence", "offline", "online", "recording", "disk", "disk-health", "boot",
        "shutdown", "export", "login", "known", "unknown", "plate", "tamper",
    };

    /// <summary>Whether a category comes from face or plate recognition.</summary>
    public static bool Analytics(string category)
        => category is "known" or "unknown" or "plate";

    /// <summary>Whether a category is a per‑camera event at all.</summary>
    public static bool Camera(string category)
        => category is "motion" or "online" or "export" or "tamper" or "fence" or "known" or "plate" or "offline" or "unknown" or "recording";

    /// <summary>The camera AI feature that must be on for the category to
    /// fire, or null when the category has its own toggle.</summary>
    public static string? Feature(string category)
    {
        // Analytics is checked first, so known, unknown and plate all share the single "analytics"
        // feature switch.
        if (Analytics(category))
        {
            return "analytics";
        }

        // Only "tamper" maps to a feature key named after itself. Every other non-analytics
        // category returns null, meaning it has its own toggle.
        return category == "tamper" ? "tamper" : null;
    }

    /// <summary>Persian display name.</summary>
    public static string Name(string category)
        => category switch
        {
            "fence" => "ورود به فنس مجازی",
            "motion" => "تشخیص حرکت",
            "offline" => "قطع ارتباط دوربین",
            "online" => "اتصال دوباره",
            "recording" => "توقف ضبط / هارد پر",
            "disk" => "خطای هارد",
            "disk-health" => "کاهش سلامت هارد",
            "boot" => "روشن شدن دستگاه",
            "shutdown" => "خاموش شدن دستگاه",
            "export" => "دریافت خروجی دوربین",
            "login" => "ورود ناموفق مکرر",
            "usb" => "فلش USB",
            "known" => "فرد شناخته\u200Cشده",
            "unknown" => "چهرهٔ ناشناس",
            "plate" => "پلاک",
            "tamper" => "دستکاری دوربین (پوشاندن، تار شدن، چرخیدن)",
            _ => category,
        };
}
/// <summary>One alert rule.</summary>
public sealed record AlertRule
{
    /// <summary>A rule for one category on every camera, with an empty schedule.</summary>
    public AlertRule(string Category, bool Enabled = false)
    {
        this.Category = Category;
        this.Enabled = Enabled;
        // Left empty because AllCameras is true. The list only matters once AllCameras is turned
        // off.
        Cameras = [];
        AllCameras = true;
        Schedule = [];
        // 300 seconds is five minutes between repeats per camera. Even with nonstop events that
        // allows 86400 / 300 = 288 alerts a day, so the default cap of 100 is reached first.
        CooldownSeconds = 300;
        DailyCap = 100;
        // A camera must be down for two whole minutes before the offline alert fires, so brief
        // drops stay silent.
        OfflineMinutes = 2;
        Photo = true;
        // Zero means the alert carries at most the photo and no clip.
        ClipSeconds = 0;
        // Empty groups and plates mean the rule matches every person and every plate.
        Groups = [];
        Plates = [];
    }

    /// <summary>The category this rule is for.</summary>
    public string Category { get; init; }

    /// <summary>It is on.</summary>
    public bool Enabled { get; init; }

    /// <summary>Cameras by number. Used when AllCameras is false.</summary>
    public int[] Cameras { get; init; }

    /// <summary>Cameras by stable id.</summary>
    public Guid[] CameraIds { get; init; }

    /// <summary>Watch every camera.</summary>
    public bool AllCameras { get; init; }

    /// <summary>Days and hours this rule is active in.</summary>
    public AlertWindow[] Schedule { get; init; }

    /// <summary>Seconds to wait before firing the same rule again for the
    /// same camera.</summary>
    public int CooldownSeconds { get; init; }

    /// <summary>At most this many alerts per camera per calendar day.</summary>
    public int DailyCap { get; init; }

    /// <summary>Minutes a camera must stay down before an offline alert.</summary>
    public int OfflineMinutes { get; init; }

    /// <summary>Attach a JPEG frame from the moment of detection.</summary>
    public bool Photo { get; init; }

    /// <summary>Seconds of the clip to attach after the event. Zero sends no
    /// video.</summary>
    public int ClipSeconds { get; init; }

    /// <summary>Named watchlists this rule is about. Empty means everyone.</summary>
    public string[] Groups { get; init; }

    /// <summary>Plates from the watchlist. Empty means every plate.</summary>
    public string[] Plates { get; init; }
}

/// <summary>Alert rules and quiet windows.</summary>
public sealed record AlertSettings
{
    /// <summary>Seeded with every category, all off, so the operator sees the
    /// full set and only has to tick what matters.</summary>
    public AlertSettings()
    {
        // Persian default name, shown in every message until the operator changes it.
        DeviceName = "نگهبان";
        // With no windows, no hour is quiet and every fired rule is sent.
        QuietHours = [];
        // One disabled rule per entry of All, in the same order, so a category added to All gets a
        // seeded rule here with no other change.
        Rules = AlertCategories.All
            .Select(c => new AlertRule(c, false))
            .ToArray();
    }

    /// <summary>Shown in every message.</summary>
    public string DeviceName { get; init; }

    /// <summary>Days and hours when no alert is sent even if a rule fires.</summary>
    public AlertWindow[] QuietHours { get; init; }

    /// <summary>One rule per category.</summary>
    public AlertRule[] Rules { get; init; }
}

/// <summary>
/// One fired alert.
/// </summary>
public sealed record AlertHistory
{
    /// <summary>No acknowledgement, no alarm details.</summary>
    public AlertHistory(string Id, string Category, int Channel, DateTimeOffset Time, string Caption, string State, string Message)
    {
        this.Id = Id;
        this.Category = Category;
        this.Channel = Channel;
        this.Time = Time;
        this.Caption = Caption;
        this.State = State;
        this.Message = Message;
    }

    /// <summary>Identifies this alert.</summary>
    public string Id { get; init; }

    /// <summary>The alert category.</summary>
    public string Category { get; init; }

    /// <summary>The camera number.</summary>
    public int Channel { get; init; }

    /// <summary>When the event happened.</summary>
    public DateTimeOffset Time { get; init; }

    /// <summary>Event specific label.</summary>
    public string Caption { get; init; }

    /// <summary>The event state.</summary>
    public string State { get; init; }

    /// <summary>The message text.</summary>
    public string Message { get; init; }

    /// <summary>Stable camera id.</summary>
    public Guid CameraId { get; init; }

    /// <summary>The alarm id.</summary>
    public string AlarmId { get; init; }

    /// <summary>The alarm name.</summary>
    public string AlarmName { get; init; }

    /// <summary>The severity.</summary>
    public string Severity { get; init; }

    /// <summary>True when the message carried a photo.</summary>
    public bool HasPhoto { get; init; }

    /// <summary>Who acknowledged it.</summary>
    public string AckBy { get; init; }

    /// <summary>When it was acknowledged.</summary>
    public DateTimeOffset? AckAt { get; init; }
}
