using System.Runtime.CompilerServices;
using Avalonia.Controls;
using Avalonia.Threading;

namespace Gallenia.Device.UI.Windows.Media;

/// <summary>
/// One present pass per window for its live tiles: frames that arrive together are shown in one UI-thread post
/// instead of one post each, so a full wall does not flood the dispatcher.
/// </summary>
internal sealed class PresentClock
{
    private static readonly ConditionalWeakTable<TopLevel, PresentClock> Clocks = new();
    private readonly object _gate = new();
    private List<Action> _queued = [];
    private bool _posted;
    private int _liveTiles;

    public static PresentClock For(TopLevel root) => Clocks.GetValue(root, _ => new PresentClock());

    public void LiveTileStarted() => Interlocked.Increment(ref _liveTiles);
    public void LiveTileStopped() => Interlocked.Decrement(ref _liveTiles);

    /// <summary>Live tiles share the clock once more than one of them plays; anything else presents on its own.</summary>
    public bool UseFor(bool live) => live && Volatile.Read(ref _liveTiles) > 1;

    public void Present(Action present)
    {
        lock (_gate)
        {
            _queued.Add(present);
            if (_posted) return;
            _posted = true;
        }
        Dispatcher.UIThread.Post(Flush, DispatcherPriority.Render);
    }

    private void Flush()
    {
        List<Action> due;
        lock (_gate) { due = _queued; _queued = []; _posted = false; }
        foreach (var present in due) present();
    }
}
