// Stand-in for Unity's renderers (Renderer, SpriteRenderer) and TextMesh: they keep what would be drawn, nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;

		public int sortingOrder { get; set; }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }

		public Color color { get; set; } = Color.white;

		internal override string HostDescribe()
		{
			return "SpriteRenderer sprite=" + (sprite != null ? sprite.name : "none") + " color=" + color + " enabled=" + enabled + " order=" + sortingOrder;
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
