// Stand-in for the Grids library part: helpers of the library's examples.
using UnityEngine;

namespace Gamelogic.Grids.Examples
{
	public static class ExampleUtils
	{
		public static readonly Color[] Colors =
		{
			new Color(0.9f, 0.9f, 0.9f), new Color(0.2f, 0.2f, 0.2f), new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.8f, 0.3f),
			new Color(0.3f, 0.4f, 0.9f), new Color(0.9f, 0.8f, 0.2f), new Color(0.9f, 0.5f, 0.1f), new Color(0.6f, 0.3f, 0.8f),
			new Color(0.2f, 0.8f, 0.8f), new Color(0.9f, 0.4f, 0.7f), new Color(0.5f, 0.3f, 0.1f), new Color(0.6f, 0.9f, 0.6f)
		};

		/// <summary>A screen-sized rectangle centred on the origin.</summary>
		public static Rect ScreenRect { get { return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height); } }

		/// <summary>from at 0, to at 1 and beyond.</summary>
		public static Color Blend(float t, Color from, Color to) { return Color.Lerp(from, to, t); }
	}
}
