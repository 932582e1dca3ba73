namespace Gallenia.Device.Contracts;

/// <summary>
/// Positional records deserialize through their constructor, so JSON keys bind to parameters by
/// camel-case name. The context sets no nullable or required-parameter checks. A key missing from
/// the JSON therefore leaves a parameter without a default at its type's default: strings arrive as
/// null despite the non-nullable annotation, and numbers and bools arrive as zero and false.
/// </summary>
public sealed record SetupRequest(string Host, int Port, string Password);
