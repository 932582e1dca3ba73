using Gallenia.Device.Contracts;

namespace Gallenia.Tests.SystemTabs;

public class PortRulesTests
{
    [Theory]
    [InlineData("65535", 65535)]
    public void ParseTakesLatinDigitsInRange(string text, int port) => Assert.Equal(port, PortSettings.Parse(text));

    [Theory]
    [InlineData("")]
    [InlineData("65536")]
    [InlineData("+80")]
    [InlineData("123456")]
    public void ParseRefusesAnythingElse(string text) => Assert.Throws<ArgumentException>(() => PortSettings.Parse(text));

    [Fact]
    public void ValidateRefusesTheReservedPortAndSharedPorts()
    {
        new PortSettings().Validate(8554);
        Assert.Throws<ArgumentException>(() => new PortSettings(Rtsp: 8554).Validate(8554));
        Assert.Throws<ArgumentException>(() => new PortSettings(Https: 80).Validate(8554));
    }
}
