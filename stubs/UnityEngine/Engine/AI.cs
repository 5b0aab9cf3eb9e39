// Stand-in for the Unity engine: the UnityEngine.AI namespace (navigation is not used; one placeholder type
// so that `using UnityEngine.AI;` compiles).
namespace UnityEngine.AI
{
	public class NavMeshAgent : Behaviour
	{
		public NavMeshAgent() { }
		public float speed { get; set; } = 3.5f;
	}
}
