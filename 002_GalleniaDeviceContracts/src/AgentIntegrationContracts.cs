/*
 * Records for saved live-view layouts, connected phones and cloud pairing responses, with one
 * computed flag.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// CameraIds is a list carried alongside the Cols and Rows grid size.
/// </summary>
public sealed record SavedLiveView(long Id, string Name, int Cols, int Rows, IReadOnlyList<Guid> CameraIds);

public sealed record ConnectedPhonesResponse(PhonePairing[] Phones);

public sealed record CloudPairingResponse(
    bool Available,
    string PairingUrl,
    string PairingToken,
    string DeviceCode,
    string ExpiresAt,
    string PollIntervalSeconds,
    string Message)
{
    /// <summary>
    /// True only when pairing is available and an expiry value is present.
    /// </summary>
    public bool CanExpire => Available && ExpiresAt is not null;
};
