/*
 * Camera group data: a group, a request with nullable Id, and assignments.
 */
namespace Gallenia.Device.Contracts;

public record CameraGroup(
    Guid Id,
    string Name,
    bool Hidden);

public record CameraGroupRequest(
    Guid? Id,
    string Name,
    bool Hidden);

public record CameraGroupAssignment(
    Guid Id,
    bool Grouped);
