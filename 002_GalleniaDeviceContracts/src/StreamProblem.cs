namespace Gallenia.Device.Contracts;

/// <summary>
/// What went wrong and what the operator can do about it.
/// </summary>
public sealed record StreamProblem(
    string Code,
    string Stage,
    string Message,
    string Hint,
    string[] Details
);
