using System.ComponentModel.DataAnnotations;

namespace Gallenia.Device.Contracts;

/// <summary>The network settings document: the hostname, the adapter
/// inventory, discovery and UPnP status, any pending change, the adapters
/// assigned to the uplink and the cameras, and the routes.</summary>
public sealed record NetworkSettingsResponse(string Hostname = "",
    NetworkAdapterDetails[] Adapters = null!, DiscoveryStatus Discovery = null!, UpnpStatus Upnp = null!,
    NetworkPendingChange? Pending = null, string UplinkAdapter = "", string CameraAdapter = "",
    NetworkRoute[] Routes = null!);
