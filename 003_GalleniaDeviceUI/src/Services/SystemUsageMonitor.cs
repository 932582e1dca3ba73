/*
 * Samples CPU, memory, disk, GPU and network usage every two seconds, either from the local system
 * or from an injected RemoteSource, and publishes the results to bindable metric objects on the
 * Avalonia UI thread. Start creates a cancellation source under a lock and launches RunAsync,
 * which reads a raw sample and derives CPU and GPU percentages from the difference between
 * consecutive readings. RunAsync then hands the values to the dispatcher. Stop cancels the loop
 * and unhooks the process and application exit handlers, which themselves call Stop, as does
 * Dispose. UsageMetric clamps each value to 0–100 and raises notifications only when its value or
 * details change.
 */
using System.Diagnostics;
using System.Globalization;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.Services;

public sealed class SystemUsageMonitor : ObservableObject, IDisposable
{
    /// <summary>
    /// Serializes Start and Stop so at most one sampling loop and one set of exit handlers are
    /// registered at a time.
    /// </summary>
    private readonly object _gate = new();

    public UsageMetric Cpu { get; } = new("پردازنده");
    public UsageMetric Ram { get; } = new("حافظه");
    public UsageMetric Disk { get; } = new("فضای ضبط");
    public UsageMetric Gpu { get; } = new("گرافیک");
    public NetworkUsageMetric Receive { get; } = new("دریافت");
    public NetworkUsageMetric Send { get; } = new("ارسال");

    /// <summary>
    /// Non-null while a loop is running; Stop clears it so a later Start can begin a fresh loop,
    /// while the loop itself disposes the source when it ends.
    /// </summary>
    private CancellationTokenSource? _sampling;
    private IControlledApplicationLifetime? _lifetime;
    private bool _isAvailable;
    private bool _hasGpu;
    private ICommand? _openTraffic;

    public bool IsAvailable { get => _isAvailable; private set => SetProperty(ref _isAvailable, value); }
    public bool HasGpu { get => _hasGpu; private set => SetProperty(ref _hasGpu, value); }
    public Action? OpenBandwidth { get; set; }
    public ICommand OpenTrafficCommand => _openTraffic ??= new RelayCommand(() => OpenBandwidth?.Invoke());
    /// <summary>
    /// When set, this replaces local reading, and it is also what lets Start run on a platform
    /// other than Linux.
    /// </summary>
    public Func<CancellationToken, Task<SystemUsageSample>>? RemoteSource { get; set; }

    public void Start()
    {
        // Local reading is only attempted on Linux, so elsewhere without a remote source Start
        // does nothing and IsAvailable stays false.
        if (!OperatingSystem.IsLinux() && RemoteSource == null) return;
        CancellationTokenSource source;
        lock (_gate)
        {
            // A second Start while a loop is running is a no-op.
            if (_sampling != null) return;
            source = _sampling = new CancellationTokenSource();
            AppDomain.CurrentDomain.ProcessExit += OnExit;
            _lifetime = Application.Current?.ApplicationLifetime as IControlledApplicationLifetime;
            if (_lifetime != null) _lifetime.Exit += OnApplicationExit;
            if (RemoteSource == null)
            {
                // Local reads block, so the whole loop goes to the thread pool; a remote source is
                // awaited, so RunAsync starts on the calling thread and continues after its first
                // await.
                _ = Task.Run(() => RunAsync(source));
            }
            else
            {
                _ = RunAsync(source);
            }
        }
    }

    public void Stop()
    {
        lock (_gate)
        {
            // Only cancels; the running loop disposes this source in its finally block.
            _sampling?.Cancel();
            _sampling = null;
            AppDomain.CurrentDomain.ProcessExit -= OnExit;
            if (_lifetime != null) _lifetime.Exit -= OnApplicationExit;
            _lifetime = null;
        }
    }

    public void Dispose() => Stop();

    private void OnExit(object? sender, EventArgs e) => Stop();
    private void OnApplicationExit(object? sender, ControlledApplicationLifetimeExitEventArgs e) => Stop();

    private async Task RunAsync(CancellationTokenSource source)
    {
        var token = source.Token;
        SystemUsageReader.CpuTimes? lastCpu = null;
        GpuUsageReader.GpuTimes? lastGpu = null;
        var network = new NetworkUsageTracker();
        var monotonic = Stopwatch.StartNew();
        // On the first tick, and on any tick whose read failed, the network metrics get true as
        // their second Update argument.
        var firstSample = true;
        try
        {
            // The do-while takes the first sample immediately, then one per tick until
            // cancellation ends WaitForNextTickAsync.
            using var timer = new PeriodicTimer(TimeSpan.FromSeconds(2));
            do
            {
                SystemUsageSample? raw;
                // Reading the local system blocks on file I/O; keep it off the UI thread.
                try { raw = RemoteSource == null ? SystemUsageReader.Read() : await RemoteSource(token); }
                catch (Exception) when (!token.IsCancellationRequested) { raw = null; }
                // The tracker is sampled even when the read failed, with the monotonic stopwatch
                // as its time base.
                var rates = network.Sample(raw, monotonic.Elapsed.TotalSeconds);
                double? cpu = null;
                // CPU needs two consecutive valid readings; a failed or zero-total reading clears
                // the baseline, so after valid, failed, valid, valid the percentage first
                // reappears on the fourth tick.
                if (raw is { CpuTotal: > 0 } reading)
                {
                    var current = new SystemUsageReader.CpuTimes(reading.CpuTotal, reading.CpuIdle);
                    if (lastCpu is { } previous) cpu = SystemUsageReader.CalculateCpuPercent(previous, current);
                    lastCpu = current;
                }
                else
                {
                    lastCpu = null;
                }
                // Both the render and video counters must be present; otherwise the GPU reading is
                // null, which also clears lastGpu and sets HasGpu to false.
                var currentGpu = raw == null || raw.GpuRenderNs is not { } render || raw.GpuVideoNs is not { } video ? (GpuUsageReader.GpuTimes?)null
                    : new GpuUsageReader.GpuTimes(render, video, raw.GpuAtMs);
                var gpu = currentGpu is { } currentGpuTimes && lastGpu is { } previousGpu
                    ? GpuUsageReader.Percent(previousGpu, currentGpuTimes) : null;
                lastGpu = currentGpu;
                var ram = raw is { RamUsed: { } ramUsed, RamTotal: { } ramTotal }
                    ? new SystemUsageReader.MemoryUsage(ramUsed, ramTotal) : (SystemUsageReader.MemoryUsage?)null;
                var disk = raw is { DiskUsed: { } diskUsed, DiskTotal: { } diskTotal }
                    ? new SystemUsageReader.MemoryUsage(diskUsed, diskTotal) : (SystemUsageReader.MemoryUsage?)null;
                // With no raw sample, RootDisk defaults to true, so the disk details fall back to
                // the system-disk wording.
                var sample = new Sample(cpu, ram, disk, raw?.RootDisk ?? true);
                await Dispatcher.UIThread.InvokeAsync(() =>
                {
                    // Drops an update that was queued before Stop ran, so no values change after
                    // stopping.
                    if (token.IsCancellationRequested) return;
                    Receive.Update(rates.Rx, raw == null || firstSample);
                    Send.Update(rates.Tx, raw == null || firstSample);
                    firstSample = false;
                    Cpu.Update(sample.Cpu, "مصرف کل پردازنده");
                    Ram.Update(Percent(sample.Ram), Describe(sample.Ram, "حافظه"));
                    HasGpu = currentGpu != null;
                    // The gauge shows the larger of the two engines, e.g. render 30 and video 55
                    // gives 55, while the details list both.
                    Gpu.Update(gpu is { } g ? Math.Max(g.Item1, g.Item2) : null,
                        gpu is { } detail
                            ? "مصرف کارت گرافیک\n" + PersianDisplay.Digits(FormattableString.Invariant($"رسم {detail.Item1:0}٪ · ویدئو {detail.Item2:0}٪"))
                            : "مصرف کارت گرافیک\nاطلاعات در دسترس نیست");
                    Disk.Update(Percent(sample.Disk),
                        Describe(sample.Disk, sample.RootDisk ? "دیسک سیستم؛ حجم ضبط نصب\u200Cشده\u200Cای یافت نشد" : "مجموع هاردهای ضبط"));
                    // Available only when the read succeeded and at least one of CPU, memory or
                    // disk could be computed.
                    IsAvailable = raw != null && (sample.Cpu != null || sample.Ram != null || sample.Disk != null);
                });
            }
            while (await timer.WaitForNextTickAsync(token));
        }
        catch (OperationCanceledException) when (token.IsCancellationRequested)
        {
        }
        finally
        {
            // The loop owns its cancellation source and releases it however it ends.
            source.Dispose();
        }
    }

    /// <summary>
    /// A zero total yields null instead of dividing by zero; 4e9 used of 16e9 gives 25.
    /// </summary>
    private static double? Percent(SystemUsageReader.MemoryUsage? usage) =>
        usage is { TotalBytes: > 0 } value ? 100d * value.UsedBytes / value.TotalBytes : null;

    /// <summary>
    /// Sizes are in decimal gigabytes with at most one decimal, so 7_500_000_000 bytes shows as 7.5
    /// before the digits are converted by PersianDisplay.Digits.
    /// </summary>
    private static string Describe(SystemUsageReader.MemoryUsage? usage, string title)
    {
        if (usage is not { } value) return title + "\nاطلاعات در دسترس نیست";
        return title + "\n" + PersianDisplay.Digits(FormattableString.Invariant(
            $"{value.UsedBytes / 1_000_000_000d:0.#} از {value.TotalBytes / 1_000_000_000d:0.#} گیگابایت مصرف شده"));
    }

    /// <summary>
    /// These statics forward unchanged to SystemUsageReader.
    /// </summary>
    public static bool IsRecordingMount(string name) => SystemUsageReader.IsRecordingMount(name);
    public static bool TryParseCpuStat(ReadOnlySpan<char> text, out SystemUsageReader.CpuTimes result) => SystemUsageReader.TryParseCpuStat(text, out result);
    public static double? CalculateCpuPercent(SystemUsageReader.CpuTimes previous, SystemUsageReader.CpuTimes current) => SystemUsageReader.CalculateCpuPercent(previous, current);
    public static bool TryParseMemInfo(ReadOnlySpan<char> text, out SystemUsageReader.MemoryUsage result) => SystemUsageReader.TryParseMemInfo(text, out result);

    private readonly record struct Sample(double? Cpu, SystemUsageReader.MemoryUsage? Ram, SystemUsageReader.MemoryUsage? Disk, bool RootDisk);
}

/// <summary>
/// Bindable gauge state: an optional percentage plus a details text, with derived display
/// properties.
/// </summary>
public sealed class UsageMetric : ObservableObject
{
    private double? _value;
    private string _details = "اطلاعات در دسترس نیست";
    public UsageMetric(string label) => Label = label;
    public string Label { get; }
    /// <summary>
    /// An unknown value reads as 0 here while Display shows a dash.
    /// </summary>
    public double Percent => _value ?? 0;
    /// <summary>
    /// Converts the percentage to degrees of arc: 25 gives 90 and 100 gives 360.
    /// </summary>
    public double Sweep => Percent * 3.6;
    public string Display => _value is { } value
        ? PersianDisplay.Digits(value.ToString("0", CultureInfo.InvariantCulture)) + "٪"
        : "—";
    public string Details => _details;
    /// <summary>
    /// Warning covers values above 80 up to 90 and Danger above 90, so a null value raises neither.
    /// </summary>
    public bool Warning => _value is > 80 and <= 90;
    public bool Danger => _value > 90;

    internal void Update(double? value, string details)
    {
        // Null, NaN and infinities become null; other values are clamped, so 120 becomes 100 and
        // -5 becomes 0.
        value = double.IsFinite(value ?? double.NaN) ? Math.Clamp(value!.Value, 0, 100) : null;
        // Notifications for all derived properties fire only when the clamped value actually
        // changes.
        if (_value != value)
        {
            _value = value;
            OnPropertyChanged(nameof(Percent));
            OnPropertyChanged(nameof(Sweep));
            OnPropertyChanged(nameof(Display));
            OnPropertyChanged(nameof(Warning));
            OnPropertyChanged(nameof(Danger));
        }
        if (_details != details)
        {
            _details = details;
            OnPropertyChanged(nameof(Details));
        }
    }
}
