// Stand-in for spine-csharp's Spine.TrackEntry: one animation playing on a track.
namespace Spine
{
	public class TrackEntry
	{
		public Animation Animation { get; internal set; }
		public int TrackIndex { get; internal set; }
		public bool Loop { get; set; }
		public float TrackTime { get; set; }
		internal float nextComplete;
	}
}
