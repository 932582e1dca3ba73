namespace Gallenia.Device.Contracts;

/// <summary>A local statement of expected payment. No payment amount or card data belongs here.</summary>
public sealed record CloudNotice(Guid Id, string Kind, string Severity, DateTimeOffset CreatedAt, string? Detail = null);
