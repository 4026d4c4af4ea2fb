/*
 * Plays clips from a serialized array on the sibling Animation component by index, refusing
 * out-of-range indexes with a logged error. It also offers a coroutine that polls until the
 * Animation stops and then runs a callback after an optional delay.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

[RequireComponent(typeof(Animation))]
public class AnimationBehaviour : MonoBehaviour
{
    public AnimationClip[] Animations;

    private Animation _animation;

    private void Awake()
    {
        _animation = GetComponent<Animation>();
    }

    public void PlayFirst()
    {
        if (!CheckAnimations(0))
            return;

        _animation.Play(Animations[0].name);
    }

    public void PlayLast()
    {
        var last = Animations.Length - 1;

        if (!CheckAnimations(last))
            return;

        _animation.Play(Animations[last].name);
    }

    public void Play(int identifier)
    {
        if (!CheckAnimations(identifier))
            return;

        _animation.Play(Animations[identifier].name);
    }

    /// <summary>
    /// Fails and logs the object's name when the array is empty or the index is past its end;
    /// PlayLast on an empty array passes -1 here and is refused by the length check.
    /// </summary>
    private bool CheckAnimations(int identifier)
    {
        if (Animations.Length <= 0 || Animations.Length <= identifier)
        {
            Debug.LogError(string.Format("Please set Animations in {0}",gameObject.name));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Each wait uses the frame time of the moment it is checked, and the recursive yield keeps
    /// nesting until isPlaying turns false.
    /// </summary>
    public IEnumerator CheckAnimationDone(Action action, float delayInvoke = 0)
    {
        yield return new WaitForSeconds(Time.deltaTime);
        if (!_animation.isPlaying)
        {
            yield return new WaitForSeconds(delayInvoke);
            action?.Invoke();
        }
        else
        {
            yield return CheckAnimationDone(action, delayInvoke);
        }
    }
}
