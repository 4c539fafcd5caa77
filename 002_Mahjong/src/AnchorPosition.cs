/*
 * Keeps objects pinned to screen edges in world space. Each instance in play mode adds itself to a
 * shared static list in Start. It then starts coroutines that, once per frame, watch the screen
 * resolution, the camera's orthographic size or its own position. When a watched value changes,
 * RefreshAnchor converts the screen's top-right corner to world space and hands it to every
 * registered anchor. Each anchor then moves along the axes it is set to follow. Awake creates the
 * list, so it must run before any Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AnchorPosition : MonoBehaviour {
	public enum AnchorVertical {Top, Center, Bottom};
	public enum AnchorHorizontal {Left, Center, Right}
	public bool editMode = true;
	public AnchorVertical anchorVertical = AnchorVertical.Center;		
	public AnchorHorizontal anchorHorizontal = AnchorHorizontal.Center;
	public bool monitorSizeScreen = true;
	public bool monitorCameraSize;
	public Camera mainCamera;
	public Vector3 anchor;
	public Vector2 screenSize;

	Transform node;
	AnchorVertical mVertical;
	AnchorHorizontal mHorisontal;

	/// <summary>
	/// Shared by all instances, so one refresh repositions every anchor.
	/// </summary>
	static List<AnchorPosition> anchorsList;
	/// <summary>
	/// The shared flag lets a Start skip the screen-size watcher when it is already set, even if
	/// that earlier instance had monitorSizeScreen off.
	/// </summary>
	static bool monitorIsRunning;

	void Awake() {
		if (mainCamera == null) {
			mainCamera = Camera.main;
		}
		mVertical = anchorVertical;
		mHorisontal = anchorHorizontal;
		node = transform;
		monitorIsRunning = false;
		if (anchorsList == null) {
			anchorsList = new List<AnchorPosition>();
		}
	}

	void OnDestroy() {
		anchorsList.Remove(this);
	}


	// Use this for initialization
	void Start () {
		if (Application.isPlaying) {
			anchorsList.Add(this);
			if (!monitorIsRunning) {
				if (monitorSizeScreen) {
					StartCoroutine(MonitorScreenSize());
				}
				monitorIsRunning = true;
			}
			if (monitorCameraSize) {
				StartCoroutine(MonitorCameraSize());
			}
			StartCoroutine(MonitorPosition());
		}
	}

	/// <summary>
	/// If anything moves this object, all anchors are refreshed, which pulls it back to its
	/// anchored spot on the next frame.
	/// </summary>
	IEnumerator MonitorPosition() {
		Vector3 v = transform.position;
		while (true) {
			yield return null;
			if (v != transform.position) {
				RefreshAnchor(Screen.width, Screen.height);
				v = transform.position;
			}
		}
	}

	IEnumerator MonitorCameraSize() {
		float v = mainCamera.orthographicSize;
		while (true) {
			yield return null;
			if (v != mainCamera.orthographicSize) {
				RefreshAnchor(Screen.width, Screen.height);
				v = mainCamera.orthographicSize;
			}
		}
	}

	IEnumerator MonitorScreenSize () {
		// Starting from zero makes the first frame always count as a change, so anchors are placed
		// right away.
		int width = 0, height = 0;
		while (true) {
			yield return null;

			if (width != Screen.width || height != Screen.height) {
				width = Screen.width;
				height = Screen.height;
				RefreshAnchor(width, height);
			}
		}
	}

	void RefreshAnchor(int width, int height) {
		// With an orthographic camera, z = 0 does not change the world x and y of the screen
		// corner.
		Vector3 v = mainCamera.ScreenToWorldPoint(new Vector3(width, height, 0));
		for (int i = 0; i < anchorsList.Count; i++) {
			// Assigning to a Vector2 drops z, keeping only the world x and y of the top-right
			// corner.
			anchorsList[i].screenSize = v;
			anchorsList[i].RestorePosition();
		}
	}

	

	/// <summary>
	/// Bottom and Left use the negated corner as the far edge, which assumes the view is centred on
	/// the world origin. Example: screenSize.y 5 and anchor.y 1 give y 4 for Top and -4 for Bottom.
	/// Center leaves that axis unchanged.
	/// </summary>
	void RestorePosition () {
		Vector3 p = node.position;
		switch (anchorVertical) {
		case AnchorVertical.Top:
			p.y = screenSize.y - anchor.y;
			break;
		case AnchorVertical.Bottom:
			p.y = -screenSize.y + anchor.y;
			break;
		default:
			break;
		}
		switch (anchorHorizontal) {
		case AnchorHorizontal.Left:
			p.x = -screenSize.x + anchor.x;
			break;
		case AnchorHorizontal.Right:
			p.x = screenSize.x - anchor.x;
			break;
		default:
			break;
		}

		node.position = p;
	}

	Vector3 GetVectorAnchor(Vector3 position) {
		Vector3 v = position;
		switch (anchorVertical) {
		case AnchorVertical.Top:
			v.y = screenSize.y - position.y;
			break;
		case AnchorVertical.Bottom:
			v.y = screenSize.y + position.y;
			break;
		default:
			break;
		}
		switch (anchorHorizontal) {
		case AnchorHorizontal.Left:
			v.x = screenSize.x + position.x;
			break;
		case AnchorHorizontal.Right:
			v.x = screenSize.x - position.x;
			break;
		default:
			break;
		}

		return v;
	}
}
