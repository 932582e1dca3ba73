namespace Gallenia.Device.Contracts;

public sealed record OnlineRecoveryCloudRecoveryStatus(
    string Status,
    DateTimeOffset? RequestedAt,
    int HoursRemaining);
