using CommunityToolkit.Mvvm.ComponentModel;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// One switch / chip in a multi-select. A <c>Locked</c> chip stays visible but disabled.
/// </summary>
public sealed partial class AlarmChoice : ObservableObject
{
    public AlarmChoice(string key, string label, bool selected, bool enabled = true, string? lockLabel = null)
    {
        Key = key;
        Label = label;
        Enabled = enabled;
        LockLabel = lockLabel;
        // Seeding the field skips OnSelectedChanged, so Changed is not raised for the initial
        // state.
        _selected = selected;
    }

    public string Key { get; }
    public string Label { get; }
    /// <summary>Whether this chip can be on at all right now.</summary>
    public bool Enabled { get; }
    public string? LockLabel { get; }
    /// <summary>Rendered dim with a read-only lock chip.</summary>
    public bool Locked => !Enabled;

    [ObservableProperty] private bool _selected;

    /// <summary>Raised after this chip is flipped.</summary>
    public event Action? Changed;

    /// <summary>
    /// Carries no value; handlers read Selected. Raised only when the value actually changes.
    /// </summary>
    partial void OnSelectedChanged(bool value) => Changed?.Invoke();
}

/// <summary>A grouped set of trigger chips.</summary>
public sealed record AlarmTriggerGroup(string Title, IReadOnlyList<AlarmChoice> Choices);
