using System.Text.Json.Nodes;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Walls;

/// <summary>What a display shows: the layout preset or the wall's own grid size (with an optional
/// big tile), a saved view, slot overrides and hidden cameras, the aspect, the tour and the page.</summary>
public sealed class WallBoard
{
    public int Layout { get; set; }
    public int Columns { get; set; }
    public int Rows { get; set; }
    public int Big { get; set; }
    public SavedLiveView? Named { get; set; }
    public Dictionary<int, Guid> Slots { get; set; } = [];
    public HashSet<Guid> Hidden { get; set; } = [];
    public bool OriginalAspect { get; set; }
    public bool Tour { get; set; }
    public int IntervalSeconds { get; set; } = 10;
    public int Page { get; set; }

    public WallBoard Clone() => new()
    {
        Layout = Layout, Columns = Columns, Rows = Rows, Big = Big, Named = Named,
        Slots = new Dictionary<int, Guid>(Slots), Hidden = [.. Hidden],
        OriginalAspect = OriginalAspect, Tour = Tour, IntervalSeconds = IntervalSeconds, Page = Page,
    };

    /// <summary>Everything but the page, so a wall that only turned a page keeps its signature.</summary>
    public string Signature()
    {
        var json = (JsonObject)ToJson(asObject: true);
        json.Remove("page");
        return json.ToJsonString();
    }

    /// <summary>The board as a JSON object, or as that object's text when <paramref name="asObject"/> is false.</summary>
    public JsonNode ToJson(bool asObject)
    {
        var json = new JsonObject
        {
            ["layout"] = Layout,
            ["columns"] = Columns,
            ["rows"] = Rows,
            ["big"] = Big,
            ["named"] = Named is { } named
                ? new JsonObject
                {
                    ["id"] = named.Id.ToString(),
                    ["name"] = named.Name,
                    ["cameraIds"] = new JsonArray([.. named.CameraIds.Select(id => (JsonNode?)JsonValue.Create(id.ToString()))]),
                    ["tilesPerPage"] = named.TilesPerPage,
                    ["intervalSeconds"] = named.IntervalSeconds,
                }
                : null,
            ["slots"] = new JsonObject(Slots.OrderBy(slot => slot.Key).Select(slot =>
                KeyValuePair.Create(slot.Key.ToString(System.Globalization.CultureInfo.InvariantCulture), (JsonNode?)JsonValue.Create(slot.Value.ToString())))),
            ["hidden"] = new JsonArray([.. Hidden.Order().Select(id => (JsonNode?)JsonValue.Create(id.ToString()))]),
            ["originalAspect"] = OriginalAspect,
            ["tour"] = Tour,
            ["intervalSeconds"] = IntervalSeconds,
            ["page"] = Page,
        };
        return asObject ? json : JsonValue.Create(json.ToJsonString());
    }

    /// <summary>Reads either form of <see cref="ToJson"/>; anything unreadable gives an empty board.</summary>
    public static WallBoard FromJson(JsonNode? node)
    {
        try
        {
            if (node is JsonValue value && value.TryGetValue<string>(out var text)) node = JsonNode.Parse(text);
            if (node is not JsonObject json) return new WallBoard();
            int Int(string name, int fallback = 0) => json[name]?.GetValue<int>() ?? fallback;
            SavedLiveView? named = null;
            if (json["named"] is JsonObject n && Guid.TryParse(n["id"]?.GetValue<string>(), out var id))
                named = new SavedLiveView(id, n["name"]?.GetValue<string>() ?? "",
                    [.. (n["cameraIds"] as JsonArray ?? []).Select(item => Guid.TryParse(item?.GetValue<string>(), out var camera) ? camera : Guid.Empty)
                        .Where(camera => camera != Guid.Empty)],
                    n["tilesPerPage"]?.GetValue<int>() ?? 16, n["intervalSeconds"]?.GetValue<int>() ?? 10);
            var board = new WallBoard
            {
                Layout = Int("layout"), Columns = Int("columns"), Rows = Int("rows"), Big = Int("big"),
                Named = named,
                OriginalAspect = json["originalAspect"]?.GetValue<bool>() ?? false,
                Tour = json["tour"]?.GetValue<bool>() ?? false,
                IntervalSeconds = Int("intervalSeconds", 10),
                Page = Int("page"),
            };
            if (json["slots"] is JsonObject slots)
                foreach (var (key, item) in slots)
                    if (int.TryParse(key, out var index) && Guid.TryParse(item?.GetValue<string>(), out var camera))
                        board.Slots[index] = camera;
            if (json["hidden"] is JsonArray hidden)
                foreach (var item in hidden)
                    if (Guid.TryParse(item?.GetValue<string>(), out var camera)) board.Hidden.Add(camera);
            return board;
        }
        catch (Exception)
        {
            return new WallBoard();
        }
    }
}

/// <summary>The boards of this machine's walls, kept per port in the UI's settings folder.</summary>
public static class WallStore
{
    private static readonly object Gate = new();
    private static Dictionary<string, WallBoard>? _boards;
    private static string FilePath => Path.Combine(Gallenia.Device.UI.Services.UiSettings.DirectoryPath, "wall-boards.json");

    private static Dictionary<string, WallBoard> Boards()
    {
        if (_boards is not null) return _boards;
        _boards = new Dictionary<string, WallBoard>(StringComparer.Ordinal);
        try
        {
            if (File.Exists(FilePath) && JsonNode.Parse(File.ReadAllText(FilePath)) is JsonObject all)
                foreach (var (port, node) in all) _boards[port] = WallBoard.FromJson(node);
        }
        catch (Exception)
        {
        }
        return _boards;
    }

    /// <summary>A copy of the port's board; an empty board when none is stored.</summary>
    public static WallBoard Get(string port)
    {
        lock (Gate) return (Boards().TryGetValue(port, out var board) ? board : new WallBoard()).Clone();
    }

    public static void Set(string port, WallBoard board)
    {
        lock (Gate)
        {
            Boards()[port] = board.Clone();
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
                File.WriteAllText(FilePath, new JsonObject(Boards().Select(item =>
                    KeyValuePair.Create(item.Key, (JsonNode?)item.Value.ToJson(asObject: true)))).ToJsonString());
            }
            catch (Exception)
            {
            }
        }
    }
}

/// <summary>What a connected display is used for.</summary>
public enum DisplayRole
{
    Auto,
    Main,
    Wall,
    Off
}

/// <summary>A display a wall draws on without the graphics helper: a BGRA buffer to fill and present.</summary>
public interface IWallSurface : IDisposable
{
    int Width { get; }
    int Height { get; }
    int RefreshHz { get; }

    /// <summary>The buffer to draw the next frame into, its row stride and the buffer's index.</summary>
    IntPtr Acquire(out int stride, out int index);

    /// <summary>Shows the buffer last acquired; false when the display refused it.</summary>
    bool Present();
}

/// <summary>A scaled-down live copy of a wall for the main screen.</summary>
public interface IWallPreview
{
    Avalonia.Media.Imaging.Bitmap? Picture { get; }

    /// <summary>A picture arrived within the last moments.</summary>
    bool Fresh { get; }

    event Action? Changed;

    /// <summary>Where a camera sits in the picture, in picture pixels.</summary>
    bool TryFind(Guid camera, out Avalonia.Rect source);
}
