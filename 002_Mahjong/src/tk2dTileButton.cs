using UnityEngine;
using System;
/*
Copies the _Toolkit/Tools/Button functionality, but for 2D objects.
*/





[AddComponentMenu("2D Toolkit/GUI/tk2dTileButton")]
public class tk2dTileButton : MonoBehaviour {

	public Camera 	viewCamera;		// camera used to see button - will default to use with one tagged MainCamera
	
	// buttonEnabled
	public bool 	buttonEnable;

	bool			buttonPressed;

    public event Action<object> OnClickUp;
    public event Action<object> OnClickDown;

    public bool Enabled{
        get { return buttonEnable; }
        set { buttonEnable = value; }
    }

    /// <summary>
    /// Fires down then up without checking input or buttonEnable.
    /// </summary>
    public void SendPress()
    {
        Down();
        Up();
    }

    /// <summary>
    /// Handlers run before buttonPressed changes, so they see the old state.
    /// </summary>
    public void Down() { 
        if (OnClickDown != null)
            OnClickDown(this);
        buttonPressed = true;
    }

    public void Up() {
        if (OnClickUp != null)
            OnClickUp(this);
        buttonPressed = false;
    }

	void Start() {
		if (viewCamera == null) {
			viewCamera = Camera.main;
		}
		// Add a collider if we don't have one
		if (GetComponent<Collider>() == null) {
			BoxCollider bc = gameObject.AddComponent<BoxCollider>();
			Vector3 temp = bc.size;
			// Only the depth is set; x and y keep their size from creation.
			temp.z = 0.2f;
			bc.size = temp;
		}
	}

	void Update() {
     
        if (buttonEnable)
        {
            // A press starts only when no press is already active.
            if (!buttonPressed && Input.GetMouseButtonDown(0))
            {
                Ray ray = viewCamera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hitInfo;
                // The second ray stops 0.01 short of the hit, so it counts only colliders in front
                // of the button.
                if (GetComponent<Collider>().Raycast(ray, out hitInfo, 100000000.0f) == true 
                        // check for occlusion here (can cause problems if button on same layer as tilemap)
                        && Physics.Raycast(ray, hitInfo.distance-0.01f) == false) 
                {
                    Down();
                }
            }

            // if button was pressed we look for a mouse up, regardless of whether the finger stayed over the button
            if (buttonPressed && Input.GetMouseButtonUp(0)) {
                Up();
            }
        }
	}
}
