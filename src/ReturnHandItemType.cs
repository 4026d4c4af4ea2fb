/// <summary>
/// Three ways to treat a returned hand item: destroy, disable or ignore.
/// </summary>
public enum ReturnHandItemType
{
    Destroy,
    Disable,
    Ignore
}
