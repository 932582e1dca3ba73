using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>One account of the users section.</summary>
public sealed class UserRowViewModel
{
    public UserRowViewModel(WorkspaceViewModel owner, UserInfo user)
    {
        Owner = owner;
        User = user;
    }

    public WorkspaceViewModel Owner { get; }
    public UserInfo User { get; }
    public string Username => User.Username;
    public string Role => User.Role;
    public IReadOnlyList<int> Channels => User.Channels;
    public bool Enabled => User.Enabled;
    public UserFeatures? Features => User.Features;

    public string RoleText => Role switch
    {
        "admin" => "مدیر",
        "operator" => "اپراتور",
        _ => "بیننده",
    };

    /// <summary>An empty channel list means every camera.</summary>
    public string CamerasText => Channels.Count == 0
        ? "همهٔ دوربین‌ها"
        : PersianDisplay.Digits($"{Channels.Count} دوربین");
}
