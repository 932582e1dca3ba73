namespace Gallenia.Device.Contracts;

public sealed record MelbeliaQrRequest(string? Text, int? Size);
