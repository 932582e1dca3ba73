using System.IO;
using System.Text.Json.Nodes;

using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Walls;

/// <summary>
/// The cameras a WALL renders: every 3s re-reads the recorder's configured camera set and
/// stream paths from disk, joins the operator's camera names, and asks the agent for each
/// camera's orientation. Polls only between <see cref="Start"/> and <see cref="Stop"/>.
/// </summary>
public sealed class WallCameraFeed
{
    /// <summary>A license state of its own, not a link failure: the runtime
    /// granted fewer sources than the recorder configures, and no pull is
    /// airing this camera. Tiles say so instead of going dark under LIVE.</summary>
    public const string Unlicensed = "disabled-license";

    private AgentClient? _agent;
    private CancellationTokenSource? _polling;

    private static string RunDir => Environment.GetEnvironmentVariable("GALLENIA_RUN_DIR") ?? "/run/gallenia";

    private static string NamesPath => Path.Combine(UiSettings.DirectoryPath, "camera-names.json");

    // recorder.json is the full configured camera set; streams.json adds .live/.main but goes empty whenever the recorder has
    // no capacity. Names join for display only — the stream, not the name, is what plays.

    public IReadOnlyList<WallCamera> Cameras { get; private set; } = [];

    public event Action? Changed;

    /// <summary>Where the operator set this camera's image to face — its own axis,
    /// gathered per camera through <see cref="CameraDisplayOrientation"/>.
    /// Never a whole-board setting: each tile reads its own.</summary>
    // A camera the operator set locally keeps that; an unset one takes the
    // orientation the agent reports for it.
    public CameraOrientation OrientationOf(WallCamera camera)
        => CameraDisplayOrientation.ForCamera(camera.Id)
            ?? _fetched.GetValueOrDefault(camera.Id)
            ?? new CameraOrientation(0, false, false);

    public void Start(AgentClient agent)
    {
        // A second Start while polling is ignored and keeps the first agent.
        if (_polling is not null)
        {
            return;
        }

        _agent = agent;
        _polling = new CancellationTokenSource();
        // A local orientation change repaints the tiles this instant instead of
        // waiting for the next poll.
        CameraDisplayOrientation.Changed += OnOrientationChanged;
        // Not awaited: PollAsync catches its own failures and ends only on cancellation.
        _ = PollAsync(_polling.Token);
    }

    public void Stop()
    {
        // Calling Stop before Start does nothing harmful. After Stop, Start can run again.
        _polling?.Cancel();
        _polling?.Dispose();
        _polling = null;
        CameraDisplayOrientation.Changed -= OnOrientationChanged;
    }

    private void OnOrientationChanged(int channel)
        => Changed?.Invoke();

    /// <summary>Re-reads recorder.json and streams.json now and
    /// raises <see cref="Changed"/> if the camera set differs from the last one.</summary>
    public void Refresh() => Apply(Read());

    /// <summary>Applied to every read before it is published, so the owner can
    /// reconcile the configured set with what the runtime actually grants.</summary>
    public Func<WallCamera[], WallCamera[]>? Adjust { get; set; }

    private async Task PollAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            try
            {
                // Disk reads run off the UI thread. Apply runs on it because it publishes Cameras
                // and raises Changed.
                var cameras = await Task.Run(Read, ct);
                await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                {
                    // Checked again on the UI thread, so a read that finishes after Stop is never
                    // published.
                    if (!ct.IsCancellationRequested)
                    {
                        Apply(cameras);
                    }
                });

                // Runs after Apply so that orientation requests cover the camera set just
                // published.
                await FetchOrientationsAsync(ct);
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception)
            {
                // A poll tick that fails must not end the poller; the next tick tries again.
            }

            try
            {
                await Task.Delay(TimeSpan.FromSeconds(3), ct);
            }
            catch (OperationCanceledException)
            {
                break;
            }
        }
    }

    private void Apply(WallCamera[] cameras)
    {
        // The adjusted array is what gets compared and published. A null result keeps the read as
        // it is.
        cameras = Adjust?.Invoke(cameras) ?? cameras;
        // Order matters and orientation is excluded. Orientation changes raise Changed separately,
        // from OnOrientationChanged and FetchOrientationsAsync.
        var signature = string.Join('\n', cameras.Select(camera => $"{camera.Id:N}|{camera.Channel}|{camera.Name}|{camera.State}|{camera.Live}|{camera.Main}"));
        if (signature == _signature)
        {
            return;
        }

        _signature = signature;
        Cameras = cameras;
        Changed?.Invoke();
    }

    private readonly Dictionary<Guid, CameraOrientation> _fetched = [];
    private readonly Dictionary<Guid, long> _fetchedAt = [];
    private string _signature = "";

    private async Task FetchOrientationsAsync(CancellationToken ct)
    {
        var agent = _agent;
        if (agent is null)
        {
            return;
        }

        // TickCount64 counts monotonic milliseconds, so 300_000 is five minutes whatever the wall
        // clock does.
        var now = Environment.TickCount64;
        var changed = false;
        foreach (var camera in Cameras)
        {
            // Each camera is asked at most every five minutes — the poller serializes behind
            // this loop, so asking every tick would slow every other camera's answer too.
            if (_fetchedAt.TryGetValue(camera.Id, out var fetchedAt) && now - fetchedAt < 300_000)
            {
                continue;
            }

            // Stamped before asking, so a null answer also waits the full five minutes.
            _fetchedAt[camera.Id] = now;
            try
            {
                using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
                // Each camera gets four seconds, linked to the poll's token.
                timeout.CancelAfter(TimeSpan.FromSeconds(4));
                var result = await agent.GetCameraOrientationAsync(camera.Channel, timeout.Token);
                if (result is null)
                {
                    continue;
                }

                if (_fetched.GetValueOrDefault(camera.Id) != result)
                {
                    _fetched[camera.Id] = result;
                    changed = true;
                }
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                // Reached only when polling itself stops. A four-second timeout falls to the next
                // catch and retries after 30 seconds (now − 270_000 leaves 30 000 ms of the
                // window).
                return;
            }
            catch (Exception)
            {
                // A failure re-asks after 30 seconds instead of five minutes.
                _fetchedAt[camera.Id] = now - 270_000;
            }
        }

        if (changed)
        {
            // Raised once per pass on the UI thread, however many orientations changed.
            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() => Changed?.Invoke());
        }
    }

    private static JsonArray ReadArray(string path)
    {
        try
        {
            // A missing file, bad JSON or a non-array root all read as empty.
            return !File.Exists(path)
                ? []
                : JsonNode.Parse(File.ReadAllText(path))?.AsArray() ?? [];
        }
        catch (Exception)
        {
            // A file rewritten mid-read or gone bad skips this read.
            return [];
        }
    }

    private static WallCamera[] Read()
    {
        // recorder.json alone decides which cameras exist. Without streams.json, cameras still
        // appear but have no stream paths.
        var recorder = ReadArray(Path.Combine(RunDir, "recorder.json"));
        var streams = ReadArray(Path.Combine(RunDir, "streams.json"));

        var names = new Dictionary<Guid, string>();
        try
        {
            if (File.Exists(NamesPath) && JsonNode.Parse(File.ReadAllText(NamesPath)) is JsonObject namesObject)
            {
                foreach (var (key, value) in namesObject)
                {
                    if (Guid.TryParse(key, out var id) && value?.GetValueKind() == System.Text.Json.JsonValueKind.String)
                    {
                        names[id] = value.GetValue<string>();
                    }
                }
            }
        }
        catch (Exception)
        {
            // Unreadable names leave the cameras with their channel titles.
        }

        var streamById = new Dictionary<Guid, JsonNode>();
        foreach (var stream in streams)
        {
            // When a cameraId appears twice, the later stream entry wins.
            if (Guid.TryParse(stream?["cameraId"]?.GetValue<string>(), out var id))
            {
                streamById[id] = stream!;
            }
        }

        var cameras = new List<WallCamera>();
        foreach (var source in recorder)
        {
            try
            {
                if (source is null || !Guid.TryParse(source["cameraId"]?.GetValue<string>(), out var id) || id == Guid.Empty)
                {
                    continue;
                }

                // A missing channel reads as 0 and the entry is skipped. A non-integer throws and
                // skips only that entry. For a duplicate id, the first entry is kept.
                var channel = source["channel"]?.GetValue<int>() ?? 0;
                if (channel <= 0 || cameras.Any(camera => camera.Id == id))
                {
                    continue;
                }

                var stream = streamById.GetValueOrDefault(id);
                cameras.Add(new WallCamera(
                    id,
                    channel,
                    names.GetValueOrDefault(id)!,
                    source["state"]?.GetValue<string>() ?? "",
                    stream?["live"]?.GetValue<string>(),
                    stream?["main"]?.GetValue<string>()));
            }
            catch (Exception)
            {
                // A malformed entry skips itself, not the whole read.
            }
        }

        // OrderBy is stable, so cameras with equal channels keep their file order.
        return cameras
            .OrderBy(camera => camera.Channel)
            .ToArray();
    }
}
