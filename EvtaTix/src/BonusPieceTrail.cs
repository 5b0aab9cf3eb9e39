/*
 * Moves this object a fixed offset in a move side's direction, shows the child trail named after
 * the piece color, and destroys itself after a delay once it arrives; disabling it hides that
 * child.
 */
using System.Collections.Generic;
using EvtaTix.Constants;
using EvtaTix.Match.Core;
using UnityEngine;

public class BonusPieceTrail : MonoBehaviour
{
	[SerializeField]
	private int _maximumX;

	[SerializeField]
	private int _maximumY;

	[SerializeField]
	private List<GameObject> _colorTrails;

	[SerializeField]
	private float _coolOffPeriod;

	private GameObject _currentColorTrail;

	public void Init(Side moveSide, BoardPieceColor color)
	{
		// If no child matches, the trail stays invisible but the movement still runs.
		_currentColorTrail = _colorTrails.Find((GameObject x) => x.name == color.ToString());
		if (_currentColorTrail != null)
		{
			_currentColorTrail.SetActive(value: true);
		}
		// The side's column and row offsets scale the serialized maxima into the target offset.
		Vector3 destination = base.transform.position + new Vector3(_maximumX * GravityUtils.OffsetCol(moveSide), _maximumY * GravityUtils.OffsetRow(moveSide));
		float time = (destination - base.transform.position).magnitude / Constants.BonusTrailMoveSpeed;
		LeanTween.move(base.gameObject, destination, time).setEase(LeanTweenType.easeOutCubic).setOnComplete(OnReachDestination);
	}

	private void OnDisable()
	{
		if (_currentColorTrail != null)
		{
			_currentColorTrail.SetActive(value: false);
			_currentColorTrail = null;
		}
	}

	private void OnReachDestination()
	{
		// The object stays at its destination for _coolOffPeriod seconds before removal.
		GameObjectExtension.Destroy(base.gameObject, _coolOffPeriod);
	}
}
