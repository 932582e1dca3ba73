namespace Gallenia.Device.Contracts;

public sealed record ExportJobPage(ExportJob[] Items, int Page, int PageSize, long TotalCount, int TotalPages);
