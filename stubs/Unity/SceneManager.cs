// Stand-in for Unity's SceneManager and Scene: the host builds a scene's objects (Engine.SceneBuilder); loads happen on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityStandIn;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }
	public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }

	public struct Scene : IEquatable<Scene>
	{
		readonly int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }

		SceneManager.SceneData Data => SceneManager.DataOf(m_Handle);
		public int handle => m_Handle;
		public string name => Data?.Name;
		/// <summary>
		/// A fixed folder built from the name; Unity gives the scene asset's real project path.
		/// </summary>
		public string path => Data == null ? "" : "Assets/Scenes/" + Data.Name + ".unity";
		public int buildIndex => Data == null ? -1 : Engine.BuildScenes.IndexOf(Data.Name);
		public bool isLoaded => Data != null && Data.Loaded;
		public bool IsValid() => Data != null;
		public int rootCount => GetRootGameObjects().Length;
		public GameObject[] GetRootGameObjects()
		{
			int h = m_Handle;
			return Engine.RootGameObjects().FindAll(g => g.m_SceneHandle == h).ToArray();
		}

		public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
		public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
		public bool Equals(Scene o) => m_Handle == o.m_Handle;
		public override bool Equals(object o) => o is Scene s && s.m_Handle == m_Handle;
		public override int GetHashCode() => m_Handle;
	}

	public class SceneManager
	{
		internal sealed class SceneData { public int Handle; public string Name; public bool Loaded; }
		sealed class Pending { public string Name; public LoadSceneMode Mode; public AsyncOperation Op; public bool Unload; }

		internal const int DontDestroyHandle = -1;
		static readonly SceneData s_DontDestroy = new SceneData { Handle = DontDestroyHandle, Name = "DontDestroyOnLoad", Loaded = true };
		static readonly List<SceneData> s_Scenes = new List<SceneData>();
		static readonly List<Pending> s_Pending = new List<Pending>();
		static int s_NextHandle, s_Active, s_Loading;

		static SceneManager() { Reset(); }

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		internal static SceneData DataOf(int handle) => handle == DontDestroyHandle ? s_DontDestroy : s_Scenes.Find(s => s.Handle == handle);
		internal static int HandleForNewObjects => s_Loading != 0 ? s_Loading : s_Active;

		public static int sceneCount => s_Scenes.Count;
		public static int sceneCountInBuildSettings => Engine.BuildScenes.Count;
		public static Scene GetActiveScene() => new Scene(s_Active);
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded || scene.handle == DontDestroyHandle) return false;
			var old = GetActiveScene();
			s_Active = scene.handle;
			activeSceneChanged?.Invoke(old, scene);
			return true;
		}
		public static Scene GetSceneAt(int index) => new Scene(s_Scenes[index].Handle);
		public static Scene GetSceneByName(string name) { var d = s_Scenes.Find(s => s.Name == name); return new Scene(d == null ? 0 : d.Handle); }
		public static Scene GetSceneByBuildIndex(int buildIndex) => buildIndex >= 0 && buildIndex < Engine.BuildScenes.Count ? GetSceneByName(Engine.BuildScenes[buildIndex]) : new Scene(0);
		public static Scene CreateScene(string sceneName) { var d = new SceneData { Handle = ++s_NextHandle, Name = sceneName, Loaded = true }; s_Scenes.Add(d); return new Scene(d.Handle); }
		/// <summary>
		/// A child object is left where it is without any error; Unity rejects a non-root object
		/// with an error.
		/// </summary>
		public static void MoveGameObjectToScene(GameObject go, Scene scene) { if (go.transform.parent == null) go.m_SceneHandle = scene.handle; }

		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(int sceneBuildIndex) => LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single);
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(NameOf(sceneBuildIndex), mode);
		public static void LoadScene(string sceneName, LoadSceneMode mode) { if (CanLoad(sceneName)) s_Pending.Add(new Pending { Name = sceneName, Mode = mode }); }

		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(NameOf(sceneBuildIndex), mode);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!CanLoad(sceneName)) return null;
			var op = new AsyncOperation();
			s_Pending.Add(new Pending { Name = sceneName, Mode = mode, Op = op });
			return op;
		}

		[Obsolete] public static bool UnloadScene(string sceneName) => Unload(s_Scenes.Find(s => s.Name == sceneName));
		[Obsolete] public static bool UnloadScene(int sceneBuildIndex) => UnloadScene(NameOf(sceneBuildIndex));
		[Obsolete] public static bool UnloadScene(Scene scene) => Unload(DataOf(scene.handle));
		public static AsyncOperation UnloadSceneAsync(string sceneName) => QueueUnload(s_Scenes.Find(s => s.Name == sceneName));
		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(NameOf(sceneBuildIndex));
		public static AsyncOperation UnloadSceneAsync(Scene scene) => QueueUnload(DataOf(scene.handle));
		public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);

		static string NameOf(int buildIndex) => buildIndex >= 0 && buildIndex < Engine.BuildScenes.Count ? Engine.BuildScenes[buildIndex] : "#" + buildIndex;

		static bool CanLoad(string name)
		{
			// With no build scenes listed any name loads, whereas Unity refuses every scene
			// missing from build settings.
			if (Engine.BuildScenes.Count == 0 || Engine.BuildScenes.Contains(name)) return true;
			Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			return false;
		}

		static AsyncOperation QueueUnload(SceneData d)
		{
			if (d == null || d == s_DontDestroy) return null;
			var op = new AsyncOperation();
			s_Pending.Add(new Pending { Name = d.Name, Op = op, Unload = true });
			return op;
		}

		static bool Unload(SceneData d)
		{
			// Neither this nor QueueUnload stops the last loaded scene from being unloaded, which
			// Unity refuses to do.
			if (d == null || d == s_DontDestroy || !s_Scenes.Contains(d)) return false;
			foreach (var g in Engine.RootGameObjects()) if (g.m_SceneHandle == d.Handle) Engine.DestroyNow(g);
			d.Loaded = false;
			s_Scenes.Remove(d);
			if (s_Active == d.Handle) s_Active = s_Scenes.Count > 0 ? s_Scenes[0].Handle : 0;
			sceneUnloaded?.Invoke(new Scene(d.Handle));
			return true;
		}

		// Called by Engine.Frame at the start of a frame.
		internal static void ProcessPending()
		{
			while (s_Pending.Count > 0)
			{
				var p = s_Pending[0];
				if (p.Op != null && !p.Unload && !p.Op.allowSceneActivation) { p.Op.m_Progress = 0.9f; return; }
				s_Pending.RemoveAt(0);
				if (p.Unload) Unload(s_Scenes.Find(s => s.Name == p.Name));
				else Load(p.Name, p.Mode);
				p.Op?.Complete();
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (var d in s_Scenes.ToArray()) Unload(d);
			var data = new SceneData { Handle = ++s_NextHandle, Name = name };
			s_Scenes.Add(data);
			var scene = new Scene(data.Handle);
			if (mode == LoadSceneMode.Single || s_Active == 0) { var old = GetActiveScene(); s_Active = data.Handle; activeSceneChanged?.Invoke(old, scene); }
			int prev = s_Loading;
			s_Loading = data.Handle;
			Engine.s_Building++;
			try { Engine.SceneBuilder?.Invoke(name); }
			catch (Exception e) { Debug.LogException(e); }
			finally { Engine.s_Building--; s_Loading = prev; }
			data.Loaded = true;
			if (Engine.s_Building == 0) Engine.ActivateAll();
			if (mode == LoadSceneMode.Single) Time.LevelLoaded();
			sceneLoaded?.Invoke(scene, mode);
		}

		internal static void Reset()
		{
			s_Scenes.Clear();
			s_Pending.Clear();
			s_Loading = 0;
			var first = new SceneData { Handle = ++s_NextHandle, Name = "Untitled", Loaded = true };
			s_Scenes.Add(first);
			s_Active = first.Handle;
		}
	}
}
