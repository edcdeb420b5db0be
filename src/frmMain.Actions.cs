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

		private bool CompareVariable(string variableName, string comparison, string rightExpression)
		{
			bool result = true;
			GameVariable gameVariable = loadedGame.GetVariableByName(variableName);
			if (gameVariable != null)
			{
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
								result = String.Compare(rightValue, dateTime.ToString("dddd", Game.myDTFI), true) == 0;
							}
							else if (comparison == "Hour Equals")
							{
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
				loadedGame.AdditionalData = "";
				bool flag = false;
				if (this.pbMainPic.Tag == null)
				{
					GamePicture gamePicture0 = new GamePicture();
					gamePicture0.enhinputdata = action.EnhInputData;
					this.pbMainPic.Tag = gamePicture0;
				}
				else if (this.pbMainPic.Tag is GamePicture)
				{
					(this.pbMainPic.Tag as GamePicture).enhinputdata = action.EnhInputData;
				}
				if (action.InputType != Action.ActionInputType.None)
				{
					if (action.InputType == Action.ActionInputType.CustomChoice)
					{
						if (this.pbMainPic.Tag is GamePicture && !loadedGame.bHideMainPicDisplay && action.EnhInputData.bUseEnhancedGraphics)
						{
							flag = true;
							GamePicture gamePicture2 = this.pbMainPic.Tag as GamePicture;
							if (action.EnhInputData.NewImage != string.Empty && action.EnhInputData.NewImage != "No Change")
							{
								GamePicture gamePictureByName2 = loadedGame.GetGamePictureByName(action.EnhInputData.NewImage);
								if (gamePictureByName2 != null)
								{
									this.pbMainPic.BackgroundImage = gamePictureByName2.GetTheImage();
									gamePictureByName2.enhinputdata = action.EnhInputData;
									gamePictureByName2.Choices = gamePicture2.Choices;
									this.pbMainPic.Tag = gamePictureByName2;
								}
							}
							gamePicture2.Choices.Clear();
							if (loadedGame.PerformTextReplacements(action.CustomChoiceTitle, null, "") != string.Empty)
							{
								gamePicture2.Choices.Add(loadedGame.PerformTextReplacements(action.CustomChoiceTitle, null, ""));
							}
							else
							{
								gamePicture2.Choices.Add("Please make a selection:");
							}
							foreach (string customChoice3 in action.CustomChoices)
							{
								gamePicture2.Choices.Add(loadedGame.PerformTextReplacements(customChoice3, null, ""));
							}
							if (gamePicture2.enhinputdata.bAllowCancel || gamePicture2.Choices.Count <= 1)
							{
								gamePicture2.Choices.Add("Cancel");
							}
						}
						else
						{
							ListBox listBox2 = new ListBox();
							foreach (string customChoice2 in action.CustomChoices)
							{
								listBox2.Items.Add(loadedGame.PerformTextReplacements(customChoice2, null, ""));
							}
							additionalInputFrm = new AdditionalInputFrm(action.InputType, ref listBox2, ref this.lbRoomObjects, ref this.lbCharacters);
							additionalInputFrm.lblTitle.Text = loadedGame.PerformTextReplacements(action.CustomChoiceTitle, null, "");
						}
					}
					else if (action.EnhInputData.bUseEnhancedGraphics && !loadedGame.bHideMainPicDisplay && action.InputType != Action.ActionInputType.Text)
					{
						flag = true;
						GamePicture gamePicture1 = this.pbMainPic.Tag as GamePicture;
						if (action.EnhInputData.NewImage != string.Empty && action.EnhInputData.NewImage != "No Change")
						{
							GamePicture gamePictureByName = loadedGame.GetGamePictureByName(action.EnhInputData.NewImage);
							if (gamePictureByName != null)
							{
								this.pbMainPic.BackgroundImage = gamePictureByName.GetTheImage();
								gamePictureByName.enhinputdata = action.EnhInputData;
								gamePictureByName.Choices = gamePicture1.Choices;
								this.pbMainPic.Tag = gamePictureByName;
							}
						}
						gamePicture1.Choices.Clear();
						if (action.CustomChoiceTitle != string.Empty)
						{
							gamePicture1.Choices.Add(loadedGame.PerformTextReplacements(action.CustomChoiceTitle, null, ""));
						}
						else
						{
							gamePicture1.Choices.Add("Please make a selection:");
						}
						this.GetActionInputs(action.InputType, ref gamePicture1.Choices);
						if (gamePicture1.enhinputdata.bAllowCancel || gamePicture1.Choices.Count <= 1)
						{
							gamePicture1.Choices.Add("Cancel");
						}
					}
					else
					{
						additionalInputFrm = new AdditionalInputFrm(action.InputType, ref this.lbInventory, ref this.lbRoomObjects, ref this.lbCharacters);
						if (action.CustomChoiceTitle != string.Empty)
						{
							additionalInputFrm.lblTitle.Text = loadedGame.PerformTextReplacements(action.CustomChoiceTitle, null, "");
						}
					}
					if (!loadedGame.bHideMainPicDisplay)
					{
						if (!flag)
						{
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
							this.selectedEnhancedChoice = null;
							this.scStatusBar.Enabled = false;
							this.pbMainPic.Enabled = true;
							this.pbRoomThumb.Enabled = false;
							this.picPlayer.Enabled = false;
							this.pbMainPic.Invalidate();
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
							if (this.selectedEnhancedChoice == null)
							{
								return false;
							}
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
						if (flag)
						{
							GameObject gameObject3 = this.selectedEnhancedChoice as GameObject;
							Character character = this.selectedEnhancedChoice as Character;
							if (gameObject3 != null)
							{
								inputText = gameObject3.name;
							}
							else if (character != null)
							{
								inputText = character.Charname;
							}
							else
							{
								inputText = this.selectedEnhancedChoice.ToString();
							}
						}
						else
						{
							if (additionalInputFrm.dgvItems.SelectedRows.Count > 0)
							{
								GameObject gameObject4 = additionalInputFrm.dgvItems.SelectedRows[0].Tag as GameObject;
								Character character2 = additionalInputFrm.dgvItems.SelectedRows[0].Tag as Character;
								if (gameObject4 != null)
								{
									inputText = gameObject4.name;
								}
								else if (character2 != null)
								{
									inputText = character2.Charname;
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
					loadedGame.AdditionalData = inputText;
					GameObject objectByName = loadedGame.GetObjectByName(inputText);
					string text2 = string.Empty;
					if (objectByName != null)
					{
						text2 = objectByName.name;
					}
					else
					{
						text2 = inputText;
					}
					TextHandlers.AddTextToRTF(ref this.rtMain, ref loadedGame, text2 + "\r\n", Color.Black, FontStyle.Bold);
				}
				bool flag2 = true;
				if (action.bConditionFailOnFirst)
				{
					for (int num = 0; num < action.Conditions.Count; num++)
					{
						Condition condition = (Condition)action.Conditions[num];
						if (!this.RunCondition(condition, inputText, action.InputType, targetObject, ref action, null))
						{
							flag2 = false;
							this.RunCommand(ref condition.FailCommands, targetObject, inputText, ref action, null);
							break;
						}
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
					flag2 = false;
					if (action.Conditions.Count != 0)
					{
						for (int num2 = 0; num2 < action.Conditions.Count; num2++)
						{
							Condition condition2 = (Condition)action.Conditions[num2];
							bool flag3 = this.RunCondition(condition2, inputText, action.InputType, targetObject, ref action, null);
							if (flag3)
							{
								flag2 = flag3;
								this.RunCommand(ref condition2.PassCommands, targetObject, inputText, ref action, null);
							}
							else
							{
								this.RunCommand(ref condition2.FailCommands, targetObject, inputText, ref action, null);
							}
						}
					}
					else
					{
						flag2 = true;
					}
				}
				if (flag2)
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

		private void AddDynamicActionsToPopup(ArrayList actions, string parentName, ToolStripMenuItem parentItem)
		{
			for (int num = 0; num < actions.Count; num++)
			{
				Action action = (Action)actions[num];
				if (action.bActive)
				{
					if (action.name.Length <= 2 || !(action.name.Substring(0, 2) == "<<"))
					{
						if (action.actionparent == parentName)
						{
							string text = action.name;
							if (action.overridename != string.Empty)
							{
								text = loadedGame.PerformTextReplacements(action.overridename, null, "");
							}
							ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(text);
							toolStripMenuItem.Tag = action;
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

		private bool IsPointInRectangle(Point point, Rectangle rectangle)
		{
			bool result = false;
			if (point.X > rectangle.Left && point.X < rectangle.Right && point.Y > rectangle.Top && point.Y < rectangle.Bottom)
			{
				result = true;
			}
			return result;
		}

		private void ResolveRoomNamesToIds()
		{
			foreach (GameObject gameObject2 in loadedGame.ObjectList)
			{
				if (gameObject2.locationtype == GameObject.LocationType.InLocation)
				{
					try
					{
						Guid guid = new Guid(gameObject2.locationname);
					}
					catch
					{
						if (loadedGame.GetRoomByName(ref gameObject2.locationname) != null)
						{
							gameObject2.locationname = loadedGame.GetRoomByName(ref gameObject2.locationname).UniqueID.ToString();
						}
					}
				}
			}
			foreach (Character character in loadedGame.CharacterList)
			{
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
				if (File.Exists(fileName))
				{
					File.Copy(fileName, fileName + ".bak", true);
					File.Delete(fileName);
				}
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
