// Stand-in for Unity's UI components (UnityEngine.UI): graphics, text, images, buttons, input fields, layout and scroll views.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		/// <summary>
		/// Setting the colour here only stores it, while Unity's Graphic also marks its vertices
		/// dirty for redrawing.
		/// </summary>
		public virtual Color color { get; set; } = Color.white;

		public RectTransform rectTransform
		{
			get { return GetComponent<RectTransform>(); }
		}
	}

	public class Text : Graphic
	{
		string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		internal override string HostDescribe()
		{
			return "Text '" + m_Text + "' enabled=" + enabled;
		}

		internal override string HostVisibleText()
		{
			return enabled ? m_Text : null;
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }

		internal override string HostDescribe()
		{
			return "Image sprite=" + (sprite != null ? sprite.name : "none") + " color=" + color + " enabled=" + enabled;
		}
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;

		public Graphic targetGraphic { get; set; }

		public Image image
		{
			get { return targetGraphic as Image; }
			set { targetGraphic = value; }
		}
	}

	public class Button : Selectable
	{
		public UnityEvent onClick { get; set; } = new UnityEvent();

		internal override string HostDescribe()
		{
			return "Button interactable=" + interactable;
		}
	}

	public class InputField : Selectable
	{
		string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		internal override string HostDescribe()
		{
			return "InputField '" + m_Text + "' interactable=" + interactable;
		}

		internal override string HostVisibleText()
		{
			return enabled ? m_Text : null;
		}
	}

	public class GridLayoutGroup : MonoBehaviour
	{
		public Vector2 cellSize { get; set; } = new Vector2(100, 100);

		public Vector2 spacing { get; set; } = Vector2.zero;
	}

	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content { get; set; }
	}
}
