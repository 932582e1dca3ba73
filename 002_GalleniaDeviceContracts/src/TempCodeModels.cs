using System;

namespace Gallenia.Device.Contracts;

/// <summary>Zustand des temporären Codes.</summary>
public sealed record TempCodeState(bool Active, string? Code = null, int SecondsLeft = 0, DateTimeOffset? ExpiresAt = null, bool Remote = false, string? RemoteReason = null);

/// <summary>Anforderung eines temporären Codes aus der Cloud.</summary>
public sealed record TempCodeCloudRequest(string Code, DateTimeOffset Timestamp);
