namespace Gallenia.Device.Contracts;

/// <summary>
/// Görünteleme/GPU verisi — Teşhis Paneli.
/// DRM sürücüleri, çıkış durumları ve video decode desteğini içerir.
/// </summary>
/// <param name="Adapters">Tespit edilen GPU'lar.</param>
/// <param name="Rendering">Render altyapısı bilgisi (Wayland/X11).</param>
/// <param name="VideoDecode">Video decode desteği (VA-API).</param>
public sealed record GpuInfo(
    GpuAdapter[] Adapters,
    GpuRendering Rendering,
    GpuVideoDecode VideoDecode);

/// <summary>Tek bir GPU adaptörü veya entegre ekran kontrolcüsü.</summary>
/// <param name="Name">Okunabilir ad (ör. "Intel HD Graphics 4400", "AMD Picasso", "NVIDIA GT 720").</param>
/// <param name="Vendor">Üretici (Intel, AMD, NVIDIA).</param>
/// <param name="PciId">PCI slot adresi (ör. "00:02.0").</param>
/// <param name="KernelDriver">Kernel sürücüsü (ör. "i915", "amdgpu", "nouveau").</param>
/// <param name="IsPrimary">Primary/boot VGA mi.</param>
/// <param name="VideoMemoryBytes">
/// GPU'ya özel dedicated VRAM bayt cinsinden.
/// Entegre GPU'larda null — DRM sysfs VRAM node'u sunmaz; paylaşılan sistem belleği buradan okunamaz.
/// Discrete GPU'larda (ör. AMDGPU <c>mem_info_vram_total</c>) dolar.
/// </param>
/// <param name="ConnectedOutputs">Bu GPU'ya bağlı ekran çıkışları.</param>
public sealed record GpuAdapter(
    string Name,
    string Vendor,
    string PciId,
    string KernelDriver,
    bool IsPrimary,
    long? VideoMemoryBytes,
    GpuOutput[] ConnectedOutputs);

/// <summary>Ekran çıkışı durumu (HDMI/DP/VGA).</summary>
/// <param name="Name">Çıkış adı (ör. "HDMI-A-1", "DP-1").</param>
/// <param name="Connected">Bir ekran bağlı mı.</param>
/// <param name="CurrentMode">Geçerli modda çözünürlük (ör. "1920x1080@60").</param>
/// <param name="AvailableModes">Destekleyen tüm modlar (isteğe bağlı, null olabilir).</param>
public sealed record GpuOutput(
    string Name,
    bool Connected,
    string CurrentMode,
    string[]? AvailableModes = null);
