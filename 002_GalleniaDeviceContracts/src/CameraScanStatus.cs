/*
 * Immutable record reporting a camera scan's progress and the cameras it has discovered.
 */
using System.Collections.Generic;

namespace Gallenia.Device.Contracts;

public sealed record CameraScanStatus(
    string ScanId,
    bool Completed,
    int ProbedHosts,
    int TotalHosts,
    IReadOnlyList<DiscoveredCamera> Cameras,
    bool Cancelled = false,
    string? Range = null);
