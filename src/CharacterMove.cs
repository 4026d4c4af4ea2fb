/// <summary>
/// Four move targets, matching Character's Start, NextLevel, StartLevel and End positions.
/// </summary>
public enum CharacterMove
{
    Start,
    NextLevel,
    StartLevel,
    End
}
