// Stands in for the engine's particles and audio: ParticleSystem, AudioSource and AudioClip hold their values
// and play nothing.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool playing;
		float startTime;
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public uint randomSeed;
		public int particleCount;

		public bool isPlaying
		{
			get { return playing && (loop || Time.time - startTime < duration); }
		}

		public bool isStopped
		{
			get { return !isPlaying; }
		}

		public bool isPaused
		{
			get { return false; }
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			playing = true;
			startTime = Time.time;
			if (withChildren)
			{
				foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
				{
					if (!ReferenceEquals(p, this))
						p.Play(false);
				}
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			playing = false;
			if (withChildren)
			{
				foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
				{
					if (!ReferenceEquals(p, this))
						p.Stop(false);
				}
			}
		}

		/// <summary>
		/// Ignores withChildren and only clears playing, so isPaused stays false; Unity pauses the
		/// children too and reports isPaused.
		/// </summary>
		public void Pause(bool withChildren)
		{
			playing = false;
		}

		public void Clear()
		{
			particleCount = 0;
		}
	}

	public sealed class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;

		public bool isPlaying
		{
			get { return playing; }
		}

		public void Play()
		{
			playing = true;
		}

		/// <summary>
		/// The delay is ignored, so isPlaying is true at once.
		/// </summary>
		public void PlayDelayed(float delay)
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		public void Pause()
		{
			playing = false;
		}

		public void UnPause()
		{
			playing = true;
		}
	}
}
