/*
 * Immutable export request: one channel and a time window, destinations, plus an optional title,
 * channel list, column count, recipients and an audio-only flag.
 */
namespace Gallenia.Device.Contracts;

public sealed record ExportRequest(
    int Channel, DateTimeOffset From, DateTimeOffset To, IReadOnlyList<string> Destinations,
    string? Title = null, IReadOnlyList<int>? Channels = null, int Columns = 0,
    IReadOnlyList<string>? MelbeliaRecipients = null)
{
    public bool AudioOnly { get; init; } = false;
}
