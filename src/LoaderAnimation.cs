/*
 * Drives a loader Animator through its Show, Hide and Hide Quick triggers, setting the Cut First
 * and Short Back flags once in Awake and optionally showing at once.
 */
using System.Collections;
using UnityEngine;
using Coroutines = Ixtefen.Utils;

public class LoaderAnimation : MonoBehaviour {
	
	Animator animator;
	
	public bool playOnAwake;
	public bool playCutFirst = true;
	public bool playShortVersion = true;
	
	void Awake ()
	{
		animator = GetComponent<Animator>();
		
		if (playCutFirst) animator.SetBool("Cut First", true);
		if (playShortVersion) animator.SetBool("Short Back", true);
		
		if (playOnAwake) Show();
	}
	
	public void Show (float delay = 0f) {
		// Only an exact zero fires the trigger now; any other delay goes through the waiting
		// coroutine first.
		if (delay == 0f) animator.SetTrigger("Show");
		else StartCoroutine(_Show(delay));
	}

	IEnumerator _Show (float delay) {
		yield return StartCoroutine(Coroutines.WaitForSecondsIgnoreTimeScale(delay));
		animator.SetTrigger("Show");
	}

	public void Hide (bool withAnimation = true) {
		if (withAnimation)	animator.SetTrigger("Hide");
		else				animator.SetTrigger("Hide Quick");
	}
	
}
