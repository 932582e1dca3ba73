namespace Gallenia.Device.Contracts;

/// <summary>Verbose diagnostics toggles (Settings → Support).</summary>
public sealed record DiagnosticLoggingRequest(bool Enabled);
