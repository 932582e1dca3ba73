namespace Gallenia.Device.UI.Windows.MultiServer;

/// <summary>
/// UI-side server connection state.
/// </summary>
public enum ServerState
{
    Connecting,
    Online,
    Offline,
    SignIn,
    KeyChanged,
}
