/*
 * Immutable records for a stream test: a request with a target and camera flag, a started reply
 * carrying an Id, and results listing steps and measurements.
 */
namespace Gallenia.Device.Contracts
{
    /// <summary>
    /// WithCameras defaults to false, so callers may omit it.
    /// </summary>
    public sealed record StreamTestRequest(StreamTarget Target, bool WithCameras = false);

    public sealed record StreamTestStarted(string Id);

    public sealed record StreamTestStep(string Id, string Title, string State, string? Note = null);

    public sealed record StreamTestResult(
        string Id,
        bool Done,
        bool Ok,
        StreamTestStep[] Steps,
        StreamProblem Problem,
        int Kbps,
        double Speed,
        string Summary);
}
