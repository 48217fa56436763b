// Stand-in for Unity's immediate-mode GUI (GUI.Label, GUIStyle): labels of the frame are kept for the host's `show`.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUI
	{
		internal static List<string> HostLabels = new List<string>();

		public static void Label(Rect position, string text, GUIStyle style)
		{
			HostLabels.Add(text);
		}
	}
}
