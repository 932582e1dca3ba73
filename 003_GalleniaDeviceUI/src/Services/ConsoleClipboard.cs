/*
 * Holds one shared text value: setting Text stores it and raises Copied when it is non-empty,
 * while FromRemote stores text without raising Copied.
 */
namespace Gallenia.Device.UI.Services;

public static class ConsoleClipboard
{
    private static string? _text;

    public static string? Text
    {
        get => _text;
        set
        {
            _text = value;
            if (!string.IsNullOrEmpty(value))
            {
                Copied?.Invoke(value);
            }
        }
    }

    public static event Action<string>? Copied;

    public static void FromRemote(string text) => _text = text;
}
