/*
 * A two-state switch whose handle slides between two marker positions, with an optional light
 * shown only when on. The first assignment to State snaps the handle through Set. Later changes
 * animate through Switching, which sets busy so that clicks are ignored mid-move. A click flips
 * State and raises OnSwitch with the new value.
 */
using System;
using System.Collections;
using UnityEngine;

public class SwitchBoxComponent : MonoBehaviour
{
	public tk2dTileButton button;
	bool? switchState;
	bool busy;

	[SerializeField] Transform positionOn;
	[SerializeField] Transform positionOff;
	[SerializeField] Transform handle;
	[SerializeField] GameObject lightPoint;
	[SerializeField, Range(.01f, 3)]float timeSwitch = .25f;

	public virtual event Action<bool> OnSwitch;

	public bool State 
	{
		get
		{
			// Reading State before any Set or assignment throws, because switchState is still
			// null.
			return switchState.Value;
		}
		set 
		{
			if (switchState != value || switchState == null)
			{
				if (switchState == null) Set(value);
				else Switch(value);
				switchState = value;
			}
		}
	}

	public void Set(bool state)
	{
		switchState = state;
		handle.localPosition = state ? positionOn.localPosition : positionOff.localPosition;
		if (lightPoint) lightPoint.SetActive(state);
	}

	protected void Start()
	{
		if (button != null) button.OnClickUp += (x) => HandleOnClickUp(x);
	}

	protected void HandleOnClickUp(object sender)
	{
		if (!busy) OnSwitch(State = !State);
	}

	void Switch(bool state)
	{
		if (state) StartCoroutine(Switching(positionOff.localPosition, positionOn.localPosition));
		else 
		{
			// The light goes off before the handle leaves and comes back on only after it reaches
			// the on position.
			if (lightPoint) lightPoint.SetActive(false);
			StartCoroutine(Switching(positionOn.localPosition, positionOff.localPosition));
		}
	}

	IEnumerator Switching(Vector3 from, Vector3 to)
	{
		float counterTime = 0;
		busy = true;

		do
		{
			counterTime += Time.deltaTime;
			// Sine ease-in-out: at a quarter of timeSwitch the factor is (sin(-π/4)+1)/2 ≈ 0.15,
			// and at half it is 0.5.
			handle.localPosition = Vector3.Lerp(from, to, (Mathf.Sin(Mathf.PI * (-.5f + counterTime / timeSwitch)) + 1) / 2);
			yield return null;
		} 
		while (counterTime < timeSwitch);
		handle.localPosition = to;
		if (switchState.Value && lightPoint) lightPoint.SetActive(true);

		busy = false;
	}
}
