namespace Gallenia.Device.Contracts;

public sealed class PlaybackTimelineSummary
{
    public AnalyticsEvent[] AnalyticEvents { get; set; } = [];
}
