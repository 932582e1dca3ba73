/*
 * Keeps one labelled network rate and up to 30 past rates, and notifies bindings of both after
 * every update.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Gallenia.Device.UI.Services;

public sealed class NetworkUsageMetric : ObservableObject
{
    public const int Capacity = 30;
    private double[] _history = [];
    private double? _rate;
    public NetworkUsageMetric(string label) => Label = label;
    public string Label { get; }
    public IReadOnlyList<double> History => _history;
    public string Display => _rate is { } rate ? NetworkRate.Format(rate) : "—";
    // Telemetry snapshot: only atomic rate/history references remain observable.
    internal void Update(double? rate, bool reset = false)
    {
        _rate = rate;
        if (reset) _history = [];
        else if (rate is { } value) _history = [.. _history.TakeLast(Capacity - 1), value];
        OnPropertyChanged(nameof(Display));
        OnPropertyChanged(nameof(History));
    }
}
