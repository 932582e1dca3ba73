/*
 * Camera group records: a stored group with its id and optional parent and order, a request with
 * the same fields but no id, and a nullable group assignment.
 */
namespace Gallenia.Device.Contracts;

public sealed record CameraGroup(Guid Id, string Name, Guid? ParentId = null, int Order = 0);

public sealed record CameraGroupRequest(string Name, Guid? ParentId = null, int Order = 0);

public sealed record CameraGroupAssignment(Guid? GroupId);
