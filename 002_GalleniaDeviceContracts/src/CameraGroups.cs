/*
 * Immutable value records for camera groups, which can nest through a parent id, and for a group
 * assignment.
 */
using System;

namespace Gallenia.Device.Contracts;

/// <summary>
/// ParentId defaults to null and Order to zero when omitted.
/// </summary>
public sealed record CameraGroup(Guid Id, string Name, Guid? ParentId = null, int Order = 0);

public sealed record CameraGroupAssignment(Guid? GroupId);
