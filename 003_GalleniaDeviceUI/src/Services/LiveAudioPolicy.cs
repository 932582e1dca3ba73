namespace Gallenia.Device.UI.Services;

/// <summary>
/// Decides which live-audio connection should exist. A remembered choice belongs to one channel,
/// survives Grid↔One-Cam and refreshes for that channel only, and cannot leak to another preview.
/// The grid's request is cleared whenever the grid's context changes.
/// </summary>
public sealed class LiveAudioPolicy
{
    private readonly Dictionary<int, bool> _choices = new();
    private string _context = "";
    private int _gridRequest;

    public int DesiredChannel { get; private set; }

    public void Update(bool active, int singleChannel, int selectedChannel,
        IReadOnlyCollection<int> visible, IReadOnlySet<int> withAudio)
    {
        // Any change of active state, single channel, selected channel or visible list, including
        // its order, clears the grid's request.
        string context = $"{active}:{singleChannel}:{selectedChannel}:{string.Join(',', visible)}";
        if (_context != context) _gridRequest = 0;
        _context = context;
        // In single view a channel without a remembered choice plays by default. In the grid only
        // an explicit request for the selected, visible channel with audio plays.
        DesiredChannel = !active ? 0
            : singleChannel > 0
                ? (!_choices.GetValueOrDefault(singleChannel, true) || !withAudio.Contains(singleChannel)
                    ? 0 : singleChannel)
                : (_gridRequest == selectedChannel
                    && visible.Contains(_gridRequest) && withAudio.Contains(_gridRequest)
                    ? _gridRequest : 0);
    }

    public void Toggle(int channel, bool single)
    {
        // Toggling the desired channel turns it off; any other channel turns on and replaces it.
        bool enable = DesiredChannel != channel;
        _choices[channel] = enable;
        // A single-view toggle leaves the grid's request untouched.
        if (!single) _gridRequest = enable ? channel : 0;
        DesiredChannel = enable ? channel : 0;
    }

    /// <summary>A rejected device refresh cannot be retried in an endless identical loop.</summary>
    public void Failed(int channel)
    {
        // Remembered as off, so Update does not ask for it again.
        _choices[channel] = false;
        _gridRequest = 0;
        DesiredChannel = 0;
    }

    /// <summary>Stops the grid's audio request.</summary>
    public void StopGrid()
    {
        _gridRequest = 0;
        DesiredChannel = 0;
    }

    public void Reset()
    {
        _choices.Clear();
        _gridRequest = 0;
        // Cleared so the next Update treats its context as new.
        _context = "";
        DesiredChannel = 0;
    }
}
