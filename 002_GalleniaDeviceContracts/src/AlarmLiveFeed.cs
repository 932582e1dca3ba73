namespace Gallenia.Device.Contracts;

/// <summary>The poll result: the newest events after a cursor, and whether the feed is active.</summary>
public sealed record AlarmLiveFeed(long Cursor, bool Active, AlarmLiveEvent[] Events);
