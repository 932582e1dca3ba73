namespace Gallenia.Device.Contracts;

/// <summary>
/// One specific camera plus the username/password to try, with optional HTTP and RTSP ports.
/// kind: dto
/// </summary>
public sealed record ScanPreviewRequest(string Host, string Username, string Password,
    int? HttpPort = null, int? RtspPort = null);
