using System;

namespace Gallenia.Device.UI.Rendering;

/// <summary>
/// The seam between the pages and the native video host: the shell assigns the host, and the pages
/// listen for the change.
/// </summary>
public static class GpuVideo
{
    private static IGpuVideoHost? _host;

    /// <summary>
    /// The host lives in a static field, so it lasts as long as the process.
    /// </summary>
    public static IGpuVideoHost? Host
    {
        get => _host;
        set
        {
            _host = value;
            // Raised on every assignment, even of the same host or of null, so subscribers should
            // read Host again when they are notified.
            NotifyChanged();
        }
    }

    /// <summary>
    /// Raised when the host is assigned or the change is announced again.
    /// </summary>
    public static event Action? Changed;

    public static void NotifyChanged() => Changed?.Invoke();
}
