/*
 * Moves a transform toward a world-space destination one frame step at a time, re-entering itself
 * until it is close enough, then snaps to the destination and runs the completion callback.
 */
using System.Collections;
using UnityEngine;

public class MoveUtils
{
	public IEnumerator MoveToPosition(Transform objectTransform, Vector3 destination, float precision = 100, float speed = 1, System.Action onDoneAction = null, bool isBlockInput = true)
	{
		if (isBlockInput)
		{
			GameManager.BlockInput();
		}

		var origin = objectTransform.position;
		var result = Vector3.MoveTowards(origin, destination, Time.deltaTime * speed);
		
		objectTransform.position = result;

		// The threshold is 1/precision, so the default of 100 gives 0.01, measured from the
		// position before this step's move. Input is blocked again on every step and unblocked
		// only on arrival, and onDoneAction runs before the snap.
		if (Vector3.Distance(origin, destination) < 1/precision)
		{
			onDoneAction?.Invoke();
			objectTransform.position = destination;

			if (isBlockInput)
			{
				GameManager.UnblockInput();
			}

			yield break;
		}

		yield return new WaitForSeconds(Time.deltaTime);
		
		yield return MoveToPosition(objectTransform, destination, precision, speed, onDoneAction, isBlockInput);
	}
}
