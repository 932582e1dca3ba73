/*
 * Settles three rendering choices: whether GL runs in software, whether the UI starts in lite
 * mode, and a fixed frame rate. IsSoftwareGl is computed once by a static initializer from the DRM
 * drivers found in sysfs, unless GALLENIA_GL_MODE forces a mode. LoadStartupSettingsAsync then
 * fills the other two from the agent's startup settings within two seconds; until it succeeds they
 * stay false and null. The Decide methods take all their inputs as arguments.
 */
using System.Text.Json;

namespace Gallenia.Device.UI.Services;

public static class DisplayRendering
{
    /// <summary>
    /// Fallback rates, used only on software GL when GALLENIA_UI_FPS holds no number: 15 in lite
    /// mode, 20 otherwise.
    /// </summary>
    private const int LiteFramesPerSecond = 15;
    private const int DefaultFramesPerSecond = 20;

    /// <summary>
    /// Driver names are compared case-sensitively and exactly. Declared before IsSoftwareGl, whose initializer reads it.
    /// </summary>
    private static readonly HashSet<string> SoftwareDrivers = ["simpledrm", "ast"];

    // Read once at process start.
    public static bool IsSoftwareGl { get; } = GalleniaGlMode.AnySoftware(ReadDrivers());
    public static bool InitialLiteMode { get; private set; }
    public static int? FramesPerSecond { get; private set; }

    public static async Task LoadStartupSettingsAsync(AgentClient agent)
    {
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(2));
        try
        {
            // Bounded startup request; without an answer the defaults stay.
            var startup = await agent.GetStartupSettingsAsync(timeout.Token).ConfigureAwait(false);
            // A device without its own lite setting starts lite exactly when GL runs in software.
            InitialLiteMode = startup.LiteMode ?? IsSoftwareGl;
            // Example: no GALLENIA_UI_FPS on software GL in lite mode gives 15 fps.
            FramesPerSecond = DecideFrameRate(Environment.GetEnvironmentVariable("GALLENIA_UI_FPS"), IsSoftwareGl, InitialLiteMode);
        }
        // Connection and decoding failures are the same operator condition.
        catch (Exception) { }
    }

    // An explicit mode overrides driver detection; an explicit frame rate
    // overrides the software and lite tiers below.
    public static bool DecideSoftwareMode(string? mode, IEnumerable<string> drivers) => mode?.Trim().ToLowerInvariant() switch
    {
        "gpu" => false,
        "software" => true,
        _ => drivers.Any(SoftwareDrivers.Contains),
    };

    /// <summary>
    /// A number is clamped to 5..60, so "100" gives 60 and "2" gives 5; with no number, software GL
    /// gives 15 or 20 and GPU rendering gives null.
    /// </summary>
    public static int? DecideFrameRate(string? value, bool software, bool lite = false)
        => int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var fps)
            ? Math.Clamp(fps, 5, 60)
            : software ? lite ? LiteFramesPerSecond : DefaultFramesPerSecond : null;

    /// <summary>The GALLENIA_GL_MODE setting ("gpu" or "software") over the detected drivers.</summary>
    private static class GalleniaGlMode
    {
        public static bool AnySoftware(IEnumerable<string> drivers)
            => DecideSoftwareMode(Environment.GetEnvironmentVariable("GALLENIA_GL_MODE"), drivers);
    }

    private static bool? ReadLiteMode()
    {
        if (OperatingSystem.IsBrowser())
        {
            return null;
        }

        var path = Path.Combine(Environment.GetEnvironmentVariable("GALLENIA_STATE_DIR") ?? "/var/lib/gallenia", "startup.json");
        try
        {
            using var document = JsonDocument.Parse(File.ReadAllText(path));
            // Only a JSON true or false counts; a string such as "true", a missing key, or any
            // read or parse error gives null.
            return document.RootElement.TryGetProperty("liteMode", out var value)
                && value.ValueKind is JsonValueKind.True or JsonValueKind.False
                ? value.GetBoolean()
                : null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static IEnumerable<string> ReadDrivers()
    {
        if (!OperatingSystem.IsLinux())
        {
            return [];
        }

        var drivers = new List<string>();
        try
        {
            foreach (var directory in Directory.EnumerateDirectories("/sys/class/drm", "card*"))
            {
                // Only cardN entries with a purely numeric suffix are kept, so connector entries
                // such as card0-HDMI-A-1 are skipped.
                if (Path.GetFileName(directory).AsSpan(4).ContainsAnyExceptInRange('0', '9'))
                {
                    continue;
                }

                try
                {
                    // device/driver is a symlink whose last path segment names the driver, so
                    // .../drivers/ast gives "ast"; an I/O or permission error on one card skips
                    // only that card.
                    var target = new DirectoryInfo(Path.Combine(directory, "device", "driver")).LinkTarget;
                    if (target is not null)
                    {
                        drivers.Add(Path.GetFileName(target.TrimEnd(Path.DirectorySeparatorChar)));
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
        catch (IOException)
        {
        }
        catch (UnauthorizedAccessException)
        {
        }

        return drivers;
    }
}
