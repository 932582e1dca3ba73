namespace Gallenia.Device.UI.Services;

/// <summary>
/// Cross-head notification of the published ingestion path for the focused
/// camera. This carries no media bytes and changes no ingestion path.
/// </summary>
public static class StreamRoute
{
    public static event Action? Changed;
    private static string? _current;

    public static string? Current
    {
        get => _current;
        set {
            // Changed fires only on an actual change, and runs synchronously on the setter's
            // thread. Subscribers of this static event live until they unsubscribe.
            if (_current == value) return;
            _current = value;
            Changed?.Invoke();
        }
    }
}
