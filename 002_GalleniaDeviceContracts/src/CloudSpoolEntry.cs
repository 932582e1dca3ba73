/*
 * One cloud queue entry for a day's numbered segment, with attempt count, availability, pause and
 * last failure details.
 */
namespace Gallenia.Device.Contracts;
public sealed record CloudSpoolEntry(Guid Id, DateOnly Day, long Number, DateTimeOffset RecordedAt, long Bytes, int Attempts, DateTimeOffset? AvailableAt, DateTimeOffset? PausedUntil, string? LastFailureClass, string? LastAttemptMode);
