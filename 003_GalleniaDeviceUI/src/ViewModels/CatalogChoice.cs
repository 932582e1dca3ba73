namespace Gallenia.Device.UI.ViewModels;

// One recommended system name. The name itself is a machine id that the
// device and the clients expect to read, so it is always displayed on its
// own left-to-right line, inside an otherwise Persian-only window.
public sealed record CatalogChoice(
    string Id,
    string Label,
    string? Hint = null,
    bool IsOther = false)
{
    /// <summary>
    /// Display wraps only Label; Id, Hint and IsOther pass through unchanged.
    /// </summary>
    public string Display => Bidi.Ltr(Label);
}
