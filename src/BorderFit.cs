/*
 * Aligns the object horizontally to a screen edge that is computed once and shared through a
 * static field.
 */
using System.Collections;
using UnityEngine;

public class BorderFit : MonoBehaviour
{
    public static float PositionX;

    [SerializeField]
    float SceneSize = 1.78f;

    public float Multiplier = 1f;

    [SerializeField]
    TextAnchor Anchor = TextAnchor.MiddleLeft;

    private void Awake()
    {
        // Zero means not measured yet, so the first instance sets PositionX and the screen ratio;
        // for example, -2.67 / 1.78 gives 1.5.
        if (PositionX == 0f)
        {
            GetPosition();
            GeneralSettings.ScreenDifference = Mathf.Abs(PositionX) / SceneSize;
        }
    }

    private void OnEnable()
    {
        float xPos = PositionX * (Anchor != TextAnchor.MiddleLeft ? -1 : 1);

        // Only multipliers above 1 shift the object further; for example, 2 with the default size
        // 1.78 adds 1.78.
        if(Multiplier > 1f)
        {
            xPos += Multiplier * (SceneSize / 2f);
        }

        Vector3 newPosition = new Vector3(xPos, transform.position.y, transform.position.z);
        transform.position = newPosition;
    }

    private IEnumerator SetPosition(Vector3 position)
    {
        yield return new WaitForSeconds(0.1f);
        transform.position = position;
    }

    private void GetPosition()
    {
        PositionX = Camera.main.ScreenToWorldPoint(Vector2.zero).x;
    }
}
