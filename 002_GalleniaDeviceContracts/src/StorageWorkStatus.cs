namespace Gallenia.Device.Contracts;

public sealed class StorageWorkStatus
{
    public bool CanApply { get; set; }

    public string Revision { get; set; } = "";
}
