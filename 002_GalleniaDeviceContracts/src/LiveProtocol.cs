/*
 * Data shapes for recording storage policy and incidents, live stream bots and subscribers,
 * network adapters, Wi-Fi, routes, exposure, discovery and UPnP, and device resource snapshots.
 * NetworkSettingsResponse and NetworkChange carry the same adapter, Wi-Fi, exposure,
 * pending-change, discovery and UPnP pieces; NetworkChange adds the requester, the action and
 * before/after values. StorageIncidentPage wraps StorageIncident rows, and NetworkRoutesRequest
 * carries NetworkRoute entries. Every type here is a property bag with init-only members and no
 * methods.
 */
namespace Gallenia.Device.Contracts;

/// <summary>Deterministic M8.1a recording-disk policy for novel c002 frames.</summary>
public sealed class RecordingPolicy
{
    /// <summary>
    /// Defaults: StaleAfter is 15 s, FakeWindow 5 min, Cooldown 10 min and FlapWindow 30 min, with
    /// MaxCooldowns 3 and FlapThreshold 5. No value is validated here, so zero or negative spans
    /// and counts are accepted.
    /// </summary>
    public TimeSpan StaleAfter { get; init; } = TimeSpan.FromSeconds(15);
    public TimeSpan FakeWindow { get; init; } = TimeSpan.FromMinutes(5);
    public TimeSpan Cooldown { get; init; } = TimeSpan.FromMinutes(10);
    public int MaxCooldowns { get; init; } = 3;
    public TimeSpan FlapWindow { get; init; } = TimeSpan.FromMinutes(30);
    public int FlapThreshold { get; init; } = 5;
}

/// <summary>Device-to-device database selection for a camera pair.</summary>
public sealed class CameraStorageAssignment
{
    /// <summary>
    /// Primary and Replica are Guids with no check that they differ; both are Guid.Empty when
    /// unset.
    /// </summary>
    public Guid Primary { get; init; }
    public Guid Replica { get; init; }
}

/// <summary>A mounted ext4 partition that can hold recording databases.</summary>
public sealed class RecordingDisk
{
    /// <summary>
    /// Name, Path and Uuid default to empty strings rather than null.
    /// </summary>
    public string Name { get; init; } = string.Empty;
    public string Path { get; init; } = string.Empty;
    public string Uuid { get; init; } = string.Empty;
    /// <summary>
    /// FreeBytes and CapacityBytes are nullable, so an unknown size is null rather than 0.
    /// </summary>
    public long? FreeBytes { get; init; }
    public long? CapacityBytes { get; init; }
    public bool LatestFrameAvailable { get; init; }
    /// <summary>
    /// Healthy and Problem are set independently. Their defaults are false and "Healthy", so a
    /// producer must set both.
    /// </summary>
    public bool Healthy { get; init; }
    public string Problem { get; init; } = "Healthy";
}

/// <summary>One deterministic storage incident visible in the operator storage page.</summary>
public sealed class StorageIncident
{
    /// <summary>
    /// All four members are required, so every incident carries a time, a camera, a type and a
    /// message.
    /// </summary>
    public required DateTimeOffset OccurredAt { get; init; }
    public required Guid CameraId { get; init; }
    public required string Type { get; init; }
    public required string Message { get; init; }
}

/// <summary>A bounded, filtered window over persisted storage incidents.</summary>
public sealed class StorageIncidentPage
{
    /// <summary>
    /// Page starts at 1 and PageSize at 25. A client that computes the page count as the ceiling of
    /// Total / PageSize gets 3 for a Total of 60.
    /// </summary>
    public IReadOnlyList<StorageIncident> Incidents { get; init; } = [];
    public int Total { get; init; }
    public int Page { get; init; } = 1;
    public int PageSize { get; init; } = 25;
    /// <summary>
    /// EarliestUnixMs and LatestUnixMs are Unix milliseconds held as longs, not DateTimeOffset
    /// values.
    /// </summary>
    public long EarliestUnixMs { get; init; }
    public long LatestUnixMs { get; init; }
}

/// <summary>Observable state for one configured camera channel.</summary>
public sealed class MelbeliaBot
{
    /// <summary>
    /// All members are required, and AuthState and StreamState are free-form strings rather than
    /// enums.
    /// </summary>
    public required string Id { get; init; }
    public required int Channel { get; init; }
    public required bool IsConnected { get; init; }
    public required string AuthState { get; init; }
    public required string StreamState { get; init; }
    public required int LatestSequence { get; init; }
}

/// <summary>One active live browser stream.</summary>
public sealed class MelbeliaSubscriber
{
    /// <summary>
    /// Endpoint is both required and nullable, so it must be set explicitly, possibly to null.
    /// </summary>
    public required string Token { get; init; }
    public required string BotId { get; init; }
    public required string? Endpoint { get; init; }
    public required int Queued { get; init; }
    public required bool IsAlive { get; init; }
}

/// <summary>Device-local quality controls for one network adapter.</summary>
public sealed class NetworkAdapterSettings
{
    /// <summary>
    /// A null MaxLatencyMs means no limit has been given; Failback defaults to true.
    /// </summary>
    public int? MaxLatencyMs { get; init; }
    public bool Failback { get; init; } = true;
}

/// <summary>Read-only state for one network adapter shown on the network screen.</summary>
public sealed class NetworkAdapterDetails
{
    /// <summary>
    /// Name, Status and MacAddress are required. The IP fields are nullable for an adapter without
    /// an address.
    /// </summary>
    public required string Name { get; init; }
    public required string Status { get; init; }
    public required string MacAddress { get; init; }
    public string? IpAddress { get; init; }
    public string? Netmask { get; init; }
    public string? Gateway { get; init; }
    public string? Dns { get; init; }
    /// <summary>
    /// RxBytes and TxBytes are cumulative longs.
    /// </summary>
    public long RxBytes { get; init; }

    public long TxBytes { get; init; }
    /// <summary>
    /// Settings defaults to a fresh NetworkAdapterSettings, so Failback reads true unless it is
    /// overridden.
    /// </summary>
    public NetworkAdapterSettings Settings { get; init; } = new();
}

public sealed class NetworkHostnameRequest
{
    /// <summary>
    /// Every field is optional; Remote defaults to false.
    /// </summary>
    public string? Hostname { get; init; }
    public bool Remote { get; init; }

    public string? Profile { get; init; }

    public string? Address { get; init; }

    /// <summary>
    /// The address is given with a prefix length, whereas NetworkAdapterDetails reports a dotted
    /// Netmask.
    /// </summary>
    public int? PrefixLength { get; init; }

    public string? Gateway { get; init; }

    public string? Dns { get; init; }
}

public sealed class NetworkConfirmRequest
{
    /// <summary>
    /// ChangeId is an optional string, while NetworkPendingChange.Id is a Guid, so it carries the
    /// text form of that id.
    /// </summary>
    public string? ChangeId { get; init; }
}

/// <summary>Public addressing, WAN connector, and UPnP state kept independent of each other.</summary>
public sealed class NetworkExposureSettings
{
    /// <summary>
    /// The three mode strings and WanConfigured are required; the WAN details are nullable.
    /// </summary>
    public required string ExposureMode { get; init; }

    public required string ExternalAccess { get; init; }

    public required string RemoteAccess { get; init; }

    public required bool WanConfigured { get; init; }

    public string? WanAddress { get; init; }

    public string? WanGateway { get; init; }

    public string? WanAdapter { get; init; }
}

/// <summary>A deliberate network change that is live but uncommitted. Null when none is pending.</summary>
public sealed class NetworkPendingChange
{
    public required Guid Id { get; init; }

    public required string Kind { get; init; }

    public string? Detail { get; init; }

    /// <summary>
    /// AppliedAt and ConfirmBy are not required and fall back to the zero DateTimeOffset if they
    /// are omitted.
    /// </summary>
    public DateTimeOffset AppliedAt { get; init; }

    public DateTimeOffset ConfirmBy { get; init; }
}

/// <summary>Host-wide two-way discovery state.</summary>
public sealed class DiscoveryStatus
{
    /// <summary>
    /// The LAN server and client each have an on/off flag and a DiscoveryHealth object.
    /// OwnerDisplayState defaults to "Unclaimed".
    /// </summary>
    public bool LanServerEnabled { get; init; }

    public bool LanClientEnabled { get; init; }

    public bool SharedTokenConfigured { get; init; }

    public string OwnerDisplayState { get; init; } = "Unclaimed";

    public DiscoveryHealth LanServer { get; init; } = new();

    public DiscoveryHealth LanClient { get; init; } = new();
}

public sealed class DiscoveryHealth
{
    public bool Enabled { get; init; }

    public bool Bound { get; init; }

    /// <summary>
    /// State defaults to "Disabled" and Bound to false, matching a disabled endpoint.
    /// </summary>
    public string State { get; init; } = "Disabled";

    public string? Message { get; init; }

    public string? BoundAddress { get; init; }

    /// <summary>
    /// The packet and response tallies are ints with no overflow handling.
    /// </summary>
    public int SentPackets { get; init; }

    public int RenewalPackets { get; init; }

    public int Responses { get; init; }

    public int AcceptedOffers { get; init; }

    public int AcceptedRenewals { get; init; }

    public int RejectedPackets { get; init; }

    public string? LastRejectReason { get; init; }

    /// <summary>
    /// Each Last…At time is null until the matching event has happened.
    /// </summary>
    public DateTimeOffset? LastResponseAt { get; init; }

    public DateTimeOffset? LastAcceptedAt { get; init; }

    public DateTimeOffset? LastRenewalAt { get; init; }
}

/// <summary>Explicit desired setting and the actual Device-to-router WAN mapping state.</summary>
public sealed class UpnpMappingStatus
{
    /// <summary>
    /// Five strings are required, covering the same exposure modes as NetworkExposureSettings plus
    /// desired and actual state.
    /// </summary>
    public required string ExposureMode { get; init; }

    public required string ExternalAccess { get; init; }

    public required string RemoteAccess { get; init; }

    public required string DesiredState { get; init; }

    public required string ActualState { get; init; }

    public string? CurrentExternalAddress { get; init; }

    public string? LocalRouterAddress { get; init; }

    public string? ForeignAddress { get; init; }

    /// <summary>
    /// RcvRenewBy and ErrorMessage are null when no renewal deadline or error exists.
    /// </summary>
    public DateTimeOffset? RcvRenewBy { get; init; }

    public string? ErrorMessage { get; init; }
}

public sealed class UpnpStatus
{
    public bool Running { get; init; }

    /// <summary>
    /// State defaults to "Idle" and ConsecutiveFailures to 0; NextRetryAt is null when no retry is
    /// scheduled.
    /// </summary>
    public string State { get; init; } = "Idle";

    public DateTimeOffset? NextRetryAt { get; init; }

    public int ConsecutiveFailures { get; init; }

    public UpnpMappingStatus[] Mappings { get; init; } = [];
}

/// <summary>Cockpit view of network adapters plus its separately managed Wi-Fi client.</summary>
public sealed class NetworkSettingsResponse
{
    /// <summary>
    /// The arrays default to empty and the nested objects to new instances. Exposure and Pending
    /// stay null unless set, and Pending is null when nothing awaits confirmation.
    /// </summary>
    public NetworkAdapterDetails[] Adapters { get; init; } = [];

    public NetworkWifiStatus Wifi { get; init; } = new();

    public NetworkExposureSettings? Exposure { get; init; }

    public NetworkPendingChange? Pending { get; init; }

    public DiscoveryStatus Discovery { get; init; } = new();

    public UpnpStatus Upnp { get; init; } = new();
}

/// <summary>Wireless-client capability, its own screen status, saved profiles, and evidence.</summary>
public sealed class NetworkWifiStatus
{
    /// <summary>
    /// A bare instance reports Supported false with State "NotSupported". WatchdogEnabled defaults
    /// to true while WatchdogActive defaults to false.
    /// </summary>
    public bool Supported { get; init; }

    public string State { get; init; } = "NotSupported";

    public string GuardState { get; init; } = "Ok";

    public string? ActiveRole { get; init; }

    public bool WatchdogEnabled { get; init; } = true;

    public bool WatchdogActive { get; init; }

    public string? SelectedInterface { get; init; }

    public string? Ssid { get; init; }

    public string? Bssid { get; init; }

    public string? IpAddress { get; init; }

    public string? Netmask { get; init; }

    public string? Gateway { get; init; }

    public string? Dns { get; init; }

    /// <summary>
    /// SignalPercent, Rssi and Bitrate are nullable, separate measures, and none is derived from
    /// another here.
    /// </summary>
    public int? SignalPercent { get; init; }

    public int? Rssi { get; init; }

    public int? Bitrate { get; init; }

    public string? Frequency { get; init; }

    public NetworkWifiProfile[] Profiles { get; init; } = [];

    public string? LastAttemptSsid { get; init; }

    public string? LastFailure { get; init; }

    public DateTimeOffset? LastAttemptAt { get; init; }
}

public sealed class NetworkWifiNetwork
{
    public string Ssid { get; init; } = string.Empty;

    public string? Bssid { get; init; }

    public string? Frequency { get; init; }

    /// <summary>
    /// Signal is a non-null int here, unlike the nullable SignalPercent on the status. Security
    /// defaults to "open".
    /// </summary>
    public int Signal { get; init; }

    public int? Rssi { get; init; }

    public int? ChannelWidthMHz { get; init; }

    public string Security { get; init; } = "open";

    /// <summary>
    /// InUse and AlreadyRemembered are independent flags and default to false.
    /// </summary>
    public bool InUse { get; init; }

    public bool AlreadyRemembered { get; init; }
}

/// <summary>Bounded current-interface scan result for the native Device touch keyboard.</summary>
public sealed class NetworkWifiScanResponse
{
    /// <summary>
    /// Networks defaults to an empty array, so an empty scan still returns a list.
    /// </summary>
    public NetworkWifiNetwork[] Networks { get; init; } = [];
}

/// <summary>Explicit open network or WPA/WPA2-PSK credentials for one Add attempt or Connect.</summary>
public sealed class NetworkWifiConnectRequest
{
    /// <summary>
    /// Ssid is required; Password is nullable for an open network.
    /// </summary>
    public required string Ssid { get; init; }

    public string? Password { get; init; }
}

/// <summary>Current default route and whether the desired role/table is present.</summary>
public sealed class NetworkRolesRequest
{
    /// <summary>
    /// Every role string defaults to NetworkRoles.NotApplicable, and MultiHomed defaults to false.
    /// </summary>
    public bool MultiHomed { get; init; }

    public string PrimaryRole { get; init; } = NetworkRoles.NotApplicable;

    public string RecordingDisk { get; init; } = NetworkRoles.NotApplicable;

    public string Default { get; init; } = NetworkRoles.NotApplicable;
}

public sealed class NetworkRoute
{
    /// <summary>
    /// Table is a routing-table number; Gateway and Device default to empty strings.
    /// </summary>
    public int Table { get; init; }

    public string Gateway { get; init; } = string.Empty;

    public string Device { get; init; } = string.Empty;
}

public sealed class NetworkRoutesRequest
{
    /// <summary>
    /// DryRun defaults to true, so a request must set it to false explicitly to ask for a non-dry
    /// run.
    /// </summary>
    public bool DryRun { get; init; } = true;

    public bool RemovePolicyRules { get; init; }

    /// <summary>
    /// Route approval and policy-rule removal use separate token fields, and rule removal also
    /// needs its own confirmation flag.
    /// </summary>
    public string? ApprovalToken { get; init; }

    public bool ConfirmedRuleRemoval { get; init; }

    public string? RuleRemovalApprovalToken { get; init; }

    public NetworkRoute[] Routes { get; init; } = [];
}

public sealed class NetworkPlan
{
    /// <summary>
    /// The plan mirrors the request. ApprovalRequired pairs with PreviewApprovalToken, and
    /// RuleRemovalApprovalRequired pairs with RuleRemovalApprovalToken.
    /// </summary>
    public bool DryRun { get; init; }

    public bool RulesPresent { get; init; }

    public bool RebootRequired { get; init; }

    public bool Changed { get; init; }

    public string Mode { get; init; } = string.Empty;

    public bool ApprovalRequired { get; init; }

    public string? PreviewApprovalToken { get; init; }

    public bool RuleRemovalApprovalRequired { get; init; }

    public string? RuleRemovalApprovalToken { get; init; }

    public string? NextApply { get; init; }

    /// <summary>
    /// Warnings defaults to an empty array.
    /// </summary>
    public string[] Warnings { get; init; } = [];
}

/// <summary>Saved local Wi-Fi metadata; no PSK, EAP secret, or bearer.</summary>
public sealed class NetworkWifiProfile
{
    public string Ssid { get; init; } = string.Empty;

    public string? Bssid { get; init; }

    /// <summary>
    /// Security defaults to "wpa-psk", whereas a scanned network defaults to "open".
    /// </summary>
    public string Security { get; init; } = "wpa-psk";

    public int Priority { get; init; }

    public bool Active { get; init; }

    public bool Selected { get; init; }

    public string? Identity { get; init; }
}

/// <summary>Deterministic same-boot network transaction showing exactly what changed.</summary>
public sealed class NetworkChange
{
    /// <summary>
    /// Sequence orders changes as an int. Previous and Requested are the before and after strings
    /// for the changed setting.
    /// </summary>
    public int Sequence { get; init; }

    public string Requester { get; init; } = string.Empty;

    public string Action { get; init; } = string.Empty;

    public string Section { get; init; } = string.Empty;

    public string? Address { get; init; }

    public int? PrefixLength { get; init; }

    public string? Gateway { get; init; }

    public string? Dns { get; init; }

    public string? Hostname { get; init; }

    public string? Previous { get; init; }

    public string? Requested { get; init; }

    public string? DhcpServer { get; init; }

    public int AddressCount { get; init; }

    /// <summary>
    /// Adapters is a list here but an array in NetworkSettingsResponse; the other snapshot members
    /// share the same defaults.
    /// </summary>
    public IReadOnlyList<NetworkAdapterDetails> Adapters { get; init; } = [];

    public NetworkWifiStatus Wifi { get; init; } = new();

    public NetworkExposureSettings? Exposure { get; init; }

    public NetworkPendingChange? Pending { get; init; }

    public DiscoveryStatus Discovery { get; init; } = new();

    public UpnpStatus Upnp { get; init; } = new();
}

/// <summary>Hardware capabilities detected from the target device instead of a SKU name.</summary>
public sealed class GpuInfo
{
    /// <summary>
    /// Defaults read "Unknown" and "None" when no capability has been detected.
    /// </summary>
    public string Vendor { get; init; } = "Unknown";
    public string Acceleration { get; init; } = "None";
}

public sealed class UiRenderReport
{
    public double BenchmarkMs { get; init; }
    public int Width { get; init; }
    public int Height { get; init; }
    public string Backend { get; init; } = string.Empty;
    public string Adapter { get; init; } = string.Empty;
    /// <summary>
    /// Passed is a separate flag and is not computed from BenchmarkMs here.
    /// </summary>
    public bool Passed { get; init; }
}

public sealed class DeviceResources
{
    /// <summary>
    /// The percentages are doubles with no range enforced.
    /// </summary>
    public double CpuPercent { get; init; }

    public double MemoryPercent { get; init; }

    public IReadOnlyList<SystemUsageSample> History { get; init; } = [];

    /// <summary>
    /// HistorySampleMs is the spacing of the History samples; for example, 60 samples at 1000 ms
    /// cover one minute.
    /// </summary>
    public int HistorySampleMs { get; init; }
}

/// <summary>One background system-usage sample retained for the cockpit sparklines.</summary>
public sealed class SystemUsageSample
{
    public double CpuPercent { get; init; }

    public double MemoryPercent { get; init; }
}

public sealed class DeviceInfoSnapshot
{
    /// <summary>Display name and capacity AppModel.DeviceProfile.Total already derive from the disks.</summary>
    public string? DeviceName { get; init; }

    /// <summary>
    /// RecordTotalBytes and RecordUsedBytes are longs, and nothing checks that used does not exceed
    /// total.
    /// </summary>
    public long RecordTotalBytes { get; init; }

    public long RecordUsedBytes { get; init; }

    /// <summary>LAN interface speed in Mbps; null when no connected interface is enumerated.</summary>
    public int? LanLinkMbps { get; init; }

    public bool WanReachable { get; init; }

    /// <summary>Total simultaneous-session capacity from DeviceCapacity.ConsoleSessions; 0 reports as not configured.</summary>
    public int ConsoleSessions { get; init; }

    /// <summary>
    /// The camera counts are independent ints, and no relation between running, starting and total
    /// is enforced here.
    /// </summary>
    public int CameraRunning { get; init; }

    public int CameraStarting { get; init; }

    public int CameraTotal { get; init; }
}
