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
            this.IncrementTurnCount();

            // The leave scripts below can set bool_6 to stop the move, so it is cleared before
            // they run.
            this.bool_6 = false;
            this.directions_0 = Exit.Directions.Down;
            TextHandlers.AddTextToRTF(ref this.rtMain, ref Rags.frmMain.game_0, "Down\r\n", Color.Black, FontStyle.Bold);
            // The first time the player leaves a room, the flag is set and the first-time leave
            // script runs before the general leave script.
            if (game_0.ThePlayer.CurrentRoom.bLeaveFirstTime)
            {
                this.RunRoomEventActions("<<On Player Leave>>");
                if (this.bool_6)
                {
                    // The direction is reset when the move is cancelled so a later step does not
                    // see a stale direction.
                    this.directions_0 = Exit.Directions.Unknown;
                    return;
                }
            }
            else
            {
                game_0.ThePlayer.CurrentRoom.bLeaveFirstTime = true;
                this.RunRoomEventActions("<<On Player Leave First Time>>");
                this.RunRoomEventActions("<<On Player Leave>>");
                if (this.bool_6)
                {
                    this.directions_0 = Exit.Directions.Unknown;
                    return;
                }
            }
            if (game_0 != null)
            {
                game_0.MovePlayer(Exit.Directions.Down);
                this.RefreshRoom(true, true);
                this.directions_0 = Exit.Directions.Unknown;
            }
        }
        
        private void method_19(object sender, System.EventArgs e)
        {
            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            GameObject gameObject = null;
            string text = string.Empty;
            switch (this.enum1_0)
            {
                case Rags.frmMain.Enum1.const_4:
                {
                    gameObject = (this.lbInventory.SelectedItem as GameObject);
                    // Inventory and room-object captions may carry a bracketed suffix, which is
                    // stripped for the echo; character captions are echoed whole.
                    text = this.method_20(this.lbInventory.SelectedItem.ToString()) + " - " + toolStripMenuItem.Text + "\r\n";
                    break;
                }
                case Rags.frmMain.Enum1.const_3:
                {
                    gameObject = (this.lbCharacters.SelectedItem as GameObject);
                    text = this.lbCharacters.SelectedItem.ToString() + " - " + toolStripMenuItem.Text + "\r\n";
                    break;
                }
                case Rags.frmMain.Enum1.const_2:
                {
                    gameObject = (this.lbRoomObjects.SelectedItem as GameObject);
                    text = this.method_20(this.lbRoomObjects.SelectedItem.ToString()) + " - " + toolStripMenuItem.Text + "\r\n";
                    break;
                }
                case Rags.frmMain.Enum1.const_1:
                {
                    text = "Player - " + toolStripMenuItem.Text + "\r\n";
                    break;
                }
                case Rags.frmMain.Enum1.const_0:
                {
                    text = "Room: " + game_0.ThePlayer.CurrentRoom.GetName() + " - " + toolStripMenuItem.Text + "\r\n";
                    break;
                }
            }
            Action action = toolStripMenuItem.Tag as Action;
            // A menu item with no action tagged only closes the menu.
            if (action == null)
            {
                this.cmDynamic.Hide();
            }
            else
            {
                this.IncrementTurnCount();
                TextHandlers.AddTextToRTF(ref this.rtMain, ref Rags.frmMain.game_0, text, Color.Black, FontStyle.Bold);
                // When method_36 returns false the refresh steps and menu hide are skipped.
                if (!this.method_36(ref action, gameObject))
                {
                    return;
                }
                // When bool_4 is set, this run skips RunTimers and RefreshStatusBar once and the flag is
                // cleared so the next action refreshes normally.
                if (Rags.frmMain.bool_4)
                {
                    Rags.frmMain.bool_4 = false;
                }
                else
                {
                    this.RunTimers();
                    this.RefreshStatusBar();
                }
                this.UpdateActionIcons();
                this.RefreshInventory();
                this.RefreshRoomObjects();
                this.method_30();
                this.cmDynamic.Hide();
            }
        }

        private void method_21(object sender, System.EventArgs e)
        {
            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            Action action = toolStripMenuItem.Tag as Action;
            if (action == null)
            {
                return;
            }
            this.IncrementTurnCount();
            TextHandlers.AddTextToRTF(ref this.rtMain, ref Rags.frmMain.game_0, "Player - " + toolStripMenuItem.Text + "\r\n", Color.Black, FontStyle.Bold);
            if (!this.method_36(ref action, null))
            {
                return;
            }
            if (Rags.frmMain.bool_4)
            {
                Rags.frmMain.bool_4 = false;
            }
            else
            {
                this.RunTimers();
                this.RefreshStatusBar();
            }
            this.UpdateActionIcons();
            this.RefreshInventory();
            this.RefreshRoomObjects();
            this.method_30();
        }

        private void method_22(object sender, System.EventArgs e)
        {
            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            // The selected item must be a GameObject; otherwise nothing is echoed or run.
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
            TextHandlers.AddTextToRTF(ref this.rtMain, ref Rags.frmMain.game_0, this.method_20(this.lbInventory.SelectedItem.ToString()) + " - " + toolStripMenuItem.Text + "\r\n", Color.Black, FontStyle.Bold);
            if (!this.method_36(ref action, gameObject))
            {
                return;
            }
            if (Rags.frmMain.bool_4)
            {
                Rags.frmMain.bool_4 = false;
            }
            else
            {
                this.RunTimers();
                this.RefreshStatusBar();
            }
            this.UpdateActionIcons();
            this.RefreshInventory();
            this.RefreshRoomObjects();
            this.method_30();
        }
        #endregion

        /// <summary>
        /// Returns the caption text before the first "(", trimmed, so "Lamp (3)" gives "Lamp"; with
        /// no bracket the whole caption is trimmed.
        /// </summary>
        private string method_20(string caption)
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
        /// Reads the number in the first pair of brackets, so "Lamp (3)" gives 3; a missing bracket
        /// or non-numeric text gives -1.
        /// </summary>
        private int method_23(string caption)
        {
            int result = -1;
            int start = caption.IndexOf("(");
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
            return result;
        }

        private int method_24(string caption)
        {
            int result = -1;
            int start = caption.IndexOf("(");
            if (start > -1)
            {
                // This reads the number in the second pair of brackets, so "Lamp (3) (7)" gives 7;
                // with only one pair it gives -1.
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

        private Action method_25(string ownerType, string ownerName, string actionName)
        {
            Action action = null;
            if (ownerType.Equals("Chr"))
            {
                Character character = game_0.GetCharacterByName(ownerName);
                if (character != null)
                {
                    action = character.GetActionByName(actionName);
                }
            }
            else if (ownerType.Equals("Obj"))
            {
                GameObject gameObject = game_0.GetObjectByName(ownerName);
                if (gameObject == null)
                {
                    // The older name lookup is used only when the current lookup finds nothing.
                    gameObject = game_0.GetObjectByNameOld(ownerName);
                }
                if (gameObject != null)
                {
                    action = gameObject.GetActionByName(actionName);
                }
            }
            else if (ownerType.Equals("Player"))
            {
                action = game_0.ThePlayer.GetActionByName(actionName);
            }
            else if (ownerType.Equals("Room"))
            {
                Room room = null;
                try
                {
                    room = game_0.GetRoomByID(new Guid(ownerName));
                }
                catch
                {
                    room = game_0.GetRoomByName(ref ownerName);
                }
                if (room != null)
                {
                    action = room.GetActionByName(actionName);
                }
            }
            else if (ownerType.Equals("Timer"))
            {
                Timer timerByName = game_0.GetTimerByName(ownerName);
                if (timerByName != null)
                {
                    action = timerByName.GetActionByName(actionName);
                }
            }
            // Returns null for an unknown owner type or when no owner or action matches.
            return action;
        }

        private void method_26(ref object replacements)
        {
            ArrayObject arrayObject = replacements as ArrayObject;
            if (arrayObject != null)
            {
                for (int i = 0; i < System.Convert.ToInt32(arrayObject.length); i++)
                {
                    ArrayObject arrayObject2 = arrayObject[i] as ArrayObject;
                    if (arrayObject2 != null)
                    {
                        // Each pair is [key, value]; the key is wrapped in brackets, so a key of
                        // abc replaces the text "[abc]".
                        string text = "[" + arrayObject2[0].ToString() + "]";
                        string text2 = arrayObject2[1].ToString();
                        // An empty replacement becomes a single space before it is applied.
                        if (text2 == string.Empty)
                        {
                            text2 = " ";
                        }
                        game_0.PerformTextReplacements(text, null, text2);
                    }
                }
            }
            // The portrait and display are refreshed even when no array was passed, so this call
            // always redraws.
            this.method_45(game_0.ThePlayer.PlayerPortrait, false);
            this.RefreshExitButtons();
        }
        
        /// <summary>
        /// Handles the creation of 1D, 2D arrays etc.
        /// </summary>
        private void method_27(GameVariable variable, ref object values)
        {
            try
            {
                // The old contents are cleared first, so the array is fully replaced; a failure
                // partway leaves a partly filled array because the outer catch swallows the
                // exception.
                variable.VarArray.Clear();
                ArrayObject arrayObject = values as ArrayObject;
                if (arrayObject != null)
                {
                    for (int i = 0; i < System.Convert.ToInt32(arrayObject.length); i++)
                    {
                        ArrayObject arrayObject2 = arrayObject[i] as ArrayObject;
                        // A plain element makes a 1D entry converted to the variable's type; an
                        // inner array makes a row, giving a 2D layout.
                        if (arrayObject2 == null)
                        {
                            object value;
                            switch (variable.vartype)
                            {
                                case GameVariable.VarType.vtInt:
                                    try
                                    {
                                        value = System.Convert.ToDouble(arrayObject[i].ToString());
                                    }
                                    catch
                                    {
                                        // A value that does not parse as a number is stored as -1
                                        // rather than stopping the whole load.
                                        value = -1;
                                    }
                                    break;
                                case GameVariable.VarType.vtString:
                                    value = arrayObject[i].ToString();
                                    break;
                                case GameVariable.VarType.vtDateTime:
                                    try
                                    {
                                        value = System.Convert.ToDateTime(arrayObject[i].ToString());
                                    }
                                    catch
                                    {
                                        // A value that does not parse as a date is stored as
                                        // DateTime.MinValue.
                                        value = DateTime.MinValue;
                                    }
                                    break;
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
                            for (int j = 0; j < System.Convert.ToInt32(arrayObject2.length); j++)
                            {
                                // Each inner element is stored as a string whatever the variable's
                                // type, so a 2D row of numbers becomes a row of their text forms.
                                object value = arrayObject2[j];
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
