/*
 * Declares a disposable stream contract that reports its source, channel, pixel size, orientation
 * and state flags, plus an enum of mounting transforms.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Windows.Media;

internal interface IHeldStream : IDisposable
{
    string Source { get; }
    int Channel { get; }
    PixelSize Size { get; }
    bool OriginalAspect { get; }
    CameraOrientation Orientation { get; }
    bool Ready { get; }
    bool Dead { get; }
    Task Stopped { get; }
}

/// <summary>
/// Eight mountings: identity, three rotations, two mirrors and two diagonal flips.
/// </summary>
internal enum Mounting
{
    None,
    Rotate90,
    Rotate180,
    Rotate270,
    MirrorHorizontal,
    MirrorVertical,
    Transpose,
    AntiTranspose,
}
