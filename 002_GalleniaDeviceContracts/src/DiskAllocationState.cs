namespace Gallenia.Device.Contracts;

public enum DiskAllocationState { Unused, Configured, Missing, Initializing, Ready, Error }
