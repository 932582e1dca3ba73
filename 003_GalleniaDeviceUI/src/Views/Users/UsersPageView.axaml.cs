using Avalonia.Controls;

namespace Gallenia.Device.UI.Views.Users;

/// <summary>The users section: accounts, their role, features and cameras, and my own password.</summary>
public partial class UsersPageView : UserControl
{
    public UsersPageView() => InitializeComponent();
}
