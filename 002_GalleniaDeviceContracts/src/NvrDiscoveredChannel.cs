namespace Gallenia.Device.Contracts;

public record NvrDiscoveredChannel(int Id, string Name, bool IsSelected);
