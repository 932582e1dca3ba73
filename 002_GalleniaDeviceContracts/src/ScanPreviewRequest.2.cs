namespace Gallenia.Device.Contracts;

/// <summary>Payload for the browser camera preview and bulk/interactive scan preview.</summary>
public sealed record ScanPreviewRequest(string Host, string? Username, string? Password,
    int? HttpPort = null, int? RtspPort = null);
