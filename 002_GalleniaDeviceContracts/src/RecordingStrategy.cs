namespace Gallenia.Device.Contracts;

public enum RecordingStrategy { Sequential, Balanced }
