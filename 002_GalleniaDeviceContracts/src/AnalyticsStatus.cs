/*
 * Snapshot of the video, audio, face and speech analytics providers, each with its own provider,
 * mode, label and detail text.
 */
namespace Gallenia.Device.Contracts;
/// <summary>
/// Face and speech fields default to mode "off", empty text and false flags, so a call passing only
/// the first eleven arguments still compiles.
/// </summary>
public sealed record AnalyticsStatus(
    bool Enabled,
    string Provider,
    string Mode,
    string Label,
    string Detail,
    bool ModelPresent,
    string AudioProvider,
    string AudioMode,
    string AudioLabel,
    string AudioDetail,
    bool AudioNative,
    string FaceProvider = "",
    string FaceMode = "off",
    string FaceLabel = "",
    string FaceDetail = "",
    bool FaceModelPresent = false,
    bool FaceNative = false,
    string SpeechProvider = "",
    string SpeechMode = "off",
    string SpeechLabel = "",
    string SpeechDetail = "",
    bool SpeechModelPresent = false,
    bool SpeechNative = false);
