// Stand-in for Unity's Animator and its controller asset: a plain state machine of timed states, bool transitions, z rotation and end events.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A state of the controller: its length, whether it loops, an optional local z rotation over its length and a message sent at its end.</summary>
	public class AnimatorState
	{
		public string Name;
		public float Length;
		public bool Loop = true;
		public float? RotateZFrom;
		public float? RotateZTo;
		public string EndEvent;
		public List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();

		internal int NameHash
		{
			get { return Animator.StringToHash(Name); }
		}
	}

	/// <summary>The animation controller asset, shared by the animators that use it; the first state added is the default state.</summary>
	public class RuntimeAnimatorController : Object
	{
		internal readonly List<AnimatorState> States = new List<AnimatorState>();
		internal readonly List<Transition> Transitions = new List<Transition>();

		internal class Transition
		{
			public string From, To, Parameter;
			public bool Value;
		}

		public AnimatorState AddState(string name, float length)
		{
			AnimatorState state = new AnimatorState { Name = name, Length = length };
			States.Add(state);
			return state;
		}

		public void AddTransition(string from, string to, string parameter, bool value)
		{
			Transitions.Add(new Transition { From = from, To = to, Parameter = parameter, Value = value });
		}

		internal AnimatorState Find(int hash)
		{
			return States.Find(s => s.NameHash == hash);
		}
	}

	public struct AnimatorStateInfo
	{

		internal AnimatorStateInfo(int hash, float normalizedTime)
		{
			shortNameHash = hash;
			this.normalizedTime = normalizedTime;
		}

		public int shortNameHash { get; }

		/// <summary>Time in the state in lengths of it: the whole part counts the times it has run through.</summary>
		public float normalizedTime { get; }
	}

	public abstract class StateMachineBehaviour : Object
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}

	public class Animator : Behaviour
	{
		RuntimeAnimatorController m_Controller;
		List<string> m_BoolNames = new List<string>();
		List<bool> m_BoolValues = new List<bool>();
		int m_StateHash;
		bool m_HasState;
		bool m_Entered;
		float m_StateTime;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set
			{
				m_Controller = value;
				m_HasState = false;
				m_Entered = false;
				m_StateTime = 0f;
			}
		}

		/// <summary>CRC-32 of the name.</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return (int)~crc;
		}

		public bool GetBool(string name)
		{
			int i = m_BoolNames.IndexOf(name);
			return i >= 0 && m_BoolValues[i];
		}

		public void SetBool(string name, bool value)
		{
			int i = m_BoolNames.IndexOf(name);
			if (i >= 0)
			{
				m_BoolValues[i] = value;
			}
			else
			{
				m_BoolNames.Add(name);
				m_BoolValues.Add(value);
			}
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		/// <summary>Goes to the state at normalizedTime; without a time, another state starts from its beginning and the current one goes on.</summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			AnimatorState target = m_Controller != null ? m_Controller.Find(stateNameHash) : null;
			if (target == null)
			{
				Debug.LogWarning("Animator.GotoState: State could not be found");
				return;
			}
			AnimatorState current = Current();
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (current == target) return;
				normalizedTime = 0f;
			}
			Enter(target, normalizedTime * target.Length);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorState state = Current();
			return state == null ? new AnimatorStateInfo() : Info(state);
		}

		AnimatorState Current()
		{
			if (m_Controller == null || m_Controller.States.Count == 0) return null;
			return m_HasState ? m_Controller.Find(m_StateHash) : m_Controller.States[0];
		}

		AnimatorStateInfo Info(AnimatorState state)
		{
			return new AnimatorStateInfo(state.NameHash, state.Length > 0f ? m_StateTime / state.Length : 1f);
		}

		void Enter(AnimatorState state, float time)
		{
			m_StateHash = state.NameHash;
			m_HasState = true;
			m_Entered = false;
			m_StateTime = time;
		}

		// One animator update: a transition whose bool matches, OnStateEnter of a newly entered
		// state, the state's time, its rotation, and its end event when the time passes the end.
		internal override void HostFrame()
		{
			AnimatorState state = Current();
			if (state == null) return;
			if (m_Entered)
			{
				foreach (RuntimeAnimatorController.Transition t in m_Controller.Transitions)
				{
					if (t.From == state.Name && GetBool(t.Parameter) == t.Value)
					{
						AnimatorState to = m_Controller.Find(StringToHash(t.To));
						if (to != null)
						{
							Enter(to, 0f);
							state = to;
							break;
						}
					}
				}
			}
			if (!m_Entered)
			{
				m_Entered = true;
				foreach (StateMachineBehaviour behaviour in state.Behaviours)
				{
					behaviour.OnStateEnter(this, Info(state), 0);
				}
				if (Current() != state) return;
			}
			float before = m_StateTime;
			m_StateTime += Time.deltaTime;
			float length = state.Length;
			if (state.RotateZFrom != null || state.RotateZTo != null)
			{
				float from = state.RotateZFrom ?? state.RotateZTo.Value;
				float to = state.RotateZTo ?? from;
				float f = length > 0f ? m_StateTime / length : 1f;
				if (state.Loop) f -= Mathf.Floor(f);
				float z = f >= 1f ? to : f <= 0f ? from : from + (to - from) * f;
				transform.localRotation = Quaternion.Euler(0f, 0f, z);
			}
			if (state.EndEvent != null && length > 0f)
			{
				bool ended = state.Loop ? Mathf.Floor(m_StateTime / length) > Mathf.Floor(before / length) : before < length && m_StateTime >= length;
				if (ended)
				{
					gameObject.SendMessage(state.EndEvent);
				}
			}
		}

		internal override string HostDescribe()
		{
			AnimatorState state = Current();
			string text = "Animator state=" + (state != null ? state.Name : "none");
			if (state != null)
			{
				text += " time=" + Info(state).normalizedTime.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
			}
			for (int i = 0; i < m_BoolNames.Count; i++)
			{
				text += " " + m_BoolNames[i] + "=" + m_BoolValues[i];
			}
			return text + " enabled=" + enabled;
		}
	}
}
