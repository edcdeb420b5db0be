using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using RagsLib.Objects;

namespace RagsLib
{
	/// <summary>
	/// A loaded game: its settings, its rooms, objects, characters, variables, timers, status
	/// bar items and pictures, and the player. The loader (constructor, database access) is in
	/// GameDatabase.cs.
	/// </summary>
	[Serializable]
	public partial class Game
	{
		/// <summary>Order of a list in the window. Desc: the program sorts the list by caption.</summary>
		public enum SortOrder
		{
			/// <summary>The order the game gives.</summary>
			None,
			Desc
		}

		/// <summary>The version of the game/save format this library writes.</summary>
		public static string ObjectVersionNumber = "1.0.0.0";
		/// <summary>The version the loaded game was made with (set by the loader).</summary>
		public static string CurrentObjectVersionNumber = ObjectVersionNumber;
		/// <summary>The date format used for all date variables (en-US).</summary>
		public static DateTimeFormatInfo myDTFI = new CultureInfo("en-US", false).DateTimeFormat;

		public string Title = "";
		public string OpeningMessage = "";
		public string AuthorName = "";
		public string GameVersion = "";
		public string GameInformation = "";
		/// <summary>Name of the media played as background music; "" = none.</summary>
		public string bgMusic = "";
		/// <summary>The input chosen or typed for the running action ("" before it is asked).</summary>
		public string AdditionalData = "";
		public Font GameFont;
		public SortOrder SortOrderCharacters;
		public SortOrder SortOrderInventory;
		public SortOrder SortOrderRoomObjects;
		public bool bHideMainPicDisplay;
		public bool bHidePortrait;
		public bool bUseInlineImages;
		public bool bTurnOffNotifications;
		public int TurnCount;

		public Player ThePlayer;
		public ArrayList CharacterList = new ArrayList();
		public ArrayList ObjectList = new ArrayList();
		public List<Room> RoomList = new List<Room>();
		public List<GameVariable> VariableList = new List<GameVariable>();
		public List<Timer> TimerList = new List<Timer>();
		public List<StatusBarItem> StatusBarItems = new List<StatusBarItem>();
		public List<GamePicture> PictureList = new List<GamePicture>();

		/// <summary>"[key]" texts registered through PerformTextReplacements' third argument, with their values.</summary>
		private Dictionary<string, string> registeredReplacements = new Dictionary<string, string>();

		// ----- lookups -----

		/// <summary>The room with this UniqueID, or null.</summary>
		public Room GetRoomByID(Guid id)
		{
			foreach (Room room in RoomList)
			{
				if (room.UniqueID == id)
				{
					return room;
				}
			}
			return null;
		}

		/// <summary>The room with this Name (case ignored), or null. The argument is not changed.</summary>
		public Room GetRoomByName(ref string name)
		{
			foreach (Room room in RoomList)
			{
				if (string.Equals(room.Name, name, StringComparison.OrdinalIgnoreCase))
				{
					return room;
				}
			}
			return null;
		}

		/// <summary>The character with this Charname (case ignored), or null.</summary>
		public Character GetCharacterByName(string name)
		{
			foreach (Character character in CharacterList)
			{
				if (string.Equals(character.Charname, name, StringComparison.OrdinalIgnoreCase))
				{
					return character;
				}
			}
			return null;
		}

		/// <summary>
		/// The object whose UniqueIdentifier this text is, or null (also for text that is not a
		/// Guid, so callers can go on with GetObjectByNameOld).
		/// </summary>
		public GameObject GetObjectByName(string uniqueIdentifier)
		{
			Guid id;
			if (uniqueIdentifier == null || !Guid.TryParse(uniqueIdentifier, out id))
			{
				return null;
			}
			foreach (GameObject obj in ObjectList)
			{
				if (obj.UniqueIdentifier == id)
				{
					return obj;
				}
			}
			return null;
		}

		/// <summary>The first object with this name (case ignored), or null.</summary>
		public GameObject GetObjectByNameOld(string name)
		{
			foreach (GameObject obj in ObjectList)
			{
				if (string.Equals(obj.name, name, StringComparison.OrdinalIgnoreCase))
				{
					return obj;
				}
			}
			return null;
		}

		/// <summary>
		/// The variable with this name (case ignored), or null. An index suffix is ignored:
		/// "v(3)" and "v(3)(7)" both give variable v.
		/// </summary>
		public GameVariable GetVariableByName(string name)
		{
			if (name == null)
			{
				return null;
			}
			int paren = name.IndexOf('(');
			if (paren >= 0)
			{
				name = name.Substring(0, paren);
			}
			name = name.Trim();
			foreach (GameVariable variable in VariableList)
			{
				if (string.Equals(variable.varname, name, StringComparison.OrdinalIgnoreCase))
				{
					return variable;
				}
			}
			return null;
		}

		/// <summary>The timer with this name (case ignored), or null.</summary>
		public Timer GetTimerByName(string name)
		{
			foreach (Timer timer in TimerList)
			{
				if (string.Equals(timer.Name, name, StringComparison.OrdinalIgnoreCase))
				{
					return timer;
				}
			}
			return null;
		}

		/// <summary>The status bar item with this name (case ignored), or null.</summary>
		public StatusBarItem GetStatusBarItemByName(string name)
		{
			foreach (StatusBarItem item in StatusBarItems)
			{
				if (string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase))
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>The picture or media entry with this name (case ignored), or null.</summary>
		public GamePicture GetGamePictureByName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			foreach (GamePicture picture in PictureList)
			{
				if (string.Equals(picture.TheName, name, StringComparison.OrdinalIgnoreCase))
				{
					return picture;
				}
			}
			return null;
		}

		/// <summary>
		/// For a picture, its Image; for a media file, the path of the copy written to the temp
		/// folder (a string); null for an unknown name or a picture without data.
		/// </summary>
		public object GetPictureByName(string name)
		{
			GamePicture picture = GetGamePictureByName(name);
			if (picture == null)
			{
				return null;
			}
			if (picture.IsMedia())
			{
				return picture.GetMediaPath();
			}
			return picture.GetTheImage();
		}

		// ----- rules -----

		/// <summary>
		/// Moves the player through the active exit of the current room in this direction to its
		/// destination. Nothing happens when there is no such exit. No actions are run: the
		/// program runs the leave and enter actions itself around this call.
		/// </summary>
		public void MovePlayer(Exit.Directions direction)
		{
			if (ThePlayer == null || ThePlayer.CurrentRoom == null)
			{
				return;
			}
			foreach (Exit exit in ThePlayer.CurrentRoom.Exits)
			{
				Guid id;
				if (exit.Direction == direction && exit.bActive && Guid.TryParse(exit.DestinationRoom, out id))
				{
					Room destination = GetRoomByID(id);
					if (destination != null)
					{
						ThePlayer.CurrentRoom = destination;
					}
					return;
				}
			}
		}

		/// <summary>The weight of the object with this UniqueIdentifier, with everything inside it; 0 if unknown.</summary>
		public double GetItemWeight(Guid itemId)
		{
			string id = itemId.ToString();
			double weight = 0;
			foreach (GameObject obj in ObjectList)
			{
				if (obj.UniqueIdentifier == itemId)
				{
					weight += obj.dWeight;
				}
				else if (obj.locationtype == GameObject.LocationType.InObject && obj.locationname == id)
				{
					weight += GetItemWeight(obj.UniqueIdentifier);
				}
			}
			return weight;
		}

		/// <summary>
		/// Puts older game data into the form the program expects, once after loading: exits
		/// that name their destination room by name get its UniqueID, and missing (null) texts of
		/// commands and checks become "".
		/// </summary>
		public void CorrectCommandAndConditions()
		{
			foreach (Room room in RoomList)
			{
				foreach (Exit exit in room.Exits)
				{
					Guid id;
					if (exit.DestinationRoom == null)
					{
						exit.DestinationRoom = "";
					}
					else if (exit.DestinationRoom != "" && !Guid.TryParse(exit.DestinationRoom, out id))
					{
						string roomName = exit.DestinationRoom;
						Room destination = GetRoomByName(ref roomName);
						exit.DestinationRoom = destination == null ? "" : destination.UniqueID.ToString();
					}
				}
				CorrectActions(room.Actions);
			}
			if (ThePlayer != null)
			{
				CorrectActions(ThePlayer.Actions);
			}
			foreach (GameObject obj in ObjectList)
			{
				CorrectActions(obj.Actions);
			}
			foreach (Character character in CharacterList)
			{
				CorrectActions(character.Actions);
			}
			foreach (Timer timer in TimerList)
			{
				CorrectActions(timer.Actions);
			}
		}

		private static void CorrectActions(ArrayList actions)
		{
			foreach (Action action in actions)
			{
				foreach (Condition condition in action.Conditions)
				{
					CorrectCondition(condition);
				}
				CorrectCommands(action.PassCommands);
				CorrectCommands(action.FailCommands);
			}
		}

		private static void CorrectCondition(Condition condition)
		{
			foreach (Check check in condition.Checks)
			{
				check.ConditionStep2 = check.ConditionStep2 ?? "";
				check.ConditionStep3 = check.ConditionStep3 ?? "";
				check.ConditionStep4 = check.ConditionStep4 ?? "";
			}
			CorrectCommands(condition.PassCommands);
			CorrectCommands(condition.FailCommands);
		}

		private static void CorrectCommands(ArrayList commands)
		{
			foreach (object entry in commands)
			{
				Command command = entry as Command;
				if (command != null)
				{
					command.CommandText = command.CommandText ?? "";
					command.CommandPart2 = command.CommandPart2 ?? "";
					command.CommandPart3 = command.CommandPart3 ?? "";
					command.CommandPart4 = command.CommandPart4 ?? "";
				}
				else if (entry is Condition)
				{
					CorrectCondition((Condition)entry);
				}
			}
		}

		// ----- helpers for the model classes -----

		internal static Action FindAction(ArrayList actions, string name)
		{
			foreach (Action action in actions)
			{
				if (action.name == name)
				{
					return action;
				}
			}
			return null;
		}

		/// <summary>Copies bActive and the custom choices of saved actions onto the live actions of the same name.</summary>
		internal static void CopyActionState(ArrayList live, ArrayList saved)
		{
			foreach (Action savedAction in saved)
			{
				Action action = FindAction(live, savedAction.name);
				if (action != null)
				{
					action.bActive = savedAction.bActive;
					action.CustomChoices = new List<string>(savedAction.CustomChoices);
				}
			}
		}

		/// <summary>Copies the values of saved custom properties onto the live properties of the same name.</summary>
		internal static void CopyPropertyValues(List<CustomProperty> live, List<CustomProperty> saved)
		{
			foreach (CustomProperty savedProperty in saved)
			{
				foreach (CustomProperty property in live)
				{
					if (property.Name == savedProperty.Name)
					{
						property.Value = savedProperty.Value;
					}
				}
			}
		}
	}
}
