// Stand-in for Unity's renderers (Renderer, SpriteRenderer) and TextMesh: they keep what would be drawn, nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		bool m_Enabled = true;
		int m_SortingOrder;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		Sprite m_Sprite;
		Color m_Color = Color.white;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		internal override string HostDescribe()
		{
			return "SpriteRenderer sprite=" + (m_Sprite != null ? m_Sprite.name : "none") + " color=" + m_Color + " enabled=" + enabled + " order=" + sortingOrder;
		}
	}

	public class TextMesh : Component
	{
		string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		internal override string HostDescribe()
		{
			return "TextMesh '" + m_Text + "'";
		}

		internal override string HostVisibleText()
		{
			return m_Text;
		}
	}
}
