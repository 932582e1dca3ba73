/*
 * Records for camera order, startup, language, ports, camera groups and GPU encoding info. GpuInfo
 * derives its flags from a bit mask and two strings.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

public sealed record CameraOrderRequest(IReadOnlyList<Guid> CameraIds);
public sealed record StartupSettings(bool Enabled);
public sealed record LanguageSetting(string Language = "tr");
/// <summary>
/// Defaults come from PortAllocator constants, which must be compile-time constants to serve as
/// default parameter values.
/// </summary>
public sealed record PortSettings(int Lumen = PortAllocator.DefaultLumen,
    int Video = PortAllocator.DefaultVideo,
    int Database = PortAllocator.DefaultDatabase,
    int Notification = PortAllocator.DefaultNotification);
public sealed record DevicePorts(int Web, int Lumen, int Video, int Database, int Notification);
public sealed record PortChange(int Port, string Process);
/// <summary>
/// RestartRequired and Changes describe the effect of a port update alongside the resulting
/// DevicePorts.
/// </summary>
public sealed record PortsResponse(DevicePorts Ports, bool RestartRequired, IReadOnlyList<PortChange> Changes);
public sealed record CameraGroup(Guid Id, string DisplayName, int SortOrder);
public sealed record CameraGroupRequest(string DisplayName, int SortOrder);
/// <summary>
/// GroupId is nullable, so null means no group.
/// </summary>
public sealed record CameraGroupAssignment(Guid? GroupId);

public sealed record GpuInfo(string Adapter, bool Available, ulong EncodeCapabilities,
    string Codec, string Backend)
{
    /// <summary>
    /// Bit 0 sets Nvenc and bit 1 LowLatency: a mask of 3 sets both, 2 only LowLatency.
    /// </summary>
    public bool Nvenc => (EncodeCapabilities & 1) != 0;
    public bool NvencNative => Backend == "native";
    public bool EncodeAvailable => Available && Codec != "none";
    public bool LowLatency => (EncodeCapabilities & 2) != 0;
}
