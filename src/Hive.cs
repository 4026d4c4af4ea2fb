/*
 * Makes a hive that ActivateHive arms and a click opens once. On the first valid click it shows
 * the open sprite, disables its collider, stops the scale effect, restores the stored scale, shows
 * the honeycomb and reports one progress step.
 */
using UnityEngine;

public class Hive : Reset
{
    public BaseSceneManager SceneManager;
    public SpriteRenderer SpriteRenderer;
    public Sprite HiveSprite;
    public Sprite OpenHiveSprite;
    public Reset HoneyComb;
    public Scale ScaleScript;

    private bool _isHiveActive;
    private bool _isHiveCombActive;

    public override void ResetToDefault()
    {
        _isHiveCombActive = false;
        _isHiveActive = false;

        HoneyComb.ResetToDefault();

        SpriteRenderer.sprite = HiveSprite;

        base.ResetToDefault();
    }

    public void ActivateHive()
    {
        _isHiveActive = true;
        ScaleScript.StartScale();
    }

    public void ActivateHoneyComb()
    {
        HoneyComb.GetComponent<DragBehaviour>().enabled = true;
    }

    public void OnClick()
    {
        // && binds tighter than ||, so this returns when the hive is not active or has already
        // been opened; progress is counted once per reset.
        if (_isHiveActive && _isHiveCombActive || !_isHiveActive) return;

        GameManager.Instance.PlayFarmSound("OpenHive");
        GetComponent<BoxCollider2D>().enabled = false;
        ScaleScript.Stop();

        Transform.localScale = Scale;
        SpriteRenderer.sprite = OpenHiveSprite;

        SceneManager.UpdateProgress();

        HoneyComb.gameObject.SetActive(true);

        _isHiveCombActive = true;
    }
}
