// Stand-in for the Unity engine: JsonUtility. What Unity serializes (public and [SerializeField] fields, nested [Serializable]
// classes, arrays, lists, engine structs as {x,y,z} / {r,g,b,a}) is read and written through System.Text.Json.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		public static string ToJson(object obj)
		{
			var stream = new MemoryStream();
			using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(w, obj, 0);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		static void WriteObject(Utf8JsonWriter w, object o, int depth)
		{
			w.WriteStartObject();
			if (depth < 10)
				foreach (FieldInfo f in EngineHost.Serialized(o.GetType()))
				{
					w.WritePropertyName(f.Name);
					WriteValue(w, f.GetValue(o), f.FieldType, depth);
				}
			w.WriteEndObject();
		}

		/// <summary>
		/// An engine object reference is written as {"instanceID":0} in this stub, whatever the
		/// object, unlike Unity, which writes the referenced object's own instance ID.
		/// </summary>
		static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
		{
			if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t == typeof(float)) w.WriteNumberValue((float)v);
			else if (t == typeof(double)) w.WriteNumberValue((double)v);
			else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
			else if (typeof(Object).IsAssignableFrom(t)) { w.WriteStartObject(); w.WriteNumber("instanceID", 0); w.WriteEndObject(); }
			else if (t.IsSZArray || typeof(IList).IsAssignableFrom(t))
			{
				Type e = t.IsSZArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) foreach (object item in (IEnumerable)v) WriteValue(w, item, e, depth);
				w.WriteEndArray();
			}
			// A null [Serializable] object is written with its defaults, as Unity does.
			else WriteObject(w, v ?? EngineHost.New(t), depth + 1);
		}

		// Absent keys keep the values the object's field initialisers gave.
		public static T FromJson<T>(string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				return (T)Read(doc.RootElement, typeof(T), null);
		}

		static object Read(JsonElement e, Type t, object existing)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.String when t == typeof(string): return e.GetString();
				case JsonValueKind.True when t == typeof(bool): return true;
				case JsonValueKind.False when t == typeof(bool): return false;
				case JsonValueKind.Number when t.IsEnum: return Enum.ToObject(t, e.GetInt64());
				case JsonValueKind.Number when t.IsPrimitive:
					return e.TryGetInt64(out long l) && t != typeof(float) && t != typeof(double) ? Convert.ChangeType(l, t) : Convert.ChangeType(e.GetDouble(), t);
				case JsonValueKind.Array when t.IsSZArray || typeof(IList).IsAssignableFrom(t):
					Type et = t.IsSZArray ? t.GetElementType() : t.GetGenericArguments()[0];
					var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(et));
					foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item, et, et.IsValueType ? EngineHost.New(et) : null));
					if (!t.IsSZArray) return list;
					Array a = Array.CreateInstance(et, list.Count);
					list.CopyTo(a, 0);
					return a;
				case JsonValueKind.Object when !typeof(Object).IsAssignableFrom(t) && !t.IsPrimitive && t != typeof(string):
					object o = existing ?? EngineHost.New(t);
					foreach (FieldInfo f in EngineHost.Serialized(t))
						if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(o, Read(v, f.FieldType, f.GetValue(o)));
					return o;
				default: return existing;
			}
		}
	}
}
