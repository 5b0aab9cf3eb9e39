/*
 * Turns this object to face the main camera each frame, in edit mode too, using the camera
 * transform cached once in Start.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAtCamera : MonoBehaviour
{
    public bool RestrictToY = false;
    public bool YForward = false;
    Transform _cameraTrans;
	// Use this for initialization
	void Start ()
	{
	    _cameraTrans = Camera.main.transform;
	}

    public void UpdateTransform()
    {
        if (!RestrictToY)
        {
            transform.LookAt(_cameraTrans.position);
            if (YForward)
            {
                // Tilting about local X points the object's Y axis, rather than Z, at the camera.
                transform.Rotate(new Vector3(1, 0, 0), 90f);    
            }
        }
        else
        {
            // Keeping this object's own height limits the turn to yaw.
            Vector3     pos = new Vector3(_cameraTrans.position.x, transform.position.y, _cameraTrans.position.z);
            transform.LookAt(pos);
        }
    }

	// Update is called once per frame
	void Update ()
	{
        UpdateTransform();
    }
}
