/*
 * Eases a transform's local position, scale and rotation over a given time with coroutines, each
 * with an optional callback at the end. Awake caches the transform and sets every From/To pair to
 * the current values, so the time-only overloads do nothing until a To property is set. Overloads
 * without a 'from' read the start from the transform and store it in the From property. After each
 * tween, From is set to the value reached.
 */
using UnityEngine;
using System.Collections;
using System;

public class SmoothMovement : MonoBehaviour
{
	public Vector3 PositionFrom {get;set;}
	public Vector3 PositionTo {get;set;}
	public Vector3 ScaleFrom {get;set;}
	public Vector3 ScaleTo {get;set;}
	public Quaternion QuaternionFrom {get;set;}
	public Quaternion QuaternionTo {get;set;}
	
	public Transform node {get; protected set;}

	public void Move(float time, Action callBack = null)
	{
		// The skip test uses the stored PositionFrom, but the tween itself starts from the node's
		// actual position.
		if (PositionFrom == PositionTo) return;
		StartCoroutine(MovePosition(PositionFrom = node.localPosition, PositionTo, time, callBack));
	}

	public void Move(Vector3 to, float time, Action callBack = null)
	{
		// A target equal to the last finished position is skipped even if the node has since been
		// moved elsewhere.
		if (PositionFrom == to) return;
		StartCoroutine(MovePosition(PositionFrom = node.localPosition, to, time, callBack));
	}

	public void Move(Vector3 from, Vector3 to, float time, Action callBack = null)
	{
		if (from == to) return;
		StartCoroutine(MovePosition(from, to, time, callBack));
	}

	public void Rescale(float time, Action callBack = null)
	{
		if (ScaleFrom == ScaleTo) return;
		StartCoroutine(MoveScale(ScaleFrom = node.localScale, ScaleTo, time, callBack));
	}

	public void Rescale(Vector3 to, float time, Action callBack = null)
	{
		if (ScaleFrom == to) return;
		StartCoroutine(MoveScale(ScaleFrom = node.localScale, to, time, callBack));
	}

	public void Rescale(Vector3 from, Vector3 to, float time, Action callBack = null)
	{
		if (from == to) return;
		StartCoroutine(MoveScale(from, to, time, callBack));
	}

	public void Rotate(float time, Action callBack = null)
	{
		if (QuaternionFrom == QuaternionTo) return;
		StartCoroutine(MoveRotation(QuaternionFrom = node.localRotation, QuaternionTo, time, callBack));
	}
	
	public void Rotate(Quaternion to, float time, Action callBack = null)
	{
		if (QuaternionFrom == to) return;
		StartCoroutine(MoveRotation(QuaternionFrom = node.localRotation, to, time, callBack));
	}
	
	public void Rotate(Quaternion from, Quaternion to, float time, Action callBack = null)
	{
		if (from == to) return;
		StartCoroutine(MoveRotation(from, to, time, callBack));
	}



	/// <summary>
	/// Each frame yields before writing, so the first write lands one frame after the start. The
	/// last write uses counterTime clamped to time, so it lands exactly on 'to'.
	/// </summary>
	IEnumerator MovePosition(Vector3 from, Vector3 to, float time, Action method)
	{
		float counterTime = 0;

		do
		{
			counterTime += Time.deltaTime;
			if (counterTime > time) counterTime = time;
			
			yield return null;
			
			// Cubic ease-out: with time 1 and counterTime 0.5 the factor is 1 - 0.5^3 = 0.875, so
			// the node is already 87.5% of the way.
			node.localPosition = Vector3.Lerp(from, to, 1 - Mathf.Pow(1 - (counterTime / time), 3));
		}
		while(counterTime < time);
		
		// The callback runs before PositionFrom is updated, so inside it PositionFrom still holds
		// the value it had before this tween finished.
		if (method != null) method();
		
		PositionFrom = node.localPosition;
	}

	IEnumerator MoveScale(Vector3 from, Vector3 to, float time, Action method)
	{
		float counterTime = 0;

		do
		{
			counterTime += Time.deltaTime;
			if (counterTime > time) counterTime = time;
			
			yield return null;
			
			node.localScale = Vector3.Lerp(from, to, 1 - Mathf.Pow(1 - (counterTime / time), 3));
		}
		while(counterTime < time);
		
		if (method != null) method();
		
		ScaleFrom = node.localScale;
	}

	IEnumerator MoveRotation(Quaternion from, Quaternion to, float time, Action method)
	{
		float counterTime = 0;
		
		do
		{
			counterTime += Time.deltaTime;
			if (counterTime > time) counterTime = time;
			
			yield return null;
			
			// Rotation uses quadratic ease-out instead: at half time the factor is 1 - 0.5^2 =
			// 0.75.
			node.localRotation = Quaternion.Lerp(from, to, 1 - Mathf.Pow(1 - (counterTime / time), 2));
		}
		while(counterTime < time);
		
		if (method != null) method();
		
		QuaternionFrom = node.localRotation;
	}

	void Awake()
	{
		node = transform;
		PositionTo = PositionFrom = node.localPosition;
		QuaternionTo = QuaternionFrom = node.localRotation;
		ScaleTo = ScaleFrom = node.localScale;
	}
}
