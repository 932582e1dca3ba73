namespace Gallenia.Device.Contracts;

/// <summary>
/// Skip is value 0 of DiskUse, so a selection whose use is missing from the JSON deserializes as
/// Skip.
/// </summary>
public sealed record PrepareDiskSelection(string Id, DiskUse Use);
