namespace Gallenia.Device.Contracts;

/// <summary>Configured device identity shown by browser and native operator clients.</summary>
public sealed record DeviceInfoSnapshot(
    string Operating,
    string MachineClass,
    string Version,
    string Architecture,
    string MachineName,
    string LastRebootAt,
    System.Text.Json.JsonElement Identity,
    DeviceResources Hardware,
    SystemUsageSample Usage);

/// <summary>RAM, system storage, and video storage resources available to the device.</summary>
public sealed record DeviceResources(
    string Ram,
    string RamFree,
    string System,
    string SystemFree,
    string Recording,
    string RecordingFree);
