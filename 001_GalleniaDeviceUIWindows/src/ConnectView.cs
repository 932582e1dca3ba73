/*
 * Lets the user pick, add, remove and reconnect saved servers and shows each one's live status.
 * The constructor loads the saved servers, fills the form from the active entry (or the first
 * one), picks a connection method and reads any remembered password. On attach it may start an
 * automatic reconnect, subscribes to hub changes and runs a one-second timer. Both the
 * subscription and the timer call RebuildServerRows, which rebuilds the row controls only when a
 * summary string changes and otherwise just refreshes each row's status text. HasPassword caches
 * keyring lookups per entry, and that cache is cleared on every full rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Avalonia.Threading;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Windows.MultiServer;

namespace Gallenia.Device.UI.Windows;

public sealed partial class ConnectView : UserControl
{
    private readonly ConnectMode _mode;
    private readonly ServerSession? _reauth;
    private readonly Action _close;
    private readonly ViewerPlatform _platform;
    private string _method = "ip";
    private CancellationTokenSource? _attempt;
    private TaskCompletionSource<bool>? _trustAnswer;
    private readonly Dictionary<string, TextBlock> _statusLines = new();
    private readonly Dictionary<string, bool> _hasPassword = new();
    private string? _errorKey;
    private string? _errorMessage;
    private bool _opening;
    // the server whose account this window is showing
    private ServerEntry? _entry;
    private DispatcherTimer? _rowsTimer;
    private bool _closing;
    private string? _confirmRemove;
    private DateTime _confirmUntil;
    private List<ServerEntry>? _servers;
    // shape the expensive list rebuilds on; status lines are refreshed off it
    private string? _rowsShape;
    private Task? _scan;

    internal ConnectView(ViewerPlatform platform, bool autoConnect)
    {
        _platform = platform;
        InitializeComponent();
        Wire();
        var servers = ServerStore.Load();
        var active = ServerStore.ReadActive();
        // Falls back to the first saved server when no entry matches the active id; with no saved
        // servers, last is null and the fields get empty or false defaults.
        var last = servers.FirstOrDefault(s => s.Id == active) ?? servers.FirstOrDefault();
        _entry = last;
        ServerBox.Text = last?.Address ?? "";
        SerialBox.Text = last?.Serial ?? "";
        UserBox.Text = last?.Username ?? "";
        RememberBox.IsChecked = last?.Remember ?? false;
        // a brand-new server's first stop is the network
        var fresh = last == null || last.Address.Length == 0 && last.Serial.Length == 0;
        // A fresh entry always gets "network". Otherwise, auto-connecting a remembered entry whose
        // saved method is "network" switches to "ip", and any other case keeps the saved method.
        // The null-forgiving operators hold because a null last is already fresh.
        SelectMethod(fresh ? "network" : autoConnect && last!.Remember && last.Method == "network" ? "ip" : last!.Method);
        // the system keyring is read once, here
        var remembered = last is { Remember: true } ? ServerStore.ReadPassword(last.Id) : null;
        if (remembered != null) PasswordBox.Text = remembered;
        ApplyTexts();
        Loc.LanguageChanged += OnLanguageChanged;
        ThemeService.Instance.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName is nameof(ThemeService.IsLight)) ApplyTheme();
        };
        AttachedToVisualTree += (_, _) =>
        {
            // Auto-connect needs a remembered entry, no re-authentication session, and either an
            // address for "ip" or a serial for "serial". Background priority queues the rebuild
            // and retry behind higher-priority dispatcher work.
            if (autoConnect && last is { Remember: true } && _reauth is null && ((last.Address.Length > 0 && last.Method == "ip") || last.Serial.Length > 0 && last.Method == "serial"))
            {
                Dispatcher.UIThread.Post(() =>
                {
                    RebuildServerRows();
                    RetryAll();
                }, DispatcherPriority.Background);
            }
            RetryAllButton.IsVisible = (_reauth is null && ServerStore.Load().Count > 1)
                                        || ServerStore.Load().Any(s => !_platform.Hub.Sessions.Any(live => live.Id == s.Id));
            AddOtherButton.IsVisible = _reauth is null;
            // The saved servers' rows follow the hub, and a server coming online opens the viewer.
            ServersPanel.IsVisible = servers.Count > 1;
            // Unsubscribing first keeps each handler attached once when the control is attached to
            // the visual tree again.
            _platform.Hub.Changed -= RebuildServerRows;
            _platform.Hub.Changed += RebuildServerRows;
            _platform.Hub.Changed -= OnServersChanged;
            _platform.Hub.Changed += OnServersChanged;
            RebuildServerRows();
            // The timer is created once but restarted on every attach. It stops itself while the
            // shell is open.
            if (_rowsTimer == null)
            {
                _rowsTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                _rowsTimer.Tick += (_, _) =>
                {
                    if (_platform.ShellOpen)
                    {
                        _rowsTimer.Stop();
                        return;
                    }
                    RebuildServerRows();
                };
            }
            _rowsTimer.Start();
        };
    }

    private void RebuildServerRows()
    {
        // A hidden panel costs nothing. Returning before the shell and closing check leaves the
        // timer running.
        if (!ServersPanel.IsVisible) return;
        if (_platform.ShellOpen || _closing)
        {
            _rowsTimer?.Stop();
            return;
        }
        // A pending remove confirmation lapses once _confirmUntil has passed, which returns that
        // row to its trash icon.
        if (_confirmRemove != null && DateTime.UtcNow > _confirmUntil) _confirmRemove = null;
        var servers = _servers ??= ServerStore.Load();
        // With one saved server that is already the current entry, the list is hidden instead of
        // drawn.
        if (servers.Count < 2 && _entry != null && servers.All(s => s.Id == _entry?.Id))
        {
            ServersPanel.IsVisible = false;
            return;
        }
        // Each entry contributes id:isCurrent:isOnline:isKeyChanged:isConfirming, for example
        // "a:True:False:False:False". Busy state and language are appended, so any change to these
        // forces a full rebuild.
        var shape = string.Join(";", servers.Select(entry =>
        {
            var session = _platform.Hub.Sessions.FirstOrDefault(s => s.Id == entry.Id);
            return $"{entry.Id}:{_entry?.Id == entry.Id}:{session?.State == ServerState.Online}:{session?.State == ServerState.KeyChanged}:{_confirmRemove == entry.Id}";
        })) + $"|{IsBusy}|{Loc.Language}";
        if (shape != _rowsShape)
        {
            _rowsShape = shape;
            // Clearing these maps drops status lines and password flags from the previous rows.
            // BuildServerRow and HasPassword fill them again.
            _statusLines.Clear();
            _hasPassword.Clear();
            ServerRows.Children.Clear();
            foreach (var entry in servers) ServerRows.Children.Add(BuildServerRow(entry));
            RetryAllText.Text = ViewerText.Get("srv.retryall");
            AddOtherText.Text = ViewerText.Get("srv.add");
            AddOtherButton.IsEnabled = RetryAllButton.IsEnabled = !IsBusy;
        }
        // Runs on every call, so status text and classes stay current even when the row layout is
        // unchanged.
        foreach (var entry in servers)
        {
            if (!_statusLines.TryGetValue(entry.Id, out var line)) continue;
            var (text, level, tip) = StatusOf(entry, _platform.Hub.Sessions.FirstOrDefault(s => s.Id == entry.Id), _entry?.Id == entry.Id);
            if (line.Text != text) line.Text = text;
            // Sets only the class that matches level and removes the other two. A level outside
            // these three leaves none set.
            foreach (var cls in new[] { "online", "failed", "waiting" })
                line.Classes.Set(cls, cls == level);
            ToolTip.SetTip(line, tip);
        }
    }

    private Border BuildServerRow(ServerEntry entry)
    {
        var current = _entry?.Id == entry.Id;
        var session = _platform.Hub.Sessions.FirstOrDefault(s => s.Id == entry.Id);
        var row = new Border();
        row.Classes.Add("login-server-row");
        row.Classes.Set("current", current);
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto,Auto"), ColumnSpacing = 6 };
        var dot = new Ellipse();
        dot.Classes.Add("login-server-dot");
        dot.Fill = ServerPalette.Solid(entry.Color);
        grid.Children.Add(dot);
        var texts = new StackPanel { Spacing = 0 };
        var name = new TextBlock();
        name.Classes.Add("login-device-name");
        name.Text = Loc.Literal(entry.DisplayName);
        if (!Loc.HasPersian(entry.DisplayName)) name.Classes.Add("latin");
        texts.Children.Add(name);
        var status = new TextBlock();
        status.Classes.Add("login-server-status");
        _statusLines[entry.Id] = status;
        texts.Children.Add(status);
        Grid.SetColumn(texts, 1);
        grid.Children.Add(texts);
        // Rows for the current server or an online server get no action button. A KeyChanged
        // session shows the review label instead of use.
        if (!current && session?.State != ServerState.Online)
        {
            var use = new Button();
            use.Classes.Add("ghost");
            use.Classes.Add("login-row-action");
            use.Content = ViewerText.Get(session?.State == ServerState.KeyChanged ? "srv.review" : "srv.use");
            use.Click += (_, _) => UseServer(entry);
            Grid.SetColumn(use, 2);
            grid.Children.Add(use);
        }
        // Removal takes two clicks: the first click is expected to set _confirmRemove, so the
        // rebuilt row shows confirm text in place of the icon.
        var confirming = _confirmRemove == entry.Id;
        var remove = new Button();
        remove.Classes.Add(confirming ? "ghost" : "subtle");
        remove.Classes.Add("login-row-action");
        // While busy, only the current server's remove button is disabled.
        remove.IsEnabled = !IsBusy || !current;
        if (confirming)
        {
            remove.Content = new TextBlock { Text = ViewerText.Get("srv.remove.confirm") };
        }
        else
        {
            remove.Classes.Add("icon");
            // If the IconTrash resource is missing, or is not a Geometry, the symbol gets null
            // data.
            remove.Content = new Symbol { Data = this.TryFindResource("IconTrash", out var icon) ? icon as Geometry : null };
        }
        ToolTip.SetTip(remove, ViewerText.Get("srv.remove.tip"));
        AutomationProperties.SetName(remove, "Remove " + entry.DisplayName);
        remove.Click += (_, _) => RemoveServer(entry);
        Grid.SetColumn(remove, 3);
        grid.Children.Add(remove);
        row.Child = grid;
        return row;
    }

    private bool HasPassword(ServerEntry entry)
    {
        // The keyring is read at most once per entry between full rebuilds. Entries not marked
        // Remember are cached as false without any read.
        if (!_hasPassword.TryGetValue(entry.Id, out var has))
            _hasPassword[entry.Id] = has = entry.Remember && ServerStore.ReadPassword(entry.Id) != null;
        return has;
    }
}
