// Stand-in for Unity's Time: frame-based and deterministic, 60 frames a second, fixed step 0.02 s.
namespace UnityEngine
{
	public static class Time
	{
		const double FrameLength = 1.0 / 60.0;

		internal static double timeD;
		static int _frameCount;
		static int _fixedSteps;
		static bool _inFixedStep;

		public static float deltaTime => _inFixedStep ? fixedDeltaTime : (float)FrameLength;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float time => _inFixedStep ? (_fixedSteps - 1) * fixedDeltaTime : (float)timeD;
		public static float realtimeSinceStartup => (float)timeD;
		public static int frameCount => _frameCount;

		// True while another fixed step is due before the current frame's time.
		internal static bool NextFixedStep() {
			if (_fixedSteps * (double)fixedDeltaTime > timeD + 1e-9) return false;
			_fixedSteps++;
			_inFixedStep = true;
			return true;
		}

		internal static void EndFixedSteps() => _inFixedStep = false;

		internal static void Advance() {
			_frameCount++;
			timeD = _frameCount * FrameLength;
		}

		internal static void Reset() {
			_frameCount = 0;
			_fixedSteps = 0;
			_inFixedStep = false;
			timeD = 0;
		}
	}
}
