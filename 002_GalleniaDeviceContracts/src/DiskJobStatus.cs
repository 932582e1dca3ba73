namespace Gallenia.Device.Contracts;

/// <summary>
/// Status of an asynchronous disk job.
/// </summary>
public sealed record DiskJobStatus(
    string JobId,
    string State,
    int Percent,
    string? CurrentDisk,
    string? Message);
