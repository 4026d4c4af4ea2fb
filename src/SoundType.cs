/// <summary>
/// Sound holder categories; the main scene files UI, Farm, Music and Random under these.
/// </summary>
public enum SoundType
{
    UI,
    Farm,
    Background,
    Random
}
