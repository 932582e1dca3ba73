/*
 * Immutable snapshot of a system update's phase and versions, with optional progress, step and
 * error.
 */
namespace Gallenia.Device.Contracts;

public sealed record SystemUpdateStatus(
    string Phase,
    string CurrentVersion,
    string? AvailableVersion = null,
    int? Progress = null,
    string? Step = null,
    string? BuiltInVersion = null,
    string? Error = null);
