namespace Gallenia.Device.Contracts;

/// <summary>The appliance's clock and time-sync state.</summary>
public sealed record SystemTimeStatus(
    /// <summary>Current time.</summary>
    DateTimeOffset Now,
    /// <summary>Configured time zone.</summary>
    string TimeZone,
    /// <summary>A time-sync service is available.</summary>
    bool NtpAvailable,
    /// <summary>Time sync requested on.</summary>
    bool NtpEnabled,
    /// <summary>The clock is synchronized.</summary>
    bool Synchronized,
    /// <summary>Configured network source.</summary>
    string ConfiguredServer,
    /// <summary>Source actually selected, when known.</summary>
    string? ActiveServer,
    /// <summary>Offset estimate in seconds, when known.</summary>
    double? OffsetSeconds = null,
    /// <summary>Time sync is delegated to the hosting OS.</summary>
    bool HostManaged = false);

/// <summary>Request to set the clock or change the time-sync settings.</summary>
public sealed record SystemTimeRequest(
    string Mode,
    /// <summary>Instant to apply when setting the clock by hand.</summary>
    DateTimeOffset? ManualTime = null,
    /// <summary>New time-sync source, if any.</summary>
    string? NtpServer = null);
