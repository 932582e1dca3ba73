using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using Gallenia.Device.Contracts;

namespace Gallenia.Tests.Contracts;

public class ContractsTests
{
    [Fact]
    public void LoginResponseRoundTripsThroughAgentJsonInCamelCase()
    {
        var login = new LoginResponse("t0k", "admin", "admin", [1, 2]) { Features = new UserFeatures(CreateViews: true) };
        var json = JsonSerializer.Serialize(login, AgentJson.Default.LoginResponse);
        using var doc = JsonDocument.Parse(json);
        Assert.Equal("t0k", doc.RootElement.GetProperty("token").GetString());
        Assert.True(doc.RootElement.GetProperty("features").GetProperty("createViews").GetBoolean());
        var back = JsonSerializer.Deserialize(json, AgentJson.Default.LoginResponse)!;
        Assert.Equal(login.Token, back.Token);
        Assert.Equal([1, 2], back.Channels);
    }

    [Fact]
    public void AdminGetsEveryFeatureWhileOthersKeepTheirFlags()
    {
        Assert.True(UserFeatures.Effective("admin", new UserFeatures(Playback: false)).CreateViews);
        Assert.False(UserFeatures.Effective("Admin", new UserFeatures(Playback: false)).Playback);
        Assert.True(UserFeatures.Effective("operator", null).Playback);
    }

    [Theory]
    [InlineData(null, null, false)]
    [InlineData("rtsp://127.0.0.1:8554/1/main", null, true)]
    [InlineData(null, "not a url", false)]
    public void CameraStreamsRequestNeedsAtLeastOneValidUrl(string? record, string? display, bool valid)
    {
        var request = new CameraStreamsRequest(record, display);
        var results = new List<ValidationResult>();
        Assert.Equal(valid, Validator.TryValidateObject(request, new ValidationContext(request), results, validateAllProperties: true));
    }
}
