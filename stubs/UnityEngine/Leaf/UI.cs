// Stand-in for Unity's UI components (UnityEngine.UI): graphics, text, images, buttons, input fields, layout and scroll views.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		Color m_Color = Color.white;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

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
		Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		internal override string HostDescribe()
		{
			return "Image sprite=" + (m_Sprite != null ? m_Sprite.name : "none") + " color=" + color + " enabled=" + enabled;
		}
	}

	public class Selectable : MonoBehaviour
	{
		bool m_Interactable = true;
		Graphic m_TargetGraphic;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public Graphic targetGraphic
		{
			get { return m_TargetGraphic; }
			set { m_TargetGraphic = value; }
		}

		public Image image
		{
			get { return m_TargetGraphic as Image; }
			set { m_TargetGraphic = value; }
		}
	}

	public class Button : Selectable
	{
		UnityEvent m_OnClick = new UnityEvent();

		public UnityEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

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
		Vector2 m_CellSize = new Vector2(100, 100);
		Vector2 m_Spacing = Vector2.zero;

		public Vector2 cellSize
		{
			get { return m_CellSize; }
			set { m_CellSize = value; }
		}

		public Vector2 spacing
		{
			get { return m_Spacing; }
			set { m_Spacing = value; }
		}
	}

	public class ScrollRect : MonoBehaviour
	{
		RectTransform m_Content;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}
	}
}
