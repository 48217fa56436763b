// Stand-in for the Unity engine: the host that loads scenes and runs them frame by frame from typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Host
	{
		public static TextWriter Output = Console.Out;

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string activeScene;
		static string requestedScene;
		internal static bool quit;
		static GameObject hovered, pressedOn, pointerUI;

		public static bool QuitRequested { get { return quit; } }

		/// <summary>Forgets every object, prefab, scene, input, time and setting of the stand-in.</summary>
		public static void Reset()
		{
			foreach (GameObject go in Engine.objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			Engine.Reset();
			Physics2D.Reset();
			Physics.Reset();
			Time.Reset();
			Input.Reset();
			Random.Reset();
			LayerMask.ResetLayers();
			scenes.Clear();
			activeScene = requestedScene = null;
			quit = false;
			hovered = pressedOn = pointerUI = null;
			EventSystem.HostPointerOverUI = false;
			AudioListener.volume = 1f;
			GUI.HostLabels.Clear();
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		public static void SetLayer(int index, string name) { LayerMask.SetLayer(index, name); }

		/// <summary>A root object kept out of the scene; what is built under it is the prefab.</summary>
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.isPrefabRoot = true;
			return go;
		}

		static bool Known(string name)
		{
			if (name != null && scenes.ContainsKey(name)) return true;
			Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			return false;
		}

		internal static void RequestScene(string name)
		{
			if (Known(name)) requestedScene = name;
		}

		public static void LoadScene(string name)
		{
			if (!Known(name)) return;
			activeScene = name;
			requestedScene = null;
			hovered = pressedOn = pointerUI = null;
			EventSystem.HostPointerOverUI = false;
			Engine.LoadScene(scenes[name]);
		}

		/// <summary>One frame of 1/60 s; a scene asked for during it is loaded at its end.</summary>
		public static void Frame()
		{
			Engine.Frame(MouseMessages);
			Input.EndFrame();
			if (requestedScene != null) LoadScene(requestedScene);
		}

		static GameObject UnderPointer()
		{
			if (EventSystem.HostPointerOverUI) return null;
			Camera cam = Camera.main;
			if (cam == null) return null;
			Ray ray = cam.ScreenPointToRay(Input.mouse);
			GameObject best = null;
			float bestDistance = float.PositiveInfinity;
			RaycastHit2D[] hits = Physics2D.GetRayIntersectionAll(ray, float.PositiveInfinity, Physics2D.DefaultRaycastLayers);
			if (hits.Length > 0)
			{
				best = hits[0].collider.gameObject;
				bestDistance = hits[0].distance;
			}
			RaycastHit hit;
			if (Physics.colliderCount > 0 && Physics.Raycast(ray, out hit, float.PositiveInfinity, Physics.DefaultRaycastLayers) && hit.distance < bestDistance)
			{
				best = hit.collider.gameObject;
			}
			return best;
		}

		/// <summary>
		/// Only OnMouseEnter, OnMouseOver, OnMouseExit and OnMouseUpAsButton are sent here. Unity
		/// also sends OnMouseDown, OnMouseUp and OnMouseDrag.
		/// </summary>
		static void MouseMessages()
		{
			GameObject now = UnderPointer();
			if (hovered != now)
			{
				if (hovered != null) Engine.Send(hovered, "OnMouseExit", null);
				hovered = now;
				if (now != null) Engine.Send(now, "OnMouseEnter", null);
			}
			if (now != null) Engine.Send(now, "OnMouseOver", null);
			if (Input.GetMouseButtonDown(0)) pressedOn = now;
			if (Input.GetMouseButtonUp(0) && pressedOn != null)
			{
				GameObject p = pressedOn;
				pressedOn = null;
				if (p == now) Engine.Send(p, "OnMouseUpAsButton", null);
			}
		}

		/// <summary>A scene object by its path of names from a scene root, active or not. Among same-named
		/// children an active one is taken first; "name[n]" (also for a root) takes the n-th active one.</summary>
		public static GameObject Find(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			path = path.Trim('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			int n;
			bool indexed = Indexed(ref first, out n);
			foreach (GameObject root in Engine.SceneRoots())
			{
				if (root.name != first || indexed && (!root.activeInHierarchy || --n > 0)) continue;
				if (slash < 0) return root;
				Transform t = root.transform;
				foreach (string part in path.Substring(slash + 1).Split('/'))
				{
					if (t != null && part.Length > 0) t = Child(t, part);
				}
				if (t != null) return t.gameObject;
			}
			return null;
		}

		/// <summary>Splits "name[n]" into name and n.</summary>
		static bool Indexed(ref string name, out int n)
		{
			n = 1;
			int open = name.LastIndexOf('[');
			bool indexed = open > 0 && name.EndsWith("]") && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out n);
			if (indexed) name = name.Substring(0, open);
			return indexed;
		}

		static Transform Child(Transform t, string name)
		{
			int n;
			bool indexed = Indexed(ref name, out n);
			Transform inactive = null;
			foreach (Transform c in t.children)
			{
				if (c.destroyed || c.go.name != name) continue;
				if (c.go.activeInHierarchy && --n == 0) return c;
				if (inactive == null && !indexed) inactive = c;
			}
			return inactive;
		}

		static string PathOf(GameObject go)
		{
			string path = go.name;
			for (Transform t = go.transform.parentInternal; t != null; t = t.parentInternal) path = t.gameObject.name + "/" + path;
			return path;
		}

		static void Print(string s) { Output.WriteLine(s); }

		static float Num(string s) { return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture); }

		static void Frames(int n)
		{
			for (int i = 0; i < n && !quit; i++) Frame();
		}

		/// <summary>Runs one typed command (see PLAN.md).</summary>
		public static void Execute(string commandLine)
		{
			string line = (commandLine ?? "").Trim();
			if (line.Length == 0 || line.StartsWith("#")) return;
			int space = line.IndexOf(' ');
			string cmd = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			string[] args = rest.Length == 0 ? new string[0] : rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (cmd)
				{
					case "frames": Frames(args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 1); break;
					case "mouse": Mouse(rest, args); break;
					case "click": Click(args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 0); break;
					case "key": Key(args); break;
					case "scroll":
						Input.scroll = Num(args[0]);
						Frame();
						break;
					case "press": Press(rest); break;
					case "enter": Enter(rest); break;
					case "type": Type(rest); break;
					case "show": Show(rest); break;
					case "quit": quit = true; break;
					default: Print("Unknown command: " + line); break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
			{
				Print("Bad command: " + line);
			}
		}

		/// <summary>Runs the first scene one frame, then one command a line until quit or the end of input.</summary>
		public static void Run(string firstScene, TextReader input)
		{
			LoadScene(firstScene);
			Frame();
			string line;
			while (!quit && (line = input.ReadLine()) != null) Execute(line);
		}

		static GameObject Need(string path)
		{
			GameObject go = Find(path);
			if (go == null) Print("No object at " + path);
			return go;
		}

		static void Mouse(string rest, string[] args)
		{
			Vector3 world;
			float x, y;
			if (args.Length == 2 && float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
			{
				world = new Vector3(x, y, 0f);
			}
			else
			{
				GameObject go = Need(rest);
				if (go == null) return;
				world = go.transform.position;
			}
			Camera cam = Camera.main;
			if (cam == null)
			{
				Print("No main camera");
				return;
			}
			Vector3 s = cam.WorldToScreenPoint(world);
			Input.mouse = new Vector3(s.x, s.y, 0f);
			PointerTo(null);
			EventSystem.HostPointerOverUI = false;
		}

		static void Click(int button)
		{
			if (button < 0 || button > 2) throw new FormatException();
			Input.buttons[button] = true;
			Input.buttonsDown[button] = true;
			Frame();
			if (quit) return;
			Input.buttons[button] = false;
			Input.buttonsUp[button] = true;
			Frame();
		}

		static void Key(string[] args)
		{
			KeyCode key;
			if (!Enum.TryParse(args[0], true, out key))
			{
				Print("Unknown key " + args[0]);
				return;
			}
			int hold = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 1;
			Input.keys.Add(key);
			Frames(Math.Max(1, hold));
			Input.keys.Remove(key);
			Input.keysUp.Add(key);
			if (!quit) Frame();
		}

		static void Press(string path)
		{
			GameObject go = Need(path);
			if (go == null) return;
			Button button = go.GetComponent<Button>();
			if (button == null || !button.isActiveAndEnabled || !button.interactable)
			{
				Print("Not an active interactable button: " + path);
				return;
			}
			EventSystem.HostPointerOverUI = true;
			try { button.onClick.Invoke(); }
			catch (Exception e) { Debug.LogException(e); }
			Frame();
		}

		static void PointerTo(GameObject target)
		{
			List<GameObject> oldChain = Chain(pointerUI), newChain = Chain(target);
			PointerEventData data = new PointerEventData(EventSystem.current) { position = Input.mouse };
			foreach (GameObject g in oldChain)
			{
				if (newChain.Contains(g)) continue;
				foreach (IPointerExitHandler h in g.GetComponents<IPointerExitHandler>())
				{
					if (!((Component)h).destroyed) Guard(() => h.OnPointerExit(data));
				}
			}
			foreach (GameObject g in newChain)
			{
				if (oldChain.Contains(g)) continue;
				foreach (IPointerEnterHandler h in g.GetComponents<IPointerEnterHandler>())
				{
					if (!((Component)h).destroyed) Guard(() => h.OnPointerEnter(data));
				}
			}
			pointerUI = target;
		}

		static List<GameObject> Chain(GameObject go)
		{
			List<GameObject> chain = new List<GameObject>();
			if (go == null || !go.activeInHierarchy) return chain;
			for (Transform t = go.transform; t != null; t = t.parentInternal) chain.Add(t.gameObject);
			return chain;
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static void Enter(string path)
		{
			GameObject go = Need(path);
			if (go == null) return;
			if (!go.activeInHierarchy)
			{
				Print("Not active: " + path);
				return;
			}
			EventSystem.HostPointerOverUI = true;
			PointerTo(go);
		}

		static void Type(string rest)
		{
			int space = rest.IndexOf(' ');
			string path = space < 0 ? rest : rest.Substring(0, space);
			string text = space < 0 ? "" : rest.Substring(space + 1);
			GameObject go = Need(path);
			if (go == null) return;
			InputField field = go.GetComponent<InputField>();
			if (field == null)
			{
				Print("No InputField at " + path);
				return;
			}
			Guard(() => field.text = text);
		}

		static void Show(string path)
		{
			if (path.Length == 0)
			{
				foreach (GameObject root in Engine.SceneRoots()) ShowTexts(root);
				foreach (string label in GUI.HostLabels) Print("GUI: " + label);
				return;
			}
			GameObject go = Need(path);
			if (go != null) Describe(go);
		}

		static void ShowTexts(GameObject go)
		{
			if (!go.active) return;
			foreach (Component c in go.components)
			{
				string text = c.destroyed ? null : c.HostVisibleText();
				if (text != null) Print(PathOf(go) + ": " + text.Replace("\r", "").Replace("\n", "\\n"));
			}
			foreach (Transform child in go.transform.children) ShowTexts(child.gameObject);
		}

		static void Describe(GameObject go)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(PathOf(go)).Append(" active=").Append(go.activeInHierarchy).Append(" pos=").Append(go.transform.position);
			foreach (Component c in go.components)
			{
				string d = c.destroyed ? null : c.HostDescribe();
				if (d != null) sb.Append(" | ").Append(d);
			}
			Print(sb.ToString().Replace("\r", "").Replace("\n", "\\n"));
			foreach (Transform child in go.transform.children) Describe(child.gameObject);
		}
	}
}
