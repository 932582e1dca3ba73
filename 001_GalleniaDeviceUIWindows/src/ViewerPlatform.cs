using System.Diagnostics;
using System.Text.Json;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Platform;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views;
using Gallenia.Device.UI.Windows.Media;
using Gallenia.Device.UI.Windows.MultiServer;

namespace Gallenia.Device.UI.Windows;

/// <summary>
/// The viewer as the device UI's host: it starts with the sign-in window, hands a signed-in server to the device
/// UI's shell in a window of its own, keeps every saved server in the hub as a live source, and serves video,
/// audio, preferences and downloads from this computer.
/// </summary>
internal sealed class ViewerPlatform : IUiPlatform, IPreloadHost
{
    private Window? _window;
    private ShellViewModel? _shell;

    public ViewerPlatform()
    {
        Preload = new TourPreload(this);
        Hub.Changed += () => LiveSourcesChanged?.Invoke();
    }

    /// <summary>Whether the sign-in window connects a remembered server by itself.</summary>
    public bool AutoConnect { get; set; } = true;
    public ServerHub Hub { get; } = new();
    public TourPreload Preload { get; }
    /// <summary>Playback volume, 0 to 1.</summary>
    public double Volume { get; set; } = 1;
    public bool ShellOpen { get; private set; }

    public bool IsBrowser => false;
    public bool IsViewer => true;

    public bool StartApplication(Application app)
    {
        if (app.ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop) return false;
        if (ReadPreference("language") is { Length: > 0 } language) Loc.Set(language);
        desktop.MainWindow = new LoginWindow(new ConnectView(this, AutoConnect));
        return true;
    }

    /// <summary>The connection of the server a channel belongs to: the slot part of the channel names the session, a
    /// bare device channel means the active server.</summary>
    public ViewerConnection? ConnectionFor(int channel, bool native) => SessionFor(channel)?.Connection;

    private ServerSession? SessionFor(int channel)
    {
        var slot = LiveChannels.Slot(channel);
        return slot > 0 ? Hub.Sessions.FirstOrDefault(s => s.Slot == slot) : Hub.Active;
    }

    public void OpenShell(ViewerConnection connection, LoginResponse login, ConnectView view, ServerEntry? entry)
    {
        var session = Hub.Adopt(entry!, connection, login);
        OpenShellFor(session, view);
    }

    public void OpenShellFor(ServerSession session, ConnectView view)
    {
        if (ShellOpen) return;
        ShellOpen = true;
        Hub.SetActive(session);
        var shell = _shell = new ShellViewModel(session.Agent) { Session = session.Login };
        var main = new MainView { DataContext = shell };
        var window = _window = new Window
        {
            Title = "ZenvaZa", Width = 1280, Height = 800, Content = main,
            Icon = new WindowIcon(AssetLoader.Open(new Uri("avares://ZenvaZa/Assets/viewer.ico"))),
            WindowStartupLocation = WindowStartupLocation.CenterScreen,
        };
        ViewerChrome.Apply(window);
        ViewerChrome.Attach(main);
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop) desktop.MainWindow = window;
        window.Show();
        view.CloseAfterHandOff();
        // The other saved servers join beside the one signed in.
        foreach (var entry in ServerStore.Load().Where(e => Hub.Sessions.All(s => s.Id != e.Id)))
            _ = Hub.For(entry).ReconnectAsync();
        _ = shell.StartAsync();
    }

    public void ServerAdded(ServerEntry entry, ViewerConnection connection, LoginResponse login) =>
        Hub.Adopt(entry, connection, login);

    public void ServerSignedInAgain(ServerSession session, ServerEntry entry, ViewerConnection connection, LoginResponse login)
    {
        if (!Hub.Sessions.Contains(session)) { Hub.Adopt(entry, connection, login); return; }
        session.Rename(entry);
        session.Adopt(connection, login);
        if (ReferenceEquals(Hub.Active, session)) _shell?.SwitchServer(session.Agent, login);
    }

    /// <summary>Add-server and sign-in-again open the connect card as a dialog over the viewer.</summary>
    private void ShowConnect(ConnectMode mode, ServerSession? session)
    {
        Window? dialog = null;
        var view = new ConnectView(this, mode, session, () => dialog?.Close());
        dialog = new LoginWindow(view);
        if (_window is not null) dialog.ShowDialog(_window);
        else dialog.Show();
    }

    public AgentClient CreateAgent() => (Hub.Active ?? Hub.Sessions.FirstOrDefault())?.Agent ?? AgentClient.CreateDefault();
    public IVideoEngine? CreateVideoEngine() => new WindowsVideoEngine(this);
    public ILiveAudio CreateAudio() => new WindowsLiveAudio(this);

    public void AttachConsoleInput(Control view)
    {
    }

    public void Fullscreen(bool enabled)
    {
        if (_window is not null) _window.WindowState = enabled ? WindowState.FullScreen : WindowState.Normal;
    }

    public void SessionChanged(string? token)
    {
    }

    public Task SaveAsync(TopLevel? top, string name, string contentType, byte[] bytes) =>
        new ConsoleUiPlatform().SaveAsync(top ?? _window, name, contentType, bytes);

    public Task DownloadAsync(string url, string name) => DownloadToFolderAsync(url, name, null, CancellationToken.None);

    public void PlaybackVolume(double value) => Volume = Math.Clamp(value, 0, 1);

    public void AlarmBeep(string severity) => new ConsoleUiPlatform().AlarmBeep(severity);

    public void SignedOut()
    {
        // Signing out of the viewer closes it back to the sign-in card.
        var window = _window;
        _window = null; _shell = null; ShellOpen = false;
        var login = new LoginWindow(new ConnectView(this, false));
        if (Application.Current?.ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop) desktop.MainWindow = login;
        login.Show();
        window?.Close();
    }

    public IReadOnlyList<ILiveSource>? LiveSources => Hub.Sessions;

    public event Action? LiveSourcesChanged;

    public object? CreateLiveSidePanel(HomeViewModel home)
    {
        var tree = new ServerTree(Hub, home);
        tree.ServerActionRequested += session => ShowConnect(ConnectMode.Reauth, session);
        tree.AddServerRequested += () => ShowConnect(ConnectMode.AddServer, null);
        tree.RemoveRequested += session => Hub.Forget(session);
        return new ServerTreePanel(tree);
    }

    public int LiveStreamLimit => StreamLimits.Total;

    /// <summary>A server reached through the cloud carries at most six streams; others only this computer's limit.</summary>
    public int LiveStreamLimitFor(ILiveSource? source) => source?.Route == "cloud" ? 6 : int.MaxValue;

    public void ActivateLiveSource(ILiveSource? source)
    {
        if (source is not ServerSession session) return;
        Hub.SetActive(session);
        if (session.Login is { } login) _shell?.SwitchServer(session.Agent, login);
    }

    public void HoldStreams(IEnumerable<(string CameraId, int Profile)> streams, bool originalAspect) =>
        Preload.Hold(streams, originalAspect);

    public void HoldNeighbors(IEnumerable<(string CameraId, int Profile)> next, IEnumerable<(string CameraId, int Profile)> previous,
        bool originalAspect, IEnumerable<(string CameraId, int Profile)>? current = null) =>
        Preload.Hold(next.Concat(previous).Distinct(), originalAspect, current);

    public Task<bool> WaitForHeldStreamsAsync(TimeSpan timeout, CancellationToken ct) => Preload.WaitAsync(timeout, ct);

    public bool BatchesTileRestarts => true;

    public string? ReadPreference(string name) => ViewerStore.ReadPreference(name);
    public void WritePreference(string name, string value) => ViewerStore.WritePreference(name, value);

    public IReadOnlyList<SavedLiveView>? ReadLocalLayouts()
    {
        try { return ReadPreference("layouts") is { Length: > 0 } json ? JsonSerializer.Deserialize<SavedLiveView[]>(json, JsonSerializerOptions.Web) ?? [] : []; }
        catch (JsonException) { return []; }
    }

    public void WriteLocalLayouts(IReadOnlyList<SavedLiveView> layouts) =>
        WritePreference("layouts", JsonSerializer.Serialize(layouts, JsonSerializerOptions.Web));

    public string? DownloadFolder => ReadPreference("downloadFolder") is { Length: > 0 } folder ? folder : KnownFolders.Downloads();

    public async Task<string?> ChooseDownloadFolderAsync(TopLevel? top)
    {
        var storage = (top ?? _window)?.StorageProvider;
        if (storage is null || !storage.CanPickFolder) return null;
        var picked = await storage.OpenFolderPickerAsync(new FolderPickerOpenOptions { AllowMultiple = false });
        if (picked.FirstOrDefault()?.TryGetLocalPath() is not { } path) return null;
        WritePreference("downloadFolder", path);
        return path;
    }

    /// <summary>Saves a file the active server offers into the download folder under a name not yet taken there.</summary>
    public async Task<string> DownloadToFolderAsync(string url, string name, IProgress<double>? progress, CancellationToken ct)
    {
        var connection = Hub.Active?.Connection ?? throw new InvalidOperationException(Loc.T("این سرور هنوز وصل نیست."));
        var folder = DownloadFolder!;
        Directory.CreateDirectory(folder);
        using var request = new HttpRequestMessage(HttpMethod.Get, url.TrimStart('/'));
        if (connection.Token is { Length: > 0 } token) request.Headers.Authorization = new("Bearer", token);
        using var response = await connection.Media.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, ct);
        response.EnsureSuccessStatusCode();
        var safe = string.Concat(Path.GetFileName(name).Split(Path.GetInvalidFileNameChars()));
        var path = Path.Combine(folder, safe);
        for (var n = 2; File.Exists(path); n++)
            path = Path.Combine(folder, $"{Path.GetFileNameWithoutExtension(safe)} ({n}){Path.GetExtension(safe)}");
        var total = response.Content.Headers.ContentLength;
        await using var source = await response.Content.ReadAsStreamAsync(ct);
        await using var target = File.Create(path);
        var buffer = new byte[81920];
        long done = 0;
        for (int read; (read = await source.ReadAsync(buffer, ct)) > 0;)
        {
            await target.WriteAsync(buffer.AsMemory(0, read), ct);
            done += read;
            progress?.Report(total is > 0 ? (double)done / total.Value : -1);
        }
        return path;
    }

    public void RevealFile(string path)
    {
        try { Process.Start(new ProcessStartInfo(Path.GetDirectoryName(path) ?? path) { UseShellExecute = true }); }
        catch (Exception) { }
    }

    // The preload host: what the tour preload may hold, and how it opens a stream.
    public bool Online(int channel) => SessionFor(channel)?.State == ServerState.Online;
    public int TotalLimit => LiveStreamLimit;
    public int MainLimit => ((IUiPlatform)this).LiveMainStreamLimit;
    public int ServerLimit(int channel) => LiveStreamLimitFor(SessionFor(channel));
    public string RouteOf(int channel) => SessionFor(channel)?.RouteKey ?? "";
    public IReadOnlyList<(string Source, int Channel)> Playing() => WindowsVideoEngine.PlayingLive();
    public PixelSize? GridSize() => WindowsVideoEngine.LiveGridSize();
    public CameraOrientation OrientationOf(int channel) => CameraDisplayOrientation.Get(channel);
    public IHeldStream Open(string source, int channel, PixelSize size, bool originalAspect, CameraOrientation orientation) =>
        WindowsVideoEngine.OpenHeld(this, source, channel, size, originalAspect, orientation);
}
