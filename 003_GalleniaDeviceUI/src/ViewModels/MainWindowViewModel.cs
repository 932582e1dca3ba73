/*
 * View models for the device screens: recipient picker rows, a rule-by-camera alert matrix, and
 * weekly alert schedule rows. Matrix cells and rows subscribe to PropertyChanged on the
 * AlertCameraChip and AlertRuleRow objects they are built from. They re-raise those changes under
 * their own property names, so bindings on Selected, Enabled and AllSelected refresh without
 * polling. AlertScheduleRow converts between AlertWindow minute ranges and HH:mm text in Persian
 * digits, and accepts either Persian or Arabic-Indic digits on input.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed record MotionSensitivityChoice(string Value, string Label)
{
    /// <summary>The agent's default sensitivity.</summary>
    public static MotionSensitivityChoice Standard { get; } = new("medium", "متوسط");

    /// <summary>The agent's sensitivities, low to high.</summary>
    public static IReadOnlyList<MotionSensitivityChoice> All { get; } = [new("low", "کم"), Standard, new("high", "زیاد")];
}

public sealed partial class MelbeliaRecipientRow(
    WorkspaceViewModel owner,
    string chatId,
    string name,
    bool selected) : ObservableObject
{
    private readonly WorkspaceViewModel _owner = owner;

    public string ChatId { get; } = chatId;
    public string DisplayId => Bidi.Ltr(ChatId);
    public bool Placeholder { get; set; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Initial))]
    private string _name = name;

    [ObservableProperty]
    private bool _selected = selected;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasAvatar))]
    private Avalonia.Media.Imaging.Bitmap? _avatar;

    // The letter fills the circle until an actual picture has been fetched, after
    // which the picture takes over entirely rather than being layered over the letter.
    public bool HasAvatar => Avatar is not null;

    /// <summary>
    /// A placeholder row or an empty name shows "؟" whatever the name holds. Otherwise the first
    /// UTF-16 char of the name is used.
    /// </summary>
    public string Initial => !Placeholder && Name.Length > 0 ? Name[..1] : "؟";

    /// <summary>
    /// Every tick or untick is reported back to the owning WorkspaceViewModel.
    /// </summary>
    partial void OnSelectedChanged(bool value) => _owner.NotifyRecipients();
}

public sealed partial class ExportMelbeliaRecipientRow(string chatId, string name, bool selected) : ObservableObject
{
    public string ChatId { get; } = chatId;
    public string Name { get; } = name;
    public string DisplayId => Bidi.Ltr(ChatId);

    [ObservableProperty]
    private bool _selected = selected;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasAvatar))]
    private Avalonia.Media.Imaging.Bitmap? _avatar;

    public bool HasAvatar => Avatar is not null;

    // The letter is used until (and unless) a face is fetched and replaces it.
    public string Initial => Name.Length > 0 ? Name[..1] : "؟";
}

public sealed partial class AlertCameraChip(int channel, string name, bool selected) : ObservableObject
{
    public int Channel { get; } = channel;
    /// <summary>
    /// Shows the channel in Persian digits, then a Persian comma and the camera name.
    /// </summary>
    public string Label => PersianDisplay.Digits(Channel.ToString()) + "، " + name;
    [ObservableProperty] private bool _selected = selected;
}
public sealed class AlertMatrixCell : ObservableObject, ITickCell
{
    public AlertMatrixCell(AlertRuleRow rule, AlertCameraChip chip)
    {
        Rule = rule;
        Chip = chip;
        // These handlers keep the cell reachable from the chip and the rule, so the cell lives as
        // long as both of them.
        chip.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(AlertCameraChip.Selected)) OnPropertyChanged(nameof(ITickCell.Selected));
        };
        Rule.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(AlertRuleRow.Licensed)) OnPropertyChanged(nameof(ITickCell.Enabled));
        };
    }
    public AlertRuleRow Rule { get; }
    public AlertCameraChip Chip { get; }
    public string Label => Rule.Name + "، " + Chip.Label;
    public bool Selected
    {
        get => Chip.Selected;
        set => Chip.Selected = value;
    }
    public bool Enabled => Rule.Licensed;
}

public sealed record AlertMatrixFilter(
    string Key,
    string Label,
    AlertRuleRow? Rule)
{
    /// <summary>
    /// "any" keeps rows with at least one selected chip, and "none" keeps rows with none, including
    /// rows without cells. Any other key matches every row when Rule is null. Otherwise a row
    /// matches only if a selected cell holds an equal rule.
    /// </summary>
    public bool Matches(AlertMatrixRow row) => Key switch
    {
        "any" => row.Cells.Any(c => c.Chip.Selected),
        "none" => row.Cells.All(c => !c.Chip.Selected),
        _ => Rule is null || row.Cells.Any(c => c.Rule == Rule && c.Chip.Selected),
    };
}

public sealed partial class AlertMatrixRow : ObservableObject
{
    private readonly string _search;

    public AlertMatrixRow(int index, int channel, string name, IReadOnlyList<AlertMatrixCell> cells)
        : this(index, channel, name, "", cells) { }

    public AlertMatrixRow(
        int index, int channel, string name, string host,
        IReadOnlyList<AlertMatrixCell> cells)
    {
        // The index is formatted invariantly before conversion, so it never carries culture group
        // separators.
        Index = PersianDisplay.Digits(index.ToString(System.Globalization.CultureInfo.InvariantCulture));
        Channel = channel;
        Name = name;
        Host = host ?? "";
        Cells = cells;
        _search = AlertScheduleRow.Latin(
            name + " " + Host + " " + channel.ToString(
                System.Globalization.CultureInfo.InvariantCulture)).ToLowerInvariant();
        foreach (var cell in cells)
        {
            cell.Chip.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(AlertCameraChip.Selected))
                    OnPropertyChanged(nameof(AllSelected));
            };
            cell.Rule.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(AlertRuleRow.Licensed))
                    OnPropertyChanged(nameof(AllSelected));
            };
        }
    }

    public bool HasSnapshot => Snapshot is not null;

    public string HostText =>
        Host.Length > 0 ? Bidi.Ltr(Host) : "—";

    public string ChannelText =>
        "کانال " + PersianDisplay.Digits(Channel.ToString(
            System.Globalization.CultureInfo.InvariantCulture));

    /// <summary>
    /// The query is expected to be Latin-digit already, and only its case is folded here. The match
    /// is an ordinal substring test, and an empty query matches everything.
    /// </summary>
    public bool Matches(string latinQuery) =>
        latinQuery.Length == 0 ||
        _search.Contains(latinQuery.ToLowerInvariant(), StringComparison.Ordinal);

    public IReadOnlyList<AlertMatrixCell> Cells { get; }
    /// <summary>
    /// Cells is handed out unchanged when it already implements IList, as arrays and lists do.
    /// Otherwise it is copied on every read.
    /// </summary>
    public System.Collections.IList CellItems => Cells as System.Collections.IList
        ?? Cells.ToArray();
    /// <summary>
    /// The tri-state considers licensed cells only. It is false when there are none or none are
    /// selected, true when all are selected, and null when mixed. For example, 3 licensed cells
    /// with 2 selected give null.
    /// </summary>
    public bool? AllSelected
    {
        get
        {
            var visible = Cells.Where(c => c.Rule.Licensed).ToArray();
            if (visible.Length == 0) return false;
            if (visible.All(c => !c.Chip.Selected)) return false;
            if (visible.All(c => c.Chip.Selected)) return true;
            return null;
        }
        set
        {
            // Both null and false clear every licensed chip. Unlicensed chips keep their state.
            foreach (var cell in Cells.Where(c => c.Rule.Licensed))
                cell.Chip.Selected = value == true;
        }
    }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasSnapshot))]
    private global::Avalonia.Media.Imaging.Bitmap? _snapshot;

    internal bool SnapshotRequested { get; set; }

    public string Index { get; }
    public int Channel { get; }
    public string Name { get; }
    public string Host { get; }
}

public sealed partial class AlertScheduleRow(int day, bool enabled, string start, string end) : ObservableObject
{
    public int Day { get; } = day;
    /// <summary>
    /// Day indexes this array, where 0 is Sunday and 6 is Saturday. A Day outside 0–6 throws.
    /// </summary>
    public string Name => new[]
    {
        "یکشنبه", "دوشنبه", "سه\u200Cشنبه", "چهارشنبه", "پنجشنبه", "جمعه", "شنبه",
    }[Day];

    [ObservableProperty] private bool _enabled = enabled;
    [ObservableProperty] private string _start = start;
    [ObservableProperty] private string _end = end;

    /// <summary>
    /// Maps Persian (U+06F0–06F9) and Arabic-Indic (U+0660–0669) digits to ASCII and leaves other
    /// chars as they are, so "۲۲:۰۰" becomes "22:00".
    /// </summary>
    public static string Latin(string value) => string.Concat(value.Select(
        c => c is >= '۰' and <= '۹'
            ? (char)('0' + c - '۰')
            : c is >= '٠' and <= '٩'
                ? (char)('0' + c - '٠')
                : c));
    /// <summary>
    /// The bounds are inclusive. Parse failure and out-of-range values raise the same
    /// InvalidOperationException, so callers can show one message.
    /// </summary>
    public static int Number(string value, int min, int max)
    {
        if (!int.TryParse(Latin(value), out var n) || n < min || n > max)
            throw new InvalidOperationException("مقدار عددی خارج از بازهٔ مجاز است.");
        return n;
    }
    /// <summary>
    /// Needs exactly one colon. For example, "۲۲:۳۰" gives 22*60+30 = 1350, and "24:00" or "22:60"
    /// throws.
    /// </summary>
    public static int Minute(string text)
    {
        var parts = Latin(text).Split(':');
        if (parts.Length != 2)
            throw new InvalidOperationException("ساعت را مانند ۲۲:۰۰ وارد کنید.");
        return Number(parts[0], 0, 23) * 60 + Number(parts[1], 0, 59);
    }
    /// <summary>
    /// Only equal start and end times are rejected. A start later than the end, as in the default
    /// 22:00–06:00 (1320 and 360), passes through unchanged.
    /// </summary>
    public Gallenia.Device.Contracts.AlertWindow Build()
    {
        var s = Minute(Start);
        var e = Minute(End);
        if (s == e)
            throw new InvalidOperationException("ساعت آغاز و پایان یکسان است.");
        return new Gallenia.Device.Contracts.AlertWindow(Day, s, e);
    }
    /// <summary>
    /// Yields days Saturday first, then Sunday to Friday. Each window on a day becomes an enabled
    /// row, so a day can have several rows. A day without windows gets one disabled row preset to
    /// 22:00–06:00. Windows whose Day is outside 0–6 produce no row.
    /// </summary>
    public static IEnumerable<AlertScheduleRow> Rows(
        Gallenia.Device.Contracts.AlertWindow[] windows)
    {
        foreach (var day in new[] { 6, 0, 1, 2, 3, 4, 5 })
        {
            foreach (var w in windows.Where(w => w.Day == day).ToArray())
                yield return new(
                    day,
                    true,
                    PersianDisplay.Digits($"{w.StartMinute / 60:00}:{w.StartMinute % 60:00}"),
                    PersianDisplay.Digits($"{w.EndMinute / 60:00}:{w.EndMinute % 60:00}"));
            if (windows.All(w => w.Day != day))
                yield return new(day, false, PersianDisplay.Digits("22:00"),
                    PersianDisplay.Digits("06:00"));
        }
    }
}
