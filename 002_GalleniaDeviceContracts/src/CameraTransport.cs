namespace Gallenia.Device.Contracts;

/// <summary>
/// The explicit values fix the numbers written to JSON. The member names matter too:
/// CameraStreamInfo.Transport takes its default from the name Rtsp, so renaming it changes that
/// default string.
/// </summary>
public enum CameraTransport
{
    Rtsp = 0,
    Hls = 1
}
