namespace Gallenia.Device.Contracts;

/// <summary>
/// Both values are lower-case text. Mode is a plain string, so any other text still deserializes
/// without error and must be rejected where it is read.
/// </summary>
public static class SystemTimeModes
{
    public const string Manual = "manual";
    public const string Ntp = "ntp";
}
