namespace Gallenia.Device.Contracts;

/// <summary>Rendering vocabulary — read from ui-render.json, never probed here, so the dashboard
/// and the decoders name the pipeline by one register.</summary>
public static class GpuRenderingMode
{
    /// <summary>The GPU only counts when it reports itself — a full-screen blit through a present
    /// surface has been the software fallback policy on this silicon, and hardware pictures and frame
    /// interpolation stay nil until the probe earns both back.</summary>
    public static string Classify(string? renderer, bool raster = false)
        => raster || new[] { "llvmpipe", "softpipe", "swrast", "software rasterizer" }.Any(
                s => renderer?.Contains(s, StringComparison.OrdinalIgnoreCase) == true) ? "software"
            : string.IsNullOrWhiteSpace(renderer) ? "unknown"
            : "gpu";
}

/// <summary>The GPU's video (decode) capability, published once by the shell's smoke test into
/// gpu-video.json — a remembered prior exactly like gpu.json's rendering: VA-API is a library the
/// shell dlopens, its driver changes only with the image, and the kernel exposes no codec profiles
/// without proprietary ioctls.</summary>
public sealed record GpuVideoDecode(bool Vaapi = false, string? VaapiDriver = null, string Summary = "unavailable");
