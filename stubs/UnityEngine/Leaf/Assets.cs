// Stand-in for Unity's asset types: Texture2D (pixels kept in memory, PNG size read by LoadImage), Sprite, Material, TextAsset.
namespace UnityEngine
{
	public class Texture2D : Object
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height)
		{
			Resize(width, height);
		}

		public int width { get; private set; }

		public int height { get; private set; }

		void Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			m_Pixels = new Color[width * height];
		}

		// Coordinates outside the texture wrap around (Unity's default wrap mode, Repeat).
		int Index(int x, int y)
		{
			x %= width;
			y %= height;
			if (x < 0) x += width;
			if (y < 0) y += height;
			return y * width + x;
		}

		public Color GetPixel(int x, int y)
		{
			return m_Pixels[Index(x, y)];
		}

		public void SetPixel(int x, int y, Color color)
		{
			m_Pixels[Index(x, y)] = color;
		}

		/// <summary>Takes the size from the PNG header; the pixels are not decoded (nothing here draws them).</summary>
		public bool LoadImage(byte[] data)
		{
			byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (data == null || data.Length < 24) return false;
			for (int i = 0; i < signature.Length; i++)
			{
				if (data[i] != signature[i]) return false;
			}
			if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R') return false;
			int w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			int h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			if (w <= 0 || h <= 0) return false;
			Resize(w, h);
			return true;
		}
	}

	public class Sprite : Object
	{
		Rect m_Rect;
		Vector2 m_Pivot;

		Sprite()
		{
		}

		public float pixelsPerUnit { get; private set; }

		/// <summary>Extent in world units around the pivot: the rect's size over pixelsPerUnit.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_Rect.width / pixelsPerUnit, m_Rect.height / pixelsPerUnit, 0f);
				return new Bounds(new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0f), size);
			}
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { m_Rect = rect, m_Pivot = pivot, pixelsPerUnit = pixelsPerUnit };
		}
	}

	public class Material : Object
	{
	}

	public class TextAsset : Object
	{

		public TextAsset(string text)
		{
			this.text = text ?? "";
		}

		public string text { get; }
	}
}
