// BaseSceneManager casts a stage's index in Stages to this type, so Stage1..Stage6 must stay 0..5.
public enum StageType
{
    Stage1,
    Stage2,
    Stage3,
    Stage4,
    Stage5,
    Stage6,
    LevelEnd
}
