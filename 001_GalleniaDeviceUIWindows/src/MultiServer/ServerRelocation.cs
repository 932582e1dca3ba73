using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gallenia.Device.UI.Windows.Remote;

namespace Gallenia.Device.UI.Windows.MultiServer;

/// <summary>
/// The first failed sign-in reason we can act on: the server is not
/// there. Its address is a lease, not its identity, so we ask the
/// network for a device with the saved serial at another address
/// before telling the user anything.
/// </summary>
static class ServerRelocation
{
  /// <summary>
  /// The discovery sweep. A field so that it can be replaced; the
  /// environment switch below only disables the built-in scanner.
  /// </summary>
  internal static Func<CancellationToken, Task<System.Collections.Generic.IReadOnlyList<DiscoveredDevice>>>
    Scan = LanDiscovery.ScanAsync;

  /// <summary>
  /// Serial is the identity, so finding a device with the saved serial
  /// at a different place is still the same server, and the pin saved
  /// for the old address goes with it.
  /// </summary>
  public static async Task<(ServerAddress Address, string Fulfilment)?> FindAsync(
    string serial, ServerAddress old, CancellationToken ct)
  {
    // An entry added by typed address has an empty serial, so there is nothing to match and no
    // sweep is run.
    if (serial.Length == 0)
      return null;
    // The pin saved for the old address is what gets reused at the new one; without it no move is
    // attempted.
    var fulfilment = ViewerStore.ReadPin(old.Display);
    if (fulfilment is null)
      return null;

    // The sweep can be switched off by environment variable, unless a
    // different scanner has been put in place.
    if (Environment.GetEnvironmentVariable("GALLENIA_VIEWER_NO_DISCOVERY") == "1" &&
        ReferenceEquals(Scan, (Func<CancellationToken, Task<System.Collections.Generic.IReadOnlyList<DiscoveredDevice>>>)LanDiscovery.ScanAsync))
      return null;

    System.Collections.Generic.IReadOnlyList<DiscoveredDevice> found;
    // A failed sweep means no relocation and the caller keeps its original failure; only
    // cancellation propagates.
    try { found = await Scan(ct); }
    catch (Exception e) when (e is not OperationCanceledException) { return null; }

    // The first web-enabled device with the same serial wins, and the old address itself is
    // excluded since that is the one that failed.
    var moved = found.FirstOrDefault(d =>
      d.WebEnabled &&
      string.Equals(d.Serial, serial, StringComparison.OrdinalIgnoreCase) &&
      !string.Equals(d.Address, old.Display, StringComparison.OrdinalIgnoreCase));
    if (moved is null || !ServerAddress.TryParse(moved.Address, out var address))
      return null;
    RequestTrace.Note("saved server answered discovery at a new address");
    return (address, fulfilment);
  }
}
