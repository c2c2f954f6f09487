/*
 * Renders the camera on this object into a texture the caller supplies, on request. The camera is
 * found once in Awake. Each Render call sizes the orthographic view from the parent's scale, turns
 * the object on for one manual render, then turns it off and detaches the texture.
 */
using UnityEngine;

public class BackgroundPlaneCameraScript : MonoBehaviour {
	
	private Camera backgroundPlaneCamera;
	private bool initialized = false;
	
	void Awake() {
		backgroundPlaneCamera = GetComponent<Camera>();
		if(backgroundPlaneCamera == null) {
			Debug.LogError("Camera component not found");
			return;
		}
		initialized = true;
	

	}
	
	void SetUp() {
		Vector3 planeScale = transform.parent.localScale; // the plane is parented to the ar camera rig;
		
		// Example: a parent scale of (4, 1, 2) gives an aspect of 2 and an orthographicSize of 2.
		backgroundPlaneCamera.aspect = planeScale.x/planeScale.z;

		backgroundPlaneCamera.orthographicSize = planeScale.z;

		transform.localPosition = new Vector3( 0, 1.1f*backgroundPlaneCamera.nearClipPlane, 0);
	}

	public float GetAspect() {
		Vector3 planeScale = transform.parent.localScale; // the plane is parented to the ar camera rig;

		return planeScale.x/planeScale.z;
	}
	
	public void Render(ref RenderTexture tex) {
		if(!initialized) return;
		SetUp();
		backgroundPlaneCamera.targetTexture = tex;
		gameObject.SetActive(true);
		backgroundPlaneCamera.enabled = true;
		backgroundPlaneCamera.Render();
		backgroundPlaneCamera.enabled = false;
		gameObject.SetActive(false);
		backgroundPlaneCamera.targetTexture = null;
	}
}
