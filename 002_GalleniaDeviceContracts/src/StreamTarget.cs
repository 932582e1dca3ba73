namespace Gallenia.Device.Contracts;

/// <summary>
/// Columns is a requested grid width; StreamLayout.Shape may override it.
/// </summary>
public sealed record StreamTarget(
    string Id,
    string Name,
    string Service,
    string ServerUrl,
    string Key,
    bool Enabled,
    bool AutoResume,
    Guid[] Cameras,
    int Columns,
    Guid? AudioCamera,
    // StreamPreset identifier; the presets apply to every camera at once.
    string Preset,
    int VideoKbps,
    int Fps,
    bool HasKey = false,
    string Encoder = "auto"
);
