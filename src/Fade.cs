/*
 * Draws a full-screen texture on every GUI pass with an alpha that moves by FadeSpeed per second
 * toward 1 or 0, depending on the current direction. The BeginFade coroutine turns on the raycast
 * block, fades in, runs the action while the screen is covered, fades out, then calls onDone and
 * turns the block off.
 */
using System;
using System.Collections;
using UnityEngine;

public class Fade : MonoBehaviour
{
    private int _drawDepth = -1000;
    
    private float _alfa = 1;
    
    private int _fadeDirection = -1;
     
    public float FadeSpeed = 0.8f;
    
    public Texture2D FadeTexture;
    
    public GameObject RaycastBlock;

    private bool _isFade = false; 
    
    void OnGUI()
    {
        _alfa += _fadeDirection * FadeSpeed * Time.deltaTime;
        // Clamping keeps alpha in 0..1, so it rests at fully covered or fully clear.
        _alfa = Mathf.Clamp01(_alfa);

        var guiColor = GUI.color;

        GUI.color = new Color(guiColor.r, GUI.color.g, GUI.color.b, _alfa);
        GUI.depth = _drawDepth;
        
        GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), FadeTexture);
    }

    public IEnumerator BeginFade(Action action, Action onDone = null)
    {
        RaycastBlock.gameObject.SetActive(true);

        _isFade = true;
        
        // Starting from 0 makes each fade-in begin from a clear screen.
        _alfa = 0;
    
        var waitTime = BeginFade(1);

        yield return new WaitForSeconds(waitTime);

        action();
     
        waitTime = EndFade();

        yield return new WaitForSeconds(waitTime);

        onDone?.Invoke();
        
        RaycastBlock.gameObject.SetActive(false);

        _isFade = false;
    }
    
    public float BeginFade(int direction)
    {
        _fadeDirection = direction;
        
        // Returns how long a full pass takes: at FadeSpeed 0.8 that is 1 / 0.8 = 1.25 seconds.
        return 1f / FadeSpeed;
    }

    public float EndFade()
    {
        return BeginFade(-1);
    }
}
