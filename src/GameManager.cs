/*
 * Singleton that owns input blocking and routes sound requests to SoundManager. BlockInput sets
 * the shared GeneralSettings.IsBlockInput flag along with a private copy. UnblockInput clears
 * both, unless a timed block is still counting down. Timed blocks, delayed sounds and repeated
 * sounds all run as coroutines on the singleton instance. The Play and Stop helpers fix a
 * SoundType and a source index (0, 1 or -1) before they hand the call on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : Singleton<GameManager>
{
    [Header("*********ALL Starts From SceneHolder*********")]
    // Managers
    public SoundManager SoundManager;
    /// <summary>
    /// _timeBlocks keeps timed blocks in place even if UnblockInput is called before their time
    /// runs out.
    /// </summary>
    bool _isBlockInput;
    int _timeBlocks;


    /// <summary>
    /// Static, so it needs Instance to exist; it sets no timer and lasts until UnblockInput clears
    /// it.
    /// </summary>
    public static void BlockInput()
    {
        GeneralSettings.IsBlockInput = true;
        Instance._isBlockInput = true;
    }
    public static void BlockInputForTime(float time)
    {
        // The coroutine runs on the singleton, so the timer belongs to GameManager and not to
        // whatever object made the call.
        _StartCoroutine(Instance._BlockInputForTime(time));
    }
    /// <summary>
    /// Overlapping timed blocks are counted, so input is unblocked only when the last one ends.
    /// </summary>
    IEnumerator _BlockInputForTime(float time)
    {
        BlockInput();
        _timeBlocks++;
        yield return new WaitForSeconds(time);
        _timeBlocks--;
        UnblockInput();
    }
    public static void UnblockInput()
    {
        // Example: after BlockInputForTime(2), a fade calling UnblockInput at 0.5 s finds
        // _timeBlocks at 1 and returns; at 2 s the counter drops to 0 and the flags clear.
        if (Instance._timeBlocks > 0)
            return;

        GeneralSettings.IsBlockInput = false;
        Instance._isBlockInput = false;
    }

    /// <summary>
    /// Lets static members and other classes start coroutines on the singleton instance.
    /// </summary>
    public static void _StartCoroutine(IEnumerator coroutine)
    {
        Instance.StartCoroutine(coroutine);
    }


    
    public void Exit()
    {
        Instance.PlaySound(SoundType.UI, "ExitButton");
        YManager.AppTryExit();
    }

    public void PlaySoundWithDelay(SoundType type, string soundName, int sourceIndex, float delay )
    {
        StartCoroutine(_PlaySoundWithDelay(type, soundName, sourceIndex, delay));
    }
    IEnumerator _PlaySoundWithDelay(SoundType type, string soundName, int sourceIndex, float delay)
    {
        yield return new WaitForSeconds(delay);
        PlaySound(type, soundName, sourceIndex);
    }
    public void PlayAndRepeatSound(SoundType type, string soundName, int sourceIndex, float delay, int repeat)
    {
        StartCoroutine(_PlayAndRepeatSound(type, soundName, sourceIndex, delay, repeat));
    }

    /// <summary>
    /// The sound plays repeat + 1 times: with repeat 2 and delay 0.5 it plays at 0, 0.5 and 1.0 s,
    /// and each later play runs in a newly started coroutine.
    /// </summary>
    IEnumerator _PlayAndRepeatSound(SoundType type, string soundName, int sourceIndex, float delay, int repeat)
    {
        PlaySound(type, soundName, sourceIndex);
        if (repeat > 0)
        {
            repeat--;
            yield return new WaitForSeconds(delay);
            StartCoroutine(_PlayAndRepeatSound(type, soundName, sourceIndex, delay, repeat));
        }
    }
    public void PlayUiSound(string soundName)
    {
        SoundManager.Play(SoundType.UI, soundName, 0);
    }
    public void PlayUiSound(string soundName, int sourceIndex)
    {
        SoundManager.Play(SoundType.UI, soundName, sourceIndex);
    }
    public void PlayFarmSound(string soundName)
    {
        SoundManager.Play(SoundType.Farm, soundName, 0);
    }
    public void PlayFarmSound(string soundName, int sourceIndex)
    {
        SoundManager.Play(SoundType.Farm, soundName, sourceIndex);
    }
    public void PlayBackgroundSound(string soundName)
    {
        SoundManager.Play(SoundType.Background, soundName, 0);
    }
    public void PlayRepeatSound(string soundName)
    {
        // Repeating farm sounds use source index -1, the same index StopRepeatSound stops.
        SoundManager.Play(SoundType.Farm, soundName, -1);
    }
    public void StopRepeatSound()
    {
        SoundManager.Stop(SoundType.Farm, -1);
    }
    public void PlaySecondSound(string soundName)
    {
        SoundManager.Play(SoundType.Farm, soundName, 1);
    }
    public void PlaySecondSound(SoundType type,string soundName)
    {
        SoundManager.Play(type, soundName, 1);

    }
    /// <summary>
    /// soundName defaults to null and is passed to SoundManager unchanged.
    /// </summary>
    public void PlaySound(SoundType type, string soundName = null, int sourceIndex = 0)
    {
        SoundManager.Play(type, soundName, sourceIndex);
    }
    public void StopSound(SoundType type, int sourceIndex = 0)
    {
        SoundManager.Stop(type, sourceIndex);
    }
    public void StopSecondSound(SoundType type)
    {
        SoundManager.Stop(type, 1);

    }
}
