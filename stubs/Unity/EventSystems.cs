// Stand-in for Unity's EventSystems: UIBehaviour, EventSystem, event data, the handler interfaces and ExecuteEvents (no raycasting).
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() => isActiveAndEnabled;
		public bool IsDestroyed() => this == null;
		protected virtual void OnRectTransformDimensionsChange() { }
		protected virtual void OnTransformParentChanged() { }
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_Systems = new List<EventSystem>();
		GameObject m_Selected;

		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject => m_Selected;
		public GameObject firstSelectedGameObject { get; set; }
		public bool sendNavigationEvents { get; set; } = true;
		public int pixelDragThreshold { get; set; } = 10;
		public bool alreadySelecting { get; private set; }

		internal static void ResetStatic() { s_Systems.Clear(); current = null; }
		protected override void OnEnable() { s_Systems.Add(this); if (current == null) current = this; }
		protected override void OnDisable() { s_Systems.Remove(this); if (current == this) current = s_Systems.Count > 0 ? s_Systems[0] : null; }

		// Whether the pointer is over UI is what the host says (Engine.PointerOverGameObject): there is no raycasting.
		public bool IsPointerOverGameObject() => Engine.PointerOverGameObject;
		/// <summary>
		/// The pointerId argument is ignored here, whereas Unity asks the current input module
		/// about that specific pointer.
		/// </summary>
		public bool IsPointerOverGameObject(int pointerId) => Engine.PointerOverGameObject;

		public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			// A call made while a selection is already in progress returns silently here, whereas
			// Unity logs an error before returning.
			if (alreadySelecting || selected == m_Selected) return;
			alreadySelecting = true;
			ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.deselectHandler);
			m_Selected = selected;
			ExecuteEvents.Execute(m_Selected, pointer, ExecuteEvents.selectHandler);
			alreadySelecting = false;
		}
	}

	public abstract class AbstractEventData
	{
		protected bool m_Used;
		public virtual bool used => m_Used;
		public virtual void Use() { m_Used = true; }
		public virtual void Reset() { m_Used = false; }
	}

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem) { currentEventSystem = eventSystem; }
		public EventSystem currentEventSystem { get; }
		public GameObject selectedObject { get { return currentEventSystem != null ? currentEventSystem.currentSelectedGameObject : null; } set { currentEventSystem?.SetSelectedGameObject(value, this); } }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }
		public enum FramePressState { Pressed = 0, Released = 1, PressedAndReleased = 2, NotChanged = 3 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		/// <summary>
		/// pointerId starts at 0 here, whereas Unity's PointerEventData constructor sets it to -1.
		/// </summary>
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public Vector2 scrollDelta { get; set; }
		public InputButton button { get; set; }
		public int clickCount { get; set; }
		public float clickTime { get; set; }
		public bool dragging { get; set; }
		public bool eligibleForClick { get; set; }
		public bool useDragThreshold { get; set; } = true;
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject rawPointerPress { get; set; }
		public GameObject lastPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public List<GameObject> hovered = new List<GameObject>();
		public bool IsPointerMoving() => delta.sqrMagnitude > 0f;
		public bool IsScrolling() => scrollDelta.sqrMagnitude > 0f;
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

	// Sends an event to the handlers on a GameObject, as the input module would; the host uses it to press buttons.
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		/// <summary>
		/// Event data of the wrong type becomes null here and reaches the handler as null. Unity's
		/// ExecuteEvents instead throws an ArgumentException naming the type it expected.
		/// </summary>
		static T Pointer<T>(BaseEventData d) where T : BaseEventData => d as T;
		public static EventFunction<IPointerEnterHandler> pointerEnterHandler => (h, d) => h.OnPointerEnter(Pointer<PointerEventData>(d));
		public static EventFunction<IPointerExitHandler> pointerExitHandler => (h, d) => h.OnPointerExit(Pointer<PointerEventData>(d));
		public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, d) => h.OnPointerDown(Pointer<PointerEventData>(d));
		public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, d) => h.OnPointerUp(Pointer<PointerEventData>(d));
		public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick(Pointer<PointerEventData>(d));
		public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag => (h, d) => h.OnInitializePotentialDrag(Pointer<PointerEventData>(d));
		public static EventFunction<IBeginDragHandler> beginDragHandler => (h, d) => h.OnBeginDrag(Pointer<PointerEventData>(d));
		public static EventFunction<IDragHandler> dragHandler => (h, d) => h.OnDrag(Pointer<PointerEventData>(d));
		public static EventFunction<IEndDragHandler> endDragHandler => (h, d) => h.OnEndDrag(Pointer<PointerEventData>(d));
		public static EventFunction<IDropHandler> dropHandler => (h, d) => h.OnDrop(Pointer<PointerEventData>(d));
		public static EventFunction<IScrollHandler> scrollHandler => (h, d) => h.OnScroll(Pointer<PointerEventData>(d));
		public static EventFunction<ISelectHandler> selectHandler => (h, d) => h.OnSelect(d);
		public static EventFunction<IDeselectHandler> deselectHandler => (h, d) => h.OnDeselect(d);
		public static EventFunction<ISubmitHandler> submitHandler => (h, d) => h.OnSubmit(d);
		public static EventFunction<ICancelHandler> cancelHandler => (h, d) => h.OnCancel(d);

		// Only enabled behaviours on an active object receive events.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy) return false;
			bool any = false;
			foreach (var c in target.GetComponents<Component>())
				if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
				{
					any = true;
					try { functor(h, eventData); }
					catch (System.Exception e) { Debug.LogException(e); }
				}
			return any;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
				if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
			return null;
		}

		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			if (go == null || !go.activeInHierarchy) return false;
			foreach (var c in go.GetComponents<Component>()) if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)) return true;
			return false;
		}

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
				if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
			return null;
		}
	}
}
