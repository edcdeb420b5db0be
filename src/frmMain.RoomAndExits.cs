/*
 * Redraws the player's current room in the main form and moves the player when a direction button
 * is clicked. A click counts a turn, echoes the direction, runs the room's leave actions through
 * RunRoomEventActions and, unless bCancelMove was set meanwhile, calls MovePlayer and then
 * RefreshRoom. RefreshRoom shows the room pictures and runs the enter actions. Only if those
 * actions left the player in the same room does it print the description and rebuild the object
 * text, character list, exit buttons, timers, status bar and inventory. The methods share the
 * static loadedGame, the rtMain text box and the bCancelMove and moveDirection fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RagsLib;
using RagsLib.Objects;
using Action = RagsLib.Action;
namespace Rags
{
	public partial class frmMain : Form
	{
		/// <summary>
		/// Prints one line such as "You can see a lamp, key" for visible objects lying directly in
		/// the current room. An object's non-blank preposition goes in front of its name, so
		/// preposition "a" and name "lamp" print "a lamp". Items after the first are preceded by ",
		/// ". If nothing matches, nothing is written, not even a line break.
		/// </summary>
		private void DescribeRoomObjects()
		{
			int listed = 0;
			foreach (GameObject gameObject in frmMain.loadedGame.ObjectList)
			{
				// Only LocationType.InLocation objects match, by comparing locationname with the
				// room's Guid as a string, so objects inside containers or carried by characters
				// are not listed here.
				if (gameObject.locationtype == GameObject.LocationType.InLocation && gameObject.locationname == frmMain.loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString() && gameObject.bVisible)
				{
					if (listed == 0)
					{
						TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, "You can see ", Color.Black, FontStyle.Regular);
					}
					if (listed > 0)
					{
						TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, ", ", this.objectNameColor, FontStyle.Bold);
					}
					if (gameObject.preposition.Trim().Length > 0)
					{
						TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, gameObject.preposition + " " + gameObject.ToString(), this.objectNameColor, FontStyle.Bold);
					}
					else
					{
						TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, gameObject.ToString(), this.objectNameColor, FontStyle.Bold);
					}
					listed++;
				}
			}
			if (listed > 0)
			{
				this.rtMain.AppendText("\r\n");
			}
		}
		/// <summary>
		/// bRunEnterEvents decides whether the room's enter actions run, and bUpdatePanels decides
		/// whether RunTimers is called. With no loaded game it does nothing, and with no current
		/// room it only appends a blank line.
		/// </summary>
		private void RefreshRoom(bool bUpdatePanels, bool bRunEnterEvents)
		{
			if (frmMain.loadedGame != null)
			{
				// The room's id is taken before any enter action runs, so that the check after
				// them can tell whether those actions moved the player elsewhere.
				string roomIDBefore = string.Empty;
				if (frmMain.loadedGame.ThePlayer.CurrentRoom != null)
				{
					roomIDBefore = frmMain.loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString();
				}
				this.rtMain.AppendText("\r\n");
				if (frmMain.loadedGame.ThePlayer.CurrentRoom != null)
				{
					// GetPictureByName yields either an Image, shown in a PictureBox, or another
					// object that is used as a string URL for the ax player control. With no
					// picture, both picture boxes are cleared, but the visibility of the ax and
					// box controls is left as it was.
					object pictureByName = frmMain.loadedGame.GetPictureByName(frmMain.loadedGame.ThePlayer.CurrentRoom.RoomPic);
					if (pictureByName == null)
					{
						this.pbRoomThumb.Tag = null;
						this.pbRoomThumb.Image = null;
						this.pbRoomThumb.BackgroundImage = null;
						this.pbMainPic.Image = null;
						this.pbMainPic.Tag = null;
						this.pbMainPic.BackgroundImage = null;
					}
					else
					{
						if (pictureByName is Image)
						{
							this.axRoomThumb.Visible = false;
							this.pbRoomThumb.Visible = true;
							// Tag holds the game's picture record rather than the bitmap, which
							// goes into BackgroundImage so that a layered picture can be drawn
							// over it as Image.
							this.pbRoomThumb.Tag = frmMain.loadedGame.GetGamePictureByName(frmMain.loadedGame.ThePlayer.CurrentRoom.RoomPic);
							this.pbRoomThumb.BackgroundImage = (Image)pictureByName;
						}
						else
						{
							this.axRoomThumb.Visible = true;
							this.pbRoomThumb.Visible = false;
							this.axRoomThumb.URL = (pictureByName as string);
						}
						// The layered picture is the foreground over the room background. A result
						// that is not an Image becomes null through the "as" cast, which removes
						// any earlier overlay.
						this.pbRoomThumb.Image = (frmMain.loadedGame.GetPictureByName(frmMain.loadedGame.ThePlayer.CurrentRoom.LayeredRoomPic) as Image);
						if (frmMain.loadedGame.bHideMainPicDisplay)
						{
							// For inline display the picture is pasted through the clipboard,
							// which replaces what the user had there. ReadOnly is lifted only
							// around the paste because a read-only RichTextBox does not accept it.
							if (frmMain.loadedGame.bUseInlineImages)
							{
								this.rtMain.ReadOnly = false;
								Clipboard.SetDataObject(pictureByName);
								this.rtMain.Paste();
								this.rtMain.AppendText("\r\n");
								this.rtMain.ReadOnly = true;
							}
						}
						if (!frmMain.loadedGame.bHideMainPicDisplay)
						{
							if (pictureByName is Image)
							{
								this.axMainPicture.Visible = false;
								this.pbMainPic.Visible = true;
								this.pbMainPic.Tag = frmMain.loadedGame.GetGamePictureByName(frmMain.loadedGame.ThePlayer.CurrentRoom.RoomPic);
								this.pbMainPic.BackgroundImage = (Image)pictureByName;
							}
							else
							{
								this.axMainPicture.Visible = true;
								this.pbMainPic.Visible = false;
								this.axMainPicture.URL = (pictureByName as string);
							}
							object layeredPicture = frmMain.loadedGame.GetPictureByName(frmMain.loadedGame.ThePlayer.CurrentRoom.LayeredRoomPic);
							// The old overlay is cleared first so one from the previous room does
							// not stay when this room has no layered picture.
							this.pbMainPic.Image = null;
							if (layeredPicture != null)
							{
								// A layered Image switches the view back to pbMainPic even if the
								// background went to the ax player. Any other layered value sends
								// its URL to the ax player and hides pbMainPic.
								Image image = layeredPicture as Image;
								if (image != null)
								{
									this.axMainPicture.Visible = false;
									this.pbMainPic.Visible = true;
									this.pbMainPic.Image = image;
								}
								else
								{
									this.axMainPicture.Visible = true;
									this.pbMainPic.Visible = false;
									this.axMainPicture.URL = (layeredPicture as string);
								}
							}
						}
					}
					this.lblCurrentRoom.Text = frmMain.loadedGame.ThePlayer.CurrentRoom.GetName();
				}
				else
				{
					// With no current room there is no room to describe or list.
					return;
				}
				// Taken before the enter actions run. Both checks below compare against the room
				// after those actions, so the description and the list refresh are skipped if an
				// action moved the player.
				Guid roomID = frmMain.loadedGame.ThePlayer.CurrentRoom.UniqueID;
				if (bRunEnterEvents)
				{
					// The flag is set before the first-time actions run, so they fire once per
					// room even if those actions lead back into RefreshRoom.
					if (!frmMain.loadedGame.ThePlayer.CurrentRoom.bEnterFirstTime)
					{
						frmMain.loadedGame.ThePlayer.CurrentRoom.bEnterFirstTime = true;
						this.RunRoomEventActions("<<On Player Enter First Time>>");
					}
					this.RunRoomEventActions("<<On Player Enter>>");
				}
				// loadedGame is checked again once the enter actions have run, in the same way
				// RunRoomEventActions checks it between batches.
				if (frmMain.loadedGame != null)
				{
					if (roomIDBefore == frmMain.loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString())
					{
						// The description is printed only when the room before and after the enter
						// actions is the same.
						TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, frmMain.loadedGame.ThePlayer.CurrentRoom.Description + "\r\n", Color.Black, FontStyle.Regular);
					}
					if (roomID == frmMain.loadedGame.ThePlayer.CurrentRoom.UniqueID)
					{
						// RefreshRoomObjects is called both before and after the other refresh steps.
						this.RefreshRoomObjects();
						if (!frmMain.loadedGame.bTurnOffNotifications)
						{
							// Printed after the description and before RefreshCharacterList, which
							// writes the "is here." lines, so the room text reads in that order.
							this.DescribeRoomObjects();
						}
						this.RefreshCharacterList();
						this.RefreshExitButtons();
						if (bUpdatePanels)
						{
							// Timers advance only when the caller asks for it. The move handlers
							// pass true, so each completed move runs them once.
							this.RunTimers();
						}
						this.RefreshStatusBar();
						this.UpdateActionIcons();
						this.RefreshInventory();
						this.RefreshRoomObjects();
						this.RefreshCharacterListSilently();
					}
				}
			}
		}
		/// <summary>
		/// Rebuilds lbCharacters from the characters in the current room. When a character allows
		/// inventory interaction, the visible objects it carries are listed right after it. A "name
		/// is here." line is printed for each character unless notifications are off, and the
		/// previous selection is restored afterwards.
		/// </summary>
		private void RefreshCharacterList()
		{
			object selectedItem = null;
			// The selected item is kept by reference before Clear, which would otherwise drop it.
			if (this.lbCharacters.SelectedItem != null)
			{
				selectedItem = this.lbCharacters.SelectedItem;
			}
			this.lbCharacters.Items.Clear();
			foreach (Character current in frmMain.loadedGame.CharacterList)
			{
				// A character's CurrentRoom is a string compared with the room Guid's text form.
				if (current.CurrentRoom == frmMain.loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString())
				{
					this.lbCharacters.Items.Add(current);
					if (!frmMain.loadedGame.bTurnOffNotifications)
					{
						TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, current.ToString(), this.objectNameColor, FontStyle.Bold);
						TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, " is here.\r\n", Color.Black, FontStyle.Regular);
					}
					if (current.bAllowInventoryInteraction)
					{
						foreach (GameObject gameObject in frmMain.loadedGame.ObjectList)
						{
							// Carried objects are matched by the character's Charname, not by a
							// Guid.
							if (gameObject.locationtype == GameObject.LocationType.InCharacter && gameObject.locationname == current.Charname && gameObject.bVisible)
							{
								this.lbCharacters.Items.Add(gameObject);
							}
						}
					}
				}
			}
			// Objects flagged bImportant are moved to the top of the list, in their order. Each is
			// put after those moved before it, so the items it has not reached yet do not shift.
			int moved = 0;
			// Example: the list [Bob, cup, key*, map*], where * marks bImportant. At i=2 key is
			// removed and inserted at 0, giving [key, Bob, cup, map]. At i=3 map goes to 1, giving
			// [key, map, Bob, cup].
			for (int i = 0; i < this.lbCharacters.Items.Count; i++)
			{
				GameObject item = this.lbCharacters.Items[i] as GameObject;
				if (item != null && item.bImportant)
				{
					this.lbCharacters.Items.Remove(item);
					this.lbCharacters.Items.Insert(moved++, item);
				}
			}
			// The match is by reference, so the old selection comes back only if the same object
			// was added again. Otherwise nothing is selected.
			for (int j = 0; j < this.lbCharacters.Items.Count; j++)
			{
				object obj = this.lbCharacters.Items[j];
				if (obj != null)
				{
					if (obj == selectedItem)
					{
						this.lbCharacters.SelectedItem = obj;
					}
				}
			}
		}
		/// <summary>
		/// Walks the current room's exits and sets the button for each exit's direction. A button
		/// is shown, with the destination room's name as its tooltip, only when the exit is active
		/// and has a destination. A button whose direction has no entry in Exits keeps whatever
		/// state it had. If two exits share a direction, the later one decides.
		/// </summary>
		private void RefreshExitButtons()
		{
			int exitIndex = 0;
			while (true)
			{
				if (exitIndex >= frmMain.loadedGame.ThePlayer.CurrentRoom.Exits.Count)
				{
					break;
				}
				Exit exit = (Exit)frmMain.loadedGame.ThePlayer.CurrentRoom.Exits[exitIndex];
				switch (exit.Direction)
				{
				case Exit.Directions.North:
					if (exit.bActive)
					{
						// DestinationRoom must be empty or a valid Guid string, since it is parsed
						// with new Guid before the room lookup.
						if (exit.DestinationRoom != string.Empty)
						{
							this.pbN.Visible = true;
							this.exitToolTip.SetToolTip(this.pbN, frmMain.loadedGame.GetRoomByID(new Guid(exit.DestinationRoom)).GetName());
						}
						else
						{
							this.pbN.Visible = false;
						}
					}
					else
					{
						this.pbN.Visible = false;
					}
					break;
				case Exit.Directions.South:
					// South is the only direction whose button also has Enabled set, to match its
					// visibility.
					if (exit.bActive)
					{
						if (exit.DestinationRoom != string.Empty)
						{
							this.pbS.Visible = true;
							this.exitToolTip.SetToolTip(this.pbS, frmMain.loadedGame.GetRoomByID(new Guid(exit.DestinationRoom)).GetName());
							this.pbS.Enabled = true;
						}
						else
						{
							this.pbS.Visible = false;
							this.pbS.Enabled = false;
						}
					}
					else
					{
						this.pbS.Visible = false;
						this.pbS.Enabled = false;
					}
					break;
				case Exit.Directions.East:
					if (exit.bActive)
					{
						if (exit.DestinationRoom != string.Empty)
						{
							this.pbE.Visible = true;
							this.exitToolTip.SetToolTip(this.pbE, frmMain.loadedGame.GetRoomByID(new Guid(exit.DestinationRoom)).GetName());
						}
						else
						{
							this.pbE.Visible = false;
						}
					}
					else
					{
						this.pbE.Visible = false;
					}
					break;
				case Exit.Directions.West:
					if (exit.bActive)
					{
						if (exit.DestinationRoom != string.Empty)
						{
							this.pbW.Visible = true;
							this.exitToolTip.SetToolTip(this.pbW, frmMain.loadedGame.GetRoomByID(new Guid(exit.DestinationRoom)).GetName());
						}
						else
						{
							this.pbW.Visible = false;
						}
					}
					else
					{
						this.pbW.Visible = false;
					}
					break;
				case Exit.Directions.Northeast:
					if (exit.bActive)
					{
						if (exit.DestinationRoom != string.Empty)
						{
							this.pbNE.Visible = true;
							this.exitToolTip.SetToolTip(this.pbNE, frmMain.loadedGame.GetRoomByID(new Guid(exit.DestinationRoom)).GetName());
						}
						else
						{
							this.pbNE.Visible = false;
						}
					}
					else
					{
						this.pbNE.Visible = false;
					}
					break;
				case Exit.Directions.Northwest:
					if (exit.bActive)
					{
						if (exit.DestinationRoom != string.Empty)
						{
							this.pbNW.Visible = true;
							this.exitToolTip.SetToolTip(this.pbNW, frmMain.loadedGame.GetRoomByID(new Guid(exit.DestinationRoom)).GetName());
						}
						else
						{
							this.pbNW.Visible = false;
						}
					}
					else
					{
						this.pbNW.Visible = false;
					}
					break;
				case Exit.Directions.Southeast:
					if (exit.bActive)
					{
						if (exit.DestinationRoom != string.Empty)
						{
							this.pbSE.Visible = true;
							this.exitToolTip.SetToolTip(this.pbSE, frmMain.loadedGame.GetRoomByID(new Guid(exit.DestinationRoom)).GetName());
						}
						else
						{
							this.pbSE.Visible = false;
						}
					}
					else
					{
						this.pbSE.Visible = false;
					}
					break;
				case Exit.Directions.Southwest:
					if (exit.bActive)
					{
						if (exit.DestinationRoom != string.Empty)
						{
							this.pbSW.Visible = true;
							this.exitToolTip.SetToolTip(this.pbSW, frmMain.loadedGame.GetRoomByID(new Guid(exit.DestinationRoom)).GetName());
						}
						else
						{
							this.pbSW.Visible = false;
						}
					}
					else
					{
						this.pbSW.Visible = false;
					}
					break;
				case Exit.Directions.Up:
					if (exit.bActive)
					{
						if (exit.DestinationRoom != string.Empty)
						{
							this.pbU.Visible = true;
							this.exitToolTip.SetToolTip(this.pbU, frmMain.loadedGame.GetRoomByID(new Guid(exit.DestinationRoom)).GetName());
						}
						else
						{
							this.pbU.Visible = false;
						}
					}
					else
					{
						this.pbU.Visible = false;
					}
					break;
				case Exit.Directions.Down:
					if (exit.bActive)
					{
						if (exit.DestinationRoom != string.Empty)
						{
							this.pbD.Visible = true;
							this.exitToolTip.SetToolTip(this.pbD, frmMain.loadedGame.GetRoomByID(new Guid(exit.DestinationRoom)).GetName());
						}
						else
						{
							this.pbD.Visible = false;
						}
					}
					else
					{
						this.pbD.Visible = false;
					}
					break;
				case Exit.Directions.In:
					if (exit.bActive)
					{
						if (exit.DestinationRoom != string.Empty)
						{
							this.pbIn.Visible = true;
							this.exitToolTip.SetToolTip(this.pbIn, frmMain.loadedGame.GetRoomByID(new Guid(exit.DestinationRoom)).GetName());
						}
						else
						{
							this.pbIn.Visible = false;
						}
					}
					else
					{
						this.pbIn.Visible = false;
					}
					break;
				case Exit.Directions.Out:
					// Written as else-if, but it gives the same three outcomes as the other
					// directions.
					if (!exit.bActive)
					{
						this.pbOut.Visible = false;
					}
					else if (exit.DestinationRoom != string.Empty)
					{
						this.pbOut.Visible = true;
						this.exitToolTip.SetToolTip(this.pbOut, frmMain.loadedGame.GetRoomByID(new Guid(exit.DestinationRoom)).GetName());
					}
					else
					{
						this.pbOut.Visible = false;
					}
					break;
				}
				exitIndex++;
			}
		}
		/// <summary>
		/// Has no body, so attaching it to an event makes that event do nothing.
		/// </summary>
		private void IgnoreEvent(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// Runs the named action on the current room, then on the player, then on each object lying
		/// in the room, on the contents of those objects, and last on each character in the room.
		/// Any exception ends the pass at once with no message, skipping the actions still to come.
		/// </summary>
		private void RunRoomEventActions(string actionName)
		{
			try
			{
				if (frmMain.loadedGame != null)
				{
					// Captured before any action runs. An object's or character's "<<On Player
					// Enter>>" action runs only while the player is still in this room, so once an
					// earlier action moves the player, later enter actions are skipped. Leave
					// actions are not guarded this way.
					Guid uniqueID = frmMain.loadedGame.ThePlayer.CurrentRoom.UniqueID;
					Action action = frmMain.loadedGame.ThePlayer.CurrentRoom.GetActionByName(actionName);
					if (action != null)
					{
						this.RunAction(ref action, null);
					}
					// loadedGame is checked again after each batch of actions.
					if (frmMain.loadedGame != null)
					{
						action = frmMain.loadedGame.ThePlayer.GetActionByName(actionName);
						if (action != null)
						{
							this.RunAction(ref action, null);
						}
					}
					if (frmMain.loadedGame != null)
					{
						// Indexed loops read Count on every pass, so objects or characters added
						// to the lists by an action are also visited.
						for (int i = 0; i < frmMain.loadedGame.ObjectList.Count; i++)
						{
							GameObject gameObject = (GameObject)frmMain.loadedGame.ObjectList[i];
							if (gameObject.locationtype == GameObject.LocationType.InLocation && gameObject.locationname == frmMain.loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString())
							{
								// Matching is by substring, so a call with "<<On Player Enter
								// First Time>>" also fires each object's first-time action and
								// sets its flag. On the following "<<On Player Enter>>" call the
								// flag is already set, so the action does not fire twice.
								if (actionName.IndexOf("Player Enter") > -1)
								{
									if (!gameObject.bEnterFirstTime)
									{
										action = gameObject.GetActionByName("<<On Player Enter First Time>>");
										gameObject.bEnterFirstTime = true;
										if (action != null)
										{
											this.RunAction(ref action, gameObject);
										}
									}
								}
								else if (actionName.IndexOf("Player Leave") > -1)
								{
									if (!gameObject.bLeaveFirstTime)
									{
										action = gameObject.GetActionByName("<<On Player Leave First Time>>");
										gameObject.bLeaveFirstTime = true;
										if (action != null)
										{
											this.RunAction(ref action, gameObject);
										}
									}
								}
								// The general lookup uses the passed name, but only the exact
								// "<<On Player Enter>>" and "<<On Player Leave>>" names run it.
								// For a first-time name the lookup finds nothing to run here.
								action = gameObject.GetActionByName(actionName);
								if (action != null)
								{
									if (actionName.Equals("<<On Player Enter>>"))
									{
										if (uniqueID == frmMain.loadedGame.ThePlayer.CurrentRoom.UniqueID)
										{
											this.RunAction(ref action, gameObject);
										}
									}
									else if (actionName.Equals("<<On Player Leave>>"))
									{
										this.RunAction(ref action, gameObject);
									}
								}
								// Contents are handled when the container either cannot be opened
								// or is open. A closed openable container hides its contents from
								// these events. Only objects directly inside a room object are
								// visited, not anything nested deeper.
								if (gameObject.bContainer)
								{
									if (gameObject.bOpenable)
									{
										if (gameObject.bOpen)
										{
											for (int j = 0; j < frmMain.loadedGame.ObjectList.Count; j++)
											{
												GameObject containedObject = (GameObject)frmMain.loadedGame.ObjectList[j];
												// Contents are matched by the container's
												// UniqueIdentifier in text form.
												if (containedObject.locationtype == GameObject.LocationType.InObject && containedObject.locationname == gameObject.UniqueIdentifier.ToString())
												{
													if (actionName.IndexOf("Player Enter") > -1)
													{
														if (!containedObject.bEnterFirstTime)
														{
															action = containedObject.GetActionByName("<<On Player Enter First Time>>");
															containedObject.bEnterFirstTime = true;
															if (action != null)
															{
																this.RunAction(ref action, containedObject);
															}
														}
													}
													else if (actionName.IndexOf("Player Leave") > -1 && !containedObject.bLeaveFirstTime)
													{
														action = containedObject.GetActionByName("<<On Player Leave First Time>>");
														containedObject.bLeaveFirstTime = true;
														if (action != null)
														{
															this.RunAction(ref action, containedObject);
														}
													}
													action = containedObject.GetActionByName(actionName);
													if (action != null)
													{
														if (actionName.Equals("<<On Player Enter>>"))
														{
															if (uniqueID == frmMain.loadedGame.ThePlayer.CurrentRoom.UniqueID)
															{
																this.RunAction(ref action, containedObject);
															}
														}
														else if (actionName.Equals("<<On Player Leave>>"))
														{
															this.RunAction(ref action, containedObject);
														}
													}
												}
											}
										}
									}
									else
									{
										// Same handling as the open-container loop, for containers
										// that have no open state.
										for (int k = 0; k < frmMain.loadedGame.ObjectList.Count; k++)
										{
											GameObject containedObject = (GameObject)frmMain.loadedGame.ObjectList[k];
											if (containedObject.locationtype == GameObject.LocationType.InObject && containedObject.locationname == gameObject.UniqueIdentifier.ToString())
											{
												if (actionName.IndexOf("Player Enter") > -1)
												{
													if (!containedObject.bEnterFirstTime)
													{
														action = containedObject.GetActionByName("<<On Player Enter First Time>>");
														containedObject.bEnterFirstTime = true;
														if (action != null)
														{
															this.RunAction(ref action, containedObject);
														}
													}
												}
												else if (actionName.IndexOf("Player Leave") > -1 && !containedObject.bLeaveFirstTime)
												{
													action = containedObject.GetActionByName("<<On Player Leave First Time>>");
													containedObject.bLeaveFirstTime = true;
													if (action != null)
													{
														this.RunAction(ref action, containedObject);
													}
												}
												action = containedObject.GetActionByName(actionName);
												if (action != null)
												{
													if (actionName.Equals("<<On Player Enter>>"))
													{
														if (uniqueID == frmMain.loadedGame.ThePlayer.CurrentRoom.UniqueID)
														{
															this.RunAction(ref action, containedObject);
														}
													}
													else if (actionName.Equals("<<On Player Leave>>"))
													{
														this.RunAction(ref action, containedObject);
													}
												}
											}
										}
									}
								}
							}
						}
						if (frmMain.loadedGame != null)
						{
							for (int l = 0; l < frmMain.loadedGame.CharacterList.Count; l++)
							{
								// Character actions run with null instead of the character, unlike
								// object actions, which receive their object.
								Character character = (Character)frmMain.loadedGame.CharacterList[l];
								if (character.CurrentRoom == frmMain.loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString())
								{
									if (actionName.IndexOf("Player Enter") > -1)
									{
										if (!character.bEnterFirstTime)
										{
											action = character.GetActionByName("<<On Player Enter First Time>>");
											character.bEnterFirstTime = true;
											if (action != null)
											{
												// As with objects, the first-time flag is set before
												// the action runs, so it fires at most once per
												// character and event kind.
												this.RunAction(ref action, null);
											}
										}
									}
									else if (actionName.IndexOf("Player Leave") > -1 && !character.bLeaveFirstTime)
									{
										action = character.GetActionByName("<<On Player Leave First Time>>");
										character.bLeaveFirstTime = true;
										if (action != null)
										{
											this.RunAction(ref action, null);
										}
									}
									action = character.GetActionByName(actionName);
									if (action != null)
									{
										if (actionName.Equals("<<On Player Enter>>"))
										{
											if (uniqueID == frmMain.loadedGame.ThePlayer.CurrentRoom.UniqueID)
											{
												this.RunAction(ref action, null);
											}
										}
										else if (actionName.Equals("<<On Player Leave>>"))
										{
											this.RunAction(ref action, null);
										}
									}
								}
							}
						}
					}
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// The turn is counted first, so a move that is cancelled still costs a turn. The
		/// first-time leave actions run before the regular ones, and the room's flag is set
		/// beforehand so they fire only once. The move and RefreshRoom happen only after both leave
		/// passes finish without a cancel.
		/// </summary>
		private void pbN_Click(object sender, EventArgs e)
		{
			this.IncrementTurnCount();
			// bCancelMove is cleared before the leave actions run and checked right after them. If
			// anything during those actions sets it, the move is abandoned and the player stays in
			// the current room.
			this.bCancelMove = false;
			// moveDirection holds the direction being taken only while the leave actions and the
			// move are in progress. It is put back to None on both the abandoned path and the
			// completed path.
			this.moveDirection = Exit.Directions.North;
			TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, "North\r\n", Color.Black, FontStyle.Bold);
			if (!frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime)
			{
				frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime = true;
				this.RunRoomEventActions("<<On Player Leave First Time>>");
			}
			this.RunRoomEventActions("<<On Player Leave>>");
			if (this.bCancelMove)
			{
				this.moveDirection = Exit.Directions.None;
				return;
			}
			if (frmMain.loadedGame != null)
			{
				// MovePlayer must come before RefreshRoom, which reads the new CurrentRoom.
				// RefreshRoom(true, true) then runs the enter actions and the timers for the new
				// room.
				frmMain.loadedGame.MovePlayer(Exit.Directions.North);
				this.RefreshRoom(true, true);
				this.moveDirection = Exit.Directions.None;
			}
		}
		/// <summary>
		/// Same sequence as pbN_Click, differing only in the direction passed and the text echoed.
		/// </summary>
		private void pbS_Click(object sender, EventArgs e)
		{
			this.IncrementTurnCount();
			this.bCancelMove = false;
			this.moveDirection = Exit.Directions.South;
			TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, "South\r\n", Color.Black, FontStyle.Bold);
			if (!frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime)
			{
				frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime = true;
				this.RunRoomEventActions("<<On Player Leave First Time>>");
			}
			this.RunRoomEventActions("<<On Player Leave>>");
			if (this.bCancelMove)
			{
				this.moveDirection = Exit.Directions.None;
				return;
			}
			if (frmMain.loadedGame != null)
			{
				frmMain.loadedGame.MovePlayer(Exit.Directions.South);
				this.RefreshRoom(true, true);
				this.moveDirection = Exit.Directions.None;
			}
		}
		/// <summary>
		/// Same sequence as pbN_Click with West.
		/// </summary>
		private void pbW_Click(object sender, EventArgs e)
		{
			this.IncrementTurnCount();
			this.bCancelMove = false;
			this.moveDirection = Exit.Directions.West;
			TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, "West\r\n", Color.Black, FontStyle.Bold);
			if (!frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime)
			{
				frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime = true;
				this.RunRoomEventActions("<<On Player Leave First Time>>");
			}
			this.RunRoomEventActions("<<On Player Leave>>");
			if (this.bCancelMove)
			{
				this.moveDirection = Exit.Directions.None;
				return;
			}
			if (frmMain.loadedGame != null)
			{
				frmMain.loadedGame.MovePlayer(Exit.Directions.West);
				this.RefreshRoom(true, true);
				this.moveDirection = Exit.Directions.None;
			}
		}
		/// <summary>
		/// Same sequence as pbN_Click with East.
		/// </summary>
		private void pbE_Click(object sender, EventArgs e)
		{
			this.IncrementTurnCount();
			this.bCancelMove = false;
			this.moveDirection = Exit.Directions.East;
			TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, "East\r\n", Color.Black, FontStyle.Bold);
			if (!frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime)
			{
				frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime = true;
				this.RunRoomEventActions("<<On Player Leave First Time>>");
			}
			this.RunRoomEventActions("<<On Player Leave>>");
			if (this.bCancelMove)
			{
				this.moveDirection = Exit.Directions.None;
				return;
			}
			if (frmMain.loadedGame != null)
			{
				frmMain.loadedGame.MovePlayer(Exit.Directions.East);
				this.RefreshRoom(true, true);
				this.moveDirection = Exit.Directions.None;
			}
		}
		/// <summary>
		/// Same sequence as pbN_Click with Southwest. The echoed text is "SouthWest".
		/// </summary>
		private void pbSW_Click(object sender, EventArgs e)
		{
			this.IncrementTurnCount();
			this.bCancelMove = false;
			this.moveDirection = Exit.Directions.Southwest;
			TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, "SouthWest\r\n", Color.Black, FontStyle.Bold);
			if (!frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime)
			{
				frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime = true;
				this.RunRoomEventActions("<<On Player Leave First Time>>");
			}
			this.RunRoomEventActions("<<On Player Leave>>");
			if (this.bCancelMove)
			{
				this.moveDirection = Exit.Directions.None;
				return;
			}
			if (frmMain.loadedGame != null)
			{
				frmMain.loadedGame.MovePlayer(Exit.Directions.Southwest);
				this.RefreshRoom(true, true);
				this.moveDirection = Exit.Directions.None;
			}
		}
		/// <summary>
		/// Same sequence as pbN_Click with Southeast. The echoed text is "SouthEast".
		/// </summary>
		private void pbSE_Click(object sender, EventArgs e)
		{
			this.IncrementTurnCount();
			this.bCancelMove = false;
			this.moveDirection = Exit.Directions.Southeast;
			TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, "SouthEast\r\n", Color.Black, FontStyle.Bold);
			if (!frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime)
			{
				frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime = true;
				this.RunRoomEventActions("<<On Player Leave First Time>>");
			}
			this.RunRoomEventActions("<<On Player Leave>>");
			if (this.bCancelMove)
			{
				this.moveDirection = Exit.Directions.None;
				return;
			}
			if (frmMain.loadedGame != null)
			{
				frmMain.loadedGame.MovePlayer(Exit.Directions.Southeast);
				this.RefreshRoom(true, true);
				this.moveDirection = Exit.Directions.None;
			}
		}
		/// <summary>
		/// Same sequence as pbN_Click with Northwest. The echoed text is "NorthWest".
		/// </summary>
		private void pbNW_Click(object sender, EventArgs e)
		{
			this.IncrementTurnCount();
			this.bCancelMove = false;
			this.moveDirection = Exit.Directions.Northwest;
			TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, "NorthWest\r\n", Color.Black, FontStyle.Bold);
			if (!frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime)
			{
				frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime = true;
				this.RunRoomEventActions("<<On Player Leave First Time>>");
			}
			this.RunRoomEventActions("<<On Player Leave>>");
			if (this.bCancelMove)
			{
				this.moveDirection = Exit.Directions.None;
				return;
			}
			if (frmMain.loadedGame != null)
			{
				frmMain.loadedGame.MovePlayer(Exit.Directions.Northwest);
				this.RefreshRoom(true, true);
				this.moveDirection = Exit.Directions.None;
			}
		}
		/// <summary>
		/// Same sequence as pbN_Click with Northeast. The echoed text is "NorthEast".
		/// </summary>
		private void pbNE_Click(object sender, EventArgs e)
		{
			this.IncrementTurnCount();
			this.bCancelMove = false;
			this.moveDirection = Exit.Directions.Northeast;
			TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, "NorthEast\r\n", Color.Black, FontStyle.Bold);
			if (!frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime)
			{
				frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime = true;
				this.RunRoomEventActions("<<On Player Leave First Time>>");
			}
			this.RunRoomEventActions("<<On Player Leave>>");
			if (this.bCancelMove)
			{
				this.moveDirection = Exit.Directions.None;
				return;
			}
			if (frmMain.loadedGame != null)
			{
				frmMain.loadedGame.MovePlayer(Exit.Directions.Northeast);
				this.RefreshRoom(true, true);
				this.moveDirection = Exit.Directions.None;
			}
		}
		/// <summary>
		/// Same sequence as pbN_Click with Up. The turn is counted and "Up" is echoed even if a
		/// leave action cancels the move.
		/// </summary>
		private void pbU_Click(object sender, EventArgs e)
		{
			this.IncrementTurnCount();
			this.bCancelMove = false;
			this.moveDirection = Exit.Directions.Up;
			TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, "Up\r\n", Color.Black, FontStyle.Bold);
			if (!frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime)
			{
				frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime = true;
				this.RunRoomEventActions("<<On Player Leave First Time>>");
			}
			this.RunRoomEventActions("<<On Player Leave>>");
			if (this.bCancelMove)
			{
				this.moveDirection = Exit.Directions.None;
				return;
			}
			if (frmMain.loadedGame != null)
			{
				// The move goes ahead only while a game is still loaded after the leave actions.
				// moveDirection is reset to None only once the refresh has finished.
				frmMain.loadedGame.MovePlayer(Exit.Directions.Up);
				this.RefreshRoom(true, true);
				this.moveDirection = Exit.Directions.None;
			}
		}
	}
}
