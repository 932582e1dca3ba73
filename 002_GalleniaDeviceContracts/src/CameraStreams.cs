/*
 * Records for a camera's streams with optional format details, and a response with optional record
 * and display stream names or an error.
 */
namespace Gallenia.Device.Contracts;

public sealed record CameraStreamInfo(
    string Key,
    string Name,
    string? Encoding,
    int? Width,
    int? Height,
    double? Fps,
    int? BitrateKbps,
    string? RtspUri,
    bool IsMain,
    bool IsSub);

public sealed record CameraStreamsResponse(
    CameraStreamInfo[] Streams,
    string? RecordStream = null,
    string? DisplayStream = null,
    string? Error = null);
