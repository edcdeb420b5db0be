/*
 * Runs a game's scripted command lists against the game loaded in the main form and changes the
 * game's variables, objects, rooms, characters, timers, pictures, sound and output text to match.
 * RunCommand walks a list of Command and Condition entries in order. A condition is tested with
 * RunCondition, and its pass or fail list runs through a recursive call. A command first has its
 * three parts and its text run through PerformTextReplacements, then a switch on its type
 * dispatches it. The helper methods above RunCommand read custom properties, change them, and
 * store values into scalar, array or nested list slots of a variable. GameDataBinder limits which
 * types an imported variable file may rebuild. Form fields such as loadedGame, bBreakHere,
 * bRunningTimer, bResetTimer and selectedEnhancedChoice are shared across these calls, and a null
 * loadedGame stops a list at its next command.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Xml.Serialization;
using RagsLib;
using System.Reflection;
using AxWMPLib;
using System.Threading;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Resources;
using System.Data.SqlServerCe;
using RagsLib.Objects;
using Action = RagsLib.Action;

namespace Rags
{
	public partial class frmMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Binder used when reading exported game data back in. It resolves each serialized type
		/// name and rejects any type that IsAllowedType does not accept, so a file can only rebuild
		/// the game's own types and a short list of plain types and collections. Saves and game
		/// files of the encrypted format are read through it too.
		/// </summary>
		private sealed class GameDataBinder : SerializationBinder
		{
			/// <summary>
			/// Tries the type name with the assembly name the stream recorded. If that does not
			/// resolve, it looks up the bare type name in the assembly that holds GameVariable, so
			/// a game library type still binds when the recorded assembly name does not resolve. A
			/// type that is found but rejected, or not found at all, raises SerializationException,
			/// and that aborts the whole Deserialize call.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				// With throwOnError set to false, Type.GetType returns null for a name it cannot
				// resolve instead of throwing, which lets the fallback lookup below run.
				Type t = Type.GetType(typeName + ", " + assemblyName, false);
				if(t == null)
				{
					// This fallback searches only the game library's assembly, so it can only
					// produce that assembly's own types, and those pass IsAllowedType at once
					// through its assembly test.
					t = typeof(GameVariable).Assembly.GetType(typeName, false);
				}
				// The whitelist is checked after the type is found, so the fallback lookup cannot
				// bring in a type the list would refuse.
				if(t != null && IsAllowedType(t))
				{
					return t;
				}
				// The message names the refused type. LoadDataFrom catches this as a general
				// failure and reports only that the data could not be loaded.
				throw new SerializationException("Unexpected type in game data: " + typeName);
			}

			/// <summary>
			/// Recursive whitelist. Arrays are judged by their element type. Generic types are
			/// limited to List, Dictionary and KeyValuePair (and a Dictionary's default comparer),
			/// and every type argument must itself pass. For example, List&lt;GameVariable&gt;
			/// passes, but a List of some outside type fails at its argument.
			/// </summary>
			private static bool IsAllowedType(Type t)
			{
				// A jagged array such as GameVariable[][] recurses twice and ends up judged by
				// GameVariable alone. The array rank adds no restriction of its own.
				if(t.IsArray)
				{
					return IsAllowedType(t.GetElementType());
				}
				// Generic types are handled completely inside this branch and never reach the
				// plain type test at the end. So List<T> is accepted because of the definition
				// check, not because of its assembly.
				if(t.IsGenericType)
				{
					Type def = t.GetGenericTypeDefinition();
					// The comparer entry is the generic definition of the runtime type behind
					// EqualityComparer<string>.Default. A serialized Dictionary records that
					// comparer type, so without this entry no Dictionary with string keys could be
					// rebuilt.
					if(def != typeof(System.Collections.Generic.List<>) && def != typeof(System.Collections.Generic.Dictionary<,>) && def != typeof(System.Collections.Generic.KeyValuePair<,>)
						&& def != System.Collections.Generic.EqualityComparer<string>.Default.GetType().GetGenericTypeDefinition())
					{
						return false;
					}
					// Each type argument is checked in turn, and the first failure refuses the
					// whole type. For example, Dictionary<string, List<object>> passes through
					// string, then List<object>, then object.
					foreach(Type arg in t.GetGenericArguments())
					{
						if(!IsAllowedType(arg))
						{
							return false;
						}
					}
					// Reached only after the definition and every argument have passed.
					return true;
				}
				// Besides types from the game library, only primitives, enums and a few plain
				// framework types are allowed. object, ArrayList and Hashtable are on the list
				// because game variables hold their values in untyped collections, Font and Color
				// because games and saves hold them.
				return t.Assembly == typeof(GameVariable).Assembly || t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(DateTime)
					|| t == typeof(Guid) || t == typeof(decimal) || t == typeof(object) || t == typeof(ArrayList) || t == typeof(Hashtable)
					|| t == typeof(Font) || t == typeof(Color);
			}
		}

		/// <summary>
		/// Searches the list for a property whose Name matches exactly, including case, and returns
		/// the Value of the first match. When nothing matches it returns an empty string, not null.
		/// Callers pass that empty string on, so a missing property clears a string variable and
		/// makes a numeric conversion fail. Every entry is cast to CustomProperty by the foreach,
		/// so any other kind of entry would throw InvalidCastException.
		/// </summary>
		private string GetCustomPropertyValue(IList properties, string propertyName)
		{
			// The foreach casts each entry. This differs from ChangeObjectCustomProperty, which
			// skips entries that are not a CustomProperty.
			foreach(CustomProperty tmpProp in properties)
			{
				if(tmpProp.Name == propertyName)
				{
					return tmpProp.Value;
				}
			}
			// An empty string is returned both for a missing property and for one whose value is
			// empty, so callers cannot tell the two cases apart.
			return string.Empty;
		}

		/// <summary>
		/// Stores a property value into the variable named by strVarName. The name's index parts
		/// choose the slot: no outer index means the scalar field, an outer index alone means
		/// VarArray at that index, and both indexes mean the element inside the ArrayList held at
		/// the outer index. Only STRING and DOUBLE variables, with their array forms, are handled.
		/// A variable of any other type is left unchanged. strSource only labels the debug message.
		/// </summary>
		private void AssignVariableFromProperty(GameVariable tmpVar, string strVarName, string strValue, string strSource)
		{
			// Both index helpers return -1 when the name carries no such index. The switch below
			// relies on -1 as its "not indexed" signal.
			int varIndex = GetArrayVarIndexFromName(strVarName);
			int varInnerIndex = GetArrayVarInnerIndexFromName(strVarName);
			// The switch does not test whether the name's index form matches the variable's type.
			// An indexed name on a STRING variable still writes into VarArray.
			switch(tmpVar.vartype)
			{
				case GameVariable.VarType.STRING:
				case GameVariable.VarType.STRING_ARRAY:
				{
					// A string value is stored as given at every level, with no conversion.
					if(varIndex == -1)
					{
						tmpVar.sString = strValue;
					}
					else if(varInnerIndex == -1)
					{
						tmpVar.VarArray[varIndex] = strValue;
					}
					else
					{
						((ArrayList)tmpVar.VarArray[varIndex])[varInnerIndex] = strValue;
					}
					break;
				}
				// The scalar and array slots get the value as a number. Nested list slots get the
				// raw string, as the game file gives them.
				case GameVariable.VarType.DOUBLE:
				case GameVariable.VarType.DOUBLE_ARRAY:
				{
					try
					{
						if(varIndex == -1)
						{
							tmpVar.dNumType = Convert.ToDouble(strValue);
						}
						else if(varInnerIndex == -1)
						{
							tmpVar.VarArray[varIndex] = Convert.ToDouble(strValue);
						}
						else
						{
							((ArrayList)tmpVar.VarArray[varIndex])[varInnerIndex] = strValue;
						}
					}
					catch
					{
						// A failed conversion leaves the variable unchanged. The error is recorded
						// only while the debug window is open, and otherwise it is dropped without
						// notice.
						if(debugDataForm != null)
						{
							debugDataForm.AddErrorData("ERROR: Set Variable with " + strSource + " Property Value " + strValue + " is not a valid number.");
						}
					}
					break;
				}
			}
		}

		/// <summary>
		/// Finds the first property whose name matches exactly and hands it, the operation and the
		/// value to perform_math_custom_property, which changes it in place. The `as` cast skips
		/// entries that are not a CustomProperty instead of throwing. Only the first match is
		/// changed, because the loop stops there. When no property matches, nothing happens and no
		/// error is raised.
		/// </summary>
		private void ChangeObjectCustomProperty(IList properties, string propertyName, string strOperation, string strValue, bool bEvaluate)
		{
			for(int i = 0; i < properties.Count; i++)
			{
				CustomProperty tmpProp = properties[i] as CustomProperty;
				if(tmpProp != null && tmpProp.Name == propertyName)
				{
					// In the JS form of the property commands, the value text is first evaluated
					// as an expression, and the text of the result replaces it. For example, "2*3"
					// becomes "6" before the operation is applied.
					if(bEvaluate)
					{
						object oResult = null;
						MathEval.EvaluateString(ref oResult, strValue);
						strValue = oResult.ToString();
					}
					// The property is passed by ref to a local copy of the reference. The loop
					// then ends, so a second property with the same name is never touched.
					perform_math_custom_property(ref tmpProp, strOperation, strValue);
					break;
				}
			}
		}

		/// <summary>
		/// "Ignore" on the end-of-game dialog: the ended game is already unloaded, and the player
		/// goes on regardless by opening another game. The open dialog is posted, so it comes up
		/// once the running command list has finished and that list still sees no game.
		/// </summary>
		private void tsbGameRegardless_Click(object sender, EventArgs e)
		{
			// BeginInvoke posts the open handler to the form's message queue instead of calling it
			// now. The file dialog therefore appears only after the command list that ended the
			// game has returned.
			BeginInvoke(new EventHandler(menuItemOpen_Click), new object[] { sender, e });
		}

		/// <summary>
		/// Runs each entry of CommandsToRun in order and returns bReturn. bReturn becomes true when
		/// CT_GameWin is reached in this list, which returns at once. It also takes the result of
		/// each nested pass or fail list, so a true from a nested list lasts only until a later
		/// condition runs its own list. An early return of false ends only the current list. A
		/// parent list that ran this one as pass or fail commands goes on with its next entry. The
		/// exception is an unloaded game, which every list checks before each command.
		/// </summary>
		private bool RunCommand(ref ArrayList CommandsToRun, GameObject grabObj, string strX, ref Action ActionToRun, object UserInput)
		{
			// Stays false unless a nested list or CT_GameWin sets it. An empty list returns false.
			bool bReturn = false;
			for(int n = 0; n < CommandsToRun.Count; n++)
			{
				// Each entry is either a Command or a Condition. An entry that is neither leaves
				// both casts null and is skipped.
				Command tmpCommand = CommandsToRun[n] as Command;
				Condition tmpCondition = CommandsToRun[n] as Condition;
				if(tmpCondition != null)
				{
					// RunCondition receives the action's input type and the action itself by ref,
					// so it can change the action that later entries see.
					if(!RunCondition(tmpCondition, strX, ActionToRun.InputType, grabObj, ref ActionToRun, UserInput))
					{
						bReturn = RunCommand(ref tmpCondition.FailCommands, grabObj, strX, ref ActionToRun, UserInput);
					}
					else
					{
						bool bSkipPass = false;
						// When a condition's only check is a loop or foreach type, a true result
						// does not run PassCommands from here. With two or more checks, the pass
						// list runs as it does for any other condition.
						if(tmpCondition.Checks.Count == 1)
						{
							switch(((Check)tmpCondition.Checks[0]).CondType)
							{
								case Condition.ConditionType.LoopWhile:
								case Condition.ConditionType.ForeachRoomDo:
								case Condition.ConditionType.ForeachRoomInRoomExitsDo:
								case Condition.ConditionType.ForeachCharDo:
								case Condition.ConditionType.ForeachObjectInGroupDo:
								case Condition.ConditionType.ForeachObjectInContainerDo:
								case Condition.ConditionType.ForeachObjectInCharDo:
								case Condition.ConditionType.ForeachObjectInPlayerDo:
								case Condition.ConditionType.ForeachObjectInRoomDo:
								case Condition.ConditionType.ForeachObjectDo:
									bSkipPass = true;
									break;
							}
						}
						// Every condition that is not a single loop or foreach check runs its pass
						// list here through the same method, one level deeper.
						if(!bSkipPass)
						{
							bReturn = RunCommand(ref tmpCondition.PassCommands, grabObj, strX, ref ActionToRun, UserInput);
						}
					}
				}
				else if(tmpCommand != null)
				{
					// Checked before each command, because CT_EndGame can unload the game partway
					// through a list. Every list on the way back up then stops at its next
					// command.
					if(loadedGame == null)
					{
						return false;
					}
					// The first three strings come from command parts two to four, and strX4 comes
					// from the command text. All four pass through the game's text replacement
					// with the player's input. Some cases below replace their part once more
					// before using it.
					string strX1 = loadedGame.PerformTextReplacements(tmpCommand.CommandPart2, UserInput, "");
					string strX2 = loadedGame.PerformTextReplacements(tmpCommand.CommandPart3, UserInput, "");
					string strX3 = loadedGame.PerformTextReplacements(tmpCommand.CommandPart4, UserInput, "");
					string strX4 = loadedGame.PerformTextReplacements(tmpCommand.CommandText, UserInput, "");
					if(debugDataForm != null)
					{
						// The execution log records the type and the three replaced parts before
						// the command runs, so a command that fails still appears in the log.
						debugDataForm.AddExecutionData("COMMAND: " + tmpCommand.cmdtype.ToString() + ":" + strX1 + ":" + strX2 + ":" + strX3 + " Executing", false);
					}
					// Any exception thrown by one command is caught at the end of this try and
					// reported with a message box. The loop then moves on to the next entry
					// instead of ending the list.
					try
					{
						switch(tmpCommand.cmdtype)
						{
							// Yes quits the program. Ignore unloads the game and then calls the
							// handler of the "game regardless" toolbar button. Any other result
							// just unloads the game. After either unload, loadedGame is null, so
							// the next command in the list returns false.
							case Command.CommandType.CT_EndGame:
							{
								// The ending text is written to the output before the modal dialog
								// opens, so the player can read it behind the dialog.
								TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, strX4 + "\r\n");
								EndGameDialog dlgEnd = new EndGameDialog();
								// ShowDialog blocks this list until the player answers, and the
								// result decides whether the program quits, the game unloads, or
								// the game unloads and the open dialog follows.
								System.Windows.Forms.DialogResult dlgResult = dlgEnd.ShowDialog();
								if(dlgResult == System.Windows.Forms.DialogResult.Yes)
								{
									bQuitting = true;
									menuItemExit_Click(null, null);
									return false;
								}
								else if(dlgResult == System.Windows.Forms.DialogResult.Ignore)
								{
									// The path is cleared and panel4 is disabled together with the
									// game, so the form does not keep offering play for a game
									// that is gone.
									loadedGame = null;
									strGameFilePath = "";
									panel4.Enabled = false;
									tsbGameRegardless_Click(null, null);
								}
								else
								{
									loadedGame = null;
									strGameFilePath = "";
									panel4.Enabled = false;
								}
								break;
							}
							// Picks a random member of the item group named by strX2 and stores
							// its name in the variable's string field. Next(0, Count) has an
							// exclusive upper bound, so a group of three members gives indexes 0
							// to 2. An empty group stores an empty string. A variable that is not
							// found leaves everything unchanged, and any index in strX1 is
							// ignored.
							case Command.CommandType.CT_SetVarRndClass:
							{
								GameVariable tmpVar = loadedGame.GetVariableByName(strX1);
								System.Collections.Generic.List<string> classnames;
								if(tmpVar != null)
								{
									classnames = new System.Collections.Generic.List<string>();
									FillGroupMembers(ref classnames, strX2, GroupKind.Item);
									if(classnames.Count > 0)
									{
										tmpVar.sString = classnames[randomGenerator.Next(0, classnames.Count)];
									}
									else
									{
										tmpVar.sString = string.Empty;
									}
								}
								break;
							}
							// Works like the class case above, but the candidate names come from
							// the group kind GroupKind.Media.
							case Command.CommandType.CT_SetVarRndEnum:
							{
								GameVariable tmpVar = loadedGame.GetVariableByName(strX1);
								System.Collections.Generic.List<string> enumnames;
								if(tmpVar != null)
								{
									enumnames = new System.Collections.Generic.List<string>();
									FillGroupMembers(ref enumnames, strX2, GroupKind.Media);
									if(enumnames.Count > 0)
									{
										tmpVar.sString = enumnames[randomGenerator.Next(0, enumnames.Count)];
									}
									else
									{
										tmpVar.sString = string.Empty;
									}
								}
								break;
							}
							// Names are compared without regard to case, and only the first
							// matching status bar item is changed.
							case Command.CommandType.CT_ToggleStatusBarItem:
							{
								foreach(StatusBarItem sb in loadedGame.StatusBarItems)
								{
									// string.Compare with ignoreCase true returns 0 for names that
									// differ only in case.
									if(string.Compare(sb.Name, strX1, true) == 0)
									{
										// Visible or InVisible
										if(string.Compare(strX2, "Visible", true) != 0)
										{
											// Any state text other than "Visible", in any letter
											// case, hides the item, including an empty or misspelt
											// one.
											sb.bVisisble = false;
										}
										else
										{
											sb.bVisisble = true;
										}
										break;
									}
								}
								break;
							}
							// When strX1 equals the fixed GUID string, the object passed in as
							// grabObj is shown. Otherwise the object is looked up by name, falling
							// back to the old name lookup. With the fixed string and no grabObj,
							// nothing is shown.
							case Command.CommandType.CT_DisplayObject:
							{
								GameObject grabO = null;
								// This fixed GUID string is compared as text. The same test
								// appears in several cases below, and each one uses grabObj in
								// place of a name lookup.
								if(strX1 == "00000000-0000-0000-0000-000000000004")
								{
									if(grabObj != null)
									{
										TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, grabObj.Display(ref loadedGame.ObjectList));
										// This break leaves the switch case at once, so the grabO
										// test below is not reached when grabObj has been shown.
										break;
									}
								}
								else
								{
									grabO = loadedGame.GetObjectByName(strX1);
									if(grabO == null)
									{
										grabO = loadedGame.GetObjectByNameOld(strX1);
									}
								}
								if(grabO != null)
								{
									TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, grabO.Display(ref loadedGame.ObjectList));
								}
								break;
							}
							// Returns true at once, skipping any commands that follow in this
							// list. A parent list keeps the true only until a later condition of
							// its own overwrites bReturn.
							case Command.CommandType.CT_GameWin:
							{
								bReturn = true;
								return bReturn;
							}

							// Writes one variable to a file the player picks, in BinaryFormatter's
							// format. The transcript save dialog is borrowed, and afterwards its
							// filter is set back to the rich text filter. Its title is not
							// restored. A variable that is not found means no dialog appears.
							case Command.CommandType.CT_SaveDataAs:
							{
								saveTranscriptDialog.Title = "Export Game Data";
								saveTranscriptDialog.Filter = "Rags Export|*.rxp|All Files|*.*";
								// The variable is looked up before the dialog opens, so an unknown
								// name never prompts the player for a file.
								GameVariable tmpVar = loadedGame.GetVariableByName(strX1);
								if(tmpVar != null)
								{
									if(saveTranscriptDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
									{
										StreamWriter objw = null;
										try
										{
											// Only the writer's underlying stream is used. The
											// serializer writes the object graph straight to it,
											// and the writer adds no text of its own.
											objw = new StreamWriter(saveTranscriptDialog.FileName);
											BinaryFormatter bf = new BinaryFormatter();
											bf.Serialize(objw.BaseStream, tmpVar);
											objw.Close();
										}
										catch
										{
											if(objw != null)
												objw.Close();
											MessageBox.Show("Unable to save your game data.");
										}
									}
								}
								// This runs whether or not anything was saved, so the transcript
								// dialog always goes back to saving rich text files.
								saveTranscriptDialog.Filter = "Rich Text File|*.rtf|All Files|*.*";
								break;
							}
							// Reads one variable written by CT_SaveDataAs and puts it in place of
							// any variable with the same name. Deserialization goes through
							// GameDataBinder, so a file whose types fall outside the whitelist
							// fails with a message and the game's variables stay as they were.
							case Command.CommandType.CT_LoadDataFrom:
							{
								openSavedGameDialog.Title = "Import Game Data";
								// The old filter is kept and restored afterwards, unlike the save
								// case, which writes back a fixed filter.
								string oldFilter = openSavedGameDialog.Filter;
								openSavedGameDialog.Filter = "Rags Export|*.rxp|All Files|*.*";
								if(openSavedGameDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
								{
									StreamReader objr = null;
									try
									{
										objr = new StreamReader(openSavedGameDialog.FileName);
										// The reader has read nothing yet, so this seek keeps the
										// serializer at the first byte of the file.
										objr.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
										BinaryFormatter bf = new BinaryFormatter();
										// The binder has to be set before Deserialize, because
										// every type named in the stream is resolved through it.
										bf.Binder = new GameDataBinder();
										GameVariable tmpVar = (GameVariable)bf.Deserialize(objr.BaseStream);
										objr.Close();
										// The list changes only after deserialization has
										// succeeded. A failed load therefore removes nothing.
										GameVariable delVar = loadedGame.GetVariableByName(tmpVar.varname);
										if(delVar != null)
										{
											loadedGame.VariableList.Remove(delVar);
										}
										// Remove followed by Add moves the replaced variable to
										// the end of VariableList instead of keeping its old
										// position.
										loadedGame.VariableList.Add(tmpVar);
									}
									catch
									{
										if(objr != null)
											objr.Close();
										MessageBox.Show("Unable to load your game data.");
									}
								}
								openSavedGameDialog.Filter = oldFilter;
								break;
							}
								//Set Variable with Random Value
							case Command.CommandType.CT_SetVarRndNum:
							{
								GameVariable tmpVar = loadedGame.GetVariableByName(strX1);
								if(tmpVar != null)
								{
									// The index parts of strX1 choose the slot. A nested slot
									// stores the number as text, an outer array slot stores it as
									// a double, and the scalar case sets dNumType.
									int iIndex = GetArrayVarIndexFromName(strX1);
									int iIndex2 = GetArrayVarInnerIndexFromName(strX1);
									if(iIndex != -1)
									{
										if(iIndex2 != -1)
										{
											((ArrayList)tmpVar.VarArray[iIndex])[iIndex2] = 
												randomGenerator.Next(System.Convert.ToInt32(System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMin, null, ""))),
												System.Convert.ToInt32(System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMax, null, ""))) + 1).ToString();
										}
										else
										{
											// Next returns an int, and it is converted to double
											// so the outer slot holds the same type that the
											// numeric commands cast it to.
											tmpVar.VarArray[iIndex] = 
												System.Convert.ToDouble(randomGenerator.Next(System.Convert.ToInt32(System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMin, null, ""))),
												System.Convert.ToInt32(System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMax, null, ""))) + 1));
										}
										
									}
									else
									{
										// The variable's type is not checked. A string variable
										// given this command gets its dNumType set anyway.
										tmpVar.dNumType = System.Convert.ToDouble(randomGenerator.Next(System.Convert.ToInt32(System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMin, null, ""))),
											System.Convert.ToInt32(System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMax, null, ""))) + 1));
									}
								}
								break;
							}
							case Command.CommandType.CT_RestartGame:
							{
								// Only sets the restart flag. The list goes on with its next
								// entry.
								bRestartGame = true;
								break;
							}
							case Command.CommandType.CT_AddChoice:
							{
								// strX1 is split on ':'. Three or more parts are passed to
								// GetActionByFullName as its three arguments, and any parts after
								// the third are ignored. Two parts become the first and third
								// arguments, with an empty middle. A single part finds no action.
								// For example, "A:B" looks up ("A", "", "B").
								string[] arrInput = strX1.Split(new char[]{':'});
								Action thisAct = null;
								if(arrInput.Length > 2)
								{
									thisAct = GetActionByFullName(arrInput[0], arrInput[1], arrInput[2]);
								}
								else if(arrInput.Length == 2)
								{
									thisAct = GetActionByFullName(arrInput[0], "", arrInput[1]);
								}
								if(thisAct != null)
								{
									// Despite the command's name, the found action's custom choice
									// list is cleared, and nothing is added.
									thisAct.CustomChoices.Clear();
								}
								break;
							}
							case Command.CommandType.CT_AddChoice2:
							{
								string[] arrInput = strX1.Split(new char[]{':'});
								Action thisAct = null;
								if(arrInput.Length > 2)
								{
									thisAct = GetActionByFullName(arrInput[0], arrInput[1], arrInput[2]);
								}
								else if(arrInput.Length == 2)
								{
									thisAct = GetActionByFullName(arrInput[0], "", arrInput[1]);
								}
								if(thisAct != null)
								{
									// Adds the command text as a custom choice unless an equal
									// string is already there. The comparison is exact and
									// case-sensitive, so "Yes" and "yes" are two different
									// choices.
									bool bFound = false;
									foreach(string s in thisAct.CustomChoices)
									{
										if(s.Equals(strX4))
										{
											bFound = true;
										}
									}
									// The search above checks every entry. The text is added only
									// when none matched, so the list never holds the same text
									// twice.
									if(!bFound)
									{
										thisAct.CustomChoices.Add(strX4);
									}
								}
								break;
							}
							case Command.CommandType.CT_RemoveChoice2:
							{
								string[] arrInput = strX1.Split(new char[]{':'});
								Action thisAct = null;
								if(arrInput.Length > 2)
								{
									thisAct = GetActionByFullName(arrInput[0], arrInput[1], arrInput[2]);
								}
								else if(arrInput.Length == 2)
								{
									thisAct = GetActionByFullName(arrInput[0], "", arrInput[1]);
								}
								if(thisAct != null)
								{
									// The list is asked to remove the command text. Nothing is
									// reported when the action or the text is not found.
									thisAct.CustomChoices.Remove(strX4);
								}
								break;
							}
							case Command.CommandType.CT_SetPlayerGender:
							{
								// Enum.Parse ignores case here, so "male" and "Male" both parse. A
								// name that is not in Player.Gender throws ArgumentException,
								// which the closing catch reports. CT_SetCharGender below parses
								// with case.
								loadedGame.ThePlayer.PlayerGender = (Player.Gender)Enum.Parse(typeof(Player.Gender), strX1, true);
								break;
							}
							case Command.CommandType.CT_BreakHere:
							{
								// The flag is cleared before waiting, so a break request from an
								// earlier wait cannot end this one at once.
								bBreakHere = false;
								TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, "--------------------------------\r\n",
									Color.Black, System.Drawing.FontStyle.Bold);
								// WaitForContinue blocks until the player continues. If bBreakHere
								// is true when it returns, this list stops, and a parent list goes
								// on with its next entry.
								WaitForContinue();
								if(bBreakHere)
								{
									return false;
								}
								break;
							}
							case Command.CommandType.CT_AddLayeredPicToPic:
							{
								GamePicture tmpPic1 = loadedGame.GetGamePictureByName(strX1);
								if(tmpPic1 != null)
								{
									// The layer name is appended without checking the list, so
									// adding the same picture twice stacks it twice.
									// RefreshControls redraws to show the new layer.
									tmpPic1.LayeredImages.Add(strX2);
									RefreshControls();
								}
								break;
							}
							case Command.CommandType.CT_RemoveLayeredPicToPic:
							{
								GamePicture tmpPic4 = loadedGame.GetGamePictureByName(strX1);
								if(tmpPic4 != null)
								{
									// Only the first layer equal to strX2 is removed, and the
									// comparison is case-sensitive.
									foreach(string s1 in tmpPic4.LayeredImages)
									{
										if(s1 == strX2)
										{
											tmpPic4.LayeredImages.Remove(s1);
											// The loop stops right after Remove, so the foreach
											// never steps on over a list it has just changed.
											break;
										}
									}
									RefreshControls();
								}
								break;
							}
							case Command.CommandType.CT_ReplaceLayeredPicToPic:
							{
								GamePicture tmpPic5 = loadedGame.GetGamePictureByName(strX1);
								GamePicture tmpPic7 = loadedGame.GetGamePictureByName(strX3);
								if(tmpPic5 != null && tmpPic7 != null)
								{
									// i counts the entries seen, so at the match it holds the
									// position of the removed layer. For example, with layers a,
									// b, c and strX2 "b", i is 1. The b is removed and strX3 goes
									// in at position 1, which gives a, strX3, c.
									int i = -1;
									bool bFound = false;
									foreach(string s1 in tmpPic5.LayeredImages)
									{
										i++;
										if(s1 == strX2)
										{
											bFound = true;
											tmpPic5.LayeredImages.Remove(s1);
											break;
										}
									}
									if(bFound)
									{
										// The new layer takes the old one's position, so the
										// drawing order is kept. strX3 must also name an existing
										// picture, or nothing changes.
										tmpPic5.LayeredImages.Insert(i, strX3);
										RefreshControls();
									}
								}
								break;
							}
							case Command.CommandType.CT_ClearLayeredPictures:
							{
								GamePicture tmpPic6 = loadedGame.GetGamePictureByName(strX1);
								if(tmpPic6 != null)
								{
									tmpPic6.LayeredImages.Clear();
									RefreshControls();
								}
								break;
							}
							case Command.CommandType.CT_SetPlayerName:
							{
								// The name comes from the third part and goes through text
								// replacement once more, with no player input.
								loadedGame.ThePlayer.Name = loadedGame.PerformTextReplacements(strX3, null, "");
								break;
							}
							case Command.CommandType.CT_ShowPlayerDesc:
							{
								string strX5 = loadedGame.PerformTextReplacements(loadedGame.ThePlayer.Description, null, "");
								TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, strX5 + "\r\n");
								break;
							}
							case Command.CommandType.CT_RemoveItemWorn:
							{
								// Tries to take off the object named by strX1, which may be worn
								// by the player or by a character. Removal is blocked by any other
								// worn item at the same holder that shares a zone with this item
								// at an equal or higher level. For example, an item with "Torso:1"
								// cannot be taken off while a worn coat with "Torso:2" is held by
								// the same holder. The blockers are listed in one message, and the
								// item stays worn.
								GameObject tmpO = loadedGame.GetObjectByName(strX1);
								if(tmpO == null)
								{
									tmpO = loadedGame.GetObjectByNameOld(strX1);
								}
								if(tmpO != null)
								{
									GameObject.LocationType tmpLoc = tmpO.locationtype;
									string tmpLocName = tmpO.locationname;
									bool bCanTake = true;
									string errors = string.Empty;
									// Each zone entry must read zone:level with a whole number
									// level. An entry without a colon, or with a level that is not
									// a number, throws, and the closing catch reports the command.
									foreach(string strZone in tmpO.LayeredZoneLevels)
									{
										string[] strsplit = strZone.Split(new string[]{":"}, StringSplitOptions.None);
										foreach(GameObject tmpObj1 in loadedGame.ObjectList)
										{
											// Only worn objects with the same location type are
											// compared. For the player, any worn object held by
											// the player counts. For a character, the next test
											// also requires the same character name.
											if((tmpObj1.bWorn) && (tmpObj1.locationtype == tmpLoc))
											{
												if(tmpLoc == GameObject.LocationType.InCharacter)
												{
													if(tmpLocName == tmpObj1.locationname)
													{
														foreach(string strZone2 in tmpObj1.LayeredZoneLevels)
														{
															string[] strsplit2 = strZone2.Split(new string[]{":"}, StringSplitOptions.None);
															// The item's own UniqueIdentifier is excluded so
															// that it cannot block itself. The test is equal or
															// higher level, so an item at the same level in the
															// same zone blocks removal too.
															if(tmpO.UniqueIdentifier != tmpObj1.UniqueIdentifier && strsplit2[0] == strsplit[0] && Convert.ToInt32(strsplit2[1]) >= Convert.ToInt32(strsplit[1]))
															{
																bCanTake = false;
																// The IndexOf check keeps a blocker from being named
																// twice when it shares several zones with the item.
																// It tests for a substring, so a name that already
																// appears inside the text is also treated as listed.
																if(errors.IndexOf(tmpObj1.GetDisplayStringNameOnly()) == -1)
																{
																	if(errors != string.Empty)
																	{
																		errors += " and " + tmpObj1.GetDisplayStringNameOnly();
																	}
																	else
																	{
																		// The first blocker starts the sentence. The
																		// character form names the holder, and later
																		// blockers are joined with " and ".
																		if(tmpLoc == GameObject.LocationType.InCharacter)
																		{
																			errors += tmpLocName + " cannot remove " + tmpO.GetDisplayStringNameOnly() + ".  " + tmpLocName + " will need to remove " + tmpObj1.GetDisplayStringNameOnly();
																		}
																		else
																		{
																			errors += "You cannot remove " + tmpO.GetDisplayStringNameOnly() + ".  You need to remove " + tmpObj1.GetDisplayStringNameOnly();
																		}
																	}
																}												
															}
														}
													}
												}
												else
												{
													foreach(string strZone2 in tmpObj1.LayeredZoneLevels)
													{
														string[] strsplit2 = strZone2.Split(new string[]{":"}, StringSplitOptions.None);
														if(tmpO.UniqueIdentifier != tmpObj1.UniqueIdentifier && strsplit2[0] == strsplit[0] && Convert.ToInt32(strsplit2[1]) >= Convert.ToInt32(strsplit[1]))
														{
															bCanTake = false;
															if(errors.IndexOf(tmpObj1.GetDisplayStringNameOnly()) == -1)
															{
																if(errors != string.Empty)
																{
																	errors += " and " + tmpObj1.GetDisplayStringNameOnly();
																}
																else
																{
																	// Here the holder is not a character. The test falls
																	// through to the player form of the message,
																	// starting with "You".
																	if(tmpLoc == GameObject.LocationType.InCharacter)
																	{
																		errors += tmpLocName + " cannot remove " + tmpO.GetDisplayStringNameOnly() + ".  " + tmpLocName + " will need to remove " + tmpObj1.GetDisplayStringNameOnly();
																	}
																	else
																	{
																		errors += "You cannot remove " + tmpO.GetDisplayStringNameOnly() + ".  You need to remove " + tmpObj1.GetDisplayStringNameOnly();
																	}
																}
															}												
														}
													}
												}
											}
										}
									}
											
									// An item with no zone entries, or one with no blockers, is
									// taken off at once.
									if(bCanTake)
									{
										if(tmpLoc == GameObject.LocationType.InCharacter)
										{
											TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, tmpLocName + " takes off " + tmpO.GetDisplayStringNameOnly() + ".\r\n");
										}
										else
										{												
											TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, "You take off " + tmpO.GetDisplayStringNameOnly() + ".\r\n");
										}
										// Only the worn flag changes. The object stays with the
										// same holder and is now carried instead of worn.
										tmpO.bWorn = false;
									}
									else
									{
										errors += " first.";
										TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, errors + "\r\n");
									}
								}
								break;
							}
							case Command.CommandType.CT_SetItemWorn:
							{
								GameObject tmpO = loadedGame.GetObjectByName(strX1);
								if(tmpO == null)
								{
									tmpO = loadedGame.GetObjectByNameOld(strX1);
								}
								if(tmpO != null)
								{
									GameObject.LocationType tmpLoc = tmpO.locationtype;
									string tmpLocName = tmpO.locationname;							
									bool bCanWear = true;
									string errors = string.Empty;
									// Wearing uses the same zone scan as removal. Putting on an
									// item is refused when any worn item at the same holder shares
									// a zone with it at an equal or higher level. For example, new
									// boots with "Feet:1" cannot be put on over worn boots with
									// "Feet:2".
									foreach(string strZone in tmpO.LayeredZoneLevels)
									{
										string[] strsplit = strZone.Split(new string[]{":"}, StringSplitOptions.None);

										foreach(GameObject tmpObj1 in loadedGame.ObjectList)
										{
											if((tmpObj1.bWorn) && (tmpObj1.locationtype == tmpLoc))
											{
												if(tmpLoc == GameObject.LocationType.InCharacter)
												{
													if(tmpLocName == tmpObj1.locationname)
													{
														foreach(string strZone2 in tmpObj1.LayeredZoneLevels)
														{
															string[] strsplit2 = strZone2.Split(new string[]{":"}, StringSplitOptions.None);
															// This test has no identity check, unlike the
															// removal test.
															if(strsplit2[0] == strsplit[0] && Convert.ToInt32(strsplit2[1]) >= Convert.ToInt32(strsplit[1]))
															{
																bCanWear = false;
																if(errors.IndexOf(tmpObj1.GetDisplayStringNameOnly()) == -1)
																{
																	if(errors != string.Empty)
																	{
																		errors += " and " + tmpObj1.GetDisplayStringNameOnly();
																	}
																	else
																	{
																		if(tmpLoc == GameObject.LocationType.InCharacter)
																		{
																			errors += tmpLocName + " cannot wear " + tmpO.GetDisplayStringNameOnly() + ".  " + tmpLocName + " will need to remove " + tmpObj1.GetDisplayStringNameOnly();
																		}
																		else
																		{
																			errors += "You cannot wear " + tmpO.GetDisplayStringNameOnly() + ".  You will need to remove " + tmpObj1.GetDisplayStringNameOnly();
																		}
																	}
																}
															}
														}
													}
												}
												else
												{
													foreach(string strZone2 in tmpObj1.LayeredZoneLevels)
													{
														string[] strsplit2 = strZone2.Split(new string[]{":"}, StringSplitOptions.None);
														if(strsplit2[0] == strsplit[0] && Convert.ToInt32(strsplit2[1]) >= Convert.ToInt32(strsplit[1]))
														{
															bCanWear = false;
															if(errors.IndexOf(tmpObj1.GetDisplayStringNameOnly()) == -1)
															{
																if(errors != string.Empty)
																{
																	errors += " and " + tmpObj1.GetDisplayStringNameOnly();
																}
																else
																{
																	if(tmpLoc == GameObject.LocationType.InCharacter)
																	{
																		errors += tmpLocName + " cannot wear " + tmpO.GetDisplayStringNameOnly() + ".  " + tmpLocName + " will need to remove " + tmpObj1.GetDisplayStringNameOnly();
																	}
																	else
																	{
																		errors += "You cannot wear " + tmpO.GetDisplayStringNameOnly() + ".  You will need to remove " + tmpObj1.GetDisplayStringNameOnly();
																	}
																}
															}
														}
													}
												}
											}
										}
									}
									
									// With no conflicts, the item is marked worn, and its location
									// does not change.
									if(bCanWear)
									{
										if(tmpLoc == GameObject.LocationType.InCharacter)
										{
											TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, tmpLocName + " puts on " + tmpO.GetDisplayStringNameOnly() + ".\r\n");
										}
										else
										{
											TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, "You put on " + tmpO.GetDisplayStringNameOnly() + ".\r\n");
										}
										tmpO.bWorn = true;
									}
									else
									{
										errors += " first.";
										TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, errors + "\r\n");
									}
								}
								break;
							}
							case Command.CommandType.CT_WriteToDebug:
							{
								// GetCommandLineArgs puts the program path at index 0. The text is
								// written only when the third entry, args[2], is exactly "DEBUG",
								// in capitals.
								string[] args = Environment.GetCommandLineArgs();
								if(args.Length >= 3)
								{
									if(args[2] == "DEBUG")
									{
										TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, strX4 + "\r\n");
										break;
									}
								}
								break;
							}

							case Command.CommandType.CT_WriteText:
							{
								TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, strX4 + "\r\n");
								break;
							}
							case Command.CommandType.CT_SetItemCarry:
							{
								// Moves the object into the player's inventory. When the player
								// has bEnforceWeight set, the move is first checked against the
								// weight limit.
								GameObject tmpO = null;
								if(strX1 == "00000000-0000-0000-0000-000000000004")
								{
									if(grabObj != null)
									{
										tmpO = grabObj;
									}
								}
								else
								{
									tmpO = loadedGame.GetObjectByName(strX1);
									if(tmpO == null)
									{
										tmpO = loadedGame.GetObjectByNameOld(strX1);
									}
								}
								if(tmpO != null)
								{
									if(loadedGame.ThePlayer.bEnforceWeight)
									{
										// The total weighs every object in the player's
										// possession, then adds the new object. For example, with
										// a limit of 10, items held weighing 7 and a new item
										// weighing 4, the total is 11 and the lift is refused. A
										// total of exactly 10 is allowed.
										double tmpWeight = 0.0;
										foreach(GameObject tmpGameObj in loadedGame.ObjectList)
										{
											if(tmpGameObj.locationtype == GameObject.LocationType.InPlayer)
											{
												tmpWeight += loadedGame.GetItemWeight(tmpGameObj.UniqueIdentifier);
											}
										}
										tmpWeight += loadedGame.GetItemWeight(tmpO.UniqueIdentifier);
										// The refusal is shown in a message box, not in the game
										// text, and returning false ends this command list.
										if(tmpWeight > loadedGame.ThePlayer.dWeightLimit)
										{
											MessageBox.Show("The " + tmpO.name + " is too heavy to lift at the moment.  unload some stuff first.");
											bReturn = false;
											return bReturn;
										}
									}
									// Only the location type changes. locationname keeps its
									// earlier value.
									tmpO.locationtype = GameObject.LocationType.InPlayer;
								}
								break;
							}
							case Command.CommandType.CT_ChangePlayerInToItem:
							{
								GameObject grabO = null;
								if(strX1 == "00000000-0000-0000-0000-000000000004")
								{
									if(grabObj != null)
									{
										grabO = grabObj;
									}
								}
								else
								{
									grabO = loadedGame.GetObjectByName(strX1);
									if(grabO == null)
									{
										grabO = loadedGame.GetObjectByNameOld(strX1);
									}
								}
								GameObject grabO2 = null;
								if(strX2 == "00000000-0000-0000-0000-000000000004")
								{
									if(grabObj != null)
									{
										grabO2 = grabObj;
									}
								}
								else
								{
									grabO2 = loadedGame.GetObjectByName(strX2);
									if(grabO2 == null)
									{
										grabO2 = loadedGame.GetObjectByNameOld(strX2);
									}
								}
								if(grabO != null && grabO2 != null)
								{
									// Every object whose container is the first object moves into
									// the second. The first object itself does not move. Both
									// objects must resolve, or nothing changes.
									foreach(GameObject tmpO in loadedGame.ObjectList)
									{
										if(tmpO.locationtype == GameObject.LocationType.InObject)
										{
											if(tmpO.locationname == grabO.UniqueIdentifier.ToString())
											{
												tmpO.locationname = grabO2.UniqueIdentifier.ToString();
											}
										}
									}
								}
								break;
							}
							case Command.CommandType.CT_SetItemInPlayer:
							{
								GameObject grabO = null;
								if(strX1 == "00000000-0000-0000-0000-000000000004")
								{
									if(grabObj != null)
									{
										grabO = grabObj;
									}
								}
								else
								{
									grabO = loadedGame.GetObjectByName(strX1);
									if(grabO == null)
									{
										grabO = loadedGame.GetObjectByNameOld(strX1);
									}
								}
								if(grabO != null)
								{
									// Despite the command's name, the object is not moved. Only
									// its visibility is set, and only the exact text "Visible"
									// shows it.
									if(strX2 == "Visible")
									{
										grabO.bVisible = true;
									}
									else
									{
										grabO.bVisible = false;
									}
									// The inventory list is rebuilt so the change in visibility
									// shows at once.
									RefreshInventory();
								}
								break;
							}
							case Command.CommandType.CT_SetAllItemsInRoom:
							{
								// Every object the player holds is handed to the character named
								// by strX1. The name is stored as given, without a lookup.
								foreach(GameObject tmpO in loadedGame.ObjectList)
								{
									if(tmpO.locationtype == GameObject.LocationType.InPlayer)
									{
										tmpO.locationtype = GameObject.LocationType.InCharacter;
										tmpO.locationname = strX1;
									}
								}
								break;
							}
							case Command.CommandType.CT_SetAllItemsInVoid:
							{
								foreach(GameObject tmpO in loadedGame.ObjectList)
								{
									if(tmpO.locationtype == GameObject.LocationType.InPlayer)
									{
										// strX1 is compared with the placeholder GUIDs first. The
										// current-room placeholder becomes the player's actual
										// room ID, and the void placeholder sends objects to the
										// void with their old locationname left in place. Any
										// other text is stored as the room ID without a check.
										if(strX1 == Room.CurrentRoomGuid.ToString())
										{
											tmpO.locationtype = GameObject.LocationType.InLocation;
											tmpO.locationname = loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString();
										}
										else if(strX1 == Room.VoidRoomGuid.ToString())
										{
											tmpO.locationtype = GameObject.LocationType.InVoid;
										}
										else
										{
											tmpO.locationtype = GameObject.LocationType.InLocation;
											tmpO.locationname = strX1;
										}
									}
								}
								break;
							}
							case Command.CommandType.CT_SetAllItemsInCharacter:
							{
								Character grabChar = null;
								grabChar = loadedGame.GetCharacterByName(strX1);
								if(grabChar != null)
								{
									foreach(GameObject tmpO in loadedGame.ObjectList)
									{
										// Only objects that are both carryable and visible move
										// from the character to the player. The character's items
										// are matched by Charname.
										if(tmpO.locationtype == GameObject.LocationType.InCharacter && tmpO.locationname == grabChar.Charname && tmpO.bCarryable && tmpO.bVisible)
										{
											tmpO.locationtype = GameObject.LocationType.InPlayer;
										}
									}
								}
								break;
							}
							case Command.CommandType.CT_SetAllItemsInCurrentRoom:
							{
								Room grabRoom = null;
								if(strX1 == Room.CurrentRoomGuid.ToString())
								{
									grabRoom = loadedGame.ThePlayer.CurrentRoom;
								}
								else
								{
									// The Guid constructor throws on text that is not a GUID,
									// which the closing catch reports. This command has no
									// fallback to a lookup by name.
									grabRoom = loadedGame.GetRoomByID(new System.Guid(strX1));
								}
								if(grabRoom != null)
								{
									foreach(GameObject tmpO in loadedGame.ObjectList)
									{
										if(tmpO.locationtype == GameObject.LocationType.InLocation && tmpO.locationname == grabRoom.UniqueID.ToString() && tmpO.bCarryable && tmpO.bVisible)
										{
											tmpO.locationtype = GameObject.LocationType.InPlayer;
										}
									}
								}
								break;
							}
							case Command.CommandType.CT_SetShowRoom:
							{
								if(strX1 != Room.CurrentRoomGuid.ToString())
								{
									Room tmpRm = null;
									// The Guid constructor throws FormatException for text that is
									// not a GUID. The catch then treats strX1 as a room name. Many
									// cases below resolve rooms the same way.
									try
									{
										tmpRm = loadedGame.GetRoomByID(new System.Guid(strX1));
									}
									catch
									{
										// GetRoomByName takes the name by ref.
										tmpRm = loadedGame.GetRoomByName(ref strX1);
									}
									if(tmpRm != null)
									{
										TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, tmpRm.Description + "\r\n");
									}
								}
								else
								{
									TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, loadedGame.ThePlayer.CurrentRoom.Description + "\r\n");
								}
								break;
							}
							case Command.CommandType.CT_SetPlayerCharacter:
							{
								Character grabC = null;
								grabC = loadedGame.GetCharacterByName(strX1);
								if(grabC != null)
								{
									// When the main picture is hidden, the portrait goes into the
									// text output as an inline image, if the game allows that. The
									// break then skips the picture box.
									if(loadedGame.bHideMainPicDisplay)
									{
										//ask for inline image
										if(loadedGame.bUseInlineImages)
										{
											// The rich text box is made writable only for the
											// paste, because a read-only RichTextBox ignores
											// Paste. The paste goes through the system clipboard
											// and replaces whatever the clipboard held.
											this.rtMain.ReadOnly = false;
											Clipboard.SetDataObject(loadedGame.GetPictureByName(grabC.CharPortrait));
											this.rtMain.Paste();
											this.rtMain.AppendText("\r\n");
											this.rtMain.ReadOnly = true;
										}
										break;
									}
									// The foreground is cleared first, so a previous layered image
									// does not stay over the portrait.
									this.pbMainPic.Image = null;
									Image answer = loadedGame.GetPictureByName(grabC.CharPortrait) as Image;
									if(answer != null)
									{
										this.axMainPicture.Visible = false;
										this.pbMainPic.Visible = true;
										this.pbMainPic.Tag = loadedGame.GetGamePictureByName(grabC.CharPortrait);
										this.pbMainPic.BackgroundImage = answer;
									}
									// The same portrait is fetched again and also set as the
									// foreground image, so it shows on both layers of the picture
									// box.
									Image answer2 = loadedGame.GetPictureByName(grabC.CharPortrait) as Image;
									if(answer2 != null)
									{
										this.axMainPicture.Visible = false;
										this.pbMainPic.Visible = true;
										this.pbMainPic.Image = answer2;
									}
								}
								break;
							}
							case Command.CommandType.CT_ShowPicOnly:
							{
								Room grabTmp = null;
								if(strX1 != Room.CurrentRoomGuid.ToString())
								{
									try
									{
										grabTmp = loadedGame.GetRoomByID(new System.Guid(strX1));
									}
									catch
									{
										grabTmp = loadedGame.GetRoomByName(ref strX1);
									}
									if(grabTmp != null)
									{
										if(!loadedGame.bHideMainPicDisplay)
										{
											this.pbMainPic.Image = null;
											// GetPictureByName returns either an Image or, for
											// other media, a string. Images go to the picture box,
											// and a string is loaded as a URL in the media player
											// control.
											object obj1 = loadedGame.GetPictureByName(grabTmp.RoomPic);
											Image answer1 = obj1 as Image;
											if(answer1 != null)
											{
												this.axMainPicture.Visible = false;
												this.pbMainPic.Visible = true;
												// The GamePicture goes into the Tag, where the input
												// commands below look for it to draw enhanced
												// choices.
												this.pbMainPic.Tag = loadedGame.GetGamePictureByName(grabTmp.RoomPic);
												this.pbMainPic.BackgroundImage = answer1;
											}
											else
											{
												if(obj1 != null)
												{
													this.axMainPicture.Visible = true;
													this.pbMainPic.Visible = false;
													this.axMainPicture.URL = (string)obj1;
												}
											}

											// The layered picture goes on top as the foreground
											// image. If it is a media string instead, the media
											// player takes over, and its URL replaces any set by
											// the room picture.
											obj1 = loadedGame.GetPictureByName(grabTmp.LayeredRoomPic);
											answer1 = obj1 as Image;
											if(answer1 != null)
											{
												if(answer1 != null)
												{
													this.axMainPicture.Visible = false;
													this.pbMainPic.Visible = true;
													this.pbMainPic.Image = answer1;
												}
											}
											else
											{
												if(obj1 != null)
												{
													this.axMainPicture.Visible = true;
													this.pbMainPic.Visible = false;
													this.axMainPicture.URL = (string)obj1;
												}
											}
										}
										else
										{
											//ask for inline image
											if(loadedGame.bUseInlineImages)
											{
												this.rtMain.ReadOnly = false;
												// The room picture is pasted into the text only when
												// inline images are on. The layered picture is never
												// pasted.
												Clipboard.SetDataObject(loadedGame.GetPictureByName(grabTmp.RoomPic));
												this.rtMain.Paste();
												this.rtMain.AppendText("\r\n");
												this.rtMain.ReadOnly = true;
											}
										}
									}
								}
								else
								{
									if(!loadedGame.bHideMainPicDisplay)
									{
										this.pbMainPic.Image = null;
										// The current-room branch mirrors the branch for a named
										// room, but reads the room from the player.
										object obj1 = loadedGame.GetPictureByName(loadedGame.ThePlayer.CurrentRoom.RoomPic);
										Image answer1 = obj1 as Image;
										if(answer1 != null)
										{
											this.axMainPicture.Visible = false;
											this.pbMainPic.Visible = true;
											this.pbMainPic.Tag = loadedGame.GetGamePictureByName(loadedGame.ThePlayer.CurrentRoom.RoomPic);
											this.pbMainPic.BackgroundImage = answer1;
										}
										else
										{
											if(obj1 != null)
											{
												this.axMainPicture.Visible = true;
												this.pbMainPic.Visible = false;
												this.axMainPicture.URL = (string)obj1;
											}
										}

										obj1 = loadedGame.GetPictureByName(loadedGame.ThePlayer.CurrentRoom.LayeredRoomPic);
										answer1 = obj1 as Image;
										if(answer1 != null)
										{
											if(answer1 != null)
											{
												this.axMainPicture.Visible = false;
												this.pbMainPic.Visible = true;
												// Unlike the named-room branch, the Tag is set here
												// again, still to the base room picture.
												this.pbMainPic.Tag = loadedGame.GetGamePictureByName(loadedGame.ThePlayer.CurrentRoom.RoomPic);
												this.pbMainPic.Image = answer1;
											}
										}
										else
										{
											if(obj1 != null)
											{
												this.axMainPicture.Visible = true;
												this.pbMainPic.Visible = false;
												this.axMainPicture.URL = (string)obj1;
											}
										}
									}
									else
									{
										//ask for inline image
										if(loadedGame.bUseInlineImages)
										{
											this.rtMain.ReadOnly = false;
											Clipboard.SetDataObject(loadedGame.GetPictureByName(loadedGame.ThePlayer.CurrentRoom.RoomPic));
											this.rtMain.Paste();
											this.rtMain.AppendText("\r\n");
											this.rtMain.ReadOnly = true;
										}
									}
								}
								break;
							}
							case Command.CommandType.CT_SetCharEquipped:
							{
								// Moves the object to the character named by strX2. The name is
								// stored without checking that such a character exists.
								GameObject grabO = null;
								if(strX1 == "00000000-0000-0000-0000-000000000004")
								{
									if(grabObj != null)
									{
										grabO = grabObj;
									}
								}
								else
								{
									grabO = loadedGame.GetObjectByName(strX1);
									if(grabO == null)
									{
										grabO = loadedGame.GetObjectByNameOld(strX1);
									}
								}
								if(grabO != null)
								{
									grabO.locationtype = GameObject.LocationType.InCharacter;
									grabO.locationname = strX2;
								}
								break;
							}
							case Command.CommandType.CT_SetItemInRoom:
							{
								// Moves the object into a room. strX2 may be the current-room or
								// void placeholder, GUID text, or a room name. Text that is
								// neither a GUID nor a known room name brings up a message box.
								GameObject grabO = null;
								if(strX1 == "00000000-0000-0000-0000-000000000004")
								{
									if(grabObj != null)
									{
										grabO = grabObj;
									}
								}
								else
								{
									grabO = loadedGame.GetObjectByName(strX1);
									if(grabO == null)
									{
										grabO = loadedGame.GetObjectByNameOld(strX1);
									}
								}
								if(grabO != null)
								{
									// The location type is set before the room is resolved, so a
									// failed room lookup still leaves the object marked as in a
									// location, with its old locationname.
									grabO.locationtype = GameObject.LocationType.InLocation;
									if(strX2 == Room.CurrentRoomGuid.ToString())
									{
										grabO.locationname = loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString();
									}
									else if(strX2 == Room.VoidRoomGuid.ToString())
									{
										grabO.locationtype = GameObject.LocationType.InVoid;
									}
									else
									{
										string strRoomNameOrID = string.Empty;
										try
										{
											System.Guid newGuid = new System.Guid(strX2);
											// The room ID is stored exactly as written in strX2,
											// not in the parsed Guid's form, and it is not checked
											// against the game's rooms.
											strRoomNameOrID = (strX2);
										}
										catch
										{
											Room tmpR = loadedGame.GetRoomByName(ref strX2);
											if(tmpR != null)
											{
												strRoomNameOrID = tmpR.UniqueID.ToString();
											}
										}
										if(strRoomNameOrID != string.Empty)
										{
											grabO.locationname = strRoomNameOrID;
										}
										else
										{
											// The message names the command CT_MoveItemToRoom,
											// while the switch case is CT_SetItemInRoom.
											System.Windows.Forms.MessageBox.Show("Error in command CT_MoveItemToRoom.  Could not locate a room called " + strX2);
										}
									}										
								}
								break;
							}
							case Command.CommandType.CT_SetItemInWorld:
							{
								// With the fixed GUID string, grabObj is taken even when it is
								// null. The null test below then skips the move.
								GameObject grabO2 = null;
								if(strX1 == "00000000-0000-0000-0000-000000000004")
								{
									grabO2 = grabObj;
								}
								else
								{
									grabO2 = loadedGame.GetObjectByName(strX1);
									if(grabO2 == null)
									{
										grabO2 = loadedGame.GetObjectByNameOld(strX1);
									}
								}
								if(grabO2 != null)
								{
									string strContainerID = string.Empty;
									// GUID text is normalised by Guid.ToString into lower-case
									// hyphenated form. Other text is looked up as an object name
									// with the old lookup, and that object's identifier is used as
									// the container.
									try
									{
										System.Guid newGuid = new System.Guid(strX2);
										strContainerID = newGuid.ToString();
									}
									catch
									{
										GameObject grabO = loadedGame.GetObjectByNameOld(strX2);
										if(grabO != null)
										{
											strContainerID = grabO.UniqueIdentifier.ToString();
										}
									}
									// If the container cannot be resolved, the object keeps its
									// location.
									if(strContainerID != string.Empty)
									{
										grabO2.locationtype = GameObject.LocationType.InObject;
										grabO2.locationname = strContainerID;
									}
								}
								break;
							}
							case Command.CommandType.CT_SetExitActive:
							{
								// Sets one exit of a room on or off. strX2 reads direction-state.
								// The text before the first dash is the direction, and the text up
								// to the next dash, or to the end, is trimmed and becomes the
								// state.
								Room grabR = null;
								try
								{
									grabR = loadedGame.GetRoomByID(new System.Guid(strX1));
								}
								catch
								{
									grabR = loadedGame.GetRoomByName(ref strX1);
								}
								if(grabR != null)
								{
									// A strX2 with no dash makes IndexOf return -1, and
									// Substring(0, -1) throws, which the closing catch reports.
									int iDash = strX2.IndexOf('-');
									string strDirection = strX2.Substring(0, iDash);
									int iDash2 = strX2.IndexOf('-', iDash + 1);
									string strActive = string.Empty;
									if(iDash2 > -1)
									{
										// For example, "North-Active-x" gives the direction
										// "North" and the state "Active". Anything after the
										// second dash is ignored.
										strActive = strX2.Substring(iDash + 1, iDash2 - iDash - 1);
									}
									else
									{
										strActive = strX2.Substring(iDash + 1);
									}
									strActive = strActive.Trim();
									bool bActive = false;
									// Only the exact text "Active" turns the exit on. Any other
									// state, such as "Inactive" or "active", turns it off.
									if(strActive == "Active")
									{
										bActive = true;
									}
									for(int i = 0; i < grabR.Exits.Count; i++)
									{
										// Directions are matched against the enum's text, and only
										// the first exit with that direction is changed.
										if(((Exit)grabR.Exits[i]).Direction.ToString() == strDirection)
										{
											((Exit)grabR.Exits[i]).bActive = bActive;
											break;
										}
									}
									// The compass buttons are rebuilt whenever the room was found,
									// even when no exit matched.
									RefreshExitButtons();
								}
								break;
							}
							case Command.CommandType.CT_SetExitDestination:
							{
								// Points a room's exit at another room, or clears it. "<None>"
								// empties the destination and turns the exit off. A destination
								// that resolves is stored by its ID and turns the exit on. A
								// destination that does not resolve leaves the exit unchanged.
								Room grabR = null;
								try
								{
									grabR = loadedGame.GetRoomByID(new System.Guid(strX1));
								}
								catch
								{
									grabR = loadedGame.GetRoomByName(ref strX1);
								}
								if(grabR != null)
								{
									Exit grabExit = null;
									for(int i = 0; i < grabR.Exits.Count; i++)
									{
										if(((Exit)grabR.Exits[i]).Direction.ToString() == strX2)
										{
											grabExit = (Exit)grabR.Exits[i];
											break;
										}
									}
									if(grabExit != null)
									{
										// "<None>" is compared exactly, with its angle brackets.
										if(strX3 == "<None>")
										{
											grabExit.DestinationRoom = string.Empty;
											grabExit.bActive = false;
										}
										else
										{
											Room destRoom = null;
											try
											{
												destRoom = loadedGame.GetRoomByID(new System.Guid(strX3));
											}
											catch
											{
												destRoom = loadedGame.GetRoomByName(ref strX3);
											}
											if(destRoom != null)
											{
												grabExit.DestinationRoom = destRoom.UniqueID.ToString();
												grabExit.bActive = true;
											}
										}
									}
									RefreshExitButtons();
								}
								break;
							}
							case Command.CommandType.CT_ExecuteTimer:
							{
								// The previous timer state is saved and restored below, so running
								// a timer from inside another timer's action does not wipe out the
								// outer timer's state.
								bool bOldRunningTimer = bRunningTimer;
								string strOldTimer = strCurrentTimer;
								bRunningTimer = true;
								bResetTimer = false;
								strCurrentTimer = string.Empty;
								// Runs the timer's "<<On Each Turn>>" action once at once. A
								// CT_ResetTimer for this same timer inside that action sets
								// bResetTimer, and the while loop then runs the action again from
								// the start. For example, an action that resets the timer twice
								// runs three times in all.
								var tmpTimer = loadedGame.GetTimerByName(strX1);
								if(tmpTimer != null)
								{
									strCurrentTimer = tmpTimer.Name;
									Action a = tmpTimer.GetActionByName("<<On Each Turn>>");
									if(a != null)
									{
										RunAction(ref a, null);
										while(bResetTimer)
										{
											// The flag is cleared before each rerun, so the action
											// runs again only when it asks for another reset.
											bResetTimer = false;
											RunAction(ref a, null);
										}
									}
								}
								// bResetTimer is not part of the restore and keeps its last value.
								bRunningTimer = bOldRunningTimer;
								strCurrentTimer = strOldTimer;
								break;
							}
							case Command.CommandType.CT_ResetTimer:
							{
								// Sets the timer's turn count to zero. When this timer is the one
								// being executed, bResetTimer asks CT_ExecuteTimer to run its
								// action again. When the timer is found, the current list then
								// ends with false.
								var tmpTimer = loadedGame.GetTimerByName(strX1);
								if(tmpTimer != null)
								{
									tmpTimer.TurnNumber = 0;
									if(bRunningTimer && strCurrentTimer == tmpTimer.Name)
									{
										bResetTimer = true;
									}
									else
									{
										bResetTimer = false;
									}
									// This return happens whether or not the timer is running, so
									// commands after a reset in the same list never run. A parent
									// list goes on with its next entry.
									return false;
								}
								break;
							}
							case Command.CommandType.CT_SetTimerActive:
							{
								var tmpTimer = loadedGame.GetTimerByName(strX1);
								if(tmpTimer != null)
								{
									// The test ignores case, so "active" and "ACTIVE" both start
									// the timer. Any other text stops it.
									if(string.Compare(strX2, "Active", true) != 0)
									{
										tmpTimer.Active = false;
									}
									else
									{
										tmpTimer.Active = true;
									}
								}
								break;
							}
							case Command.CommandType.CT_SetItemDesc:
							{
								// The new description is the command text, after text replacement.
								GameObject grabO = null;
								if(strX1 == "00000000-0000-0000-0000-000000000004")
								{
									if(grabObj != null)
									{
										grabO = grabObj;
									}
								}
								else
								{
									grabO = loadedGame.GetObjectByName(strX1);
									if(grabO == null)
									{
										grabO = loadedGame.GetObjectByNameOld(strX1);
									}
								}
								if(grabO != null)
								{
									grabO.description = strX4;
								}
								break;
							}
							case Command.CommandType.CT_SetPlayerDesc:
							{
								loadedGame.ThePlayer.Description = strX4;
								break;
							}
							case Command.CommandType.CT_SetVarFromRoomProperty:
							{
								// Copies a room's custom property into a variable. strX2 reads
								// room:property, and "<CurrentRoom>" stands for the player's room.
								// For example, "Hall:Light" reads the property Light of the room
								// named Hall. Text that does not split into exactly two parts, or
								// a room that is not found, leaves the value empty.
								GameVariable tmpVar = loadedGame.GetVariableByName(strX1);
								if(tmpVar != null)
								{
									string[] arrProp = strX2.Split(new string[]{":"}, StringSplitOptions.None);
									string strValue = string.Empty;
									if(arrProp.Length == 2)
									{
										string strRoomName = arrProp[0];
										string strPropName = arrProp[1];
										Room tmpRoom = null;
										if(strRoomName == "<CurrentRoom>")
										{
											tmpRoom = loadedGame.ThePlayer.CurrentRoom;
										}
										else
										{
											tmpRoom = loadedGame.GetRoomByName(ref strRoomName);
										}
										if(tmpRoom != null)
										{
											strValue = GetCustomPropertyValue(tmpRoom.CustomProperties, strPropName);
										}
									}
									// This is called even when the value stayed empty. A string
									// variable is then cleared, and a numeric one logs a
									// conversion error and keeps its value.
									AssignVariableFromProperty(tmpVar, strX1, strValue, "Room");
								}
								break;
							}
							case Command.CommandType.CT_SetVarFromTimerProperty:
							{
								// Works like the room case, but strX2 reads timer:property.
								GameVariable tmpVar = loadedGame.GetVariableByName(strX1);
								if(tmpVar != null)
								{
									string[] arrProp = strX2.Split(new string[]{":"}, StringSplitOptions.None);
									string strValue = string.Empty;
									if(arrProp.Length == 2)
									{
										var tmpTimer = loadedGame.GetTimerByName(arrProp[0]);
										if(tmpTimer != null)
										{
											strValue = GetCustomPropertyValue(tmpTimer.CustomProperties, arrProp[1]);
										}
									}
									AssignVariableFromProperty(tmpVar, strX1, strValue, "Timer");
								}
								break;
							}
							case Command.CommandType.CT_SetVarFromVariableProperty:
							{
								// strX2 reads variable:property. The property comes from the
								// source variable's custom properties, not from its value.
								GameVariable tmpVar = loadedGame.GetVariableByName(strX1);
								if(tmpVar != null)
								{
									string[] arrProp = strX2.Split(new string[]{":"}, StringSplitOptions.None);
									string strValue = string.Empty;
									if(arrProp.Length == 2)
									{
										GameVariable srcVar = loadedGame.GetVariableByName(arrProp[0]);
										if(srcVar != null)
										{
											strValue = GetCustomPropertyValue(srcVar.CustomProperties, arrProp[1]);
										}
									}
									AssignVariableFromProperty(tmpVar, strX1, strValue, "Variable");
								}
								break;
							}
							case Command.CommandType.CT_SetVarFromCharacterProperty:
							{
								// strX2 reads character:property, and the character is found by
								// name.
								GameVariable tmpVar = loadedGame.GetVariableByName(strX1);
								if(tmpVar != null)
								{
									string[] arrProp = strX2.Split(new string[]{":"}, StringSplitOptions.None);
									string strValue = string.Empty;
									if(arrProp.Length == 2)
									{
										Character srcChar = loadedGame.GetCharacterByName(arrProp[0]);
										if(srcChar != null)
										{
											strValue = GetCustomPropertyValue(srcChar.CustomProperties, arrProp[1]);
										}
									}
									AssignVariableFromProperty(tmpVar, strX1, strValue, "Character");
								}
								break;
							}
							case Command.CommandType.CT_SetVarFromItemProperty:
							{
								// strX2 reads item:property. "<Self>" takes grabObj, and any other
								// item is found only with the old name lookup.
								GameVariable tmpVar = loadedGame.GetVariableByName(strX1);
								if(tmpVar != null)
								{
									string[] arrProp = strX2.Split(new string[]{":"}, StringSplitOptions.None);
									string strValue = string.Empty;
									if(arrProp.Length == 2)
									{
										GameObject srcObj = null;
										if(arrProp[0] == "<Self>")
										{
											if(grabObj != null)
											{
												srcObj = grabObj;
											}
										}
										else
										{
											srcObj = loadedGame.GetObjectByNameOld(arrProp[0]);
										}
										if(srcObj != null)
										{
											strValue = GetCustomPropertyValue(srcObj.CustomProperties, arrProp[1]);
										}
									}
									AssignVariableFromProperty(tmpVar, strX1, strValue, "Item");
								}
								break;
							}
							case Command.CommandType.CT_SetVarFromPlayerProperty:
							{
								// Here strX2 is the property name itself, with nothing to split,
								// because there is only one player.
								GameVariable tmpVar = loadedGame.GetVariableByName(strX1);
								if(tmpVar != null)
								{
									string strValue = GetCustomPropertyValue(loadedGame.ThePlayer.CustomProperties, strX2);
									AssignVariableFromProperty(tmpVar, strX1, strValue, "Player");
								}
								break;
							}
							case Command.CommandType.CT_SetCompassImage:
							{
								// "<Default>" restores the compass image built into the program. A
								// game picture name that does not yield an Image, such as a media
								// file, leaves the current background unchanged.
								if(strX1 == "<Default>")
								{
									panel1.BackgroundImage = (Image)Rags.Properties.Resources._300px_Compass_Rose_English_North;
								}
								else
								{
									Image compassImage = loadedGame.GetPictureByName(strX1) as Image;
									if(compassImage != null)
									{
										panel1.BackgroundImage = compassImage;
									}
								}
								break;
							}
							case Command.CommandType.CT_SetUpDownImage:
							{
								// Works like the compass case, but for the up and down panel.
								if(strX1 == "<Default>")
								{
									panel2.BackgroundImage = (Image)Rags.Properties.Resources._300px_Compass_Rose_UD;
								}
								else
								{
									Image upDownImage = loadedGame.GetPictureByName(strX1) as Image;
									if(upDownImage != null)
									{
										panel2.BackgroundImage = upDownImage;
									}
								}
								break;
							}
							case Command.CommandType.CT_SetRoomProperty:
							case Command.CommandType.CT_SetRoomPropertyJS:
							{
								// strX1 reads room:property, strX2 is the operation and strX3 is
								// the value. The value is run through replacement once more. The
								// JS form evaluates the value as an expression before the
								// operation is applied.
								string strValue = loadedGame.PerformTextReplacements(strX3, null, "");
								string[] arrProp = strX1.Split(new string[]{":"}, StringSplitOptions.None);
								if(arrProp.Length == 2)
								{
									string strRoomName = arrProp[0];
									Room tmpRoom = null;
									if(strRoomName == "<CurrentRoom>")
									{
										tmpRoom = loadedGame.ThePlayer.CurrentRoom;
									}
									else
									{
										tmpRoom = loadedGame.GetRoomByName(ref strRoomName);
									}
									if(tmpRoom != null)
									{
										ChangeObjectCustomProperty(tmpRoom.CustomProperties, arrProp[1], strX2, strValue, tmpCommand.cmdtype == Command.CommandType.CT_SetRoomPropertyJS);
									}
								}
								break;
							}
							case Command.CommandType.CT_SetTimerProperty:
							case Command.CommandType.CT_SetTimerPropertyJS:
							{
								// strX1 reads timer:property. The timer is found by name, and the
								// JS form evaluates the value first.
								string strValue = loadedGame.PerformTextReplacements(strX3, null, "");
								string[] arrProp = strX1.Split(new string[]{":"}, StringSplitOptions.None);
								if(arrProp.Length == 2)
								{
									var tmpTimer = loadedGame.GetTimerByName(arrProp[0]);
									if(tmpTimer != null)
									{
										ChangeObjectCustomProperty(tmpTimer.CustomProperties, arrProp[1], strX2, strValue, tmpCommand.cmdtype == Command.CommandType.CT_SetTimerPropertyJS);
									}
								}
								break;
							}
							case Command.CommandType.CT_SetVariableProperty:
							case Command.CommandType.CT_SetVariablePropertyJS:
							{
								// strX1 reads variable:property, and the change goes to that
								// variable's custom property.
								string strValue = loadedGame.PerformTextReplacements(strX3, null, "");
								string[] arrProp = strX1.Split(new string[]{":"}, StringSplitOptions.None);
								if(arrProp.Length == 2)
								{
									GameVariable tmpPropVar = loadedGame.GetVariableByName(arrProp[0]);
									if(tmpPropVar != null)
									{
										ChangeObjectCustomProperty(tmpPropVar.CustomProperties, arrProp[1], strX2, strValue, tmpCommand.cmdtype == Command.CommandType.CT_SetVariablePropertyJS);
									}
								}
								break;
							}
							case Command.CommandType.CT_SetItemProperty:
							case Command.CommandType.CT_SetItemPropertyJS:
							{
								// strX1 reads item:property. "<Self>" uses grabObj, and other
								// items are found only with the old name lookup.
								string strValue = loadedGame.PerformTextReplacements(strX3, null, "");
								string[] arrProp = strX1.Split(new string[]{":"}, StringSplitOptions.None);
								if(arrProp.Length == 2)
								{
									GameObject tmpPropObj = null;
									if(arrProp[0] == "<Self>")
									{
										if(grabObj != null)
										{
											tmpPropObj = grabObj;
										}
									}
									else
									{
										tmpPropObj = loadedGame.GetObjectByNameOld(arrProp[0]);
									}
									if(tmpPropObj != null)
									{
										ChangeObjectCustomProperty(tmpPropObj.CustomProperties, arrProp[1], strX2, strValue, tmpCommand.cmdtype == Command.CommandType.CT_SetItemPropertyJS);
									}
								}
								break;
							}
							case Command.CommandType.CT_SetCharProperty:
							case Command.CommandType.CT_SetCharPropertyJS:
							{
								// strX1 reads character:property, and the character is found by
								// name.
								string strValue = loadedGame.PerformTextReplacements(strX3, null, "");
								string[] arrProp = strX1.Split(new string[]{":"}, StringSplitOptions.None);
								if(arrProp.Length == 2)
								{
									Character tmpPropChar = loadedGame.GetCharacterByName(arrProp[0]);
									if(tmpPropChar != null)
									{
										ChangeObjectCustomProperty(tmpPropChar.CustomProperties, arrProp[1], strX2, strValue, tmpCommand.cmdtype == Command.CommandType.CT_SetCharPropertyJS);
									}
								}
								break;
							}
							case Command.CommandType.CT_SetPlayerProperty:
							case Command.CommandType.CT_SetPlayerPropertyJS:
							{
								// strX1 is the player's property name, with nothing to split.
								string strValue = loadedGame.PerformTextReplacements(strX3, null, "");
								ChangeObjectCustomProperty(loadedGame.ThePlayer.CustomProperties, strX1, strX2, strValue, tmpCommand.cmdtype == Command.CommandType.CT_SetPlayerPropertyJS);
								break;
							}
							case Command.CommandType.CT_SetCharRoom:
							{
								// Moves a character to another room and runs the character's leave
								// and enter actions when the player can see them. The leave action
								// runs before the move, and only if the character starts in the
								// player's room. A character that is not found throws on the next
								// line, and the closing catch reports it.
								Character tmpChar = loadedGame.GetCharacterByName(strX1);
								if(tmpChar.CurrentRoom == loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString())
								{
									Action a = tmpChar.GetActionByName("<<On Character Leave>>");
									if(!(a == null))
									{
										RunAction(ref a, null);
									}
								}
								string strRoomNameOrID = string.Empty;
								try
								{
									System.Guid newGuid = new System.Guid(strX2);
									// GUID text is kept exactly as written. A room name is
									// resolved to its ID, and strX2 is overwritten with that ID,
									// so the comparisons below work on the ID.
									strRoomNameOrID = (strX2);
								}
								catch
								{
									Room tmpR = loadedGame.GetRoomByName(ref strX2);
									if(tmpR != null)
									{
										strRoomNameOrID = tmpR.UniqueID.ToString();
										strX2 = strRoomNameOrID;
									}
								}
								// With the current-room placeholder, the character joins the
								// player and the enter action runs here. The test at the end still
								// sees the placeholder text, not the room ID, so the enter action
								// does not run a second time.
								if(strX2 == Room.CurrentRoomGuid.ToString())
								{
									loadedGame.GetCharacterByName(strX1).CurrentRoom = loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString();
									Action a = tmpChar.GetActionByName("<<On Character Enter>>");
									if(!(a == null))
									{
										RunAction(ref a, null);
									}
								}
								else if(strX2 == Room.VoidRoomGuid.ToString())
								{
									loadedGame.GetCharacterByName(strX1).CurrentRoom = Room.VoidRoomGuid.ToString();
								}
								else
								{
									if(strRoomNameOrID != string.Empty)
									{
										loadedGame.GetCharacterByName(strX1).CurrentRoom = strRoomNameOrID;
									}
									else
									{
										// The leave action has already run. This break also skips
										// the refresh of the character list.
										System.Windows.Forms.MessageBox.Show("Error in command CT_MoveChar.  Could not locate a room called " + strX2);
										break;
									}
								}										
								// For a destination given as an ID or a name, the enter action
								// runs only when that room is the player's current room.
								if(strX2 == loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString())
								{
									Action a = tmpChar.GetActionByName("<<On Character Enter>>");
									if(!(a == null))
									{
										RunAction(ref a, null);
									}
								}
								// The character list is refreshed without writing any text, so a
								// move shows only through the character actions above.
								RefreshCharacterListSilently();
								break;
							}
							case Command.CommandType.CT_Teleport:
							{
								// The player's room is set to whatever the lookup returns. The
								// room view is refreshed only when that is not null.
								try
								{
									loadedGame.ThePlayer.CurrentRoom = loadedGame.GetRoomByID(new System.Guid(strX1));
								}
								catch
								{
									loadedGame.ThePlayer.CurrentRoom = loadedGame.GetRoomByName(ref strX1);
								}
								if(loadedGame.ThePlayer.CurrentRoom != null)
								{
									RefreshRoom(false, true);
								}
								break;
							}
							case Command.CommandType.CT_TeleportToChar:
							{
								// Moves the player to the room the named character is in. A
								// character in the void, or held as the current-room placeholder,
								// does not move the player, and the current room is shown again.
								// Any exception here is swallowed without a message.
								try
								{
									Character tmpC = null;
									tmpC = loadedGame.GetCharacterByName(strX1);
									if(tmpC != null)
									{
										if(tmpC.CurrentRoom != Room.VoidRoomGuid.ToString() && tmpC.CurrentRoom != Room.CurrentRoomGuid.ToString())
										{
											loadedGame.ThePlayer.CurrentRoom = loadedGame.GetRoomByID(new System.Guid(tmpC.CurrentRoom));
										}
										if(loadedGame.ThePlayer.CurrentRoom != null)
										{
											RefreshRoom(false, true);
										}
									}
								}
								catch
								{
								}
								break;
							}
							case Command.CommandType.CT_TeleportToItemInRoom:
							{
								// Moves the player to the room that holds the named object. This
								// only works for an object lying in a room, and it uses the plain
								// name lookup. Any exception is swallowed without a message.
								try
								{
									GameObject tmpG = loadedGame.GetObjectByName(strX1);
									if(tmpG != null)
									{
										if(tmpG.locationtype == GameObject.LocationType.InLocation)
										{
											loadedGame.ThePlayer.CurrentRoom = loadedGame.GetRoomByID(new System.Guid(tmpG.locationname));
										}
										if(loadedGame.ThePlayer.CurrentRoom != null)
										{
											RefreshRoom(false, true);
										}
									}
								}
								catch
								{
								}
								break;
							}
							case Command.CommandType.CT_MoveCharToItem:
							{
								// Moves the character into the room of an object that lies in a
								// room. If the player is in that room, the view is refreshed
								// without moving the player. Any exception is swallowed without a
								// message.
								try
								{
									Character grabC = loadedGame.GetCharacterByName(strX1);
									GameObject grabO = loadedGame.GetObjectByName(strX2);
									if(grabO != null && grabC != null)
									{
										if(grabO.locationtype == GameObject.LocationType.InLocation)
										{
											grabC.CurrentRoom = grabO.locationname;
										}
										if(loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString() == grabO.locationname)
										{
											RefreshRoom(false, false);
										}
									}
								}
								catch
								{
								}
								break;
							}
							case Command.CommandType.CT_SetCharDesc:
							{
								// A character that is not found throws here, and the closing catch
								// reports it.
								loadedGame.GetCharacterByName(strX1).Description = strX4;
								break;
							}
							case Command.CommandType.CT_SetRoomDesc:
							{
								// The room may be the current-room placeholder, GUID text or a
								// room name. It gets the command text as its new description.
								Room grabR = null;
								if(strX1 == Room.CurrentRoomGuid.ToString())
								{
									grabR = loadedGame.ThePlayer.CurrentRoom;
								}
								else
								{
									try
									{
										grabR = loadedGame.GetRoomByID(new System.Guid(strX1));
									}
									catch
									{
										grabR = loadedGame.GetRoomByName(ref strX1);
									}
								}
								if(grabR != null)
								{
									grabR.Description = strX4;
								}
								break;
							}
							case Command.CommandType.CT_EvaluateExpression:
							{
								// The command text goes through replacement once more. The
								// evaluated result, whatever its type, is handed to
								// ProcessEvaluationResult.
								strX4 = loadedGame.PerformTextReplacements(strX4, null, "");
								object oReturn = null;
								MathEval.EvaluateString(ref oReturn, strX4);
								ProcessEvaluationResult(ref oReturn);
								break;
							}
							case Command.CommandType.CT_GetUserInput:
							{
								// Asks the player for a number and stores it in the variable named
								// by strX2. "Text" asks for typed input and "Custom" for a pick
								// from the command's custom choices. Any other strX1 leaves the
								// input type as None. strX3 is the prompt. The input is shown
								// either as choices drawn on the main picture or as a dialog, and
								// a cancel returns false, which ends this list.
								AdditionalInputFrm dlgAdd = null;
								Action.ActionInputType inType= Action.ActionInputType.None;
								if(strX1.Equals("Text"))
								{
									inType = Action.ActionInputType.Text;
								}
								else if(strX1.Equals("Custom"))
								{
									inType = Action.ActionInputType.CustomChoice;
								}
								// If no picture is showing and enhanced graphics are requested, a
								// blank GamePicture goes in the Tag, so the choices below have
								// somewhere to be drawn.
								if(this.pbMainPic.Tag == null && tmpCommand.EnhInputData.bUseEnhancedGraphics)
								{
									GamePicture tmpBlankPic = new GamePicture();
									tmpBlankPic.enhinputdata = tmpCommand.EnhInputData;
									pbMainPic.Tag = tmpBlankPic;
								}
								else
								{
									// Otherwise the picture already shown takes this command's
									// input settings, so its drawing follows the command.
									GamePicture pp1 = this.pbMainPic.Tag as GamePicture;
									if(pp1 != null)
									{
										pp1.enhinputdata = tmpCommand.EnhInputData;
									}
								}
								bool bEnhanced = false;
								if(inType == Action.ActionInputType.CustomChoice)
								{
									// Choices are drawn on the picture only when the Tag holds a
									// GamePicture, the main picture is visible and the command
									// asks for enhanced graphics. Otherwise a dialog with a list
									// is used.
									if(this.pbMainPic.Tag is GamePicture && !loadedGame.bHideMainPicDisplay && tmpCommand.EnhInputData.bUseEnhancedGraphics)
									{
										bEnhanced = true;
										GamePicture p = this.pbMainPic.Tag as GamePicture;
										// An empty NewImage, or "No Change", keeps the current
										// picture. Any other name switches the picture and moves
										// the Tag to that GamePicture.
										if(p.enhinputdata.NewImage != string.Empty)
										{
											if(p.enhinputdata.NewImage != "No Change")
											{
												this.pbMainPic.Image = (Image)loadedGame.GetPictureByName(p.enhinputdata.NewImage);
												GamePicture ppTemp2 = loadedGame.GetGamePictureByName(p.enhinputdata.NewImage);
												if(ppTemp2 != null)
												{
													this.pbMainPic.BackgroundImage = ppTemp2.GetTheImage();
													ppTemp2.enhinputdata = tmpCommand.EnhInputData;
													// The new picture gets the same Choices list object,
													// not a copy. The entries that p fills below
													// therefore belong to the picture now in the Tag.
													ppTemp2.Choices = p.Choices;
													this.pbMainPic.Tag = ppTemp2;
												}
											}
										}
										// The list is rebuilt each time. The prompt comes first,
										// then each custom choice after text replacement.
										p.Choices.Clear();
										if(loadedGame.PerformTextReplacements(strX3, null, "") == string.Empty)
										{
											p.Choices.Add("Please make a selection:");
										}
										else
										{
											p.Choices.Add(loadedGame.PerformTextReplacements(strX3, null, ""));
										}
										foreach(string strCustom in tmpCommand.CustomChoices)
										{
											p.Choices.Add(loadedGame.PerformTextReplacements(strCustom, null, ""));
										}
										// Cancel is added when the command allows it. It is also
										// added when the list holds nothing but the prompt, so the
										// player always has something to pick.
										if(p.enhinputdata.bAllowCancel)
										{
											p.Choices.Add("Cancel");
										}
										else
										{
											if(p.Choices.Count <= 1)
											{
												p.Choices.Add("Cancel");
											}
										}
									}
									else
									{
										// The custom choices go into a temporary ListBox, which
										// the dialog takes as its source instead of the inventory
										// list.
										ListBox lbCustom = new ListBox();
										foreach(string strCustom in tmpCommand.CustomChoices)
										{
											lbCustom.Items.Add(loadedGame.PerformTextReplacements(strCustom, null, ""));
										}
										dlgAdd = new AdditionalInputFrm(inType, ref lbCustom, ref lbRoomObjects, ref lbCharacters);
									}
								}
								else
								{
									dlgAdd = new AdditionalInputFrm(inType, ref lbInventory, ref lbRoomObjects, ref lbCharacters);
								}
								if(dlgAdd != null)
								{
									dlgAdd.lblTitle.Text = loadedGame.PerformTextReplacements(strX3, null, "");
									dlgAdd.btnCancel.Enabled = tmpCommand.EnhInputData.bAllowCancel;
								}
								// bEnhanced is only set when the main picture is visible, so on
								// this path dlgAdd has always been created.
								if(loadedGame.bHideMainPicDisplay)
								{
									dlgAdd.StartPosition = FormStartPosition.CenterParent;
									bool bValid = false;
									// The dialog reopens until the text converts to a number. Any
									// result other than OK returns false and ends the list.
									while(!bValid)
									{
										System.Windows.Forms.DialogResult dlgResult = dlgAdd.ShowDialog();
										string strInput = dlgAdd.txtInput.Text;
										// Retry shows the dialog once more, and the result of that
										// second showing is the one tested.
										if(dlgResult == System.Windows.Forms.DialogResult.Retry)
										{
											dlgResult = dlgAdd.ShowDialog();
										}
										if(dlgResult != System.Windows.Forms.DialogResult.OK)
										{
											return false;
										}
										try
										{
											Convert.ToDouble(strInput);
											bValid = true;
										}
										catch
										{
											System.Windows.Forms.MessageBox.Show("Sorry, you must enter a valid number.");
											bValid = false;
										}
									}
								}
								else if(bEnhanced)
								{
									// Clearing the choice first makes the loop wait for a new
									// pick. The other clickable areas are disabled so that the
									// pick can only come from the main picture.
									selectedEnhancedChoice = null;
									scStatusBar.Enabled = false;
									this.pbMainPic.Enabled = true;
									this.pbRoomThumb.Enabled = false;
									this.picPlayer.Enabled = false;
									this.pbMainPic.Invalidate();
									// The form's messages are pumped every 100 ms, so clicks on
									// the picture keep working, until a choice arrives in
									// selectedEnhancedChoice. This list stays blocked here the
									// whole time.
									while(selectedEnhancedChoice == null)
									{
										System.Windows.Forms.Application.DoEvents();
										System.Threading.Thread.Sleep(100);
									}
									//Remove Choices if enhanced.
									((pbMainPic.Tag as GamePicture).Choices).Clear();
									this.pbMainPic.Invalidate();
									this.scStatusBar.Enabled = true;
									this.pbMainPic.Enabled = true;
									this.pbRoomThumb.Enabled = true;
									this.picPlayer.Enabled = true;
									// Cancel is matched without regard to case, through ToUpper.
									if(selectedEnhancedChoice.ToString().ToUpper() == "CANCEL")
									{
										return false;
									}
								}
								else
								{
									// The dialog is given the size of the main picture and placed
									// over it.
									dlgAdd.Width = this.pbMainPic.Width;
									dlgAdd.Height = this.pbMainPic.Height;
									dlgAdd.Location = this.pbMainPic.PointToScreen(this.pbMainPic.Location);

									bool bValid = false;
									while(!bValid)
									{
										System.Windows.Forms.DialogResult dlgResult = dlgAdd.ShowDialog(this.pbMainPic);
										string strReturn = string.Empty;

										if(inType != Action.ActionInputType.CustomChoice)
										{
											strReturn = dlgAdd.txtInput.Text;
										}
										else
										{
											// In a custom choice, the value is the first cell of
											// the first selected row, so a row must be selected.
											strReturn = dlgAdd.dgvItems.SelectedRows[0].Cells[0].Value.ToString();
										}

										if(dlgResult == System.Windows.Forms.DialogResult.Retry)
										{
											dlgResult = dlgAdd.ShowDialog(this.pbMainPic);
										}
										if(dlgResult != System.Windows.Forms.DialogResult.OK)
										{
											return false;
										}
										try
										{
											Convert.ToDouble(strReturn);
											bValid = true;
										}
										catch
										{
											System.Windows.Forms.MessageBox.Show("Sorry, you must enter a valid number.");
											bValid = false;
										}
									}
								}
								// The variable's index parts choose the slot again. Typed input
								// and a custom pick both go through GetRestrictedValue. The scalar
								// keeps the result as a number, and array and nested slots store
								// its text.
								GameVariable tmpVar = loadedGame.GetVariableByName(strX2);
								int varIndex = GetArrayVarIndexFromName(strX2);
								int varInnerIndex = GetArrayVarInnerIndexFromName(strX2);
								if(tmpVar != null)
								{
									if(inType == Action.ActionInputType.Text)
									{
										if(varIndex == -1)
										{
											tmpVar.dNumType = GetRestrictedValue(tmpVar, dlgAdd.txtInput.Text);
										}
										else if(varInnerIndex == -1)
										{
											tmpVar.VarArray[varIndex] = this.GetRestrictedValue(tmpVar, dlgAdd.txtInput.Text).ToString();
										}
										else
										{
											((ArrayList)tmpVar.VarArray[varIndex])[varInnerIndex] = this.GetRestrictedValue(tmpVar, dlgAdd.txtInput.Text).ToString();
										}
									}
									else if(inType == Action.ActionInputType.CustomChoice)
									{
										string strTemp = string.Empty;
										if(!bEnhanced)
										{
											// A pick from the dialog is read from its grid. An
											// enhanced pick gives an object's name, a character's
											// Charname or the choice's own text.
											strTemp = dlgAdd.dgvItems.SelectedRows[0].Cells[0].Value.ToString();
										}
										else
										{
											if(selectedEnhancedChoice is GameObject)
											{
												strTemp = ((GameObject)selectedEnhancedChoice).name;
											}
											else if(selectedEnhancedChoice is Character)
											{
												strTemp = ((Character)selectedEnhancedChoice).Charname;
											}
											else
											{
												strTemp = selectedEnhancedChoice.ToString();
											}
										}
										// The string field is cleared before the number is stored,
										// so a custom choice never leaves old text behind.
										tmpVar.sString = string.Empty;
										if(strTemp != string.Empty)
										{
											if(varIndex == -1)
											{
												tmpVar.dNumType = GetRestrictedValue(tmpVar, strTemp);
											}
											else
											{
												if(varInnerIndex != -1)
												{
													((ArrayList)tmpVar.VarArray[varIndex])[varInnerIndex] = string.Empty;
													((ArrayList)tmpVar.VarArray[varIndex])[varInnerIndex] = this.GetRestrictedValue(tmpVar, strTemp).ToString();
												}
												else
												{
													tmpVar.VarArray[varIndex] = string.Empty;
													tmpVar.VarArray[varIndex] = this.GetRestrictedValue(tmpVar, strTemp).ToString();
												}
											}
										}
									}
								}
								break;
							}
							case Command.CommandType.CT_GetUserChoice:
							{
								// Asks the player for text or a choice and stores the result as
								// text in the variable named by strX2. strX1 chooses the kind of
								// input: free text, characters, characters and objects, objects,
								// custom choices or inventory. Unlike CT_GetUserInput, no number
								// check is made, and the dialog's Cancel button is always
								// disabled.
								AdditionalInputFrm dlgAdd = null;
								Action.ActionInputType inType= Action.ActionInputType.None;
								if(strX1.Equals("Text"))
								{
									inType = Action.ActionInputType.Text;
								}
								else if(strX1.Equals("Characters"))
								{
									inType = Action.ActionInputType.VisibleCharacter;
								}
								else if(strX1.Equals("Characters And Objects"))
								{
									inType = Action.ActionInputType.VisibleObjectInventory;
								}
								else if(strX1.Equals("Objects"))
								{
									inType = Action.ActionInputType.VisibleObject;
								}
								else if(strX1.Equals("Custom"))
								{
									inType = Action.ActionInputType.CustomChoice;
								}
								else if(strX1.Equals("Inventory"))
								{
									inType = Action.ActionInputType.Inventory;
								}
								if(this.pbMainPic.Tag == null && tmpCommand.EnhInputData.bUseEnhancedGraphics)
								{
									GamePicture tmpBlankPic = new GamePicture();
									tmpBlankPic.enhinputdata = tmpCommand.EnhInputData;
									pbMainPic.Tag = tmpBlankPic;
								}
								else
								{
									GamePicture pp1 = this.pbMainPic.Tag as GamePicture;
									if(pp1 != null)
									{
										pp1.enhinputdata = tmpCommand.EnhInputData;
									}
								}
								bool bEnhanced = false;
								if(inType == Action.ActionInputType.CustomChoice)
								{
									// Custom choices are handled as in CT_GetUserInput: the prompt
									// first, then each custom choice after replacement, and Cancel
									// when allowed or when no choices besides the prompt are left.
									if(this.pbMainPic.Tag is GamePicture && !loadedGame.bHideMainPicDisplay && tmpCommand.EnhInputData.bUseEnhancedGraphics)
									{
										bEnhanced = true;
										GamePicture p = this.pbMainPic.Tag as GamePicture;
										if(p.enhinputdata.NewImage != string.Empty)
										{
											if(p.enhinputdata.NewImage != "No Change")
											{
												this.pbMainPic.Image = (Image)loadedGame.GetPictureByName(p.enhinputdata.NewImage);
												GamePicture ppTemp2 = loadedGame.GetGamePictureByName(p.enhinputdata.NewImage);
												if(ppTemp2 != null)
												{
													this.pbMainPic.BackgroundImage = ppTemp2.GetTheImage();
													ppTemp2.enhinputdata = tmpCommand.EnhInputData;
													ppTemp2.Choices = p.Choices;
													this.pbMainPic.Tag = ppTemp2;
												}
											}
										}
										p.Choices.Clear();
										if(loadedGame.PerformTextReplacements(strX3, null, "") == string.Empty)
										{
											p.Choices.Add("Please make a selection:");
										}
										else
										{
											p.Choices.Add(loadedGame.PerformTextReplacements(strX3, null, ""));
										}
										foreach(string strCustom in tmpCommand.CustomChoices)
										{
											p.Choices.Add(loadedGame.PerformTextReplacements(strCustom, null, ""));
										}
										if(p.enhinputdata.bAllowCancel)
										{
											p.Choices.Add("Cancel");
										}
										else
										{
											if(p.Choices.Count <= 1)
											{
												p.Choices.Add("Cancel");
											}
										}
									}
									else
									{
										ListBox lbCustom = new ListBox();
										foreach(string strCustom in tmpCommand.CustomChoices)
										{
											lbCustom.Items.Add(loadedGame.PerformTextReplacements(strCustom, null, ""));
										}
										dlgAdd = new AdditionalInputFrm(inType, ref lbCustom, ref lbRoomObjects, ref lbCharacters);
									}
								}
								else
								{
									// Every choice kind except free text can use the enhanced
									// picture list, which is filled from inventory, room objects
									// or characters by GetActionInputs.
									if(tmpCommand.EnhInputData.bUseEnhancedGraphics && !loadedGame.bHideMainPicDisplay && inType != Action.ActionInputType.Text)
									{
										bEnhanced = true;
										// tmpPicL comes from the Tag. When the Tag was null, it
										// now holds the blank picture set above, because this
										// branch needs enhanced graphics.
										GamePicture tmpPicL = pbMainPic.Tag as GamePicture;
										if(tmpPicL.enhinputdata.NewImage != string.Empty)
										{
											if(tmpPicL.enhinputdata.NewImage != "No Change")
											{
												pbMainPic.Image = (Image)loadedGame.GetPictureByName(tmpPicL.enhinputdata.NewImage);
												GamePicture ppTemp = loadedGame.GetGamePictureByName(tmpPicL.enhinputdata.NewImage);
												if(ppTemp != null)
												{
													pbMainPic.BackgroundImage = ppTemp.GetTheImage();
													ppTemp.enhinputdata = tmpCommand.EnhInputData;
													ppTemp.Choices = tmpPicL.Choices;
													pbMainPic.Tag = ppTemp;
												}
											}
										}
										tmpPicL.Choices.Clear();
										if(loadedGame.PerformTextReplacements(strX3, null, "") == string.Empty)
										{
											tmpPicL.Choices.Add("Please make a selection");
										}
										else
										{
											tmpPicL.Choices.Add(loadedGame.PerformTextReplacements(strX3, null, ""));
										}
										// GetActionInputs adds the entries for the chosen kind
										// after the prompt, in the same Choices list.
										GetActionInputs(inType, ref tmpPicL.Choices);
										if(tmpPicL.enhinputdata.bAllowCancel)
										{
											tmpPicL.Choices.Add("Cancel");
										}
										else
										{
											if(tmpPicL.Choices.Count <= 1)
											{
												tmpPicL.Choices.Add("Cancel");
											}
										}
									}
									else
									{
										dlgAdd = new AdditionalInputFrm(inType, ref lbInventory, ref lbRoomObjects, ref lbCharacters);
									}
								}
								if(dlgAdd != null)
								{
									dlgAdd.lblTitle.Text = loadedGame.PerformTextReplacements(strX3, null, "");
									// With Cancel disabled, the dialog can only be closed another
									// way. A result other than OK still returns false.
									dlgAdd.btnCancel.Enabled = false;
								}
								if(loadedGame.bHideMainPicDisplay)
								{
									dlgAdd.StartPosition = FormStartPosition.CenterParent;
									System.Windows.Forms.DialogResult dlgResult = dlgAdd.ShowDialog();
									if(dlgResult == System.Windows.Forms.DialogResult.Retry)
									{
										dlgResult = dlgAdd.ShowDialog();
									}
									if(dlgResult != System.Windows.Forms.DialogResult.OK)
									{
										return false;
									}
								}
								else if(bEnhanced)
								{
									selectedEnhancedChoice = null;
									scStatusBar.Enabled = false;
									this.pbMainPic.Enabled = true;
									this.pbRoomThumb.Enabled = false;
									this.picPlayer.Enabled = false;
									this.pbMainPic.Invalidate();
									// The wait also ends when a break is requested. With no choice
									// made, reading the choice below fails, and the closing catch
									// shows no message while bBreakHere is set.
									while(selectedEnhancedChoice == null && !bBreakHere)
									{
										System.Windows.Forms.Application.DoEvents();
										System.Threading.Thread.Sleep(100);
									}
									//Remove Choices if enhanced.
									((pbMainPic.Tag as GamePicture).Choices).Clear();
									this.pbMainPic.Invalidate();
									this.scStatusBar.Enabled = true;
									this.pbMainPic.Enabled = true;
									this.pbRoomThumb.Enabled = true;
									this.picPlayer.Enabled = true;
									if(selectedEnhancedChoice.ToString().ToUpper() == "CANCEL")
									{
										bReturn = false;
										return bReturn;
									}
								}
								else
								{
									dlgAdd.Width = this.pbMainPic.Width;
									dlgAdd.Height = this.pbMainPic.Height;
									dlgAdd.Location = this.pbMainPic.PointToScreen(this.pbMainPic.Location);
									if(dlgAdd.ShowDialog(pbMainPic) != System.Windows.Forms.DialogResult.OK)
									{
										return false;
									}
								}
								GameVariable tmpVar = loadedGame.GetVariableByName(strX2);
								int varIndex = GetArrayVarIndexFromName(strX2);
								int varInnerIndex = GetArrayVarInnerIndexFromName(strX2);
								if(tmpVar != null)
								{
									// Every kind of choice stores text. The variable's type is not
									// checked, so a pick goes into sString or into a slot even for
									// a numeric variable. Input type None matches no case and
									// stores nothing.
									switch(inType)
									{
										case Action.ActionInputType.VisibleObject:
										case Action.ActionInputType.VisibleCharacter:
										case Action.ActionInputType.VisibleObjectInventory:
										case Action.ActionInputType.CustomChoice:
										case Action.ActionInputType.Inventory:
										{
											string strTemp = string.Empty;
											if(!bEnhanced)
											{
												strTemp = dlgAdd.dgvItems.SelectedRows[0].Cells[0].Value.ToString();
											}
											else
											{
												if(selectedEnhancedChoice is GameObject)
												{
													strTemp = ((GameObject)selectedEnhancedChoice).name;
												}
												else if(selectedEnhancedChoice is Character)
												{
													strTemp = ((Character)selectedEnhancedChoice).Charname;
												}
												else
												{
													strTemp = selectedEnhancedChoice.ToString();
												}
											}
											tmpVar.sString = string.Empty;
											// An empty pick leaves sString cleared and the array
											// slots unchanged.
											if(strTemp != string.Empty)
											{
												if(varIndex == -1)
												{
													tmpVar.sString = strTemp;
												}
												else
												{
													if(varInnerIndex == -1)
													{
														tmpVar.VarArray[varIndex] = string.Empty;
														tmpVar.VarArray[varIndex] = strTemp;
													}
													else
													{
														((ArrayList)tmpVar.VarArray[varIndex])[varInnerIndex] = string.Empty;
														((ArrayList)tmpVar.VarArray[varIndex])[varInnerIndex] = strTemp;
													}
												}
											}
											break;
										}
										case Action.ActionInputType.Text:
										{
											// Free text is stored as typed, with no replacement or
											// conversion.
											if(varIndex == -1)
											{
												tmpVar.sString = dlgAdd.txtInput.Text;
											}
											else if(varInnerIndex == -1)
											{
												tmpVar.VarArray[varIndex] = dlgAdd.txtInput.Text;
											}
											else
											{
												((ArrayList)tmpVar.VarArray[varIndex])[varInnerIndex] = dlgAdd.txtInput.Text;
											}
											break;
										}
									}
								}
								break;
							}
							case Command.CommandType.CT_SetCharPortrait:
							{
								Character grabC = null;
								grabC = loadedGame.GetCharacterByName(strX1);
								if(grabC != null)
								{
									// Only the stored portrait name changes. The picture on screen
									// stays until something redraws it.
									grabC.CharPortrait = strX2;
								}
								break;
							}
							case Command.CommandType.CT_SetRoomPic:
							{
								// Sets a room's picture. The display is redrawn only when that
								// room is the player's current room. With the main picture hidden,
								// the picture is pasted inline, if the game allows. Otherwise the
								// Tag, the background and the layered foreground are reloaded.
								Room grabR = null;
								if(strX1 == Room.CurrentRoomGuid.ToString())
								{
									grabR = loadedGame.ThePlayer.CurrentRoom;
								}
								else
								{
									try
									{
										grabR = loadedGame.GetRoomByID(new System.Guid(strX1));
									}
									catch
									{
										grabR = loadedGame.GetRoomByName(ref strX1);
									}
								}
								if(grabR == null)
								{
									break;
								}
								grabR.RoomPic = strX2;
								if(grabR != loadedGame.ThePlayer.CurrentRoom)
								{
									break;
								}
								if(loadedGame.bHideMainPicDisplay)
								{
									//ask for inline image
									if(loadedGame.bUseInlineImages)
									{
										this.rtMain.ReadOnly = false;
										Clipboard.SetDataObject(loadedGame.GetPictureByName(grabR.RoomPic));
										this.rtMain.Paste();
										this.rtMain.AppendText("\r\n");
										this.rtMain.ReadOnly = true;
									}
									break;
								}
								this.pbMainPic.Tag = loadedGame.GetGamePictureByName(grabR.RoomPic);
								// The `as` casts give null for media strings, so a media file set
								// as a room picture clears the picture box instead of playing.
								this.pbMainPic.BackgroundImage = loadedGame.GetPictureByName(grabR.RoomPic) as Image;
								this.pbMainPic.Image = loadedGame.GetPictureByName(grabR.LayeredRoomPic) as Image;
								break;
							}
							case Command.CommandType.CT_SetLayeredRoomPic:
							{
								Room grabR = null;
								if(strX1 == Room.CurrentRoomGuid.ToString())
								{
									grabR = loadedGame.ThePlayer.CurrentRoom;
								}
								else
								{
									try
									{
										grabR = loadedGame.GetRoomByID(new System.Guid(strX1));
									}
									catch
									{
										grabR = loadedGame.GetRoomByName(ref strX1);
									}
								}
								if(grabR == null)
								{
									break;
								}
								// "<None>" is stored as an empty name, meaning no layer.
								if(strX2 == "<None>")
								{
									strX2 = "";
								}
								grabR.LayeredRoomPic = strX2;
								// Nothing is redrawn when the room is not the current one or when
								// the main picture is hidden. No inline paste happens for a layer.
								if(grabR != loadedGame.ThePlayer.CurrentRoom || loadedGame.bHideMainPicDisplay)
								{
									break;
								}
								this.pbMainPic.Tag = loadedGame.GetGamePictureByName(grabR.RoomPic);
								this.pbMainPic.BackgroundImage = loadedGame.GetPictureByName(grabR.RoomPic) as Image;
								this.pbMainPic.Image = loadedGame.GetPictureByName(grabR.LayeredRoomPic) as Image;
								// The room thumbnail gets the layered picture too, not the room
								// picture.
								this.pbRoomThumb.Image = loadedGame.GetPictureByName(grabR.LayeredRoomPic) as Image;
								break;
							}
							case Command.CommandType.CT_SetPlayerPic:
							{
								// The portrait name is stored on the player first.
								// SetPlayerPicture is then told that this is the base picture, not
								// a layer.
								loadedGame.ThePlayer.PlayerPortrait = strX1;
								this.SetPlayerPicture(strX1, false);
								break;
							}
							case Command.CommandType.CT_SetLayeredPlayerPic:
							{
								if(strX1 == "<None>")
								{
									strX1 = "";
								}
								loadedGame.ThePlayer.PlayerLayeredImage = strX1;
								// The old layer is cleared first, so "<None>" (no layer) does not keep it.
								this.picPlayer.Image = null;
								// The true argument marks this as the layered player picture.
								SetPlayerPicture(strX1, true);
								break;
							}
							case Command.CommandType.CT_PictureDisplay:
							{
								// Shows any named picture. An Image goes into the picture box.
								// Anything else goes to the media player, and the `as` cast gives
								// it null when the lookup returned something that is not a string.
								if(!loadedGame.bHideMainPicDisplay)
								{
									this.pbMainPic.Image = null;
									object obj = loadedGame.GetPictureByName(strX1);
									Image answer = obj as Image;
									if(answer != null)
									{
										this.axMainPicture.Visible = false;
										this.pbMainPic.Visible = true;
										this.pbMainPic.Tag = loadedGame.GetGamePictureByName(strX1);
										this.pbMainPic.BackgroundImage = answer;
									}
									else
									{
										this.axMainPicture.Visible = true;
										this.pbMainPic.Visible = false;
										this.axMainPicture.URL = obj as string;
									}
								}
								else
								{
									//ask for inline image
									if(loadedGame.bUseInlineImages)
									{
										this.rtMain.ReadOnly = false;
										Clipboard.SetDataObject(loadedGame.GetPictureByName(strX1));
										this.rtMain.Paste();
										this.rtMain.AppendText("\r\n");
										this.rtMain.ReadOnly = true;
									}
								}
								break;
							}
							case Command.CommandType.CT_PlayBackgroundMusic:
							{
								// Images are ignored. Anything else is taken as a media URL, and
								// the current music fades out before the new URL is set.
								object obj = loadedGame.GetPictureByName(strX1);
								if(!(obj is Image))
								{
									FadeSoundEffect(this.axBackgroundMusic);
									this.axBackgroundMusic.URL = obj as string;
								}
								break;
							}
							case Command.CommandType.CT_StopBackgroundMusic:
							{
								FadeSoundEffect(this.axBackgroundMusic);
								// The fade runs before the stop, so the music does not cut off
								// sharply.
								this.axBackgroundMusic.Ctlcontrols.stop();
								break;
							}
							case Command.CommandType.CT_PlaySoundEffect:
							{
								object obj = loadedGame.GetPictureByName(strX1);
								if(!(obj is Image))
								{
									// Sound effects start at once, with no fade, and replace any
									// effect still playing.
									this.axSoundEffect.URL = obj as string;
								}
								break;
							}
							case Command.CommandType.CT_ShowOnlyMainPicture:
							{
								if(!loadedGame.bHideMainPicDisplay)
								{
									// Only the foreground image changes. The background and the
									// Tag stay, so enhanced choices keep using the picture they
									// had.
									this.pbMainPic.Image = loadedGame.GetPictureByName(strX1) as Image;
								}
								break;
							}
							case Command.CommandType.CT_ActionActive:
							{
								// Turns one of an object's actions on or off. strX2 reads
								// action-state, split at the last dash so that action names may
								// contain dashes. For example, "Open-Lid-Active" gives the action
								// "Open-Lid" and the state "Active". Text with no dash makes
								// Substring throw, and the closing catch reports it.
								GameObject grabObj2 = null;
								if(strX1 == "00000000-0000-0000-0000-000000000004")
								{
									if(grabObj != null)
									{
										grabObj2 = grabObj;
									}
								}
								else
								{
									grabObj2 = loadedGame.GetObjectByName(strX1);
									if(grabObj2 == null)
									{
										grabObj2 = loadedGame.GetObjectByNameOld(strX1);
									}
								}
								if(grabObj2 != null)
								{
									string actionname = strX2.Substring(0, strX2.LastIndexOf('-'));
									string actionActivation = strX2.Substring(strX2.LastIndexOf('-')+1);
									Action grabAct = grabObj2.GetActionByName(actionname);
									if(grabAct != null)
									{
										// Only the exact text "Active" turns the action on. Any
										// other state turns it off.
										if(actionActivation == "Active")
										{
											grabAct.bActive = true;
										}
										else
										{
											grabAct.bActive = false;
										}
									}
								}
								break;
							}
							case Command.CommandType.CT_SetCharActionActive:
							{
								// Works like CT_ActionActive, but for a character's action, split
								// at the last dash in the same way.
								Character grabChar = loadedGame.GetCharacterByName(strX1);
								if(grabChar != null)
								{
									string actionname = strX2.Substring(0, strX2.LastIndexOf('-'));
									string actionActivation = strX2.Substring(strX2.LastIndexOf('-')+1);
									Action grabAct = grabChar.GetActionByName(actionname);
									if(grabAct != null)
									{
										if(actionActivation == "Active")
										{
											grabAct.bActive = true;
										}
										else
										{
											grabAct.bActive = false;
										}
									}
								}
								break;
							}
							case Command.CommandType.CT_SetCharGender:
							{
								Character grabC = loadedGame.GetCharacterByName(strX1);
								if(grabC != null)
								{
									// Unlike CT_SetPlayerGender, this Enum.Parse call is
									// case-sensitive, so "male" fails when the enum member is
									// "Male", and the closing catch reports it.
									grabC.CharGender = (Player.Gender)Enum.Parse(typeof(Player.Gender), strX2);
								}
								break;
							}
							case Command.CommandType.CT_SetCharNameOverride:
							{
								Character grabC = loadedGame.GetCharacterByName(strX1);
								if(grabC != null)
								{
									// The override comes from the third part, after replacement.
									grabC.CharnameOverride = strX3;
								}
								break;
							}
							case Command.CommandType.CT_SetRoomSDesc:
							{
								Room grabR = null;
								try
								{
									// The room is found by GUID text or by name, and it gets the
									// third part as its short description.
									grabR = loadedGame.GetRoomByID(new System.Guid(strX1));
								}
								catch
								{
									grabR = loadedGame.GetRoomByName(ref strX1);
								}
								if(grabR != null)
								{
									grabR.SDesc = strX3;
								}
								break;
							}
							case Command.CommandType.CT_SetItemSDesc:
							{
								GameObject grabO = null;
								try
								{
									// The Guid is parsed only to test the form of the text. GUID
									// text then goes to GetObjectByName, and anything else goes to
									// the old name lookup.
									System.Guid newGuid = new System.Guid(strX1);
									grabO = loadedGame.GetObjectByName(strX1);
								}
								catch
								{
									grabO = loadedGame.GetObjectByNameOld(strX1);
								}
								if(grabO != null)
								{
									grabO.sdesc = strX3;
								}
								break;
							}
							case Command.CommandType.CT_SetPlayerActionActive:
							{
								// Works like the object case for the player's own actions, split
								// at the last dash.
								if(loadedGame.ThePlayer != null)
								{
									string actionname = strX2.Substring(0, strX2.LastIndexOf('-'));
									string actionActivation = strX2.Substring(strX2.LastIndexOf('-')+1);
									Action grabAct = loadedGame.ThePlayer.GetActionByName(actionname);
									if(grabAct != null)
									{
										if(actionActivation == "Active")
										{
											grabAct.bActive = true;
										}
										else
										{
											grabAct.bActive = false;
										}
									}
								}
								break;
							}
							case Command.CommandType.CT_SetRoomActionActive:
							{
								// Works like the object case for a room's actions. The room is
								// found by GUID text or by name.
								Room grabR = null;
								try
								{
									grabR = loadedGame.GetRoomByID(new System.Guid(strX1));
								}
								catch
								{
									grabR = loadedGame.GetRoomByName(ref strX1);
								}
								if(grabR != null)
								{
									string actionname = strX2.Substring(0, strX2.LastIndexOf('-'));
									string actionActivation = strX2.Substring(strX2.LastIndexOf('-')+1);
									Action grabAct = grabR.GetActionByName(actionname);
									if(grabAct != null)
									{
										if(actionActivation == "Active")
										{
											grabAct.bActive = true;
										}
										else
										{
											grabAct.bActive = false;
										}
									}
								}
								break;
							}
							case Command.CommandType.CT_SetItemLocked:
							{
								GameObject grabObj2 = null;
								if(strX1 == "00000000-0000-0000-0000-000000000004")
								{
									if(grabObj != null)
									{
										grabObj2 = grabObj;
									}
								}
								else
								{
									grabObj2 = loadedGame.GetObjectByName(strX1);
									if(grabObj2 == null)
									{
										grabObj2 = loadedGame.GetObjectByNameOld(strX1);
									}
								}
								if(grabObj2 != null)
								{
									// Only the exact text "Locked" locks the object. Any other
									// text unlocks it.
									if(strX2 == "Locked")
									{
										grabObj2.bLocked = true;
									}
									else
									{
										grabObj2.bLocked = false;
									}
								}
								break;
							}
							case Command.CommandType.CT_SetItemOpen:
							{
								GameObject grabObj2 = null;
								if(strX1 == "00000000-0000-0000-0000-000000000004")
								{
									if(grabObj != null)
									{
										grabObj2 = grabObj;
									}
								}
								else
								{
									grabObj2 = loadedGame.GetObjectByName(strX1);
									if(grabObj2 == null)
									{
										grabObj2 = loadedGame.GetObjectByNameOld(strX1);
									}
								}
								if(grabObj2 != null)
								{
									// Only the exact text "Open" opens the object. Any other text
									// closes it.
									if(strX2 == "Open")
									{
										grabObj2.bOpen = true;
									}
									else
									{
										grabObj2.bOpen = false;
									}
								}
								break;
							}
							case Command.CommandType.CT_SetItemVis:
							{
								GameObject grabO = null;
								if(strX1 == "00000000-0000-0000-0000-000000000004")
								{
									if(grabObj != null)
									{
										grabO = grabObj;
									}
								}
								else
								{
									grabO = loadedGame.GetObjectByName(strX1);
									if(grabO == null)
									{
										grabO = loadedGame.GetObjectByNameOld(strX1);
									}
								}
								if(grabO != null)
								{
									// "Visible" shows the object and any other value hides it.
									if(strX2 == "Visible")
									{
										grabO.bVisible = true;
									}
									else
									{
										grabO.bVisible = false;
									}
								}
								break;
							}
							case Command.CommandType.CT_DisplayCharacterInfo:
							{
								// Prints a character's description, followed by what the character
								// wears and what it carries. Each group gets its heading once,
								// before its first visible item. Hidden items are left out, and
								// both lists are skipped when the game turns notifications off.
								// Items are matched by comparing locationname with strX1 as
								// written.
								Character grabChar = null;
								grabChar = loadedGame.GetCharacterByName(strX1);
								// A name that finds no character throws here, before anything is
								// printed, and the closing catch reports it.
								TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, grabChar.Description + "\r\n");
								bool bFirst = false;
								if(!loadedGame.bTurnOffNotifications)
								{
									foreach(GameObject tmpObj in loadedGame.ObjectList)
									{
										if(tmpObj.locationtype == GameObject.LocationType.InCharacter)
										{
											if(tmpObj.locationname == strX1)
											{
												if(tmpObj.bWorn)
												{
													if(tmpObj.bVisible)
													{
														if(!bFirst)
														{
															bFirst = true;
															TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, grabChar.ToString() + " is wearing:\r\n");
														}
														TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, tmpObj.GetDisplayString() + "\r\n");
													}
												}
											}
										}
									}

									// bFirst is reset so the carrying list gets its own heading.
									bFirst = false;
									foreach(GameObject tmpObj in loadedGame.ObjectList)
									{
										if(tmpObj.locationtype == GameObject.LocationType.InCharacter)
										{
											if(tmpObj.locationname == strX1)
											{
												if(!tmpObj.bWorn)
												{
													if(tmpObj.bVisible)
													{
														if(!bFirst)
														{
															bFirst = true;
															TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, grabChar.ToString() + " is carrying:\r\n");
														}
														TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, tmpObj.GetDisplayString() + "\r\n");
													}
												}
											}
										}
									}
								}
								// Putting the caret at the end and scrolling brings the new text
								// into view.
								rtMain.Select(rtMain.Text.Length, 0);
								rtMain.Focus();
								rtMain.ScrollToCaret();
								break;
							}
							case Command.CommandType.CT_SetNumVar:
							{
								// Combines a numeric source variable, named with its index parts
								// in strX3, into the target named by strX1. The operation in strX2
								// may be Equals, Add, Subtract, Multiply or Divide for numbers,
								// and Equals, Add, Subtract or Set-To on a part for date-time
								// values. The source is read both as an int and as a double. A
								// source that is not found throws, and the closing catch reports
								// it.
								GameVariable tmpVar = loadedGame.GetVariableByName(strX1);
								GameVariable tmpVar2 = loadedGame.GetVariableByName(strX3);
								int fromVarIndex = GetArrayVarIndexFromName(strX3);
								int fromVarInnerIndex = GetArrayVarInnerIndexFromName(strX3);
								int fromTmpInt = 0;
								double fromTmpDbl = 0;
								// The source's index parts choose where it is read from: a nested
								// element, an outer array slot or dNumType.
								if(fromVarIndex != -1)
								{
									if(fromVarInnerIndex != -1)
									{
										// Convert.ToInt32 rounds halves to even, so a source of
										// 2.5 gives 2 and 3.5 gives 4. Date arithmetic uses this
										// rounded int.
										fromTmpInt = System.Convert.ToInt32(((ArrayList)tmpVar2.VarArray[fromVarIndex])[fromVarInnerIndex]);
										fromTmpDbl = System.Convert.ToDouble(((ArrayList)tmpVar2.VarArray[fromVarIndex])[fromVarInnerIndex]);
									}
									else
									{
										fromTmpInt = System.Convert.ToInt32(tmpVar2.VarArray[fromVarIndex]);
										fromTmpDbl = System.Convert.ToDouble(tmpVar2.VarArray[fromVarIndex]);
									}
								}
								else
								{
									fromTmpInt = System.Convert.ToInt32(tmpVar2.dNumType);
									fromTmpDbl = System.Convert.ToDouble(tmpVar2.dNumType);
								}
								int toVarIndex = GetArrayVarIndexFromName(strX1);
								int toVarInnerIndex = GetArrayVarInnerIndexFromName(strX1);
								if(tmpVar != null)
								{
									switch(tmpVar.vartype)
									{
										case GameVariable.VarType.DATETIME:
										case GameVariable.VarType.DATETIME_ARRAY:
										{
											// Date-time operations use the int form of the source.
											// An operation name that is not listed leaves the
											// target unchanged.
											switch(strX2)
											{
												case "Equals":
												{
													if(toVarIndex == -1)
													{
														tmpVar.dtDateTime = System.Convert.ToDateTime(fromTmpInt, Game.myDTFI);
													}
													else if(toVarInnerIndex == -1)
													{
														tmpVar.VarArray[toVarIndex] = System.Convert.ToDateTime(fromTmpInt, Game.myDTFI);
													}
													else
													{
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = fromTmpInt.ToString();
													}
													break;
												}
												case "Add Days":
												{
													if(toVarIndex == -1)
													{
														// AddDays with the source count. For example, a
														// source of 2 moves the date forward two days.
														// Nested slots are read with Convert.ToDateTime and
														// written back as text in the current culture.
														tmpVar.dtDateTime = tmpVar.dtDateTime.AddDays(System.Convert.ToInt32(fromTmpInt));
													}
													else if(toVarInnerIndex == -1)
													{
														tmpVar.VarArray[toVarIndex] = ((DateTime)tmpVar.VarArray[toVarIndex]).AddDays(System.Convert.ToInt32(fromTmpInt));
													}
													else
													{
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = 
															System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex])
															.AddDays(System.Convert.ToInt32(fromTmpInt)).ToString();
													}
													break;
												}
												case "Add Hours":
												{
													if(toVarIndex == -1)
													{
														tmpVar.dtDateTime = tmpVar.dtDateTime.AddHours(Convert.ToInt32(fromTmpInt));
													}
													else if(toVarInnerIndex == -1)
													{
														tmpVar.VarArray[toVarIndex] = ((DateTime)tmpVar.VarArray[toVarIndex]).AddHours(Convert.ToInt32(fromTmpInt));
													}
													else
													{
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = 
															System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]).AddHours(System.Convert.ToInt32(fromTmpInt)).ToString();
													}
													break;
												}
												case "Add Minutes":
												{
													if(toVarIndex == -1)
													{
														tmpVar.dtDateTime = tmpVar.dtDateTime.AddMinutes(Convert.ToInt32(fromTmpInt));
													}
													else if(toVarInnerIndex == -1)
													{
														tmpVar.VarArray[toVarIndex] = ((DateTime)tmpVar.VarArray[toVarIndex]).AddMinutes(Convert.ToInt32(fromTmpInt));
													}
													else
													{
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = 
															System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]).AddMinutes(System.Convert.ToInt32(fromTmpInt)).ToString();
													}
													break;
												}
												case "Add Seconds":
												{
													if(toVarIndex == -1)
													{
														tmpVar.dtDateTime = tmpVar.dtDateTime.AddSeconds(Convert.ToInt32(fromTmpInt));
													}
													else if(toVarInnerIndex == -1)
													{
														tmpVar.VarArray[toVarIndex] = ((DateTime)tmpVar.VarArray[toVarIndex]).AddSeconds(Convert.ToInt32(fromTmpInt));
													}
													else
													{
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = 
															System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]).AddSeconds(System.Convert.ToInt32(fromTmpInt)).ToString();
													}
													break;
												}
												case "Subtract Days":
												{
													if(toVarIndex == -1)
													{
														// Subtraction adds the count multiplied by -1, so a
														// source of 2 moves the date back two days.
														tmpVar.dtDateTime = tmpVar.dtDateTime.AddDays(Convert.ToInt32(fromTmpInt) * Convert.ToInt32("-1"));
													}
													else if(toVarInnerIndex == -1)
													{
														tmpVar.VarArray[toVarIndex] = ((DateTime)tmpVar.VarArray[toVarIndex]).AddDays(Convert.ToInt32(fromTmpInt) * Convert.ToInt32("-1"));
													}
													else
													{
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = 
															System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]).AddDays(System.Convert.ToInt32(fromTmpInt) * Convert.ToInt32("-1")).ToString();
													}
													break;
												}
												case "Subtract Hours":
												{
													if(toVarIndex == -1)
													{
														tmpVar.dtDateTime = tmpVar.dtDateTime.AddHours(Convert.ToInt32(fromTmpInt) * Convert.ToInt32("-1"));
													}
													else if(toVarInnerIndex == -1)
													{
														tmpVar.VarArray[toVarIndex] = ((DateTime)tmpVar.VarArray[toVarIndex]).AddHours(Convert.ToInt32(fromTmpInt) * Convert.ToInt32("-1"));
													}
													else
													{
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = 
															System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]).AddHours(System.Convert.ToInt32(fromTmpInt) * Convert.ToInt32("-1")).ToString();
													}
													break;
												}
												case "Subtract Minutes":
												{
													if(toVarIndex == -1)
													{
														tmpVar.dtDateTime = tmpVar.dtDateTime.AddMinutes(Convert.ToInt32(fromTmpInt) * Convert.ToInt32("-1"));
													}
													else if(toVarInnerIndex == -1)
													{
														tmpVar.VarArray[toVarIndex] = ((DateTime)tmpVar.VarArray[toVarIndex]).AddMinutes(Convert.ToInt32(fromTmpInt) * Convert.ToInt32("-1"));
													}
													else
													{
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = 
															System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]).AddMinutes(System.Convert.ToInt32(fromTmpInt) * Convert.ToInt32("-1")).ToString();
													}
													break;
												}
												case "Subtract Seconds":
												{
													if(toVarIndex == -1)
													{
														tmpVar.dtDateTime = tmpVar.dtDateTime.AddSeconds(Convert.ToInt32(fromTmpInt) * Convert.ToInt32("-1"));
													}
													else if(toVarInnerIndex == -1)
													{
														tmpVar.VarArray[toVarIndex] = ((DateTime)tmpVar.VarArray[toVarIndex]).AddSeconds(Convert.ToInt32(fromTmpInt) * Convert.ToInt32("-1"));
													}
													else
													{
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = 
															System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]).AddSeconds(System.Convert.ToInt32(fromTmpInt) * Convert.ToInt32("-1")).ToString();
													}
													break;
												}
												case "Set Day Of Month To":
												{
													if(toVarIndex == -1)
													{
														// Builds a new DateTime with one part replaced. A
														// value out of range, such as day 31 in a 30-day
														// month or hour 24, throws, the closing catch
														// reports it, and the variable keeps its old value.
														// Building it this way also drops any fraction of a
														// second.
														tmpVar.dtDateTime = new DateTime(tmpVar.dtDateTime.Year, tmpVar.dtDateTime.Month, System.Convert.ToInt32(fromTmpInt),
															tmpVar.dtDateTime.Hour, tmpVar.dtDateTime.Minute, tmpVar.dtDateTime.Second);
													}
													else if(toVarInnerIndex == -1)
													{
														DateTime dtSlot = (DateTime)tmpVar.VarArray[toVarIndex];
														tmpVar.VarArray[toVarIndex] = new DateTime(dtSlot.Year, dtSlot.Month, System.Convert.ToInt32(fromTmpInt),
															dtSlot.Hour, dtSlot.Minute, dtSlot.Second);
													}
													else
													{
														DateTime dtSlot = System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]);
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = new DateTime(dtSlot.Year, dtSlot.Month, System.Convert.ToInt32(fromTmpInt),
															dtSlot.Hour, dtSlot.Minute, dtSlot.Second).ToString();
													}
													break;
												}
												case "Set Hours To":
												{
													if(toVarIndex == -1)
													{
														tmpVar.dtDateTime = new DateTime(tmpVar.dtDateTime.Year, tmpVar.dtDateTime.Month, tmpVar.dtDateTime.Day,
															System.Convert.ToInt32(fromTmpInt), tmpVar.dtDateTime.Minute, tmpVar.dtDateTime.Second);
													}
													else if(toVarInnerIndex == -1)
													{
														DateTime dtSlot = (DateTime)tmpVar.VarArray[toVarIndex];
														tmpVar.VarArray[toVarIndex] = new DateTime(dtSlot.Year, dtSlot.Month, dtSlot.Day,
															System.Convert.ToInt32(fromTmpInt), dtSlot.Minute, dtSlot.Second);
													}
													else
													{
														DateTime dtSlot = System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]);
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = new DateTime(dtSlot.Year, dtSlot.Month, dtSlot.Day,
															System.Convert.ToInt32(fromTmpInt), dtSlot.Minute, dtSlot.Second).ToString();
													}
													break;
												}
												case "Set Minutes To":
												{
													if(toVarIndex == -1)
													{
														tmpVar.dtDateTime = new DateTime(tmpVar.dtDateTime.Year, tmpVar.dtDateTime.Month, tmpVar.dtDateTime.Day,
															tmpVar.dtDateTime.Hour, System.Convert.ToInt32(fromTmpInt), tmpVar.dtDateTime.Second);
													}
													else if(toVarInnerIndex == -1)
													{
														DateTime dtSlot = (DateTime)tmpVar.VarArray[toVarIndex];
														tmpVar.VarArray[toVarIndex] = new DateTime(dtSlot.Year, dtSlot.Month, dtSlot.Day,
															dtSlot.Hour, System.Convert.ToInt32(fromTmpInt), dtSlot.Second);
													}
													else
													{
														DateTime dtSlot = System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]);
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = new DateTime(dtSlot.Year, dtSlot.Month, dtSlot.Day,
															dtSlot.Hour, System.Convert.ToInt32(fromTmpInt), dtSlot.Second).ToString();
													}
													break;
												}
												case "Set Seconds To":
												{
													if(toVarIndex == -1)
													{
														tmpVar.dtDateTime = new DateTime(tmpVar.dtDateTime.Year, tmpVar.dtDateTime.Month, tmpVar.dtDateTime.Day,
															tmpVar.dtDateTime.Hour, tmpVar.dtDateTime.Minute, System.Convert.ToInt32(fromTmpInt));
													}
													else if(toVarInnerIndex == -1)
													{
														DateTime dtSlot = (DateTime)tmpVar.VarArray[toVarIndex];
														tmpVar.VarArray[toVarIndex] = new DateTime(dtSlot.Year, dtSlot.Month, dtSlot.Day,
															dtSlot.Hour, dtSlot.Minute, System.Convert.ToInt32(fromTmpInt));
													}
													else
													{
														DateTime dtSlot = System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]);
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = new DateTime(dtSlot.Year, dtSlot.Month, dtSlot.Day,
															dtSlot.Hour, dtSlot.Minute, System.Convert.ToInt32(fromTmpInt)).ToString();
													}
													break;
												}
											}
											break;
										}
										case GameVariable.VarType.DOUBLE:
										case GameVariable.VarType.DOUBLE_ARRAY:
										{
											// Numeric operations use the double form of the
											// source. Dividing by zero gives infinity rather than
											// an exception.
											switch(strX2)
											{
												case "Equals":
												{
													if(toVarIndex == -1)
													{
														tmpVar.dNumType = fromTmpDbl;
													}
													else if(toVarInnerIndex == -1)
													{
														tmpVar.VarArray[toVarIndex] = fromTmpDbl;
													}
													else
													{
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = fromTmpDbl.ToString();
													}
													break;
												}
												case "Add":
												{
													if(toVarIndex == -1)
													{
														tmpVar.dNumType += fromTmpDbl;
													}
													else if(toVarInnerIndex == -1)
													{
														tmpVar.VarArray[toVarIndex] = (double)tmpVar.VarArray[toVarIndex] + fromTmpDbl;
													}
													else
													{
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] =
															Convert.ToDouble(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]) + fromTmpDbl;
													}
													break;
												}
												case "Subtract":
												{
													if(toVarIndex == -1)
													{
														tmpVar.dNumType -= fromTmpDbl;
													}
													else if(toVarInnerIndex == -1)
													{
														tmpVar.VarArray[toVarIndex] = (double)tmpVar.VarArray[toVarIndex] - fromTmpDbl;
													}
													else
													{
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] =
															Convert.ToDouble(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]) - fromTmpDbl;
													}
													break;
												}
												case "Multiply":
												{
													if(toVarIndex == -1)
													{
														tmpVar.dNumType *= Convert.ToDouble(fromTmpDbl);
													}
													else if(toVarInnerIndex == -1)
													{
														tmpVar.VarArray[toVarIndex] = (double)tmpVar.VarArray[toVarIndex] * fromTmpDbl;
													}
													else
													{
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] =
															Convert.ToDouble(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]) * fromTmpDbl;
													}
													break;
												}
												case "Divide":
												{
													if(toVarIndex == -1)
													{
														tmpVar.dNumType /= fromTmpDbl;
													}
													else if(toVarInnerIndex == -1)
													{
														tmpVar.VarArray[toVarIndex] = (double)tmpVar.VarArray[toVarIndex] / fromTmpDbl;
													}
													else
													{
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] =
															Convert.ToDouble(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]) / fromTmpDbl;
													}
													break;
												}
											}
											// With restrictions on, the changed slot is clamped to
											// the variable's dMin and dMax, each replaced and
											// converted. For example, with a range of "0" to
											// "100", 95 plus 10 gives 105, which is stored as 100.
											// Without restrictions, the value is left unclamped.
											if(tmpVar.bEnforceRestrictions)
											{
												if(toVarIndex == -1)
												{
													if(tmpVar.dNumType < System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMin, null, "")))
													{
														tmpVar.dNumType = System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMin, null, ""));
													}
													if(tmpVar.dNumType > System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMax, null, "")))
													{
														tmpVar.dNumType = System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMax, null, ""));
													}				
												}
												else if(toVarInnerIndex == -1)
												{
													if((double)tmpVar.VarArray[toVarIndex] < System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMin, null, "")))
													{
														tmpVar.VarArray[toVarIndex] = System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMin, null, ""));
													}
													if((double)tmpVar.VarArray[toVarIndex] > System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMax, null, "")))
													{
														tmpVar.VarArray[toVarIndex] = System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMax, null, ""));
													}
												}
												else
												{
													if(Convert.ToDouble(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]) < System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMin, null, "")))
													{
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMin, null, ""));
													}
													if(Convert.ToDouble(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]) > System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMax, null, "")))
													{
														((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMax, null, ""));
													}
												}
											}
											break;
										}
									}
								}
								break;
							}
							case Command.CommandType.CT_SetIntVar:
							case Command.CommandType.CT_SetIntVarJS:
							{
								// The JS form evaluates the value as an expression first. Both
								// forms then apply the operation in strX2 to the target named in
								// strX1.
								bool bEvaluate = tmpCommand.cmdtype == Command.CommandType.CT_SetIntVarJS;
								bool bArrayFill = false;
								// A leading "Array:" marks an array fill. The six characters of
								// that marker are removed to leave the variable name, so
								// "Array:Scores" becomes "Scores".
								int iArrayPos = strX1.IndexOf("Array:");
								if(iArrayPos > -1)
								{
									bArrayFill = true;
									strX1 = strX1.Remove(iArrayPos, 6);
								}
								GameVariable tmpVar = loadedGame.GetVariableByName(strX1);
								// Stops at once when no variable has that name, so nothing below
								// needs to test for null.
								if(tmpVar == null)
								{
									break;
								}
								int toVarIndex = GetArrayVarIndexFromName(strX1);
								int toVarInnerIndex = GetArrayVarInnerIndexFromName(strX1);
								// The value part and the command text are both run through
								// replacement again. Numeric and date-time variables use the value
								// part, and string variables use the text.
								string strX5 = loadedGame.PerformTextReplacements(strX3, null, "");
								strX4 = loadedGame.PerformTextReplacements(strX4, null, "");
								object oResult = null;
								if(bEvaluate)
								{
									// For a normal set, the text of the evaluated result replaces
									// the value. For an array fill, the raw result object is kept
									// for SetArrayFromResult.
									MathEval.EvaluateString(ref oResult, strX5);
									if(!bArrayFill && oResult != null)
									{
										strX5 = oResult.ToString();
									}
								}
								switch(tmpVar.vartype)
								{
									case GameVariable.VarType.DATETIME:
									case GameVariable.VarType.DATETIME_ARRAY:
									{
										switch(strX2)
										{
											case "Equals":
											{
												// An array fill happens only with Equals. With any
												// other operation the "Array:" marker is removed and
												// the name's index parts decide as usual.
												if(bArrayFill)
												{
													SetArrayFromResult(tmpVar, ref oResult);
												}
												else if(toVarIndex == -1)
												{
													// Date-time text is parsed with the game's own date
													// format info, Game.myDTFI, not with the current
													// culture.
													tmpVar.dtDateTime = System.Convert.ToDateTime(strX5, Game.myDTFI);
												}
												else if(toVarInnerIndex == -1)
												{
													tmpVar.VarArray[toVarIndex] = System.Convert.ToDateTime(strX5, Game.myDTFI);
												}
												else
												{
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = strX5;
												}
												break;
											}
											case "Add Days":
											{
												if(toVarIndex == -1)
												{
													// Convert.ToInt32 on the text accepts whole numbers
													// only, so "1.5" throws, and the closing catch
													// reports it.
													tmpVar.dtDateTime = tmpVar.dtDateTime.AddDays(System.Convert.ToInt32(strX5));
												}
												else if(toVarInnerIndex == -1)
												{
													tmpVar.VarArray[toVarIndex] = ((DateTime)tmpVar.VarArray[toVarIndex]).AddDays(System.Convert.ToInt32(strX5));
												}
												else
												{
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = 
														System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex])
														.AddDays(System.Convert.ToInt32(strX5)).ToString();
												}
												break;
											}
											case "Add Hours":
											{
												if(toVarIndex == -1)
												{
													tmpVar.dtDateTime = tmpVar.dtDateTime.AddHours(Convert.ToInt32(strX5));
												}
												else if(toVarInnerIndex == -1)
												{
													tmpVar.VarArray[toVarIndex] = ((DateTime)tmpVar.VarArray[toVarIndex]).AddHours(Convert.ToInt32(strX5));
												}
												else
												{
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = 
														System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]).AddHours(System.Convert.ToInt32(strX5)).ToString();
												}
												break;
											}
											case "Add Minutes":
											{
												if(toVarIndex == -1)
												{
													tmpVar.dtDateTime = tmpVar.dtDateTime.AddMinutes(Convert.ToInt32(strX5));
												}
												else if(toVarInnerIndex == -1)
												{
													tmpVar.VarArray[toVarIndex] = ((DateTime)tmpVar.VarArray[toVarIndex]).AddMinutes(Convert.ToInt32(strX5));
												}
												else
												{
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = 
														System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]).AddMinutes(System.Convert.ToInt32(strX5)).ToString();
												}
												break;
											}
											case "Add Seconds":
											{
												if(toVarIndex == -1)
												{
													tmpVar.dtDateTime = tmpVar.dtDateTime.AddSeconds(Convert.ToInt32(strX5));
												}
												else if(toVarInnerIndex == -1)
												{
													tmpVar.VarArray[toVarIndex] = ((DateTime)tmpVar.VarArray[toVarIndex]).AddSeconds(Convert.ToInt32(strX5));
												}
												else
												{
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = 
														System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]).AddSeconds(System.Convert.ToInt32(strX5)).ToString();
												}
												break;
											}
											case "Subtract Days":
											{
												if(toVarIndex == -1)
												{
													tmpVar.dtDateTime = tmpVar.dtDateTime.AddDays(Convert.ToInt32(strX5) * Convert.ToInt32("-1"));
												}
												else if(toVarInnerIndex == -1)
												{
													tmpVar.VarArray[toVarIndex] = ((DateTime)tmpVar.VarArray[toVarIndex]).AddDays(Convert.ToInt32(strX5) * Convert.ToInt32("-1"));
												}
												else
												{
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = 
														System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]).AddDays(System.Convert.ToInt32(strX5) * Convert.ToInt32("-1")).ToString();
												}
												break;
											}
											case "Subtract Hours":
											{
												if(toVarIndex == -1)
												{
													tmpVar.dtDateTime = tmpVar.dtDateTime.AddHours(Convert.ToInt32(strX5) * Convert.ToInt32("-1"));
												}
												else if(toVarInnerIndex == -1)
												{
													tmpVar.VarArray[toVarIndex] = ((DateTime)tmpVar.VarArray[toVarIndex]).AddHours(Convert.ToInt32(strX5) * Convert.ToInt32("-1"));
												}
												else
												{
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = 
														System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]).AddHours(System.Convert.ToInt32(strX5) * Convert.ToInt32("-1")).ToString();
												}
												break;
											}
											case "Subtract Minutes":
											{
												if(toVarIndex == -1)
												{
													tmpVar.dtDateTime = tmpVar.dtDateTime.AddMinutes(Convert.ToInt32(strX5) * Convert.ToInt32("-1"));
												}
												else if(toVarInnerIndex == -1)
												{
													tmpVar.VarArray[toVarIndex] = ((DateTime)tmpVar.VarArray[toVarIndex]).AddMinutes(Convert.ToInt32(strX5) * Convert.ToInt32("-1"));
												}
												else
												{
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = 
														System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]).AddMinutes(System.Convert.ToInt32(strX5) * Convert.ToInt32("-1")).ToString();
												}
												break;
											}
											case "Subtract Seconds":
											{
												if(toVarIndex == -1)
												{
													tmpVar.dtDateTime = tmpVar.dtDateTime.AddSeconds(Convert.ToInt32(strX5) * Convert.ToInt32("-1"));
												}
												else if(toVarInnerIndex == -1)
												{
													tmpVar.VarArray[toVarIndex] = ((DateTime)tmpVar.VarArray[toVarIndex]).AddSeconds(Convert.ToInt32(strX5) * Convert.ToInt32("-1"));
												}
												else
												{
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = 
														System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]).AddSeconds(System.Convert.ToInt32(strX5) * Convert.ToInt32("-1")).ToString();
												}
												break;
											}
											case "Set Day Of Month To":
											{
												if(toVarIndex == -1)
												{
													tmpVar.dtDateTime = new DateTime(tmpVar.dtDateTime.Year, tmpVar.dtDateTime.Month, System.Convert.ToInt32(strX5),
														tmpVar.dtDateTime.Hour, tmpVar.dtDateTime.Minute, tmpVar.dtDateTime.Second);
												}
												else if(toVarInnerIndex == -1)
												{
													DateTime dtSlot = (DateTime)tmpVar.VarArray[toVarIndex];
													tmpVar.VarArray[toVarIndex] = new DateTime(dtSlot.Year, dtSlot.Month, System.Convert.ToInt32(strX5),
														dtSlot.Hour, dtSlot.Minute, dtSlot.Second);
												}
												else
												{
													DateTime dtSlot = System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]);
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = new DateTime(dtSlot.Year, dtSlot.Month, System.Convert.ToInt32(strX5),
														dtSlot.Hour, dtSlot.Minute, dtSlot.Second).ToString();
												}
												break;
											}
											case "Set Hours To":
											{
												if(toVarIndex == -1)
												{
													tmpVar.dtDateTime = new DateTime(tmpVar.dtDateTime.Year, tmpVar.dtDateTime.Month, tmpVar.dtDateTime.Day,
														System.Convert.ToInt32(strX5), tmpVar.dtDateTime.Minute, tmpVar.dtDateTime.Second);
												}
												else if(toVarInnerIndex == -1)
												{
													DateTime dtSlot = (DateTime)tmpVar.VarArray[toVarIndex];
													tmpVar.VarArray[toVarIndex] = new DateTime(dtSlot.Year, dtSlot.Month, dtSlot.Day,
														System.Convert.ToInt32(strX5), dtSlot.Minute, dtSlot.Second);
												}
												else
												{
													DateTime dtSlot = System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]);
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = new DateTime(dtSlot.Year, dtSlot.Month, dtSlot.Day,
														System.Convert.ToInt32(strX5), dtSlot.Minute, dtSlot.Second).ToString();
												}
												break;
											}
											case "Set Minutes To":
											{
												if(toVarIndex == -1)
												{
													tmpVar.dtDateTime = new DateTime(tmpVar.dtDateTime.Year, tmpVar.dtDateTime.Month, tmpVar.dtDateTime.Day,
														tmpVar.dtDateTime.Hour, System.Convert.ToInt32(strX5), tmpVar.dtDateTime.Second);
												}
												else if(toVarInnerIndex == -1)
												{
													DateTime dtSlot = (DateTime)tmpVar.VarArray[toVarIndex];
													tmpVar.VarArray[toVarIndex] = new DateTime(dtSlot.Year, dtSlot.Month, dtSlot.Day,
														dtSlot.Hour, System.Convert.ToInt32(strX5), dtSlot.Second);
												}
												else
												{
													DateTime dtSlot = System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]);
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = new DateTime(dtSlot.Year, dtSlot.Month, dtSlot.Day,
														dtSlot.Hour, System.Convert.ToInt32(strX5), dtSlot.Second).ToString();
												}
												break;
											}
											case "Set Seconds To":
											{
												if(toVarIndex == -1)
												{
													tmpVar.dtDateTime = new DateTime(tmpVar.dtDateTime.Year, tmpVar.dtDateTime.Month, tmpVar.dtDateTime.Day,
														tmpVar.dtDateTime.Hour, tmpVar.dtDateTime.Minute, System.Convert.ToInt32(strX5));
												}
												else if(toVarInnerIndex == -1)
												{
													DateTime dtSlot = (DateTime)tmpVar.VarArray[toVarIndex];
													tmpVar.VarArray[toVarIndex] = new DateTime(dtSlot.Year, dtSlot.Month, dtSlot.Day,
														dtSlot.Hour, dtSlot.Minute, System.Convert.ToInt32(strX5));
												}
												else
												{
													DateTime dtSlot = System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]);
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = new DateTime(dtSlot.Year, dtSlot.Month, dtSlot.Day,
														dtSlot.Hour, dtSlot.Minute, System.Convert.ToInt32(strX5)).ToString();
												}
												break;
											}
										}
										break;
									}
									case GameVariable.VarType.DOUBLE:
									case GameVariable.VarType.DOUBLE_ARRAY:
									{
										switch(strX2)
										{
											case "Equals":
											{
												if(bArrayFill)
												{
													SetArrayFromResult(tmpVar, ref oResult);
												}
												else if(toVarIndex == -1)
												{
													tmpVar.dNumType = Convert.ToDouble(strX5);
												}
												else if(toVarInnerIndex == -1)
												{
													tmpVar.VarArray[toVarIndex] = Convert.ToDouble(strX5);
												}
												else
												{
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = strX5;
												}
												break;
											}
											case "Add":
											{
												if(toVarIndex == -1)
												{
													tmpVar.dNumType += Convert.ToDouble(strX5);
												}
												else if(toVarInnerIndex == -1)
												{
													tmpVar.VarArray[toVarIndex] = (double)tmpVar.VarArray[toVarIndex] + Convert.ToDouble(strX5);
												}
												else
												{
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] =
														(Convert.ToDouble(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]) + Convert.ToDouble(strX5)).ToString();
												}
												break;
											}
											case "Subtract":
											{
												if(toVarIndex == -1)
												{
													tmpVar.dNumType -= Convert.ToDouble(strX5);
												}
												else if(toVarInnerIndex == -1)
												{
													tmpVar.VarArray[toVarIndex] = (double)tmpVar.VarArray[toVarIndex] - Convert.ToDouble(strX5);
												}
												else
												{
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] =
														(Convert.ToDouble(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]) - Convert.ToDouble(strX5)).ToString();
												}
												break;
											}
											case "Multiply":
											{
												if(toVarIndex == -1)
												{
													tmpVar.dNumType *= Convert.ToDouble(strX5);
												}
												else if(toVarInnerIndex == -1)
												{
													tmpVar.VarArray[toVarIndex] = (double)tmpVar.VarArray[toVarIndex] * Convert.ToDouble(strX5);
												}
												else
												{
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] =
														(Convert.ToDouble(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]) * Convert.ToDouble(strX5)).ToString();
												}
												break;
											}
											case "Divide":
											{
												if(toVarIndex == -1)
												{
													tmpVar.dNumType /= Convert.ToDouble(strX5);
												}
												else if(toVarInnerIndex == -1)
												{
													tmpVar.VarArray[toVarIndex] = (double)tmpVar.VarArray[toVarIndex] / Convert.ToDouble(strX5);
												}
												else
												{
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] =
														(Convert.ToDouble(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]) / Convert.ToDouble(strX5)).ToString();
												}
												break;
											}
										}
										// The clamping works as in CT_SetNumVar. Here a clamped
										// nested slot gets the replaced bound text instead of a
										// number.
										if(tmpVar.bEnforceRestrictions)
										{
											if(toVarIndex == -1)
											{
												if(tmpVar.dNumType < System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMin, null, "")))
												{
													tmpVar.dNumType = System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMin, null, ""));
												}
												if(tmpVar.dNumType > System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMax, null, "")))
												{
													tmpVar.dNumType = System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMax, null, ""));
												}
											}
											else if(toVarInnerIndex == -1)
											{
												if((double)tmpVar.VarArray[toVarIndex] < System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMin, null, "")))
												{
													tmpVar.VarArray[toVarIndex] = System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMin, null, ""));
												}
												if((double)tmpVar.VarArray[toVarIndex] > System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMax, null, "")))
												{
													tmpVar.VarArray[toVarIndex] = System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMax, null, ""));
												}
											}
											else
											{
												if(Convert.ToDouble(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]) < System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMin, null, "")))
												{
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = loadedGame.PerformTextReplacements(tmpVar.dMin, null, "").ToString();
												}
												if(Convert.ToDouble(((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex]) > System.Convert.ToDouble(loadedGame.PerformTextReplacements(tmpVar.dMax, null, "")))
												{
													((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = loadedGame.PerformTextReplacements(tmpVar.dMax, null, "").ToString();
												}
											}
										}
										break;
									}
									case GameVariable.VarType.STRING:
									case GameVariable.VarType.STRING_ARRAY:
									{
										// String variables evaluate the command text, not the
										// value part. This second evaluation overwrites oResult,
										// so a string array fill uses the result of the text.
										if(bEvaluate)
										{
											MathEval.EvaluateString(ref oResult, strX4);
											if(!bArrayFill && oResult != null)
											{
												strX4 = oResult.ToString();
											}
										}
										// For strings, the operation in strX2 is not consulted.
										// Every operation stores the text.
										if(bArrayFill)
										{
											SetArrayFromResult(tmpVar, ref oResult);
										}
										else if(toVarIndex == -1)
										{
											tmpVar.sString = strX4;
										}
										else if(toVarInnerIndex == -1)
										{
											tmpVar.VarArray[toVarIndex] = strX4;
										}
										else
										{
											((ArrayList)tmpVar.VarArray[toVarIndex])[toVarInnerIndex] = strX4;
										}
										break;
									}
								}
								break;
							}
							case Command.CommandType.CT_DisplayVar:
							{
								// Writes a variable's value to the output. strX2 chooses the
								// date-time format: date and time, date only, time only or weekday
								// only. Array types print only when an index is given. A bare
								// array name prints nothing.
								GameVariable tmpVar = loadedGame.GetVariableByName(strX1);
								int iIndex = GetArrayVarIndexFromName(strX1);
								int iIndex2 = GetArrayVarInnerIndexFromName(strX1);
								if(tmpVar != null)
								{
									switch(tmpVar.vartype)
									{
										case GameVariable.VarType.DATETIME_ARRAY:
										{
											if(iIndex != -1)
											{
												switch(strX2)
												{
													case "Display Date & Time":
													{
														if(iIndex2 == -1)
														{
															// The full format gives the weekday name, month
															// name, two-digit day and year, followed by the
															// 12-hour time with its AM or PM mark, all from
															// Game.myDTFI.
															TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, 
																((DateTime)tmpVar.VarArray[iIndex]).ToString("dddd, MMMM, dd yyyy hh:mm:ss tt", Game.myDTFI) + "\r\n");
														}
														else
														{
															// For date and time, a nested slot prints its stored
															// text as it is. The other formats parse that text
															// first.
															TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, 
																((ArrayList)tmpVar.VarArray[iIndex])[iIndex2].ToString() + "\r\n");
														}
														break;
													}
													case "Display Date Only":
													{
														if(iIndex2 == -1)
														{
															TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, 
																((DateTime)tmpVar.VarArray[iIndex]).ToString("dddd, MMMM, dd yyyy", Game.myDTFI) + "\r\n");
														}
														else
														{
															TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame,
																System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[iIndex])[iIndex2]).ToString("dddd, MMMM, dd yyyy", Game.myDTFI) + "\r\n");
														}
														break;
													}
													case "Display Time Only":
													{
														if(iIndex2 == -1)
														{
															TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, 
																((DateTime)tmpVar.VarArray[iIndex]).ToString("hh:mm:ss tt", Game.myDTFI) + "\r\n");
														}
														else
														{
															TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame,
																System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[iIndex])[iIndex2]).ToString("hh:mm:ss tt", Game.myDTFI) + "\r\n");
														}
														break;
													}
													case "Display Weekday Only":
													{
														if(iIndex2 == -1)
														{
															TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, 
																((DateTime)tmpVar.VarArray[iIndex]).ToString("dddd", Game.myDTFI) + "\r\n");
														}
														else
														{
															TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame,
																System.Convert.ToDateTime(((ArrayList)tmpVar.VarArray[iIndex])[iIndex2]).ToString("dddd", Game.myDTFI) + "\r\n");
														}
														break;
													}
												}
											}
											break;
										}
										case GameVariable.VarType.DATETIME:
										{
											switch(strX2)
											{
												case "Display Date & Time":
												{
													TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, 
														tmpVar.dtDateTime.ToString("dddd, MMMM, dd yyyy hh:mm:ss tt", Game.myDTFI) + "\r\n");
													break;
												}
												case "Display Date Only":
												{
													TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame,
														tmpVar.dtDateTime.ToString("dddd, MMMM, dd yyyy", Game.myDTFI) + "\r\n");
													break;
												}
												case "Display Time Only":
												{
													TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame,
														tmpVar.dtDateTime.ToString("hh:mm:ss tt", Game.myDTFI) + "\r\n");
													break;
												}
												case "Display Weekday Only":
												{
													TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame,
														tmpVar.dtDateTime.ToString("dddd", Game.myDTFI) + "\r\n");
													break;
												}
											}
											break;
										}
										case GameVariable.VarType.DOUBLE_ARRAY:
										{
											if(iIndex != -1)
											{
												if(iIndex2 == -1)
												{
													// Outer slots of number arrays hold doubles, and
													// this cast fails on a slot filled with text, which
													// the closing catch reports.
													TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, 
														((double)tmpVar.VarArray[iIndex]).ToString() + "\r\n");
												}
												else
												{
													TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, 
														((ArrayList)tmpVar.VarArray[iIndex])[iIndex2].ToString() + "\r\n");
												}
												rtMain.Select(rtMain.Text.Length, 0);
												rtMain.Focus();
												rtMain.ScrollToCaret();
											}
											break;
										}
										case GameVariable.VarType.DOUBLE:
										{
											TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, 
												tmpVar.dNumType.ToString() + "\r\n");
											// Numbers and strings move the caret to the end after
											// printing. The date-time cases leave the caret where
											// it is.
											rtMain.Select(rtMain.Text.Length, 0);
											rtMain.Focus();
											rtMain.ScrollToCaret();
											break;
										}
										case GameVariable.VarType.STRING_ARRAY:
										{
											if(iIndex != -1)
											{
												if(iIndex2 == -1)
												{
													TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, 
														tmpVar.VarArray[iIndex].ToString() + "\r\n");
												}
												else
												{
													TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, 
														((ArrayList)tmpVar.VarArray[iIndex])[iIndex2].ToString() + "\r\n");
												}
												rtMain.Select(rtMain.Text.Length, 0);
												rtMain.Focus();
											}
											break;
										}
										case GameVariable.VarType.STRING:
										{
											TextHandlers.AddTextToRTF(ref rtMain, ref loadedGame, 
												tmpVar.sString + "\r\n");
											rtMain.Select(rtMain.Text.Length, 0);
											rtMain.Focus();
											rtMain.ScrollToCaret();
											break;
										}
									}
								}
								break;
							}
						}
					}
					catch
					{
						// Any exception thrown by a command lands here. Both version numbers are
						// parsed into System.Version, which compares them part by part.
						System.Version currentVersion = new System.Version(Game.CurrentObjectVersionNumber);
						System.Version objectVersion = new System.Version(Game.ObjectVersionNumber);
						// The first message is shown when Game.CurrentObjectVersionNumber, which
						// the message reports as the version the game was made with, is lower than
						// Game.ObjectVersionNumber. It is followed by a second message listing the
						// command's raw parts before replacement.
						if(currentVersion < objectVersion)
						{
							System.Windows.Forms.MessageBox.Show("Rags can not process the command correctly.  Please try running one of the RAGS legacy versions.  This game was created using Rags version " + Game.CurrentObjectVersionNumber + ".  Rags Legacy versions are available at http://www.legacy-downloads.example/downloads.aspx");
							System.Windows.Forms.MessageBox.Show(tmpCommand.cmdtype.ToString() + ":" + tmpCommand.CommandPart2 + ":" + tmpCommand.CommandPart3 + ":" + tmpCommand.CommandPart4 + ":" + tmpCommand.CommandText);
						}
						else if(!bBreakHere)
						{
							System.Windows.Forms.MessageBox.Show("Rags can not process the command correctly.  If you are the game author, please correct the error in this command:" + tmpCommand.cmdtype.ToString());
						}
					}
				}
			}
			// Reached when the whole list has run without an early return. The value is false, or
			// the result of the last nested list that ran.
			return bReturn;
		}
	}
}
