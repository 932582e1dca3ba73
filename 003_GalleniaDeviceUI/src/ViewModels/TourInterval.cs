/*
 * Pairs a tour interval in seconds with its digit-converted display label.
 */
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed record TourInterval(int Seconds)
{
    public string Label => PersianDisplay.Digits($"{Seconds} ثانیه");
}
