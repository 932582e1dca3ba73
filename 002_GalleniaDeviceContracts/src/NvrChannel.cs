namespace Gallenia.Device.Contracts;

public sealed class NvrChannel
{
    public int Number { get; init; }
    public string Name { get; init; } = string.Empty;
    public bool Online { get; init; }
}
