/// <summary>
/// Writes its state into a parent JSON object and reads it back from data.
/// </summary>
public interface IFySerializable
{
    void Serialize(FyJSONObject parent);

    void Deserialize(FyJSONObject data);
}
