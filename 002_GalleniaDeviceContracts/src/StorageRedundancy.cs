namespace Gallenia.Device.Contracts;

public enum StorageRedundancy { None, Mirror }
