/*
 * Immutable alarm settings: named zones made of motion-mask boxes, grouped by camera channel, plus
 * flags choosing where alarms go.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

public sealed record AlarmZone(
    string Id,
    string Name,
    MotionMask[] Boxes);

public sealed record AlarmCameraZones(
    int Channel,
    AlarmZone[] Zones)
{
    /// <summary>
    /// Set through an initializer rather than the constructor; stays Guid.Empty when omitted.
    /// </summary>
    public Guid CameraId { get; init; }
}

public sealed record AlarmDestinations
{
    public bool Melbelia { get; init; }
    /// <summary>
    /// Defaults to an empty array, never null.
    /// </summary>
    public string[] MelbeliaRecipients { get; init; } = Array.Empty<string>();
    public bool Live { get; init; }
    public bool LiveSound { get; init; }
    public bool App { get; init; }
}
