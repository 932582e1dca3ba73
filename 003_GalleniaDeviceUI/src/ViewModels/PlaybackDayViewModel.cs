namespace Gallenia.Device.UI.ViewModels;

/// <summary>A recorded day in the playback day list, with its label in the active calendar.</summary>
public sealed record PlaybackDayViewModel(DateOnly Date, string Label)
{
    public override string ToString() => Label;
}
