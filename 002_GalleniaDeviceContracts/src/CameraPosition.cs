/*
 * Records pairing channels with camera ids, and a request with optional expected positions.
 */
namespace Gallenia.Device.Contracts;

public sealed record CameraPosition(int Channel, Guid CameraId);
public sealed record CameraOrderRequest(
    IReadOnlyList<CameraPosition> Positions,
    IReadOnlyList<CameraPosition>? ExpectedPositions = null);
