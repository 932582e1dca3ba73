namespace Gallenia.Device.Contracts;

/// <summary>
/// AgentJson adds no string-enum converter, so these members travel as their numeric values. Append
/// new ones rather than reordering.
/// </summary>
public enum CloudLinkState
{
    Disabled,
    Connecting,
    Synchronized,
    Falling,
    Offline,
    /// <summary>An in-progress account rebind — the handoff and the rotating
    /// signal updates are refused until it is confirmed or dropped. Transient by
    /// design: the watchdog keeps its offline clock running while it lasts.</summary>
    Migrating,
}
