/// <summary>
/// Supplies a string key-value asset and receives the localized text back through a callback.
/// </summary>
public interface IFyLocalize
{
    FyStringKeyValueAsset GetStringKeyValueAsset();

    void OnLocalized(string sLocalizedText);
}
