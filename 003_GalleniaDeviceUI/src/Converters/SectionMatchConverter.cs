using System.Globalization;
using Avalonia.Data.Converters;

namespace Gallenia.Device.UI.Converters;

/// <summary>True when the bound section is the one named by the parameter; marks the active navigation button.</summary>
public sealed class SectionMatchConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        value is string section && parameter is string target && section == target;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
        throw new NotSupportedException();
}
