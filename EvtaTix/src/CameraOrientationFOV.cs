/*
 * Works out, once at start, a perspective field of view and orthographic sizes for portrait and
 * landscape from the screen size and a grid of slots. It then applies the portrait or landscape
 * value to MainCamera according to _currentOrientation.
 */
using UnityEngine;

public class CameraOrientationFOV : MonoBehaviour {

	public Camera MainCamera;

	private float _landscapeFOV;
	private float _orthographicScaleFactor;
	private float _portraitSize;
	private float _landscapeSize;
	private DeviceOrientation _currentOrientation;

	public int SlotSize = 100;
	public int VisibleSlots = 9;
	public int Margin = 10;
	public float PortraitFOV = 50.0f;

	void Start () {
		var shortSide = Mathf.Min(Screen.width, Screen.height);
		var longSide = Mathf.Max(Screen.width, Screen.height);
		// The landscape view is narrowed by the screen aspect; for example, 50 × 1080/1920 gives
		// 28.125.
		_landscapeFOV = PortraitFOV * ((float)shortSide / (float)longSide);
		// With the defaults, 9 slots of 100 plus two margins of 10 span 920 units, so a 1080-pixel
		// short side gives about 1.174.
		_orthographicScaleFactor = (float)shortSide / (float)(SlotSize * VisibleSlots + 2 * Margin);
		// Orthographic size is half the view height in slot units; for example, 1920 / (2 × 1.174
		// × 100) is about 8.18.
		_portraitSize = longSide / (2.0f * _orthographicScaleFactor * SlotSize);
		_landscapeSize = shortSide / (2.0f * _orthographicScaleFactor * SlotSize);
		SetCurrentOrientation();
	}

	void Update () {

	}

	void SetCurrentOrientation () {
		_currentOrientation = DeviceOrientation.Portrait;
		switch (_currentOrientation) {
			case DeviceOrientation.Portrait:
			case DeviceOrientation.PortraitUpsideDown:
				if (MainCamera.orthographic) {
					MainCamera.orthographicSize = _portraitSize;
				} else {
					MainCamera.fieldOfView = PortraitFOV;
				}
				break;
			case DeviceOrientation.LandscapeLeft:
			case DeviceOrientation.LandscapeRight:
				if (MainCamera.orthographic) {
					MainCamera.orthographicSize = _landscapeSize;
				} else {
					MainCamera.fieldOfView = _landscapeFOV;
				}
				break;
		}
	}
}
