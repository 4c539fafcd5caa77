/*
 * Base class for scene view managers. It fades two curtain images, front and back, by alpha, and
 * switches scenes either at once or after a minimum delay. Each curtain has its own counter in
 * ids, so a new fade on the same curtain cancels the one in progress, and the callback reports
 * whether the fade finished without being superseded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Mahjong
{
	public class ViewManager : MonoBehaviour
	{
		public Image imageFore;
		public Image imageBack;
		private const int indexFore = 0;
		private const int indexBack = 1;

		/// <summary>
		/// Fade generation per curtain, indexed by indexFore and indexBack.
		/// </summary>
		private int[] ids = new int[2];

		public void SetFore(float runtime, float alpha, System.Action<bool> callback = null)
		{
			StartCoroutine(SetCurtain(indexFore, imageFore, runtime, alpha, callback));
		}

		public void SetBack(float runtime, float alpha, System.Action<bool> callback = null)
		{
			StartCoroutine(SetCurtain(indexBack, imageBack, runtime, alpha, callback));
		}

		public void SwitchScene(string scene)
		{
			SceneManager.LoadScene(scene);
		}

		public void SwitchScene(string scene, float runtime)
		{
			StartCoroutine(SwitchSceneInternal(scene, runtime));
		}

		private IEnumerator SwitchSceneInternal(string scene, float runtime)
		{
			float time = Time.time + runtime;
			AsyncOperation operation = SceneManager.LoadSceneAsync(scene);
			// Holding back activation keeps the new scene from replacing the current one before
			// runtime has passed. In Unity, isDone stays false until activation is allowed, so the
			// first loop in practice waits on the time.
			operation.allowSceneActivation = false;
			while (!operation.isDone && time > Time.time)
			{
				yield return null;
			}

			while(time > Time.time)
            {
                yield return null;
            }

			operation.allowSceneActivation = true;
			yield return operation;
		}

		private IEnumerator SetCurtain(int index, Image image, float runtime, float alpha, System.Action<bool> callback)
		{
            // Taking a new id makes any earlier fade on this curtain leave its loop on its next
            // frame and skip the final set.
            int id = ++ids[index];
			float counterTime = 0;
			Color colorFrom = image.color;
			if (alpha > 0)
            {
                image.gameObject.SetActive(true);
            }

			// With a runtime of 0 or less the loop is skipped and the target alpha is set at once.
			while(id == ids[index] && counterTime < runtime)
			{
				counterTime += Time.deltaTime;
				// Linear in alpha; halfway through, a fade from 0 to 1 gives 0.5. It may overshoot
				// slightly on the last frame, and the target is set once the loop ends.
				image.color = new Color(colorFrom.r, colorFrom.g, colorFrom.b, colorFrom.a + (alpha - colorFrom.a) * counterTime / runtime);
				yield return null;
			}

            if(id == ids[index])
            {
                image.color = new Color(colorFrom.r, colorFrom.g, colorFrom.b, alpha);
                if(alpha == 0)
                {
                    image.gameObject.SetActive(false);
                }
            }

            if(callback != null)
            {
                callback.Invoke(id == ids[index]);
            }
		}
	}
}
