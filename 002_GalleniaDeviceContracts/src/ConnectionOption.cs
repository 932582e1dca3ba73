namespace Gallenia.Device.Contracts;

public sealed record ConnectionOption(string Host, int Port, bool Preferred);
