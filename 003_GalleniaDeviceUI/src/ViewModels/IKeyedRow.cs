namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// A row with a fixed key, so a live list can be re-ordered and updated in place (BandwidthMonitorViewModel.SyncRows).
/// </summary>
public interface IKeyedRow
{
    string Key { get; }
}
