/*
 * Record summarizing a network disk test: outcome, addresses, the NetworkDiskPath entries tried,
 * access flags and byte counts; the last four fields are optional and default to null.
 */
using System.Collections.Generic;

namespace Gallenia.Device.Contracts;
public sealed record NetworkDiskTestResult(
    bool Ok,
    string Error,
    string Address,
    string ServerAddress,
    IReadOnlyList<NetworkDiskPath> Paths,
    bool CanRead,
    bool CanWrite,
    long TotalBytes,
    long FreeBytes,
    double? WriteMbps = null,
    string Dialect = null,
    string Owner = null,
    string Warning = null);
