// Stand-in for spine-csharp's Spine.AnimationState: tracks of animations advanced in time, with Start/End/Complete events.
using System;
using System.Collections.Generic;

namespace Spine
{
	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);

		public event TrackEntryDelegate Start;
		public event TrackEntryDelegate End;
		public event TrackEntryDelegate Complete;

		readonly SkeletonData _data;
		readonly List<TrackEntry> _tracks = new List<TrackEntry>();

		internal AnimationState(SkeletonData data) {
			_data = data;
		}

		public TrackEntry GetCurrent(int trackIndex) {
			return trackIndex < _tracks.Count ? _tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
			TrackEntry entry = NewEntry(trackIndex, animationName, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		// Complete fires each time a track's time passes the end of a lap (once for an entry that does not loop).
		public void Update(float delta) {
			for (int i = 0; i < _tracks.Count; i++) {
				TrackEntry entry = _tracks[i];
				if (entry == null) continue;
				entry.TrackTime += delta;
				while (_tracks[i] == entry && entry.TrackTime >= entry.nextComplete) {
					entry.nextComplete = entry.Loop ? entry.nextComplete + entry.Animation.Duration : float.MaxValue;
					if (Complete != null) Complete(entry);
				}
			}
		}

		// Poses the skeleton (nothing to pose without the art); true when a track plays.
		public bool Apply(Skeleton skeleton) {
			return _tracks.Exists(e => e != null);
		}

		TrackEntry NewEntry(int trackIndex, string animationName, bool loop) {
			Animation animation = _data.FindAnimation(animationName);
			return new TrackEntry { Animation = animation, TrackIndex = trackIndex, Loop = loop, nextComplete = animation.Duration };
		}

		void SetCurrent(int trackIndex, TrackEntry entry) {
			while (_tracks.Count <= trackIndex) {
				_tracks.Add(null);
			}
			TrackEntry from = _tracks[trackIndex];
			_tracks[trackIndex] = entry;
			if (from != null && End != null) End(from);
			if (Start != null) Start(entry);
		}
	}
}
