namespace Gallenia.Device.UI.ViewModels;

// Quick-guide step card (icon + title + body).
public sealed record QuickGuideItem(string Title, string Description, string Icon);
