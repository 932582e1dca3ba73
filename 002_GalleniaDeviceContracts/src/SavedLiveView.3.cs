namespace Gallenia.Device.Contracts;

/// <summary>Named bundle of cameras plus the grid settings of a live-view wall.</summary>
public sealed record SavedLiveView(
    Guid Id,
    string Name,
    Guid[] CameraIds,
    int TilesPerPage,
    int IntervalSeconds);
