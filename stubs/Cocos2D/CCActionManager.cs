// Stand-in for the Cocos2D action library's CCActionManager: a MonoBehaviour that steps every running
// action with the frame's delta time from its Update.
using System.Collections.Generic;
using UnityEngine;
using SceneManagement = UnityEngine.SceneManagement;

namespace Cocos2D
{
	public class CCActionManager : MonoBehaviour
	{
		public delegate void VoidEvent();
		// Raised when all actions were dropped because a new scene was loaded.
		public event VoidEvent onReset;

		private class Element
		{
			public object target;
			public bool paused;
			public readonly List<CCAction> actions = new List<CCAction>();
		}

		private static CCActionManager sInstance;
		private readonly List<Element> elements = new List<Element>();

		// The one in the scene, or a new one on its own object that survives scene loads.
		public static CCActionManager Instance
		{
			get
			{
				if (sInstance == null)
				{
					sInstance = FindObjectOfType<CCActionManager>();
					if (sInstance == null)
					{
						var go = new GameObject("CCActionManager");
						DontDestroyOnLoad(go);
						sInstance = go.AddComponent<CCActionManager>();
					}
				}
				return sInstance;
			}
		}

		private Element find(object target)
		{
			for (int i = 0; i < elements.Count; i++)
				if (ReferenceEquals(elements[i].target, target)) return elements[i];
			return null;
		}

		// The action starts from the target's present state; paused only applies to a target that has no actions yet.
		public void AddAction(CCAction action, object target, bool paused = false)
		{
			action.start(target);
			Element e = find(target);
			if (e == null)
			{
				e = new Element { target = target, paused = paused };
				elements.Add(e);
			}
			e.actions.Remove(action);
			e.actions.Add(action);
		}

		public void RemoveAction(CCAction action)
		{
			if (action == null) return;
			foreach (Element e in elements)
				e.actions.Remove(action);
		}

		public void RemoveAllActionsFromTarget(object target)
		{
			Element e = find(target);
			if (e == null) return;
			e.actions.Clear();
			elements.Remove(e);
		}

		public int NumberOfRunningActionsInTarget(object target)
		{
			Element e = find(target);
			return e != null ? e.actions.Count : 0;
		}

		public void PauseTarget(object target)
		{
			Element e = find(target);
			if (e != null) e.paused = true;
		}

		public void ResumeTarget(object target)
		{
			Element e = find(target);
			if (e != null) e.paused = false;
		}

		void Awake()
		{
			SceneManagement.SceneManager.sceneLoaded += onSceneLoaded;
		}

		void OnDestroy()
		{
			SceneManagement.SceneManager.sceneLoaded -= onSceneLoaded;
		}

		// A scene loaded on its own (the game restarting) ends every action, also those on objects kept across loads.
		private void onSceneLoaded(SceneManagement.Scene scene, SceneManagement.LoadSceneMode mode)
		{
			if (mode != SceneManagement.LoadSceneMode.Single) return;
			elements.Clear();
			if (onReset != null) onReset();
		}

		private static bool destroyed(object target)
		{
			var o = target as Object;
			return ReferenceEquals(target, null) || (!ReferenceEquals(o, null) && o == null);
		}

		void Update()
		{
			float dt = Time.deltaTime;
			foreach (Element e in elements.ToArray())
			{
				if (destroyed(e.target))
				{
					elements.Remove(e);
					continue;
				}
				if (e.paused) continue;
				foreach (CCAction a in e.actions.ToArray())
				{
					if (!e.actions.Contains(a)) continue;
					try
					{
						a.step(dt);
						if (a.isDone) e.actions.Remove(a);
					}
					catch (System.Exception ex)
					{
						// A broken action is dropped so that it does not stop the others every frame.
						e.actions.Remove(a);
						Debug.LogException(ex);
					}
				}
				if (e.actions.Count == 0 && !e.paused) elements.Remove(e);
			}
		}
	}
}
