using CommunityToolkit.Mvvm.ComponentModel;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// One camera-group folder on the rule form, labelled with its camera count.
/// </summary>
public sealed partial class AlarmFolderChoice : ObservableObject
{
    public AlarmFolderChoice(Guid? id, string name, int count)
    {
        Id = id;
        // The count follows the name in parentheses. For example, count 3 gives "name (3)" after
        // digit conversion.
        Label = name + " (" + PersianDisplay.Digits(count.ToString(System.Globalization.CultureInfo.InvariantCulture)) + ")";
    }

    public Guid? Id { get; }
    public string Label { get; }

    [ObservableProperty] private bool _active;
}
