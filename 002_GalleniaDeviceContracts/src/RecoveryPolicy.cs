namespace Gallenia.Device.Contracts;

public enum RecoveryPolicy { DegradeAndLog, StopDegraded }
