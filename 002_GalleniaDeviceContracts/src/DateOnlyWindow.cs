namespace Gallenia.Device.Contracts;

public record DateOnlyWindow(DateOnly FromDate, DateOnly ToDate);
