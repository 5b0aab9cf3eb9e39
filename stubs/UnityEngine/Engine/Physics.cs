// Stand-in for the Unity engine: Collider (no physics is simulated; trigger messages are never sent).
namespace UnityEngine
{
	public class Collider : Component
	{
		public Collider() { }
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Bounds bounds => new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
	}

	public class BoxCollider : Collider
	{
		public BoxCollider() { }
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}
}
