/*
 * Moves Terrain along world Z each frame. Mouse-wheel input is scaled by Sensitivity and frame
 * time, and the first touch's vertical drag is applied at half its pixel delta.
 */
using UnityEngine;

public class MapScroller : MonoBehaviour {

	public GameObject Terrain;

	public float Sensitivity = 500.0f;

	void Start () {
		
	}
	
	void Update () {
		Terrain.transform.position += new Vector3(0.0f, 0.0f, Input.GetAxis("Mouse ScrollWheel") * Sensitivity * Time.deltaTime);
		if (Input.touchCount > 0) {
			if (Input.GetTouch(0).phase == TouchPhase.Moved) {
				var delta = Input.GetTouch(0).deltaPosition;
				Terrain.transform.position += new Vector3(0.0f, 0.0f, delta.y / 2.0f);
			}
		}
	}
}
