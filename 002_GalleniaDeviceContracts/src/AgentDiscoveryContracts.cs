/*
 * Records for listing cameras, adding or updating one, and discovering or importing NVR channels.
 * They are plain data.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

public sealed record CameraInfo(
    Guid CameraId,
    string DisplayName,
    string IpAddress,
    int Port,
    string Login,
    bool AnalyticsEnabled,
    bool RecordingEnabled,
    string RecordingMode,
    double EffectivenessScore);

/// <summary>
/// Only the address, port and credentials are required; analytics and recording default on, with
/// recording mode "virtual" and stream mode "auto".
/// </summary>
public sealed record AddCameraRequest(
    string DisplayName,
    string IpAddress,
    int Port,
    string Login,
    string Password,
    bool AnalyticsEnabled = true,
    bool RecordingEnabled = true,
    string RecordingMode = "virtual",
    string StreamMode = "auto");

public sealed record NvrDiscoverRequest(string HostAddress, int Port, string Login, string Password);
/// <summary>
/// Cameras reuses AddCameraRequest, so each discovered channel has the same shape as a manually
/// added camera.
/// </summary>
public sealed record NvrDiscoverResponse(int ChannelCount, IReadOnlyList<AddCameraRequest> Cameras);

/// <summary>
/// Same fields and defaults as AddCameraRequest.
/// </summary>
public sealed record NvrImportRequest(
    string DisplayName,
    string IpAddress,
    int Port,
    string Login,
    string Password,
    bool AnalyticsEnabled = true,
    bool RecordingEnabled = true,
    string RecordingMode = "virtual",
    string StreamMode = "auto");

/// <summary>
/// No defaults here, so an update must supply every field, password and modes included.
/// </summary>
public sealed record UpdateCameraRequest(
    string DisplayName,
    string IpAddress,
    int Port,
    string Login,
    string Password,
    bool AnalyticsEnabled,
    bool RecordingEnabled,
    string RecordingMode,
    string StreamMode);
