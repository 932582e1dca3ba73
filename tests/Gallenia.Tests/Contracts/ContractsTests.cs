using Gallenia.Device.Contracts;

namespace Gallenia.Tests.Contracts;

public class ContractsTests
{
    [Fact]
    public void AdminGetsEveryFeatureWhileOthersKeepTheirFlags()
    {
        Assert.True(UserFeatures.Effective("admin", new UserFeatures(Playback: false)).CreateViews);
        Assert.False(UserFeatures.Effective("Admin", new UserFeatures(Playback: false)).Playback);
        Assert.True(UserFeatures.Effective("operator", null).Playback);
    }
}
