namespace Gallenia.Device.Contracts;

/// <summary>
/// What the device can do with video. It covers the GPU and driver, the render node, hardware decode and encode
/// support with their profiles, and a free-text note.
/// kind: dto
/// </summary>
public sealed record GraphicsReport(string Gpu, string Driver, bool RenderNode, bool H264Decode, bool HevcDecode,
    bool Vp9Decode, bool H264Encode, string[] DecodeProfiles, string[] EncodeProfiles, string Note);
