/*
 * Immutable record aggregating a device's base channels, license packs and issues; TotalChannels
 * is supplied by the caller, not computed from Packs.
 */
using System.Collections.Generic;

namespace Gallenia.Device.Contracts;

public sealed record LicenseSummary(
    string DeviceSerial,
    int BaseChannels,
    IReadOnlyList<LicensePack> Packs,
    int TotalChannels,
    bool IsDevelopmentLicense,
    IReadOnlyList<LicenseIssue> Issues,
    IReadOnlyList<string>? Features = null,
    bool DemoAvailable = false,
    bool OnlineLicensing = false,
    bool OfflineActivation = false,
    IReadOnlyList<LicenseUsbKey>? UsbKeys = null);
