using System;
using System.Collections;
using System.Collections.Generic;

namespace RagsLib
{
	/// <summary>How a check joins the result of the checks before it.</summary>
	public enum CheckType
	{
		And,
		Or
	}

	/// <summary>
	/// A list of checks and the commands to run when they pass or fail. PassCommands and
	/// FailCommands hold Command and nested Condition entries.
	/// </summary>
	[Serializable]
	public class Condition
	{
		/// <summary>
		/// What a check tests. The ten loop kinds (LoopWhile, Foreach...Do) run their condition's
		/// PassCommands themselves.
		/// </summary>
		public enum ConditionType
		{
			CharCurPos,
			CharCurPosGroup,
			CharGenderIs,
			CommandIs,
			CustomPropOfCharIs,
			CustomPropOfItemIs,
			CustomPropOfPlayerIs,
			CustomPropOfRoomIs,
			CustomPropOfTimerIs,
			CustomPropOfVariableIs,
			ExpressionIs,
			IsInCurPos,
			ItemHeldByChar,
			ItemInContainer,
			ItemInGroup,
			ItemInRoom,
			ItemInRoomGroup,
			ItemNotHeldByChar,
			ItemNotHeldByPlayer,
			ItemStateIs,
			MediaInGroup,
			PlayerExitIs,
			PlayerGenderIs,
			PlayerIsInCharPos,
			PlayerIsInGroup,
			PlayerIsInRoom,
			VariableIs,
			LoopWhile,
			ForeachRoomDo,
			ForeachRoomInRoomExitsDo,
			ForeachCharDo,
			ForeachObjectInGroupDo,
			ForeachObjectInContainerDo,
			ForeachObjectInCharDo,
			ForeachObjectInPlayerDo,
			ForeachObjectInRoomDo,
			ForeachObjectDo
		}

		public string conditionname = "";
		public List<Check> Checks = new List<Check>();
		public ArrayList PassCommands = new ArrayList();
		public ArrayList FailCommands = new ArrayList();
	}

	/// <summary>
	/// One test of a condition. The step strings go through text replacement (with the current
	/// loop object) before they are used.
	/// </summary>
	[Serializable]
	public class Check
	{
		public Condition.ConditionType CondType;
		public CheckType CkType = CheckType.And;
		public string ConditionStep2 = "";
		public string ConditionStep3 = "";
		public string ConditionStep4 = "";
	}
}
