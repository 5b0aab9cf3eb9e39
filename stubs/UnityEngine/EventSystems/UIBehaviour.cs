// Stand-in for the Unity engine: UnityEngine.EventSystems.UIBehaviour, the MonoBehaviour base of the uGUI components.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }

		/// <summary>True when the component is enabled and its GameObject active in the hierarchy.</summary>
		public virtual bool IsActive() => isActiveAndEnabled;

		public bool IsDestroyed() => this == null;
	}
}
