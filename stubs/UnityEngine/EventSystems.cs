// Stand-in for the Unity engine (UnityEngine.EventSystems): UIBehaviour, the base of the UI
// components; the game names the namespace and uses nothing else from it.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
	}
}
