/*
 * Combines a reserve size, read once from GALLENIA_UI_DECODER_RESERVE_MB, with the kernel's
 * MemAvailable figure. Enough compares the two, and WaitAsync polls Enough every two seconds until
 * it holds or the token is cancelled, logging at most once a minute.
 */
namespace Gallenia.Device.UI.Services;

// Live picture decoders wait while MemAvailable is below the configured
// reserve and continue once memory recovers.
public static class DecoderMemory
{
    /// <summary>
    /// A missing or unparsable value gives 1024 MB; a negative one clamps to 0, which turns the
    /// check off in Enough.
    /// </summary>
    public static int ReserveMegabytes { get; } = int.TryParse(
        Environment.GetEnvironmentVariable("GALLENIA_UI_DECODER_RESERVE_MB"), out var configured)
        ? Math.Max(0, configured)
        : 1024;

    public static int? AvailableMegabytes()
    {
        if (!OperatingSystem.IsLinux())
        {
            return null;
        }

        try
        {
            foreach (var line in File.ReadLines("/proc/meminfo"))
            {
                if (line.StartsWith("MemAvailable:", StringComparison.Ordinal))
                {
                    // Skips the 13-character label, so "MemAvailable:    2048000 kB" yields
                    // 2048000 KiB, returned as 2000 MB; a malformed number throws and ends as
                    // null.
                    var kib = long.Parse(line.AsSpan(13).Trim().ToString().Split(' ')[0]);
                    return (int)(kib / 1024);
                }
            }
        }
        catch (Exception)
        {
            // Unreadable accounting never blocks playback.
        }

        return null;
    }

    public static bool Enough
    {
        get
        {
            if (ReserveMegabytes == 0)
            {
                return true;
            }

            var available = AvailableMegabytes();
            // A null reading, as on non-Linux systems, lets decoding proceed.
            return available == null || available >= ReserveMegabytes;
        }
    }

    private static long _lastReport;

    public static async Task WaitAsync(CancellationToken ct)
    {
        while (!Enough)
        {
            var now = Environment.TickCount64;
            if (now - Interlocked.Read(ref _lastReport) > 60_000)
            {
                Interlocked.Exchange(ref _lastReport, now);
                Console.Error.WriteLine(
                    $"Gallenia video: only {AvailableMegabytes()} MB of memory free; further live pictures wait (recording comes first).");
            }

            await Task.Delay(2000, ct).ConfigureAwait(false);
        }
    }
}
