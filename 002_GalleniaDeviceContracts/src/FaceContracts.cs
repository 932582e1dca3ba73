namespace Gallenia.Device.Contracts;

/// <summary>Currently enrolled person without reusable recognition material.</summary>
public sealed record AnalyticsPerson(Guid Id, string Name, string? Email, string? Department, int Count, DateTimeOffset? CreatedAt, bool Enrolled = false, int Samples = 0, bool LowConfidence = false);

/// <summary>Request to create a person without samples.</summary>
public sealed record AnalyticsPersonRequest(string Name, string? Email, string? Department);

/// <summary>Request that creates or updates a person and enrolls one internal temporary capture.</summary>
public sealed record AnalyticsEnrollRequest(Guid? PersonId, string? Name, string? Email, string? Department, Guid[]? CameraIds, int Samples = 5);

/// <summary>Derived attendance row from retained event history.</summary>
public sealed record AttendanceRow(Guid? PersonId, string Person, int Days, int Detections, DateTimeOffset? First, DateTimeOffset? Last);

/// <summary>Select channels whose frames may be used for analytics and teaching.</summary>
public sealed record AnalyticsChannelsRequest(Guid[] CameraIds);
