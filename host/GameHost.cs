// The engine's part of the game, for this machine: starts (or finds) the game-server stand-in, points the client at
// it, builds the objects of each scene and prefab the game loads (as scenes/*.txt describe them), runs frames and
// answers simple typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using GarnoVik.Loading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandIn;
using Warlanders.Networking;
using Object = UnityEngine.Object;

public static class GameHost
{
	public const string FIRST_SCENE = "Z.LogoScene";
	public const float FRAME_SEC = 1f / 30f;

	static readonly Dictionary<string, List<string>> sections = new Dictionary<string, List<string>>();
	static readonly Assembly[] assemblies = { typeof(StartGameFlow).Assembly, typeof(GameObject).Assembly, typeof(Cocos2D.CCActionManager).Assembly, typeof(SocketIO.SocketIOComponent).Assembly };
	static IDisposable server;

	/// <summary>Starts the server stand-in unless one answers at serverAddress, sets the client's server, and loads the first scene.</summary>
	public static void start(string serverAddress, string clientDataPath, string serverDataPath)
	{
		sections.Clear();
		foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "scenes"), "*.txt").OrderBy(f => f))
			readScenes(file);
		Engine.DataPath = clientDataPath;
		Engine.ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
		Engine.SceneBuilder = buildScene;
		Engine.PrefabBuilder = buildPrefab;
		string[] hostAndPort = serverAddress.Split(':');
		if (!isListening(hostAndPort[0], int.Parse(hostAndPort[1])))
		{
			var app = GameServer.Program.create(serverAddress, serverDataPath);
			app.StartAsync().Wait();
			server = app;
		}
		URL.HOST = hostAndPort[0];
		URL.PORT = hostAndPort[1];
		UnityEngine.SceneManagement.SceneManager.LoadScene(FIRST_SCENE);
	}

	public static void stop()
	{
		Engine.Reset();
		server?.Dispose();
		server = null;
	}

	static bool isListening(string host, int port)
	{
		try
		{
			using (var client = new TcpClient())
				return client.ConnectAsync(host, port).Wait(500) && client.Connected;
		}
		catch (Exception)
		{
			return false;
		}
	}

	static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

	/// <summary>One frame, paced to the wall clock as the engine's would be, so that web requests answer in game time.</summary>
	public static void frame()
	{
		Engine.Frame(FRAME_SEC);
		int wait = (int)(FRAME_SEC * 1000 - clock.ElapsedMilliseconds);
		if (wait > 0)
			System.Threading.Thread.Sleep(wait);
		clock.Restart();
	}

	/// <summary>Runs frames until the start-up tasks are done (true) or failed, or maxSec of game time passed (false).</summary>
	public static bool runStart(float maxSec)
	{
		StartGameFlow watched = null;
		for (float t = 0; t < maxSec; t += FRAME_SEC)
		{
			frame();
			StartGameFlow flow = SingletonMono<StartGameFlow>.Instance;
			if (flow != null && flow != watched)
			{
				watched = flow;
				flow.OnTaskCompleted += task => Debug.Log("[host] start-up task done: " + task.GetType().Name);
			}
			if (flow != null && flow.getTotalTasksToDoCount() > 0 && !flow.isStartingTheGame())
				return true;
			if (flow != null && flow.getTotalTasksToDoCount() > 0 && !flow.enabled)
				return false;
		}
		if (watched != null)
			watched.printUncompletedTasks();
		return false;
	}

	// ---- scenes/*.txt: "scene NAME" / "prefab PATH" sections of "path: Component ...", "path.field = ref" lines;
	// a section may continue in several files ----

	static void readScenes(string file)
	{
		List<string> current = null;
		foreach (string raw in File.ReadAllLines(file))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			if (line.StartsWith("scene ") || line.StartsWith("prefab "))
			{
				if (!sections.TryGetValue(line, out current))
					sections[line] = current = new List<string>();
			}
			else
				current.Add(line);
		}
	}

	static void buildScene(string name)
	{
		List<string> lines;
		if (sections.TryGetValue("scene " + name, out lines))
			build(lines, null);
		else
			Debug.Log("[host] scene " + name + " has no objects");
	}

	static GameObject buildPrefab(string path)
	{
		List<string> lines;
		if (!sections.TryGetValue("prefab " + path, out lines))
			return null;
		GameObject root = Engine.CreatePrefab(path);
		build(lines, root);
		return root;
	}

	/// <summary>Makes the objects and components first, then sets the fields that point at them.</summary>
	static void build(List<string> lines, GameObject root)
	{
		var assignments = new List<string>();
		var added = new List<Component>();
		foreach (string line in lines)
		{
			int eq = line.IndexOf(" = ", StringComparison.Ordinal);
			if (eq > 0)
			{
				assignments.Add(line);
				continue;
			}
			string[] parts = line.Split(':');
			GameObject go = ensure(parts[0].Trim(), root);
			if (parts.Length < 2)
				continue;
			foreach (string word in parts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (word.StartsWith("tag="))
					go.tag = word.Substring(4);
				else if (word == "inactive")
					go.SetActive(false);
				else
					added.Add(go.AddComponent(type(word)));
			}
		}
		foreach (string line in assignments)
		{
			int eq = line.IndexOf(" = ", StringComparison.Ordinal);
			string target = line.Substring(0, eq).Trim();
			int dot = target.LastIndexOf('.');
			GameObject go = ensure(target.Substring(0, dot), root);
			string fieldName = target.Substring(dot + 1);
			setField(go, fieldName, line.Substring(eq + 3).Trim(), root);
		}
		foreach (Component c in added)
			fillGameFields(c, 0);
	}

	/// <summary>
	/// A null serialized field of one of the game's component types gets what the editor would have put there: the
	/// live object of that type, else a new child carrying it, or for a field named as a prefab a prefab of its own.
	/// Singletons are left to their Instance.
	/// </summary>
	static void fillGameFields(Component c, int depth)
	{
		for (Type t = c.GetType(); t != null && t.Assembly == typeof(StartGameFlow).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type ft = f.FieldType;
				bool serialized = f.IsPublic ? !f.IsNotSerialized : f.IsDefined(typeof(SerializeField));
				if (!serialized || !typeof(Component).IsAssignableFrom(ft) || ft.Assembly != typeof(StartGameFlow).Assembly || (Object)f.GetValue(c) != null || isSingleton(ft) || leftEmpty.Contains((c, f.Name)))
					continue;
				bool prefab = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
				Component value = prefab ? null : (Component)Object.FindObjectOfType(ft);
				if (value == null && depth < 3)
				{
					GameObject go = prefab ? Engine.CreatePrefab("host/" + ft.Name) : new GameObject(f.Name);
					if (!prefab)
						go.transform.SetParent(c.transform, false);
					value = go.GetComponent(ft) ?? go.AddComponent(ft);
					fillGameFields(value, depth + 1);
				}
				f.SetValue(c, value);
			}
		}
	}

	// Fields a scene file set to "null": fillGameFields leaves them empty.
	static readonly HashSet<(Component, string)> leftEmpty = new HashSet<(Component, string)>();

	static bool isSingleton(Type t)
	{
		for (; t != null; t = t.BaseType)
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(SingletonMono<>))
				return true;
		return false;
	}

	static GameObject ensure(string path, GameObject root)
	{
		if (path == ".")
			return root;
		Transform parent = root != null ? root.transform : null;
		GameObject go = null;
		foreach (string name in path.Split('/'))
		{
			Transform found = parent != null ? parent.Find(name) : Engine.RootGameObjects().Select(g => g.transform).FirstOrDefault(t => t.name == name);
			if (found == null)
			{
				go = new GameObject(name);
				if (parent != null)
					go.transform.SetParent(parent, false);
			}
			else
				go = found.gameObject;
			parent = go.transform;
		}
		return go;
	}

	static Type type(string name)
	{
		foreach (Assembly a in assemblies)
		{
			Type t = a.GetType(name) ?? a.GetTypes().FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
			if (t != null)
				return t;
		}
		throw new ArgumentException("[host] unknown component " + name);
	}

	/// <summary>
	/// ref is an object path ("a/b") or "prefab:PATH" (the field gets the GameObject or its component of the field's type);
	/// for a value field: a number, bool, string, enum member name, "x y" for a vector; for a list or array: its elements
	/// separated by ", " (elements of a serializable class: "{field=value field=value} {...}").
	/// </summary>
	static void setField(GameObject go, string fieldName, string reference, GameObject root)
	{
		foreach (Component c in go.GetComponents<Component>())
		{
			FieldInfo f = c.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
			for (Type t = c.GetType(); f == null && t != null; t = t.BaseType)
				f = t.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
			PropertyInfo p = f == null ? c.GetType().GetProperty(fieldName) : null;
			if (p != null && typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(p.PropertyType))
			{
				addListeners((UnityEngine.Events.UnityEventBase)p.GetValue(c), reference, root);
				return;
			}
			if (p != null && p.CanWrite)
			{
				p.SetValue(c, value(p.PropertyType, reference, root));
				return;
			}
			if (f == null)
				continue;
			if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(f.FieldType))
			{
				if (f.GetValue(c) == null)
					f.SetValue(c, Activator.CreateInstance(f.FieldType, true));
				addListeners((UnityEngine.Events.UnityEventBase)f.GetValue(c), reference, root);
				return;
			}
			f.SetValue(c, value(f.FieldType, reference, root));
			if (reference == "null")
				leftEmpty.Add((c, f.Name));
			return;
		}
		throw new ArgumentException("[host] no field " + fieldName + " on " + go.name);
	}

	/// <summary>
	/// The editor's persistent calls of a UnityEvent: "path: Component.method(argument), ..." (the argument, if any, is
	/// fixed; without it the method takes the event's arguments; "GameObject.SetActive(false)" targets the object);
	/// Instantiate copies them with the targets mapped into the clone.
	/// </summary>
	static void addListeners(UnityEngine.Events.UnityEventBase ev, string text, GameObject root)
	{
		Type[] evArgs = Type.EmptyTypes;
		for (Type t = ev.GetType(); t != null; t = t.BaseType)
			if (t.IsGenericType && t.Namespace == "UnityEngine.Events")
				evArgs = t.GetGenericArguments();
		foreach (string call in text.Split(", ", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
		{
			int colon = call.LastIndexOf(": ", StringComparison.Ordinal);
			GameObject go = ensure(call.Substring(0, colon).Trim(), root);
			string method = call.Substring(colon + 2).Trim();
			int paren = method.IndexOf('(');
			string arg = paren >= 0 ? method.Substring(paren + 1, method.Length - paren - 2) : "";
			method = paren >= 0 ? method.Substring(0, paren) : method;
			int dot = method.LastIndexOf('.');
			Object target = method.Substring(0, dot) == "GameObject" ? go : go.GetComponent(type(method.Substring(0, dot)));
			string name = method.Substring(dot + 1);
			MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(x => x.Name == name).OrderBy(x => Math.Abs(x.GetParameters().Length - (arg.Length > 0 ? 1 : evArgs.Length))).First();
			bool eventArgs = arg.Length == 0 && m.GetParameters().Length == evArgs.Length && evArgs.Length > 0;
			object[] args = eventArgs ? null : m.GetParameters().Select(x => arg.Length > 0 ? value(x.ParameterType, arg.Trim('"'), root) : x.HasDefaultValue ? x.DefaultValue : null).ToArray();
			ev.AddPersistentListener(target, m, args);
		}
	}

	static object value(Type t, string text, GameObject root)
	{
		text = text.Trim();
		if (text == "null")
			return null;
		if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
		{
			GameObject go = text.StartsWith("prefab:") ? Resources.Load<GameObject>(text.Substring(7)) : ensure(text, root);
			return t == typeof(GameObject) ? (object)go : go.GetComponent(t);
		}
		if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
		{
			Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
			string[] items = text.StartsWith("{") ? text.Split('}', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
				: text.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
			var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
			foreach (string item in items)
				list.Add(value(et, item, root));
			if (!t.IsArray)
				return list;
			Array array = Array.CreateInstance(et, list.Count);
			list.CopyTo(array, 0);
			return array;
		}
		var inv = System.Globalization.CultureInfo.InvariantCulture;
		if (t.IsEnum)
			return Enum.Parse(t, text);
		if (t == typeof(string))
			return text;
		if (t.IsPrimitive)
			return Convert.ChangeType(text, t, inv);
		string[] words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (t == typeof(Vector2))
			return new Vector2(float.Parse(words[0], inv), float.Parse(words[1], inv));
		if (t == typeof(Vector3))
			return new Vector3(float.Parse(words[0], inv), float.Parse(words[1], inv), float.Parse(words[2], inv));
		object o = Activator.CreateInstance(t, true);
		foreach (string word in text.TrimStart('{').Split(' ', StringSplitOptions.RemoveEmptyEntries))
		{
			string[] pair = word.Split('=', 2);
			FieldInfo f = t.GetField(pair[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			f.SetValue(o, value(f.FieldType, pair[1], root));
		}
		return o;
	}

	// ---- typed commands ----

	/// <summary>Runs one command line; returns false for "quit".</summary>
	public static bool command(string line, TextWriter output)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return true;
		string arg = words.Length > 1 ? words[1] : string.Empty;
		switch (words[0])
		{
			case "quit":
				return false;
			case "frames":
				for (int n = arg.Length > 0 ? int.Parse(arg) : 1; n > 0; n--)
					frame();
				break;
			case "run":
				runFor(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "press":
				press(arg, output);
				break;
			case "hold":
				int lastSpace = arg.LastIndexOf(' ');
				hold(arg.Substring(0, lastSpace), float.Parse(arg.Substring(lastSpace + 1), System.Globalization.CultureInfo.InvariantCulture), output);
				break;
			case "type":
				string[] pathAndText = arg.Split(' ', 2);
				type(pathAndText[0], pathAndText.Length > 1 ? pathAndText[1] : string.Empty, output);
				break;
			case "pause":
				Engine.SetPaused(true);
				runFor(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
				Engine.SetPaused(false);
				frame();
				break;
			case "touch":
				string[] xy = arg.Split(' ');
				touchCell(new Point(int.Parse(xy[0]), int.Parse(xy[1])));
				break;
			case "drag":
				string[] cells = arg.Split(' ');
				dragCells(new Point(int.Parse(cells[0]), int.Parse(cells[1])), new Point(int.Parse(cells[2]), int.Parse(cells[3])));
				break;
			case "texts":
				foreach (string text in texts(arg))
					output.WriteLine(text);
				break;
			case "objects":
				foreach (GameObject go in Engine.AllGameObjects().Where(g => g.activeInHierarchy && path(g).StartsWith(arg)))
					output.WriteLine(path(go) + "  [" + string.Join(" ", go.GetComponents<Component>().Select(c => c.GetType().Name)) + "]");
				break;
			case "gui":
				foreach (string text in Engine.GUITexts)
					output.WriteLine(text);
				break;
			case "guipress":
				Engine.PressGUIButton(arg);
				frame();
				break;
			default:
				output.WriteLine("commands: frames N | run SEC | press PATH | hold PATH SEC | type PATH TEXT | pause SEC | touch X Y | drag X1 Y1 X2 Y2 | texts [PATH] | objects [PATH] | gui | guipress TEXT | quit");
				break;
		}
		return true;
	}

	public static string path(GameObject go)
	{
		return go.transform.parent == null ? go.name : path(go.transform.parent.gameObject) + "/" + go.name;
	}

	/// <summary>The texts that active Text and TextMeshPro components under the path show.</summary>
	public static List<string> texts(string under)
	{
		var result = new List<string>();
		foreach (GameObject go in Engine.AllGameObjects())
		{
			if (!go.activeInHierarchy || !path(go).StartsWith(under))
				continue;
			foreach (Component c in go.GetComponents<Component>())
			{
				string text = c is UnityEngine.UI.Text t ? t.text : c is TMPro.TMP_Text tmp ? tmp.text : null;
				if (!string.IsNullOrEmpty(text))
					result.Add(path(go) + ": " + text);
			}
		}
		return result;
	}

	/// <summary>
	/// The active object at the path; null, said on the output, when there is none. A name ending in #N is the N-th
	/// (from 1) of the active same-named children: `Squads/SpawnButton(Clone)#2`.
	/// </summary>
	static GameObject find(string objectPath, TextWriter output)
	{
		GameObject go = objectPath.Contains('#') ? null : GameObject.Find(objectPath);
		foreach (string name in objectPath.Contains('#') ? objectPath.Split('/') : new string[0])
		{
			int hash = name.LastIndexOf('#');
			int nth = hash < 0 ? 1 : int.Parse(name.Substring(hash + 1));
			string plain = hash < 0 ? name : name.Substring(0, hash);
			go = go == null ? GameObject.Find(plain) : go.transform.Cast<Transform>().Select(t => t.gameObject)
				.Where(g => g.name == plain && g.activeInHierarchy).Skip(nth - 1).FirstOrDefault();
			if (go == null)
				break;
		}
		if (go == null)
			output.WriteLine("[host] no active object " + objectPath);
		return go;
	}

	/// <summary>Runs the frames of sec seconds.</summary>
	static void runFor(float sec)
	{
		for (float t = 0; t < sec; t += FRAME_SEC)
			frame();
	}

	/// <summary>Clicks the object at the path as the input module would, then runs a frame.</summary>
	public static void press(string objectPath, TextWriter output)
	{
		GameObject go = find(objectPath, output);
		if (go == null)
			return;
		ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		frame();
	}

	/// <summary>Types the text into the input field at the path and submits it, as the keyboard's return does.</summary>
	public static void type(string objectPath, string text, TextWriter output)
	{
		GameObject go = find(objectPath, output);
		if (go == null)
			return;
		if (go.GetComponent<TMPro.TMP_InputField>() != null)
			go.GetComponent<TMPro.TMP_InputField>().text = text;
		else
			go.GetComponent<UnityEngine.UI.InputField>().text = text;
		ExecuteEvents.Execute(go, new BaseEventData(EventSystem.current), ExecuteEvents.submitHandler);
		frame();
	}

	/// <summary>Holds the pointer down on the object at the path for sec seconds, then lets go.</summary>
	public static void hold(string objectPath, float sec, TextWriter output)
	{
		GameObject go = find(objectPath, output);
		if (go == null)
			return;
		var pointer = new PointerEventData(EventSystem.current);
		ExecuteEvents.Execute(go, pointer, ExecuteEvents.pointerDownHandler);
		runFor(sec);
		ExecuteEvents.Execute(go, pointer, ExecuteEvents.pointerUpHandler);
		frame();
	}

	static Vector2 screenOf(Point cell)
	{
		bool bigMap = SingletonMono<SceneManager>.Instance.isBigMapScene();
		Vector2 world = GridExtensions.gridSpaceToWorldSpace(cell, bigMap ? Constants.BIG_MAP_GRID_SPACE : Constants.BATTLE_MAP_GRID_SPACE);
		return Camera.main.WorldToScreenPoint(world);
	}

	/// <summary>A finger put down on one cell, moved over ten frames to another and lifted there.</summary>
	public static void dragCells(Point from, Point to)
	{
		Vector2 a = screenOf(from), b = screenOf(to);
		Engine.SetTouches(Engine.MakeTouch(a, TouchPhase.Began));
		frame();
		for (int i = 1; i <= 10; i++)
		{
			Engine.SetTouches(Engine.MakeTouch(Vector2.Lerp(a, b, i / 10f), TouchPhase.Moved));
			frame();
		}
		Engine.SetTouches(Engine.MakeTouch(b, TouchPhase.Ended));
		frame();
	}

	/// <summary>A tap on the centre of a cell of the map on screen (the big map or the battle map): touch began this frame, ended the next.</summary>
	public static void touchCell(Point cell)
	{
		Vector2 screen = screenOf(cell);
		Engine.SetTouches(Engine.MakeTouch(screen, TouchPhase.Began));
		frame();
		Engine.SetTouches(Engine.MakeTouch(screen, TouchPhase.Ended));
		frame();
	}
}
