// Stands in for the engine's animation: Animator and Animation play clips by name and, as frames pass,
// call the clips' AnimationEvents by function name on their GameObject; nothing is drawn. A clip that is
// not here is a blank placeholder clip of length 0. The controller of a missing animator is a placeholder
// too: one blank clip of PLACEHOLDER_LENGTH seconds, its default state, which each of its states plays; an
// enabled Animator plays its default state from the start.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName = "";
		public string stringParameter = "";
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
	}

	public sealed class AnimationClip : Object
	{
		internal const float PLACEHOLDER_LENGTH = 1f;

		internal List<AnimationEvent> eventList = new List<AnimationEvent>();
		public float length;
		public WrapMode wrapMode;

		public bool isLooping
		{
			get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; }
		}

		public void AddEvent(AnimationEvent evt)
		{
			eventList.Add(evt);
			eventList.Sort((a, b) => a.time.CompareTo(b.time));
		}

		internal static AnimationClip Placeholder(string name)
		{
			AnimationClip clip = new AnimationClip();
			clip.name = name;
			return clip;
		}
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
		internal bool isPlaceholder;

		internal static RuntimeAnimatorController Placeholder(string name)
		{
			RuntimeAnimatorController controller = new RuntimeAnimatorController();
			controller.name = name;
			controller.isPlaceholder = true;
			AnimationClip clip = AnimationClip.Placeholder(name);
			clip.length = AnimationClip.PLACEHOLDER_LENGTH;
			controller.animationClips = new AnimationClip[] { clip };
			return controller;
		}
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip;
		public float weight;
	}

	// Plays one clip and fires its events as the play time passes them.
	internal class ClipPlayer
	{
		internal AnimationClip clip;
		internal float time;
		float fired = float.NegativeInfinity;
		internal bool playing;

		internal void Start(AnimationClip clip, float time)
		{
			this.clip = clip;
			this.time = time;
			fired = float.NegativeInfinity;
			playing = true;
		}

		internal void Advance(GameObject go, float dt)
		{
			if (!playing || clip == null)
				return;
			float next = time + dt;
			Fire(go, next);
			if (clip.isLooping && clip.length > 0f)
			{
				while (next >= clip.length)
				{
					next -= clip.length;
					fired = float.NegativeInfinity;
					Fire(go, next);
				}
			}
			else if (next >= clip.length)
			{
				next = clip.length;
				if (clip.wrapMode != WrapMode.ClampForever)
					playing = false;
			}
			time = next;
		}

		void Fire(GameObject go, float until)
		{
			foreach (AnimationEvent e in clip.eventList.ToArray())
			{
				if (e.time > fired && e.time <= until)
				{
					fired = e.time;
					Messages.SendEvent(go, e);
				}
			}
			if (until > fired)
				fired = until;
		}
	}

	public class Animator : Behaviour
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		ClipPlayer player = new ClipPlayer();
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;

		AnimationClip Clip(string stateName)
		{
			if (runtimeAnimatorController != null && runtimeAnimatorController.animationClips != null)
			{
				foreach (AnimationClip c in runtimeAnimatorController.animationClips)
				{
					if (c != null && c.name == stateName)
						return c;
				}
				if (runtimeAnimatorController.isPlaceholder)
					return runtimeAnimatorController.animationClips[0];
			}
			return AnimationClip.Placeholder(stateName);
		}

		void OnEnable()
		{
			if (runtimeAnimatorController != null && runtimeAnimatorController.animationClips != null && runtimeAnimatorController.animationClips.Length > 0)
				player.Start(runtimeAnimatorController.animationClips[0], 0f);
		}

		public void Play(string stateName)
		{
			Play(stateName, -1, 0f);
		}

		public void Play(string stateName, int layer)
		{
			Play(stateName, layer, 0f);
		}

		/// <summary>
		/// The layer argument is ignored, as one player serves the whole animator, while Unity
		/// plays the state on the given layer.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime)
		{
			AnimationClip clip = Clip(stateName);
			player.Start(clip, normalizedTime > 0f ? normalizedTime * clip.length : 0f);
		}

		/// <summary>
		/// Empty here; in Unity it ends the animator's recorder playback mode.
		/// </summary>
		public void StopPlayback()
		{
		}

		internal void Tick(float deltaTime)
		{
			player.Advance(gameObject, deltaTime * speed);
		}

		public void Update(float deltaTime)
		{
			Tick(deltaTime);
		}

		/// <summary>
		/// layerIndex is ignored and one entry of weight 1 always comes back, with a null clip
		/// before anything plays; Unity gives the current clips of that layer.
		/// </summary>
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			AnimatorClipInfo info = new AnimatorClipInfo();
			info.clip = player.clip;
			info.weight = 1f;
			return new AnimatorClipInfo[] { info };
		}

		/// <summary>
		/// Weights and parameters are only stored and change no playback here, unlike Unity, where
		/// they blend layers and drive transitions.
		/// </summary>
		public void SetLayerWeight(int layerIndex, float weight)
		{
			parameters["layer:" + layerIndex] = weight;
		}

		public void SetTrigger(string name) { parameters[name] = true; }

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
	}

	public sealed class AnimationState
	{
		internal ClipPlayer player;
		public string name;
		public float speed = 1f;
		public bool enabled;

		public AnimationClip clip
		{
			get { return player.clip; }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();
		AnimationState current;
		public AnimationClip clip;

		AnimationState State(string name)
		{
			foreach (AnimationState s in states)
			{
				if (s.name == name)
					return s;
			}
			AnimationState state = new AnimationState();
			state.name = name;
			state.player = new ClipPlayer();
			state.player.clip = clip != null && clip.name == name ? clip : AnimationClip.Placeholder(name);
			states.Add(state);
			return state;
		}

		public AnimationClip GetClip(string name)
		{
			return State(name).clip;
		}

		/// <summary>
		/// Always true here, with a placeholder clip for an unknown name; Unity returns false when
		/// there is no clip to play.
		/// </summary>
		public bool Play(string animation)
		{
			current = State(animation);
			current.enabled = true;
			current.player.Start(current.player.clip, 0f);
			return true;
		}

		internal void Tick(float deltaTime)
		{
			if (current != null)
				current.player.Advance(gameObject, deltaTime * current.speed);
		}

		public IEnumerator GetEnumerator()
		{
			return states.GetEnumerator();
		}
	}
}
