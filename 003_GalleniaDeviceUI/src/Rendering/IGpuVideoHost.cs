using System;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Rendering;

/// <summary>
/// Where the streams live: the host opens live channels by address and, where it can, recordings for playback.
/// </summary>
public interface IGpuVideoHost
{
    bool Available { get; }

    /// <summary>
    /// Every host must open live channels; playback is optional.
    /// </summary>
    IGpuVideoStream Open(string source, Action<bool> changed);

    /// <summary>
    /// Opens a recording at the given offset and speed, with callbacks for its end and its failure;
    /// null when the host cannot play back.
    /// </summary>
    IGpuVideoStream? OpenPlayback(string file, double offset, double speed,
        Action<bool> changed, Action ended, Action<string> failed) => null;
}
