// Stand-in for Unity's UnityEngine.EventSystems: the pointer handler interfaces and UIBehaviour.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public class BaseEventData
	{
	}

	/// <summary>
	/// PointerEventData here carries only position and can be created without an event system,
	/// unlike Unity, whose constructor takes an EventSystem and which also holds button, press
	/// position and raycast data.
	/// </summary>
	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
	}
}
