using System.Diagnostics;
using System.Globalization;

namespace Gallenia.Logging;

/// <summary>
/// The viewer's diagnostic notes, written to the trace listeners. With <c>GALLENIA_VIEWER_TRACE=1</c> the costlier
/// notes are written at all.
/// </summary>
internal static class RequestTrace
{
    public static bool Enabled { get; } = Environment.GetEnvironmentVariable("GALLENIA_VIEWER_TRACE") == "1";

    public static void Note(string text) =>
        Trace.WriteLine(DateTimeOffset.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + text);
}
