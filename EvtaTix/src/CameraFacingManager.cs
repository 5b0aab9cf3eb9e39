using UnityEngine;

[ExecuteInEditMode]
public class CameraFacingManager : MonoBehaviour
{

	public float DistanceThreshold = 200f;

	private Transform _targetCamera;
	private float _DistanceSquared;
	private Transform[] _CameraFacingTransforms;

	// Use this for initialization
	private void Awake()
	{
		_targetCamera = Camera.main != null ? Camera.main.transform : null;

		// Tagged objects are gathered once here, so ones tagged or created later are never turned.
		GameObject[] taggedObjects = GameObject.FindGameObjectsWithTag("CameraFace");
		int count = taggedObjects.Length;

		if (count > 0)
		{
			_DistanceSquared = DistanceThreshold * DistanceThreshold;
			_CameraFacingTransforms = new Transform[count];

			for (int i = 0; i < count; i++)
				_CameraFacingTransforms[i] = taggedObjects[i].transform;
		}

		if (_targetCamera == null)
			Debug.Log("Target camera not set in CameraFacingManager!");
	}

	// Update is called once per frame
	private void Update()
	{
		if (_targetCamera == null || _CameraFacingTransforms == null)
			return;

		// Update the distance theshold just in case it was changed in the manager Update
		_DistanceSquared = DistanceThreshold * DistanceThreshold;

		foreach (Transform t in _CameraFacingTransforms)
		{
			// Gathered objects may have been destroyed since Awake, so their entries compare equal
			// to null.
			if (t == null)
				continue;

			// Squared distance avoids a square root per object; with the default 200, objects
			// nearer than 200 units (squared 40000) turn, and those at exactly 200 or beyond stay
			// as they are.
			if ((t.position - _targetCamera.position).sqrMagnitude < _DistanceSquared)
				t.LookAt(_targetCamera);
		}
	}
}
