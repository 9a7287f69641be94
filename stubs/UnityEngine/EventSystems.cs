// Stand-in for the Unity engine: the UI event system (UnityEngine.EventSystems). The Player
// delivers pointer events; selection is kept here.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

	public class PointerEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }
		public InputButton button;
	}

	public class EventSystem : Behaviour
	{
		static EventSystem cur;
		// Unity puts an EventSystem in every scene with a canvas; scenes are not files here, so the
		// first use makes one when the scene has none.
		public static EventSystem current
		{
			get
			{
				if (cur == null) cur = Object.FindObjectOfType<EventSystem>();
				if (cur == null) cur = new GameObject("EventSystem").AddComponent<EventSystem>();
				return cur;
			}
		}
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
	}
}
