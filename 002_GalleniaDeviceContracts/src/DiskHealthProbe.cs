namespace Gallenia.Device.Contracts;

/// <summary>
/// SmartPassed is nullable, so null (no verdict) stays distinct from false (failed). HealthStatus
/// falls back to "Unknown" when a payload omits it.
/// </summary>
public sealed record DiskHealthProbe(bool? SmartPassed, string HealthStatus = "Unknown", string Detail = "", string Interface = "", string MediaType = "", string ConnectionDetail = "", bool IsSolidState = false, DiskBenchmark? Benchmark = null);
