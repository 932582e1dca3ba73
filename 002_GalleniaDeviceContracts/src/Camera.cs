/*
 * Immutable requests: one action over several channels, and an IP, prefix and gateway setting.
 */
using System;
using System.Collections.Generic;

namespace Gallenia.Device.Contracts;

public sealed record BulkCameraRequest(IReadOnlyList<int> Channels, string Action, string? Username = null, string? Password = null);

public sealed record CameraIpRequest(string Ip, int Prefix, string Gateway);
