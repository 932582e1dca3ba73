namespace Gallenia.Device.Contracts;

public sealed record QualityCheckStatus(string State, string Message);
