namespace Gallenia.Device.Contracts;

/// <summary>
/// The context options configure no enum converter, so this enum and the others in this file are
/// written as their integer values. Reordering or inserting a member changes what stored or remote
/// values mean, so new members belong at the end.
/// </summary>
public enum DiskType { Unknown, HDD, SSD }
