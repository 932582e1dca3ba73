namespace Gallenia.Device.Contracts;

public sealed record AnalyticsRunCommand(string Command);
