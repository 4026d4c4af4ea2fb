/// <summary>
/// Sets what an AnimationCurveBehaviour animates; SceneKit.Curve defaults to Position.
/// </summary>
public enum AnimationCurveType
{
    Position,
    Rotation,
    Scale
}
