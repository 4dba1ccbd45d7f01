// A stand-in for Unity's UI (UnityEngine.UI): plain components whose clicks the console start makes.
using System;

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public int fontSize;
	}

	public class Image : Behaviour { }

	public class Selectable : Behaviour { }

	public class Button : Selectable
	{
		public Action onClick;
	}

	// Like the engine's On Value Changed: the listeners are called each time isOn changes.
	public class Toggle : Selectable
	{
		bool on;
		public Action onValueChanged;

		public bool isOn
		{
			get => on;
			set
			{
				if (on == value)
					return;
				on = value;
				onValueChanged?.Invoke();
			}
		}
	}
}
