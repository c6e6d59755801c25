// Stand-in for the Unity engine: legacy Animation with its per-clip AnimationStates.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationState
	{
		public string name = "";
		public float length = 1f;   // every clip lasts one second
		public float time { get; set; }
		public List<Transform> mixingTransforms = new List<Transform>();
		public void AddMixingTransform(Transform mix) { mixingTransforms.Add(mix); }
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		int ownerId;   // instance id of the Animation the states belong to (a clone makes its own)

		public AnimationState this[string name]
		{
			get
			{
				if (ownerId != GetInstanceID())
				{
					Dictionary<string, AnimationState> d = new Dictionary<string, AnimationState>();
					foreach (KeyValuePair<string, AnimationState> kv in states)
						d[kv.Key] = new AnimationState { name = kv.Value.name, length = kv.Value.length, time = kv.Value.time };
					states = d;
					ownerId = GetInstanceID();
				}
				AnimationState s;
				if (!states.TryGetValue(name, out s))
					states[name] = s = new AnimationState { name = name };
				return s;
			}
		}

		public bool Play(string animation) { return true; }
	}
}
