/// <summary>
/// A Dropzone takes only drag items whose Type equals its own.
/// </summary>
public enum DropzoneType
{
    Ignore,
    Hole
}
