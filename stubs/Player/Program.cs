// The host's part (stands in for the Unity player): builds the first scene, runs frames and
// reads one command a line from a script file or standard input (see README).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	static readonly Assembly game = typeof(titleUI).Assembly;

	public static int Main(string[] args)
	{
		Scenes.Register();
		EngineHost.LoadScene("title");
		EngineHost.Frame();
		TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
		string line;
		while ((line = input.ReadLine()) != null)
		{
			if (!Run(line)) break;
		}
		return 0;
	}

	/// Runs one command; false on quit.
	public static bool Run(string line)
	{
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return true;
		try { return Command(line, w); }
		catch (Exception e) { Console.WriteLine(line.Trim() + ": " + (e.InnerException ?? e).Message); return true; } // a word the game has not (a type, a number): one line, the run goes on
	}

	static bool Command(string line, string[] w)
	{
		switch (w[0])
		{
			case "quit": return false;
			case "frames": Frames(int.Parse(w[1])); break;
			case "wait": Frames((int)Math.Ceiling(float.Parse(w[1], CultureInfo.InvariantCulture) / EngineHost.step)); break;
			case "key": EngineHost.SetKey(Key(w[1]), true); Frames(1); EngineHost.SetKey(Key(w[1]), false); Frames(1); break;
			case "hold": EngineHost.SetKey(Key(w[1]), true); Frames(1); break;
			case "release": EngineHost.SetKey(Key(w[1]), false); Frames(1); break;
			case "mouse": EngineHost.mousePosition = new Vector3(Num(w[1]), Num(w[2]), 0); Frames(1); break;
			case "click":
				int b = w.Length > 1 ? int.Parse(w[1]) : 0;
				EngineHost.SetMouseButton(b, true); Frames(1); EngineHost.SetMouseButton(b, false); Frames(1); break;
			case "scroll": EngineHost.scroll = Num(w[1]); Frames(1); break;
			case "press": Press(w[1], w.Skip(2).ToArray()); Frames(1); break;
			case "show": Console.WriteLine(w[1] + " = " + Show(w[1])); break;
			case "type": Type(w[1], Rest(line, 2)); Frames(1); break;
			case "button": Button(Rest(line, 1)); Frames(1); break;
			default: Console.WriteLine("unknown command: " + w[0]); break;
		}
		return true;
	}

	static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Frame(); }
	static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);
	static KeyCode Key(string s) => (KeyCode)Enum.Parse(typeof(KeyCode), s, true);

	/// The line after its first n words, as typed.
	static string Rest(string line, int n)
	{
		string rest = line.Trim();
		for (int i = 0; i < n; i++) rest = rest.Contains(' ') ? rest.Substring(rest.IndexOf(' ') + 1).TrimStart() : "";
		return rest;
	}

	/// "Type.member" or "Type#N.member": the scene's (Nth shown) instance of the type, and the member's name.
	static (Type, object, string) Target(string typeDotMember)
	{
		int dot = typeDotMember.LastIndexOf('.');
		string[] typeAndN = typeDotMember.Substring(0, dot).Split('#');
		Type t = game.GetType(typeAndN[0], true);
		int n = typeAndN.Length > 1 ? int.Parse(typeAndN[1]) : 1;
		return (t, EngineHost.Shown(t).ElementAtOrDefault(n - 1), typeDotMember.Substring(dot + 1));
	}

	/// What a scene button wired to Type.method does. A pointer event's data is a left click, as the player's.
	public static void Press(string typeDotMethod, string[] args)
	{
		var (t, target, name) = Target(typeDotMethod);
		// The method of that name that takes these words (a pointer event's data and left-out optional parameters aside).
		MethodInfo m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
			.Where(x => x.Name == name).Select(x => (x, ps: x.GetParameters().Where(p => p.ParameterType != typeof(PointerEventData)).ToArray()))
			.Where(x => x.ps.Length >= args.Length && x.ps.Skip(args.Length).All(p => p.IsOptional)).OrderBy(x => x.ps.Length).Select(x => x.x).FirstOrDefault();
		if (m == null) { Console.WriteLine("no method " + typeDotMethod + " takes " + args.Length + " argument(s)"); return; }
		if (!m.IsStatic && target == null) { Console.WriteLine(typeDotMethod + ": (none shown)"); return; }
		int next = 0;
		object[] values = m.GetParameters().Select(p => p.ParameterType == typeof(PointerEventData) ? new PointerEventData { button = PointerEventData.InputButton.Left }
			: next < args.Length ? Arg(p.ParameterType, args[next++]) : p.DefaultValue).ToArray();
		// As Unity's event system: a button's exception is logged and the game goes on.
		try { m.Invoke(m.IsStatic ? null : target, values); }
		catch (TargetInvocationException e) { Logged(e.InnerException); }
	}

	static object Arg(Type type, string s)
	{
		if (type == typeof(string)) return s;
		if (type.IsEnum) return Enum.Parse(type, s, true);
		if (type == typeof(InputField)) return new GameObject("InputField").AddComponent<InputField>().With(s); // the field as the player typed it
		if (type == typeof(GameObject)) return ((Component)UnityEngine.Object.FindObjectOfType(game.GetType(s, true))).gameObject;
		if (typeof(Component).IsAssignableFrom(type)) return UnityEngine.Object.FindObjectOfType(game.GetType(s, false) ?? type);
		return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
	}

	const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	/// Reads a field or property of the scene's instance.
	public static string Show(string typeDotMember)
	{
		Type t; object target; string name;
		try { (t, target, name) = Target(typeDotMember); }
		catch (Exception) { return "(no such type)"; }
		FieldInfo f = t.GetField(name, all);
		PropertyInfo p = f == null ? t.GetProperty(name, all) : null;
		if (f == null && p == null) return "(no such member)";
		bool isStatic = f != null ? f.IsStatic : p.GetMethod.IsStatic;
		if (!isStatic && target == null) return "(none shown)";
		object v = f != null ? f.GetValue(isStatic ? null : target) : p.GetValue(target);
		if (v is System.Collections.IEnumerable e && !(v is string)) return string.Join(", ", e.Cast<object>().Select(Item));
		if (v is Text text) return text.text; // what the label reads
		if (v is InputField field) return field.text;
		if (v is GameObject go) return go.name + (go.activeInHierarchy ? " (shown)" : " (hidden)"); // a menu, as the player sees it
		if (v != null && v.GetType().IsValueType && v.GetType().GetMethod("ToString", System.Type.EmptyTypes).DeclaringType == typeof(ValueType)) // a plain struct (a cell): its fields
			return "(" + string.Join(", ", v.GetType().GetFields().Select(x => x.Name + " " + x.GetValue(v))) + ")";
		return v == null ? "null" : v.ToString();
	}

	/// A list's item as read: a destroyed object is null, as in Unity; an object made without a scene object by its type.
	static string Item(object o)
	{
		if (o is UnityEngine.Object u && u == null) return "null";
		return o is Component c && c.gameObject == null ? c.GetType().Name : o?.ToString() ?? "null";
	}

	/// Types into a text field of the scene's instance: its text, then what typing and pressing Enter run.
	public static void Type(string typeDotField, string text)
	{
		var (t, target, name) = Target(typeDotField);
		string[] element = name.Split('[', ']'); // "Field[K]": the Kth field of an array (a colour picker's hex fields)
		object v = t.GetField(element[0], all).GetValue(target);
		if (v is Array fields) v = fields.GetValue(int.Parse(element[1]));
		if (v is Text label) { label.text = text; return; } // the text that a field shows and its owner reads
		var field = (InputField)v;
		EventSystem.current.SetSelectedGameObject(field.gameObject); // the field clicked into
		field.text = text;
		try { field.onValueChanged.Invoke(text); field.onEndEdit.Invoke(text); }
		catch (Exception e) { Logged(e); }
	}

	/// Clicks the shown button whose label reads the text: a text on the button, else on the row that holds it.
	public static void Button(string label)
	{
		foreach (Button b in EngineHost.Shown(typeof(Button)).Cast<Button>())
		{
			Text[] texts = b.gameObject.GetComponentsInChildren<Text>();
			if (texts.Length == 0 && b.transform.parent != null) texts = b.transform.parent.gameObject.GetComponentsInChildren<Text>();
			if (b.interactable && texts.Any(x => string.Equals(x.text.Trim(), label, StringComparison.OrdinalIgnoreCase)))
			{
				try { b.onClick.Invoke(); }
				catch (Exception e) { Logged(e); }
				return;
			}
		}
		Console.WriteLine("no shown button reads " + label);
	}

	// As Unity's event system: what a button or a field's listener throws is logged as one line and the game goes on.
	static void Logged(Exception e) => Debug.LogError(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());

	static InputField With(this InputField field, string text) { field.text = text; return field; }
}
