/*
 * Game state helpers for the main form. Two comparers order game objects and characters by their
 * text. A restart snapshot is serialized to a stream. Variable values are clamped to their limits,
 * and a save is applied onto the currently loaded game. Every helper that touches game data reads
 * the static loadedGame, so a game must be loaded before they run.
 */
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
		public class myObjectSortClass : IComparer
		{
			int IComparer.Compare(object x, object y)
			{
				GameObject gameObject = x as GameObject;
				GameObject other = y as GameObject;
				int result;
				// If either argument is not a GameObject, the pair counts as equal, so mixed lists
				// sort without throwing.
				if (gameObject == null || other == null)
				{
					result = 0;
				}
				else
				{
					// String.CompareTo uses the current culture, so the order can differ between
					// locales.
					result = gameObject.ToString().CompareTo(other.ToString());
				}
				return result;
			}
		}

		public class myCharacterSortClass : IComparer
		{
			int IComparer.Compare(object x, object y)
			{
				Character character = x as Character;
				Character other = y as Character;
				if (character == null || other == null)
				{
					// Non-Character arguments count as equal, as in the object comparer.
					return 0;
				}
				try
				{
					return character.ToString().CompareTo(other.ToString());
				}
				catch (Exception)
				{
					// An exception thrown while getting either name also counts as equal, so one
					// bad entry cannot abort the sort.
					return 0;
				}
			}
		}

		/// <summary>
		/// Keeps the loaded game's start state for Restart, as LoadGame does after loading.
		/// </summary>
		private void TakeRestartSnapshot()
		{
			this.restartData = new SaveData();
			// Stores the current object version number so a later load can tell which object
			// layout the snapshot holds.
			this.restartData.versionnumber = Game.ObjectVersionNumber;
			this.restartData.originalfilename = this.strGameFilePath;
			this.restartData.CharacterList = loadedGame.CharacterList;
			this.restartData.ObjectList = loadedGame.ObjectList;
			this.restartData.RoomList = loadedGame.RoomList;
			this.restartData.ThePlayer = loadedGame.ThePlayer;
			this.restartData.VariableList = loadedGame.VariableList;
			this.restartData.TimerList = loadedGame.TimerList;
			// Truncates the previous snapshot so the stream holds only this one.
			this.restartStream.SetLength(0L);
			new BinaryFormatter().Serialize(this.restartStream, this.restartData);
		}

		private static bool bUpdateAvailable = false;

		private static bool bRunningTimer = false;

		private static string strCurrentTimer = string.Empty;

		private static bool bResetTimer = true;

		private static bool bSkipTurnTimers = false;

		/// <summary>
		/// Static, so it is shared by every form instance.
		/// </summary>
		private static Game loadedGame = null;

		private bool bQuitting = false;

		private bool bRestartGame = false;

		private int iActionDepth = 0;

		public delegate void LiveTimer(object sender);

		private enum GroupKind
		{
			Item,
			Media
		}

		private enum MenuTarget
		{
			Room,
			Player,
			RoomObject,
			Character,
			Inventory
		}

		private double GetRestrictedValue(GameVariable variable, string value)
		{
			double result;
			// Without enforced limits, the text is only parsed; a non-numeric value throws
			// FormatException.
			if (!variable.bEnforceRestrictions)
			{
				result = Convert.ToDouble(value);
			}
			else
			{
				// The limits are stored as text and pass through text replacement before parsing,
				// so they can be written as expressions, not only fixed numbers.
				double min = Convert.ToDouble(loadedGame.PerformTextReplacements(variable.dMin, null, ""));
				double max = Convert.ToDouble(loadedGame.PerformTextReplacements(variable.dMax, null, ""));
				// Example: min 0 and max 10; "4.5" returns 4.5, "15" returns 10, and "-3" returns
				// 0.
				if (Convert.ToDouble(value) >= min && Convert.ToDouble(value) <= max)
				{
					result = Convert.ToDouble(value);
				}
				else if (Convert.ToDouble(value) < min)
				{
					result = min;
				}
				else
				{
					result = max;
				}
			}
			return result;
		}

		/// <summary>
		/// Each saved entry overwrites the matching entry of the loaded game. Characters, objects,
		/// variables, timers and status bar items are matched by name, and rooms by ID. Saved
		/// entries with no match are skipped, and game entries missing from the save keep their
		/// current state.
		/// </summary>
		private void ApplySaveData(ref SaveData saveData)
		{
			this.strGameFilePath = saveData.originalfilename;
			foreach (Character savedCharacter in saveData.CharacterList)
			{
				Character characterByName = loadedGame.GetCharacterByName(savedCharacter.Charname);
				if (characterByName != null)
				{
					characterByName.UpdateFromSave(savedCharacter);
				}
			}
			foreach (GameObject savedObject in saveData.ObjectList)
			{
				// Objects are looked up by their unique identifier in string form, not by a
				// display name.
				GameObject objectByName = loadedGame.GetObjectByName(savedObject.UniqueIdentifier.ToString());
				if (objectByName != null)
				{
					objectByName.UpdateFromSave(savedObject);
				}
			}
			foreach (Room savedRoom in saveData.RoomList)
			{
				Room roomByID = loadedGame.GetRoomByID(savedRoom.UniqueID);
				if (roomByID != null)
				{
					roomByID.UpdateFromSave(savedRoom);
				}
			}
			// The player is updated without a lookup or null check, unlike every other list.
			loadedGame.ThePlayer.UpdateFromSave(saveData.ThePlayer);
			foreach (GameVariable savedVariable in saveData.VariableList)
			{
				GameVariable variableByName = loadedGame.GetVariableByName(savedVariable.varname);
				if (variableByName != null)
				{
					variableByName.UpdateFromSave(savedVariable);
				}
			}
			foreach (Timer savedTimer in saveData.TimerList)
			{
				Timer timerByName = loadedGame.GetTimerByName(savedTimer.Name);
				if (timerByName != null)
				{
					timerByName.UpdateFromSave(savedTimer);
				}
			}
			foreach (StatusBarItem savedStatusBarItem in saveData.StatusBarList)
			{
				StatusBarItem statusBarItemByName = loadedGame.GetStatusBarItemByName(savedStatusBarItem.Name);
				if (statusBarItemByName != null)
				{
					statusBarItemByName.UpdateFromSave(savedStatusBarItem);
				}
			}
		}
	}
}
