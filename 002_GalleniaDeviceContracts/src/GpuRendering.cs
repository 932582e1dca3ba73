namespace Gallenia.Device.Contracts;

/// <summary>How the shell puts pictures on the panel — the printed, write-once
/// <c>gpu.json</c>, produced by the smoke test, read by the dashboard:
///   gl_renderer  what the contexts actually report ("llvmpipe …", a device string)
///   gl_vendor/gl_version
///   ui_fps       measured main-window frame rate (the load experiment)
///   drm_driver   a pure kernel read: 'simpledrm' means nothing has driven the GPU yet
///                (the first GPU-using code replaces it and is the hand-off)</summary>
public sealed record GpuRendering(
    string Mode = "unknown",
    string? GlRenderer = null,
    string? GlVendor = null,
    string? GlVersion = null,
    double? UiFps = null,
    string? DrmDriver = null,
    string? Policy = null,
    bool? SoftwarePolicy = null);
