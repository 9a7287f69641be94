// Stand-in for the Unity engine: renderers, sprites, textures, materials, canvas, RectTransform,
// 2D collider and screenshots. Blank: they keep their values and draw nothing; an image's size is
// read from its file header, and the images written are blank PNGs.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material mat;
		public bool enabled = true;
		public int sortingOrder;
		// Every renderer has a material in Unity (the default sprite material).
		public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];
		public Color startColor = Color.white, endColor = Color.white;
		public int positionCount { get { return positions.Length; } set { Array.Resize(ref positions, value); } }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public Vector2 GetTextureOffset(string name) { Vector2 o; return offsets.TryGetValue(name, out o) ? o : Vector2.zero; }
		public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }

	public class Texture2D : Object
	{
		public int width, height;
		public FilterMode filterMode = FilterMode.Bilinear;
		Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Takes the size of a PNG or JPEG image; its pixels are not kept (nothing is drawn).
		public bool LoadImage(byte[] data)
		{
			if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return true;
			}
			for (int i = 2; data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && i + 8 < data.Length; i += 2 + ((data[i + 2] << 8) | data[i + 3]))
			{
				if (data[i] != 0xFF) break;
				if (data[i + 1] >= 0xC0 && data[i + 1] <= 0xC3)
				{
					height = (data[i + 5] << 8) | data[i + 6];
					width = (data[i + 7] << 8) | data[i + 8];
					return true;
				}
			}
			return false;
		}

		public byte[] EncodeToPNG() { return BlankPng(width, height); }

		// A fully transparent RGBA PNG of the given size.
		internal static byte[] BlankPng(int w, int h)
		{
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				byte[] row = new byte[1 + w * 4];
				for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, w); BigEndian(ihdr, 4, h);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] tail = new byte[4];
			BigEndian(tail, 0, (int)~crc);
			s.Write(head, 0, 8); s.Write(data, 0, data.Length); s.Write(tail, 0, 4);
		}
	}

	public class Sprite : Object
	{
		public Rect rect;
		public float pixelsPerUnit = 100f;
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { rect = rect, pixelsPerUnit = pixelsPerUnit };
		}
	}

	public static class ScreenCapture
	{
		// Writes a blank image of the screen's size.
		public static void CaptureScreenshot(string filename)
		{
			File.WriteAllBytes(filename, Texture2D.BlankPng(Screen.width, Screen.height));
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }
	}

	public static class RectTransformUtility
	{
		// The point of the rectangle's plane under a screen point (orthographic camera, or an
		// overlay canvas when there is no camera).
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			Vector3 p = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(screenPoint);
			worldPoint = new Vector3(p.x, p.y, rect.position.z);
			return true;
		}
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public class Canvas : Behaviour { }

	// A box around the object's position (no physics is simulated).
	public class Collider2D : Behaviour
	{
		public Vector2 offset;
		public Vector2 size = Vector2.one;
		public bool OverlapPoint(Vector2 point)
		{
			Vector2 c = (Vector2)transform.position + offset;
			return Mathf.Abs(point.x - c.x) <= size.x / 2 && Mathf.Abs(point.y - c.y) <= size.y / 2;
		}
	}
}

// The game's files import UnityEngine.U2D and UnityEngine.Rendering without using a type of them:
// one type each keeps the namespaces there.
namespace UnityEngine.U2D
{
	public class SpriteAtlas : Object { }
}

namespace UnityEngine.Rendering
{
	public class SortingGroup : Behaviour { }
}
