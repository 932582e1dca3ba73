using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>One line of the selected item's details: label, value, and whether the value is Latin text.</summary>
public sealed record DetailFact(string Label, string Value, bool Latin);

/// <summary>A camera kind the user can pick: the agent's key and its label.</summary>
public sealed record KindChoice(string Key, string Label)
{
    public override string ToString() => Label;
}

/// <summary>A switch the device reads over SNMP, with what the last scan found on it.</summary>
public sealed partial class TopologySwitchRow(TopologyReportViewModel owner, string address) : ObservableObject
{
    public string Address { get; } = address;

    [ObservableProperty] private string _name = address;
    [ObservableProperty] private string _status = "در انتظار بررسی";
    [ObservableProperty] private bool _reachable;

    /// <summary>Takes the scan's entry for this switch; null means the scan has not reached it yet.</summary>
    public void Update(TopologySwitch? found)
    {
        Name = found is null ? Address : LicenseEntryRow.Translated(found.Name);
        Reachable = found?.Reachable ?? false;
        Status = found is null ? "در انتظار بررسی"
            : found.Reachable ? PersianDisplay.Digits($"{found.Ports.Count(p => p.Up)} از {found.Ports.Length} پورت وصل")
            : found.Error ?? "جواب نمی\u200Cدهد";
    }

    [RelayCommand] private Task RemoveAsync() => owner.RemoveSwitchAsync(Address);
}
