namespace Gallenia.Device.Contracts;

/// <summary>
/// Body for <c>POST /api/v1/cameras</c>. Same wire shape as today's
/// <c>local-device</c>'s <c>AddCameraRequest</c> — kept verbatim so the
/// Gallenia Web admin can switch routes without changing the form.
/// </summary>
public sealed record AddCameraRequest(
    string Host,
    string Username,
    string Password,
    string? Name = null,
    bool RequestedEnabled = true,
    bool AudioEnabled = true)
{
    /// <summary>
    /// These optional connection overrides sit outside the positional constructor, so existing
    /// constructor calls compile unchanged; null means the caller gave no value.
    /// </summary>
    public string? RtspUrl { get; init; }
    public int? HttpPort { get; init; }
    public int? RtspPort { get; init; }
    public string? RtspPath { get; init; }

    /// <summary>
    /// Which configured storage device holds this camera's recordings, and
    /// whether it has an enforced disk allocation there. Null = inherit the
    /// device-wide <c>Storage:Path</c> with no per-camera cap (the historical
    /// single-disk behaviour). Standalone only; absorbed under NUC/central.
    /// </summary>
    public CameraStorageAssignment? Storage { get; init; }

    /// <summary>
    /// Which device group this camera belongs to ("hosting scope"); null =
    /// ungrouped (hostable by anyone). Only meaningful for a central-managed
    /// device; field cameras leave it null. Additive/optional — an older
    /// caller omitting it behaves exactly as before.
    /// </summary>
    public Guid? GroupId { get; init; }

    /// <summary>
    /// Defaults to true when the caller omits it.
    /// </summary>
    public bool BrandAuto { get; init; } = true;
    /// <summary>
    /// Nothing in the record ties these to BrandAuto, so a request may carry a brand while
    /// BrandAuto is still true.
    /// </summary>
    public string? Manufacturer { get; init; }
    public string? Model { get; init; }
    public string? BrandKey { get; init; }
    /// <summary>
    /// Same type as the PATCH body's Recording; null here means the request specifies no recording
    /// policy.
    /// </summary>
    public CameraRecordingPolicy? Recording { get; init; }
}

/// <summary>
/// Result envelope from <c>POST /api/v1/cameras</c>,
/// <c>POST /api/v1/cameras/probe</c>, and
/// <c>POST /api/v1/cameras/{id}/test</c>.
/// </summary>
public sealed record CameraTestResult(
    bool Ok,
    string Stage,
    string Message,
    string? RtspUrl = null,
    string? Manufacturer = null,
    string? Model = null);

/// <summary>
/// Body for <c>PATCH /api/v1/cameras/{id}</c>. Same shape as
/// <c>AddCameraRequest</c> minus the required fields.
/// </summary>
public sealed record UpdateCameraRequest(
    string? Name = null,
    string? Host = null,
    string? Username = null,
    string? Password = null,
    bool? RequestedEnabled = null,
    bool? AudioEnabled = null)
{
    /// <summary>
    /// Nullable like every field in this PATCH body, so an omitted value arrives as null and stays
    /// distinguishable from an explicit false.
    /// </summary>
    public bool? Active { get; init; }

    // Optional, additive brand controls.
    // Null = unchanged (never clobbered by an older caller).
    public bool? BrandAuto { get; init; }
    public string? Manufacturer { get; init; }
    public string? Model { get; init; }
    public string? BrandKey { get; init; }

    /// <summary>
    /// Partial recording-policy change (stream-role + storage-tier), strictly
    /// additive: null = unchanged, and a null field inside it likewise leaves
    /// that policy part untouched — so an existing single-stream, unspecified
    /// camera behaves exactly as before. Standalone devices only honour it
    /// today; under NUC recording is intentionally untouched.
    /// </summary>
    public CameraRecordingPolicy? Recording { get; init; }
}
