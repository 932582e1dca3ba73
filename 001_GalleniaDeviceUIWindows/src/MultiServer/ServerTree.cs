using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Avalonia.Threading;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Windows.MultiServer;

/// <summary>Ordinary view state over the server list. Nothing here decides a routing; the only
/// network it starts is reading a server's cameras, and that only to draw them.</summary>
sealed class ServerTree
{
    readonly ServerHub _hub;
    readonly HomeViewModel _home;
    readonly Dictionary<string, Catalog> _catalogs = [];
    readonly HashSet<string> _loading = [], _open = [], _closed = [];
    readonly DispatcherTimer _tick;
    string _signature = "", _selectedKey = "";

    public ServerTreeModel Model { get; } = new();

    /// <summary>The detail-place cap across every server, shared with the host.</summary>
    public static int StreamLimit => StreamLimits.Total;
    /// <summary>
    /// Touching the hub before the refresh lets other listeners on the hub see the new limit too.
    /// </summary>
    public void SetStreamLimit(int value) { StreamLimits.Set(value); _hub.Touch(); Refresh(); }

    /// <summary>The host routes this to the right server's settings, so the passwords never reach here.</summary>
    public event Action<ServerSession>? ServerActionRequested;
    public event Action? AddServerRequested;

    public ServerTree(ServerHub hub, HomeViewModel home)
    {
        _hub = hub;
        _home = home;
        // A remembered choice wins. Otherwise the panel starts collapsed when there is at most one
        // server.
        Model.Collapsed = ViewerStore.ReadPreference("serverTreeCollapsed") is { } remembered
            ? remembered == "1"
            : hub.Sessions.Count <= 1;
        Model.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(ServerTreeModel.Search)) Rebuild();
            else if (e.PropertyName == nameof(ServerTreeModel.Collapsed))
                ViewerStore.WritePreference("serverTreeCollapsed", Model.Collapsed ? "1" : "0");
        };
        hub.Changed += () => Dispatcher.UIThread.Post(Refresh);
        home.DisplayChanged += () => Dispatcher.UIThread.Post(Rebuild);
        // Clearing the signature forces the rows to be replaced even if the joined text would come
        // out the same.
        Loc.LanguageChanged += () => Dispatcher.UIThread.Post(() => { _signature = ""; Rebuild(); });
        _tick = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Background, (_, _) =>
        {
            // An offline server shows a countdown to its next attempt, and its Detail is part of
            // the signature, so rebuilding every second keeps the count moving.
            if (_hub.Sessions.Any(s => s.State == ServerState.Offline)) Rebuild();
            LoadCatalogs();
        });
        _tick.Start();
        Refresh();
    }

    public void Refresh()
    {
        LoadCatalogs();
        Rebuild();
    }

    void LoadCatalogs()
    {
        foreach (var session in _hub.Sessions.ToArray())
        {
            // _loading keeps a second read of the same server from starting while one is in
            // flight. It is cleared in a post queued after the one that stores the catalogue, so a
            // finished read is never followed by a duplicate fetch.
            if (session.State != ServerState.Online || _loading.Contains(session.Id)) continue;
            // A catalogue is re-read once it is 60 seconds old. A server that has just come online
            // is picked up on the next tick.
            if (_catalogs.TryGetValue(session.Id, out var catalog) &&
                DateTime.UtcNow - catalog.Fetched < TimeSpan.FromSeconds(60)) continue;
            _loading.Add(session.Id);
            _ = Task.Run(async () =>
            {
                try
                {
                    IReadOnlyList<CameraInfo> cameras;
                    CameraGroup[] groups;
                    SavedLiveView[] views;
                    try
                    {
                        cameras = await session.Agent.GetCamerasAsync();
                        groups = [];
                        views = [];
                        // The folders and saved views are read separately and their absence never blocks the cameras.
                        // A trust server that predates this call refuses it, which would otherwise lose the whole
                        // catalogue to a feature the operator can live without.
                        try { groups = await session.Agent.GetCameraGroupsAsync(); } catch { }
                        try { views = await session.Agent.GetSavedLiveViewsAsync(); } catch { }
                    }
                    catch (Exception)
                    {
                        // A failed camera read leaves any earlier catalogue and its timestamp as
                        // they were. With no fresh catalogue, the next tick tries again, about
                        // once a second, until a read succeeds.
                        return;
                    }
                    Dispatcher.UIThread.Post(() =>
                    {
                        // _catalogs and _loading are only ever touched on the UI thread; the
                        // background task hands its result back through the dispatcher.
                        _catalogs[session.Id] = new Catalog(cameras.ToArray(), groups, views, DateTime.UtcNow);
                        Rebuild();
                    });
                }
                finally { Dispatcher.UIThread.Post(() => _loading.Remove(session.Id)); }
            });
        }
        // Catalogues of servers no longer in the hub are dropped, so a server added again is read
        // afresh.
        foreach (var id in _catalogs.Keys.Where(id => _hub.Sessions.All(s => s.Id != id)).ToArray())
            _catalogs.Remove(id);
    }

    public void Rebuild()
    {
        var rows = new List<TreeRow>();
        var servers = new List<ServerRow>();
        var query = Model.Search.Trim();
        bool searching = query.Length > 0;
        int results = 0;
        var servers_shown = new HashSet<string>();

        foreach (var session in _hub.Sessions)
        {
            var entry = session.Entry;
            _catalogs.TryGetValue(session.Id, out var catalog);
            // A search opens every server without touching _closed, so clearing the search
            // restores what the operator had closed.
            bool expanded = searching || !_closed.Contains(session.Id);
            var server = new ServerRow
            {
                ServerKey = session.Id, Name = entry.DisplayName, Short = entry.DisplayTag, ColorIndex = entry.Color, State = session.State,
                Route = session.State == ServerState.Online ? session.RouteKey : null,
                Detail = DetailOf(session, catalog),
                ActionText = ActionOf(session),
                Expanded = expanded && session.State == ServerState.Online,
                Depth = 0,
                Cameras = catalog?.Cameras.Select(c => c.CameraId).ToArray() ?? []
            };
            server.Selected = _selectedKey == server.RowKey;
            servers.Add(server);

            bool serverMatches = searching && Contains(entry.DisplayName, query);
            var childrenOf = new List<TreeRow>();
            if (server.Expanded && catalog is not null)
                AddChildren(childrenOf, session, catalog, searching && !serverMatches ? query : null, ref results);
            // During a search, a server whose name does not match and that has no matching child
            // is left out.
            if (searching && !serverMatches && childrenOf.Count == 0) continue;
            if (searching) servers_shown.Add(session.Id);
            rows.Add(server);
            rows.AddRange(childrenOf);
        }

        int connected = _hub.Sessions.Count(s => s.State == ServerState.Online);
        // A focused tile counts as one stream, whatever else is on the wall.
        int placed = _home.Focused is not null ? 1 :
            _home.VisibleTiles.Count(t => t.HasCamera && !t.HasIssue && !string.IsNullOrEmpty(t.LiveUri));
        var signature = string.Join("|", rows.Select(r => r switch
        {
            ServerRow s => $"{s.RowKey}:{s.State}:{s.Route}:{s.Detail}:{s.Expanded}:{s.Name}:{s.ColorIndex}",
            CameraRow c => $"{c.RowKey}:{c.State}:{c.Name}",
            FolderRow f => $"{f.RowKey}:{f.Expanded}:{f.Count}",
            _ => r.RowKey
        })) + $"#{connected}/{_hub.Sessions.Count}#{placed}#{Loc.Language}#{_selectedKey}";

        Model.StreamsText = ServerTreeText.Digits($"{placed} از {StreamLimit}");
        Model.StreamsValue = (double)placed / StreamLimit;
        // The warning starts four below the cap: with a limit of 16, it shows from 12 placed
        // streams.
        Model.StreamsWarning = placed >= StreamLimit - 4;
        Model.Summary = ServerTreeText.Digits($"{connected} از {_hub.Sessions.Count} متصل");
        Model.AllOnline = connected == _hub.Sessions.Count;
        Model.Footnote = searching ? ServerTreeText.Digits($"{results} نتیجه در {servers_shown.Count} سرور")
            : "هر سرور ابری تا ۶ جریان؛ صفحه\u200Cهای دیگر جریانی نمی\u200Cگیرند.";
        Model.IsEmpty = rows.Count == 0;
        // The Rows and Servers collections are cleared and refilled only when this signature
        // changes, so the one-second tick does not churn them when nothing drawn has changed. The
        // counters and footnote above are set before the check, so they stay current even when the
        // rows are kept.
        if (signature == _signature) return;
        _signature = signature;
        Model.Rows.Clear();
        foreach (var r in rows) Model.Rows.Add(r);
        Model.Servers.Clear();
        foreach (var s in servers) Model.Servers.Add(s);
    }

    string CameraState(ServerSession session, CameraInfo camera) =>
        CameraState(session.State == ServerState.Online,
                    camera,
                    _home.Tiles.FirstOrDefault(t => t.ServerKey == session.Id && t.DeviceCameraId == camera.CameraId)?.State);

    /// <summary>Collapses a camera's state to one of the five names the tree knows: "offline" while the server
    /// is off-line or the camera cannot be reached, "license" for an unlicensed camera, "off" for one that was
    /// switched off, "recording", and "live" for everything else. The tile's live state wins over the
    /// catalogue's when it has one.</summary>
    internal static string CameraState(bool serverOnline, CameraInfo camera, string? liveState)
    {
        if (!serverOnline) return "offline";
        if (!camera.Licensed) return "license";
        if (!camera.Active) return "off";
        // The order matters: server offline beats unlicensed, which beats switched off. Only then
        // is the tile's non-empty live state, or else the catalogue's, mapped.
        return (liveState is { Length: > 0 } live ? live : camera.State) switch
        {
            "unreachable" or "auth-failed" or "offline" or "no-stream" or "auth-required" or "credentials-rejected"
                => "offline",
            "disabled-license" => "license",
            "recording" => "recording",
            _ => "live"
        };
    }

    void AddChildren(List<TreeRow> rows, ServerSession session, Catalog catalog, string? query, ref int results)
    {
        string key = session.Id;
        // A filter pays no attention to which folder a camera sits in: a camera filed in a closed folder stays reachable.
        var cameras = catalog.Cameras.OrderBy(c => c.Channel).ToArray();
        bool Matches(CameraInfo c) => query is null || Contains(c.Name, query) || Contains($"{c.Channel}", query);
        int count = 0;
        var groups = catalog.Groups;
        var known = groups.Select(g => g.Id).ToHashSet();

        // A camera kept under a group that has since been removed surfaces at the top level rather than vanishing.
        IEnumerable<CameraInfo> CamerasIn(Guid? group) =>
            cameras.Where(c => group is null ? c.GroupId is null || !known.Contains(c.GroupId.Value) : c.GroupId == group);
        // This takes the whole subtree, so a folder's Count and drag payload include cameras in
        // nested folders.
        IEnumerable<CameraInfo> Below(Guid group) => CamerasIn(group).Concat(
            groups.Where(g => g.ParentId == group).SelectMany(g => Below(g.Id)));

        void AddCamera(CameraInfo camera, int depth)
        {
            if (!Matches(camera)) return;
            var row = new CameraRow
            {
                ServerKey = key, Depth = depth, CameraId = camera.CameraId,
                Name = camera.Name.Length > 0 ? camera.Name : ServerTreeText.Digits($"کانال {camera.Channel}"),
                State = CameraState(session, camera),
                Cameras = [camera.CameraId]
            };
            row.Selected = _selectedKey == row.RowKey;
            rows.Add(row);
            count++;
        }

        void AddFolders(Guid? parent, int depth)
        {
            foreach (var group in groups
                .Where(g => g.ParentId == parent)
                .OrderBy(g => g.Order).ThenBy(g => g.Name, StringComparer.CurrentCulture))
            {
                // An empty branch earns no row: a trust server may offer folders this client does not use, and an
                // empty one expands to air and reads as a dead control.
                var filed = Below(group.Id).ToArray();
                if (filed.Length == 0) continue;
                string k = $"f:{key}:{group.Id}";
                // A filter forces every folder open so that matches below closed folders are
                // reached.
                bool expanded = query is not null || _open.Contains(k);
                // A branch loses its rows when the filter rejects them below it, so the heading is added first and can be
                // taken back out again instead of being guessed at beforehand.
                int at = rows.Count;
                var folder = new FolderRow
                {
                    ServerKey = key, Id = group.Id.ToString(), Name = group.Name, Count = filed.Length,
                    Depth = depth, Expanded = expanded,
                    Cameras = filed.Select(c => c.CameraId).ToArray()
                };
                folder.Selected = _selectedKey == folder.RowKey;
                rows.Add(folder);
                int before = count;
                if (expanded)
                {
                    AddFolders(group.Id, depth + 1);
                    foreach (var camera in CamerasIn(group.Id)) AddCamera(camera, depth + 1);
                }
                // The heading and everything added under it are removed when the filter matched
                // nothing beneath it. Without a filter, a closed folder keeps its heading even
                // though nothing was added below it.
                if (query is not null && count == before) rows.RemoveRange(at, rows.Count - at);
            }
        }

        // At each level, folders come first, then the cameras filed directly there.
        AddFolders(null, 1);
        foreach (var camera in CamerasIn(null)) AddCamera(camera, 1);
        // نماهای ذخیره‌شده sit below the cameras. With a filter the headings drop away with the rest of the
        // cameras, so the list reads as a search instead of hanging a stream source off the top of it.
        if (query is null && catalog.Views.Length > 0)
        {
            string viewsKey = $"f:{key}:views";
            bool expanded = _open.Contains(viewsKey);
            // Dragging the views heading carries every camera used by any saved view, each only
            // once.
            var ids = catalog.Views.SelectMany(v => v.CameraIds).Distinct().ToArray();
            rows.Add(new FolderRow { ServerKey = key, Id = "views", Name = "نماهای ذخیره\u200Cشده", Count = catalog.Views.Length,
                Depth = 1, Expanded = expanded, IsSavedView = true, Cameras = ids });
            if (expanded)
                foreach (var view in catalog.Views)
                    rows.Add(new FolderRow { ServerKey = key, Id = "view:" + view.Id, Name = view.Name,
                        Count = view.CameraIds.Length, Depth = 2, Expanded = false, IsSavedView = true,
                        HasChildren = false, Cameras = view.CameraIds });
        }
        // Only cameras count as results; folder and view rows do not.
        results += count;
    }

    static bool Contains(string text, string query) =>
        Normalize(text).Contains(Normalize(query), StringComparison.CurrentCultureIgnoreCase);

    /// <summary>
    /// Both the text and the query pass through this. Persian and Arabic-Indic digits become ASCII,
    /// the zero-width non-joiner becomes a space, and Arabic yeh and kaf take their Persian forms,
    /// so "۱۲" finds "12" whichever keyboard was used.
    /// </summary>
    static string Normalize(string text)
    {
        var sb = new StringBuilder(text.Length);
        foreach (var ch in text)
            sb.Append(ch switch
            {
                >= '۰' and <= '۹' => (char)('0' + (ch - '۰')),
                >= '٠' and <= '٩' => (char)('0' + (ch - '٠')),
                '\u200C' => ' ',
                'ي' or 'ى' => 'ی',
                'ك' => 'ک',
                _ => ch
            });
        return sb.ToString();
    }

    static string DetailOf(ServerSession session, object? catalog) => session.State switch
    {
        ServerState.Online => catalog is Catalog c ? ServerTreeText.Digits($"{c.Cameras.Length} دوربین") : "در حال دریافت فهرست…",
        ServerState.Connecting => "در حال اتصال…",
        ServerState.Offline => session.NextAttempt is { } at && at > DateTimeOffset.Now
            ? ServerTreeText.Digits($"قطع، تلاش دوباره تا {Math.Max(1, (int)Math.Ceiling((at - DateTimeOffset.Now).TotalSeconds))} ثانیه")
            : "قطع، در حال تلاش دوباره…",
        ServerState.SignIn => session.Detail == "err.password" && session.Entry.Remember
            ? "رمز پذیرفته نشد"
            : "نیاز به ورود",
        ServerState.KeyChanged => "کلید دستگاه عوض شده",
        _ => ""
    };

    static string? ActionOf(ServerSession session) => session.State switch
    {
        ServerState.SignIn => "ورود",
        ServerState.KeyChanged => "بررسی",
        _ => null
    };

    public void Toggle(TreeRow row)
    {
        switch (row)
        {
            case ServerRow s when s.HasChildren:
                // Servers are tracked by what was closed, since they default to open. Folders are
                // tracked by what was opened, since they default to closed.
                if (!_closed.Remove(s.ServerKey)) _closed.Add(s.ServerKey);
                break;
            case FolderRow f when f.HasChildren:
                if (!_open.Remove(f.RowKey)) _open.Add(f.RowKey);
                break;
            default:
                return;
        }
        Rebuild();
    }

    public void Select(TreeRow row)
    {
        _selectedKey = row.RowKey;
        // Flags are updated in place without a rebuild. Because _selectedKey is part of the
        // signature, the next rebuild carries the selection too.
        foreach (var other in Model.Rows) other.Selected = ReferenceEquals(other, row);
    }

    public void Place(TreeRow row)
    {
        if (row is CameraRow camera)
        {
            // Only a camera row that reports IsAvailable or IsOffline is placed.
            if (!camera.IsAvailable && !camera.IsOffline) return;
            _home.PlaceCamera(camera.ServerKey, camera.CameraId);
        }
        else if (row.Cameras.Count > 0)
            _home.PlaceCameras(row.Cameras.Select(id => (row.ServerKey, id)).ToArray());
        // The rebuild refreshes the placed-stream count after the wall changes.
        Rebuild();
    }

    public void ServerAction(ServerRow row)
    {
        var session = _hub.Sessions.FirstOrDefault(s => s.Id == row.ServerKey);
        if (session is not null) ServerActionRequested?.Invoke(session);
    }

    public void Reconnect(ServerRow row)
    {
        var session = SessionOf(row);
        if (session is null) return;
        // An online server gets a full reconnect, which is not awaited here; any other state just
        // skips the wait before the next attempt.
        if (session.State == ServerState.Online) _ = session.ReconnectAsync();
        else session.RetryNow();
    }

    ServerSession? SessionOf(ServerRow row) =>
        _hub.Sessions.FirstOrDefault(s => s.Id == row.ServerKey);

    public string? NameOf(ServerRow row) => SessionOf(row)?.Entry.Name;

    /// <summary>The device's own name, as the server advertised it -- the fallback the rename box
    /// suggests when the operator has typed nothing, so the name a server came to this computer under is
    /// never mistaken for one somebody chose.
    /// <para>The address stands in only for a server saved before the name was stored, so its box still has
    /// something to show.</para></summary>
    public string? DeviceNameOf(ServerRow row)
    {
        var session = SessionOf(row);
        if (session is null) return null;
        // The fallback order is device name, then address, then serial.
        return session.Entry.DeviceName.Length > 0 ? session.Entry.DeviceName
            : session.Entry.Address.Length > 0 ? session.Entry.Address
            : session.Entry.Serial;
    }

    public void Rename(ServerRow row, string name)
    {
        var session = SessionOf(row);
        if (session is null) return;
        // A null name counts as empty. The name is trimmed and cut to 40 characters, and an empty
        // result is still stored.
        var value = (name ?? "").Trim();
        if (value.Length > 40) value = value[..40];
        // An unchanged name is neither saved nor passed on.
        if (value == session.Entry.Name) return;
        session.Entry.Name = value;
        // The entry is saved before the session is told of the new name.
        ServerStore.Update(session.Entry);
        session.Rename(session.Entry);
    }

    public void SignInAs(ServerRow row)
    {
        var session = SessionOf(row);
        // The host raises the same dialog as the gear: it is what retries the connection once the password is
        // given, and it surfaces the trust key for approval when that is what this server is waiting on.
        if (session is not null) ServerActionRequested?.Invoke(session);
    }

    // Removal is offered whenever it would not leave the program with no server at all, which is every state.
    public bool CanRemove => _hub.Sessions.Count > 1;
    public event Action<ServerSession>? RemoveRequested;

    public void Remove(ServerRow row)
    {
        // The last remaining server cannot be removed.
        if (!CanRemove) return;
        var session = SessionOf(row);
        if (session is not null) RemoveRequested?.Invoke(session);
    }

    public void AddServer() => AddServerRequested?.Invoke();

    /// <summary>The cameras a drag out of a row carries: the row's name, then one server|camera line per camera.</summary>
    public static string Payload(TreeRow row) =>
        row.DragName + "\n" + string.Join("\n", row.Cameras.Select(id => $"{row.ServerKey}|{id}"));

    /// <summary>One server's listing with its folders and saved views, together with when it was read.</summary>
    sealed record Catalog(CameraInfo[] Cameras, CameraGroup[] Groups, SavedLiveView[] Views, DateTime Fetched);
}
