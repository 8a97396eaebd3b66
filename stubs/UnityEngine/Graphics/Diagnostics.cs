// Stand-in for Unity's Profiler (UnityEngine.Profiling) and Assert (UnityEngine.Assertions): memory sizes
// estimated from the data an object holds here; a failed assertion throws AssertionException.
using System;

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		/// <summary>Bytes of pixels for textures and of vertex data for meshes; other objects count as 0.</summary>
		public static long GetRuntimeMemorySizeLong(Object o)
		{
			if (o is Texture3D t3) return 4L * t3.width * t3.height * t3.depth;
			if (o is Texture t) return 4L * t.width * t.height;
			if (o is Mesh m) return 28L * m.vertexCount;
			return 0L;
		}
	}
}

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
	}

	public static class Assert
	{
		public static void IsTrue(bool condition) { IsTrue(condition, null); }
		public static void IsTrue(bool condition, string message)
		{
			if (!condition) throw new AssertionException("Assertion failure. Value was False\nExpected: True", message);
		}
	}
}
