namespace Gallenia.Device.Contracts;

public enum DiskUse { Skip, Reformat, Format }
