namespace Gallenia.Device.Contracts;

/// <summary>
/// Shared constants for the agent schema version, sent both as an HTTP header and as a JSON
/// property.
/// </summary>
public static class AgentSchemaVersion
{
    /// <summary>
    /// Changing this also changes the version stamped on every PlaybackSegment created without an
    /// explicit value.
    /// </summary>
    public const int Current = 5;
    public const string HeaderName = "X-Melbelia-Agent-Schema-Version";
    public const string Name = "agentSchemaVersion";
}
