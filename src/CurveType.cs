/// <summary>
/// Keys for CurvesHolder entries; the main scene registers a linear curve for each.
/// </summary>
public enum CurveType
{
    Move,
    Rotation,
    FishRod
}
