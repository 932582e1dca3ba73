namespace Gallenia.Device.Contracts;

/// <summary>Triggers, categories and Persian labels of the alert taxonomy.</summary>
public static class AlarmTriggers {
    /// <summary>Every known trigger; subscriber filters pick them from these strings.</summary>
    public static readonly string[] All = [
        "motion", "person", "animal", "vehicle", "tamper", "fence",
        "known", "unknown", "plate",
        "offline", "online", "recording", "disk", "disk-health",
        "boot", "shutdown", "login", "export"
    ];

    /// <summary>Object-class trigger: person, animal or vehicle.</summary>
    public static bool Object(string trigger) => trigger is "person" or "animal" or "vehicle";
    /// <summary>Motion or an object-class trigger.</summary>
    public static bool Zoned(string trigger) => trigger == "motion" || Object(trigger);
    /// <summary>Snapshot may be attached to the message.</summary>
    public static bool Picture(string trigger) =>
        Zoned(trigger)
        || trigger is "fence" or "tamper" or "known" or "unknown" or "plate";

    /// <summary><see cref="Object"/> or a camera category of <see cref="AlertCategories"/>.</summary>
    public static bool Camera(string trigger) => Object(trigger) || AlertCategories.Camera(trigger);
    /// <summary>Feature of <paramref name="trigger"/> as <see cref="AlertCategories"/> defines it.</summary>
    public static string? Feature(string trigger) => AlertCategories.Feature(trigger);

    /// <summary>Persian operator label, also the inline-keyboard button text.</summary>
    public static string Name(string trigger) => trigger switch {
        "person" => "انسان",
        "animal" => "حیوان",
        "vehicle" => "خودرو",
        "motion" => "حرکت",
        "tamper" => "تغییر تصویر (پوشاندن، تار شدن، چرخیدن)",
        "fence" => "فنس مجازی دوربین",
        _ => AlertCategories.Name(trigger),
    };

    /// <summary>Persian operator label for a severity rung ("important" is the implicit base rung; "critical" outranks it).</summary>
    public static string SeverityName(string severity) => severity switch {
        "critical" => "بحرانی",
        "normal" => "عادی",
        _ => "مهم",
    };

    /// <summary>Severity rung as alert emoji.</summary>
    public static string SeverityMark(string severity) => severity switch {
        "critical" => "🔴",
        "normal" => "🔵",
        _ => "🟠",
    };

    /// <summary>The severity rungs, least to most urgent.</summary>
    public static readonly string[] Severities = ["normal", "important", "critical"];
}
