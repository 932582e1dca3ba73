namespace Gallenia.Device.Contracts;

/// <summary>Verbose diagnostics toggles (Settings → Support).</summary>
public sealed record DiagnosticLoggingRequest(bool Enabled);
/// <summary>
/// A body without the enabled field binds Enabled as false under System.Text.Json.
/// </summary>
public sealed record CloudUploadRequest(bool Enabled);

public sealed record SupportLogsResponse(string Root, bool VerboseEnabled, bool EffectiveVerbose,
    int? VerboseMinutesRemaining, DateTimeOffset? VerboseEnabledAt);
