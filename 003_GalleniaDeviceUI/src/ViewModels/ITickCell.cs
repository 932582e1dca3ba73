namespace Gallenia.Device.UI.ViewModels;

/// <summary>One tick box of a TickStrip: its state, whether it may change, and its spoken name.</summary>
public interface ITickCell
{
    bool Selected { get; set; }
    bool Enabled { get; }
    string Label { get; }
}
