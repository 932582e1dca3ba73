namespace Gallenia.Device.Contracts;

/// <summary>
/// StreamJson's options set no enum converter, so these values are written as numbers. Reordering
/// or inserting members changes what clients receive.
/// </summary>
public enum StreamState { Stopped, Starting, Live, Error }
