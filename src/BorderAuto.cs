/*
 * Places the object on the screen's left-edge world x, mirrored to the right edge when m_isLeft is
 * false, plus an offset.
 */
using UnityEngine;

public class BorderAuto : MonoBehaviour
{
    [SerializeField] private bool m_isLeft;
    [SerializeField] private float m_addPosX;
    private void Start()
    {
        transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Vector3.zero).x * (m_isLeft == false ? -1 : 1) + m_addPosX, transform.position.y, transform.position.z);
    }
}
