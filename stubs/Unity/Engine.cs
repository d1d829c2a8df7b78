// Stand-in for Unity's engine loop: the host API (UnityStandIn.Engine) and the object registry, life cycle and destroy queue.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityStandIn
{
	public static partial class Engine
	{
		// ---- host settings ----
		/// <summary>Builds a scene's GameObjects by scene name; called by SceneManager when a scene loads.</summary>
		public static Action<string> SceneBuilder;
		/// <summary>Scene names in build order (SceneManager.LoadScene(int), Scene.buildIndex).</summary>
		public static List<string> BuildScenes = new List<string>();
		/// <summary>Folder that Resources.Load reads (src/Resources).</summary>
		public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>Application.persistentDataPath; PlayerPrefs are kept in PlayerPrefs.txt there.</summary>
		public static string DataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
		/// <summary>Before Awake, fill a component's null serialized references (Unity types) with blank objects, as a scene would have set them.</summary>
		public static bool FillSerializedFields = true;
		/// <summary>Write Debug.Log output to the console.</summary>
		public static bool LogToConsole = true;
		/// <summary>What EventSystem.IsPointerOverGameObject answers.</summary>
		public static bool PointerOverGameObject;
		public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<UnityEngine.Object, float>> s_PendingDestroy = new List<KeyValuePair<UnityEngine.Object, float>>();
		static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		internal static int s_Building;
		static float s_FixedAccum;

		// ---- host API ----

		/// <summary>Runs one frame in Unity's order.</summary>
		public static void Frame(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			PollRequests();
			UnityEngine.SceneManagement.SceneManager.ProcessPending();
			RunStarts();
			s_FixedAccum += Time.deltaTime;
			// At most ten fixed steps run per frame, and the surplus stays in s_FixedAccum for
			// later frames; Unity bounds the catch-up by Time.maximumDeltaTime instead of by a
			// step count.
			for (int n = 0; s_FixedAccum >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && n < 10; n++)
			{
				s_FixedAccum -= Time.fixedDeltaTime;
				CallAll(h => h.FixedUpdate);
			}
			CallAll(h => h.Update);
			RunInvokes();
			RunCoroutines(false);
			CallAll(h => h.LateUpdate);
			RunOnGUI();
			RunCoroutines(true);
			RunDestroys();
			s_Objects.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			PlayerPrefs.SaveIfDirty();
			Input.EndFrame();
		}

		/// <summary>Runs frames until the given (scaled) game time has passed.</summary>
		public static void Run(float seconds, float deltaTime = 1f / 30f)
		{
			float end = Time.time + seconds;
			do Frame(deltaTime); while (Time.time < end);
		}

		/// <summary>The app goes to the background (true) or comes back (false): OnApplicationPause on every behaviour, as Unity sends it.</summary>
		public static void SetPaused(bool paused)
		{
			foreach (var g in s_Objects.ToArray())
				if (!g.m_Destroyed && g.IsLive)
					foreach (var c in g.m_Components.ToArray())
						if (c is MonoBehaviour mb && mb.m_Awoken) Call(mb, FindMethod(mb.GetType(), "OnApplicationPause", 1), new object[] { paused });
		}

		/// <summary>Called by Resources.Load for a prefab path that nothing is registered under; returns the prefab (e.g. made with CreatePrefab) or null.</summary>
		public static Func<string, GameObject> PrefabBuilder;

		/// <summary>Makes a prefab that Resources.Load(path) returns: an asset GameObject (no life cycle) to which the host adds components and children.</summary>
		public static GameObject CreatePrefab(string path)
		{
			var go = new GameObject(Path.GetFileName(path), true);
			s_Prefabs[path] = go;
			return go;
		}

		/// <summary>Registers an existing GameObject as the prefab at a Resources path; it leaves the scene and the frame loop.</summary>
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			bool live = prefab.IsLive;
			if (prefab.transform.parent != null) prefab.transform.SetParent(null, false);
			prefab.m_IsAsset = true;
			prefab.m_SceneHandle = 0;
			if (live) LiveChanged(prefab, false);
			s_Prefabs[path] = prefab;
		}
		internal static GameObject GetPrefab(string path) { s_Prefabs.TryGetValue(path, out var g); return g; }

		/// <summary>All GameObjects in loaded scenes (active or not), in creation order.</summary>
		public static List<GameObject> AllGameObjects() => s_Objects.FindAll(g => !g.m_Destroyed && !g.transform.root.gameObject.m_IsAsset);
		/// <summary>The root GameObjects of all loaded scenes.</summary>
		public static List<GameObject> RootGameObjects() => s_Objects.FindAll(g => !g.m_Destroyed && g.transform.parent == null && !g.m_IsAsset);

		/// <summary>Drops every object and all engine state (time, input, scenes, coroutines, prefabs); the settings above stay.</summary>
		public static void Reset()
		{
			foreach (var g in s_Objects) { g.m_Destroyed = true; foreach (var c in g.m_Components) c.m_Destroyed = true; }
			s_Objects.Clear(); s_Behaviours.Clear(); s_StartQueue.Clear(); s_PendingDestroy.Clear(); s_Prefabs.Clear();
			s_Coroutines.Clear(); s_Invokes.Clear(); s_Requests.Clear();
			s_Building = 0; s_FixedAccum = 0f;
			Time.Reset(); Input.Reset(); UnityEngine.SceneManagement.SceneManager.Reset(); Resources.Reset(); PlayerPrefs.Reset();
			UnityEngine.EventSystems.EventSystem.ResetStatic();
			Application.s_Quitting = false;
			Social.Active = null;
			s_GuiPress = s_GuiType = null;
			s_GuiTexts.Clear();
		}

		// ---- registry ----

		internal static void Register(GameObject go)
		{
			go.m_SceneHandle = go.m_IsAsset ? 0 : UnityEngine.SceneManagement.SceneManager.HandleForNewObjects;
			s_Objects.Add(go);
		}

		internal static List<GameObject> LiveObjects() => s_Objects.FindAll(g => !g.m_Destroyed && g.IsLive);

		internal static List<UnityEngine.Object> FindLive(Type type, bool first)
		{
			var result = new List<UnityEngine.Object>();
			foreach (var g in s_Objects)
			{
				if (g.m_Destroyed || !g.IsLive) continue;
				if (type.IsInstanceOfType(g)) result.Add(g);
				else foreach (var c in g.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
				if (first && result.Count > 0) break;
			}
			return result;
		}

		internal static GameObject FindGameObject(string name)
		{
			if (name.IndexOf('/') < 0) return s_Objects.Find(g => !g.m_Destroyed && g.name == name && g.IsLive);
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
			foreach (var g in s_Objects)
			{
				if (g.m_Destroyed || g.name != parts[0] || !g.IsLive || (rooted && g.transform.parent != null)) continue;
				Transform t = parts.Length > 1 ? g.transform.Find(parts[1]) : g.transform;
				if (t != null && t.gameObject.IsLive) return t.gameObject;
			}
			return null;
		}

		internal static int RootSiblingIndex(Transform t)
		{
			int handle = t.gameObject.m_SceneHandle, i = 0;
			foreach (var g in s_Objects)
			{
				if (g == t.gameObject) return i;
				if (!g.m_Destroyed && g.transform.parent == null && g.m_SceneHandle == handle) i++;
			}
			return -1;
		}

		// ---- life cycle ----

		internal sealed class Hooks
		{
			public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit;
		}
		static readonly Dictionary<Type, Hooks> s_Hooks = new Dictionary<Type, Hooks>();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

		internal static Hooks HooksOf(Type t)
		{
			if (s_Hooks.TryGetValue(t, out var h)) return h;
			h = new Hooks
			{
				Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0), Start = FindMethod(t, "Start", 0),
				Update = FindMethod(t, "Update", 0), LateUpdate = FindMethod(t, "LateUpdate", 0), FixedUpdate = FindMethod(t, "FixedUpdate", 0), OnGUI = FindMethod(t, "OnGUI", 0),
				OnDisable = FindMethod(t, "OnDisable", 0), OnDestroy = FindMethod(t, "OnDestroy", 0),
				OnApplicationQuit = FindMethod(t, "OnApplicationQuit", 0),
			};
			s_Hooks[t] = h;
			return h;
		}

		// The most derived method of that name and parameter count, private ones too.
		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.AssemblyQualifiedName + ":" + name + ":" + argCount;
			if (s_Methods.TryGetValue(key, out var m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length == argCount && !mi.IsGenericMethodDefinition) { m = mi; break; }
			s_Methods[key] = m;
			return m;
		}

		internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args = null)
		{
			if (m == null) return null;
			try
			{
				object r = m.Invoke(mb, args);
				if (r is IEnumerator e && !mb.m_Destroyed) StartCoroutine(mb, e, null);
				return r;
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return null;
		}

		internal static bool CallByName(MonoBehaviour mb, string name, object arg)
		{
			Type t = mb.GetType();
			var m = arg != null ? FindMethod(t, name, 1) ?? FindMethod(t, name, 0) : FindMethod(t, name, 0) ?? FindMethod(t, name, 1);
			if (m == null) return false;
			Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { arg });
			return true;
		}

		static void CallAll(Func<Hooks, MethodInfo> pick)
		{
			foreach (var mb in s_Behaviours.ToArray())
				if (mb.m_Started && mb.m_OnEnableCalled && !mb.m_Destroyed) Call(mb, pick(HooksOf(mb.GetType())));
		}

		static void RunStarts()
		{
			var queue = s_StartQueue.ToArray();
			s_StartQueue.Clear();
			foreach (var mb in queue)
			{
				if (mb.m_Destroyed || mb.m_Started) continue;
				if (!mb.m_OnEnableCalled) { s_StartQueue.Add(mb); continue; }
				mb.m_Started = true;
				Call(mb, HooksOf(mb.GetType()).Start);
			}
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			// UI objects always carry a RectTransform (the editor's UI menu makes them so).
			if (type == typeof(RectTransform)) return EnsureRectTransform(go);
			if (typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(type) && !typeof(UnityEngine.EventSystems.EventSystem).IsAssignableFrom(type)) EnsureRectTransform(go);
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
			// DisallowMultipleComponent is not checked, so a second copy of such a type is added
			// here, where Unity refuses it.
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
			c.m_GameObject = go;
			go.m_Components.Add(c);
			if (c is MonoBehaviour mb)
			{
				RegisterBehaviour(mb);
				if (s_Building == 0) ActivateBehaviour(mb);
			}
			return c;
		}

		internal static void RegisterBehaviour(MonoBehaviour mb)
		{
			var h = HooksOf(mb.GetType());
			if (h.Update != null || h.LateUpdate != null || h.FixedUpdate != null || h.OnGUI != null) s_Behaviours.Add(mb);
		}

		internal static RectTransform EnsureRectTransform(GameObject go)
		{
			if (go.m_Transform is RectTransform r) return r;
			Transform old = go.m_Transform;
			var rt = new RectTransform { m_GameObject = go };
			rt.CopyLocal(old);
			rt.m_Parent = old.m_Parent;
			if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
			foreach (var ch in old.m_Children) { ch.m_Parent = rt; rt.m_Children.Add(ch); }
			old.m_Children.Clear();
			old.m_Destroyed = true;
			go.m_Transform = rt;
			go.m_Components[0] = rt;
			return rt;
		}

		internal static void LiveChanged(GameObject go, bool live)
		{
			if (live) { if (s_Building == 0) ActivateTree(go); }
			else DeactivateTree(go);
		}

		// Awake and OnEnable for every live behaviour of the tree that has not had them yet.
		internal static void ActivateTree(GameObject go)
		{
			if (go.m_Destroyed || !go.IsLive) return;
			foreach (var c in go.m_Components.ToArray()) if (c is MonoBehaviour mb) ActivateBehaviour(mb);
			foreach (var ch in go.m_Transform.m_Children.ToArray()) ActivateTree(ch.m_GameObject);
		}

		internal static void ActivateAll()
		{
			foreach (var g in s_Objects.ToArray()) if (g.transform.parent == null) ActivateTree(g);
		}

		static void ActivateBehaviour(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || !mb.m_GameObject.IsLive) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				if (FillSerializedFields) FillFields(mb);
				Call(mb, HooksOf(mb.GetType()).Awake);
			}
			if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.m_GameObject.IsLive)
			{
				mb.m_OnEnableCalled = true;
				Call(mb, HooksOf(mb.GetType()).OnEnable);
				if (!mb.m_Started) s_StartQueue.Add(mb);
			}
		}

		static void DeactivateTree(GameObject go)
		{
			foreach (var c in go.m_Components.ToArray())
				if (c is MonoBehaviour mb)
				{
					StopCoroutines(mb, co => true);
					if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Call(mb, HooksOf(mb.GetType()).OnDisable); }
				}
			foreach (var ch in go.m_Transform.m_Children.ToArray()) DeactivateTree(ch.m_GameObject);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || !mb.m_GameObject.IsLive) return;
			if (mb.m_Enabled) { if (s_Building == 0 || mb.m_Awoken) ActivateBehaviour(mb); }
			else if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Call(mb, HooksOf(mb.GetType()).OnDisable); }
		}

		internal static void CallOnAll(Func<Hooks, MethodInfo> pick, object[] args)
		{
			foreach (var g in s_Objects.ToArray())
				if (!g.m_Destroyed && g.IsLive)
					foreach (var c in g.m_Components.ToArray())
						if (c is MonoBehaviour mb && mb.m_Awoken) Call(mb, pick(HooksOf(mb.GetType())), args);
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(UnityEngine.Object obj, float t) => s_PendingDestroy.Add(new KeyValuePair<UnityEngine.Object, float>(obj, Time.time + t));

		static void RunDestroys()
		{
			var due = s_PendingDestroy.FindAll(p => p.Value <= Time.time);
			s_PendingDestroy.RemoveAll(p => p.Value <= Time.time);
			foreach (var p in due) DestroyNow(p.Key);
		}

		internal static void DestroyNow(UnityEngine.Object obj)
		{
			if ((object)obj == null || obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				if (go.m_Dying) return;
				if (go.IsLive) DeactivateTree(go);
				var tree = GameObject.Collect<Transform>(go, true, true, true);
				foreach (var t in tree) t.m_GameObject.m_Dying = true;
				foreach (var t in tree)
					foreach (var c in t.m_GameObject.m_Components.ToArray())
						if (c is MonoBehaviour mb) EndBehaviour(mb);
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				// What an OnDestroy moved out of the tree (back into a pool) lives on, as in the engine.
				var kept = GameObject.Collect<Transform>(go, true, true, true);
				foreach (var t in tree.Except(kept)) t.m_GameObject.m_Dying = false;
				tree = kept;
				foreach (var t in tree)
				{
					foreach (var c in t.m_GameObject.m_Components) c.m_Destroyed = true;
					t.m_GameObject.m_Destroyed = true;
				}
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Call(mb, HooksOf(mb.GetType()).OnDisable); }
					EndBehaviour(mb);
				}
				c.m_Destroyed = true;
				c.m_GameObject.m_Components.Remove(c);
			}
			else obj.m_Destroyed = true;
		}

		static void EndBehaviour(MonoBehaviour mb)
		{
			StopCoroutines(mb, co => true);
			CancelInvoke(mb, null);
			if (mb.m_Awoken && !mb.m_Destroyed) Call(mb, HooksOf(mb.GetType()).OnDestroy);
		}

		internal static void DontDestroyOnLoad(UnityEngine.Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			go.m_SceneHandle = UnityEngine.SceneManagement.SceneManager.DontDestroyHandle;
		}
	}
}
