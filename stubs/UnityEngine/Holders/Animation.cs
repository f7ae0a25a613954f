// Stand-in for the Unity engine's animation as plain data holders: nothing is animated and no animation events fire.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip { get; set; }
		public bool isPlaying { get; private set; }

		public bool Play(string animation) => isPlaying = true;
	}

	public class Animator : Behaviour
	{
		// Parameters and the state last asked for are kept; nothing else follows from them.
		readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
		string _state;

		public float speed { get; set; } = 1f;

		public void SetTrigger(string name) => _parameters[name] = true;
		public void SetBool(string name, bool value) => _parameters[name] = value;
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => _state = stateName;
	}
}
