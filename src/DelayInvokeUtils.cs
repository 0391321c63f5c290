using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs actions after a delay in game time. Pending actions are dropped if this object is
/// destroyed, as its coroutines stop with it.
/// </summary>
public class DelayInvokeUtils : MonoSingleton<DelayInvokeUtils>
{
	public void DelayInvoke(Action action, float seconds)
	{
		StartCoroutine(mDelayInvoke(action, seconds));
	}

	private IEnumerator mDelayInvoke(Action action, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		action();
	}
}
