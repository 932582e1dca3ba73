using System;

namespace Gallenia.Device.Contracts;

/// <summary>A named set of cameras the user saved for live viewing.</summary>
public sealed record SavedLiveView(
    Guid Id,
    string Name,
    Guid[] CameraIds,
    int TilesPerPage,
    int IntervalSeconds);
