namespace Gallenia.Device.Contracts;

/// <summary>
///     The whole device-alarm configuration: the guard's armed switch, the rule catalogue and the per-camera
///     zone material.
/// </summary>
public sealed record AlarmSettings
{
    /// <summary>The guard's "armed" switch.</summary>
    public bool Armed { get; init; } = true;

    /// <summary>The rule catalogue — the system events + custom rules.</summary>
    public AlarmRule[] Alarms { get; init; } = [];

    /// <summary>Per-camera zone material.</summary>
    public AlarmCameraZones[] Zones { get; init; } = [];

    /// <summary>
    ///     True once the rule catalogue was explicitly saved — or migrated from a pre-rules install.
    /// </summary>
    public bool Saved { get; init; }
}
