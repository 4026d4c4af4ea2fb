/*
 * Switches a ship's sprites between masked and unmasked around a drag: starting a drag shows them
 * outside any sprite mask, and a failed drop restores mask clipping one second later. Activate
 * enables the collider and makes every sprite fully opaque.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class BoardShip : MonoBehaviour
{
    public DragBehaviour DragBehaviour;
    public Collider2D Collider2D;
    public SpriteRenderer[] Sprites;
    public Transform Transform;
    private void Awake()
    {
        DragBehaviour.OnBeginDragEvent.AddListener(OnBeginDrag);
        DragBehaviour.OnDropFailedEvent.AddListener(OnEndDrag);
    }

    void OnBeginDrag()
    {
        foreach (SpriteRenderer item in Sprites)
        {
            item.maskInteraction = SpriteMaskInteraction.None;
        }
    }

    void OnEndDrag()
    {
        // StartCoroutine fails on an inactive object, so the delayed restore is skipped when the
        // ship is hidden.
        if (gameObject.activeSelf)
        {
            StartCoroutine(_OnEndDrag());
        }
    }

    IEnumerator _OnEndDrag()
    {
        yield return new WaitForSeconds(1);
        foreach (SpriteRenderer item in Sprites)
        {
            item.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        }
    }

    public void Activate()
    {
        Collider2D.enabled = true;
        SetAlfa(1);
    }

    void SetAlfa(float value)
    {
        foreach (var item in Sprites)
        {
            Color color = item.color;
            color.a = value;
            item.color = color;
        }
    }
}
