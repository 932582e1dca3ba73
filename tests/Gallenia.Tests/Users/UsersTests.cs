using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.Users;

public class UsersTests
{
    const string Users = """[{"username":"admin","role":"admin","channels":[],"enabled":true}]""";

    [AvaloniaFact]
    public async Task ANewOperatorIsCreatedWithTheCamerasTicked()
    {
        var agent = FakeAgent.Empty();
        agent.Json("GET api/users", Users);
        agent.Json("GET api/cameras", FakeAgent.Cameras(3));
        var workspace = agent.Workspace();
        await workspace.ActivateAsync("users");
        workspace.NewUserCommand.Execute(null);

        workspace.UserName = "guard";
        workspace.SetUserRoleCommand.Execute("operator");
        workspace.UserNewPassword = workspace.UserConfirmPassword = "secret1";
        workspace.AllCameras = false;
        foreach (var camera in workspace.CameraAccess) camera.IsAllowed = camera.Channel == 2;
        await workspace.SaveUserCommand.ExecuteAsync(null);

        Assert.Contains(agent.Calls, call => call.StartsWith("POST api/users") && call.Contains("guard") && call.Contains("\"operator\"") && call.Contains("[2]"));
    }

    [AvaloniaFact]
    public async Task MismatchedPasswordsAndTheLastAdminAreRefused()
    {
        var agent = FakeAgent.Empty();
        agent.Json("GET api/users", Users);
        var workspace = agent.Workspace();
        await workspace.ActivateAsync("users");
        workspace.NewUserCommand.Execute(null);
        workspace.UserName = "guard";
        workspace.UserNewPassword = "secret1";
        workspace.UserConfirmPassword = "secret2";
        await workspace.SaveUserCommand.ExecuteAsync(null);
        Assert.DoesNotContain(agent.Calls, call => call.StartsWith("POST api/users"));
        Assert.NotNull(workspace.Error);

        workspace.RequestDeleteUserCommand.Execute(Assert.Single(workspace.Users));
        Assert.False(workspace.ConfirmOpen);
    }

    // Job 25 (a rule): the features ticked for a user hold for every role but "admin", which has them all.
    [Fact]
    public void AdminGetsEveryFeatureWhileOthersKeepTheirFlags()
    {
        Assert.True(UserFeatures.Effective("admin", new UserFeatures(Playback: false)).CreateViews);
        Assert.False(UserFeatures.Effective("Admin", new UserFeatures(Playback: false)).Playback);
        Assert.True(UserFeatures.Effective("operator", null).Playback);
    }
}
