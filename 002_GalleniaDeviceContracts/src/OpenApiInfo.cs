namespace Gallenia.Device.Contracts;

public sealed record OpenApiInfo(string Version, string Url, string DownloadUrl);
