// Stands in for Spine's AnimationState (spine-csharp): the tracks of animations that a skeleton plays. The skeleton
// data here holds placeholder animations, so an entry plays for its placeholder duration: a looping one raises
// Complete at the end of every loop; one that does not loop raises Complete at its end, then End, and leaves its
// track. Setting a track's animation ends the one it replaces and starts the new one at once. Events of animation
// keys (Event) never come, as the placeholder animations have no keys.
using System.Collections.Generic;

namespace Spine
{
	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);
		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

		public event TrackEntryDelegate Start;
		public event TrackEntryDelegate End;
		public event TrackEntryDelegate Complete;
		public event TrackEntryEventDelegate Event;

		readonly SkeletonData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public AnimationState(SkeletonData data)
		{
			this.data = data;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			return SetAnimation(trackIndex, data.FindAnimation(animationName), loop);
		}

		TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
		{
			TrackEntry entry = new TrackEntry(animation, loop);
			_setCurrent(trackIndex, entry);
			return entry;
		}

		public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
		{
			return SetAnimation(trackIndex, new Animation("<empty>", 0f), false);
		}

		public void ClearTracks()
		{
			for (int i = 0; i < tracks.Count; ++i)
				ClearTrack(i);
			tracks.Clear();
		}

		public void ClearTrack(int trackIndex)
		{
			TrackEntry current = GetCurrent(trackIndex);
			if (current == null)
				return;
			tracks[trackIndex] = null;
			_end(current);
		}

		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; ++i)
			{
				TrackEntry entry = tracks[i];
				if (entry == null)
					continue;

				float previous = entry.trackTime;
				entry.trackTime += delta;
				if (_completes(entry, previous))
				{
					entry.completed = true;
					if (Complete != null)
						Complete(entry);
				}
				if (i >= tracks.Count || tracks[i] != entry)
					continue;

				if (!entry.loop && entry.completed)
				{
					tracks[i] = null;
					_end(entry);
				}
			}
		}

		static bool _completes(TrackEntry entry, float previous)
		{
			float end = entry.animationEnd;
			if (entry.loop)
				return end > 0f && System.Math.Floor(entry.trackTime / end) > System.Math.Floor(previous / end);
			return !entry.completed && entry.trackTime >= end;
		}

		void _setCurrent(int trackIndex, TrackEntry entry)
		{
			while (tracks.Count <= trackIndex)
				tracks.Add(null);
			TrackEntry current = tracks[trackIndex];
			tracks[trackIndex] = entry;
			if (current != null)
				_end(current);
			if (Start != null)
				Start(entry);
		}

		void _end(TrackEntry entry)
		{
			if (End != null)
				End(entry);
		}
	}
}
