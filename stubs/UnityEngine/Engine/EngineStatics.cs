// Stand-in for the Unity engine: resets the static state of the Engine/ stand-ins (for UnityEngine.StandIn.Engine.Reset).
namespace UnityEngine.StandIn
{
	internal static class EngineStatics
	{
		internal static void Reset()
		{
			AudioListener.ResetStatics();
			GUI.skin = null;
			GUI.color = GUI.backgroundColor = GUI.contentColor = Color.white;
			GUI.enabled = true;
			GUI.changed = false;
		}
	}
}
