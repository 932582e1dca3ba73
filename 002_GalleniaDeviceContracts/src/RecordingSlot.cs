/*
 * Lists three recording modes with explicit integer values.
 */
namespace Gallenia.Device.Contracts;

public enum RecordingSlot
{
    /// <summary>
    /// Zero, so a default-initialized value reads as Off.
    /// </summary>
    Off = 0,
    Continuous = 1,
    Motion = 2
}
