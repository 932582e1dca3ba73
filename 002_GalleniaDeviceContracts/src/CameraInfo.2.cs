/*
 * Camera description returned to clients; every parameter from Detail onward is optional, and
 * PlaybackKeep defaults to true.
 */
using System.ComponentModel;
namespace Gallenia.Device.Contracts;
/// <summary>
/// Unlike AddCameraRequest, IpAddress and Port are required here, and DefaultValue on Name is
/// metadata only.
/// </summary>
public sealed record CameraInfo(Guid Id, [property:DefaultValue("")] string Name, string IpAddress, int Port, string? HardwareAddress, string State, bool Recording, DateTimeOffset CreatedAt, string? Detail = null, CameraStreamInfo[]? Streams = null, string? Role = null, Guid? PrimaryId = null, bool Hidden = false, string? LiveSource = null, Guid? GroupId = null, bool RecordingConfigured = false, bool PlaybackKeep = true, int DayRetentionDays = 0);
