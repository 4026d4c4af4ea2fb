/// <summary>
/// Implemented by anything that ResetToDefault returns to its default state.
/// </summary>
public interface IResetable
{
    void ResetToDefault();
}
