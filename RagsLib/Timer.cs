using System;
using System.Collections;
using System.Collections.Generic;

namespace RagsLib
{
	/// <summary>
	/// A game timer. Turn timers advance once per turn and run their "&lt;&lt;On Each Turn&gt;&gt;",
	/// "&lt;&lt;On Turn N&gt;&gt;" and "&lt;&lt;On Last Turn&gt;&gt;" actions; live timers
	/// (LiveTimer) fire every TimerSeconds seconds instead.
	/// </summary>
	[Serializable]
	public class Timer
	{
		public enum TimerType
		{
			/// <summary>Runs until TurnNumber passes Length, then stops (or restarts with Restart).</summary>
			Countdown,
			/// <summary>Runs every turn for as long as it is active.</summary>
			Continuous
		}

		public string Name = "";
		public bool Active;
		public bool LiveTimer;
		public bool Restart;
		public int TurnNumber;
		public int Length;
		public int TimerSeconds;
		public TimerType TType;
		public ArrayList Actions = new ArrayList();
		public List<CustomProperty> CustomProperties = new List<CustomProperty>();

		/// <summary>The timer's action with this name, or null.</summary>
		public Action GetActionByName(string name)
		{
			return Game.FindAction(Actions, name);
		}

		/// <summary>Copies the state a saved game holds for this timer.</summary>
		public void UpdateFromSave(Timer saved)
		{
			Active = saved.Active;
			TurnNumber = saved.TurnNumber;
			Length = saved.Length;
			Restart = saved.Restart;
			TimerSeconds = saved.TimerSeconds;
			TType = saved.TType;
			Game.CopyActionState(Actions, saved.Actions);
			Game.CopyPropertyValues(CustomProperties, saved.CustomProperties);
		}
	}
}
