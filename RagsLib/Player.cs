using System;
using System.Collections;
using System.Collections.Generic;

namespace RagsLib
{
	/// <summary>The player. Objects carried have locationtype InPlayer.</summary>
	[Serializable]
	public class Player
	{
		/// <summary>Gender of the player or a character. Neutral is another spelling of Other.</summary>
		public enum Gender
		{
			Male,
			Female,
			Other,
			Neutral = Other
		}

		public string Name = "";
		public string Description = "";
		public Gender PlayerGender;
		public string PlayerPortrait = "";
		/// <summary>Picture drawn over the portrait; "" = none.</summary>
		public string PlayerLayeredImage = "";
		public Room CurrentRoom;
		public Room StartingRoom;
		public bool bPromptForGender;
		public bool bPromptForName;
		public bool bEnforceWeight;
		public double dWeightLimit;
		public ArrayList Actions = new ArrayList();
		public List<CustomProperty> CustomProperties = new List<CustomProperty>();

		/// <summary>The player's action with this name, or null.</summary>
		public Action GetActionByName(string name)
		{
			return Game.FindAction(Actions, name);
		}

		/// <summary>
		/// Copies the state a saved game holds for the player. The room is taken from the live
		/// game (by UniqueID), so it stays one of the live game's rooms.
		/// </summary>
		public void UpdateFromSave(Player saved)
		{
			Name = saved.Name;
			Description = saved.Description;
			PlayerGender = saved.PlayerGender;
			PlayerPortrait = saved.PlayerPortrait;
			PlayerLayeredImage = saved.PlayerLayeredImage;
			bEnforceWeight = saved.bEnforceWeight;
			dWeightLimit = saved.dWeightLimit;
			if (saved.CurrentRoom != null && Character.TheGame != null)
			{
				Room room = Character.TheGame.GetRoomByID(saved.CurrentRoom.UniqueID);
				if (room != null)
				{
					CurrentRoom = room;
				}
			}
			Game.CopyActionState(Actions, saved.Actions);
			Game.CopyPropertyValues(CustomProperties, saved.CustomProperties);
		}
	}
}
