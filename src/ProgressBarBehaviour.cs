/*
 * Shows progress by scaling a mask's x between 0 and 1, and shows or hides the bar through
 * AnimationCurveBehaviour.
 */
using UnityEngine;

public class ProgressBarBehaviour : MonoBehaviour
{
    public AnimationCurveBehaviour AnimationCurveBehaviour;
    
    public Transform MaskTransform;

    public void ResetToDefault()
    {
        SetProgress(0);
        
        gameObject.SetActive(false);
    }

    public void SetProgress(float progress)
    {
        // Out-of-range values are clamped, so 1.4 fills the bar and -0.2 empties it.
        if (progress > 1)
        {
            progress = 1;
        }
        
        if (progress < 0)
        {
            progress = 0;
        }

        MaskTransform.localScale = new Vector3(progress, MaskTransform.localScale.y, MaskTransform.localScale.z);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        
        AnimationCurveBehaviour.StartAnimate();
    }

    public void Hide()
    {
        AnimationCurveBehaviour.Revert();
    }
}
