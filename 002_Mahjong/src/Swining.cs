/*
 * Moves the object's local position back and forth on a sine wave. It runs either between the two
 * assigned transforms or within plus or minus range around the start position captured in Start.
 */
using UnityEngine;

public class Swining : MonoBehaviour 
{
	public Transform positionMax, positionMin;
	public float frequency = 1;
	public bool playOnStart = true;
	public bool isRange = false;
	public Vector3 range;

	Transform node;
	Vector3 pMin;
	Vector3 pMax;
	float counterTime;
	bool isPlaying;
	
	public bool IsActive
	{
		get{return gameObject.activeSelf;}
		set{gameObject.SetActive(value);}
	}
	
	public bool IsPlaying
	{
		get{return isPlaying;}
		set{isPlaying = value;}
	}

	void OnEnable()
	{
		if (node == null) node = transform;
	}

	void Awake()
	{
		if (node == null) node = transform;
	}

	void Start () 
	{
		IsPlaying = playOnStart;
		if (isRange)
		{
			pMin = node.localPosition - range;
			pMax = node.localPosition + range;
		}
	}

	void Update ()
	{
		if (isPlaying)
		{
			counterTime += Time.deltaTime;
			// Maps sine onto 0..1 with period 2/frequency. With frequency 1 it gives 0.5 at t=0, 1
			// at t=0.5 and 0 at t=1.5.
			float lerp = (Mathf.Sin(counterTime * Mathf.PI * frequency) + 1) * 0.5f;
			if (isRange)
			{
				node.transform.localPosition = Vector3.Lerp(pMin, pMax, lerp);
			}
			else
			node.transform.localPosition = Vector3.Lerp(positionMin.localPosition, positionMax.localPosition, lerp);
		}
	}
}
