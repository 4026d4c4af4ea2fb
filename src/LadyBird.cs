/*
 * Lets a ladybird be sent back once per reset: Return reports progress, mirrors the sprite, moves
 * it to Reset.Position and hides it two seconds later. Reset.OnReset clears the guard.
 */
using System.Collections;
using UnityEngine;

public class LadyBird : MonoBehaviour
{
    public BaseSceneManager SceneManager;
    public Reset Reset;
    public Move MoveScript;


    private Transform _transform;

    private bool _isClick;

    private void Awake()
    {
        _transform = transform;

        Reset.OnReset.AddListener(ResetToDefault);
    }

    private void ResetToDefault()
    {
        _isClick = false;
    }

    public void Return()
    {
        // Guards against counting progress twice.
        if (_isClick)
            return;
        SceneManager.UpdateProgress();
        _isClick = true;

        var scale = _transform.localScale;
        // Negating x mirrors the sprite, e.g. 1 becomes -1.
        scale.x *= -1;
        _transform.localScale = scale;

        MoveScript.StopMove();
        MoveScript.StartMove(Reset.Position);
        StartCoroutine(Disable());
    }

    private IEnumerator Disable()
    {
        yield return new WaitForSeconds(2);
        gameObject.SetActive(false);
    }
}
