namespace Gallenia.Device.Contracts;

/// <summary>
///     One rule of the alarm catalogue: the named system events plus unlimited custom rules, each with its own
///     trigger conditions, camera scope, schedule, destinations and actions. <see cref="Id" /> stays a plain
///     string ("motion", "loop:<camera-id>", "rule-…") so the wire format and user data are independent of the
///     catalogue.
/// </summary>
public sealed record AlarmRule(string Id, string Name, bool Enabled = true)
{
    /// <summary>The badge colour — "critical" / "important" / "info".</summary>
    public string Severity { get; init; } = "important";

    /// <summary>Canonical trigger names this rule reacts to; empty = its own canonical trigger(s).</summary>
    public string[] Triggers { get; init; } = [];

    /// <summary>Camera scope: true = every camera (incl. ones added later).</summary>
    public bool AllCameras { get; init; } = true;

    /// <summary>Scoped camera slot indices — used when <see cref="AllCameras" /> is false.</summary>
    public int[] Cameras { get; init; } = [];

    /// <summary>Scoped camera ids — native Sıra-71 user-camera ids.</summary>
    public Guid[] CameraIds { get; init; }

    /// <summary>Scoped named detection zones — empty = every zone.</summary>
    public string[] Zones { get; init; } = [];

    /// <summary>When the rule is active — empty = always.</summary>
    public AlertWindow[] Schedule { get; init; } = [];

    /// <summary>The rule only raises while the whole site is armed.</summary>
    public bool ArmedOnly { get; init; }

    /// <summary>The destinations set.</summary>
    public AlarmDestinations Destinations { get; init; } = new();

    /// <summary>Capture a snapshot and store it on the incident.</summary>
    public bool Photo { get; init; } = true;

    /// <summary>Seconds of clip surrounding the trigger.</summary>
    public int ClipSeconds { get; init; }

    /// <summary>Per (camera × rule) cooldown.</summary>
    public int CooldownSeconds { get; init; } = 120;

    /// <summary>Max raised alerts per day for this rule.</summary>
    public int DailyCap { get; init; } = 100;

    /// <summary>Minutes a camera must be unreachable before it counts as offline (0 = immediately).</summary>
    public int OfflineMinutes { get; init; } = 2;

    /// <summary>Custom: camera group ids it applies to — empty = group-independent.</summary>
    public string[] Groups { get; init; } = [];

    /// <summary>Custom: license-plate list — empty = every plate, not restricted.</summary>
    public string[] Plates { get; init; } = [];

    /// <summary>True for a rule migrated from the pre-rules single switch.</summary>
    public bool Legacy { get; init; }
}
