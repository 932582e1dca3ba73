/*
 * Input record for adding a camera; every field except Name is nullable or optional.
 */
using System.ComponentModel;
namespace Gallenia.Device.Contracts;
/// <summary>
/// DefaultValue only tags Name with metadata; it never fills in an empty string by itself.
/// </summary>
public sealed record AddCameraRequest(Guid? Id, [property:DefaultValue("")] string Name, string? IpAddress, int? Port, string? HardwareAddress, CameraStreamInfo[]? Streams, string[]? Tags, string? Role = null, string? State = null, string? LiveSource = null);
