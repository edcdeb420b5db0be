using System;
using System.Collections;
using System.Collections.Generic;
using RagsLib.Objects;

namespace RagsLib
{
	/// <summary>A place the player can be in.</summary>
	[Serializable]
	public class Room
	{
		/// <summary>Stands for "the room the player is in" where a room id is expected.</summary>
		public static readonly Guid CurrentRoomGuid = new Guid("00000000-0000-0000-0000-000000000001");
		/// <summary>Stands for "nowhere" where a room id is expected.</summary>
		public static readonly Guid VoidRoomGuid = new Guid("00000000-0000-0000-0000-000000000002");

		public Guid UniqueID = Guid.NewGuid();
		public string Name = "";
		/// <summary>Display name; when not "" it is shown instead of Name.</summary>
		public string SDesc = "";
		public string Description = "";
		public string RoomPic = "";
		/// <summary>Picture drawn over RoomPic; "" = none.</summary>
		public string LayeredRoomPic = "";
		public string Group = "";
		public bool bEnterFirstTime = true;
		public bool bLeaveFirstTime = true;
		public List<Exit> Exits = new List<Exit>();
		public ArrayList Actions = new ArrayList();
		public List<CustomProperty> CustomProperties = new List<CustomProperty>();

		/// <summary>The name shown for the room: SDesc when set, otherwise Name.</summary>
		public string GetName()
		{
			return string.IsNullOrEmpty(SDesc) ? Name : SDesc;
		}

		/// <summary>The room's action with this name, or null.</summary>
		public Action GetActionByName(string name)
		{
			return Game.FindAction(Actions, name);
		}

		/// <summary>Copies the state a saved game holds for this room.</summary>
		public void UpdateFromSave(Room saved)
		{
			SDesc = saved.SDesc;
			Description = saved.Description;
			RoomPic = saved.RoomPic;
			LayeredRoomPic = saved.LayeredRoomPic;
			bEnterFirstTime = saved.bEnterFirstTime;
			bLeaveFirstTime = saved.bLeaveFirstTime;
			foreach (Exit exit in Exits)
			{
				foreach (Exit savedExit in saved.Exits)
				{
					if (savedExit.Direction == exit.Direction)
					{
						exit.bActive = savedExit.bActive;
						exit.DestinationRoom = savedExit.DestinationRoom;
					}
				}
			}
			Game.CopyActionState(Actions, saved.Actions);
			Game.CopyPropertyValues(CustomProperties, saved.CustomProperties);
		}
	}
}
