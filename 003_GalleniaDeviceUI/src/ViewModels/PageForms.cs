using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Views.SystemSettings;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>One streaming service, with its brand and a note under it.</summary>
public sealed record StreamServiceOption(
    StreamServiceInfo Info, bool Selected, StreamBrand Brand, string Note)
{
    /// <summary>The name, in the UI language.</summary>
    public string Name { get { return Loc.T(Info.Name); } }
}

/// <summary>A server of a service: its address and its name.</summary>
public sealed record StreamServerOption(string Url, string Name);

/// <summary>A stream preset, whether it can be chosen and whether it is chosen.</summary>
public sealed record StreamPresetOption(StreamPreset Preset, bool Enabled, bool Selected)
{
    /// <summary>The preset's name, in the UI language.</summary>
    public string Name { get => Loc.T(Preset.Name); }
    /// <summary>The preset's description, in the UI language.</summary>
    public string Description { get => Loc.T(Preset.Description); }
}

/// <summary>An encoder that can be chosen, with its name and description.</summary>
public sealed record StreamEncoderOption(string Id, string Name, string Description, bool Selected);

/// <summary>One past or running stream, as the history list shows it.</summary>
public sealed record StreamHistoryRow
{
    public StreamHistoryRow(StreamHistoryEntry Entry)
    {
        this.Entry = Entry;
        Brand = StreamBrands.For(Entry.Service);
        Name = Loc.Literal(Entry.TargetName);
        // A service id with no known service is shown as the raw id, passed through Loc.T.
        Service = Loc.T(StreamServices.Find(Entry.Service)?.Name ?? Entry.Service);
        When = PersianDisplay.Date(Entry.StartedAt, true, false);
        Duration = Span(Entry.LiveSeconds);
        Volume = LiveStreamingViewModel.Volume(Entry.Bytes);
        // Camera names are joined with the Arabic comma.
        Cameras = Loc.Literal(PersianDisplay.Digits(string.Join("، ", Entry.Cameras)));
        Encoder = LiveStreamingViewModel.EncoderName(Entry.Encoder);
        // A stream with no end time counts as running, whatever its end reason. An unknown or null
        // end reason gets the general ended text.
        Outcome = Loc.T(Entry.EndedAt is null ? "اکنون در حال پخش"
            : Entry.EndReason switch
            {
                "stopped" => "متوقف شد",
                "agent-stop" => "با خاموشی سرویس متوقف شد",
                "interrupted" => "ناگهان قطع شد",
                "deleted" => "مقصد حذف شد",
                _ => "پایان یافت",
            });
        // This is empty for zero or fewer reconnects, the same test HasRestarts uses. The
        // invariant culture keeps the count in ASCII digits before Digits converts them.
        Restarts = Entry.Restarts > 0 ? PersianDisplay.Digits(Entry.Restarts.ToString(System.Globalization.CultureInfo.InvariantCulture)) + " " + Loc.T("بار اتصال دوباره") : "";
    }

    public StreamHistoryEntry Entry { get; init; } = null!;
    public StreamBrand Brand { get; }
    public string Name { get; }
    public string Service { get; }
    /// <summary>The start date, in the UI language's calendar and digits.</summary>
    public string When { get; }
    public string Duration { get; }
    /// <summary>How much was carried.</summary>
    public string Volume { get; }
    public string Cameras { get; }
    /// <summary>The encoder the stream ran with.</summary>
    public string Encoder { get; }
    /// <summary>The stream is still running.</summary>
    public bool Running => Entry.EndedAt is null;
    /// <summary>How the stream ended, in the UI language.</summary>
    public string Outcome { get; }
    /// <summary>The reconnects during the stream, empty where there are none.</summary>
    public string Restarts { get; }
    /// <summary>There are any reconnects to say.</summary>
    public bool HasRestarts => Entry.Restarts > 0;

    /// <summary>
    /// Negative seconds show as zero. Hours come from TotalHours and so do not wrap at a day: 3725
    /// s gives "1:02:05", 90000 s gives "25:00:00", and 125 s gives "02:05" with no hour part.
    /// </summary>
    static string Span(long Seconds)
    {
        var t = TimeSpan.FromSeconds(Math.Max(0, Seconds));
        return PersianDisplay.Digits(t.TotalHours >= 1 ? $"{(int)t.TotalHours}:{t.Minutes:00}:{t.Seconds:00}" : $"{t.Minutes:00}:{t.Seconds:00}");
    }

    public void Deconstruct(out StreamHistoryEntry Entry)
    {
        Entry = this.Entry;
    }
}
