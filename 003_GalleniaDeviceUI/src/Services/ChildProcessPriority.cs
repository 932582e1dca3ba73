using System.Diagnostics;

namespace Gallenia.Device.UI.Services;

// Processes launched by the UI must yield first under memory pressure:
// BelowNormal lowers their scheduling priority and oom_score_adj 900 makes
// each of them the OOM killer's first victim instead of the UI itself.
public static class ChildProcessPriority
{
    public static void Lower(Process process)
    {
        // Outside Linux the process keeps the priority it started with.
        if (!OperatingSystem.IsLinux())
        {
            return;
        }

        try
        {
            // Each step fails on its own, so a failure here still lets the oom_score_adj write
            // run.
            process.PriorityClass = ProcessPriorityClass.BelowNormal;
        }
        catch (Exception ex) when (ex is InvalidOperationException or System.ComponentModel.Win32Exception or NotSupportedException)
        {
            // Gone already; /proc write below degrades the same way.
        }

        try
        {
            // The kernel accepts -1000 to 1000, and 900 sits near the top of that range. Reading
            // Id throws if the process never started.
            File.WriteAllText($"/proc/{process.Id}/oom_score_adj", "900");
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or InvalidOperationException)
        {
            // Unprivileged container without the cap: keep BelowNormal only.
        }
    }
}
