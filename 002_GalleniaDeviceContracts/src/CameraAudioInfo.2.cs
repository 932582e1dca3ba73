/*
 * Camera audio capability: support, output and input flags, plus a state and message.
 */
namespace Gallenia.Device.Contracts;
public sealed record CameraAudioInfo(bool Supported, bool Outputs, bool Inputs, string State, string Message);
