namespace Gallenia.Device.Contracts;

public sealed record GpuProfileStatus(string Mode, string EffectiveMode, GpuInfo? Detected, string CpuName, int CpuCores, int RecommendedMaxLiveClients, string ActiveProfile, string Message, string NextReboot);
