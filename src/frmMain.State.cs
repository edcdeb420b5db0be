using RagsLib;
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Timer = RagsLib.Timer;
using RagsLib.Objects;
using Action = RagsLib.Action;

namespace Rags
{
	public partial class frmMain : Form
	{
		/// <summary>
		/// Orders GameObjects by their ToString text, compared culture-sensitively by
		/// string.CompareTo; any other type compares equal, so mixed lists keep no defined order.
		/// </summary>
		public class myObjectSortClass : IComparer
		{
			int IComparer.Compare(object object_0, object object_1)
			{
				GameObject gameObject = object_0 as GameObject;
				GameObject gameObject2 = object_1 as GameObject;
				int result;
				if (gameObject == null || gameObject2 == null)
				{
					result = 0;
				}
				else
				{
					result = gameObject.ToString().CompareTo(gameObject2.ToString());
				}
				return result;
			}
		}

		/// <summary>
		/// Orders Characters by their ToString text; a non-Character argument, or an exception from
		/// ToString or CompareTo, yields 0 instead of failing the sort.
		/// </summary>
		public class myCharacterSortClass : IComparer
		{
			int IComparer.Compare(object object_0, object object_1)
			{
				Character character = object_0 as Character;
				Character character2 = object_1 as Character;
				if (character == null || character2 == null)
				{
					return 0;
				}
				try
				{
					return character.ToString().CompareTo(character2.ToString());
				}
				catch (Exception)
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Keeps the loaded game's start state for Restart, as LoadGame does after loading.
		/// </summary>
		private void TakeRestartSnapshot()
		{
			this.saveData_1 = new SaveData();
			this.saveData_1.versionnumber = Game.ObjectVersionNumber;
			this.saveData_1.originalfilename = this.string_2;
			this.saveData_1.CharacterList = game_0.CharacterList;
			this.saveData_1.ObjectList = game_0.ObjectList;
			this.saveData_1.RoomList = game_0.RoomList;
			this.saveData_1.ThePlayer = game_0.ThePlayer;
			this.saveData_1.VariableList = game_0.VariableList;
			this.saveData_1.TimerList = game_0.TimerList;
			this.memoryStream_1.SetLength(0L);
			new BinaryFormatter().Serialize(this.memoryStream_1, this.saveData_1);
		}

		private static bool bool_0 = false;

		private static bool bool_2 = false;

		private static string string_1 = string.Empty;

		private static bool bool_3 = true;

		private static bool bool_4 = false;

		private static Game game_0 = null;

		private static Action action_0 = null;

		private bool bQuitting = false;

		private bool bRestartGame = false;

		private int iActionDepth = 0;

		public delegate void LiveTimer(object sender);

		private enum Enum0
		{
			const_0,
			const_1,
			Item = const_0,
			Media = const_1
		}

		private enum Enum1
		{
			const_0,
			const_1,
			const_2,
			const_3,
			const_4,
			Room = const_0,
			Player = const_1,
			RoomObject = const_2,
			Cabinet = const_3,
			Inventory = const_4
		}

		/// <summary>
		/// Turns a variable's text value into a number, clamping it to dMin..dMax only when
		/// bEnforceRestrictions is set. The bounds go through text replacement first, so they may
		/// name other variables. Example: with min 0 and max 10, "15" gives 10 and "-3" gives 0.
		/// </summary>
		private double GetRestrictedValue(GameVariable variable, string value)
		{
			double result;
			if (!variable.bEnforceRestrictions)
			{
				result = Convert.ToDouble(value);
			}
			else
			{
				double num = Convert.ToDouble(game_0.PerformTextReplacements(variable.dMin, null, ""));
				double num2 = Convert.ToDouble(game_0.PerformTextReplacements(variable.dMax, null, ""));
				if (Convert.ToDouble(value) >= num && Convert.ToDouble(value) <= num2)
				{
					result = Convert.ToDouble(value);
				}
				else if (Convert.ToDouble(value) < num)
				{
					result = num;
				}
				else
				{
					// Reached for values above the maximum. If min exceeds max, every value
					// outside the range lands on max, and values below min also return min.
					result = num2;
				}
			}
			return result;
		}

		/// <summary>
		/// Copies saved state onto the loaded game's existing entities, matching characters,
		/// variables, timers and status items by name, objects by identifier and rooms by ID. Saved
		/// entries with no live match are skipped, and live entities absent from the save keep
		/// their current state.
		/// </summary>
		private void ApplySaveData(ref SaveData saveData)
		{
			this.string_2 = saveData.originalfilename;
			foreach (Character savedCharacter in saveData.CharacterList)
			{
				Character characterByName = game_0.GetCharacterByName(savedCharacter.Charname);
				if (characterByName != null)
				{
					characterByName.UpdateFromSave(savedCharacter);
				}
			}
			foreach (GameObject savedObject in saveData.ObjectList)
			{
				GameObject objectByName = game_0.GetObjectByName(savedObject.UniqueIdentifier.ToString());
				if (objectByName != null)
				{
					objectByName.UpdateFromSave(savedObject);
				}
			}
			foreach (Room savedRoom in saveData.RoomList)
			{
				Room roomByID = game_0.GetRoomByID(savedRoom.UniqueID);
				if (roomByID != null)
				{
					roomByID.UpdateFromSave(savedRoom);
				}
			}
			// The player has no lookup and is always overwritten, so ThePlayer must exist in both
			// the game and the save.
			game_0.ThePlayer.UpdateFromSave(saveData.ThePlayer);
			foreach (GameVariable savedVariable in saveData.VariableList)
			{
				GameVariable variableByName = game_0.GetVariableByName(savedVariable.varname);
				if (variableByName != null)
				{
					variableByName.UpdateFromSave(savedVariable);
				}
			}
			foreach (Timer savedTimer in saveData.TimerList)
			{
				Timer timerByName = game_0.GetTimerByName(savedTimer.Name);
				if (timerByName != null)
				{
					timerByName.UpdateFromSave(savedTimer);
				}
			}
			foreach (StatusBarItem savedStatusBarItem in saveData.StatusBarList)
			{
				StatusBarItem statusBarItemByName = game_0.GetStatusBarItemByName(savedStatusBarItem.Name);
				if (statusBarItemByName != null)
				{
					statusBarItemByName.UpdateFromSave(savedStatusBarItem);
				}
			}
		}
	}
}
