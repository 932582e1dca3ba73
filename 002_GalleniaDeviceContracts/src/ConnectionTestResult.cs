namespace Gallenia.Device.Contracts;

public sealed record ConnectionTestResult(string Target, int? Port, bool Ok, double? Ms, string Message);
