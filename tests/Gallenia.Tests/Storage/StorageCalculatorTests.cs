using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Tests.Storage;

public class StorageCalculatorTests
{
    [Fact]
    public void TheCalculatorTurnsRatesIntoDailyAndRecommendedSpace()
    {
        var calculator = new StorageCalculatorViewModel();
        calculator.Rows[0].Bitrate = "4";
        calculator.Days = "30";
        calculator.InstalledTb = "4";

        Assert.Equal("43.2 گیگابایت", Latin(calculator.Daily));
        Assert.Equal("1.54 ترابایت", Latin(calculator.Recommended));
        Assert.Equal("89.8 روز", Latin(calculator.Retention));
        calculator.Days = "0";
        Assert.Equal("—", calculator.Recommended);
    }

    static string Latin(string text) => new(text.Select(c => c is >= '۰' and <= '۹' ? (char)('0' + c - '۰') : c == '٫' ? '.' : c).ToArray());
}
