namespace Gallenia.Device.UI.ViewModels;

// A display mode offered for choice: its stored value and the label shown.
public sealed record DisplayModeChoice(string Value, string Label);
