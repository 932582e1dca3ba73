using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// گزینهٔ افزودنِ کانالِ <paramref name="Channel"/> با نامِ <paramref name="Name"/> و رنگِ <paramref name="NextColor"/>.
/// </summary>
public sealed record SyncPickerChoice(int Channel, string? Name, Color NextColor)
{
	/// <summary>برچسبِ «کانال …» با رقم‌های فارسی.</summary>
	public string ChannelLabel => PersianDisplay.Digits($"کانال {Channel}");

	/// <summary>نام، یا اگر نامی نیست همان ChannelLabel.</summary>
	public string Title => Name ?? ChannelLabel;

	/// <summary>آیا نام داده شده است.</summary>
	public bool HasName => Name is not null;

	/// <summary>قلم‌موی ساخته‌شده از رنگِ گزینه.</summary>
	public IBrush Brush { get; } = new SolidColorBrush(NextColor);
}
