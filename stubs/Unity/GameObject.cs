// Stand-in for Unity's GameObject: name, tag, layer, active state, components, Find.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityStandIn;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal int m_SceneHandle;
		internal bool m_IsAsset, m_Dying;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_IsAsset = asset;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.Register(this);
		}

		public Transform transform => m_Transform;
		public GameObject gameObject => this;
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, and null becomes "Untagged". Unity rejects tags
		/// that are not defined in the project's tag list with an error.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		public bool isStatic { get; set; }
		public bool CompareTag(string tag) => m_Tag == tag;
		public Scene scene => new Scene(m_Transform.root.gameObject.m_SceneHandle);

		public bool activeSelf => m_ActiveSelf;
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return !m_Destroyed;
			}
		}
		[Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		// True when the object takes part in the frame loop (active, not a prefab asset).
		internal bool IsLive => activeInHierarchy && !m_Transform.root.gameObject.m_IsAsset;

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			bool was = IsLive;
			m_ActiveSelf = value;
			if (was != IsLive) Engine.LiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType);

		public T GetComponent<T>() { foreach (var c in m_Components) if (c is T t && !c.m_Destroyed) return t; return default(T); }
		public Component GetComponent(Type type) { foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c; return null; }
		public Component GetComponent(string type) { foreach (var c in m_Components) if (c.GetType().Name == type && !c.m_Destroyed) return c; return null; }
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }

		public T[] GetComponents<T>() => Collect<T>(this, false, false, true).ToArray();
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(Collect<T>(this, false, false, true)); }
		public Component[] GetComponents(Type type) => Collect<Component>(this, false, false, true).FindAll(type.IsInstanceOfType).ToArray();

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) { var l = Collect<T>(this, true, includeInactive, false); return l.Count > 0 ? l[0] : default(T); }
		public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
		public Component GetComponentInChildren(Type type, bool includeInactive) => Collect<Component>(this, true, includeInactive, false).Find(type.IsInstanceOfType);
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => Collect<T>(this, true, includeInactive, true).ToArray();
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(Collect<T>(this, true, includeInactive, true)); }
		public void GetComponentsInChildren<T>(List<T> result) => GetComponentsInChildren(false, result);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Collect<Component>(this, true, includeInactive, true).FindAll(type.IsInstanceOfType).ToArray();

		public T GetComponentInParent<T>() { var l = CollectParents<T>(false, false); return l.Count > 0 ? l[0] : default(T); }
		public T GetComponentInParent<T>(bool includeInactive) { var l = CollectParents<T>(includeInactive, false); return l.Count > 0 ? l[0] : default(T); }
		public Component GetComponentInParent(Type type) => CollectParents<Component>(false, true).Find(type.IsInstanceOfType);
		public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
		public T[] GetComponentsInParent<T>(bool includeInactive) => CollectParents<T>(includeInactive, true).ToArray();

		internal static List<T> Collect<T>(GameObject go, bool children, bool includeInactive, bool all)
		{
			var result = new List<T>();
			Walk(go, children, includeInactive, all, result, true);
			return result;
		}
		// The object searched from is always searched; its children only while active, unless includeInactive.
		static bool Walk<T>(GameObject go, bool children, bool includeInactive, bool all, List<T> result, bool root = false)
		{
			if (children && !includeInactive && !root && !go.activeInHierarchy) return false;
			foreach (var c in go.m_Components)
				if (c is T t && !c.m_Destroyed) { result.Add(t); if (!all) return true; }
			if (children)
				foreach (var child in go.m_Transform.m_Children)
					if (Walk(child.m_GameObject, true, includeInactive, all, result) && !all) return true;
			return false;
		}
		List<T> CollectParents<T>(bool includeInactive, bool all)
		{
			var result = new List<T>();
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
				foreach (var c in t.m_GameObject.m_Components)
					if (c is T x && !c.m_Destroyed) { result.Add(x); if (!all) return result; }
			}
			return result;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var c in m_Components.ToArray())
				if (c is MonoBehaviour mb && !c.m_Destroyed) received |= Engine.CallByName(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// The options argument is ignored, so a broadcast that reaches no receiver never logs
			// an error. Unity logs one under RequireReceiver.
			foreach (var mb in GetComponentsInChildren<MonoBehaviour>()) Engine.CallByName(mb, methodName, parameter);
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// Every level is sent DontRequireReceiver whatever options says, so a missing receiver
			// is never reported. Unity reports it under RequireReceiver.
			for (Transform t = m_Transform; t != null; t = t.m_Parent) t.m_GameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		public static GameObject Find(string name) => Engine.FindGameObject(name);
		public static GameObject FindWithTag(string tag) { var a = FindGameObjectsWithTag(tag); return a.Length > 0 ? a[0] : null; }
		public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.LiveObjects().FindAll(g => g.activeInHierarchy && g.m_Tag == tag).ToArray();
		/// <summary>
		/// Only an empty object named after the primitive is made, with just its Transform. Unity
		/// also adds a mesh filter, a renderer and a matching collider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());
	}
}
