// Stand-in for the engine (UnityEngine): Animator and legacy Animation as plain, readable state (no poses are computed).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }
	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullCompletely = 2 }

	public struct AnimatorStateInfo
	{
		internal string name;
		public float normalizedTime;
		public bool IsName(string name) { return this.name == name; }
	}

	/// <summary>Each layer holds the state last given by Play or CrossFade; every state lasts one second,
	/// a CrossFade is in transition for its duration. The IK goals set by scripts can be read back.</summary>
	public class Animator : Behaviour
	{
		public float speed = 1f;
		public bool applyRootMotion;
		public AnimatorCullingMode cullingMode = AnimatorCullingMode.AlwaysAnimate;

		[System.Serializable] class Layer { public string state; public float time, transition; }
		List<Layer> layers = new List<Layer>();
		Vector3[] ikPosition = new Vector3[4];
		Quaternion[] ikRotation = { Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity };
		float[] ikPositionWeight = new float[4];

		Layer GetLayer(int layer)
		{
			if (layer < 0) layer = 0;
			while (layers.Count <= layer) layers.Add(new Layer());
			return layers[layer];
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Layer l = GetLayer(layer);
			if (l.state != stateName) l.time = 0f;
			if (!float.IsNegativeInfinity(normalizedTime)) l.time = normalizedTime;
			l.state = stateName;
			l.transition = 0f;
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			Play(stateName, layer, normalizedTimeOffset);
			GetLayer(layer).transition = normalizedTransitionDuration;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Layer l = GetLayer(layerIndex);
			return new AnimatorStateInfo { name = l.state, normalizedTime = l.time };
		}

		public bool IsInTransition(int layerIndex) { return GetLayer(layerIndex).transition > 0f; }

		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { ikPositionWeight[(int)goal] = value; }
		/// <summary>
		/// An empty body: the rotation weight is dropped here, while Unity's Animator keeps it for
		/// the IK pass.
		/// </summary>
		public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { ikPosition[(int)goal] = goalPosition; }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { ikRotation[(int)goal] = goalRotation; }
		public float GetIKPositionWeight(AvatarIKGoal goal) { return ikPositionWeight[(int)goal]; }
		public Vector3 GetIKPosition(AvatarIKGoal goal) { return ikPosition[(int)goal]; }
		public Quaternion GetIKRotation(AvatarIKGoal goal) { return ikRotation[(int)goal]; }

		protected internal override void EngineFrameStep(float dt)
		{
			foreach (Layer l in layers)
			{
				l.time += dt * speed;
				l.transition = Mathf.Max(0f, l.transition - dt * speed);
			}
		}
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
	}

	[System.Serializable]
	public class AnimationState
	{
		public string name;
		public float speed = 1f, time, length = 1f;
		public bool enabled;
	}

	/// <summary>Legacy clips by name: a state is made on first use (one second long unless a clip of that
	/// name was added); Play runs it at its speed until its length, then it stops.</summary>
	public class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s = states.Find(x => x.name == name);
				// An unknown name makes a new one-second state here, while Unity's indexer gives
				// null for a name with no clip.
				if (s == null) states.Add(s = new AnimationState { name = name });
				return s;
			}
		}

		public void AddClip(AnimationClip clip, string newName) { this[newName].length = clip.length; }

		public bool isPlaying { get { return states.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { return states.Exists(s => s.name == name && s.enabled); }

		public bool Play(string name)
		{
			AnimationState target = this[name];
			foreach (AnimationState s in states) if (s != target) { s.enabled = false; s.time = 0f; }
			target.enabled = true;
			// Always true in this stub; Unity returns false when no clip of that name exists.
			return true;
		}

		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.time = 0f; } }
		public void Stop(string name) { AnimationState s = this[name]; s.enabled = false; s.time = 0f; }

		protected internal override void EngineFrameStep(float dt)
		{
			foreach (AnimationState s in states)
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				if (s.time >= s.length) { s.enabled = false; s.time = 0f; }
			}
		}
	}
}
