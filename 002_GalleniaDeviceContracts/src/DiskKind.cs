namespace Gallenia.Device.Contracts;

/// <summary>
/// With no string-enum converter this is sent as a number: Hdd 0, Ssd 1, NvMe 2, Unknown 3.
/// Reordering or inserting members changes the wire values. A missing value reads back as Hdd, not
/// Unknown.
/// </summary>
public enum DiskKind { Hdd, Ssd, NvMe, Unknown }
