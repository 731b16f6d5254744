// Engine stand-in: animation (plain: states recorded, nothing animated; clips hold no frames, so a play ends at once).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An animator that records the state played on each layer; it has one layer, "Base Layer".</summary>
	public class Animator : Behaviour
	{
		private const string BaseLayer = "Base Layer";

		private readonly Dictionary<int, AnimatorStateInfo> _states = new Dictionary<int, AnimatorStateInfo>();

		public float speed { get; set; } = 1f;

		public int layerCount => 1;

		public string GetLayerName(int layerIndex) => layerIndex == 0 ? BaseLayer : "";

		/// <summary>Plays a state of the base layer by name.</summary>
		public void Play(string stateName) => Play(StringToHash(BaseLayer + "." + stateName));

		/// <summary>Plays a state of the base layer by its hash (layer name + "." + state name). Its clip is absent, so the state is at its end at once.</summary>
		public void Play(int stateNameHash)
		{
			_states[0] = new AnimatorStateInfo(stateNameHash, 1f, 0f);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
			_states.TryGetValue(layerIndex, out var state) ? state : new AnimatorStateInfo();

		/// <summary>A stable hash of a string (FNV-1a).</summary>
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint hash = 2166136261;
				foreach (char c in name)
				{
					hash ^= c;
					hash *= 16777619;
				}
				return (int)hash;
			}
		}
	}

	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(int nameHash, float normalizedTime, float length)
		{
			this.nameHash = nameHash;
			this.normalizedTime = normalizedTime;
			this.length = length;
		}

		public int nameHash { get; }
		public float normalizedTime { get; }
		public float length { get; }
	}

	/// <summary>Legacy animation: added clips are not kept; a play ends at once.</summary>
	public sealed class Animation : Behaviour
	{
		public AnimationClip clip { get; set; }

		public bool isPlaying => false;

		public void AddClip(AnimationClip clip, string newName)
		{
		}

		public bool Play() => clip != null;
	}

	public sealed class AnimationClip : Object
	{
	}

	public struct Keyframe
	{
		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}

		public float time { get; set; }
		public float value { get; set; }
	}

	/// <summary>A curve through its keys, linear between them and flat outside (0 without keys).</summary>
	[Serializable]
	public class AnimationCurve
	{
		private readonly Keyframe[] _keys;

		public AnimationCurve()
			: this(new Keyframe[0])
		{
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			_keys = keys ?? new Keyframe[0];
		}

		public float Evaluate(float time)
		{
			if (_keys.Length == 0)
				return 0f;
			if (time <= _keys[0].time)
				return _keys[0].value;
			for (int i = 1; i < _keys.Length; i++)
			{
				if (time <= _keys[i].time)
				{
					var a = _keys[i - 1];
					var b = _keys[i];
					return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
				}
			}
			return _keys[_keys.Length - 1].value;
		}
	}

	/// <summary>A particle system; nothing is emitted.</summary>
	public sealed class ParticleSystem : Component
	{
		public void Play()
		{
		}

		public void Stop()
		{
		}

		public void Clear()
		{
		}
	}
}
