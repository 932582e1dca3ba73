namespace Gallenia.Device.Contracts;

/// <summary>Result of testing a camera's own web UI in the browser (the NDTT screening check).</summary>
public record CameraTestResult(
    string Ip,
    int Port,
    bool Https,
    // "ready" = page loaded with no certificate warning, "certificate" = page loaded but the
    // HTTPS certificate needs acceptance, "closed" = refused/reset, like "unreachable" = no route
    string Outcome,
    int LatencyMs,
    IReadOnlyList<string> Protocols);   // scan metadata protocols seen at this address

/// <summary>
/// Only ConcurrentCameraLimit lacks a default, so an omitted value reads as 0. The timeouts are
/// whole seconds and fall back to 3 and 1.
/// </summary>
public record CameraScanRequest(
    int ConcurrentCameraLimit,
    int PingTimeoutSeconds = 3,
    int PortTimeoutSeconds = 1,
    bool UsePing = true,
    IReadOnlyList<int>? CustomPorts = null);

public record ScanPreviewRequest(IReadOnlyList<string>? Ips);

public record SupportLogsResponse(string Path);

/// <summary>
/// VramMb and TotalRamGb use different units: megabytes versus gigabytes.
/// </summary>
public record GraphicsReport(IReadOnlyList<GpuInfo> GpuList, int VramMb, int TotalRamGb);

public record CameraScanStatus(
    int TotalIps,
    int CamerasFound,
    int NonCameras,
    int NonResponding,
    double ElapsedSeconds,
    bool InProgress);
