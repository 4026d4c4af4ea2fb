/*
 * Holds one farm object whose sprite variant is picked by index and saved in PlayerPrefs under its
 * type's name, plus an optional animated icon. Start caches the icon's components and start
 * position, restores the saved index through SetItem, then hides the icon. ShowIcon starts the
 * icon animation, UpdateLineRenderer draws a line from the start point to the icon while it moves,
 * and HideIcon resets the shared timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FarmItem
{
    public FarmItemType Type;
    public SpriteRenderer SpriteRenderer;
    public List<Sprite> Sprites;
    public int CurrentSpriteIndex = 0;
    public Transform[] ParticlesPositions;
    [Header("Icon")]
    public Sprite Icon;
    public SpriteRenderer IconSpriteRenderer;
    private AnimationCurveBehaviour _animationCurveBehaviour;
    private LineRenderer _iconLineRenderer;
    private Transform _currentIconTransform;
    private Vector3 _iconStartPosition;
    private float _moveTime;
    public void Start()
    {
        if (IconSpriteRenderer != null)
        {
            _animationCurveBehaviour = IconSpriteRenderer.GetComponent<AnimationCurveBehaviour>();
            _iconLineRenderer = IconSpriteRenderer.GetComponent<LineRenderer>();
            _currentIconTransform = IconSpriteRenderer.transform;
            IconSpriteRenderer.sprite = Icon;
            _iconStartPosition = _currentIconTransform.position;
        }
        CurrentSpriteIndex = PlayerPrefs.GetInt(Type.ToString(), 0);
        SetItem(CurrentSpriteIndex);
        HideIcon();
    }
    public void SetItem(int index)
    {
        // An index at or past the end of Sprites falls back to 0; for example, a saved 5 with
        // three sprites shows sprite 0 and stores 0 again.
        if (Sprites.Count <= index)
        {
            index = 0;
        }
        CurrentSpriteIndex = index;
        SpriteRenderer.sprite = Sprites[index];
        PlayerPrefs.SetInt(Type.ToString(), index);
    }
    public void ShowIcon()
    {
        if (_animationCurveBehaviour == null) return;               

        _animationCurveBehaviour.gameObject.SetActive(true);        
        _animationCurveBehaviour.StartAnimate();
    }

    public IEnumerator UpdateLineRenderer()
    {        
        if (_iconLineRenderer != null)
        {
            var pos1 = _iconStartPosition;         
            // Both line ends are shifted one unit along z from the icon positions.
            pos1.z += 1;

            var pos2 = _currentIconTransform.position;  
            pos2.z += 1;

            _iconLineRenderer.SetPosition(0, pos1);
            _iconLineRenderer.SetPosition(1, pos2);

            yield return new WaitForSeconds(Time.deltaTime);
            // _moveTime builds up across the recursive calls and is reset only by HideIcon, so the
            // line updates until it reaches the animation's Duration.
            _moveTime += Time.deltaTime;
            if (_moveTime < _animationCurveBehaviour.Duration)
                yield return UpdateLineRenderer();
        }
    }

    public void HideIcon()
    {
        if (_animationCurveBehaviour == null) return;     

        _moveTime = 0;
        _animationCurveBehaviour.gameObject.SetActive(false);
    }
}
