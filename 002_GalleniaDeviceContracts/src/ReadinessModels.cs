/*
 * Diagnostic shapes for camera port tests, subnet scans, support logs and graphics reports.
 * CameraScanStatus tracks scan progress and may list CameraCandidate results.
 */
namespace Gallenia.Device.Contracts;

/// <summary>Camera streaming diagnostics for the factory/maintenance screen.</summary>
public sealed class CameraTestResult
{
    public required string HostAddress { get; init; }
    public required bool IsOnline { get; init; }
    public required string Status { get; init; }
    public required string Message { get; init; }
    public required int PortsChecked { get; init; }
    public required int PortsOpen { get; init; }
    /// <summary>
    /// Every member is required, and nothing checks that PortsOpen equals the length of OpenPorts.
    /// </summary>
    public required IReadOnlyList<OpenPort> OpenPorts { get; init; }
}

public sealed class CameraScanRequest
{
    /// <summary>
    /// DeepScan defaults to true here but to false in ScanPreviewRequest. The port lists stay null
    /// unless they are given.
    /// </summary>
    public bool DeepScan { get; init; } = true;
    public IReadOnlyList<int>? RtspPorts { get; init; }
    public IReadOnlyList<int>? HttpPorts { get; init; }
}

/// <summary>Local-subnet scan — only deterministic Melbelia/NVR owner beacons count.</summary>
public sealed class ScanPreviewRequest
{
    public bool DeepScan { get; init; }
}

/// <summary>Read-only support logs, capped by cap, scrubbed of secrets and IPs.</summary>
public sealed class SupportLogsResponse
{
    public required string DevicePublicId { get; init; }
    public required string GeneratedAt { get; init; }
    public required string Text { get; init; }
    /// <summary>
    /// All four members are required. GeneratedAt is a string.
    /// </summary>
    public required int SourceCount { get; init; }
}

/// <summary>Desktop graphics details plus a live D3D11 render measurement.</summary>
public sealed class GraphicsReport
{
    public GpuInfo? WindowsAdapter { get; init; }
    public string? OpenGlVersion { get; init; }
    public string? OpenGlRenderer { get; init; }
    /// <summary>
    /// Render is required; the adapter and OpenGL details are nullable.
    /// </summary>
    public required UiRenderReport Render { get; init; }
}

public sealed class CameraScanStatus
{
    public Guid ScanId { get; init; }
    public bool Active { get; init; }
    public string Stage { get; init; } = "Queued";
    public int Percent { get; init; }
    public string Message { get; init; } = string.Empty;
    /// <summary>
    /// HostsScanned and HostCount are separate from Percent; for example, 64 of 256 hosts is a
    /// quarter, but Percent is not computed from them here.
    /// </summary>
    public int HostsScanned { get; init; }
    public int HostCount { get; init; }
    public IReadOnlyList<CameraCandidate>? Cameras { get; init; }
}
