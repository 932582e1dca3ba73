/*
 * Declares the records that describe stream targets, their live status, and a target test's
 * request, start and result, plus a source-generated System.Text.Json context that serializes
 * these types with camelCase property names.
 */
namespace Gallenia.Device.Contracts;

using System;
using System.Text.Json.Serialization;

/// <summary>
/// HasKey and Encoder are optional constructor parameters, so a caller that omits them gets false
/// and "auto".
/// </summary>
public record StreamTarget(
    string Id,
    string Name,
    string Service,
    string ServerUrl,
    string? Key,
    bool Enabled,
    bool AutoResume,
    Guid[] Cameras,
    int Columns,
    Guid? AudioCamera,
    string Preset,
    int VideoKbps,
    int Fps,
    bool HasKey = false,
    string Encoder = "auto");

/// <summary>
/// UptimeSec and Problem are nullable, so either can be absent.
/// </summary>
public record StreamStatus(
    string TargetId,
    StreamState State,
    double? UptimeSec,
    StreamProblem? Problem);

public record StreamOverview(
    StreamTarget[] Targets,
    StreamStatus[] Statuses);

/// <summary>
/// WithCameras is false unless the caller passes it.
/// </summary>
public record StreamTestRequest(
    StreamTarget Target,
    bool WithCameras = false);

public record StreamTestStarted(string Id);

/// <summary>
/// Done and Ok are separate flags.
/// </summary>
public record StreamTestResult(
    string Id,
    bool Done,
    bool Ok,
    StreamTestStep[] Steps,
    StreamProblem? Problem,
    int Kbps,
    double Speed,
    string Summary);

[JsonSerializable(typeof(StreamTarget))]
[JsonSerializable(typeof(StreamTarget[]))]
[JsonSerializable(typeof(StreamStatus[]))]
[JsonSerializable(typeof(StreamOverview))]
[JsonSerializable(typeof(StreamTestRequest))]
[JsonSerializable(typeof(StreamTestStarted))]
[JsonSerializable(typeof(StreamTestResult))]
[JsonSerializable(typeof(StreamHistoryEntry[]))]
[JsonSourceGenerationOptions(PropertyNamingPolicy = JsonKnownNamingPolicy.CamelCase)]
public sealed partial class StreamJson : JsonSerializerContext;
