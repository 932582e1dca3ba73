/*
 * Holds one selectable storage entry, which counts as a disk only when Identity is set.
 */
namespace Gallenia.Device.UI.ViewModels;

public sealed record StorageDiskChoice(
    string Id,
    string Label,
    string? Identity = null,
    string? Capacity = null,
    bool Available = true)
{
    public string Title => Identity ?? Label;

    public bool IsDisk => Identity is not null;

    public bool HasDescription => !string.IsNullOrWhiteSpace(Capacity);

    /// <summary>
    /// The text form is always Label, even for a disk.
    /// </summary>
    public override string ToString() => Label;
}
