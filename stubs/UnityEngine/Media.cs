// A stand-in for Unity's engine (see README): animation clips that play and advance with the
// frames, and audio sources that keep their clip and playing state; no sound is played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { PlayNow = 2 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference exists) { return exists != null; }
	}

	public class AnimationState : TrackedReference
	{
		internal bool _playing;
		internal float _time;
		public float length = 1f, speed = 1f;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;
		public float normalizedTime { get { return _time / length; } set { _time = value * length; } }
	}

	public class Animation : Behaviour
	{
		[NonSerialized] Dictionary<string, AnimationState> _states;
		[NonSerialized] readonly List<string> _queue = new List<string>();
		public WrapMode wrapMode;

		// A clip asked for by name has a state.
		public AnimationState this[string name]
		{
			get
			{
				if (_states == null) _states = new Dictionary<string, AnimationState>();
				AnimationState state;
				if (!_states.TryGetValue(name, out state)) _states[name] = state = new AnimationState();
				return state;
			}
		}

		public bool isPlaying { get { if (_states != null) foreach (AnimationState s in _states.Values) if (s._playing) return true; return false; } }
		public bool IsPlaying(string name) { return this[name]._playing; }

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = this[animation];
			foreach (AnimationState s in _states.Values)
				if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) s._playing = false;
			if (!state._playing) state._time = 0;
			state._playing = true;
			return true;
		}
		/// <summary>
		/// The fade length is ignored, so the clip starts at once and the others on its layer stop
		/// at once, while Unity fades their weights over fadeLength seconds.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState state = this[animation];
			if (!state._playing) state._time = 0;
			state._playing = targetWeight > 0;
		}
		public AnimationState PlayQueued(string animation) { return PlayQueued(animation, (QueueMode)0); }
		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			if (queue == QueueMode.PlayNow || !isPlaying) { Play(animation); this[animation]._time = 0; }
			else _queue.Add(animation);
			return this[animation];
		}
		public void Stop() { if (_states != null) foreach (AnimationState s in _states.Values) s._playing = false; _queue.Clear(); }
		public void Stop(string name) { this[name]._playing = false; }
		public void Rewind(string name) { this[name]._time = 0; }

		// Advances the playing clips; a clip that wraps Once (or by default) stops at its length.
		internal void Tick(float deltaTime)
		{
			if (_states == null || !enabled) return;
			foreach (AnimationState s in new List<AnimationState>(_states.Values))
			{
				if (!s._playing) continue;
				s._time += deltaTime * s.speed;
				WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				if (s._time >= s.length && (mode == WrapMode.Default || mode == WrapMode.Once))
				{
					s._playing = false;
					s._time = 0;
				}
			}
			if (_queue.Count > 0 && !isPlaying)
			{
				Play(_queue[0]);
				_queue.RemoveAt(0);
			}
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		[NonSerialized] bool _playing;
		public bool isPlaying { get { return _playing; } }
		/// <summary>
		/// Only a flag is set, so isPlaying stays true until Stop, even with no clip, while Unity's
		/// isPlaying turns false once a non-looping clip ends.
		/// </summary>
		public void Play() { _playing = true; }
		public void Stop() { _playing = false; }
	}

	public static class AudioListener
	{
		public static float volume { get; set; } = 1f;
	}
}
