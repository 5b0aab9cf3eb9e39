/*
 * On start, centres this camera on its parent, limits it to the Scrim layer and copies the main
 * camera's field of view.
 */
using UnityEngine;

public class ScrimCamera : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	    transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
	    Camera  camera = GetComponent<Camera>();
        camera.cullingMask = LayerMask.GetMask("Scrim");
	    camera.fieldOfView = Camera.main.fieldOfView;
	}
}
