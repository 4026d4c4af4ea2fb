/*
 * Plays a sound, shrinks the button to 92% for 0.13 seconds, restores its scale, then calls
 * YManager.RateApp.
 */
using UnityEngine;
using System.Collections;

public class Rate : MonoBehaviour {
	public void RateUs() {
		GameManager.Instance.PlaySound (SoundType.UI, "RateButton");
		
		StartCoroutine("Click");
	}
	IEnumerator Click() {
		transform.localScale = new Vector3 (0.92f, 0.92f, 1f);
		yield return new WaitForSeconds(0.13f);
		transform.localScale = Vector3.one;
		RateApp ();
	}
	void RateApp() {
		YManager.RateApp ();
	}
}
