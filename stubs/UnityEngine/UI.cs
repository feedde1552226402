// Stand-in for Unity's UI (UnityEngine.UI): buttons, texts, images and sliders with nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Button : Component
	{
		/// <summary>Runtime listeners: a copy made by Instantiate starts with none.</summary>
		[NonSerialized]
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent
		{
			readonly List<Action> listeners = new List<Action>();

			public void AddListener(Action call) => listeners.Add(call);

			public void Invoke()
			{
				foreach (var listener in listeners.ToArray())
				{
					listener();
				}
			}
		}
	}

	public class Text : Component
	{
		public string text = "";
	}

	public class Image : Component
	{
		public Sprite sprite;
	}

	public class Slider : Component
	{
		public float value;
	}
}
