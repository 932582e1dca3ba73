/*
 * Plain data shapes for three device reports, plus a positional record that carries a switch
 * address and an optional community string. The three reports cover network topology (switches,
 * ports, cameras and the links between them), tamper detection per camera, and per-camera quality
 * measurements. Every type uses init-only properties, so values are fixed once an object is built
 * or deserialized. Collection properties start as empty arrays rather than null. Reports nest
 * downward: each report holds lists of camera or switch objects, and those hold ports, events or a
 * detail block.
 */
namespace Gallenia.Device.Contracts;

/// <summary>
/// Counts such as TotalCameras are stored separately from the list properties, and nothing here
/// keeps TotalCameras equal to Cameras.Count, so readers should not assume the two agree.
/// </summary>
public sealed class TopologyReport
{
    public string? SchemaVersion { get; init; }
    public Guid Id { get; init; }
    /// <summary>
    /// This is the only timestamp typed as DateTimeOffset; the seen, updated and created times
    /// elsewhere in these types are plain strings passed through without parsing.
    /// </summary>
    public DateTimeOffset? LastScanned { get; init; }
    public string? AlgorithmVersion { get; init; }
    public int? TotalCameras { get; init; }
    public int? ActiveCameras { get; init; }
    public int? TotalSwitches { get; init; }
    public IReadOnlyList<TopologyCamera> Cameras { get; init; } = Array.Empty<TopologyCamera>();
    public IReadOnlyList<TopologySwitch> Switches { get; init; } = Array.Empty<TopologySwitch>();
    public IReadOnlyList<TopologyLink> Relations { get; init; } = Array.Empty<TopologyLink>();
}

/// <summary>
/// HasCommunity is not derived from Community: creating the record with only a community string
/// leaves HasCommunity false, so callers must set both. Because it is a record, two settings with
/// equal values compare equal.
/// </summary>
public sealed record TopologySwitchSetting(
    string Address,
    string? Community = null,
    bool HasCommunity = false);

public sealed class TopologyCamera
{
    public string? Mac { get; init; }
    public string? Vendor { get; init; }
    public string? Ip { get; init; }
    public string? Name { get; init; }
    public bool Active { get; init; }
    public string? FirstSeen { get; init; }
    public string? LastSeen { get; init; }
}

public sealed class TopologySwitch
{
    public string? Id { get; init; }
    public string? Ip { get; init; }
    public string? MacAddress { get; init; }
    public string? Vendor { get; init; }
    public string? Model { get; init; }
    public string? Name { get; init; }
    public string? FirmwareVersion { get; init; }
    public int PortCount { get; init; }
    public string? Status { get; init; }
    public string? LastSeen { get; init; }
    public IReadOnlyList<TopologyPort> Ports { get; init; } = Array.Empty<TopologyPort>();
}

public sealed class TopologyPort
{
    public int? PortNo { get; init; }
    public string? Status { get; init; }
    public string? Duplex { get; init; }
    public string? Mac { get; init; }
    /// <summary>
    /// Non-nullable numbers such as SpeedMbps read 0 when unset, so zero cannot be told apart from
    /// missing. The nullable PortNo and QualityLossPercent can make that distinction.
    /// </summary>
    public int SpeedMbps { get; init; }
    public string? Description { get; init; }
    public string? QualityState { get; init; }
    public double? QualityLossPercent { get; init; }
    public int QualityCrcDelta { get; init; }
    public string? QualitySampledAt { get; init; }
}

public sealed class TopologyLink
{
    public string? Camera { get; init; }
    public string? Switch { get; init; }
    /// <summary>
    /// Port is nullable and VlanId is not, so a link without a VLAN reports VlanId 0 while a
    /// missing port stays null.
    /// </summary>
    public int? Port { get; init; }
    public string? VlanName { get; init; }
    public int VlanId { get; init; }
}

public sealed class TamperReport
{
    public int Total { get; init; }
    public int Active { get; init; }
    public string? UpdatedAt { get; init; }
    public IReadOnlyList<TamperCamera> Cameras { get; init; } = Array.Empty<TamperCamera>();
}

public sealed class TamperCamera
{
    public Guid CameraId { get; init; }
    public string? Mac { get; init; }
    public string? Ip { get; init; }
    public string? Name { get; init; }
    public string? Vendor { get; init; }
    public string? Switch { get; init; }
    public int? Port { get; init; }
    public int Vlan { get; init; }
    public string? RuleChange { get; init; }
    public bool IsActive { get; init; }
    public int EventsLastHour { get; init; }
    public IReadOnlyList<TamperEvent> RecentEvents { get; init; } = Array.Empty<TamperEvent>();
}

public sealed class TamperEvent
{
    public Guid? Id { get; init; }
    public string? Type { get; init; }
    public string? RuleName { get; init; }
    public double? Confidence { get; init; }
    public double? LossPercent { get; init; }
    public string? Status { get; init; }
    public string? CreatedAt { get; init; }
}

public sealed class QualityReport
{
    public string? UpdatedAt { get; init; }
    /// <summary>
    /// Defaults to an empty outage object, so Outages.Full and Outages.Partial can be enumerated
    /// without a null check unless null is assigned explicitly.
    /// </summary>
    public QualityOutage Outages { get; init; } = new();
    public IReadOnlyList<string> TestedCameras { get; init; } = Array.Empty<string>();
    public IReadOnlyList<QualityCamera> Cameras { get; init; } = Array.Empty<QualityCamera>();
}

public sealed class QualityOutage
{
    public int? PingMin { get; init; }
    public int LossMin { get; init; }
    public int HttpTimeoutMin { get; init; }
    /// <summary>
    /// QualityOutage nests itself through Full and Partial, so outage data forms a tree whose depth
    /// is bounded only by the input.
    /// </summary>
    public IReadOnlyList<QualityOutage> Full { get; init; } = Array.Empty<QualityOutage>();
    public IReadOnlyList<QualityOutage> Partial { get; init; } = Array.Empty<QualityOutage>();
}

public sealed class QualityCamera
{
    public Guid? CameraId { get; init; }
    public string? Ip { get; init; }
    public string? Name { get; init; }
    public string? Brand { get; init; }
    public string? Model { get; init; }
    public string? Switch { get; init; }
    public int? Port { get; init; }
    public int Vlan { get; init; }
    public int? InterfaceSpeedMbps { get; init; }
    public bool IsActive { get; init; }
    public QualityDetail Qos { get; init; } = new();
    /// <summary>
    /// Elements are nullable, so a list like 12.5, null, 9.0 keeps its gaps in position instead of
    /// dropping them.
    /// </summary>
    public IReadOnlyList<double?> Values { get; init; } = Array.Empty<double?>();
    public string? Status { get; init; }
}

public sealed class QualityDetail
{
    public double? AvgPing { get; init; }
    public double? AvgDelay { get; init; }
    public double? LossPercentage { get; init; }
    public double? ThroughputBytesInPerSec { get; init; }
    public double? ThroughputBytesOutPerSec { get; init; }
    public double? ThroughputMbpsTotal { get; init; }
    public double? ImageFetchMs { get; init; }
    public double? ImageFetchThroughputMbps { get; init; }
    public double? BandwidthBudgetUsagePercent { get; init; }
    public double? ValidityBasisMbps { get; init; }
    public double? OfferedWorkMbps { get; init; }
    public int CrcDelta { get; init; }
    public int? LossBurstMax { get; init; }
    public int? Jitter { get; init; }
}
