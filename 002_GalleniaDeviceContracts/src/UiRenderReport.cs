namespace Gallenia.Device.Contracts;

/// <summary>The shell's published drawer health, written by the live UI. It is deliberately
/// separate from the static smoke receipt so diagnostics do not mistake AVX2's software policy
/// for an actively failing production drawer.</summary>
public sealed record UiRenderReport(
    int ProcessId,
    DateTimeOffset ProcessStartedAt,
    DateTimeOffset ReportedAt,
    GpuRendering Rendering);
