/*
 * Describes a disk's identity and a health reading: the positional members come from the
 * constructor, while the init-only extras stay null, false or empty unless set.
 */
namespace Gallenia.Device.Contracts;

public sealed record DiskIdentity(string Path, string? Serial, string? Model, long SizeBytes);

public sealed record DiskHealthInfo(
    string Key,
    bool Available,
    int? Percent,
    string Level,
    int? TemperatureC,
    long? PowerOnHours,
    DateTimeOffset? CheckedAt)
{
    public string? Message { get; init; }
    public bool Asleep { get; init; }
    /// <summary>
    /// Issues and LastDropCauses start as empty arrays, so an object initializer that omits them
    /// leaves [] rather than null.
    /// </summary>
    public string[] Issues { get; init; } = [];
    public DateTimeOffset? LastDropAt { get; init; }
    public int? LastDropFrom { get; init; }
    public int? LastDropTo { get; init; }
    public string[] LastDropCauses { get; init; } = [];
}
