using System.Diagnostics;
using System.Globalization;

namespace Gallenia.Logging;

/// <summary>
/// The viewer's diagnostic notes. Every note goes to the trace listeners; with <c>GALLENIA_VIEWER_TRACE=1</c> they
/// are also appended to <c>trace.log</c> in the viewer's data folder, and the costlier notes are written at all.
/// </summary>
internal static class RequestTrace
{
    private static readonly object Gate = new();

    public static bool Enabled { get; } = Environment.GetEnvironmentVariable("GALLENIA_VIEWER_TRACE") == "1";

    public static void Note(string text)
    {
        var line = DateTimeOffset.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + text;
        Trace.WriteLine(line);
        if (!Enabled) return;
        try
        {
            lock (Gate)
            {
                Directory.CreateDirectory(Gallenia.Device.UI.Windows.ViewerStore.Directory);
                File.AppendAllText(Path.Combine(Gallenia.Device.UI.Windows.ViewerStore.Directory, "trace.log"), line + Environment.NewLine);
            }
        }
        catch (Exception) { }
    }
}
