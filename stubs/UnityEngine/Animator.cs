// Stand-in for Unity 4's engine: Animator (parameters and the state last played; nothing animates).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> _names = new Dictionary<int, string>();

		readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		readonly HashSet<string> _triggers = new HashSet<string>();
		string _state = "";

		public static int StringToHash(string name)
		{
			int hash = 0;
			foreach (char c in name)
				hash = unchecked(hash * 31 + c);
			_names[hash] = name;
			return hash;
		}

		public void Play(string stateName) { _state = stateName; }

		/// <summary>
		/// A hash from StringToHash or AnimatorStateInfo.nameHash plays that state.
		/// </summary>
		public void Play(int stateNameHash)
		{
			string name;
			_state = _names.TryGetValue(stateNameHash, out name) ? name : "";
		}

		public void SetTrigger(string name) { _triggers.Add(name); }
		public void ResetTrigger(string name) { _triggers.Remove(name); }
		public void SetBool(string name, bool value) { _bools[name] = value; }

		public bool GetBool(string name)
		{
			bool value;
			return _bools.TryGetValue(name, out value) && value;
		}

		/// <summary>
		/// The state last played (one layer).
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(_state);
		}
	}

	public struct AnimatorStateInfo
	{
		readonly string _name;

		internal AnimatorStateInfo(string name)
		{
			_name = name ?? "";
		}

		public int nameHash { get { return Animator.StringToHash(_name ?? ""); } }

		/// <summary>
		/// Matches "State" or "Layer.State".
		/// </summary>
		public bool IsName(string name)
		{
			string state = _name ?? "";
			return name == state || name.EndsWith("." + state) && state.Length > 0;
		}
	}
}
