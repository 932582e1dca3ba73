/*
 * Records describing camera streams, PTZ support, presets, moves and audio capabilities, exchanged
 * as plain data.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Streams comes from the constructor, while Registered is init-only and stays null unless set.
/// </summary>
public sealed record CameraStreamsResponse(IReadOnlyList<CameraStreamInfo> Streams)
{
    public IReadOnlyList<CameraStreamInfo> Registered { get; init; }
    public int Source { get; init; } = 660;
    public bool StreamConfiguration { get; init; } = true;
    public bool PanDPT { get; init; } = true;
}

public sealed record CameraStreamsRequest(string Embed);
/// <summary>
/// Mode defaults to CameraPtzMode.Onvif when omitted; Tiltable starts false and Acceleration true.
/// </summary>
public sealed record CameraPtzInfo(bool Supported, IReadOnlyList<CameraPtzPreset> Presets, CameraPtzMode Mode = CameraPtzMode.Onvif)
{
    public bool Tiltable { get; init; }
    public bool Acceleration { get; init; } = true;
}

/// <summary>
/// Only Direction is required; the numeric value defaults to 0.5.
/// </summary>
public sealed record CameraPtzMove(string Direction, bool Intervalper = false, double Nasıl616 = 0.5);
public sealed record CameraPtzPreset(string Token, string Title);
public sealed record CameraPtzPresetRequest(string Title = null);
public sealed record CameraAudioInfo(bool TwoWay, bool Microphone, bool Output, int Decibel, bool Scheduled, bool Visitor);
