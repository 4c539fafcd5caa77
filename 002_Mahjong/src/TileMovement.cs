/*
 * Animates a transform's local position and scale with coroutines. Each call waits a delay, then
 * interpolates linearly by elapsed time and snaps to the end value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TileMovement : MonoBehaviour
{
	Transform node;

	#region Public API

	public void Move(Vector3 from, Vector3 to, float wait, float time)
	{
		StartCoroutine (MovePosition (from, to, wait, time));
	}

	public void Move(Vector3 to, float wait, float time)
	{
		// Starts from the local position at call time, not after the wait.
		StartCoroutine (MovePosition (this.node.localPosition, to, wait, time));
	}

	public void Scale(float wait, float timeout)
	{
		StartCoroutine (ScaleTarget (wait, timeout));
	}

	#endregion

	#region Internal virtual API

	void Awake()
	{
		// Находим трансформ
		this.node = transform;
	}

	/// <summary>
	/// Scale is zeroed before the wait, so the tile stays hidden during the delay.
	/// </summary>
	IEnumerator ScaleTarget(float wait, float timeout)
	{
		// Counter
		float counterTime = 0f;
		// Скрываем
		this.node.localScale = Vector3.zero;
		// Таймаут
		yield return new WaitForSeconds(wait);
		// Начинаем увеличивать до полной величины
		while ((counterTime += Time.deltaTime) < timeout) {
			this.node.localScale = Vector3.one * (counterTime / timeout);
			yield return null;
		}
		// После истечения устанавливаем на полный размер
		this.node.localScale = Vector3.one;
	}

	IEnumerator MovePosition(Vector3 from, Vector3 to, float wait, float time)
	{
		// Counter
		float counterTime = 0f;
		yield return new WaitForSeconds(wait);

		// Example: time 0.5 with 0.1 s frames gives lerp factors 0.2 to 0.8, then the final
		// assignment lands exactly on to. A time of 0 or less skips the loop.
		while ((counterTime += Time.deltaTime) < time) {
			this.node.localPosition = Vector3.Lerp(from, to, counterTime / time);
			yield return null;
		}

		this.node.localPosition = to;
	}
	#endregion
}
