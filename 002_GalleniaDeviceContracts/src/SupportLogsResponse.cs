using System.Collections.Generic;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Diagnostic log bundle, with one text entry per log category.
/// kind: dto
/// </summary>
public sealed record SupportLogsResponse(Dictionary<string, string> Categories);
