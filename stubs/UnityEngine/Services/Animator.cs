// Stand-in for UnityEngine.Animator (Unity engine, Mecanim): keeps the parameters the game sets; no state machine runs.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		sealed class Parameters
		{
			public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
			public readonly Dictionary<string, int> ints = new Dictionary<string, int>();
			public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		}

		// Kept outside the instance so that an Instantiate copy (fields copied one by one) starts with its own
		// parameters, as a new Unity Animator does, instead of sharing the original's.
		static readonly ConditionalWeakTable<Animator, Parameters> table = new ConditionalWeakTable<Animator, Parameters>();

		Parameters parameters {
			get { return table.GetValue(this, a => new Parameters()); }
		}

		public void SetBool(string name, bool value) {
			parameters.bools[name] = value;
		}

		public bool GetBool(string name) {
			bool value;
			return parameters.bools.TryGetValue(name, out value) && value;
		}

		public void SetInteger(string name, int value) {
			parameters.ints[name] = value;
		}

		public int GetInteger(string name) {
			int value;
			return parameters.ints.TryGetValue(name, out value) ? value : 0;
		}

		public void SetFloat(string name, float value) {
			parameters.floats[name] = value;
		}

		public float GetFloat(string name) {
			float value;
			return parameters.floats.TryGetValue(name, out value) ? value : 0f;
		}
	}
}
