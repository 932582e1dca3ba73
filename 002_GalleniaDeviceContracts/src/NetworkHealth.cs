namespace Gallenia.Device.Contracts;

public enum NetworkHealth { Unknown, Healthy, Slow, Degraded, Unavailable }
