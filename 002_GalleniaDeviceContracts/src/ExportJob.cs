/*
 * Immutable records describing an export task: its time range, channel selection, overall state,
 * progress and byte count, plus a separate progress and state entry for each delivery destination.
 */
namespace Gallenia.Device.Contracts;

/// <summary>Delivery status of one export destination.</summary>
public sealed record ExportDestination
(
    string Kind,
    string State,
    double Progress,
    string? Message = null,
    string? Url = null
);

/// <summary>A single export task.</summary>
public sealed record ExportJob
(
    string Id,
    int    Channel,
    DateTimeOffset From,
    DateTimeOffset To,
    string Title,
    string State,
    double Progress,
    IReadOnlyList<ExportDestination> Destinations,
    DateTimeOffset CreatedAt,
    long   Bytes,
    string? Message = null,
    Guid   CameraId = default,
    IReadOnlyList<int>? Channels = null,
    int    Columns  = 0
)
{
    /// <summary>
    /// Set only through an object initializer or a with expression, because it is not a positional
    /// parameter; it is left out of Deconstruct but still counts in record equality.
    /// </summary>
    public bool AudioOnly { get; init; }
}
