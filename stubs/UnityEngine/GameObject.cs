// Stand-in for the Unity engine: GameObject (name, active state, components).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, keep, template;
		public Transform transform => (Transform)components[0];

		public GameObject(string name)
		{
			this.name = name;
			components.Add(new Transform { owner = this });
			EngineHost.objects.Add(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (activeInHierarchy != was) EngineHost.Activate(this, value);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		internal Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return GetComponent(type);
			var c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			if (c is MonoBehaviour mb && activeInHierarchy) EngineHost.Wake(mb);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		internal Component GetComponent(Type type)
		{
			// A Transform asked for as a subclass (RectTransform) becomes one, as UI objects are in Unity.
			if (type != typeof(Transform) && typeof(Transform).IsAssignableFrom(type) && !type.IsInstanceOfType(transform))
				Transform.Replace(this, type);
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			if (includeInactive || activeInHierarchy)
			{
				found.AddRange(components.OfType<T>());
				foreach (Transform child in transform.children) found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
			}
			return found.ToArray();
		}
	}
}
