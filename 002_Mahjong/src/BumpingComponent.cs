/*
 * Animates a target's uniform scale through State, a 0-to-1 value mapped onto the range from
 * scaleHide to scaleShow. Play grows the target, then runs a decaying wobble. Each Play takes a
 * new id from a counter. A later Play or Stop changes the counter, which ends older loops.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class BumpingComponent : MonoBehaviour
{
	public Transform targetObject;
	public float scaleHide;
	public float scaleShow = 1f;
	public float amplitude = 0.5f;
	public float frequency = 6f;
	public float speedShowing = 10f;
	public float speedOscillation = 5f;
	public float timeOscillation = 2f;

	int indexCoroutine;

	float state;
	public float State {
		get {
			return state;
		}
		set {
			// Stores the value, then interpolates the scale. Example: scaleHide 0, scaleShow 2 and
			// value 0.5 give scale 1. Values above 1 scale past scaleShow.
			float scale = scaleHide + (scaleShow - scaleHide) * (state = value);
			targetObject.localScale = new Vector3(scale, scale, scale);
		}
	}
	

	// Use this for initialization
	void Start () {
		if (targetObject == null) {
			targetObject = transform;
		}
	}

	public bool IsActive {
		get {
			return gameObject.activeSelf;
		}
		set {
			gameObject.SetActive(value);
		}
	}

	public void Show() {
		State = 1f;
	}

	public void Hide() {
		State = 0f;
	}

	public void Play() {
		StartCoroutine(Bumping());
	}

	IEnumerator Bumping () {
		int index = ++indexCoroutine;
		float process = 0f;

		while (index == indexCoroutine && process < 1f) {
			process += Time.deltaTime * speedShowing;
			State = process;
			yield return null;
		}
		float counterTime = 0;
		while (index == indexCoroutine && counterTime < timeOscillation) {
			counterTime += Time.deltaTime * speedOscillation;
			// This is a damped sine around 1. With amplitude 0.5 and frequency 6, at counterTime ≈
			// 0.26 it peaks near 1 + 0.5·0.77 ≈ 1.39.
			process = 1f + amplitude * Mathf.Exp(-counterTime) * Mathf.Sin(counterTime * frequency);
			State = process;
			yield return null;
		}
		// A cancelled run also reaches this line, so it still snaps the state to 1.
		State = 1f;
	}


	public void Stop() {
		indexCoroutine ++;
	}

	/// <summary>
	/// Sets the counter to zero, so a running loop, whose id is at least 1, exits at its next
	/// check.
	/// </summary>
	public void Reset() {
		indexCoroutine = 0;
	}
}
