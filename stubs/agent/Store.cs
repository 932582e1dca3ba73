// Stand-in for the device's agent service: its in-memory state, the recorder that writes
// streams.json / recorder.json into GALLENIA_RUN_DIR and records the relay's streams to the disks
// with ffmpeg, and the helpers the routes share.
using System.Diagnostics;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Gallenia.Device.Contracts;

namespace Gallenia.Stubs.Agent;

public sealed class Cam
{
    public int Channel;
    public Guid Id = Guid.NewGuid();
    public string Name = "", Host = "", Username = "", Password = "", Manufacturer = "", Model = "", BrandKey = "";
    public string? SourceUrl, RecordStream = "main", DisplayStream = "live";
    public bool RequestedEnabled = true, AudioEnabled = true, Active = true, BrandAuto = true;
    public Guid? GroupId;
    public CameraOrientation Orientation = new();
    public CameraStorageAssignment Storage = new();
    public string State = "offline";
    public DateTimeOffset? LastSeen;
    public CameraRecordingPolicy? Recording;
    public (double Pan, double Tilt, double Zoom) Head, Home;
    public Dictionary<string, (string Name, (double Pan, double Tilt, double Zoom) At)> Presets = [];
    public MotionCamera? Motion;
    /// <summary>The camera's own RTSP source: a relay channel when Host is "127.0.0.1:PORT/N".</summary>
    public string Source => SourceUrl ?? (Host.Contains('/') ? $"rtsp://{Host}/main" : $"rtsp://{Host}:554/");
}

public sealed record User(string Name, string Password, string Role, IReadOnlyList<int> Channels, bool Enabled, UserFeatures? Features);

public sealed class Job
{
    public string Id = Guid.NewGuid().ToString("N")[..12];
    public volatile object? Status;
    public CancellationTokenSource Cancel = new();
}

public sealed class Store
{
    public readonly object Gate = new();
    public readonly string RunDir, StateDir, DisksDir, UsbDir, Serial;
    public readonly int RelayPort, ScanChannels, BaseChannels;
    public bool SetupCompleted;
    public string TimeZone = "Asia/Tehran", Language = "fa", Hostname = "gallenia-stub";
    public StartupSettings Startup = new();
    public readonly Dictionary<string, User> Users = new(StringComparer.OrdinalIgnoreCase);
    public readonly Dictionary<string, string> Tokens = [];
    public readonly List<Cam> Cameras = [];
    public readonly List<CameraGroup> Groups = [];
    public readonly List<SavedLiveView> Views = [];
    public readonly List<string> RecordingDisks = [];
    public RecordingPolicy Policy = new("overwrite");
    public readonly Dictionary<string, Job> Jobs = [];
    public readonly Dictionary<string, JsonNode?> Documents = [];
    public readonly List<UsbEvent> UsbEvents = [];
    public readonly List<AlertHistory> Alerts = [];
    public bool Armed;
    public TempCodeState TempCode = new(false);
    /// <summary>The info sheet's phone pairing (its token is in the QR link), and the apps paired at the cloud stand-in, by link token.</summary>
    public PhonePairing Pairing = new("idle");
    public string? PairingToken;
    public readonly Dictionary<string, ConnectedPhone> Apps = [];
    public readonly List<PhoneLog> AppLog = [];
    public event Action<string[]>? Changed;
    readonly Dictionary<int, Process> _recorders = [], _motion = [];
    /// <summary>Motion seen on each channel's live stream, oldest first.</summary>
    public readonly Dictionary<int, List<MotionEvent>> MotionSeen = [];

    public Store()
    {
        string Env(string name, string fallback) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : fallback;
        var root = Env("GALLENIA_STUB_DIR", Path.Combine(Path.GetTempPath(), "gallenia-stub-" + Environment.ProcessId));
        RunDir = Env("GALLENIA_RUN_DIR", Path.Combine(root, "run"));
        StateDir = Env("GALLENIA_STATE_DIR", Path.Combine(root, "state"));
        DisksDir = Env("GALLENIA_STUB_DISKS", Path.Combine(root, "disks"));
        UsbDir = Env("GALLENIA_STUB_USB", Path.Combine(root, "usb"));
        RelayPort = int.Parse(Env("GALLENIA_RELAY_PORT", "8554"));
        ScanChannels = int.Parse(Env("GALLENIA_STUB_SCAN_CHANNELS", "8"));
        // The model's base channel count (hardware configuration, not a licence pack).
        BaseChannels = int.Parse(Env("GALLENIA_STUB_BASE_CHANNELS", "4"));
        Serial = Env("GALLENIA_STUB_SERIAL", "PTK-0000000001");
        foreach (var d in new[] { RunDir, StateDir, UsbDir }) Directory.CreateDirectory(d);
        var diskCount = int.Parse(Env("GALLENIA_STUB_DISK_COUNT", "2"));
        for (var i = 1; i <= diskCount; i++) Directory.CreateDirectory(Path.Combine(DisksDir, "disk" + i));
        WriteRunFiles();
    }

    public void Raise(params string[] topics) => Changed?.Invoke(topics);

    /// <summary>An event of a category whose alert rule is on goes to the history; with no bot set up it is not delivered.</summary>
    public void Alert(string category, Cam? c, string caption)
    {
        lock (Gate)
        {
            var rules = Documents.TryGetValue("/api/alerts", out var d) ? d?["rules"]?.AsArray() : null;
            if (rules?.Any(r => (string?)r?["category"] == category && (bool?)r?["enabled"] == true) != true) return;
            Alerts.Add(new AlertHistory(Guid.NewGuid().ToString("N")[..12], category, c?.Channel ?? 0, DateTimeOffset.Now, caption, "failed",
                "ربات پیام‌رسان تنظیم نشده است.") { CameraId = c?.Id ?? Guid.Empty, Severity = "info" });
        }
        Raise("alerts");
    }

    public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

    public int TotalChannels => BaseChannels;
    public bool Licensed(Cam c) => c.Channel <= TotalChannels;
    public Cam? Cam(int ch) => Cameras.FirstOrDefault(c => c.Channel == ch);

    public CameraInfo Info(Cam c) => new(c.Channel, c.Name, c.Host, c.Username, c.Password.Length > 0,
        c.RequestedEnabled && Licensed(c), Licensed(c), c.Source, StateOf(c), c.Manufacturer, c.Model,
        c.Orientation.Rotation, c.Orientation.Mirror, c.Orientation.Flip, c.Id, c.GroupId, c.AudioEnabled, c.RequestedEnabled)
    {
        MacAddress = Mac(c.Host), Active = c.Active, BrandKey = c.BrandKey, BrandAuto = c.BrandAuto,
        ManufacturerSource = "probe", ModelSource = "probe", BrandState = "unknown", Recording = c.Recording
    };

    public static string Mac(string host) => "02:00:" + string.Join(":", MD5.HashData(Encoding.UTF8.GetBytes(host))[..4].Select(b => b.ToString("x2")));

    /// <summary>c.State is the last probe ("online" or "unreachable"); RequestedEnabled is the recording switch.</summary>
    public string StateOf(Cam c) => !Licensed(c) ? "disabled-license" : !c.Active || c.State != "online" ? "unreachable"
        : !c.RequestedEnabled ? "recording-off" : SetupCompleted && RecordingFolders().Any() ? "recording" : "no-storage";

    /// <summary>A disk folder is "prepared" once it holds the volume marker the prepare job writes.</summary>
    public IEnumerable<string> DiskFolders() => Directory.Exists(DisksDir)
        ? Directory.GetDirectories(DisksDir).Order() : [];
    public static string VolumeId(string folder) => Path.GetFileName(folder);
    public static bool Prepared(string folder) => File.Exists(Path.Combine(folder, ".gallenia-volume"));
    public IEnumerable<string> RecordingFolders() =>
        DiskFolders().Where(f => Prepared(f) && (RecordingDisks.Count == 0 || RecordingDisks.Contains(VolumeId(f))));

    public DiskInfo Disk(string folder)
    {
        var drive = new DriveInfo(folder);
        return new DiskInfo
        {
            Serial = "STUB-" + VolumeId(folder).ToUpperInvariant(), DevicePath = folder, Path = folder, Model = "Folder disk",
            Role = Prepared(folder) ? DiskRole.Media : DiskRole.Unknown, Status = DiskStatus.Healthy, Transport = "folder",
            SizeBytes = drive.TotalSize, FreeBytes = drive.AvailableFreeSpace, Medium = DiskMedium.Ssd,
            HasData = Directory.EnumerateFileSystemEntries(folder).Any(), IsThisDeviceVolume = Prepared(folder),
            GalleniaVolume = Prepared(folder) ? new(folder, VolumeId(folder), Serial, true) : null,
            SmartHealth = "PASSED", TelemetryUnavailable = true, Health = Health(folder, drive)
        };
    }

    /// <summary>A folder disk's health from its state: full marks while a tenth is free, falling as it fills; age from the prepare marker.</summary>
    static DiskHealthInfo Health(string folder, DriveInfo drive)
    {
        if (!Prepared(folder)) return new(VolumeId(folder), false, null, null, null, null, null) { Message = "دیسک هنوز آماده نشده است." };
        var marked = File.GetLastWriteTimeUtc(Path.Combine(folder, ".gallenia-volume"));
        var free = (double)drive.AvailableFreeSpace / Math.Max(1, drive.TotalSize);
        return new(VolumeId(folder), true, (int)Math.Min(100, free * 1000), free >= 0.1 ? "good" : free >= 0.02 ? "warning" : "bad", null,
            (long)(DateTime.UtcNow - marked).TotalHours, new DateTimeOffset(marked)) { Issues = free < 0.1 ? ["فضای آزاد دیسک کم است."] : [] };
    }

    /// <summary>RTSP DESCRIBE against a loopback source; nothing else is ever dialled.</summary>
    public static async Task<bool> RtspAlive(string url)
    {
        try
        {
            var u = new Uri(url);
            if (!u.IsLoopback) return false;
            using var cts = new CancellationTokenSource(3000);
            using var tcp = new TcpClient();
            await tcp.ConnectAsync(u.Host, u.Port < 0 ? 554 : u.Port, cts.Token);
            var stream = tcp.GetStream();
            await stream.WriteAsync(Encoding.ASCII.GetBytes($"DESCRIBE {url} RTSP/1.0\r\nCSeq: 1\r\nAccept: application/sdp\r\n\r\n"), cts.Token);
            var buf = new byte[64];
            var n = await stream.ReadAsync(buf, cts.Token);
            return Encoding.ASCII.GetString(buf, 0, n).StartsWith("RTSP/1.0 200");
        }
        catch (Exception) { return false; }
    }

    /// <summary>The relay's path for a camera: its host when the host is a relay channel.</summary>
    public string? RelayPath(Cam c) => c.Source is var s && s.StartsWith($"rtsp://127.0.0.1:{RelayPort}/") && s.EndsWith("/main")
        ? s[..^"/main".Length] : null;

    public bool Streaming(Cam c) => StateOf(c) is "recording" or "recording-off" or "no-storage" && RelayPath(c) is not null;

    public void WriteRunFiles()
    {
        JsonArray streams = [], recorder = [];
        lock (Gate)
            foreach (var c in Cameras.OrderBy(c => c.Channel))
            {
                if (Streaming(c))
                    streams.Add(new JsonObject { ["cameraId"] = c.Id, ["live"] = RelayPath(c) + "/live", ["main"] = RelayPath(c) + "/main" });
                recorder.Add(new JsonObject
                {
                    ["cameraId"] = c.Id, ["channel"] = c.Channel, ["host"] = c.Host, ["audioEnabled"] = c.AudioEnabled,
                    ["state"] = StateOf(c), ["lastSeen"] = c.LastSeen
                });
            }
        WriteAtomic(Path.Combine(RunDir, "streams.json"), streams.ToJsonString());
        WriteAtomic(Path.Combine(RunDir, "recorder.json"), recorder.ToJsonString());
    }

    static void WriteAtomic(string path, string text)
    {
        File.WriteAllText(path + ".tmp", text);
        File.Move(path + ".tmp", path, true);
    }

    /// <summary>Every few seconds: probe each camera's source, keep the recorders running, rewrite the run files.</summary>
    public async Task RunRecorderAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            await RefreshAsync();
            try { await Task.Delay(4000, ct); } catch (OperationCanceledException) { }
        }
        lock (Gate) foreach (var p in _recorders.Values.Concat(_motion.Values)) Kill(p);
    }

    /// <summary>USB sticks are the folders in GALLENIA_STUB_USB: making one plugs a stick in, removing it pulls it out.</summary>
    public readonly HashSet<string> Ejected = [];
    HashSet<string> _usbSeen = [];
    public string[] UsbSticks() => Directory.GetDirectories(UsbDir).Select(Path.GetFileName).OfType<string>().Order().ToArray();

    void WatchUsb()
    {
        var now = UsbSticks().ToHashSet();
        foreach (var (name, connected) in now.Except(_usbSeen).Select(n => (n, true)).Concat(_usbSeen.Except(now).Select(n => (n, false))))
        {
            if (!connected) Ejected.Remove(name);
            UsbEvents.Add(new UsbEvent(UsbEvents.Count + 1, DateTimeOffset.Now, "export", connected, name,
                connected ? $"فلش {name} وصل شد و برای خروجی آماده است." : $"فلش {name} جدا شد."));
            Raise("usb");
        }
        _usbSeen = now;
    }

    /// <summary>Storage outages the recorder saw on its disk folders: one gone (folder or marker removed; open until it is
    /// back). Recording gaps are added from the segments when the log is read.</summary>
    public readonly List<StorageIncident> Incidents = [];
    readonly Dictionary<string, RecordingDisk> _volumes = [];
    HashSet<string> _volumesPresent = [];

    public RecordingDisk RecordingDisk(string folder)
    {
        var d = Disk(folder);
        return new RecordingDisk(VolumeId(folder), d.Model, d.Serial, d.SizeBytes, d.FreeBytes, true) { DeviceSerial = Serial };
    }

    void WatchDisks()
    {
        var now = DiskFolders().Where(Prepared).ToList();
        var count = Incidents.Count;
        foreach (var f in _volumesPresent.Except(now))
            Incidents.Add(new(Guid.NewGuid().ToString("N")[..12], _volumes[f] with { Healthy = false, Reason = "missing" }, DateTimeOffset.Now, null, "missing", [], []));
        for (var i = 0; i < Incidents.Count; i++)
            if (Incidents[i] is { End: null } x && now.Any(f => VolumeId(f) == x.Disk.VolumeId))
                Incidents[i] = x with { End = DateTimeOffset.Now };
        foreach (var f in now) _volumes[f] = RecordingDisk(f);
        _volumesPresent = [.. now];
        if (Incidents.Count != count) Raise("storage");
    }

    public async Task RefreshAsync()
    {
        lock (Gate) { WatchUsb(); WatchDisks(); }
        Cam[] cams;
        lock (Gate) cams = [.. Cameras];
        foreach (var c in cams)
        {
            var alive = c.Active && Licensed(c) && await RtspAlive(c.Source);
            var was = c.State;
            lock (Gate)
            {
                c.State = alive ? "online" : "unreachable";
                if (was != c.State && was != "offline") Alert(alive ? "online" : "offline", c, $"{c.Name}: " + (alive ? "وصل شد" : "قطع شد"));
                if (alive) c.LastSeen = DateTimeOffset.UtcNow;
            }
        }
        lock (Gate)
        {
            foreach (var ch in _recorders.Keys.ToArray())
                if (Cam(ch) is not { } c || StateOf(c) != "recording" || _recorders[ch].HasExited)
                {
                    Kill(_recorders[ch]);
                    _recorders.Remove(ch);
                }
            foreach (var c in Cameras.Where(c => StateOf(c) == "recording" && !_recorders.ContainsKey(c.Channel)))
                if (RecordingFolders().FirstOrDefault() is { } disk && RelayPath(c) is { } path)
                    _recorders[c.Channel] = StartRecorder(c, disk, path);
            foreach (var ch in _motion.Keys.ToArray())
                if (Cam(ch) is not { Motion.Enabled: true } c || !Streaming(c) || _motion[ch].HasExited)
                {
                    Kill(_motion[ch]);
                    _motion.Remove(ch);
                }
            foreach (var c in Cameras.Where(c => c.Motion is { Enabled: true } && Streaming(c) && !_motion.ContainsKey(c.Channel)))
                _motion[c.Channel] = StartMotion(c);
        }
        WriteRunFiles();
    }

    Process StartRecorder(Cam c, string disk, string path)
    {
        var dir = Path.Combine(disk, "recordings", "ch" + c.Channel);
        Directory.CreateDirectory(dir);
        var psi = new ProcessStartInfo("ffmpeg") { RedirectStandardError = true, RedirectStandardInput = true };
        foreach (var a in new[] { "-v", "error", "-rtsp_transport", "tcp", "-i", $"{path}/{c.RecordStream ?? "main"}?consumer=recorder",
                     "-c:v", "copy", "-c:a", "aac", "-f", "segment", "-segment_time", SegmentSeconds.ToString(), "-segment_format", "mp4",
                     "-segment_format_options", "movflags=frag_keyframe+empty_moov+default_base_moof",
                     "-reset_timestamps", "1", "-strftime", "1", Path.Combine(dir, "%Y%m%dT%H%M%SZ.mp4") })
            psi.ArgumentList.Add(a);
        psi.Environment["TZ"] = "UTC";
        var p = Process.Start(psi)!;
        p.ErrorDataReceived += (_, _) => { };
        p.BeginErrorReadLine();
        return p;
    }

    /// <summary>Motion detection on a camera's live stream: ffmpeg compares consecutive key frames (about 2 s apart) and
    /// reports the box around what changed, with a threshold from the camera's sensitivity.</summary>
    Process StartMotion(Cam c)
    {
        var psi = new ProcessStartInfo("ffmpeg") { RedirectStandardError = true, RedirectStandardInput = true };
        var (ch, id, sensitivity) = (c.Channel, c.Id, c.Motion!.Sensitivity);
        foreach (var a in new[] { "-hide_banner", "-nostats", "-skip_frame", "nokey", "-rtsp_transport", "tcp", "-i", RelayPath(c) + "/live?consumer=motion", "-an",
                     "-vf", $"scale=160:90,format=gray,tblend=all_mode=difference,bbox=min_val={sensitivity switch { "low" => 100, "high" => 30, _ => 60 }}", "-f", "null", "-" })
            psi.ArgumentList.Add(a);
        var p = Process.Start(psi)!;
        p.ErrorDataReceived += (_, e) =>
        {
            if (e.Data is null || System.Text.RegularExpressions.Regex.Match(e.Data, @"x1:(\d+) x2:(\d+) y1:(\d+) y2:(\d+)") is not { Success: true } m) return;
            double V(int i) => int.Parse(m.Groups[i].Value);
            var box = new MotionMask(V(1) / 160, V(3) / 90, (V(2) - V(1) + 1) / 160, (V(4) - V(3) + 1) / 90);
            lock (Gate)
            {
                var seen = MotionSeen.TryGetValue(ch, out var l) ? l : MotionSeen[ch] = [];
                seen.Add(new MotionEvent($"{ch}-{seen.Count + 1}", ch, DateTimeOffset.Now, box.Width * box.Height) { Boxes = [box], CameraId = id, Sensitivity = sensitivity });
            }
        };
        p.BeginErrorReadLine();
        return p;
    }

    public static int SegmentSeconds => int.TryParse(Environment.GetEnvironmentVariable("GALLENIA_STUB_SEGMENT_SECONDS"), out var s) ? s : 60;

    static void Kill(Process p)
    {
        try { if (!p.HasExited) { p.StandardInput.Write('q'); if (!p.WaitForExit(2000)) p.Kill(); } } catch (Exception) { }
    }

    public bool Recording(int ch) { lock (Gate) return _recorders.TryGetValue(ch, out var p) && !p.HasExited; }

    /// <summary>Recording segments of a channel on every prepared disk, oldest first; the one being written (fragmented MP4, so
    /// playable while it grows) ends at its last write.</summary>
    public List<PlaybackSegment> Segments(int ch)
    {
        var list = new List<PlaybackSegment>();
        foreach (var disk in DiskFolders().Where(Prepared))
        {
            var dir = Path.Combine(disk, "recordings", "ch" + ch);
            if (!Directory.Exists(dir)) continue;
            var files = Directory.GetFiles(dir, "*.mp4").Order().ToList();
            foreach (var f in files)
                if (DateTimeOffset.TryParseExact(Path.GetFileNameWithoutExtension(f), "yyyyMMdd'T'HHmmss'Z'", null,
                        System.Globalization.DateTimeStyles.AssumeUniversal, out var start))
                {
                    var info = new FileInfo(f);
                    list.Add(new PlaybackSegment(f, start, new DateTimeOffset(info.LastWriteTimeUtc), info.Length));
                }
        }
        return [.. list.OrderBy(s => s.Start)];
    }

    public static async Task<byte[]?> GrabJpegAsync(string source)
    {
        if (!Uri.TryCreate(source, UriKind.Absolute, out var uri) || !uri.IsLoopback) return null;
        var psi = new ProcessStartInfo("ffmpeg") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var a in new[] { "-v", "error", "-rtsp_transport", "tcp", "-i", source, "-frames:v", "1", "-f", "image2", "-c:v", "mjpeg", "-" })
            psi.ArgumentList.Add(a);
        using var p = Process.Start(psi)!;
        using var ms = new MemoryStream();
        var copy = p.StandardOutput.BaseStream.CopyToAsync(ms);
        _ = p.StandardError.ReadToEndAsync();
        using var cts = new CancellationTokenSource(15000);
        try { await p.WaitForExitAsync(cts.Token); await copy; }
        catch (OperationCanceledException) { p.Kill(); return null; }
        return p.ExitCode == 0 && ms.Length > 0 ? ms.ToArray() : null;
    }

    /// <summary>Runs ffmpeg with the given arguments; true on success.</summary>
    public static async Task<bool> FfmpegAsync(IEnumerable<string> args, CancellationToken ct)
    {
        var psi = new ProcessStartInfo("ffmpeg") { RedirectStandardError = true };
        foreach (var a in args) psi.ArgumentList.Add(a);
        using var p = Process.Start(psi)!;
        _ = p.StandardError.ReadToEndAsync(ct);
        try { await p.WaitForExitAsync(ct); }
        catch (OperationCanceledException) { p.Kill(); throw; }
        return p.ExitCode == 0;
    }

    public static JsonSerializerOptions Json => AgentJson.Default.Options;
}
