// The host's part (stands in for the Unity player): builds the first scene, runs frames and
// reads one command a line from a script file or standard input (see README).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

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
			default: Console.WriteLine("unknown command: " + w[0]); break;
		}
		return true;
	}

	static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Frame(); }
	static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);
	static KeyCode Key(string s) => (KeyCode)Enum.Parse(typeof(KeyCode), s, true);

	static (Type, object, string) Target(string typeDotMember)
	{
		int dot = typeDotMember.LastIndexOf('.');
		Type t = game.GetType(typeDotMember.Substring(0, dot), true);
		return (t, UnityEngine.Object.FindObjectOfType(t), typeDotMember.Substring(dot + 1));
	}

	/// What a scene button wired to Type.method does.
	public static void Press(string typeDotMethod, string[] args)
	{
		var (t, target, name) = Target(typeDotMethod);
		MethodInfo m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
			.First(x => x.Name == name && x.GetParameters().Length == args.Length);
		object[] values = m.GetParameters().Select((p, i) => Arg(p.ParameterType, args[i])).ToArray();
		// As Unity's event system: a button's exception is logged and the game goes on.
		try { m.Invoke(m.IsStatic ? null : target, values); }
		catch (TargetInvocationException e) { Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " " + e.InnerException.StackTrace?.Split('\n')[0].Trim()); }
	}

	static object Arg(Type type, string s)
	{
		if (type == typeof(string)) return s;
		if (type == typeof(GameObject)) return ((Component)UnityEngine.Object.FindObjectOfType(game.GetType(s, true))).gameObject;
		if (typeof(Component).IsAssignableFrom(type)) return UnityEngine.Object.FindObjectOfType(game.GetType(s, false) ?? type);
		return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
	}

	/// Reads a field or property of the scene's instance.
	public static string Show(string typeDotMember)
	{
		var (t, target, name) = Target(typeDotMember);
		const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		FieldInfo f = t.GetField(name, all);
		object v = f != null ? f.GetValue(f.IsStatic ? null : target) : t.GetProperty(name, all).GetValue(target);
		if (v is System.Collections.IEnumerable e && !(v is string)) return string.Join(", ", e.Cast<object>());
		if (v is UnityEngine.UI.Text text) return text.text; // what the label reads
		return v == null ? "null" : v.ToString();
	}
}
