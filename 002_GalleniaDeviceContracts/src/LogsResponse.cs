namespace Gallenia.Device.Contracts;

public sealed record LogsResponse(SupportLogsResponse Support);
