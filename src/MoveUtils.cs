using System.Collections;
using UnityEngine;

public class MoveUtils
{
	public IEnumerator MoveToPosition(Transform obejctTransform, Vector3 destination, float precision = 100, float speed = 1, System.Action onDoneAction = null, bool isBlockInput = true)
	{
		if (isBlockInput)
		{
			GameManager.BlockInput();
		}

		var origin = obejctTransform.position;
		var result = Vector3.MoveTowards(origin, destination, Time.deltaTime * speed);
		
		obejctTransform.position = result;

		if (Vector3.Distance(origin, destination) < 1/precision)
		{
			onDoneAction?.Invoke();
			obejctTransform.position = destination;

			if (isBlockInput)
			{
				GameManager.UnblockInput();
			}

			yield break;
		}

		yield return new WaitForSeconds(Time.deltaTime);
		
		yield return MoveToPosition(obejctTransform, destination, precision, speed, onDoneAction, isBlockInput);
	}
}
