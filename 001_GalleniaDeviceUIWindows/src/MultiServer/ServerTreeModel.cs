using System.Collections.ObjectModel;
using System.Text;
using Avalonia;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Windows.MultiServer;

/// <summary>What the server tree panel shows: the rows, the rail's servers, and the counters under them.</summary>
internal sealed class ServerTreeModel : ObservableObject
{
    private bool _collapsed;
    private string _search = "";
    private string _streamsText = "", _summary = "", _footnote = "";
    private double _streamsValue;
    private bool _streamsWarning, _allOnline, _isEmpty;

    public ObservableCollection<TreeRow> Rows { get; } = [];
    public ObservableCollection<ServerRow> Servers { get; } = [];

    public bool Collapsed { get => _collapsed; set => SetProperty(ref _collapsed, value); }
    public string Search { get => _search; set => SetProperty(ref _search, value ?? ""); }
    public string StreamsText { get => _streamsText; set => SetProperty(ref _streamsText, value); }
    public double StreamsValue { get => _streamsValue; set => SetProperty(ref _streamsValue, value); }
    public bool StreamsWarning { get => _streamsWarning; set => SetProperty(ref _streamsWarning, value); }
    public string Summary { get => _summary; set => SetProperty(ref _summary, value); }
    public bool AllOnline { get => _allOnline; set => SetProperty(ref _allOnline, value); }
    public string Footnote { get => _footnote; set => SetProperty(ref _footnote, value); }
    public bool IsEmpty { get => _isEmpty; set => SetProperty(ref _isEmpty, value); }
    public bool CanAddServer => true;
}

/// <summary>One line of the tree: a server, a folder (or saved view) or a camera, and the cameras a drag of it carries.</summary>
internal abstract class TreeRow : ObservableObject
{
    private bool _selected, _dragging;

    public string ServerKey { get; init; } = "";
    public string Name { get; init; } = "";
    public int Depth { get; init; }
    public IReadOnlyList<Guid> Cameras { get; init; } = [];
    public abstract string RowKey { get; }
    public virtual string DragName => Name;
    public bool Selected { get => _selected; set => SetProperty(ref _selected, value); }
    public bool Dragging { get => _dragging; set => SetProperty(ref _dragging, value); }
    public bool IsHovered => false;
    public Thickness IndentMargin => new(Depth * 16, 0, 0, 0);
}

internal sealed class ServerRow : TreeRow
{
    public string Short { get; init; } = "";
    public int ColorIndex { get; init; }
    public ServerState State { get; init; }
    /// <summary>"local" or "cloud" while online; null otherwise.</summary>
    public string? Route { get; init; }
    public string Detail { get; init; } = "";
    public string? ActionText { get; init; }
    public bool Expanded { get; init; }

    public override string RowKey => "s:" + ServerKey;
    public bool IsOnline => State == ServerState.Online;
    public bool HasChildren => IsOnline;
    public bool IsMuted => State == ServerState.Offline;
    public bool IsWarning => State is ServerState.Connecting or ServerState.SignIn;
    public bool IsDanger => State == ServerState.KeyChanged;
    public IBrush AvatarBackground => ServerPalette.Soft(ColorIndex);
    public IBrush AvatarBrush => ServerPalette.Soft(ColorIndex);
    public IBrush AvatarBorderBrush => ServerPalette.Edge(ColorIndex);
    public IBrush AvatarForeground => ServerPalette.Solid(ColorIndex);
    public IBrush ShortNameBrush => ServerPalette.Solid(ColorIndex);
    public string? RouteKind => Route;
    public bool HasRoute => Route is not null;
    public bool IsCloud => Route == "cloud";
    public string RouteText => Loc.T(IsCloud ? "ابری" : "محلی");
    /// <summary>Whether the route text is written in Latin letters (its font follows).</summary>
    public bool RouteLabel => Loc.Language == "en";
    public string StatusText => Detail;
    public bool HasAction => ActionText is not null;
    public bool CanReconnect => State == ServerState.Offline;
    public string ToolTip => Name + " · " + Detail;
}

internal sealed class FolderRow : TreeRow
{
    public string Id { get; init; } = "";
    public int Count { get; init; }
    public bool Expanded { get; init; }
    public bool IsSavedView { get; init; }
    public bool HasChildren { get; init; } = true;

    public override string RowKey => $"f:{ServerKey}:{Id}";
    /// <summary>Saved views draw the grid icon, folders the folder icon.</summary>
    public bool IsServer => IsSavedView;
    public string Caption => ServerTreeText.Digits(Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
}

internal sealed class CameraRow : TreeRow
{
    public Guid CameraId { get; init; }
    /// <summary>One of "offline", "license", "off", "recording" and "live" (<see cref="ServerTree.CameraState(bool, Gallenia.Device.Contracts.CameraInfo, string?)"/>).</summary>
    public string State { get; init; } = "live";

    public override string RowKey => $"c:{ServerKey}:{CameraId}";
    public bool IsAvailable => State is "live" or "recording";
    public bool IsOffline => State == "offline";
    public bool IsRecording => State == "recording";
    public bool IsConnected => State == "live";
    public bool IsSwitchedOff => State == "off";
    public bool ShowCameraIcon => State is not ("offline" or "license");
    public bool ShowCameraOffIcon => State == "offline";
    public bool ShowLockIcon => State == "license";
    public bool IsLatin => !Loc.HasPersian(Name);
    public string? Caption => State switch { "license" => Loc.T("بدون مجوز"), "off" => Loc.T("خاموش"), _ => null };
    public bool HasCaption => Caption is not null;
}

internal static class ServerTreeText
{
    /// <summary>Persian digits while the language is Persian; the language's own digits otherwise.</summary>
    public static string Digits(string text)
    {
        if (Loc.Language != "fa") return Loc.Digits(text);
        var b = new StringBuilder(text.Length);
        foreach (var c in text) b.Append(c is >= '0' and <= '9' ? (char)('۰' + (c - '0')) : c);
        return b.ToString();
    }
}
