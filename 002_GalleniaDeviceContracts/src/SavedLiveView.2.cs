namespace Gallenia.Device.Contracts;

/// <summary>Operator-saved live view. Empty cell (GUID.empty) means no camera for that slot.</summary>
public sealed record SavedLiveView(Guid Id, string Name, int Columns, int Rows, Guid[] Cells);
