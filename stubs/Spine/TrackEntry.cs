// Stand-in for spine-csharp's Spine.TrackEntry: one animation playing (or queued) on a track.
namespace Spine
{
	public class TrackEntry
	{
		public Animation Animation { get; internal set; }
		public int TrackIndex { get; internal set; }
		public bool Loop { get; set; }
		public float TrackTime { get; set; }
		public float Delay { get; set; }
		internal TrackEntry next;
		internal float nextComplete;
	}
}
