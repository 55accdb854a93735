// Stand-in for Unity's Random: xorshift128 with a fixed default seed so runs repeat.
namespace UnityEngine
{
	public static class Random
	{
		internal const int DefaultSeed = 12345;

		static uint _x, _y, _z, _w;

		static Random() {
			// Unity seeds differently each run; here every run starts from this one fixed seed.
			InitState(DefaultSeed);
		}

		public static void InitState(int seed) {
			_x = (uint)seed;
			_y = _x * 1812433253u + 1u;
			_z = _y * 1812433253u + 1u;
			_w = _z * 1812433253u + 1u;
		}

		static uint Next() {
			uint t = _x ^ (_x << 11);
			_x = _y;
			_y = _z;
			_z = _w;
			_w = _w ^ (_w >> 19) ^ t ^ (t >> 8);
			return _w;
		}

		public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;

		public static int Range(int min, int max) {
			if (max <= min) return min;
			return min + (int)(Next() % (uint)(max - min));
		}

		public static float Range(float min, float max) => min + (max - min) * value;
	}
}
