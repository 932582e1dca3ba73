namespace Gallenia.Device.Contracts;

public enum DiskStorageKind { Unknown, InternalHdd, InternalSsd, Nvme, Usb, External }
