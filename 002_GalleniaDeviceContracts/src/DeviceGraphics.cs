namespace Gallenia.Device.Contracts;

/// <summary>
/// Graphics descriptor returned by <c>GET /api/v1/device/graphics</c>.
/// </summary>
public sealed record GpuInfo(
    string UiRenderer,
    string VideoRenderer,
    string Adapter,
    string Driver,
    string VideoHardware,
    string DecodeBackend,
    string EncodeBackend);

/// <summary>General graphics and media capability descriptor for current main UX.</summary>
public sealed record GraphicsReport(
    string Operating, // macos|linux|windows|unsupported
    string MachineClass, // apple-silicon|windows-x64|linux-x64|unsupported
    GpuInfo Gpu,
    string UiRenderer,
    string VideoRenderer,
    string Adapter,
    string Driver,
    bool ElectronNative,
    bool HardwareVideo,
    string DecodeBackend,
    string EncodeBackend,
    bool AvaloniaPresent,
    bool AvaloniaSupported,
    bool TsImportOk,
    bool TcorePresent,
    bool TcoreSupported,
    bool SecureChannelPresent,
    bool RuntimeLicensePresent,
    bool MemKeyOnly, // Writable file secret is not accepted as secure custody.
    bool ProtocolMuxPresent,
    bool ProtocolMuxResponding,
    string? ProtocolMuxStatus,
    bool DotNetWinForms,
    bool WpfPresent);

/// <summary>Cached BodyNet readings exposed on a device info snapshot.</summary>
public sealed record SystemUsageSample(
    double CpuPercent,
    int MemoryPercent,
    string LoadAverage);
