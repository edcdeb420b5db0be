/*
 * Handles game commands the player issues through the window: moving down, and running actions
 * picked from the context menus for objects, characters, inventory, the player and the room. Each
 * command bumps the turn count, echoes a bold line to the main text box, runs the game's scripts
 * or action, and then refreshes the view. The shared bCancelMove and bSkipTurnTimers flags let
 * scripts cancel a move or skip one round of timers. Helpers parse list captions for a base name
 * and array indices, find an action from an owner type and name, and copy JScript arrays from
 * script results into text replacements or game variable arrays.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Drawing;
using System.Threading;
using Microsoft.JScript;
using System.Media;
using RagsLib;
using RagsLib.Objects;
using Action = RagsLib.Action;
using Timer = RagsLib.Timer;

namespace Rags
{
    public partial class frmMain
    {
        #region Event Handlers

        /// <summary>
        /// Handles the Click event of the pbD control.
        /// </summary>
        private void pbD_Click(System.Object sender, System.EventArgs e)
        {
            // The turn is counted before the leave scripts run, so a move they cancel still uses
            // up a turn.
            this.IncrementTurnCount();

            // The leave scripts below can set bCancelMove to stop the move, so it is cleared before
            // they run.
            this.bCancelMove = false;
            this.moveDirection = Exit.Directions.Down;
            TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, "Down\r\n", Color.Black, FontStyle.Bold);
            // bLeaveFirstTime is true once the room has been left before, so only the regular
            // leave event runs. On the first exit the flag is set and both the first-time and
            // regular leave events run, in that order.
            if (loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime)
            {
                this.RunRoomEventActions("<<On Player Leave>>");
                if (this.bCancelMove)
                {
                    this.moveDirection = Exit.Directions.Unknown;
                    return;
                }
            }
            else
            {
                // The flag is set before the scripts run, so a script that cancels this move does
                // not make the next exit count as the first one again.
                loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime = true;
                this.RunRoomEventActions("<<On Player Leave First Time>>");
                this.RunRoomEventActions("<<On Player Leave>>");
                if (this.bCancelMove)
                {
                    this.moveDirection = Exit.Directions.Unknown;
                    return;
                }
            }
            if (loadedGame != null)
            {
                // After the move the room view is redrawn and moveDirection goes back to Unknown,
                // so Down applies only while this move is in progress.
                loadedGame.MovePlayer(Exit.Directions.Down);
                this.RefreshRoom(true, true);
                this.moveDirection = Exit.Directions.Unknown;
            }
        }
        
        /// <summary>
        /// Handles the shared dynamic context menu, where menuTarget records which list or area
        /// opened it. The menu item's Tag holds the Action to run.
        /// </summary>
        private void ObjectActionMenuItem_Click(object sender, System.EventArgs e)
        {
            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            GameObject gameObject = null;
            string text = string.Empty;
            // Inventory and room object captions have their bracketed suffix removed before they
            // are echoed, but character captions are echoed as shown. Player and Room leave
            // gameObject null, so the action runs with no target object.
            switch (this.menuTarget)
            {
                case MenuTarget.Inventory:
                {
                    gameObject = (this.lbInventory.SelectedItem as GameObject);
                    text = this.StripCaptionSuffix(this.lbInventory.SelectedItem.ToString()) + " - " + toolStripMenuItem.Text + "\r\n";
                    break;
                }
                case MenuTarget.Character:
                {
                    gameObject = (this.lbCharacters.SelectedItem as GameObject);
                    text = this.lbCharacters.SelectedItem.ToString() + " - " + toolStripMenuItem.Text + "\r\n";
                    break;
                }
                case MenuTarget.RoomObject:
                {
                    gameObject = (this.lbRoomObjects.SelectedItem as GameObject);
                    text = this.StripCaptionSuffix(this.lbRoomObjects.SelectedItem.ToString()) + " - " + toolStripMenuItem.Text + "\r\n";
                    break;
                }
                case MenuTarget.Player:
                {
                    text = "Player - " + toolStripMenuItem.Text + "\r\n";
                    break;
                }
                case MenuTarget.Room:
                {
                    text = "Room: " + loadedGame.ThePlayer.CurrentRoom.GetName() + " - " + toolStripMenuItem.Text + "\r\n";
                    break;
                }
            }
            // A menu item with no Action in its Tag only closes the menu. It does not use a turn
            // or echo any text.
            Action action = toolStripMenuItem.Tag as Action;
            if (action == null)
            {
                this.cmDynamic.Hide();
            }
            else
            {
                // The order is count the turn, echo the command, then run the action, so the echo
                // appears before any text the action writes.
                this.IncrementTurnCount();
                TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, text, Color.Black, FontStyle.Bold);
                // When RunAction returns false the refresh steps and menu hide are skipped.
                if (!this.RunAction(ref action, gameObject))
                {
                    return;
                }
                // When bSkipTurnTimers is set, this run skips RunTimers and RefreshStatusBar once and the flag is
                // cleared so the next action refreshes normally.
                if (frmMain.bSkipTurnTimers)
                {
                    frmMain.bSkipTurnTimers = false;
                }
                else
                {
                    this.RunTimers();
                    this.RefreshStatusBar();
                }
                this.UpdateActionIcons();
                this.RefreshInventory();
                this.RefreshRoomObjects();
                this.RefreshCharacterListSilently();
                this.cmDynamic.Hide();
            }
        }

        /// <summary>
        /// Runs a player action picked from the player's menu. It works like the object handler,
        /// except that the action gets no target object and no menu is hidden afterwards.
        /// </summary>
        private void PlayerActionMenuItem_Click(object sender, System.EventArgs e)
        {
            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            Action action = toolStripMenuItem.Tag as Action;
            if (action == null)
            {
                return;
            }
            this.IncrementTurnCount();
            TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, "Player - " + toolStripMenuItem.Text + "\r\n", Color.Black, FontStyle.Bold);
            if (!this.RunAction(ref action, null))
            {
                return;
            }
            if (frmMain.bSkipTurnTimers)
            {
                frmMain.bSkipTurnTimers = false;
            }
            else
            {
                this.RunTimers();
                this.RefreshStatusBar();
            }
            this.UpdateActionIcons();
            this.RefreshInventory();
            this.RefreshRoomObjects();
            this.RefreshCharacterListSilently();
        }

        /// <summary>
        /// Runs an action on the selected inventory item. It returns without using a turn when
        /// nothing is selected, when the selection is not a GameObject, or when the menu item
        /// carries no Action.
        /// </summary>
        private void InventoryActionMenuItem_Click(object sender, System.EventArgs e)
        {
            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            if (this.lbInventory.SelectedItem == null)
            {
                return;
            }
            GameObject gameObject = this.lbInventory.SelectedItem as GameObject;
            if (gameObject == null)
            {
                return;
            }
            Action action = toolStripMenuItem.Tag as Action;
            if (action == null)
            {
                return;
            }
            this.IncrementTurnCount();
            TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, this.StripCaptionSuffix(this.lbInventory.SelectedItem.ToString()) + " - " + toolStripMenuItem.Text + "\r\n", Color.Black, FontStyle.Bold);
            if (!this.RunAction(ref action, gameObject))
            {
                return;
            }
            if (frmMain.bSkipTurnTimers)
            {
                frmMain.bSkipTurnTimers = false;
            }
            else
            {
                this.RunTimers();
                this.RefreshStatusBar();
            }
            this.UpdateActionIcons();
            this.RefreshInventory();
            this.RefreshRoomObjects();
            this.RefreshCharacterListSilently();
        }
        #endregion

        /// <summary>
        /// Returns the text before the first "(", trimmed. For example "Lamp (lit)" gives "Lamp". A
        /// caption with no "(" is returned whole, trimmed.
        /// </summary>
        private string StripCaptionSuffix(string caption)
        {
            string result = caption;
            int start = caption.IndexOf("(");
            if (start > -1)
            {
                result = caption.Substring(0, start);
            }
            return result.Trim();
        }

        /// <summary>
        /// Reads the whole number inside the first pair of brackets. For example "Scores(3)" gives
        /// 3. A missing bracket, an empty bracket or text that is not a number gives -1.
        /// </summary>
        private int GetArrayVarIndexFromName(string caption)
        {
            int result = -1;
            int start = caption.IndexOf("(");
            if (start > -1)
            {
                int end = caption.IndexOf(")", start);
                if (end > -1)
                {
                    // The length end - (start + 1) leaves out both bracket characters.
                    string value = caption.Substring(start + 1, end - (start + 1));
                    try
                    {
                        result = System.Convert.ToInt32(value);
                    }
                    catch
                    {
                        result = -1;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the number in the second bracket pair, as in "Grid(2)(5)", which gives 5. A
        /// caption with only one bracket pair gives -1.
        /// </summary>
        private int GetArrayVarInnerIndexFromName(string caption)
        {
            int result = -1;
            int start = caption.IndexOf("(");
            if (start > -1)
            {
                // The search starts just past the first "(", so it finds the next opening bracket,
                // not the same one again.
                start = caption.IndexOf("(", start + 1);
                if (start > -1)
                {
                    int end = caption.IndexOf(")", start);
                    if (end > -1)
                    {
                        string value = caption.Substring(start + 1, end - (start + 1));
                        try
                        {
                            result = System.Convert.ToInt32(value);
                        }
                        catch
                        {
                            result = -1;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds an action by owner kind ("Chr", "Obj", "Player", "Room" or "Timer"), owner name
        /// and action name. The match on the kind is case-sensitive. An unknown kind, or an owner
        /// that cannot be found, returns null.
        /// </summary>
        private Action GetActionByFullName(string ownerType, string ownerName, string actionName)
        {
            Action action = null;
            if (ownerType.Equals("Chr"))
            {
                Character character = loadedGame.GetCharacterByName(ownerName);
                if (character != null)
                {
                    action = character.GetActionByName(actionName);
                }
            }
            else if (ownerType.Equals("Obj"))
            {
                GameObject gameObject = loadedGame.GetObjectByName(ownerName);
                // When the object is not found by name, GetObjectByNameOld is tried as a second
                // lookup.
                if (gameObject == null)
                {
                    gameObject = loadedGame.GetObjectByNameOld(ownerName);
                }
                if (gameObject != null)
                {
                    action = gameObject.GetActionByName(actionName);
                }
            }
            else if (ownerType.Equals("Player"))
            {
                action = loadedGame.ThePlayer.GetActionByName(actionName);
            }
            else if (ownerType.Equals("Room"))
            {
                Room room = null;
                // ownerName is first read as a room Guid. If the Guid cannot be parsed, or the ID
                // lookup throws, the room is looked up by name.
                try
                {
                    room = loadedGame.GetRoomByID(new Guid(ownerName));
                }
                catch
                {
                    room = loadedGame.GetRoomByName(ref ownerName);
                }
                if (room != null)
                {
                    action = room.GetActionByName(actionName);
                }
            }
            else if (ownerType.Equals("Timer"))
            {
                Timer timerByName = loadedGame.GetTimerByName(ownerName);
                if (timerByName != null)
                {
                    action = timerByName.GetActionByName(actionName);
                }
            }
            return action;
        }

        /// <summary>
        /// Expects a JScript array of two-element arrays, where each pair is a key and its
        /// replacement text. Elements that are not arrays are skipped.
        /// </summary>
        private void ProcessEvaluationResult(ref object replacements)
        {
            ArrayObject arrayObject = replacements as ArrayObject;
            if (arrayObject != null)
            {
                for (int i = 0; i < System.Convert.ToInt32(arrayObject.length); i++)
                {
                    ArrayObject pair = arrayObject[i] as ArrayObject;
                    if (pair != null)
                    {
                        // The key is wrapped in square brackets, so the pair ["score", "10"] is
                        // sent as key "[score]" with replacement "10".
                        string key = "[" + pair[0].ToString() + "]";
                        string replacement = pair[1].ToString();
                        // An empty replacement is changed to one space before it is passed to
                        // PerformTextReplacements.
                        if (replacement == string.Empty)
                        {
                            replacement = " ";
                        }
                        loadedGame.PerformTextReplacements(key, null, replacement);
                    }
                }
            }
            // The portrait and exit buttons are refreshed even when replacements is not an array,
            // because the script run may have changed them.
            this.SetPlayerPicture(loadedGame.ThePlayer.PlayerPortrait, false);
            this.RefreshExitButtons();
        }
        
        /// <summary>
        /// Handles the creation of 1D, 2D arrays etc.
        /// </summary>
        private void SetArrayFromResult(GameVariable variable, ref object values)
        {
            // VarArray is cleared first, so the result replaces the old contents instead of adding
            // to them. If any element throws, the empty catch stops filling without an error and
            // keeps the entries added so far.
            try
            {
                variable.VarArray.Clear();
                ArrayObject arrayObject = values as ArrayObject;
                if (arrayObject != null)
                {
                    for (int i = 0; i < System.Convert.ToInt32(arrayObject.length); i++)
                    {
                        ArrayObject row = arrayObject[i] as ArrayObject;
                        // A plain value is converted according to the variable's vartype. An inner
                        // array becomes a row list of strings.
                        if (row == null)
                        {
                            object value;
                            switch (variable.vartype)
                            {
                                case GameVariable.VarType.DOUBLE_ARRAY:
                                    try
                                    {
                                        value = System.Convert.ToDouble(arrayObject[i].ToString());
                                    }
                                    catch
                                    {
                                        // A double that cannot be parsed is stored as the integer
                                        // -1, boxed as an int rather than a double.
                                        value = -1;
                                    }
                                    break;
                                case GameVariable.VarType.STRING_ARRAY:
                                    value = arrayObject[i].ToString();
                                    break;
                                case GameVariable.VarType.DATETIME_ARRAY:
                                    try
                                    {
                                        value = System.Convert.ToDateTime(arrayObject[i].ToString());
                                    }
                                    catch
                                    {
                                        value = DateTime.MinValue;
                                    }
                                    break;
                                // Any other vartype adds a null, which still holds the element's
                                // place in VarArray.
                                default:
                                    value = null;
                                    break;
                            }
                            variable.VarArray.Add(value);
                        }
                        else
                        {
                            // A row list is added for every inner array, an empty one too, so
                            // the index i keeps lining up with VarArray.
                            variable.VarArray.Add(new ArrayList());
                            // Every item in an inner row is stored as its ToString text, whatever
                            // the variable's vartype. For example [[1, 2], [3]] gives two rows:
                            // "1", "2" and "3".
                            for (int j = 0; j < System.Convert.ToInt32(row.length); j++)
                            {
                                object value = row[j];
                                ((ArrayList)variable.VarArray[i]).Add(value.ToString());
                            }
                        }
                    }
                }
            }
            catch {}
        }
    }
}
