namespace Gallenia.Device.Contracts;

/// <summary>A removable-drive connect/remove event.</summary>
public sealed record UsbEvent
(
    long   Id,
    DateTimeOffset Time,
    string Kind,
    bool   Connected,
    string Title,
    string Message
);

/// <summary>A partition on a removable drive.</summary>
public sealed record UsbPartition
(
    string  Name,
    string  Label,
    string  FileSystem,
    long    Size,
    long?   Free,
    bool    Mounted = false
);
