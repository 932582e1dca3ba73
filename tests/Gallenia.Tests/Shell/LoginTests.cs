using System.Net;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.VisualTree;
using Gallenia.Device.UI.ViewModels;
using static Gallenia.Tests.Shell.DeviceUi;

namespace Gallenia.Tests.Shell;

public sealed class LoginTests
{
    // Job 3: a wrong password shows the agent's error on the login card, the right one opens live,
    // and logout returns to the signed-out live page.
    [AvaloniaFact]
    public async Task LoginCardSignsInWithTheRightPasswordOnly()
    {
        using var agent = FakeAgent.SetUpRecorder();
        var shell = StartApp(agent, out var window);
        await Until(() => shell.CurrentPage is PostSetupViewModel);

        shell.ShowLoginDialogCommand.Execute(null);
        var card = window.GetVisualDescendants().OfType<Border>().Single(b => b.Name == "LoginCard");
        Assert.True(card.IsEffectivelyVisible);
        var boxes = card.GetVisualDescendants().OfType<TextBox>().ToArray();
        boxes[0].Text = "admin";
        boxes[1].Text = "wrong";
        boxes[1].Focus();
        window.KeyPress(Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, null);
        await Until(() => !shell.LoginBusy && shell.LoginError is { Length: > 0 });
        Assert.Equal("نام کاربری یا رمز عبور نادرست است.", shell.LoginError);
        Assert.True(shell.ShowLogin);
        Assert.Null(shell.Session);

        boxes[1].Text = "right-password";
        window.KeyPress(Key.Enter, RawInputModifiers.None, PhysicalKey.Enter, null);
        await Until(() => shell.Session is not null && !shell.LoginBusy);
        Assert.False(shell.ShowLogin);
        Assert.Equal("live", shell.Section);
        Assert.Equal("", shell.LoginPassword);

        await shell.LogoutCommand.ExecuteAsync(null);
        Assert.Null(shell.Session);
        Assert.False(shell.ShowLogin);
    }

    // Job 3: a 401 on a signed-in request ends the session and asks for the login again, and
    // signing in returns to the section the user was on (App joins the expiry to the shell).
    [AvaloniaFact]
    public async Task ExpiredSessionReturnsToLoginAndBackToTheSection()
    {
        using var agent = FakeAgent.SetUpRecorder();
        var shell = StartApp(agent);
        await Until(() => shell.CurrentPage is PostSetupViewModel);
        shell.NavigateCommand.Execute("users");
        Assert.True(shell.ShowLogin);
        shell.LoginUsername = "admin";
        shell.LoginPassword = "right-password";
        await shell.LoginCommand.ExecuteAsync(null);
        Assert.Equal("users", shell.Section);

        agent.Json("GET api/cameras", """{"message":"expired"}""", HttpStatusCode.Unauthorized);
        await Assert.ThrowsAnyAsync<Exception>(() => shell.Agent.GetCamerasAsync());
        await Until(() => shell.ShowLogin);
        Assert.Null(shell.Session);
        Assert.Equal("live", shell.Section);
        Assert.False(string.IsNullOrEmpty(shell.LoginError));

        await shell.LoginCommand.ExecuteAsync(null);
        shell.LoginPassword = "right-password";
        await shell.LoginCommand.ExecuteAsync(null);
        Assert.Equal("users", shell.Section);
    }

    // An operator may open cameras but not the admin sections; nothing changes for a refused one.
    [AvaloniaFact]
    public void OperatorOpensCamerasButNotStorage()
    {
        var shell = SignedIn("operator");
        shell.NavigateCommand.Execute("storage");
        Assert.Equal("live", shell.Section);
        Assert.False(shell.ShowLogin);
        shell.NavigateCommand.Execute("cameras");
        Assert.Equal("cameras", shell.Section);
    }
}
