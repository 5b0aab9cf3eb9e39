// Stand-in for the Unity engine: the UnityEngine.AI namespace (navigation is not used; one placeholder type
// so that `using UnityEngine.AI;` compiles).
namespace UnityEngine.AI
{
	public class NavMeshAgent : Behaviour
	{
		public NavMeshAgent() { }
		public bool isStopped { get; set; } = true;
		public float speed { get; set; } = 3.5f;
		public bool SetDestination(Vector3 target) => false;
	}
}
