// Stand-in for Unity's Gradient: colour and alpha keys blended linearly by Evaluate.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	[Serializable]
	public class Gradient
	{
		GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			m_ColorKeys = (GradientColorKey[])colorKeys.Clone();
			m_AlphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
			Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
			Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
		}

		/// <summary>
		/// This stub has no blend mode, so Evaluate always blends linearly between keys; Unity's
		/// Gradient also has a fixed mode, which holds each key's colour until the next one.
		/// </summary>
		public Color Evaluate(float time)
		{
			int i = Segment(m_ColorKeys.Length, k => m_ColorKeys[k].time, time, out float t);
			Color a = m_ColorKeys[i].color, b = m_ColorKeys[Math.Min(i + 1, m_ColorKeys.Length - 1)].color;
			int j = Segment(m_AlphaKeys.Length, k => m_AlphaKeys[k].time, time, out float u);
			float a0 = m_AlphaKeys[j].alpha, a1 = m_AlphaKeys[Math.Min(j + 1, m_AlphaKeys.Length - 1)].alpha;
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a0 + (a1 - a0) * u);
		}

		// Index of the key at or before time and the fraction of the way to the next key.
		static int Segment(int count, Func<int, float> keyTime, float time, out float fraction)
		{
			fraction = 0f;
			if (time <= keyTime(0)) return 0;
			for (int k = 0; k < count - 1; k++)
			{
				float t0 = keyTime(k), t1 = keyTime(k + 1);
				if (time < t1)
				{
					fraction = t1 > t0 ? (time - t0) / (t1 - t0) : 0f;
					return k;
				}
			}
			return count - 1;
		}
	}
}
