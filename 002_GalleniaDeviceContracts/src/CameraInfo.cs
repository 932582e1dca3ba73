using System;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Public connection details for a camera. Passwords are intentionally not exposed
/// across the DTO surface; only whether one is set is reported.
/// </summary>
public sealed record CameraInfo(
    int Channel, string Name, string Host, string Username,
    bool HasPassword, bool Enabled, bool Licensed,
    string RtspUrl, string State, string Manufacturer, string Model,
    int Rotation = 0, bool Mirror = false, bool Flip = false,
    Guid CameraId = default,
    Guid? GroupId = null,
    bool AudioEnabled = true,
    bool RequestedEnabled = true,
    UserFeatures? ViewerFeatures = null)
{
    /// <summary>
    /// These init-only strings have no default, so any left out of the initializer stay null.
    /// </summary>
    public string MacAddress { get; init; }
    /// <summary>
    /// Defaults to true, so an initializer that never sets Active yields an active camera; only an
    /// explicit false marks it otherwise.
    /// </summary>
    public bool Active { get; init; } = true;
    public string ManufacturerSource { get; init; }
    public string ModelSource { get; init; }

    // Catalog-driven profile and the probe's read-only result. BrandState is
    // unknown | matches | mismatch | none.
    public string BrandKey { get; init; }
    /// <summary>
    /// Also defaults to true: BrandAuto reads as set unless an initializer passes false.
    /// </summary>
    public bool BrandAuto { get; init; } = true;
    public string BrandState { get; init; }
    public string BrandStateReason { get; init; }

    // Recording posture. Rides the camera rather than a separate
    // keyed-by-channel feed, so a recording sweep can filter on it directly.
    public CameraRecordingPolicy? Recording { get; init; }

    // Managed-switch attachment. Where this camera's drop lands — a
    // switch+port, optionally with how much PoE it draws and what it
    // negotiated. Null while no managed-switch inventory is available.
    public CameraNetworkPlace? NetworkPlace { get; init; }
}
