/// <summary>
/// The farm builder makes one look, icon and sprite pair per value.
/// </summary>
public enum FarmItemType
{
    Fence,
    Hay,
    House,
    Road,
    Background
}
