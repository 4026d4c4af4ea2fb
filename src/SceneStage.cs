/*
 * Counts progress toward a target: Update adds count, IsDone holds once the total reaches
 * ProgressToDone, and Reset sets it back to zero.
 */
using System;

[Serializable]
public class SceneStage
{
    public int ProgressToDone = 1;
    public int CurrentProgress;
    public bool IsDone => CurrentProgress >= ProgressToDone;

    public void Update(int count = 1)
    {
        CurrentProgress += count;
        UnityEngine.Debug.Log(string.Format("currentProgress {0}", CurrentProgress));
    }
    public void Reset()
    {
        CurrentProgress = 0;
    }
}
