namespace Gallenia.Device.Contracts;

/// <summary>Native local notification settings. Normal settings do not expose send credentials.</summary>
public sealed record AlertSettings(bool Enabled, bool EmailConfigured, string[] Recipients, bool CloudCooldown = false);

/// <summary>A native Windows controller alert. The token is intentionally absent (GET-safe).</summary>
public sealed record AlertHistory(Guid Id, string Subject, string Recipients, DateTimeOffset Requested, DateTimeOffset? SentAt, string Status, string Message);
