using System.Collections.Generic;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Request to prepare one or more physical disks as a Gallenia disk pool.
/// </summary>
public sealed record PrepareDisksRequest(
    IReadOnlyList<string> DiskPaths,
    bool ConfirmErase,
    IReadOnlyList<DiskIdentity>? ExpectedDisks = null);
