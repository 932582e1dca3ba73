/*
 * Remembers the last usage sample and its time, so that each Sample call returns receive and
 * transmit bit rates since the previous call.
 */
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Services;

public sealed class NetworkUsageTracker
{
    private SystemUsageSample? _previous;
    private double _previousSeconds;

    public (double? Rx, double? Tx) Sample(SystemUsageSample? current, double seconds)
    {
        var previous = _previous;
        double elapsed = seconds - _previousSeconds;
        // State moves on even for a null sample, so the call after it also returns nulls.
        _previous = current;
        _previousSeconds = seconds;
        return current is null || previous is null
            ? (null, null)
            : (NetworkRate.BitsPerSecond(
                    previous.NetRxBytes, current.NetRxBytes, elapsed),
                NetworkRate.BitsPerSecond(
                    previous.NetTxBytes, current.NetTxBytes, elapsed));
    }
}
