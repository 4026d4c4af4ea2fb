/*
 * Plays a UI sound, shrinks the button to 92% for 0.13 seconds as press feedback, then opens the
 * site through YManager.
 */
using System.Collections;
using UnityEngine;

public class OpenURL : MonoBehaviour
{
    public void Open()
    {
        GameManager.Instance.PlaySound(SoundType.UI, "WebSiteButton");
        
        StartCoroutine("Click");
    }

    IEnumerator Click()
    {
        transform.localScale = new Vector3(0.92f, 0.92f, 1f);
        
        yield return new WaitForSeconds(0.13f);
        
        transform.localScale = Vector3.one;
        
        OpenSite();
    }

    private void OpenSite()
    {
        YManager.OpenSite();
    }
}
