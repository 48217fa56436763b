// Stand-in for the Unity engine: Application (quit, player flags, blank PNG screenshots) and ParticleSystem.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }

		/// <summary>Ends the host loop after this frame.</summary>
		public static void Quit() { Host.quit = true; }

		/// <summary>Writes a PNG of screen size; there is no renderer, so the picture is blank.</summary>
		public static void CaptureScreenshot(string filename)
		{
			File.WriteAllBytes(filename, Png.Blank(Screen.width, Screen.height));
		}
	}

	/// <summary>A minimal PNG encoder (8-bit RGB, no filtering, zlib-compressed).</summary>
	internal static class Png
	{
		static uint[] table;

		internal static byte[] Blank(int width, int height)
		{
			byte[] raw = new byte[(width * 3 + 1) * height];
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true)) zs.Write(raw, 0, raw.Length);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			Put(header, 0, (uint)width);
			Put(header, 4, (uint)height);
			header[8] = 8;
			header[9] = 2;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Put(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[12 + data.Length];
			Put(b, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			data.CopyTo(b, 8);
			Put(b, 8 + data.Length, Crc(b, 4, 4 + data.Length));
			s.Write(b, 0, b.Length);
		}

		static uint Crc(byte[] b, int start, int count)
		{
			if (table == null)
			{
				table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = start; i < start + count; i++) crc = table[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}

	/// <summary>A particle effect; there is no renderer, so it is only a component to find and switch on and off.</summary>
	public sealed class ParticleSystem : Component { }
}
