// Stand-in for the Unity engine: Time, Debug and Random.
using System;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		internal const double FrameLength = 1.0 / 60.0;
		internal static double timeD, unscaledD;
		internal static int frames;
		static float scale = 1f;
		static float delta = (float)FrameLength;

		internal static void Reset()
		{
			timeD = unscaledD = 0;
			frames = 0;
			scale = 1f;
			delta = (float)FrameLength;
		}

		/// <summary>
		/// Each frame advances exactly 1/60 second times timeScale here, unlike Unity, which
		/// measures real elapsed time.
		/// </summary>
		internal static void BeginFrame()
		{
			frames++;
			delta = (float)(FrameLength * scale);
			timeD += FrameLength * scale;
			unscaledD += FrameLength;
		}

		public static float timeScale
		{
			get { return scale; }
			set { scale = Math.Max(0f, value); }
		}

		public static float deltaTime { get { return delta; } }
		public static float unscaledTime { get { return (float)unscaledD; } }
		/// <summary>
		/// Simulated unscaled time here, unlike Unity, where this is wall-clock time.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)unscaledD; } }
	}

	public static class Debug
	{
		static void Write(string s) { (Host.Output ?? Console.Out).WriteLine(s); }

		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception exception)
		{
			string trace = string.Join(Environment.NewLine, (exception.StackTrace ?? "").Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
				.Where(l => !l.Contains(" System.Reflection.") && !l.Contains(" UnityEngine.Engine.")));
			Write(exception.GetType().Name + ": " + exception.Message + (trace.Length > 0 ? Environment.NewLine + trace : ""));
		}
	}

	public static class Random
	{
		static System.Random rng = new System.Random();

		internal static void Reset() { rng = new System.Random(); }

		public static void InitState(int seed) { rng = new System.Random(seed); }

		/// <summary>An int in [min, max) (min when max &lt;= min).</summary>
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * (float)(rng.Next(0, 0x1000001) / (double)0x1000000); }
	}
}
