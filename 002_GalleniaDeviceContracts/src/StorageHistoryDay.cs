namespace Gallenia.Device.Contracts;

public sealed record StorageHistoryDay(DateOnly Day, string Coverage, string State);
