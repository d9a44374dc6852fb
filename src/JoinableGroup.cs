/*
 * Lets a caller wait for a set of coroutines: With starts each one wrapped by Add, which counts it
 * active until it ends, and Join waits until the count reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JoinableGroup
{
	private int numActive = 0;

	public JoinableGroup()
	{
	}

	public IEnumerator Add( MonoBehaviour target, IEnumerator routine )
	{
		numActive++;
		yield return target.StartCoroutine( routine );
		numActive--;
	}

	public IEnumerator Join()
	{
		while ( numActive > 0 )
		{
			yield return new WaitForEndOfFrame();
		}
	}

	public static JoinableGroup With( MonoBehaviour target, params IEnumerator[] routines )
	{
		JoinableGroup jg = new JoinableGroup();
		foreach ( IEnumerator routine in routines )
		{
			// StartCoroutine runs Add up to its first yield at once, so numActive is already
			// raised when With returns.
			target.StartCoroutine( jg.Add( target, routine ) );
		}
		return jg;
	}
}
