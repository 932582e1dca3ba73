namespace Gallenia.Device.Contracts;

/// <summary>
/// Stream-encoder choices.
///
/// `Auto` and `Cpu` are compile-time `const` so callers can pattern-match
/// without copying literal strings.
/// </summary>
public static class StreamEncoders
{
    /// <summary>
    /// Changing these requires rebuilding callers, since const values compile into them.
    /// </summary>
    public const string Auto = "auto";
    public const string Cpu = "cpu";
}
