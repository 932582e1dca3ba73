/*
 * Defines the JSON shapes the device service exchanges for switch topology, SNMP switch settings,
 * camera-type requests, archive tamper checks and channel quality. The records are plain immutable
 * data, and ReportJson gathers them into one source-generated serializer context so that
 * serialization works without runtime reflection. Records with explicit JsonPropertyName
 * attributes keep those wire names even if the camelCase policy on the context changes, while the
 * others depend on that policy for their names.
 */
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// One switch in the topology view, with its ports and power figures.
/// </summary>
public sealed record TopologySwitch(
    string Address,
    string Name,
    string? Model,
    bool Reachable,
    string? Error,
    int PortCount,
    double? PowerBudgetWatts,
    double? PowerUsedWatts,
    TopologyPort[] Ports);

/// <summary>
/// Switch to query over SNMP.
/// </summary>
public sealed record TopologySwitchSetting(
    string Address,
    string? Community,
    bool HasCommunity);

/// <summary>
/// Request body for setting a switch port camera type.
/// </summary>
public sealed record CameraKindRequest(
    [property: JsonPropertyName("address")] string Address,
    [property: JsonPropertyName("community")] string? Community,
    [property: JsonPropertyName("port")] int Port,
    [property: JsonPropertyName("kind")] string Kind);

/// <summary>
/// Tamper-evident property of the capture service's on-disk footage archive.
/// </summary>
public sealed record TamperReport(
    [property: JsonPropertyName("signing")] string Signing,
    [property: JsonPropertyName("verdict")] string Verdict,
    [property: JsonPropertyName("rows")] long Rows,
    [property: JsonPropertyName("chained")] long Chained,
    [property: JsonPropertyName("broken")] string? Broken,
    [property: JsonPropertyName("since")] string? Since,
    [property: JsonPropertyName("unsigned")] long Unsigned = 0);

/// <summary>
/// Summary of channel health as counts by state. Details is optional and defaults to null, so
/// callers can build a summary without per-channel entries. The context's options set only a naming
/// policy, so a null Details is still written as a "details": null property rather than left out.
/// </summary>
public sealed record QualityReport(
    [property: JsonPropertyName("channels")] int Channels,
    [property: JsonPropertyName("live")] long Live,
    [property: JsonPropertyName("stale")] long Stale,
    [property: JsonPropertyName("failed")] long Failed,
    [property: JsonPropertyName("belowFloor")] long BelowFloor,
    [property: JsonPropertyName("details")] QualityDetail[]? Details = null);

/// <summary>
/// Per-channel entry for QualityReport. Quality and ImageAgeMs are nullable, so a channel with no
/// measurement can still be listed. LastStageRunAt is a plain string, so its format is whatever the
/// producer writes.
/// </summary>
public sealed record QualityDetail(
    [property: JsonPropertyName("id")] string Id,
    [property: JsonPropertyName("name")] string? Name,
    [property: JsonPropertyName("quality")] double? Quality,
    [property: JsonPropertyName("verdict")] string Verdict,
    [property: JsonPropertyName("imageAgeMs")] long? ImageAgeMs,
    [property: JsonPropertyName("imageStatus")] string ImageStatus,
    [property: JsonPropertyName("belowFloor")] bool BelowFloor,
    [property: JsonPropertyName("stagesRun")] string[]? StagesRun = null,
    [property: JsonPropertyName("lastStageRunAt")] string? LastStageRunAt = null);

/// <summary>
/// AOT-friendly source-generated JSON context for the report contracts.
/// </summary>
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
[JsonSerializable(typeof(TopologyReport))]
[JsonSerializable(typeof(TopologySwitchSetting))]
[JsonSerializable(typeof(TopologySwitchSetting[]))]
[JsonSerializable(typeof(CameraKindRequest))]
[JsonSerializable(typeof(TamperReport))]
[JsonSerializable(typeof(QualityReport))]
[JsonSerializable(typeof(QualityDetail))]
public sealed partial class ReportJson : JsonSerializerContext;
