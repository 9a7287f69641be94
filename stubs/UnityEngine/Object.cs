// Stand-in for the Unity engine: the object model (Object, Component, Behaviour, MonoBehaviour),
// Instantiate/Destroy and the coroutine calls of MonoBehaviour. The frame loop is in Lifecycle/EngineHost.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model on plain classes: a destroyed flag makes objects compare equal
	/// to null, Instantiate has EngineHost clone the source GameObject and returns the clone's
	/// component at the same index as the original's, and enabling, destroying and coroutines are
	/// handed to EngineHost, with the Stop calls only marking coroutines done.
	/// </summary>
	public class Object
	{
		internal bool destroyed;
		string objName = "";
		public virtual string name { get => objName; set => objName = value; }

		// A destroyed object compares equal to null, as in Unity.
		static bool Dead(Object o) => o is null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object o) => o is Object ob ? this == ob : o == null && destroyed;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false, default, default);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false, default, default);
		/// <summary>
		/// This stub ignores instantiateInWorldSpace. In Unity, true keeps the clone's world
		/// position under the new parent.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => Instantiate(original, parent, false, default, default);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, null, true, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Instantiate(original, parent, true, position, rotation);
		static T Instantiate<T>(T original, Transform parent, bool placed, Vector3 position, Quaternion rotation) where T : Object
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject clone = EngineHost.Clone(source, parent, placed, position, rotation);
			if (original is GameObject) return clone as T;
			int index = source.components.IndexOf((Component)(Object)original);
			return clone.components[index] as T;
		}

		// Destroyed at the end of the frame, as Unity does.
		public static void Destroy(Object obj) { if (obj) EngineHost.destroyQueue.Add(obj); }
		public static void DestroyImmediate(Object obj) { if (obj) EngineHost.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go && go.transform.parent == null) go.keep = true; // as Unity: a child's call keeps nothing
		}
		// Unity's EventSystem.current and NetworkManager.singleton, and the host's `press`, find their object this way.
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static Object FindObjectOfType(Type type) => EngineHost.Shown(type).FirstOrDefault();
	}

	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject => owner;
		public Transform transform => owner.transform;
		public override string name { get => owner.name; set => owner.name = value; }
		public T GetComponent<T>() => owner.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>(false);
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;
		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour mb && owner != null && owner.activeInHierarchy)
				{
					if (value) EngineHost.Enable(mb); else EngineHost.Disable(mb);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, onEnabled, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		// The frame loop only visits behaviours whose class has Start, Update or LateUpdate.
		public MonoBehaviour() { if (EngineHost.Looped(GetType())) EngineHost.looped.Add(this); }

		public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) =>
			EngineHost.StartCoroutine(this, (IEnumerator)EngineHost.Call(this, methodName), methodName);
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in coroutines) if (c.root == routine) c.done = true;
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines) if (c.methodName == methodName) c.done = true;
		}
	}
}
