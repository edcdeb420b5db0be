/*
 * Runs player actions for the game form and evaluates the comparisons their conditions use.
 * RunAction is the core: it asks for any input the action needs, either as choices drawn over the
 * main picture or in a modal dialog, records that answer in loadedGame.AdditionalData, then runs
 * the conditions and the pass or fail command lists through RunCondition and RunCommand.
 * Right-click handlers on the room, inventory and character lists build a nested context menu from
 * an object's or character's actions. A nesting counter, iActionDepth, together with the
 * bRestartGame flag, delays a restart until the outermost action ends. Saving serialises the
 * game's lists and writes them encrypted.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.IO;
using RagsLib;
using RagsLib.Objects;
using Action = RagsLib.Action;

namespace Rags
{
	public partial class frmMain: System.Windows.Forms.Form
	{
		/// <summary>
		/// Compares a left value with an expression that is first run through
		/// PerformTextReplacements. Both sides are compared as doubles only if both convert;
		/// otherwise the comparison is a case-insensitive string comparison. For example, "10"
		/// Greater Than "9" is true as numbers, but would be false as strings. A null comparison,
		/// or any name not handled below, leaves the result true.
		/// </summary>
		private bool CompareValues(string leftValue, string comparison, string rightExpression)
		{
			bool result = true;
			string rightValue = loadedGame.PerformTextReplacements(rightExpression, null, "");
			bool bothNumbers = false;
			double leftNumber = 0;
			double rightNumber = 0;
			try
			{
				leftNumber = System.Convert.ToDouble(leftValue);
				rightNumber = System.Convert.ToDouble(rightValue);
				bothNumbers = true;
			}
			catch
			{
				bothNumbers = false;
			}
			if (comparison != null)
			{
				if (comparison == "Equals")
				{
					if (bothNumbers)
					{
						result = rightNumber == leftNumber;
					}
					else
					{
						result = string.Compare(rightValue, leftValue, true) == 0;
					}
				}
				else if (comparison == "Not Equals")
				{
					if (bothNumbers)
					{
						result = rightNumber != leftNumber;
					}
					else
					{
						result = string.Compare(rightValue, leftValue, true) != 0;
					}
				}
				else if (comparison == "Contains")
				{
					// Contains is always a substring test, ignoring case, even when both sides are
					// numbers.
					result = leftValue.IndexOf(rightValue, StringComparison.OrdinalIgnoreCase) >= 0;
				}
				else if (comparison == "Greater Than")
				{
					if (bothNumbers)
					{
						result = leftNumber > rightNumber;
					}
					else
					{
						result = String.Compare(leftValue, rightValue, true) > 0;
					}
				}
				else if (comparison == "Greater Than or Equals")
				{
					if (bothNumbers)
					{
						result = leftNumber >= rightNumber;
					}
					else
					{
						result = String.Compare(leftValue, rightValue, true) >= 0;
					}
				}
				else if (comparison == "Less Than")
				{
					if (bothNumbers)
					{
						result = leftNumber < rightNumber;
					}
					else
					{
						result = string.Compare(leftValue, rightValue, true) < 0;
					}
				}
				else if (comparison == "Less Than or Equals")
				{
					if (bothNumbers)
					{
						result = leftNumber <= rightNumber;
					}
					else
					{
						result = String.Compare(leftValue, rightValue, true) <= 0;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Compares a game variable with a replaced right-hand expression, typed by the variable's
		/// vartype. A name that finds no variable, or a comparison this type does not handle (for
		/// example Contains on a double), returns true.
		/// </summary>
		private bool CompareVariable(string variableName, string comparison, string rightExpression)
		{
			bool result = true;
			GameVariable gameVariable = loadedGame.GetVariableByName(variableName);
			if (gameVariable != null)
			{
				// A return of -1 means the name has no array index. The inner index reaches a
				// second level, where VarArray[index] is itself an ArrayList.
				int index = GetArrayVarIndexFromName(variableName);
				int innerIndex = GetArrayVarInnerIndexFromName(variableName);
				string rightValue = loadedGame.PerformTextReplacements(rightExpression, null, "");
				switch (gameVariable.vartype)
				{
					case GameVariable.VarType.DATETIME:
					case GameVariable.VarType.DATETIME_ARRAY:
						DateTime dateTime = gameVariable.dtDateTime;
						if (index != -1)
						{
							if (innerIndex != -1)
							{
								// Two-level entries are converted with Convert, while single-level
								// entries are unboxed directly and must already hold a DateTime.
								dateTime = System.Convert.ToDateTime(((ArrayList)gameVariable.VarArray[index])[innerIndex]);
							}
							else
							{
								dateTime = (DateTime)gameVariable.VarArray[index];
							}
						}
						if (comparison != null)
						{
							if (comparison == "Equals")
							{
								// The right side is parsed with the game's DateTimeFormatInfo, so
								// the text must match that format. Convert.ToDateTime throws on
								// text that will not parse.
								result = System.Convert.ToDateTime(rightValue, Game.myDTFI) == dateTime;
							}
							else if (comparison == "Not Equals")
							{
								result = System.Convert.ToDateTime(rightValue, Game.myDTFI) != dateTime;
							}
							else if (comparison == "Greater Than")
							{
								result = dateTime > System.Convert.ToDateTime(rightValue, Game.myDTFI);
							}
							else if (comparison == "Greater Than or Equals")
							{
								result = dateTime >= System.Convert.ToDateTime(rightValue, Game.myDTFI);
							}
							else if (comparison == "Less Than")
							{
								result = dateTime < System.Convert.ToDateTime(rightValue, Game.myDTFI);
							}
							else if (comparison == "Less Than or Equals")
							{
								result = dateTime <= System.Convert.ToDateTime(rightValue, Game.myDTFI);
							}
							else if (comparison == "DayOfWeek Is")
							{
								// Matches the full weekday name produced by the "dddd" format,
								// ignoring case.
								result = String.Compare(rightValue, dateTime.ToString("dddd", Game.myDTFI), true) == 0;
							}
							else if (comparison == "Hour Equals")
							{
								// The Hour, Minute and Seconds comparisons take the right side as
								// an integer and compare only that part of the stored time.
								result = dateTime.Hour == System.Convert.ToInt32(rightValue);
							}
							else if (comparison == "Hour Is Greater Than")
							{
								result = dateTime.Hour > System.Convert.ToInt32(rightValue);
							}
							else if (comparison == "Hour Is Less Than")
							{
								result = dateTime.Hour < System.Convert.ToInt32(rightValue);
							}
							else if (comparison == "Minute Equals")
							{
								result = dateTime.Minute == System.Convert.ToInt32(rightValue);
							}
							else if (comparison == "Minute Is Greater Than")
							{
								result = dateTime.Minute > System.Convert.ToInt32(rightValue);
							}
							else if (comparison == "Minute Is Less Than")
							{
								result = dateTime.Minute < System.Convert.ToInt32(rightValue);
							}
							else if (comparison == "Seconds Equals")
							{
								result = dateTime.Second == System.Convert.ToInt32(rightValue);
							}
							else if (comparison == "Seconds Is Greater Than")
							{
								result = dateTime.Second > System.Convert.ToInt32(rightValue);
							}
							else if (comparison == "Seconds Is Less Than")
							{
								result = dateTime.Second < System.Convert.ToInt32(rightValue);
							}
						}
						break;
					case GameVariable.VarType.DOUBLE:
					case GameVariable.VarType.DOUBLE_ARRAY:
						double number = gameVariable.dNumType;
						if (index != -1)
						{
							if (innerIndex != -1)
							{
								number = System.Convert.ToDouble(((ArrayList)gameVariable.VarArray[index])[innerIndex]);
							}
							else
							{
								// A direct cast, so the element must be a boxed double. The
								// comparisons below throw if the right side is not numeric.
								number = (double)gameVariable.VarArray[index];
							}
						}
						if (comparison != null)
						{
							if (comparison == "Equals")
							{
								result = System.Convert.ToDouble(rightValue) == number;
							}
							else if (comparison == "Not Equals")
							{
								result = System.Convert.ToDouble(rightValue) != number;
							}
							else if (comparison == "Greater Than")
							{
								result = number > System.Convert.ToDouble(rightValue);
							}
							else if (comparison == "Greater Than or Equals")
							{
								result = number >= System.Convert.ToDouble(rightValue);
							}
							else if (comparison == "Less Than")
							{
								result = number < System.Convert.ToDouble(rightValue);
							}
							else if (comparison == "Less Than or Equals")
							{
								result = number <= System.Convert.ToDouble(rightValue);
							}
						}
						break;
					case GameVariable.VarType.STRING:
					case GameVariable.VarType.STRING_ARRAY:
						string value = gameVariable.sString;
						if (index != -1)
						{
							if (innerIndex != -1)
							{
								value = ((ArrayList)gameVariable.VarArray[index])[innerIndex].ToString();
							}
							else
							{
								value = gameVariable.VarArray[index].ToString();
							}
						}
						if (comparison != null)
						{
							if (comparison == "Equals")
							{
								// TextOnly is applied to the stored value but not to the right
								// side, so only the variable's text is stripped before comparing.
								result = String.Compare(rightValue, TextHandlers.TextOnly(value), true) == 0;
							}
							else if (comparison == "Not Equals")
							{
								result = String.Compare(rightValue, TextHandlers.TextOnly(value), true) != 0;
							}
							else if (comparison == "Contains")
							{
								result = TextHandlers.TextOnly(value).IndexOf(rightValue, StringComparison.OrdinalIgnoreCase) >= 0;
							}
							else if (comparison == "Greater Than")
							{
								// The operands are reversed here: right < value means value >
								// right. For example, value "b" Greater Than "a" gives
								// Compare("a","b") < 0, which is true.
								result = String.Compare(rightValue, TextHandlers.TextOnly(value), true) < 0;
							}
							else if (comparison == "Less Than")
							{
								result = String.Compare(rightValue, TextHandlers.TextOnly(value), true) > 0;
							}
						}
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns false when no game is loaded or the player cancels the input. Otherwise it
		/// returns true, even if the failure commands ran. The Save menu is disabled while any
		/// action runs, and iActionDepth counts nested calls so that work meant for the outermost
		/// action can wait.
		/// </summary>
		private bool RunAction(ref Action action, GameObject targetObject)
		{
			this.menuItemSave.Enabled = false;
			this.iActionDepth++;
			// An action started by a click runs inside it, while the clicked menu, list or button
			// still holds the mouse: taken and let go, the first click on a choice drawn over the
			// picture reaches the picture.
			this.pbMainPic.Capture = true;
			this.pbMainPic.Capture = false;
			AdditionalInputFrm additionalInputFrm = null;
			try
			{
				if (loadedGame == null)
				{
					return false;
				}
				if (this.debugDataForm != null)
				{
					this.debugDataForm.AddExecutionData("ACTION: " + action.name, true);
				}
				string inputText = "";
				// AdditionalData is cleared before each action, so commands never see the previous
				// action's input.
				loadedGame.AdditionalData = "";
				bool choiceOnPicture = false;
				// The picture's Tag carries the enhanced-input settings used when choices are
				// drawn on the picture. A GamePicture is created if none is attached yet.
				if (this.pbMainPic.Tag == null)
				{
					GamePicture gamePicture = new GamePicture();
					gamePicture.enhinputdata = action.EnhInputData;
					this.pbMainPic.Tag = gamePicture;
				}
				else if (this.pbMainPic.Tag is GamePicture)
				{
					(this.pbMainPic.Tag as GamePicture).enhinputdata = action.EnhInputData;
				}
				if (action.InputType != Action.ActionInputType.None)
				{
					if (action.InputType == Action.ActionInputType.CustomChoice)
					{
						// A custom choice is drawn on the picture only if the Tag is a
						// GamePicture, the main picture is visible, and the action asks for
						// enhanced graphics. Otherwise a ListBox of the choices feeds the dialog.
						if (this.pbMainPic.Tag is GamePicture && !loadedGame.bHideMainPicDisplay && action.EnhInputData.bUseEnhancedGraphics)
						{
							choiceOnPicture = true;
							GamePicture gamePicture = this.pbMainPic.Tag as GamePicture;
							// An optional replacement image takes over the Tag and shares the same
							// Choices list, so the entries added below to gamePicture also show on
							// the new picture.
							if (action.EnhInputData.NewImage != string.Empty && action.EnhInputData.NewImage != "No Change")
							{
								GamePicture newPicture = loadedGame.GetGamePictureByName(action.EnhInputData.NewImage);
								if (newPicture != null)
								{
									this.pbMainPic.BackgroundImage = newPicture.GetTheImage();
									newPicture.enhinputdata = action.EnhInputData;
									newPicture.Choices = gamePicture.Choices;
									this.pbMainPic.Tag = newPicture;
								}
							}
							// Choices[0] is always the title line, and the real options follow it.
							gamePicture.Choices.Clear();
							if (loadedGame.PerformTextReplacements(action.CustomChoiceTitle, null, "") != string.Empty)
							{
								gamePicture.Choices.Add(loadedGame.PerformTextReplacements(action.CustomChoiceTitle, null, ""));
							}
							else
							{
								gamePicture.Choices.Add("Please make a selection:");
							}
							foreach (string customChoice in action.CustomChoices)
							{
								gamePicture.Choices.Add(loadedGame.PerformTextReplacements(customChoice, null, ""));
							}
							// Cancel is added when it is allowed, or when no options follow the
							// title (Count of 1). This way the player can always leave.
							if (gamePicture.enhinputdata.bAllowCancel || gamePicture.Choices.Count <= 1)
							{
								gamePicture.Choices.Add("Cancel");
							}
						}
						else
						{
							ListBox choiceList = new ListBox();
							foreach (string customChoice in action.CustomChoices)
							{
								choiceList.Items.Add(loadedGame.PerformTextReplacements(customChoice, null, ""));
							}
							additionalInputFrm = new AdditionalInputFrm(action.InputType, ref choiceList, ref this.lbRoomObjects, ref this.lbCharacters);
							additionalInputFrm.lblTitle.Text = loadedGame.PerformTextReplacements(action.CustomChoiceTitle, null, "");
						}
					}
					else if (action.EnhInputData.bUseEnhancedGraphics && !loadedGame.bHideMainPicDisplay && action.InputType != Action.ActionInputType.Text)
					{
						choiceOnPicture = true;
						GamePicture gamePicture = this.pbMainPic.Tag as GamePicture;
						if (action.EnhInputData.NewImage != string.Empty && action.EnhInputData.NewImage != "No Change")
						{
							GamePicture newPicture = loadedGame.GetGamePictureByName(action.EnhInputData.NewImage);
							if (newPicture != null)
							{
								this.pbMainPic.BackgroundImage = newPicture.GetTheImage();
								newPicture.enhinputdata = action.EnhInputData;
								newPicture.Choices = gamePicture.Choices;
								this.pbMainPic.Tag = newPicture;
							}
						}
						gamePicture.Choices.Clear();
						if (action.CustomChoiceTitle != string.Empty)
						{
							gamePicture.Choices.Add(loadedGame.PerformTextReplacements(action.CustomChoiceTitle, null, ""));
						}
						else
						{
							gamePicture.Choices.Add("Please make a selection:");
						}
						this.GetActionInputs(action.InputType, ref gamePicture.Choices);
						if (gamePicture.enhinputdata.bAllowCancel || gamePicture.Choices.Count <= 1)
						{
							gamePicture.Choices.Add("Cancel");
						}
					}
					else
					{
						// The dialog is given the form's own lists to pick from.
						additionalInputFrm = new AdditionalInputFrm(action.InputType, ref this.lbInventory, ref this.lbRoomObjects, ref this.lbCharacters);
						if (action.CustomChoiceTitle != string.Empty)
						{
							additionalInputFrm.lblTitle.Text = loadedGame.PerformTextReplacements(action.CustomChoiceTitle, null, "");
						}
					}
					if (!loadedGame.bHideMainPicDisplay)
					{
						if (!choiceOnPicture)
						{
							// The dialog is sized to the main picture so that it covers the
							// picture area.
							additionalInputFrm.Width = this.pbMainPic.Width;
							additionalInputFrm.Height = this.pbMainPic.Height;
							additionalInputFrm.Location = this.pbMainPic.PointToScreen(this.pbMainPic.Location);
							if (additionalInputFrm.ShowDialog(this.pbMainPic) != DialogResult.OK)
							{
								return false;
							}
						}
						else
						{
							// The picture's click handling is expected to set
							// selectedEnhancedChoice. Other controls are disabled so that only the
							// picture can answer.
							this.selectedEnhancedChoice = null;
							this.scStatusBar.Enabled = false;
							this.pbMainPic.Enabled = true;
							this.pbRoomThumb.Enabled = false;
							this.picPlayer.Enabled = false;
							this.pbMainPic.Invalidate();
							// This polls rather than blocks: DoEvents keeps the form painting and
							// taking clicks, checking every 100 ms. The bBreakHere flag ends the
							// wait with no choice made, which returns false below.
							while (this.selectedEnhancedChoice == null && !this.bBreakHere)
							{
								Application.DoEvents();
								Thread.Sleep(100);
							}
							(this.pbMainPic.Tag as GamePicture).Choices.Clear();
							this.pbMainPic.Invalidate();
							this.scStatusBar.Enabled = true;
							this.pbMainPic.Enabled = true;
							this.pbRoomThumb.Enabled = true;
							this.picPlayer.Enabled = true;
							// A return from inside try still runs the finally block, but it skips
							// the restart check at the end.
							if (this.selectedEnhancedChoice == null)
							{
								return false;
							}
							// The word Cancel, in any case, counts as cancelling, whether it came
							// from the added entry or from a custom choice with that text.
							if (this.selectedEnhancedChoice.ToString().ToUpper() == "CANCEL")
							{
								return false;
							}
						}
					}
					else
					{
						additionalInputFrm.StartPosition = FormStartPosition.CenterParent;
						if (additionalInputFrm.ShowDialog() != DialogResult.OK)
						{
							return false;
						}
					}
					inputText = string.Empty;
					switch (action.InputType)
					{
					case Action.ActionInputType.Inventory:
					case Action.ActionInputType.VisibleObject:
					case Action.ActionInputType.VisibleObjectInventory:
					case Action.ActionInputType.CustomChoice:
					case Action.ActionInputType.VisibleCharacter:
						if (choiceOnPicture)
						{
							// A picked object or character gives its name, and a plain text choice
							// gives its string.
							GameObject chosenObject = this.selectedEnhancedChoice as GameObject;
							Character chosenCharacter = this.selectedEnhancedChoice as Character;
							if (chosenObject != null)
							{
								inputText = chosenObject.name;
							}
							else if (chosenCharacter != null)
							{
								inputText = chosenCharacter.Charname;
							}
							else
							{
								inputText = this.selectedEnhancedChoice.ToString();
							}
						}
						else
						{
							// With no selected row, inputText stays empty.
							if (additionalInputFrm.dgvItems.SelectedRows.Count > 0)
							{
								GameObject chosenObject = additionalInputFrm.dgvItems.SelectedRows[0].Tag as GameObject;
								Character chosenCharacter = additionalInputFrm.dgvItems.SelectedRows[0].Tag as Character;
								if (chosenObject != null)
								{
									inputText = chosenObject.name;
								}
								else if (chosenCharacter != null)
								{
									inputText = chosenCharacter.Charname;
								}
								else
								{
									inputText = additionalInputFrm.dgvItems.SelectedRows[0].Cells[0].Value.ToString();
								}
							}
						}
						break;
					case Action.ActionInputType.Text:
						inputText = additionalInputFrm.txtInput.Text;
						break;
					}
					// Commands read the player's answer from AdditionalData. The echo below writes
					// it to the main text in bold.
					loadedGame.AdditionalData = inputText;
					GameObject objectByName = loadedGame.GetObjectByName(inputText);
					string echoText = string.Empty;
					if (objectByName != null)
					{
						echoText = objectByName.name;
					}
					else
					{
						echoText = inputText;
					}
					TextHandlers.AddTextToRTF(ref this.rtMain, ref loadedGame, echoText + "\r\n", Color.Black, FontStyle.Bold);
				}
				bool conditionsPassed = true;
				// In fail-on-first mode the conditions run in order, and the first one that fails
				// runs its FailCommands and stops the loop. The action then runs its own
				// FailCommands.
				if (action.bConditionFailOnFirst)
				{
					for (int i = 0; i < action.Conditions.Count; i++)
					{
						Condition condition = (Condition)action.Conditions[i];
						if (!this.RunCondition(condition, inputText, action.InputType, targetObject, ref action, null))
						{
							conditionsPassed = false;
							this.RunCommand(ref condition.FailCommands, targetObject, inputText, ref action, null);
							break;
						}
						// A condition whose only check is a loop or for-each type does not have
						// its PassCommands run from this loop.
						if (condition.Checks.Count == 1)
						{
							Condition.ConditionType condType = ((Check)condition.Checks[0]).CondType;
							if (condType == Condition.ConditionType.LoopWhile || condType == Condition.ConditionType.ForeachRoomDo || condType == Condition.ConditionType.ForeachRoomInRoomExitsDo || condType == Condition.ConditionType.ForeachCharDo || condType == Condition.ConditionType.ForeachObjectInGroupDo || condType == Condition.ConditionType.ForeachObjectInContainerDo || condType == Condition.ConditionType.ForeachObjectInCharDo || condType == Condition.ConditionType.ForeachObjectInPlayerDo || condType == Condition.ConditionType.ForeachObjectInRoomDo || condType == Condition.ConditionType.ForeachObjectDo)
							{
								continue;
							}
						}
						this.RunCommand(ref condition.PassCommands, targetObject, inputText, ref action, null);
					}
				}
				else
				{
					// In the other mode every condition is evaluated and runs its own pass or fail
					// list. The action passes if at least one condition passed, or if there are no
					// conditions at all.
					conditionsPassed = false;
					if (action.Conditions.Count != 0)
					{
						for (int i = 0; i < action.Conditions.Count; i++)
						{
							Condition condition = (Condition)action.Conditions[i];
							bool passed = this.RunCondition(condition, inputText, action.InputType, targetObject, ref action, null);
							if (passed)
							{
								conditionsPassed = passed;
								this.RunCommand(ref condition.PassCommands, targetObject, inputText, ref action, null);
							}
							else
							{
								this.RunCommand(ref condition.FailCommands, targetObject, inputText, ref action, null);
							}
						}
					}
					else
					{
						conditionsPassed = true;
					}
				}
				// The action's own command lists run after the conditions' lists.
				if (conditionsPassed)
				{
					this.RunCommand(ref action.PassCommands, targetObject, inputText, ref action, null);
				}
				else
				{
					this.RunCommand(ref action.FailCommands, targetObject, inputText, ref action, null);
				}
			}
			finally
			{
				this.iActionDepth--;
				// The input dialog, shown modally, is disposed once its answer has been read.
				if (additionalInputFrm != null)
					additionalInputFrm.Dispose();
				// The Save menu item is re-enabled here. Any exception this throws is swallowed so
				// that it cannot escape the finally block.
				try
				{
					this.menuItemSave.Enabled = true;
				}
				catch
				{
				}
			}
			// CT_RestartGame only raises the flag; the restart runs once the outermost action
			// has finished its commands.
			if (this.bRestartGame && this.iActionDepth == 0 && loadedGame != null)
			{
				this.bRestartGame = false;
				this.RestartGame();
			}
			return true;
		}

		/// <summary>
		/// On a right-click over an item, the handler selects it and rebuilds cmDynamic from that
		/// object's actions. menuTarget records which list opened the menu. A click on empty space
		/// (index -1) does nothing.
		/// </summary>
		private void lbRoomObjects_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				int num = this.lbRoomObjects.IndexFromPoint(e.X, e.Y);
				if (num != -1)
				{
					this.lbRoomObjects.SelectedIndex = num;
					this.cmDynamic.Items.Clear();
					GameObject gameObject = this.lbRoomObjects.Items[num] as GameObject;
					this.AddDynamicActionsToPopup(gameObject.Actions, "None", null);
					this.menuTarget = MenuTarget.RoomObject;
					this.cmDynamic.Show(this.lbRoomObjects, e.X, e.Y);
				}
			}
		}

		/// <summary>
		/// Builds the menu tree recursively. Active actions whose actionparent equals parentName
		/// are added at this level, then the whole list is searched again for their children.
		/// Top-level actions use the parent name "None". For example, "Open" with parent "None"
		/// goes in cmDynamic, and "Carefully" with parent "Open" goes under it. Names longer than
		/// two characters that start with "&lt;&lt;" are left out.
		/// </summary>
		private void AddDynamicActionsToPopup(ArrayList actions, string parentName, ToolStripMenuItem parentItem)
		{
			for (int num = 0; num < actions.Count; num++)
			{
				Action action = (Action)actions[num];
				if (action.bActive)
				{
					// Names of two characters or fewer never reach Substring, so a short name
					// cannot throw.
					if (action.name.Length <= 2 || !(action.name.Substring(0, 2) == "<<"))
					{
						if (action.actionparent == parentName)
						{
							string text = action.name;
							// The displayed text can come from an override name after
							// replacements. Children are still matched on the action's real name.
							if (action.overridename != string.Empty)
							{
								text = loadedGame.PerformTextReplacements(action.overridename, null, "");
							}
							ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(text);
							toolStripMenuItem.Tag = action;
							// Each item holds its Action in Tag for the click handler.
							toolStripMenuItem.Click += new EventHandler(ObjectActionMenuItem_Click);
							if (parentItem != null)
							{
								parentItem.DropDownItems.Add(toolStripMenuItem);
							}
							else
							{
								this.cmDynamic.Items.Add(toolStripMenuItem);
							}
							this.AddDynamicActionsToPopup(actions, action.name, toolStripMenuItem);
						}
					}
				}
			}
		}

		private void lbInventory_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				int num = this.lbInventory.IndexFromPoint(e.X, e.Y);
				if (num != -1)
				{
					this.lbInventory.SelectedIndex = num;
					this.cmDynamic.Items.Clear();
					GameObject gameObject = this.lbInventory.Items[num] as GameObject;
					this.AddDynamicActionsToPopup(gameObject.Actions, "None", null);
					this.menuTarget = MenuTarget.Inventory;
					this.cmDynamic.Show(this.lbInventory, e.X, e.Y);
				}
			}
		}

		/// <summary>
		/// Entries in the character list may be characters or objects, and the menu is built from
		/// whichever type the selected item is. An entry of neither type shows no menu.
		/// </summary>
		private void lbCharacters_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				int num = this.lbCharacters.IndexFromPoint(e.X, e.Y);
				if (num != -1)
				{
					this.lbCharacters.SelectedIndex = num;
					this.cmDynamic.Items.Clear();
					Character character = this.lbCharacters.SelectedItem as Character;
					GameObject gameObject = this.lbCharacters.SelectedItem as GameObject;
					ArrayList arrayList = null;
					if (character != null)
					{
						arrayList = character.Actions;
					}
					else if (gameObject != null)
					{
						arrayList = gameObject.Actions;
					}
					if (arrayList != null)
					{
						this.AddDynamicActionsToPopup(arrayList, "None", null);
						this.menuTarget = MenuTarget.Character;
						this.cmDynamic.Show(this.lbCharacters, e.X, e.Y);
					}
				}
			}
		}

		/// <summary>
		/// Runs the clicked item's action for the selected character-list entry. After it
		/// completes, the handler advances the turn count, echoes the entry and the choice, and
		/// refreshes the display. The bSkipTurnTimers flag, once set, skips one round of timers and
		/// the status bar refresh, and is then cleared.
		/// </summary>
		private void CharacterActionMenuItem_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
			Character character = this.lbCharacters.SelectedItem as Character;
			GameObject gameObject = this.lbCharacters.SelectedItem as GameObject;
			Action action = null;
			if (character != null)
			{
				action = (toolStripMenuItem.Tag as Action);
			}
			else if (gameObject != null)
			{
				action = (toolStripMenuItem.Tag as Action);
			}
			// If the selected entry is neither a character nor an object, action stays null and
			// nothing happens.
			if (action != null)
			{
				this.IncrementTurnCount();
				TextHandlers.AddTextToRTF(ref this.rtMain, ref loadedGame, this.lbCharacters.SelectedItem.ToString() + " - " + toolStripMenuItem.Text + "\r\n", Color.Black, FontStyle.Bold);
				if (this.RunAction(ref action, null))
				{
					if (bSkipTurnTimers)
					{
						bSkipTurnTimers = false;
						this.UpdateActionIcons();
						this.RefreshInventory();
						this.RefreshRoomObjects();
						this.RefreshCharacterListSilently();
					}
					else
					{
						this.RunTimers();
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
		/// The bounds are strict, so a point on an edge is outside. For example, with Left 0 and
		/// Right 10, X 0 and X 10 both give false.
		/// </summary>
		private bool IsPointInRectangle(Point point, Rectangle rectangle)
		{
			bool result = false;
			if (point.X > rectangle.Left && point.X < rectangle.Right && point.Y > rectangle.Top && point.Y < rectangle.Bottom)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Converts room references held as names into room UniqueID strings. A value that already
		/// parses as a Guid is kept unchanged.
		/// </summary>
		private void ResolveRoomNamesToIds()
		{
			foreach (GameObject gameObject in loadedGame.ObjectList)
			{
				if (gameObject.locationtype == GameObject.LocationType.InLocation)
				{
					try
					{
						// The Guid constructor throws on text that is not a Guid, and the catch
						// block treats such text as a room name.
						Guid guid = new Guid(gameObject.locationname);
					}
					catch
					{
						// A name that matches no room is left as it is.
						if (loadedGame.GetRoomByName(ref gameObject.locationname) != null)
						{
							gameObject.locationname = loadedGame.GetRoomByName(ref gameObject.locationname).UniqueID.ToString();
						}
					}
				}
			}
			foreach (Character character in loadedGame.CharacterList)
			{
				// A character placed at "<None>" or with an empty room is moved to the void room's
				// Guid.
				if (character.CurrentRoom == "<None>")
				{
					character.CurrentRoom = Room.VoidRoomGuid.ToString();
				}
				else
				{
					try
					{
						Guid guid = new Guid(character.CurrentRoom);
					}
					catch
					{
						if (character.CurrentRoom != string.Empty)
						{
							if (loadedGame.GetRoomByName(ref character.CurrentRoom) != null)
							{
								character.CurrentRoom = loadedGame.GetRoomByName(ref character.CurrentRoom).UniqueID.ToString();
							}
						}
						else
						{
							character.CurrentRoom = Room.VoidRoomGuid.ToString();
						}
					}
				}
			}
		}

		/// <summary>
		/// The save dialog is shown first, and cancelling it writes nothing. The save captures the
		/// character, object, room, variable, timer and status bar lists, the player, the object
		/// version number, and the game's file path.
		/// </summary>
		private void menuItemSave_Click(object sender, EventArgs e)
		{
			if (this.saveGameDialog.ShowDialog() != DialogResult.Cancel)
			{
				SaveData saveData = new SaveData();
				saveData.versionnumber = Game.ObjectVersionNumber;
				saveData.originalfilename = this.strGameFilePath;
				saveData.CharacterList = loadedGame.CharacterList;
				saveData.ObjectList = loadedGame.ObjectList;
				saveData.RoomList = loadedGame.RoomList;
				saveData.ThePlayer = loadedGame.ThePlayer;
				saveData.VariableList = loadedGame.VariableList;
				saveData.TimerList = loadedGame.TimerList;
				saveData.StatusBarList = loadedGame.StatusBarItems;
				string fileName = this.saveGameDialog.FileName;
				// An existing save is first copied to a ".bak" file beside it and then removed.
				if (File.Exists(fileName))
				{
					File.Copy(fileName, fileName + ".bak", true);
					File.Delete(fileName);
				}
				// The data is serialised into a temporary file. That raw text is kept in
				// strLastSavedState, then EncDec writes the encrypted copy to the chosen path, and
				// the temporary file is deleted.
				string tempFileName = Path.GetTempFileName();
				StreamWriter streamWriter = new StreamWriter(tempFileName);
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				binaryFormatter.Serialize(streamWriter.BaseStream, saveData);
				streamWriter.Close();
				this.strLastSavedState = File.ReadAllText(tempFileName);
				EncDec.Encrypt(tempFileName, fileName, this.strEncryptionKey);
				File.Delete(tempFileName);
			}
		}
	}
}
