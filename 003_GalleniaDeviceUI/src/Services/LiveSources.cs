using Avalonia.Media;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Services;

/// <summary>How far a live source's connection has come.</summary>
public enum LiveSourceState
{
    Connecting,
    Online,
    Offline,
    SignIn,
    KeyChanged
}

/// <summary>One server whose cameras the live page shows beside (or instead of) the local agent's.</summary>
public interface ILiveSource
{
    string Key { get; }
    string Name { get; }
    IBrush Color { get; }
    LoginResponse? Session { get; }

    /// <summary>The route the source is reached by; null while it is not online.</summary>
    string? Route { get; }

    LiveSourceState State { get; }
    AgentClient Agent { get; }

    /// <summary>The slot its channels are numbered in (LiveChannels).</summary>
    int Slot { get; }
}

/// <summary>Sound of one live channel.</summary>
public interface ILiveAudio
{
    /// <summary>The channel playing; 0 when none is.</summary>
    int Channel { get; }

    /// <summary>Raised with the channel and the reason when its sound stops by itself.</summary>
    event Action<int, string>? Failed;

    void Play(int channel, string source);
    void Stop();
}
