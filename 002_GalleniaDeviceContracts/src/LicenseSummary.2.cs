/*
 * Immutable records describing a device's license state: base channel count, channel packs with
 * expiry dates, reported issues, and optional feature and USB key details.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Trailing parameters are optional; when omitted, the lists stay null and the flags false.
/// </summary>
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

public sealed record LicensePack(string PartNumber, int Channels, DateTimeOffset ExpiryDate);
public sealed record LicenseIssue(string Code, string Message);

/// <summary>
/// Part number, expiry and message default to null when omitted.
/// </summary>
public sealed record LicenseUsbKey(
    string Volume,
    string SealedSerial,
    bool Valid,
    string? PartNumber = null,
    DateTimeOffset? ExpiryDate = null,
    string? Message = null);
