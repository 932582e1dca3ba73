using System;
using Avalonia;
using Avalonia.Rendering.SceneGraph;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Rendering;

/// <summary>
/// One live channel rendered on the GPU. Each draw places the picture into the given bounds, with an optional zoom
/// window, the camera's orientation and, on request, the frame's own aspect.
/// </summary>
public interface IGpuVideoStream : IDisposable
{
    bool Failed { get; }
    ICustomDrawOperation Draw(Rect bounds, Rect? zoom, CameraOrientation orientation, bool originalAspect);

    /// <summary>
    /// When set, each decoded frame also goes back to the caller as gray bytes at the given size.
    /// Does nothing unless the stream supports it.
    /// </summary>
    void RequestGray(int width, int height, CameraOrientation orientation, bool originalAspect, Action<byte[]> ready) { }

    /// <summary>
    /// Holds or resumes the picture. Does nothing unless the stream supports it.
    /// </summary>
    void Pause(bool paused) { }
}
