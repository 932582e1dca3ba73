using System.Net;
using System.Text;
using System.Text.Json;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Tests.Workspace;

/// <summary>
/// Answers the agent routes the playback and export pages call, from lists the test fills;
/// what a test posts is recorded and listed back.
/// </summary>
internal sealed class FakeAgent : HttpMessageHandler
{
    public readonly List<PlaybackSegment> Segments = [];
    public readonly List<ExportRequest> Posted = [];
    public readonly List<ExportJob> Exports = [];
    public readonly List<UsbPartition> Usb = [];
    public IReadOnlyList<string> Features = [];

    public AgentClient Client => AgentClient.CreateRemote(new Uri("http://agent.test/"), this);

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        var path = request.RequestUri!.AbsolutePath.TrimStart('/');
        object? body = path switch
        {
            "api/license" => new LicenseSummary("SN1", 4, [], 4, false, [], Features),
            "api/cloud" => new CloudStatus(false, ""),
            "api/playback/days" => Segments.Select(s => DateOnly.FromDateTime(s.Start.LocalDateTime)).Distinct().ToArray(),
            "api/playback/segments" => Segments.ToList(),
            "api/playback/motion" => Array.Empty<MotionInterval>(),
            "api/playback/lost" => Array.Empty<LostStorageRange>(),
            "api/exports" when request.Method == HttpMethod.Post => Post(await request.Content!.ReadAsStringAsync(ct)),
            "api/exports" => Exports.ToArray(),
            "api/usb" => Usb.ToArray(),
            _ => null,
        };
        if (body is null)
            return new HttpResponseMessage(HttpStatusCode.NotFound) { Content = Json(new { message = "not here" }) };
        return new HttpResponseMessage(HttpStatusCode.OK) { Content = Json(body) };
    }

    private ExportJob Post(string json)
    {
        var request = JsonSerializer.Deserialize(json, AgentJson.Default.ExportRequest)!;
        Posted.Add(request);
        var job = new ExportJob("job" + Posted.Count, request.Channel, request.From, request.To, request.Title ?? "", "queued", 0,
            [.. request.Destinations.Select(d => new ExportDestination(d, "queued", 0))], DateTimeOffset.Now, 0);
        Exports.Add(job);
        return job;
    }

    private static StringContent Json(object value) =>
        new(JsonSerializer.Serialize(value, value.GetType(), AgentJson.Default), Encoding.UTF8, "application/json");
}
