// Stand-in for the Unity engine: Transform (hierarchy, local and world position, rotation and scale).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		internal Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		/// <summary>
		/// Multiplies the parents' scales axis by axis and ignores their rotation, whereas Unity's
		/// lossyScale accounts for a rotated parent.
		/// </summary>
		public Vector3 lossyScale => parentT == null ? localScale : Scale(parentT.lossyScale, localScale);
		static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public int childCount => children.Count;

		public Transform parent { get => parentT; set => SetParent(value); }
		internal Transform root => parentT == null ? this : parentT.root;

		public Vector3 position
		{
			get => parentT == null ? localPosition : parentT.position + parentT.rotation * Scale(parentT.lossyScale, localPosition);
			set
			{
				if (parentT == null) { localPosition = value; return; }
				Vector3 p = parentT.rotation.inverse * (value - parentT.position), s = parentT.lossyScale;
				localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
			}
		}
		public Quaternion rotation
		{
			get => parentT == null ? localRotation : parentT.rotation * localRotation;
			set => localRotation = parentT == null ? value : parentT.rotation.inverse * value;
		}

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			bool was = gameObject.activeInHierarchy;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			// Only position and rotation are put back here, while Unity also changes localScale so
			// that the world scale stays the same.
			if (worldPositionStays) { position = pos; rotation = rot; }
			if (gameObject.activeInHierarchy != was) EngineHost.Activate(gameObject, !was);
		}

		public Transform GetChild(int index) => children[index];

		// Turns by Euler angles (degrees) about the object's own axes.
		public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

		// Gives a GameObject a Transform of a subclass (RectTransform), keeping its place and children.
		internal static void Replace(GameObject go, Type type)
		{
			Transform old = go.transform, t = (Transform)Activator.CreateInstance(type, true);
			t.owner = go;
			t.parentT = old.parentT;
			t.localPosition = old.localPosition;
			t.localRotation = old.localRotation;
			t.localScale = old.localScale;
			t.children.AddRange(old.children);
			foreach (Transform c in t.children) c.parentT = t;
			if (t.parentT != null) t.parentT.children[t.parentT.children.IndexOf(old)] = t;
			go.components[0] = t;
		}
	}
}
