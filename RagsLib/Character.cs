using System;
using System.Collections;
using System.Collections.Generic;

namespace RagsLib
{
	/// <summary>A character of the game. Objects it holds have locationname == Charname.</summary>
	[Serializable]
	public class Character
	{
		/// <summary>The loaded game (set by the program after each load).</summary>
		public static Game TheGame;

		public string Charname = "";
		/// <summary>Name shown instead of Charname when not "".</summary>
		public string CharnameOverride = "";
		/// <summary>UniqueID of the room the character is in as a string, or Room.VoidRoomGuid's.</summary>
		public string CurrentRoom = "";
		public string Description = "";
		public string CharPortrait = "";
		public Player.Gender CharGender;
		public bool bAllowInventoryInteraction;
		public bool bEnterFirstTime = true;
		public bool bLeaveFirstTime = true;
		public ArrayList Actions = new ArrayList();
		public List<CustomProperty> CustomProperties = new List<CustomProperty>();

		/// <summary>The character's action with this name, or null.</summary>
		public Action GetActionByName(string name)
		{
			return Game.FindAction(Actions, name);
		}

		/// <summary>Copies the state a saved game holds for this character.</summary>
		public void UpdateFromSave(Character saved)
		{
			CharnameOverride = saved.CharnameOverride;
			CurrentRoom = saved.CurrentRoom;
			Description = saved.Description;
			CharPortrait = saved.CharPortrait;
			CharGender = saved.CharGender;
			bAllowInventoryInteraction = saved.bAllowInventoryInteraction;
			bEnterFirstTime = saved.bEnterFirstTime;
			bLeaveFirstTime = saved.bLeaveFirstTime;
			Game.CopyActionState(Actions, saved.Actions);
			Game.CopyPropertyValues(CustomProperties, saved.CustomProperties);
		}

		/// <summary>The caption in lists and text: CharnameOverride when set, otherwise Charname.</summary>
		public override string ToString()
		{
			return string.IsNullOrEmpty(CharnameOverride) ? Charname : CharnameOverride;
		}
	}
}
