/*
 * Keeps the horizontal view at least as wide as the base aspect ratio. When the screen is narrower
 * than that, it enlarges the orthographic size. The size is recomputed only when the resolution
 * changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraWidthCorrection : MonoBehaviour
{
	public Camera cameraCorrect;
	[SerializeField]
	private int heightBase = 1080;
	[SerializeField]
	private int widthBase = 1920;

	public float defaultSize;
	private int width;
	private int height;
	private float minAspectRatio;

	// Use this for initialization
	void Awake () {
		if (cameraCorrect == null) {
			cameraCorrect = GetComponent<Camera>();
			// The default size is captured only when the camera is found here; otherwise it comes
			// from the Inspector.
			defaultSize = cameraCorrect.orthographicSize;
		}
		minAspectRatio = (float)widthBase / (float)heightBase;
	}

	void Update () {
		if (width != Screen.width || height != Screen.height) {
			width = Screen.width;
			height = Screen.height;
			float aspectRatio = (float)width / (float)height;
			if (aspectRatio < minAspectRatio) {
				// Example: a 4:3 screen (1.333) against a 1.778 minimum with defaultSize 5 gives 5
				// × 1.333 ≈ 6.67.
				cameraCorrect.orthographicSize = defaultSize * (minAspectRatio / aspectRatio);
			} else {
				cameraCorrect.orthographicSize = defaultSize;
			}
		}
	}
}
