/*
 * Evaluates the checks of a game condition against the state of the loaded game and runs
 * loop-style conditions that repeat their pass commands. RunCondition walks the condition's checks
 * in order, substitutes placeholders in each check's step text, and branches on the check's type
 * to test items, characters, rooms, variables, custom properties or the current command. Loop
 * types hand each room, exit, character or object to RunCommand as the loop object, stopping when
 * RunCommand returns true or bBreakHere is set. IsInGroup and FillGroupMembers read the
 * Items/ItemGroups or Media/MediaGroups tables through Game.GetDBConnection and recurse through
 * child groups. The shared state used here is loadedGame, moveDirection, bBreakHere and
 * debugDataForm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using RagsLib;
using RagsLib.Objects;
using Action = RagsLib.Action;
using Timer = RagsLib.Timer;

namespace Rags
{
    public partial class frmMain : Form
    {
        // Methods
        private bool RunCondition(Condition condition, string commandText, Action.ActionInputType inputType, GameObject sourceObject, ref Action action, object loopObject)
        {
            // Checks are combined strictly left to right with no precedence, and passed starts
            // true. For A And B Or C: if A fails, B is skipped and C is evaluated, so the result
            // is C. If A and B both pass, C is never evaluated and the result is true. If A passes
            // and B fails, C is evaluated and decides the result.
            bool passed = true;
            // checkCount only gates the And/Or handling below. Because it is still zero for the
            // first check, that check's CkType is ignored and the check is always evaluated.
            int checkCount = 0;
            foreach (Check check in condition.Checks)
            {
                try
                {
                    if (checkCount > 0)
                    {
                        // An Or reached while passed is true ends the whole loop, not just this
                        // check. Every later check, including any And checks, is skipped and the
                        // condition passes.
                        if (check.CkType == CheckType.Or)
                        {
                            if (passed)
                            {
                                break;
                            }
                        }
                        else if (check.CkType == CheckType.And && !passed)
                        {
                            // An And reached after a failure is skipped without evaluation, so
                            // passed stays false. checkCount is already above zero here, so
                            // skipping its increment changes nothing.
                            continue;
                        }
                    }
                    checkCount++;
                    // With no game loaded the method returns false at once, before the debug line
                    // at the end is written.
                    if (loadedGame == null)
                    {
                        return false;
                    }
                    // Placeholders are replaced again for every check, using loopObject. Inside a
                    // Foreach pass, the step text can therefore refer to the room, exit, character
                    // or object currently being visited.
                    string step2 = loadedGame.PerformTextReplacements(check.ConditionStep2, loopObject, "");
                    string step3 = loadedGame.PerformTextReplacements(check.ConditionStep3, loopObject, "");
                    string step4 = loadedGame.PerformTextReplacements(check.ConditionStep4, loopObject, "");
                    // A case that finds nothing to test leaves passed at its previous value, which
                    // is true for the first check. The Loop and Foreach cases never set passed at
                    // all, so a loop check keeps whatever value came before it.
                    switch (check.CondType)
                    {
                        case Condition.ConditionType.CustomPropOfVariableIs:
                            {
                                // Step 2 holds "variable:property", so "Stats:Max" gives variable
                                // "Stats" and property "Max". Zero colons or more than one give a
                                // part count other than 2, and the check then does nothing.
                                string[] parts = step2.Split(new string[] { ":" }, StringSplitOptions.None);
                                if (parts.Length == 2)
                                {
                                    string variableName = parts[0];
                                    string propertyName = parts[1];
                                    GameVariable variable = null;
                                    variable = loadedGame.GetVariableByName(variableName);
                                    if (variable != null)
                                    {
                                        // Property names match exactly and case-sensitively. The
                                        // first property with that name decides the result, and no
                                        // match leaves passed unchanged.
                                        foreach (CustomProperty property in variable.CustomProperties)
                                        {
                                            if (property.Name == propertyName)
                                            {
                                                // Step 3 and step 4 go to CompareValues along with the
                                                // stored property value.
                                                passed = this.CompareValues(property.Value, step3, step4);
                                                break;
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.ItemInGroup:
                            {
                                // Step 2 is the item name and step 3 the group. Subgroups count as
                                // well; see IsInGroup.
                                passed = this.IsInGroup(step2, step3, GroupKind.Item);
                                break;
                            }
                        case Condition.ConditionType.MediaInGroup:
                            {
                                // Same test as ItemInGroup, but run against the Media and
                                // MediaGroups tables.
                                passed = this.IsInGroup(step2, step3, GroupKind.Media);
                                break;
                            }
                        case Condition.ConditionType.IsInCurPos:
                            {
                                // The name is first tried with GetObjectByName and then with
                                // GetObjectByNameOld. The item cases below repeat this two-step
                                // lookup, except ItemInRoomGroup.
                                GameObject item = loadedGame.GetObjectByName(step2);
                                if (item == null)
                                {
                                    item = loadedGame.GetObjectByNameOld(step2);
                                }
                                if (item == null)
                                {
                                    passed = false;
                                }
                                else if (item.locationtype == GameObject.LocationType.InPlayer)
                                {
                                    // An item the player carries counts as being at the current
                                    // position, with no room comparison.
                                    passed = true;
                                }
                                else if (item.locationtype != GameObject.LocationType.InCharacter)
                                {
                                    // Any location type other than player or character fails here,
                                    // including an item lying in a room or inside a container.
                                    passed = false;
                                }
                                else
                                {
                                    // An item held by a character is settled by FindRoomTravel, which
                                    // receives the item by reference.
                                    passed = this.FindRoomTravel(ref item);
                                }
                                break;
                            }
                        case Condition.ConditionType.PlayerExitIs:
                            {
                                // Enum.Parse is case-sensitive by default. A step 2 that names no
                                // Exit.Directions member throws, and the catch below reports the
                                // check. moveDirection is compared as it stands when the condition
                                // runs.
                                Exit.Directions directions = (Exit.Directions)Enum.Parse(typeof(Exit.Directions), step2);
                                passed = this.moveDirection == directions;
                                break;
                            }
                        case Condition.ConditionType.PlayerGenderIs:
                            {
                                // string.Equals is an exact, case-sensitive comparison. Any text
                                // other than "Male" or "Female", "male" included, is tested
                                // against Neutral.
                                if (step2.Equals("Male"))
                                {
                                    passed = loadedGame.ThePlayer.PlayerGender == Player.Gender.Male;
                                }
                                else if (step2.Equals("Female"))
                                {
                                    passed = loadedGame.ThePlayer.PlayerGender == Player.Gender.Female;
                                }
                                else
                                {
                                    passed = loadedGame.ThePlayer.PlayerGender == Player.Gender.Neutral;
                                }
                                break;
                            }
                        case Condition.ConditionType.CharGenderIs:
                            {
                                // If no character has that name, passed keeps its previous value.
                                Character character = loadedGame.GetCharacterByName(step2);
                                if (character != null)
                                {
                                    if (step3.Equals("Male"))
                                    {
                                        passed = character.CharGender == Player.Gender.Male;
                                    }
                                    else if (step3.Equals("Female"))
                                    {
                                        passed = character.CharGender == Player.Gender.Female;
                                    }
                                    else
                                    {
                                        passed = character.CharGender == Player.Gender.Neutral;
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.CharCurPos:
                            {
                                // The character is not null-checked. A missing name throws on the
                                // CurrentRoom access, and the catch below shows the error message.
                                Character character = loadedGame.GetCharacterByName(step2);
                                // Room.CurrentRoomGuid as text is a marker for the player's
                                // current room. The comparison is then made against that room's
                                // UniqueID as a string, because CurrentRoom is stored as text.
                                if (step3 == Room.CurrentRoomGuid.ToString())
                                {
                                    passed = character.CurrentRoom == loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString();
                                }
                                else
                                {
                                    passed = character.CurrentRoom == step3;
                                }
                                break;
                            }
                        case Condition.ConditionType.CharCurPosGroup:
                            {
                                passed = false;
                                Character character = loadedGame.GetCharacterByName(step2);
                                // The character's CurrentRoom text must parse as a Guid. A bad
                                // format or a missing character throws and is reported by the
                                // catch below. A room that is not found simply fails.
                                Room room = loadedGame.GetRoomByID(new Guid(character.CurrentRoom));
                                if ((room != null) && (room.Group == step3))
                                {
                                    passed = true;
                                }
                                break;
                            }
                        case Condition.ConditionType.ItemInContainer:
                            {
                                // The argument order differs from the other item cases: step 3 is
                                // the item and step 2 the container. step 2 is compared directly
                                // with the item's locationname text.
                                GameObject item = loadedGame.GetObjectByName(step3);
                                if (item == null)
                                {
                                    item = loadedGame.GetObjectByNameOld(step3);
                                }
                                if (item == null)
                                {
                                    passed = false;
                                }
                                else if ((item.locationtype != GameObject.LocationType.InObject) || (item.locationname != step2))
                                {
                                    passed = false;
                                }
                                else
                                {
                                    passed = true;
                                }
                                break;
                            }
                        case Condition.ConditionType.ItemNotHeldByPlayer:
                            {
                                GameObject item = loadedGame.GetObjectByName(step2);
                                if (item == null)
                                {
                                    item = loadedGame.GetObjectByNameOld(step2);
                                }
                                if (item == null)
                                {
                                    passed = false;
                                }
                                else
                                {
                                    // A missing item fails here, even though it is not held by the
                                    // player.
                                    passed = item.locationtype != GameObject.LocationType.InPlayer;
                                }
                                break;
                            }
                        case Condition.ConditionType.ItemHeldByChar:
                            {
                                GameObject item = loadedGame.GetObjectByName(step2);
                                if (item == null)
                                {
                                    item = loadedGame.GetObjectByNameOld(step2);
                                }
                                if (item == null)
                                {
                                    passed = false;
                                }
                                else
                                {
                                    // Both the location type and the holder's name in locationname
                                    // must match step 3.
                                    passed = (item.locationtype == GameObject.LocationType.InCharacter) && (item.locationname == step3);
                                }
                                break;
                            }
                        case Condition.ConditionType.ItemNotHeldByChar:
                            {
                                GameObject item = loadedGame.GetObjectByName(step2);
                                if (item == null)
                                {
                                    item = loadedGame.GetObjectByNameOld(step2);
                                }
                                if (item == null)
                                {
                                    // A missing item counts as not held, which is the opposite of
                                    // the ItemHeldByChar result for the same input.
                                    passed = true;
                                }
                                else
                                {
                                    passed = !((item.locationtype == GameObject.LocationType.InCharacter) && (item.locationname == step3));
                                }
                                break;
                            }
                        case Condition.ConditionType.ItemInRoom:
                            {
                                GameObject item = loadedGame.GetObjectByName(step2);
                                if (item == null)
                                {
                                    item = loadedGame.GetObjectByNameOld(step2);
                                }
                                if (item == null)
                                {
                                    passed = false;
                                }
                                else if (step3 == Room.CurrentRoomGuid.ToString())
                                {
                                    passed = (item.locationtype == GameObject.LocationType.InLocation) && (item.locationname == loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString());
                                }
                                else
                                {
                                    passed = (item.locationtype == GameObject.LocationType.InLocation) && (item.locationname == step3);
                                }
                                break;
                            }
                        case Condition.ConditionType.ItemInRoomGroup:
                            {
                                passed = false;
                                // Only GetObjectByName is tried here, with no fallback lookup. An
                                // item that is held or contained, rather than lying in a room,
                                // fails.
                                GameObject item = loadedGame.GetObjectByName(step2);
                                if ((item != null) && (item.locationtype == GameObject.LocationType.InLocation))
                                {
                                    // For InLocation items, locationname holds the room ID, so it
                                    // is parsed as a Guid. A malformed value throws and is
                                    // reported by the catch below.
                                    Room room = loadedGame.GetRoomByID(new Guid(item.locationname));
                                    if ((room != null) && (room.Group == step3))
                                    {
                                        passed = true;
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.PlayerIsInRoom:
                            {
                                // Step 2 must be the room's UniqueID as text, not its name.
                                passed = loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString() == step2;
                                break;
                            }
                        case Condition.ConditionType.PlayerIsInGroup:
                            {
                                passed = loadedGame.ThePlayer.CurrentRoom.Group == step2;
                                break;
                            }
                        case Condition.ConditionType.PlayerIsInCharPos:
                            {
                                // A character name that is not found throws here and is handled by
                                // the catch below.
                                passed = loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString() == loadedGame.GetCharacterByName(step2).CurrentRoom;
                                break;
                            }
                        case Condition.ConditionType.LoopWhile:
                            {
                                // The expression is evaluated again before every pass. The pass
                                // commands must change its result, return true or set bBreakHere, or
                                // the loop never ends.
                                while (this.CompareVariable(step2, step3, step4))
                                {
                                    // Each pass calls RunCommand with the same loopObject this
                                    // condition received. Only the expression and game state
                                    // change between passes. condition.PassCommands is passed by
                                    // reference.
                                    if (this.RunCommand(ref condition.PassCommands, sourceObject, commandText, ref action, loopObject) || this.bBreakHere)
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.ForeachRoomDo:
                            {
                                // Each room in turn becomes the loop object for the pass commands.
                                // A true return from RunCommand, or bBreakHere, stops the iteration
                                // early.
                                foreach (Room current in loadedGame.RoomList)
                                {
                                    if (this.RunCommand(ref condition.PassCommands, sourceObject, commandText, ref action, current) || this.bBreakHere)
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.ForeachRoomInRoomExitsDo:
                            {
                                Room room = null;
                                try
                                {
                                    // Step 2 is first read as a room Guid. If parsing throws, the
                                    // same text is looked up as a room name.
                                    room = loadedGame.GetRoomByID(new Guid(step2));
                                }
                                catch
                                {
                                    room = loadedGame.GetRoomByName(ref step2);
                                }
                                if (room != null)
                                {
                                    // Each Exit of the room, rather than the room it leads to,
                                    // becomes the loop object for the pass commands.
                                    foreach (Exit current in room.Exits)
                                    {
                                        if (this.RunCommand(ref condition.PassCommands, sourceObject, commandText, ref action, current) || this.bBreakHere)
                                        {
                                            break;
                                        }
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.ForeachCharDo:
                            {
                                // Characters are visited in CharacterList order, each one becoming
                                // the loop object.
                                foreach (Character current in loadedGame.CharacterList)
                                {
                                    if (this.RunCommand(ref condition.PassCommands, sourceObject, commandText, ref action, current) || this.bBreakHere)
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.ForeachObjectInGroupDo:
                            {
                                foreach (GameObject current in loadedGame.ObjectList)
                                {
                                    // Only objects whose GroupName equals step 2 exactly are
                                    // visited. Unlike ItemInGroup, members of subgroups are not
                                    // included.
                                    if (current.GroupName != step2)
                                    {
                                        continue;
                                    }
                                    if (this.RunCommand(ref condition.PassCommands, sourceObject, commandText, ref action, current) || this.bBreakHere)
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.ForeachObjectInContainerDo:
                            {
                                foreach (GameObject current in loadedGame.ObjectList)
                                {
                                    // A container's contents are found by scanning all objects for
                                    // InObject items whose locationname equals step 2.
                                    if ((current.locationtype != GameObject.LocationType.InObject) || (current.locationname != step2))
                                    {
                                        continue;
                                    }
                                    if (this.RunCommand(ref condition.PassCommands, sourceObject, commandText, ref action, current) || this.bBreakHere)
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.ForeachObjectInCharDo:
                            {
                                foreach (GameObject current in loadedGame.ObjectList)
                                {
                                    // Step 2 must match the locationname that items held by the
                                    // character carry.
                                    if ((current.locationtype != GameObject.LocationType.InCharacter) || (current.locationname != step2))
                                    {
                                        continue;
                                    }
                                    if (this.RunCommand(ref condition.PassCommands, sourceObject, commandText, ref action, current) || this.bBreakHere)
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.ForeachObjectInPlayerDo:
                            {
                                foreach (GameObject current in loadedGame.ObjectList)
                                {
                                    // Every object whose location type is InPlayer is visited, and
                                    // step 2 is not used.
                                    if (current.locationtype != GameObject.LocationType.InPlayer)
                                    {
                                        continue;
                                    }
                                    if (this.RunCommand(ref condition.PassCommands, sourceObject, commandText, ref action, current) || this.bBreakHere)
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.ForeachObjectInRoomDo:
                            {
                                foreach (GameObject current in loadedGame.ObjectList)
                                {
                                    // Step 2 is compared as text with locationname, and no
                                    // current-room marker is handled here.
                                    if ((current.locationtype != GameObject.LocationType.InLocation) || (current.locationname != step2))
                                    {
                                        continue;
                                    }
                                    if (this.RunCommand(ref condition.PassCommands, sourceObject, commandText, ref action, current) || this.bBreakHere)
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.ForeachObjectDo:
                            {
                                // Every object in ObjectList is visited unfiltered, in list order,
                                // until RunCommand returns true or bBreakHere is set.
                                foreach (GameObject current in loadedGame.ObjectList)
                                {
                                    if (this.RunCommand(ref condition.PassCommands, sourceObject, commandText, ref action, current) || this.bBreakHere)
                                    {
                                        break;
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.CustomPropOfItemIs:
                            {
                                // Step 2 is "item:property". For example, "<Self>:Weight" reads
                                // the Weight property of the object that triggered the action.
                                string[] parts = step2.Split(new string[] { ":" }, StringSplitOptions.None);
                                if (parts.Length == 2)
                                {
                                    string name = parts[0];
                                    string propertyName = parts[1];
                                    GameObject gameObject = null;
                                    if (name != "<Self>")
                                    {
                                        // Only GetObjectByNameOld is used for item names in this
                                        // case.
                                        gameObject = loadedGame.GetObjectByNameOld(name);
                                    }
                                    else if (sourceObject != null)
                                    {
                                        gameObject = sourceObject;
                                    }
                                    if (gameObject != null)
                                    {
                                        foreach (CustomProperty property in gameObject.CustomProperties)
                                        {
                                            if (property.Name == propertyName)
                                            {
                                                passed = this.CompareValues(property.Value, step3, step4);
                                                break;
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.CustomPropOfRoomIs:
                            {
                                string[] parts = step2.Split(new string[] { ":" }, StringSplitOptions.None);
                                if (parts.Length == 2)
                                {
                                    string roomName = parts[0];
                                    string propertyName = parts[1];
                                    Room room = null;
                                    // The literal "<CurrentRoom>" selects the player's room. Any
                                    // other text is looked up as a room name.
                                    if (roomName != "<CurrentRoom>")
                                    {
                                        room = loadedGame.GetRoomByName(ref roomName);
                                    }
                                    else
                                    {
                                        room = loadedGame.ThePlayer.CurrentRoom;
                                    }
                                    if (room != null)
                                    {
                                        foreach (CustomProperty property in room.CustomProperties)
                                        {
                                            if (property.Name == propertyName)
                                            {
                                                passed = this.CompareValues(property.Value, step3, step4);
                                                break;
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.CustomPropOfCharIs:
                            {
                                string[] parts = step2.Split(new string[] { ":" }, StringSplitOptions.None);
                                if (parts.Length == 2)
                                {
                                    string characterName = parts[0];
                                    string propertyName = parts[1];
                                    Character character = null;
                                    // A character that is not found, or a property that is not
                                    // found, leaves passed unchanged.
                                    character = loadedGame.GetCharacterByName(characterName);
                                    if (character != null)
                                    {
                                        foreach (CustomProperty property in character.CustomProperties)
                                        {
                                            if (property.Name == propertyName)
                                            {
                                                passed = this.CompareValues(property.Value, step3, step4);
                                                break;
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.CustomPropOfTimerIs:
                            {
                                string[] parts = step2.Split(new string[] { ":" }, StringSplitOptions.None);
                                if (parts.Length == 2)
                                {
                                    string timerName = parts[0];
                                    string propertyName = parts[1];
                                    Timer timer = null;
                                    // The timer is found by name, and its properties are searched
                                    // like those of the other entity kinds.
                                    timer = loadedGame.GetTimerByName(timerName);
                                    if (timer != null)
                                    {
                                        foreach (CustomProperty property in timer.CustomProperties)
                                        {
                                            if (property.Name == propertyName)
                                            {
                                                passed = this.CompareValues(property.Value, step3, step4);
                                                break;
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.CustomPropOfPlayerIs:
                            {
                                // The player needs no name part, so step 2 is the whole property
                                // name and is not split on ":".
                                string propertyName = step2;
                                foreach (CustomProperty property in loadedGame.ThePlayer.CustomProperties)
                                {
                                    if (property.Name == propertyName)
                                    {
                                        passed = this.CompareValues(property.Value, step3, step4);
                                        break;
                                    }
                                }
                                break;
                            }
                        case Condition.ConditionType.ExpressionIs:
                            {
                                // The same CompareVariable helper drives LoopWhile. Here it is
                                // evaluated once, and its result becomes the check's result.
                                passed = this.CompareVariable(step2, step3, step4);
                                break;
                            }
                        case Condition.ConditionType.VariableIs:
                            {
                                // Step 2 names the variable to test and step 4 the variable it is
                                // compared with. GetArrayVarIndexFromName and GetArrayVarInnerIndexFromName give the index and
                                // subindex, and -1 means none.
                                GameVariable variable = loadedGame.GetVariableByName(step2);
                                // The compared variable is used without a null check. A step 4
                                // naming no variable throws at the vartype switch, and the catch
                                // below reports it. A missing step 2 variable only ends the case
                                // quietly.
                                GameVariable compareVariable = loadedGame.GetVariableByName(step4);
                                int index = this.GetArrayVarIndexFromName(step2);
                                int subIndex = this.GetArrayVarInnerIndexFromName(step2);
                                int compareIndex = this.GetArrayVarIndexFromName(step4);
                                int compareSubIndex = this.GetArrayVarInnerIndexFromName(step4);
                                // The comparison value is always built as text. For example, a
                                // DOUBLE 3 becomes "3" here and is converted back to a number
                                // later if the tested variable is numeric.
                                string compareValue = string.Empty;
                                switch (compareVariable.vartype)
                                {
                                    case GameVariable.VarType.STRING_ARRAY:
                                    case GameVariable.VarType.STRING:
                                        {
                                            // An index of -1 reads the scalar field even for an
                                            // array type. A subindex other than -1 treats the
                                            // indexed element as an inner ArrayList and reads from
                                            // it.
                                            if (compareIndex == -1)
                                            {
                                                compareValue = compareVariable.sString;
                                            }
                                            else if (compareSubIndex != -1)
                                            {
                                                compareValue = ((ArrayList)compareVariable.VarArray[compareIndex])[compareSubIndex].ToString();
                                            }
                                            else
                                            {
                                                compareValue = compareVariable.VarArray[compareIndex].ToString();
                                            }
                                            break;
                                        }
                                    case GameVariable.VarType.DOUBLE_ARRAY:
                                    case GameVariable.VarType.DOUBLE:
                                        {
                                            if (compareIndex == -1)
                                            {
                                                compareValue = compareVariable.dNumType.ToString();
                                            }
                                            else if (compareSubIndex != -1)
                                            {
                                                compareValue = ((ArrayList)compareVariable.VarArray[compareIndex])[compareSubIndex].ToString();
                                            }
                                            else
                                            {
                                                compareValue = compareVariable.VarArray[compareIndex].ToString();
                                            }
                                            break;
                                        }
                                }
                                // A tested variable that is not found leaves passed at its
                                // previous value.
                                if (variable == null)
                                {
                                    break;
                                }
                                switch (variable.vartype)
                                {
                                    case GameVariable.VarType.STRING_ARRAY:
                                    case GameVariable.VarType.STRING:
                                        {
                                            // TextOnly is applied only to the tested value, never
                                            // to compareValue. The comparison then ignores case,
                                            // so "Door" equals "door".
                                            string value = TextHandlers.TextOnly(variable.sString);
                                            if (index != -1)
                                            {
                                                if (subIndex != -1)
                                                {
                                                    value = TextHandlers.TextOnly(((ArrayList)variable.VarArray[index])[subIndex].ToString());
                                                }
                                                else
                                                {
                                                    value = TextHandlers.TextOnly(variable.VarArray[index].ToString());
                                                }
                                            }
                                            // String variables support only "Equals" and "Not
                                            // Equals". Any other operator leaves passed unchanged.
                                            if (step3 == "Equals")
                                            {
                                                passed = string.Compare(compareValue, value, true) == 0;
                                            }
                                            else if (step3 == "Not Equals")
                                            {
                                                passed = string.Compare(compareValue, value, true) != 0;
                                            }
                                            break;
                                        }
                                    case GameVariable.VarType.DOUBLE_ARRAY:
                                    case GameVariable.VarType.DOUBLE:
                                        {
                                            double number = variable.dNumType;
                                            if (index != -1)
                                            {
                                                if (subIndex != -1)
                                                {
                                                    number = Convert.ToDouble(((ArrayList)variable.VarArray[index])[subIndex]);
                                                }
                                                else
                                                {
                                                    number = Convert.ToDouble(variable.VarArray[index]);
                                                }
                                            }
                                            // Example: Score is DOUBLE 5, step 3 is "Greater
                                            // Than", and step 4 names Limit, which is DOUBLE 3.
                                            // compareValue is "3", compareNumber is 3, and 5 > 3
                                            // passes.
                                            double compareNumber = 0.0;
                                            try
                                            {
                                                compareNumber = Convert.ToDouble(compareValue);
                                            }
                                            catch
                                            {
                                                compareNumber = 0.0;
                                            }
                                            if (step3 == "Equals")
                                            {
                                                passed = number == compareNumber;
                                            }
                                            else if (step3 == "Not Equals")
                                            {
                                                passed = number != compareNumber;
                                            }
                                            else if (step3 == "Greater Than")
                                            {
                                                passed = number > compareNumber;
                                            }
                                            else if (step3 == "Greater Than or Equals")
                                            {
                                                passed = number >= compareNumber;
                                            }
                                            else if (step3 == "Less Than")
                                            {
                                                passed = number < compareNumber;
                                            }
                                            else if (step3 == "Less Than or Equals")
                                            {
                                                passed = number <= compareNumber;
                                            }
                                            break;
                                        }
                                }
                                break;
                            }
                        case Condition.ConditionType.ItemStateIs:
                            {
                                // The usual two-step name lookup is used, and a missing item
                                // fails.
                                GameObject gameObject = loadedGame.GetObjectByName(step2);
                                if (gameObject == null)
                                {
                                    gameObject = loadedGame.GetObjectByNameOld(step2);
                                }
                                if (gameObject == null)
                                {
                                    passed = false;
                                }
                                else if (step3 == "Open")
                                {
                                    passed = gameObject.bOpen;
                                }
                                else if (step3 == "Closed")
                                {
                                    passed = !gameObject.bOpen;
                                }
                                else if (step3 == "Locked")
                                {
                                    passed = gameObject.bLocked;
                                }
                                else if (step3 == "Unlocked")
                                {
                                    passed = !gameObject.bLocked;
                                }
                                else if (step3 == "Worn")
                                {
                                    passed = gameObject.bWorn;
                                }
                                else if (step3 == "Removed")
                                {
                                    passed = !gameObject.bWorn;
                                }
                                else if (step3 == "Read")
                                {
                                    passed = gameObject.bRead;
                                }
                                else if (step3 == "Unread")
                                {
                                    passed = !gameObject.bRead;
                                }
                                else if (step3 == "Visible")
                                {
                                    passed = gameObject.bVisible;
                                }
                                else if (step3 == "Invisible")
                                {
                                    passed = !gameObject.bVisible;
                                }
                                break;
                            }
                        case Condition.ConditionType.CommandIs:
                            {
                                // For a typed player command, step 4 holds the text to match,
                                // compared without regard to case.
                                if (inputType == Action.ActionInputType.PlayerCommand)
                                {
                                    if (string.Compare(step4, commandText.ToString(), true) == 0)
                                    {
                                        passed = true;
                                    }
                                    else
                                    {
                                        passed = false;
                                    }
                                    break;
                                }
                                // For other input types, step 2 is first compared directly with
                                // commandText, ignoring case. A match passes at once.
                                if (string.Compare(step2, commandText, true) == 0)
                                {
                                    passed = true;
                                    break;
                                }
                                // Both lookups are made up front, but the object test comes first.
                                // An object found under commandText decides the result by
                                // comparing step 2 with its UniqueIdentifier, even if step 2 also
                                // names a character.
                                GameObject gameObject = loadedGame.GetObjectByNameOld(commandText);
                                Character character = loadedGame.GetCharacterByName(step2);
                                if (gameObject != null)
                                {
                                    if (string.Compare(step2, gameObject.UniqueIdentifier.ToString(), true) == 0)
                                    {
                                        passed = true;
                                    }
                                    else
                                    {
                                        passed = false;
                                    }
                                    break;
                                }
                                if (character != null)
                                {
                                    // With a character named by step 2, the check passes only when
                                    // commandText equals that character's ToString text, ignoring
                                    // case.
                                    if (string.Compare(commandText, character.ToString(), true) == 0)
                                    {
                                        passed = true;
                                    }
                                    else
                                    {
                                        passed = false;
                                    }
                                    break;
                                }
                                // As a last resort, commandText is looked up with GetObjectByName,
                                // and step 2 is compared with that object's name, ignoring case.
                                gameObject = loadedGame.GetObjectByName(commandText);
                                if ((gameObject != null) && (string.Compare(step2, gameObject.name, true) == 0))
                                {
                                    passed = true;
                                }
                                else
                                {
                                    passed = false;
                                }
                                break;
                            }
                    }
                }
                catch (Exception)
                {
                    // After the message, the loop moves on to the next check. passed keeps
                    // whatever value it held before the exception.
                    MessageBox.Show("Rags can not process the condition check correctly.  If you are the game author, please correct the error in this conditon:" + condition.conditionname + " check:" + check.CondType.ToString() + " - " + check.ConditionStep2 + " - " + check.ConditionStep3 + " - " + check.ConditionStep4);
                }
            }
            // The debug window, when open, records the condition's name with its final result.
            if (debugDataForm != null)
            {
                string result = " Passed";
                if (!passed)
                {
                    result = " Failed";
                }
                debugDataForm.AddExecutionData("CONDITION: " + condition.conditionname + result, false);
            }
            return passed;
        }

        private bool IsInGroup(string itemName, string groupName, frmMain.GroupKind kind)
        {
            // The table pair defaults to the Media tables.
            string table = "Media";
            string groupTable = "MediaGroups";
            // GroupKind.Item selects the Items and ItemGroups tables. Any other kind selects the Media
            // tables.
            if (kind == frmMain.GroupKind.Item)
            {
                table = "Items";
                groupTable = "ItemGroups";
            }
            SqlCeConnection dBConnection = Game.GetDBConnection();
            // Only a table name from the two fixed pairs is placed in the SQL text, and the item
            // name goes in as a parameter. Only the first matching row's GroupName is read.
            SqlCeCommand cmd = new SqlCeCommand("select GroupName from " + table + " where\r\n                Name=@name", dBConnection);
            cmd.Parameters.AddWithValue("@name", itemName);
            SqlCeDataReader reader = cmd.ExecuteReader();
            string itemGroup = string.Empty;
            if (reader.Read())
            {
                itemGroup = reader["GroupName"].ToString();
            }
            reader.Close();
            reader.Dispose();
            cmd.Dispose();
            // Example: item Key has GroupName "Tools", and group "Tools" has parent "Gear". Asking
            // for "Gear" fails this test, then finds child "Tools", and the recursive call
            // matches.
            if (itemGroup == groupName)
            {
                return true;
            }
            // The child groups of groupName are searched next, depth-first. The recursion ends
            // only at groups with no children, so the parent links must form a tree.
            cmd = new SqlCeCommand("Select Name from " + groupTable + " where\r\n                        parent=@parent", dBConnection);
            cmd.Parameters.AddWithValue("@parent", groupName);
            reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                bool found;
                // The first subgroup that contains the item ends the search. This reader is closed
                // here because the normal cleanup below is skipped by the return.
                if (found = this.IsInGroup(itemName, reader["Name"].ToString(), kind))
                {
                    reader.Close();
                    reader.Dispose();
                    cmd.Dispose();
                    return found;
                }
            }
            reader.Close();
            reader.Dispose();
            cmd.Dispose();
            return false;
        }

        private void FillGroupMembers(ref List<string> names, string groupName, frmMain.GroupKind kind)
        {
            // Member names are appended to the caller's list, which is never cleared. Direct
            // members come first, then the members of each subgroup, depth-first.
            string table = "Media";
            string groupTable = "MediaGroups";
            if (kind == frmMain.GroupKind.Item)
            {
                table = "Items";
                groupTable = "ItemGroups";
            }
            SqlCeConnection dBConnection = Game.GetDBConnection();
            // The same fixed table choice as IsInGroup is used, and every row whose GroupName
            // equals groupName is added in reader order.
            SqlCeCommand cmd = new SqlCeCommand("select Name from " + table + " where\r\n                GroupName=@name", dBConnection);
            cmd.Parameters.AddWithValue("@name", groupName);
            SqlCeDataReader reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                names.Add(reader["Name"].ToString());
            }
            reader.Close();
            reader.Dispose();
            cmd.Dispose();
            // Each child group is filled recursively while this reader is still open. As in
            // IsInGroup, a group that is its own ancestor would make the recursion endless.
            cmd = new SqlCeCommand("Select Name from " + groupTable + " where\r\n                        parent=@parent", dBConnection);
            cmd.Parameters.AddWithValue("@parent", groupName);
            reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                this.FillGroupMembers(ref names, reader["Name"].ToString(), kind);
            }
            reader.Close();
            reader.Dispose();
            cmd.Dispose();
        }
    }
}
