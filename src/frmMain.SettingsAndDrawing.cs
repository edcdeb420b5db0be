/*
 * Handles the player form's movement, keyboard, settings, drawing, debug-window and context-menu
 * events. Window size, location, splitter positions and window state are saved as name/value
 * Setting elements under Configuration/DisplaySettings in RagsConfig.xml in the user's
 * application-data folder, and read back from there. The font choice, the font override flag and
 * the debug window bounds are kept in the current user's Rags registry key. Two handlers,
 * pbMainPic_Paint and pbMainPic_Click, must lay out the enhanced-input choices the same way, so
 * that a click lands on the entry that was drawn under the cursor. Several picture and list
 * handlers fill the shared cmDynamic menu and set menuTarget before showing it, which tells later
 * menu handling what the actions apply to.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using RagsLib;
using System.Collections.Generic;
using RagsLib.Objects;
using System.IO;
using System.Drawing.Drawing2D;
using System.Xml;
using System.Linq;

namespace Rags
{
	public partial class frmMain : System.Windows.Forms.Form
	{
			/// <summary>
			/// Runs the "Out" move as one turn: echo the command, run the room's leave events, then
			/// move the player and redraw the room unless a leave event cancelled the move.
			/// Keyboard handling calls it with null arguments.
			/// </summary>
			private void pbOut_Click(object sender, System.EventArgs e)
			{
				if (loadedGame != null)
				{
					// The turn is counted before the leave events run, so a move that a leave
					// event cancels still uses up a turn.
					this.IncrementTurnCount();
					// Cleared first so that a cancel left over from an earlier move cannot stop
					// this one; only the leave events below may set it.
					bCancelMove = false;
					// Kept set while the leave events run and reset to None on both exit paths, so
					// it is only meaningful during this move.
					moveDirection = RagsLib.Objects.Exit.Directions.Out;				
					TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, "Out\r\n", System.Drawing.Color.Black, System.Drawing.FontStyle.Bold);
					// The flag is set before the first-time block runs, so that block fires once
					// per room, and always ahead of the general leave block.
					if (loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime == false)
					{
						loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime = true;
                        RunRoomEventActions("<<On Player Leave First Time>>");
					}
                    RunRoomEventActions("<<On Player Leave>>");

					// A leave block can set bCancelMove, for example by opening a choice panel. The
					// move is then abandoned and the player stays in the room.
					if (bCancelMove == true)
					{
						moveDirection = RagsLib.Objects.Exit.Directions.None;
						return;
					}	
					// Only reached when no leave event cancelled the move. RefreshRoom then
					// redraws for the player's new room.
					loadedGame.MovePlayer(RagsLib.Objects.Exit.Directions.Out);
					this.RefreshRoom(true, true);
					moveDirection = RagsLib.Objects.Exit.Directions.None;
				}
			}

		/// <summary>
		/// Maps the navigation keys to the direction buttons in the layout of a numeric keypad
		/// (Home is NW, PageUp is NE, End is SW, PageDown is SE, Insert is In, Delete is Out, + is
		/// Down, - is Up). A hidden direction button means that move is not offered, so its key
		/// does nothing.
		/// </summary>
		private void frmMain_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			//No controls that aren't visible.  Ignore keypress.
			switch(e.KeyData)
			{
				case Keys.Home:
					if (pbNW.Visible == false)
					return;
					this.pbNW_Click(null,null);
					break;
				case Keys.Up:
					if (pbN.Visible == false)
						return;
					this.pbN_Click(null,null);
					break;
				case Keys.Prior:
					if (pbNE.Visible == false)
						return;
					this.pbNE_Click(null,null);
					break;
				case Keys.Left:
					if (pbW.Visible == false)
						return;
					this.pbW_Click(null,null);
					break;
				case Keys.Right:
					if (pbE.Visible == false)
						return;
					this.pbE_Click(null,null);
					break;
				case Keys.End:
					if (pbSW.Visible == false)
						return;
					this.pbSW_Click(null,null);
					break;
				case Keys.Down:
					if (pbS.Visible == false)
						return;
					this.pbS_Click(null,null);
					break;
				case Keys.Next:
					if (pbSE.Visible == false)
						return;
					this.pbSE_Click(null,null);
					break;
				case Keys.Insert:
					if (pbIn.Visible == false)
						return;
					this.pbIn_Click(null,null);
					break;
				// Return is not tied to any button's visibility and always goes to the pause
				// handler.
				case Keys.Return:
					this.btnPause_Click(null,null);
					break;
				case Keys.Add:
					if (pbD.Visible == false)
						return;
					this.pbD_Click(null,null);
					break;
				case Keys.Subtract:
					if (pbU.Visible == false)
						return;
					this.pbU_Click(null,null);
					break;
				case Keys.Delete:
					if (pbOut.Visible == false)
						return;
					this.pbOut_Click(null,null);
					break;
                // F8 always opens the debug window; F9 switches it between shown and hidden
                // through debugWindows.
                case Keys.F8:
                    this.debugMain();
                    break;
                case Keys.F9:
                    this.debugWindows();
                    break;
			}
		}

		/// <summary>
		/// Blanks the stored layout values in the registry, puts WindowState back to Normal and
		/// deletes RagsConfig.xml, so the next start uses default positions.
		/// </summary>
		private void menuItemResetPositions_Click(object sender, System.EventArgs e)
		{
			/// <summary>
			/// Reset control sizes
			/// </summary>
			try
			{
				// The values are overwritten with empty strings, not deleted.
				Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Rags", "PlayerWidth","");
				Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Rags", "PlayerHeight","");
				Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Rags", "PlayerSplitcontainer2","");
				Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Rags", "PlayerSplitcontainer1","");
				Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Rags", "PlayerSplitcontainer3","");	
				Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Rags", "PlayerSplitcontainer4","");
                Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Rags", "PlayerSplitcontainer5", "");
				Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Rags", "PlayerSCStatusBar","");	
				Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Rags", "DebugFrmTop","");
				Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Rags", "DebugFrmLeft","");	
				Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Rags", "DebugFrmWidth","");
				Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Rags", "DebugFrmHeight","");
				Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Rags", "WindowState",FormWindowState.Normal.ToString());
				// If any call in this block throws, the remaining steps, the positionsreset flag
				// and the message are all skipped without notice, because the catch is empty.
				File.Delete(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Rags"), "RagsConfig.xml"));
			
                // Stops SavePlayerConfiguration from writing the file again later in this session,
                // which would undo the reset.
                this.positionsreset = true;
				System.Windows.Forms.MessageBox.Show("Window positions have been reset.  You will need to restart Rags for the changes to take effect.");
			}
			catch{}
		}

        /// <summary>
        /// Save all the player's positions to config.xml
        /// </summary>
        private void SavePlayerConfiguration()
        {
            // Does nothing once the user has reset positions in this session. Any exception while
            // writing is swallowed.
            if (this.positionsreset == false)
            {
                try
                {
                    List<string> fileList = new List<string>();
                    // The folder and a file holding only an empty Configuration root are created
                    // when missing, so Load below always has a document to parse.
                    string appDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Rags");
                    if (!Directory.Exists(appDataDir)) Directory.CreateDirectory(appDataDir);
                    string xmlConfigPath = Path.Combine(appDataDir, "RagsConfig.xml");
                    if (!File.Exists(xmlConfigPath)) File.WriteAllText(xmlConfigPath, "<Configuration> </Configuration>");
                    XmlDocument configDoc = new XmlDocument();
                    configDoc.Load(xmlConfigPath);
                    XmlNodeList nodelist = null;
                    XmlElement elementNode = null;
                    // Only the first existing DisplaySettings element, if any, is replaced below;
                    // a new one is built from scratch each time.
                    nodelist = configDoc.SelectNodes(@"Configuration/DisplaySettings");
                    elementNode = configDoc.CreateElement("DisplaySettings");

                    // Size, location and splitter positions are only written while the window is
                    // Normal. A maximized or minimized save writes WindowState alone, and because
                    // the whole element is replaced, the sizes saved earlier are dropped.
                    if (this.WindowState == FormWindowState.Normal)
                    {
                        XmlElement nodeNode = configDoc.CreateElement("Setting");
                        nodeNode.SetAttribute("Name", "Size");
                        nodeNode.SetAttribute("Value", this.Size.ToString());
                        elementNode.AppendChild(nodeNode);

                        nodeNode = configDoc.CreateElement("Setting");
                        nodeNode.SetAttribute("Name", "Location");
                        nodeNode.SetAttribute("Value", this.Location.ToString());
                        elementNode.AppendChild(nodeNode);

                        nodeNode = configDoc.CreateElement("Setting");
                        nodeNode.SetAttribute("Name", "PlayerSplitcontainer2");
                        nodeNode.SetAttribute("Value", this.splitContainer2.SplitterDistance.ToString());
                        elementNode.AppendChild(nodeNode);

                        nodeNode = configDoc.CreateElement("Setting");
                        nodeNode.SetAttribute("Name", "PlayerSplitcontainer1");
                        nodeNode.SetAttribute("Value", this.splitContainer1.SplitterDistance.ToString());
                        elementNode.AppendChild(nodeNode);

                        nodeNode = configDoc.CreateElement("Setting");
                        nodeNode.SetAttribute("Name", "PlayerSplitcontainer3");
                        nodeNode.SetAttribute("Value", this.splitContainer3.SplitterDistance.ToString());
                        elementNode.AppendChild(nodeNode);

                        nodeNode = configDoc.CreateElement("Setting");
                        nodeNode.SetAttribute("Name", "PlayerSplitcontainer4");
                        nodeNode.SetAttribute("Value", this.splitContainer4.SplitterDistance.ToString());
                        elementNode.AppendChild(nodeNode);

                        nodeNode = configDoc.CreateElement("Setting");
                        nodeNode.SetAttribute("Name", "PlayerSplitcontainer5");
                        nodeNode.SetAttribute("Value", this.splitContainer5.SplitterDistance.ToString());
                        elementNode.AppendChild(nodeNode);

                        nodeNode = configDoc.CreateElement("Setting");
                        nodeNode.SetAttribute("Name", "PlayerSCStatusBar");
                        nodeNode.SetAttribute("Value", this.scStatusBar.SplitterDistance.ToString());
                        elementNode.AppendChild(nodeNode);
                    }

                    // WindowState is appended last, so it comes after the sizes in the file and
                    // LoadPlayerConfiguration applies it after them.
                    XmlElement stateNode = configDoc.CreateElement("Setting");
                    stateNode.SetAttribute("Name", "WindowState");
                    stateNode.SetAttribute("Value", this.WindowState.ToString());
                    elementNode.AppendChild(stateNode);

                    // An empty XmlNodeList returns null from its indexer instead of throwing,
                    // which is how the missing case is detected.
                    if (nodelist[0] != null)
                    {
                        XmlNode nodefound = nodelist[0];
                        nodefound.ParentNode.ReplaceChild(elementNode, nodefound);
                    }
                    else
                    {
                        // With no Configuration root, nothing is appended and the file is saved
                        // without display settings.
                        nodelist = configDoc.SelectNodes(@"Configuration");
                        if(nodelist[0] != null) {
                            nodelist[0].AppendChild(elementNode);
                        }
                    }
                    configDoc.Save(xmlConfigPath);
                }
                catch { }
            }
        }

        /// <summary>
        /// Load player configuration from config.xml
        /// </summary>
        private void LoadPlayerConfiguration()
        {
            // Reads the debug window bounds from the registry and then applies each Setting found
            // in the first DisplaySettings element in file order. An empty or new file leaves the
            // form as it is.
            try
            {
                // The debug window's bounds, which frmMain_Shown restores.
                this.strDebugFrmTop = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Rags", "DebugFrmTop", string.Empty) ?? string.Empty;
                // A missing registry key or value becomes an empty string, so later readers of
                // these fields never see null.
                this.strDebugFrmLeft = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Rags", "DebugFrmLeft", string.Empty) ?? string.Empty;
                this.strDebugFrmWidth = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Rags", "DebugFrmWidth", string.Empty) ?? string.Empty;
                this.strDebugFrmHeight = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Rags", "DebugFrmHeight", string.Empty) ?? string.Empty;
                // Manual start position is needed so that the Location read below is used instead
                // of a default placement.
                this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                List<string> fileList = new List<string>();
                string appDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Rags");
                if (!Directory.Exists(appDataDir)) Directory.CreateDirectory(appDataDir);
                string xmlConfigPath = Path.Combine(appDataDir, "RagsConfig.xml");
                // Uses the same path and empty-file step as SavePlayerConfiguration, so a first
                // run starts from a valid, empty configuration.
                if (!File.Exists(xmlConfigPath)) File.WriteAllText(xmlConfigPath, "<Configuration> </Configuration>");
                XmlDocument configDoc = new XmlDocument();
                configDoc.Load(xmlConfigPath);
                XmlNodeList nodelist = null;
                nodelist = configDoc.SelectNodes(@"Configuration/DisplaySettings");
                XmlElement settingNode = configDoc.CreateElement("DisplaySettings");
                // Unknown names are skipped. Any parse error aborts the rest of the loading silently.
                if (nodelist.Count > 0)
                {
                    // A child with no Name attribute, or a value that does not parse, throws; the
                    // catch then skips every later setting.
                    foreach (XmlNode setting in nodelist[0].ChildNodes)
                    {
                        string name = setting.Attributes["Name"].Value.ToString();
                        switch (name)
                        {
                            case "Location":
                                // Parses the text of Point.ToString: "{X=120,Y=45}" splits into
                                // "{X=120" and "Y=45}"; Substring(3) gives "120", and Substring(2,
                                // 5 - 3) of "Y=45}" gives "45".
                                string[] location = setting.Attributes["Value"].Value.Split(new String[] { "," }, StringSplitOptions.None);
                                if (location.Length == 2)
                                {
                                    int newX = Convert.ToInt32(location[0].Substring(3));
                                    int newY = Convert.ToInt32(location[1].Substring(2, location[1].Length - 3));
                                    this.Location = new System.Drawing.Point(newX, newY);
                                }
                                break;
                            case "Size":
                                // Parses the text of Size.ToString, which has a space after the
                                // comma: "{Width=800, Height=600}" splits into "{Width=800" and "
                                // Height=600}"; Substring(7) gives "800", and Substring(8, 12 - 9)
                                // gives "600".
                                string[] size = setting.Attributes["Value"].Value.Split(new String[] { "," }, StringSplitOptions.None);
                                if (size.Length == 2)
                                {
                                    //Width=1
                                    int newX = Convert.ToInt32(size[0].Substring(7));
                                    //Height=1
                                    int newY = Convert.ToInt32(size[1].Substring(8, size[1].Length - 9));
                                    this.Size = new System.Drawing.Size(newX, newY);
                                }
                                break;
                            case "PlayerSplitcontainer1":
                                // Splitter distances are plain integers written by
                                // SavePlayerConfiguration.
                                this.splitContainer1.SplitterDistance = Convert.ToInt32(setting.Attributes["Value"].Value);
                                break;
                            case "PlayerSplitcontainer2":
                                this.splitContainer2.SplitterDistance = Convert.ToInt32(setting.Attributes["Value"].Value);
                                break;
                            case "PlayerSplitcontainer3":
                                this.splitContainer3.SplitterDistance = Convert.ToInt32(setting.Attributes["Value"].Value);
                                break;
                            case "PlayerSplitcontainer4":
                                this.splitContainer4.SplitterDistance = Convert.ToInt32(setting.Attributes["Value"].Value);
                                break;
                            case "PlayerSplitcontainer5":
                                this.splitContainer5.SplitterDistance = Convert.ToInt32(setting.Attributes["Value"].Value);
                                break;
                            case "PlayerSCStatusBar":
                                this.scStatusBar.SplitterDistance = Convert.ToInt32(setting.Attributes["Value"].Value);
                                break;
                            case "WindowState":
                                // The stored text must match a FormWindowState name exactly, such
                                // as "Maximized"; anything else throws and ends loading.
                                this.WindowState = (System.Windows.Forms.FormWindowState)(Enum.Parse(typeof(System.Windows.Forms.FormWindowState), setting.Attributes["Value"].Value.ToString()));
                                break;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Follows an object's container chain by name. It returns true when it reaches an object
        /// located directly in a room, and false when a name is not found or a link has any other
        /// location type.
        /// </summary>
        private bool FindRoomTravel(ref GameObject gameObject)
        {
            GameObject room = null;
            foreach (GameObject gameobject in loadedGame.ObjectList)
            {
                // Only the first object whose name matches locationname is used.
                if (gameobject.name == gameObject.locationname)
                {
                    room = gameobject;
                    break;
                }
            }
            if (room == null) return false;              
            if (room.locationtype == RagsLib.Objects.GameObject.LocationType.InLocation) return true;
            if (room.locationtype != RagsLib.Objects.GameObject.LocationType.InObject) return false;
            // The matched object is itself inside another object, so the search continues one
            // level up from it.
            return FindRoomTravel(ref room);
        }

        /// <summary>
        /// Let the player choose the game's Font and store it in the Registry
        /// </summary>
		private void menuItemFont_Click(object sender, System.EventArgs e)
		{
			// Starts the font dialog from the game's own font and saves the chosen font in the
			// registry, as the text of Font.ToString, for menuItemOverrideFont_Click to read back.
			if (loadedGame != null)
			{
				this.fontDialog1.Font = loadedGame.GameFont;
				if (this.fontDialog1.ShowDialog() == DialogResult.OK)
				{
					this.rtMain.Font = this.fontDialog1.Font;
					// The font is written without checking the override option.
					Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Rags", "GameFont", this.fontDialog1.Font);
				}
			}
		}

        /// <summary>
        /// Change whether to override the game set Font or not.
        /// </summary>
		private void menuItemOverrideFont_Click(object sender, System.EventArgs e)
		{
			// Toggles the override option and saves it as the text "true" or "false". Turning it
			// off returns to the game's font; turning it on applies the stored font.
			this.menuItemOverrideFont.Checked = !this.menuItemOverrideFont.Checked;
			if (this.menuItemOverrideFont.Checked == false)
			{
				Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Rags", "OverrideGameFont", "false");
				if (loadedGame != null)
				{
					this.rtMain.Font = loadedGame.GameFont;
				}
			}
			else
			{
				//Read Registry
				Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\Rags", "OverrideGameFont", "true");
				Font temp = null;
				try
				{
					// "None" stands for no stored font, whether the value is missing or the whole
					// key is absent (GetValue then returns null).
					string val = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CURRENT_USER\Software\Rags", "GameFont", "None");
					if (val == null)
					{
						val = "None";
					}
					if (val != "None")
					{
						string[] fontParts = val.Split(new String[] { "," }, StringSplitOptions.None);
						// Expects the Font.ToString form: "[Font: Name=Arial, Size=12, Units=3,
						// ...]" splits so that Substring(12) of "[Font: Name=Arial" gives "Arial"
						// and Substring(6) of " Size=12" gives "12". Style and units are not
						// restored.
						temp = new System.Drawing.Font(fontParts[0].Substring(12), Convert.ToSingle(Convert.ToDouble(fontParts[1].Substring(6))));
					}
					else
					{
						// Any parse failure also falls back to Times New Roman 12, and finally
						// always assigns whichever font was made.
						temp = new System.Drawing.Font("Times New Roman", 12, System.Drawing.FontStyle.Regular);
					}
				}
				catch
				{
					temp = new System.Drawing.Font("Times New Roman", 12, System.Drawing.FontStyle.Regular);
				}
				finally
				{
					this.rtMain.Font = temp;
				}
			}
		}

		private void menuItemGameInfo_Click(object sender, System.EventArgs e)
		{
			if (loadedGame != null)
			{
				RagsLib.GameInfoFrm gameInfo = new RagsLib.GameInfoFrm(loadedGame.AuthorName, loadedGame.GameVersion, loadedGame.GameInformation);
				gameInfo.ShowDialog();
			}
		}

		private void menuItemShare_Click(object sender, EventArgs e)
		{
			RagsShare richForm = new RagsShare();
			richForm.ShowDialog();
		}

		/// <summary>
		/// Applies one operation to a custom property's value, which is text. Equals always stores
		/// the expression text. Add, Subtract, Multiply and Divide only change the value when both
		/// the value and the expression parse as doubles under the current culture; otherwise the
		/// value stays as it was.
		/// </summary>
		private void perform_math_custom_property(ref CustomProperty customprop, string CustomOperation, string CustomExpr)
		{
			bool isNum = false;
			double customExpr = 0, customVal = 0;
			// One failed conversion marks the whole pair as non-numeric, even if the other one
			// parsed.
			try
			{
				customVal = Convert.ToDouble(customprop.Value);
				customExpr = Convert.ToDouble(CustomExpr);
				isNum = true;
			}
			catch 
			{
				isNum = false;
			}

			// Operation names that are not listed below leave the property unchanged.
			switch (CustomOperation)
			{
				case "Equals":
					customprop.Value = CustomExpr;
					break;
				case "Add":
					if (isNum)
						customprop.Value = Convert.ToString(customExpr + customVal);
					break;
				// The expression is taken from the current value: value "10" with expression "4"
				// stores "6".
				case "Subtract":
					if (isNum)
					{
						customprop.Value = Convert.ToString(customVal - customExpr);
					}
					break;
				case "Multiply":
					if (!isNum)
						break;
					customprop.Value = Convert.ToString(customExpr * customVal);
					break;
				// Double division does not throw on zero, so dividing by "0" stores an infinity or
				// NaN as text. Value "10" with expression "4" stores "2.5".
				case "Divide":
					if (isNum)
						customprop.Value = Convert.ToString(customVal / customExpr);
					break;
			}
		}

		/// <summary>
		/// Only button code 2 opens the room's action menu; the menu is cleared first, so an
		/// unloaded game leaves it empty and unshown.
		/// </summary>
		private void axRoomThumb_MouseDownEvent(object sender, AxWMPLib._WMPOCXEvents_MouseDownEvent e)
		{
			if (e.nButton == 2)
			{
				this.cmDynamic.Items.Clear();
				if (loadedGame != null)
				{
					this.AddDynamicActionsToPopup(loadedGame.ThePlayer.CurrentRoom.Actions, "None", null);
					// Set before the menu is shown so that the menu's handlers know the actions
					// belong to the current room.
					this.menuTarget = MenuTarget.Room;
					// The mouse position is already relative to the thumbnail.
					cmDynamic.Show(this.axRoomThumb, e.fX, e.fY);
				}
			}
		}

		private void axPlayerPortrait_MouseDownEvent(object sender, AxWMPLib._WMPOCXEvents_MouseDownEvent e)
		{
			if (e.nButton == 2)
			{
				this.cmDynamic.Items.Clear();
				if (loadedGame != null)
				{
					this.AddDynamicActionsToPopup(loadedGame.ThePlayer.Actions, "None", null);
					this.menuTarget = MenuTarget.Player;
					cmDynamic.Show(this.axPlayerPortrait, e.fX, e.fY);
				}
			}
		}

        /// <summary>
        /// Prevent the Background music from stopping after it has finished a song, by replaying it
        /// </summary>
		private void axBackgroundMusic_PlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
		{
			// A finished track raises MediaEnded and then Stopped. The flag links the two events,
			// so only a stop that follows a natural end restarts playback, and a stop with no end
			// before it leaves the music stopped.
			if (e.newState == (int)WMPLib.WMPPlayState.wmppsMediaEnded)
			{
				bPlayEnded = true;
			}
			if (e.newState == (int)WMPLib.WMPPlayState.wmppsStopped)
			{
				if (bPlayEnded)
				{
					axBackgroundMusic.Ctlcontrols.play();
					bPlayEnded = false;
				}
			}
		}

        /// <summary>
        /// Slowly fade the currently playing sound by decreasing the volume, then set it back
        /// </summary>
        private void FadeSoundEffect(AxWMPLib.AxWindowsMediaPlayer player)
        {
            // Lowers the volume one step at a time, sleeping the calling thread 15 ms per step: a
            // volume of 100 takes 101 steps, about 1.5 seconds, before the original volume is set
            // back.
            int originalvolume = player.settings.volume;
            for (int i = originalvolume; i >= 0; i--)
            {
                player.settings.volume = i;
                System.Threading.Thread.Sleep(15);
            }
            //restore original volume
            player.settings.volume = originalvolume;
        }

		/// <summary>
		/// Draws the picture layers scaled to the box, then any enhanced-input choices stacked up
		/// from the bottom edge. The last choice is drawn lowest and index 0, the title, is drawn
		/// highest in a font 2 points larger.
		/// </summary>
		private void pbMainPic_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (loadedGame == null || sender == null)
				return;

			PictureBox pb = sender as PictureBox;
			if (pb == null)
				return;

			if (pb.Tag == null)
				return;

			GamePicture gp = pb.Tag as GamePicture;
			if (gp == null)
				return;

			//Draw images
			foreach (string s in gp.LayeredImages)
			{
				// Layers are drawn in list order, so later names cover earlier ones; names with no
				// picture are skipped.
				Image img = loadedGame.GetPictureByName((string)s) as Image;
				if (img != null)
					e.Graphics.DrawImage(img, TextHandlers.ScaleToFit(pb.ClientRectangle, img));
			}
            
			//Draw choices
			if (gp.Choices.Count > 0)
			{
				// Width and height come from pbMainPic itself, not from the sender;
				// pbMainPic_Click uses the same sizes.
				int i = gp.Choices.Count;
				float colwidth = pbMainPic.Width;
				float colheight = pbMainPic.Height;
				int ypos = 0;
				for (; i > 0;i--)
				{
					Character theCharacter = gp.Choices[i-1] as Character;
					GameObject theObject = gp.Choices[i-1] as GameObject;
					string text = string.Empty;
					if (theCharacter != null)
						text = theCharacter.ToString();
					else if (theObject != null)
						text = theObject.GetDisplayName();
					else
						text = gp.Choices[i-1].ToString();
					Font theFont = null;
					// Index 0 gets its own larger font, which is disposed after drawing; the other
					// entries share the stored TextFont.
					if (i-1 != 0)
						theFont = gp.enhinputdata.TextFont;
					else
						theFont = new System.Drawing.Font(gp.enhinputdata.TextFont.Name, gp.enhinputdata.TextFont.Size + 2, gp.enhinputdata.TextFont.Style);

					// Each entry may use at most an equal share of the height still free. For a
					// 400 pixel box with 3 choices the first is measured within (400 - 0 - 5) / 3
					// = 131.7 pixels.
					float height = (colheight - ypos - 5) / (i);

					SizeF newSize = new SizeF(colwidth - 20, height);
					SizeF sz = e.Graphics.MeasureString(text,theFont,newSize);
					// The box sits 5 pixels above the entries already drawn. Continuing the
					// example, a 20 pixel high text gets y = 400 - 0 - 20 - 5 = 375, and ypos then
					// becomes 25.
					Rectangle newRect = new Rectangle(10, Convert.ToInt32(colheight - ypos - sz.Height - 5), Convert.ToInt32(colwidth - 20), Convert.ToInt32(sz.Height));
					Point mousePosition = pbMainPic.PointToClient(Cursor.Position);					

					// An ARGB value of 0 means the color was never set, so a fixed ARGB value is
					// stored back into the input data, and later paints keep it.
					if (gp.enhinputdata.BackgroundColor.ToArgb() == 0)//default value
						gp.enhinputdata.BackgroundColor = System.Drawing.Color.FromArgb(-1929379841);

					using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(gp.enhinputdata.BackgroundColor))
						e.Graphics.FillRectangle(brush, newRect);
					// The entry under the cursor is outlined: red for the title at index 0, green
					// for the choices that can be picked.
					if(newRect.Contains(mousePosition))
                    {
                        if (i - 1 == 0)
                            using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(140, System.Drawing.Color.Red), 3))
                                e.Graphics.DrawRectangle(pen, newRect);
                        else
							using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(140, System.Drawing.Color.Green), 3))
								e.Graphics.DrawRectangle(pen, newRect);
                    }
                    // The text color gets the same unset check and a fixed replacement value as
                    // the background color.
                    if (gp.enhinputdata.TextColor.ToArgb() == 0)//default value
                        gp.enhinputdata.TextColor = System.Drawing.Color.FromArgb(-16777216);

					using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(gp.enhinputdata.TextColor))
						e.Graphics.DrawString(text, theFont, brush, newRect);
					// The enlarged font of the title entry was made for this paint only.
					if (i-1 == 0)
						theFont.Dispose();
					// Moves up by the measured height plus the 5 pixel gap; pbMainPic_Click must
					// advance by the same amount to stay in line.
					ypos += newRect.Height + 5;
				}				
			}
		}
        /// <summary>
        /// Refresh all the picture boxes.  Used for various calling procedures, including some events.
        /// </summary>
		private void RefreshControls()
		{
			// Invalidating only queues a repaint, so the Paint handlers above run later on the UI
			// thread.
			this.pbMainPic.Invalidate();
            this.picPlayer.Invalidate();
			this.pbRoomThumb.Invalidate();
		}

		private void menuItemDebugMain_Click(object sender, System.EventArgs e)
		{
			this.debugMain();
		}

		private void menuItemDebugWindows_Click(object sender, System.EventArgs e)
		{
			this.debugWindows();
		}

		/// <summary>
		/// Shows the debug data window for the current game, made anew when there is none or it
		/// belongs to another game.
		/// </summary>
		private void debugMain()
		{
			// A debug window made for another game is closed and replaced. Show is only called for
			// a new window; an existing one is just made visible, refreshed and brought forward.
			if (loadedGame == null)
				return;
			if (this.debugDataForm != null && !this.debugDataForm.IsDisposed && this.debugDataForm.TheGame != loadedGame)
			{
				this.debugDataForm.Close();
				this.debugDataForm = null;
			}
			if (this.debugDataForm == null || this.debugDataForm.IsDisposed)
			{
				this.debugDataForm = new DebugDataFrm(ref loadedGame);
				this.debugDataForm.Show(this);
			}
			this.debugDataForm.Visible = true;
			this.debugDataForm.RefreshVars();
			this.debugDataForm.Activate();
		}

		/// <summary>
		/// Shows the debug data window when it is hidden or not yet open, and hides it otherwise.
		/// </summary>
		private void debugWindows()
		{
			// Shows the window through debugMain when it is missing, disposed or hidden; otherwise
			// it only hides it, leaving it alive for the next toggle.
			if (this.debugDataForm == null || this.debugDataForm.IsDisposed || !this.debugDataForm.Visible)
				this.debugMain();
			else
				this.debugDataForm.Visible = false;
		}

		/// <summary>
		/// Draws the player picture's layers in list order, each scaled to the box, with no
		/// choices.
		/// </summary>
		private void picPlayer_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (loadedGame == null || sender == null)
				return;

			PictureBox pb = sender as PictureBox;
			if (pb == null)
				return;

			GamePicture gp = pb.Tag as GamePicture;
			if (gp == null)
				return;

			//Draw images
			foreach (string s in gp.LayeredImages)
			{
				Image img = loadedGame.GetPictureByName((string)s) as Image;
				if (img != null)
					e.Graphics.DrawImage(img, TextHandlers.ScaleToFit(pb.ClientRectangle, img));
			}
		}

		/// <summary>
		/// Repaints on every mouse move so that the hover outline follows the cursor.
		/// </summary>
		private void pbMainPic_MouseMove(object sender, MouseEventArgs e)
		{
			this.pbMainPic.Invalidate();
		}

		/// <summary>
		/// Walks the same bottom-up layout as pbMainPic_Paint to find the entry under the cursor
		/// and stores it in selectedEnhancedChoice. Characters and game objects are stored as
		/// objects, and other choices as their display text.
		/// </summary>
		private void pbMainPic_Click(object sender, System.EventArgs e)
		{
			GamePicture gp = pbMainPic.Tag as GamePicture;
			if (gp == null)
				return;

			// With no choices the click is ignored and no Graphics object is made.
			if (gp.Choices.Count <= 0)
				return;

			// This Graphics object is only used for MeasureString, so the widths match the ones
			// used in painting. It is disposed before each return below.
			Graphics graphics = this.pbMainPic.CreateGraphics();

			//Find the clicked choice
			int i = gp.Choices.Count;
			float colwidth = pbMainPic.Width;
			float colheight = pbMainPic.Height;
			int ypos = 0;
			for (; i > 0;i--)
			{
				Character theCharacter = gp.Choices[i-1] as Character;
				GameObject theObject = gp.Choices[i-1] as GameObject;
				object var = null;
				string text = string.Empty;
				if (theCharacter != null)
				{
					text = theCharacter.ToString();
					var = theCharacter;
				}
				else if (theObject != null)
				{
					text = theObject.GetDisplayName();
					var = theObject;
				}
				else
				{
					text = gp.Choices[i-1].ToString();
					var = text;
				}
				Font theFont = null;
				// The title font must match the one used in painting, or the measured heights, and
				// so the hit boxes, would differ from what was drawn.
				if (i-1 != 0)
					theFont = gp.enhinputdata.TextFont;
				else
					theFont = new System.Drawing.Font(gp.enhinputdata.TextFont.Name, gp.enhinputdata.TextFont.Size + 2, gp.enhinputdata.TextFont.Style);

				// Same height share and position formula as pbMainPic_Paint, entry by entry.
				float height = (colheight - ypos - 5) / (i);

				SizeF newSize = new SizeF(colwidth - 20, height);
				SizeF sz = graphics.MeasureString(text,theFont,newSize);
				if (i-1 == 0)
					theFont.Dispose();
				Rectangle newRect = new Rectangle(10, Convert.ToInt32(colheight - ypos - sz.Height - 5), Convert.ToInt32(colwidth - 20), Convert.ToInt32(sz.Height));
				Point mousePosition = pbMainPic.PointToClient(Cursor.Position);
				// The search stops at the first box holding the cursor. The title at index 0 is
				// never stored as a choice; a click on it or on empty space changes nothing.
				if(newRect.Contains(mousePosition))
				{
					// A click on the bottom-most entry (index 0) returns without setting
					// selectedEnhancedChoice.
					if (i - 1 != 0)
						this.selectedEnhancedChoice = var;
					graphics.Dispose();
					return;
				}
				ypos += newRect.Height + 5;
			}				
			graphics.Dispose();
		}

		private void lbCharacters_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only a double click on an actual item opens a menu. The item is selected first so
			// that the menu's handlers can read it from the list.
			int index = this.lbCharacters.IndexFromPoint(e.X, e.Y);
			if (index != System.Windows.Forms.ListBox.NoMatches)
			{
				this.lbCharacters.SelectedIndex = index;
                this.cmDynamic.Items.Clear();
				Character theCharacter = lbCharacters.SelectedItem as Character;
				GameObject theObject = lbCharacters.SelectedItem as GameObject;

				// The list can hold characters or game objects; a character is matched first, and
				// an item that is neither shows no menu.
				ArrayList tempList = null;
				if (theCharacter != null) 
					tempList = theCharacter.Actions;
				else if(theObject != null)
					tempList = theObject.Actions;

				if(tempList != null)
				{
					this.AddDynamicActionsToPopup(tempList, "None", null);
					// Character is used for both characters and objects from this list.
					this.menuTarget = MenuTarget.Character;
					cmDynamic.Show(this.lbCharacters, e.X, e.Y);
				}
			}
		}

		private void lbRoomObjects_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			int index = this.lbRoomObjects.IndexFromPoint(e.X, e.Y);
			if (index != System.Windows.Forms.ListBox.NoMatches)
			{
				this.lbRoomObjects.SelectedIndex = index;
                this.cmDynamic.Items.Clear();
				// Selecting the item first makes the list's selection match the object whose
				// actions are shown.
				GameObject theObject = lbRoomObjects.Items[index] as GameObject;
				this.AddDynamicActionsToPopup(theObject.Actions, "None", null);
				this.menuTarget = MenuTarget.RoomObject;
				cmDynamic.Show(this.lbRoomObjects, e.X, e.Y);
			}
		}

		private void pbRoomThumb_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Opens the current room's actions at the double-click point; the menu is cleared
			// before the game check, so nothing is shown without a game.
			this.cmDynamic.Items.Clear();
			if (loadedGame != null)
			{
				this.AddDynamicActionsToPopup(loadedGame.ThePlayer.CurrentRoom.Actions, "None", null);
				this.menuTarget = MenuTarget.Room;
				cmDynamic.Show(this.pbRoomThumb, e.X, e.Y);
			}		
		}

		private void picPlayer_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Opens the player's own actions, the same ones as a right click on the player
			// portrait.
			this.cmDynamic.Items.Clear();
			if (loadedGame != null)
			{
				this.AddDynamicActionsToPopup(loadedGame.ThePlayer.Actions, "None", null);
				this.menuTarget = MenuTarget.Player;
				cmDynamic.Show(this.picPlayer, e.X, e.Y);
			}
		}

		private void lbInventory_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Inventory items are shown with MenuTarget.Inventory so that the chosen action knows
			// the object comes from the player's inventory.
			int index = this.lbInventory.IndexFromPoint(e.X, e.Y);
			if (index != System.Windows.Forms.ListBox.NoMatches)
			{
				this.lbInventory.SelectedIndex = index;
                this.cmDynamic.Items.Clear();
				GameObject theObject = lbInventory.Items[index] as GameObject;
				this.AddDynamicActionsToPopup(theObject.Actions, "None", null);
				this.menuTarget = MenuTarget.Inventory;
				cmDynamic.Show(this.lbInventory, e.X, e.Y);
			}
		}

		private void rtMain_TextChanged(object sender, System.EventArgs e)
		{

		}
	}
}
