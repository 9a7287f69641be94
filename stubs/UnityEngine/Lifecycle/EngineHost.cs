// Stand-in for the Unity engine: the player loop. EngineHost is the host's API (scenes, prefabs, frames, input);
// it calls the game's Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy by reflection as Unity does,
// runs coroutines and the frame's SynchronizationContext (async methods), and clones objects for Instantiate.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;
	}
	public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
	public sealed class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public static class EngineHost
	{
		public static Dictionary<string, Type[]> scenes = new Dictionary<string, Type[]>();
		// A prefab's key: a Resources path, a serialized field's name, or "Type.field" where names clash.
		public static Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>();
		// "Type.field" -> how many (blank) elements a scene's serialized array holds, where the code indexes it.
		public static Dictionary<string, int> arrays = new Dictionary<string, int>();
		// A scene object's field name -> the components that object holds, where the code looks them up.
		public static Dictionary<string, Type[]> sceneObjects = new Dictionary<string, Type[]>();
		// "Type.field" of a scene reference the scene leaves empty (None), that the code sets itself.
		public static HashSet<string> empty = new HashSet<string>();
		// Scene components whose object sits below another scene object (not at the scene's root).
		public static HashSet<Type> nested = new HashSet<Type>();
		// A scene component's type -> the listeners its scene wires to its fields' events (e.g. the console's input line).
		public static Dictionary<Type, Action<Component>> wiring = new Dictionary<Type, Action<Component>>();
		// "Type.field" of a plain scene object (a content panel that rows are made under) that the scene shows.
		public static HashSet<string> shown = new HashSet<string>();
		// "Type.field" of a blank part that the scene holds inside one of its owner's menus -> that menu's field: shown with the menu.
		public static Dictionary<string, string> inside = new Dictionary<string, string>();
		// A prefab's key -> the values its asset gives its components' fields (e.g. a stench cloud's gas.type).
		public static Dictionary<string, Action<GameObject>> prefabValues = new Dictionary<string, Action<GameObject>>();
		public static float step = 1f / 60f;
		public static Vector3 mousePosition;
		public static float scroll;
		public static string resourcesPath = FindResources();

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		internal static string sceneName = "", pendingScene;
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly FrameContext context = new FrameContext();
		static int frameCount;
		static readonly List<MonoBehaviour> sceneComponents = new List<MonoBehaviour>();

		static string FindResources([System.Runtime.CompilerServices.CallerFilePath] string source = "")
		{
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), Path.GetDirectoryName(source) })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets", "Resources"))) return Path.Combine(d.FullName, "src", "Assets", "Resources");
			return Path.Combine(Directory.GetCurrentDirectory(), "src", "Assets", "Resources");
		}

		// ---- Scenes ----
		public static void LoadScene(string name)
		{
			SynchronizationContext.SetSynchronizationContext(context);
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null && !go.keep) DestroyNow(go);
			templates.Clear();
			sceneName = name;
			sceneComponents.Clear();
			var made = new List<MonoBehaviour>();
			GameObject holder = null;
			foreach (Type t in scenes[name])
			{
				var go = new GameObject(t.Name);
				if (nested.Contains(t)) go.transform.SetParent((holder ??= new GameObject("SceneObjects")).transform, false);
				var c = (MonoBehaviour)Activator.CreateInstance(t, true);
				c.owner = go;
				go.components.Add(c);
				made.Add(c);
				sceneComponents.Add(c);
			}
			foreach (MonoBehaviour c in made) Fill(c);
			foreach (var part in inside) foreach (MonoBehaviour c in made) if (part.Key.StartsWith(c.GetType().Name + ".")) Inside(c, part.Key.Substring(part.Key.IndexOf('.') + 1), part.Value);
			foreach (MonoBehaviour c in made) if (wiring.TryGetValue(c.GetType(), out Action<Component> wire)) wire(c);
			foreach (MonoBehaviour c in made) if (!c.awoken && c.gameObject.activeInHierarchy) Wake(c);
		}

		// Fills a component's serialized references that are still null, as a Unity scene would have them.
		// A blank object is made a child of the component's object (so that a prefab's clones get their own);
		// a blank game component is filled in turn, two levels deep.
		static void Fill(Component c, int depth = 0)
		{
			foreach (FieldInfo f in Serialized(c.GetType()))
			{
				if (f.GetValue(c) != null || empty.Contains(c.GetType().Name + "." + f.Name)) continue;
				Type t = f.FieldType;
				if (t.IsSZArray) f.SetValue(c, Blanks(t.GetElementType(), arrays.TryGetValue(c.GetType().Name + "." + f.Name, out int n) ? n : 0, f.Name, c, depth));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, arrays.TryGetValue(c.GetType().Name + "." + f.Name, out int m) ? Activator.CreateInstance(t, Blanks(t.GetGenericArguments()[0], m, f.Name, c, depth)) : Activator.CreateInstance(t)); // a pool the scene holds
				else if (typeof(Object).IsAssignableFrom(t)) f.SetValue(c, SceneObject(t, f.Name, c, depth));
				else if (t == typeof(AnimationCurve)) f.SetValue(c, new AnimationCurve()); // a serialized curve is never null
			}
		}

		static Object SceneObject(Type t, string fieldName, Component owner, int depth)
		{
			MonoBehaviour own = sceneComponents.FirstOrDefault(m => t.IsInstanceOfType(m));
			if (own != null) return own;
			if (t == typeof(GameObject) && sceneObjects.TryGetValue(fieldName, out Type[] with))
			{
				GameObject made = Child(new GameObject(fieldName), owner);
				foreach (Type w in with) made.AddComponent(w);
				return made;
			}
			// A plain scene object (a menu, a panel) starts hidden, as the game's scenes keep them.
			if (t == typeof(GameObject)) return Prefab(owner.GetType().Name + "." + fieldName) ?? Prefab(fieldName) ?? Child(new GameObject(fieldName) { active = shown.Contains(owner.GetType().Name + "." + fieldName) }, owner);
			if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
			{
				var go = new GameObject(fieldName);
				// A blank game MonoBehaviour stays inactive, so that its Awake does not run.
				bool game = typeof(MonoBehaviour).IsAssignableFrom(t) && t.Assembly != typeof(Object).Assembly;
				if (game) go.active = false;
				Component made = Child(go, owner).AddComponent(t);
				if (game && depth < 2) Fill(made, depth + 1);
				if (game && wiring.TryGetValue(t, out Action<Component> wire)) wire(made); // a part's own fields wired as the scene wires them
				return made;
			}
			return Activator.CreateInstance(t, true) is Object o ? Named(o, fieldName) : null;
		}
		static Array Blanks(Type t, int n, string fieldName, Component owner, int depth)
		{
			Array a = Array.CreateInstance(t, n);
			for (int i = 0; i < n; i++) a.SetValue(SceneObject(t, fieldName + i, owner, depth), i);
			return a;
		}
		static void Inside(Component owner, string part, string menu)
		{
			var made = (Component)owner.GetType().GetField(part, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
			made.transform.SetParent(((GameObject)owner.GetType().GetField(menu, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner)).transform, false);
			made.gameObject.SetActive(true);
		}
		static GameObject Child(GameObject go, Component owner) { go.transform.SetParent(owner.transform, false); return go; }
		static Object Named(Object o, string name) { o.name = name; return o; }

		// A registered prefab, built once per scene as an inactive template (not part of the scene).
		internal static GameObject Prefab(string key)
		{
			if (templates.TryGetValue(key, out GameObject go)) return go;
			if (!prefabs.TryGetValue(key, out Type[] types)) return null;
			go = new GameObject(key.Substring(key.LastIndexOf('/') + 1)) { active = false, template = true };
			objects.Remove(go);
			templates[key] = go;
			foreach (Type t in types) go.AddComponent(t);
			foreach (Component c in go.components.ToArray()) if (!Engine(c.GetType())) Fill(c);
			if (prefabValues.TryGetValue(key, out Action<GameObject> set)) set(go);
			return go;
		}

		internal static IEnumerable<FieldInfo> Serialized(Type type)
		{
			var chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
			foreach (Type t in chain)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType, true)) yield return f;
		}

		// Unity's rule for what it serializes: plain values, engine structs, object references, [Serializable]
		// classes and structs, and one-dimensional arrays and lists of these.
		internal static bool Serializable(Type t, bool collection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (collection && t.IsSZArray) return Serializable(t.GetElementType(), false);
			if (collection && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0], false);
			return !t.IsGenericType && !t.IsArray && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
				&& t.Assembly != typeof(object).Assembly;
		}

		// The shown (active and enabled) components of a type, in the order their objects were made.
		public static IEnumerable<Component> Shown(Type type)
		{
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) yield return c;
		}

		// ---- Lifecycle ----
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return methods[(type, name)] = m;
		}
		internal static object Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = Method(mb.GetType(), name);
			if (m == null) return null;
			try { return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null); }
			catch (Exception e) { Debug.LogException(e); return null; }
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb.enabled && !mb.onEnabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
		}
		internal static void Enable(MonoBehaviour mb) { mb.onEnabled = true; Call(mb, "OnEnable"); }
		internal static void Disable(MonoBehaviour mb) { mb.onEnabled = false; Call(mb, "OnDisable"); }

		// The object's hierarchy became active or inactive.
		internal static void Activate(GameObject go, bool active)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb)
				{
					if (active) Wake(mb);
					else
					{
						if (mb.onEnabled) Disable(mb);
						foreach (Coroutine co in mb.coroutines) co.done = true;
					}
				}
			foreach (Transform child in go.transform.children.ToArray()) if (child.gameObject.active) Activate(child.gameObject, active);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.Skip(1).ToArray()) DestroyNow(c);
				go.transform.parentT?.children.Remove(go.transform);
				go.transform.destroyed = true;
				objects.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { if (!c.gameObject.destroyed) DestroyNow(c.gameObject); return; }
				if (c is MonoBehaviour mb)
				{
					if (mb.onEnabled) Disable(mb);
					foreach (Coroutine co in mb.coroutines) co.done = true;
					if (mb.awoken) Call(mb, "OnDestroy");
				}
				c.gameObject.components.Remove(c);
			}
			obj.destroyed = true;
		}

		internal static readonly List<MonoBehaviour> looped = new List<MonoBehaviour>();
		internal static bool Looped(Type t) => Method(t, "Start") != null || Method(t, "Update") != null || Method(t, "LateUpdate") != null;
		static IEnumerable<MonoBehaviour> Live()
		{
			looped.RemoveAll(mb => mb.destroyed);
			return looped.Where(mb => mb.owner != null && !mb.owner.destroyed && mb.owner.activeInHierarchy).ToArray();
		}

		// ---- Coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = mb, root = routine, methodName = methodName };
			co.stack.Push(routine);
			mb.coroutines.Add(co);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			co.frame = frameCount;
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); moved = false; co.stack.Clear(); }
				if (!moved)
				{
					if (co.stack.Count > 0) co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.wait = y;
				if (y is WaitForSeconds w) co.until = Time.time + w.seconds;
				else if (y is WaitForSecondsRealtime r) co.until = Time.unscaledNow + r.seconds;
				return;
			}
		}

		static void Resume(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.frame == frameCount && !endOfFrame) continue;
				bool ready = endOfFrame ? co.wait is WaitForEndOfFrame
					: co.wait is WaitForSeconds ? Time.time >= co.until
					: co.wait is WaitForSecondsRealtime ? Time.unscaledNow >= co.until
					: co.wait is Coroutine other ? other.done
					: !(co.wait is WaitForEndOfFrame);
				if (ready) Step(co);
			}
			foreach (Coroutine co in coroutines) if (co.done) co.owner.coroutines.Remove(co);
			coroutines.RemoveAll(co => co.done);
		}

		// ---- The frame ----
		public static void Frame()
		{
			SynchronizationContext.SetSynchronizationContext(context);
			frameCount++;
			Time.unscaledDeltaTime = step;
			Time.deltaTime = step * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.unscaledNow += step;
			foreach (MonoBehaviour mb in Live())
				if (!mb.started && mb.onEnabled)
				{
					mb.started = true;
					if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine, null);
				}
			foreach (MonoBehaviour mb in Live()) if (mb.started && mb.onEnabled) Call(mb, "Update");
			Resume(false);
			foreach (MonoBehaviour mb in Live()) if (mb.started && mb.onEnabled) Call(mb, "LateUpdate");
			Resume(true);
			foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
			destroyQueue.Clear();
			if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadScene(s); }
			// A frame lets a little real time pass, so that the game's short real-time waits (await Task.Delay)
			// end within a frame or a few, as they do between Unity's frames.
			Thread.Sleep(1);
			context.Pump();
			keysDown.Clear();
			keysUp.Clear();
			scroll = 0f;
		}

		// ---- Input ----
		public static void SetKey(KeyCode key, bool down)
		{
			if (down && keys.Add(key)) keysDown.Add(key);
			if (!down && keys.Remove(key)) keysUp.Add(key);
		}
		public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			destroyQueue.Clear();
			templates.Clear();
			coroutines.Clear();
			looped.Clear();
			sceneComponents.Clear();
			context.Clear();
			keys.Clear(); keysDown.Clear(); keysUp.Clear();
			scroll = 0f;
			pendingScene = null;
			sceneName = "";
			frameCount = 0;
			Time.time = Time.unscaledNow = Time.deltaTime = Time.unscaledDeltaTime = 0f;
			Time.timeScale = 1f;
			Networking.NetworkServer.active = false; // a new process: the matchmaking server's matches stay
		}

		// ---- Instantiate ----
		internal static GameObject Clone(GameObject source, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<Object, Object>();
			GameObject clone = CopyTree(source, map);
			clone.name = source.name + "(Clone)";
			clone.active = source.active || source.template;
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform && c.GetType() == typeof(Transform)))
					foreach (FieldInfo f in Copied(c.GetType())) f.SetValue(pair.Value, Copy(f.GetValue(c), map, 0));
			clone.transform.parentT = parent;
			parent?.children.Add(clone.transform);
			if (placed) { clone.transform.position = position; clone.transform.rotation = rotation; }
			if (clone.activeInHierarchy) Activate(clone, true);
			return clone;
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name) { active = src.active };
			if (src.transform.GetType() != typeof(Transform)) Transform.Replace(go, src.transform.GetType());
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components.Skip(1))
			{
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.owner = go;
				if (c is Behaviour b) ((Behaviour)n).isEnabled = b.isEnabled;
				go.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children)
			{
				Transform t = CopyTree(child.gameObject, map).transform;
				t.parentT = go.transform;
				go.transform.children.Add(t);
			}
			return go;
		}

		// The engine's own components keep all their state in a clone; the game's keep what Unity serializes.
		static bool Engine(Type t) => t.Assembly == typeof(Object).Assembly;
		static IEnumerable<FieldInfo> Copied(Type type)
		{
			if (!Engine(type)) return Serialized(type);
			var all = new List<FieldInfo>();
			for (Type t = type; t != typeof(Transform) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				all.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsInitOnly));
			return all;
		}

		// References inside the cloned hierarchy point at the clones; plain data is copied, delegates are not.
		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (v is Delegate || depth > 10) return null;
			Type t = v.GetType();
			if (v is Array a)
			{
				Type e = t.GetElementType();
				Array n = typeof(Delegate).IsAssignableFrom(e) ? Array.CreateInstance(e, 0) : (Array)a.Clone();
				if (n.Length > 0 && t.IsSZArray) for (int i = 0; i < n.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				if (!typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0])) foreach (object e in (IList)v) n.Add(Copy(e, map, depth + 1));
				return n;
			}
			if (!Engine(t) && !t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly) return v;
			object c = New(t);
			foreach (FieldInfo f in Engine(t) ? Copied(t) : Serialized(t)) f.SetValue(c, Copy(f.GetValue(v), map, depth + 1));
			return c;
		}

		// A new plain object as Unity's serializer makes it: by its parameterless constructor, else without one.
		internal static object New(Type t) =>
			t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

		// async methods continue here: their continuations are posted and run once a frame on the frame's thread.
		sealed class FrameContext : SynchronizationContext
		{
			readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
			public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
			public override void Send(SendOrPostCallback d, object state) => d(state);
			public override SynchronizationContext CreateCopy() => this;
			internal void Pump()
			{
				for (int n = queue.Count; n > 0 && queue.TryDequeue(out var item); n--)
				{
					try { item.Item1(item.Item2); }
					catch (Exception e) { Debug.LogException(e); }
				}
			}
			internal void Clear() { while (queue.TryDequeue(out _)) { } }
		}
	}
}
