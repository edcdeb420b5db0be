/*
 * Stores one scripted command as plain data: cmdtype chooses the operation, and the four text
 * parts, CustomChoices and EnhInputData carry its arguments. The loader in GameDatabase.cs fills
 * these fields from the Commands table, and CorrectCommandAndConditions later turns any null text
 * into "".
 */
using System;
using System.Collections.Generic;

namespace RagsLib
{
	/// <summary>
	/// One command of an action, condition or timer. The four text parts go through text
	/// replacement before the command runs; what they mean depends on cmdtype.
	/// </summary>
	[Serializable]
	public class Command
	{
		/// <summary>
		/// The loader reads this type with a case-sensitive Enum.Parse, so each member name must
		/// match the cmdtype column text exactly. A game that names a member which has been renamed
		/// or removed fails to load. An empty column gives default(CommandType), the first member,
		/// so putting a new member before CT_ActionActive would change what empty columns mean.
		/// </summary>
		public enum CommandType
		{
			CT_ActionActive,
			CT_AddChoice,
			CT_AddChoice2,
			CT_AddLayeredPicToPic,
			CT_BreakHere,
			CT_ChangePlayerInToItem,
			CT_ClearLayeredPictures,
			CT_DisplayCharacterInfo,
			CT_DisplayObject,
			CT_DisplayVar,
			CT_EndGame,
			CT_EvaluateExpression,
			CT_ExecuteTimer,
			CT_GameWin,
			CT_GetUserChoice,
			CT_GetUserInput,
			CT_LoadDataFrom,
			CT_MoveCharToItem,
			CT_PictureDisplay,
			CT_PlayBackgroundMusic,
			CT_PlaySoundEffect,
			CT_RemoveChoice2,
			CT_RemoveItemWorn,
			CT_RemoveLayeredPicToPic,
			CT_ReplaceLayeredPicToPic,
			CT_ResetTimer,
			CT_RestartGame,
			CT_SaveDataAs,
			CT_SetAllItemsInCharacter,
			CT_SetAllItemsInCurrentRoom,
			CT_SetAllItemsInRoom,
			CT_SetAllItemsInVoid,
			CT_SetCharActionActive,
			CT_SetCharDesc,
			CT_SetCharEquipped,
			CT_SetCharGender,
			CT_SetCharNameOverride,
			CT_SetCharPortrait,
			CT_SetCharProperty,
			CT_SetCharPropertyJS,
			CT_SetCharRoom,
			CT_SetCompassImage,
			CT_SetExitActive,
			CT_SetExitDestination,
			CT_SetIntVar,
			CT_SetIntVarJS,
			CT_SetItemCarry,
			CT_SetItemDesc,
			CT_SetItemInPlayer,
			CT_SetItemInRoom,
			CT_SetItemInWorld,
			CT_SetItemLocked,
			CT_SetItemOpen,
			CT_SetItemProperty,
			CT_SetItemPropertyJS,
			CT_SetItemSDesc,
			CT_SetItemVis,
			CT_SetItemWorn,
			CT_SetLayeredPlayerPic,
			CT_SetLayeredRoomPic,
			CT_SetNumVar,
			CT_SetPlayerActionActive,
			CT_SetPlayerCharacter,
			CT_SetPlayerDesc,
			CT_SetPlayerGender,
			CT_SetPlayerName,
			CT_SetPlayerPic,
			CT_SetPlayerProperty,
			CT_SetPlayerPropertyJS,
			CT_SetRoomActionActive,
			CT_SetRoomDesc,
			CT_SetRoomPic,
			CT_SetRoomProperty,
			CT_SetRoomPropertyJS,
			CT_SetRoomSDesc,
			CT_SetShowRoom,
			CT_SetTimerActive,
			CT_SetTimerProperty,
			CT_SetTimerPropertyJS,
			CT_SetUpDownImage,
			CT_SetVarFromCharacterProperty,
			CT_SetVarFromItemProperty,
			CT_SetVarFromPlayerProperty,
			CT_SetVarFromRoomProperty,
			CT_SetVarFromTimerProperty,
			CT_SetVarFromVariableProperty,
			CT_SetVarRndClass,
			CT_SetVarRndEnum,
			CT_SetVarRndNum,
			CT_SetVariableProperty,
			CT_SetVariablePropertyJS,
			CT_ShowOnlyMainPicture,
			CT_ShowPicOnly,
			CT_ShowPlayerDesc,
			CT_StopBackgroundMusic,
			CT_Teleport,
			CT_TeleportToChar,
			CT_TeleportToItemInRoom,
			CT_ToggleStatusBarItem,
			CT_WriteText,
			CT_WriteToDebug
		}

		/// <summary>
		/// A new Command starts as CT_ActionActive, the member with value 0.
		/// </summary>
		public CommandType cmdtype;
		/// <summary>
		/// The text parts start as "" and the loader stores "" for database nulls, so code reading
		/// them does not need to check for null.
		/// </summary>
		public string CommandText = "";
		public string CommandPart2 = "";
		public string CommandPart3 = "";
		public string CommandPart4 = "";
		/// <summary>
		/// Filled by the loader with one entry for each non-empty line of the column.
		/// </summary>
		public List<string> CustomChoices = new List<string>();
		/// <summary>
		/// Each command gets its own instance. The loader replaces it when an EnhInputData row has
		/// OwnerType "Command" and OwnerName set to this command's row ID.
		/// </summary>
		public EnhInputData EnhInputData = new EnhInputData();
	}
}
