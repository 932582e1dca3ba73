/*
 * Immutable record reporting a support-log root and its verbose-logging state, with optional
 * remaining minutes and start time.
 */
namespace Gallenia.Device.Contracts;

public sealed record SupportLogsResponse(string Root, bool VerboseEnabled, bool EffectiveVerbose,
    int? VerboseMinutesRemaining, DateTimeOffset? VerboseEnabledAt);
