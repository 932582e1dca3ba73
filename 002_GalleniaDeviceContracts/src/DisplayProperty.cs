namespace Gallenia.Device.Contracts;

public sealed record DisplayProperty(string Name, string Value);
