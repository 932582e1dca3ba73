namespace Gallenia.Device.UI.ViewModels;

/// <summary>A grid width the cameras can be laid out in, with its name.</summary>
public sealed record StreamColumnsOption(int Columns, string Name);
