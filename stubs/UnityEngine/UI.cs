// Stand-in for the Unity engine: UI widgets (UnityEngine.UI) and UnityEvent (UnityEngine.Events).
// Blank: each widget keeps its values and draws nothing; a button's onClick and an input field's events can be invoked.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
	}

	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
	}
}

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public float lineSpacing = 1f;
		public FontStyle fontStyle;
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, disabledColor;
	}

	public class Selectable : Behaviour
	{
		public bool interactable = true;
		public ColorBlock colors;
		public Image image { get { return GetComponent<Image>(); } }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : Events.UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		/// <summary>
		/// This is a plain field: setting it neither clamps it to a range nor runs any listener,
		/// unlike Unity's Slider, whose value setter clamps and raises onValueChanged.
		/// </summary>
		public float value;
	}

	public class Scrollbar : Selectable
	{
		public float value;
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public string text;
			public OptionData(string text) { this.text = text; }
		}
		public List<OptionData> options = new List<OptionData>();
		public int value;
	}

	public class InputField : Selectable
	{
		// What typing (onValueChanged) and pressing Enter (onEndEdit) run: the host types, the scene wires listeners.
		public class OnChangeEvent : Events.UnityEvent<string> { }
		public class SubmitEvent : Events.UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		/// <summary>
		/// This is a plain field: assigning it runs no onValueChanged listeners, while Unity's text
		/// setter does, so here those listeners run only through Invoke.
		/// </summary>
		public string text = "";
		public int caretPosition;
		public void MoveTextEnd(bool shift) { caretPosition = text.Length; }
	}

	public static class LayoutRebuilder
	{
		// No layout is computed here: nothing is drawn.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
