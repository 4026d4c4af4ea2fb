/*
 * Fades every sprite in Sprites by stepping their shared alpha in a coroutine: down toward 0 by
 * default, or up toward 1 when Invert is set. StartDisolve sets the starting alpha and begins
 * stepping, while ResetToDefault snaps alpha to 1 or 0 according to IsInvertReset.
 */
using System.Collections;
using UnityEngine;

public class Disolve : MonoBehaviour
{
    public SpriteRenderer[] Sprites;
    
    private const float MaxValue = 1f;
    
    private const float MinValue = 0f;
    
    private float _currentValue;

    public float Speed = 10f;

    public bool Invert;

    public bool IsInvertReset = true;
    
    public void StartDisolve()
    {
        _currentValue = Invert ? MinValue : MaxValue;
        
        StartCoroutine(_Disolve());
    }

    public void ResetToDefault()
    {
        _currentValue = IsInvertReset ? MaxValue : MinValue;
        
        SetAlfaColor(_currentValue);
    }
    
    private IEnumerator _Disolve()
    {
        // Each step moves alpha by deltaTime times Speed; at Speed 10 and 60 fps that is about
        // 0.17, so a full fade takes about six steps.
        var currentSpeed = Time.deltaTime * Speed;
        
        if (!Invert)
        {
            _currentValue -= currentSpeed;
        }
        else
        {
            _currentValue += currentSpeed;
        }
        
        SetAlfaColor(_currentValue);
        
        // Stepping ends once alpha reaches or passes the target, so the last value written can
        // land slightly beyond 0 or 1.
        if (!Invert && _currentValue <= MinValue || Invert && _currentValue >= MaxValue)
        {
            yield break;
        }
        
        yield return new WaitForSeconds(Time.deltaTime);
        
        // Yielding the next nested step keeps the loop running until the end condition is met.
        yield return _Disolve();
    }
    
    private void SetAlfaColor(float value)
    {
        foreach (var sprite in Sprites)
        {
            var color = sprite.color;
            
            color.a = value;
            
            sprite.color = color;
        }
    }
}
