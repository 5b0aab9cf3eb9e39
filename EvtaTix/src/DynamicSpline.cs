/*
 * Moves the first and last control points of a Curvy spline to the given ends with z set to 0. The
 * second and second-to-last points are then shifted so they keep the offsets from their endpoints
 * recorded in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using FluffyUnderware.Curvy;

[RequireComponent(typeof(CurvySpline))]
public class DynamicSpline : MonoBehaviour 
{
	#region Public fields
	public string _contentID;

	public bool NoOrientation = false;
	
	public CurvyController.OrientationAxisEnum Orientation;
	
	public float Speed;
	#endregion
	
	#region Private fields
	[SerializeField]
	private List<Transform> _controlPoints;

	private List<Vector3> _originalPositions;

	private int _totalControlPoints;
	#endregion
	
	#region Monobehavior methods
	void Awake()
	{
		_totalControlPoints = _controlPoints.Count;
		_originalPositions = new List<Vector3>();
		foreach (Transform controlPoint in _controlPoints)
		{
			// World positions at Awake are the reference for those offsets.
			_originalPositions.Add(controlPoint.transform.position);
		}
	}
	#endregion
	
	#region Public methods
	public void Init(Vector3 startPosition, Vector3 endPosition)
	{
		//Kill z environment
		startPosition.z = endPosition.z = 0;

		_controlPoints[0].position = startPosition;
		_controlPoints[_totalControlPoints - 1].position = endPosition;
		
		RepositionSpline();
	}
	#endregion
	
	#region Private methods
	/// <summary>
	/// The four indices used here are distinct only with four or more control points. Example:
	/// originals p0=(0,0), p1=(1,1) and a new start at (5,5) give p1=(6,6).
	/// </summary>
	private void RepositionSpline()
	{
		_controlPoints[_totalControlPoints - 2].position = _originalPositions[_totalControlPoints - 2] - _originalPositions[_totalControlPoints - 1] + _controlPoints[_totalControlPoints - 1].position;
		_controlPoints[1].position = _originalPositions[1] - _originalPositions[0] + _controlPoints[0].position;
	}
	#endregion
}
