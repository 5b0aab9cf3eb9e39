// Stand-in for the Unity engine: Camera (no drawing; point conversions between world, viewport and screen
// from the camera's transform, Screen size, and its orthographic size or field of view).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float _aspect = -1f;

		public Camera() { }

		// The first enabled camera tagged "MainCamera"; if there is none, the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera any = null;
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (!c.isActiveAndEnabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					// With no enabled camera tagged MainCamera, this stub falls back to the first
					// enabled camera, while Unity's Camera.main returns null in that case.
					if (any == null) any = c;
				}
				return any;
			}
		}

		/// <summary>
		/// Unity's Camera.current is the camera currently rendering and is null outside rendering;
		/// this stub always returns main.
		/// </summary>
		public static Camera current => main;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public int pixelWidth => Math.Max(1, (int)(Screen.width * rect.width));
		public int pixelHeight => Math.Max(1, (int)(Screen.height * rect.height));
		public Rect pixelRect => new Rect(Screen.width * rect.x, Screen.height * rect.y, pixelWidth, pixelHeight);

		public float aspect
		{
			get => _aspect > 0f ? _aspect : (float)pixelWidth / pixelHeight;
			set => _aspect = value;
		}

		Vector3 Position => transform != null ? transform.position : Vector3.zero;
		Quaternion Rotation => transform != null ? transform.rotation : Quaternion.identity;

		// Half the visible height at distance z along the view direction.
		float HalfHeight(float z) => orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(Rotation) * (position - Position);
			float hh = HalfHeight(local.z);
			if (hh == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / (2f * hh * aspect) + 0.5f, local.y / (2f * hh) + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float hh = HalfHeight(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * hh * aspect, (position.y - 0.5f) * 2f * hh, position.z);
			return Position + Rotation * local;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position) =>
			new Vector3(pixelRect.x + position.x * pixelWidth, pixelRect.y + position.y * pixelHeight, position.z);

		public Vector3 ScreenToViewportPoint(Vector3 position) =>
			new Vector3((position.x - pixelRect.x) / pixelWidth, (position.y - pixelRect.y) / pixelHeight, position.z);

		public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
	}
}
