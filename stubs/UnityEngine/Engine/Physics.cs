// Stand-in for the Unity engine: Collider (no physics is simulated; trigger messages are never sent).
namespace UnityEngine
{
	public class Collider : Component
	{
		public Collider() { }
		public bool enabled { get; set; } = true;
		public Bounds bounds => new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
	}
}
