/*
 * Plays the example game through FormHarness to check movement, context menus, condition branches,
 * input prompts, picture choices, pauses and the end of a game. Action() writes actions and their
 * commands into the database before Play opens it. The harness then calls the form's handlers by
 * name, and the tests read the story text, named controls and the loaded Game through G. Dialogs
 * are answered by handing the harness a reply before the action that shows them. Waits inside an
 * action are ended by a WinForms timer that keeps ticking while the action is still blocked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RagsLib;
using Xunit;

namespace Rags.Tests
{
	/// <summary>
	/// Each test opens its own copy of the example game, so one test's changes do not reach
	/// another.
	/// </summary>
	public class PlayTests
	{
		/// <summary>
		/// This array and DirectionNames are read with the same index. This one gives the button
		/// names, such as pbNE, and the other gives the Direction values stored in Exits.
		/// </summary>
		private static readonly string[] Directions = { "N", "S", "E", "W", "NE", "NW", "SE", "SW", "U", "D", "In", "Out" };
		private static readonly string[] DirectionNames = { "North", "South", "East", "West", "Northeast", "Northwest", "Southeast", "Southwest", "Up", "Down", "In", "Out" };

		/// <summary>
		/// Positions start at 1. A text that starts with "CT_" becomes that command type, and
		/// anything else is written with CT_WriteText. The action's ID is returned so the caller
		/// can change its row or hang conditions on it.
		/// </summary>
		private static long Action(TestGames g, string ownerType, string owner, string name, params string[] texts)
		{
			long action = g.Add("Actions", "OwnerType", ownerType, "OwnerName", owner, "name", name, "actionparent", "None", "bActive", 1, "InputType", "None");
			for (int i = 0; i < texts.Length; i++)
				g.Add("Commands", "ActionID", action, "Branch", "Pass", "Position", i + 1, "cmdtype", texts[i].StartsWith("CT_") ? texts[i] : "CT_WriteText", "CommandText", texts[i]);
			return action;
		}

		/// <summary>
		/// Reads the harness's view of the form's loadedGame. It is null once the game has been
		/// unloaded.
		/// </summary>
		private static Game G(FormHarness h) { return h.Get<Game>("loadedGame"); }

		private static void Play(TestGames game, Action<FormHarness> body)
		{
			FormHarness.Run(() =>
			{
				using (FormHarness h = new FormHarness())
				{
					h.OpenFromCommandLine(game.FileName);
					body(h);
				}
			});
		}

		// Shows the menu of list entry index by a right click (or double click) on it, and returns the menu.
		private static ContextMenuStrip Menu(FormHarness h, string list, int index, bool doubleClick = false)
		{
			// The point two pixels inside the entry's rectangle hits that entry. A double click is
			// sent as a left button with a click count of 2 to the _MouseDoubleClick handler, and
			// otherwise a right-button mouse down goes to _MouseDown.
			ListBox box = h.Get<ListBox>(list);
			Rectangle r = box.GetItemRectangle(index);
			MouseEventArgs e = new MouseEventArgs(doubleClick ? MouseButtons.Left : MouseButtons.Right, doubleClick ? 2 : 1, r.X + 2, r.Y + 2, 0);
			h.Call(list + (doubleClick ? "_MouseDoubleClick" : "_MouseDown"), box, e);
			return h.Get<ContextMenuStrip>("cmDynamic");
		}

		[Fact]
		public void MovingRunsLeaveAndEnterActionsAndRefreshesTheRoom()
		{
			using (TestGames game = TestGames.Example())
			{
				// Gives every room the description "<Name> room." so the Garden's description can
				// be found in the story.
				game.Execute("update Rooms set bEnterFirstTime = 0, bLeaveFirstTime = 0, Description = Name || ' room.'");
				Action(game, "Room", TestGames.Hall.ToString(), "<<On Player Leave First Time>>", "Leaving first.");
				Action(game, "Room", TestGames.Hall.ToString(), "<<On Player Leave>>", "Leaving.");
				Action(game, "Room", TestGames.Garden.ToString(), "<<On Player Enter First Time>>", "First visit.");
				Action(game, "Room", TestGames.Garden.ToString(), "<<On Player Enter>>", "Welcome.");
				Action(game, "Character", "Bob", "<<On Player Enter>>", "Bob waves.");
				// A continuous timer whose TurnNumber shows how many turns have passed since the
				// game was opened.
				game.Add("Timers", "Name", "clock", "TType", "Continuous", "Active", 1, "Length", 0);
				Play(game, h =>
				{
					int ticks = ((RagsLib.Timer)G(h).TimerList[0]).TurnNumber;
					// The Up arrow key moves north, from the Hall to the Garden.
					h.Call("frmMain_KeyDown", h.Form, new KeyEventArgs(Keys.Up));
					string story = h.Story;
					// Positions in the story of the move echo, both leave actions, both Garden
					// enter actions, Bob's enter action, the description and Bob's listing.
					int[] at = { story.IndexOf("North"), story.IndexOf("Leaving first."), story.IndexOf("Leaving."), story.IndexOf("First visit."),
						story.IndexOf("Welcome."), story.IndexOf("Bob waves."), story.IndexOf("Garden room."), story.IndexOf("Bob is here.") };
					for (int i = 1; i < at.Length; i++)
						Assert.True(at[i - 1] >= 0 && at[i - 1] < at[i], story);
					Assert.Equal("The garden", h.Get<Label>("lblCurrentRoom").Text);
					Assert.True(h.Get<PictureBox>("pbS").Visible);
					Assert.False(h.Get<PictureBox>("pbN").Visible);
					// The south exit's tooltip names the room it leads to.
					Assert.Equal("Hall", h.Get<ToolTip>("exitToolTip").GetToolTip(h.Get<PictureBox>("pbS")));
					Assert.Equal("Bob", h.Get<ListBox>("lbCharacters").Items[0].ToString());
					Assert.Equal(1, G(h).TurnCount);
					// One move is one turn, and the timer advances by exactly one.
					Assert.Equal(ticks + 1, ((RagsLib.Timer)G(h).TimerList[0]).TurnNumber);
					// Back south: the first-time actions do not run again.
					h.Call("frmMain_KeyDown", h.Form, new KeyEventArgs(Keys.Down));
					Assert.Equal("Hall", h.Get<Label>("lblCurrentRoom").Text);
					Assert.Equal(2, G(h).TurnCount);
					Assert.Equal(ticks + 2, ((RagsLib.Timer)G(h).TimerList[0]).TurnNumber);
				});
			}
		}

		[Fact]
		public void EveryDirectionButtonMovesOnceAndCountsOneTurn()
		{
			using (TestGames game = TestGames.Example())
			{
				// Replaces the example's exits with a pair for every direction, so each button
				// leads from the Hall to the Garden and back.
				game.Execute("delete from Exits");
				foreach (string d in DirectionNames)
				{
					game.Add("Exits", "RoomID", TestGames.Hall.ToString(), "Direction", d, "bActive", 1, "DestinationRoom", TestGames.Garden.ToString(), "PortalObjectName", "<None>");
					game.Add("Exits", "RoomID", TestGames.Garden.ToString(), "Direction", d, "bActive", 1, "DestinationRoom", TestGames.Hall.ToString(), "PortalObjectName", "<None>");
				}
				Action(game, "Room", TestGames.Hall.ToString(), "<<On Player Leave>>", "Leaving.");
				Play(game, h =>
				{
					for (int i = 0; i < Directions.Length; i++)
					{
						Assert.True(h.Get<PictureBox>("pb" + Directions[i]).Visible, Directions[i]);
						h.Call("pb" + Directions[i] + "_Click", null, EventArgs.Empty);
						Assert.Equal("Garden", G(h).ThePlayer.CurrentRoom.Name);
						// Every pass moves twice, so after the first click of pass i the count is
						// 2i + 1. For example, pass 0 gives 1 and pass 3 gives 7.
						Assert.Equal(2 * i + 1, G(h).TurnCount);
						h.Call("pb" + Directions[i] + "_Click", null, EventArgs.Empty);
						Assert.Equal("Hall", G(h).ThePlayer.CurrentRoom.Name);
					}
					// Splitting on the text and subtracting one counts its occurrences. There are
					// 12, one for each time the Hall is left.
					Assert.Equal(12, h.Story.Split(new[] { "Leaving." }, StringSplitOptions.None).Length - 1);
				});
			}
		}

		[Fact]
		public void AContextMenuActionRunsItsPassOrFailCommands()
		{
			using (TestGames game = TestGames.Example())
			{
				// Nested entry "Polish" under "Examine", a hidden event action, an override name with a replacement.
				game.Add("Actions", "OwnerType", "Item", "OwnerName", TestGames.Lamp.ToString(), "name", "Polish", "actionparent", "Examine", "bActive", 1, "InputType", "None");
				// An action named as an event, which is expected not to appear in the menu.
				Action(game, "Item", TestGames.Lamp.ToString(), "<<On Player Enter>>");
				// The menu shows the override name with the variable filled in, such as "Light
				// (5".
				game.Add("Actions", "OwnerType", "Item", "OwnerName", TestGames.Lamp.ToString(), "name", "Light", "overridename", "Light ([v: score])", "actionparent", "None", "bActive", 1, "InputType", "None");
				// Smell checks every condition: one that passes is enough, each runs its own branch.
				long smell = Action(game, "Item", TestGames.Lamp.ToString(), "Smell", "Smelled.");
				// With fail-on-first off, both conditions are checked, and the action passes if at
				// least one of them passes.
				game.Execute("update Actions set bConditionFailOnFirst = 0 where ID = " + smell);
				game.Add("Commands", "ActionID", smell, "Branch", "Fail", "Position", 1, "cmdtype", "CT_WriteText", "CommandText", "No smell.");
				for (int i = 1; i <= 2; i++)
				{
					long c = game.Add("Conditions", "ActionID", smell, "Branch", "Conditions", "Position", i, "conditionname", "c" + i);
					// The first condition passes when score is 5, and the second when score is 9.
					game.Add("Checks", "ConditionID", c, "CondType", "ExpressionIs", "CkType", "And", "ConditionStep2", "score", "ConditionStep3", "Equals", "ConditionStep4", i == 1 ? "5" : "9");
					game.Add("Commands", "ActionID", smell, "ParentID", c, "Branch", "Pass", "Position", 1, "cmdtype", "CT_WriteText", "CommandText", "Is " + i + ".");
					game.Add("Commands", "ActionID", smell, "ParentID", c, "Branch", "Fail", "Position", 1, "cmdtype", "CT_WriteText", "CommandText", "Not " + i + ".");
				}
				// Count stops on the first failure; its loop runs its pass commands itself, once per pass.
				long count = Action(game, "Item", TestGames.Lamp.ToString(), "Count");
				// The loop condition keeps running its pass command while score is below 8, so
				// Count raises the score to 8 whatever its value below that.
				game.Execute("update Actions set bConditionFailOnFirst = 1 where ID = " + count);
				long loop = game.Add("Conditions", "ActionID", count, "Branch", "Conditions", "Position", 1, "conditionname", "loop");
				game.Add("Checks", "ConditionID", loop, "CondType", "LoopWhile", "CkType", "And", "ConditionStep2", "score", "ConditionStep3", "Less Than", "ConditionStep4", "8");
				game.Add("Commands", "ActionID", count, "ParentID", loop, "Branch", "Pass", "Position", 1, "cmdtype", "CT_SetIntVar", "CommandPart2", "score", "CommandPart3", "Add", "CommandPart4", "1");
				Play(game, h =>
				{
					// The menu reads Examine, Light, Smell, Count, so entry 3 is Count.
					Menu(h, "lbRoomObjects", 0).Items[3].PerformClick();
					Assert.Equal(8, G(h).GetVariableByName("score").dNumType);
					G(h).GetVariableByName("score").dNumType = 5;
					Menu(h, "lbRoomObjects", 0).Items[2].PerformClick();
					// With score 5, condition 1 passes and condition 2 fails, and each writes its
					// own branch. The action as a whole passes and writes "Smelled.".
					Assert.EndsWith("Smell\nIs 1.\nNot 2.\nSmelled.\n", h.Story.Replace("\r\n", "\n"));
					G(h).GetVariableByName("score").dNumType = 3;
					Menu(h, "lbRoomObjects", 0).Items[2].PerformClick();
					// With score 3 both conditions fail, so the action's fail branch runs.
					Assert.EndsWith("Smell\nNot 1.\nNot 2.\nNo smell.\n", h.Story.Replace("\r\n", "\n"));
					G(h).GetVariableByName("score").dNumType = 5;
					ContextMenuStrip menu = Menu(h, "lbRoomObjects", 0);
					// Polish is in the drop-down and the event action is hidden, so four entries
					// remain.
					Assert.Equal(4, menu.Items.Count);
					ToolStripMenuItem examine = (ToolStripMenuItem)menu.Items[0];
					Assert.Equal("Examine", examine.Text);
					Assert.Equal("Polish", examine.DropDownItems[0].Text);
					Assert.StartsWith("Light (5", menu.Items[1].Text);
					examine.PerformClick();
					string story = h.Story.Replace("\r\n", "\n");
					Assert.Contains("lamp - Examine\nThe lamp glows.\nIt lights the hall.\nYou look at the lamp.", story);
					// Count, Smell twice and Examine make four turns.
					Assert.Equal(4, G(h).TurnCount);
					// The score is 3 now: the condition fails, its fail command runs and then the action's fail list (empty).
					h.Get<Game>("loadedGame").GetVariableByName("score").dNumType = 3;
					// A double click on the list entry opens the same menu, and its first entry is
					// Examine.
					Menu(h, "lbRoomObjects", 0, true).Items[0].PerformClick();
					Assert.EndsWith("lamp - Examine\nThe lamp is dark.\n", h.Story.Replace("\r\n", "\n"));
				});
			}
		}

		// Runs the first entry of the menu that handler shows for the control named control.
		private static void First(FormHarness h, string handler, string control, object args)
		{
			// The named control is passed as the sender, and the first entry of the menu the
			// handler builds is run.
			h.Call(handler, h.Get<Control>(control), args);
			h.Get<ContextMenuStrip>("cmDynamic").Items[0].PerformClick();
		}

		[Fact]
		public void EveryListAndPictureShowsItsOwnersActions()
		{
			using (TestGames game = TestGames.Example())
			{
				// The key is carried by the player, and the coin is held by Bob.
				game.Add("Items", "UniqueIdentifier", Guid.NewGuid().ToString(), "Name", "key", "locationtype", "InPlayer", "bVisible", 1);
				game.Add("Items", "UniqueIdentifier", Guid.NewGuid().ToString(), "Name", "coin", "locationtype", "InCharacter", "locationname", "Bob", "bVisible", 1);
				// Bob is put in the Hall and allows interaction with his inventory, so his coin is
				// listed with him.
				game.Execute("update Characters set CurrentRoom = '" + TestGames.Hall + "', bAllowInventoryInteraction = 1");
				Action(game, "Item", "key", "Turn");
				Action(game, "Item", "coin", "Flip");
				Action(game, "Character", "Bob", "Greet");
				Action(game, "Room", TestGames.Hall.ToString(), "Look");
				Action(game, "Player", "", "Jump");
				// Item actions are owned by the item's UniqueIdentifier, so the owner names given
				// as item names are replaced with the matching GUIDs.
				game.Execute("update Actions set OwnerName = (select UniqueIdentifier from Items where Name = OwnerName) where OwnerName in ('key', 'coin')");
				Play(game, h =>
				{
					Assert.True(h.Get<PictureBox>("roomActionsIcon").Visible);
					MouseEventArgs right = new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0), twice = new MouseEventArgs(MouseButtons.Left, 2, 5, 5, 0);
					// Mouse-down arguments for the media player controls, which take the place of
					// the picture boxes when a video is shown.
					AxWMPLib._WMPOCXEvents_MouseDownEvent media = new AxWMPLib._WMPOCXEvents_MouseDownEvent(2, 5, 5);
					Menu(h, "lbInventory", 0).Items[0].PerformClick();
					Menu(h, "lbInventory", 0, true).Items[0].PerformClick();
					Menu(h, "lbCharacters", 0).Items[0].PerformClick();
					// Entry 1 of the characters list is Bob's coin, listed after him; its Flip
					// appears fourth in the echoes.
					Menu(h, "lbCharacters", 1, true).Items[0].PerformClick();
					First(h, "pbRoomThumb_MouseDown", "pbRoomThumb", right);
					First(h, "lblCurrentRoom_MouseDown", "lblCurrentRoom", right);
					First(h, "pbRoomThumb_MouseDoubleClick", "pbRoomThumb", twice);
					First(h, "axRoomThumb_MouseDownEvent", "axRoomThumb", media);
					First(h, "axPlayerPortrait_MouseDownEvent", "axPlayerPortrait", media);
					First(h, "picPlayer_MouseDoubleClick", "picPlayer", twice);
					// Keeps only the echo lines, which contain " - ", in the order they were
					// written.
					string echoes = string.Join("|", Array.FindAll(h.Story.Replace("\r\n", "\n").Split('\n'), l => l.Contains(" - ")));
					Assert.Equal("key - Turn|key - Turn|Bob - Greet|coin - Flip|Room: Hall - Look|Room: Hall - Look|Room: Hall - Look|Room: Hall - Look|Player - Jump|Player - Jump", echoes);
					// Each of the ten menu runs counts one turn.
					Assert.Equal(10, G(h).TurnCount);
				});
			}
		}

		[Fact]
		public void PromptsAskThroughTheInputDialogAndCancelStopsTheAction()
		{
			using (TestGames game = TestGames.Example())
			{
				long say = Action(game, "Player", "", "Say", "You said [input].");
				// Text input: the answer replaces [input] and is also written after the echo line.
				game.Execute("update Actions set InputType = 'Text' where ID = " + say);
				long pick = Action(game, "Player", "", "Pick", "You picked [input].");
				// A custom choice whose title is "Colour?" and whose choices are red and green,
				// one per line.
				game.Execute("update Actions set InputType = 'CustomChoice', CustomChoiceTitle = 'Colour?', CustomChoices = 'red' || char(10) || 'green' where ID = " + pick);
				long take = Action(game, "Player", "", "Take", "You took [input].");
				game.Execute("update Actions set InputType = 'VisibleObject' where ID = " + take);
				// Bob stands in the hall holding a coin: each list type takes its own entries into the grid.
				game.Add("Items", "UniqueIdentifier", Guid.NewGuid().ToString(), "Name", "coin", "locationtype", "InCharacter", "locationname", "Bob", "bVisible", 1);
				game.Execute("update Characters set CurrentRoom = '" + TestGames.Hall + "', bAllowInventoryInteraction = 1");
				long call = Action(game, "Player", "", "Call", "You called [input].");
				long use = Action(game, "Player", "", "Use", "You used [input].");
				// Call offers visible characters, and Use offers visible objects together with
				// inventory.
				game.Execute("update Actions set InputType = case name when 'Call' then 'VisibleCharacter' else 'VisibleObjectInventory' end where ID in (" + call + ", " + use + ")");
				Play(game, h =>
				{
					string title = null, rows = "";
					// Builds a dialog answer that adds the first column of every grid row to rows,
					// ending each list with "|", then selects the given row and returns OK.
					Func<int, Func<Form, DialogResult>> choose = row => f =>
					{
						DataGridView grid = ((AdditionalInputFrm)f).dgvItems;
						foreach (DataGridViewRow r in grid.Rows) rows += r.Cells[0].Value + ",";
						rows += "|";
						grid.Rows[row].Selected = true;
						return DialogResult.OK;
					};
					h.Answer(choose(0));
					// The player's menu reads Say, Pick, Take, Call, Use, so entry 3 is Call.
					PlayerMenu(h).Items[3].PerformClick();
					h.Answer(choose(2));
					PlayerMenu(h).Items[4].PerformClick();
					// Call listed only Bob. Use listed the lamp, Bob and the coin, and row 2
					// picked the coin.
					Assert.Equal("Bob,|lamp,Bob,coin,|", rows);
					Assert.Contains("Player - Call\nBob\nYou called Bob.", h.Story.Replace("\r\n", "\n"));
					Assert.Contains("Player - Use\ncoin\nYou used coin.", h.Story.Replace("\r\n", "\n"));
					Assert.True(h.Get<PictureBox>("playerActionsIcon").Visible);
					h.Answer(f => { ((AdditionalInputFrm)f).txtInput.Text = "hello"; return DialogResult.OK; });
					PlayerMenu(h).Items[0].PerformClick();
					h.Answer(f => { AdditionalInputFrm a = (AdditionalInputFrm)f; title = a.lblTitle.Text; a.dgvItems.Rows[1].Selected = true; return DialogResult.OK; });
					PlayerMenu(h).Items[1].PerformClick();
					rows = "";
					h.Answer(choose(0));
					PlayerMenu(h).Items[2].PerformClick();
					// Take lists visible objects only: the lamp and Bob's coin, but not Bob.
					Assert.Equal("lamp,coin,|", rows);
					h.Answer(DialogResult.Cancel);
					// Cancelling the prompt stops the action before any command runs.
					PlayerMenu(h).Items[1].PerformClick();
					string story = h.Story.Replace("\r\n", "\n");
					Assert.Contains("Player - Say\nhello\nYou said hello.", story);
					Assert.Equal("Colour?", title);
					Assert.Contains("Player - Pick\ngreen\nYou picked green.", story);
					Assert.Contains("Player - Take\nlamp\nYou took lamp.", story);
					// After the cancelled Pick, nothing follows its echo line.
					Assert.EndsWith("Player - Pick\n", story);
				});
			}
		}

		private static ContextMenuStrip PlayerMenu(FormHarness h)
		{
			// A right-button mouse down on the portrait fills cmDynamic with the player's actions.
			h.Call("picPlayer_MouseDown", h.Get<PictureBox>("picPlayer"), new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
			return h.Get<ContextMenuStrip>("cmDynamic");
		}

		[Fact]
		public void APictureChoiceIsPickedByAClickOnTheMainPicture()
		{
			using (TestGames game = TestGames.Example())
			{
				long pick = Action(game, "Player", "", "Pick", "You picked [input].");
				game.Execute("update Actions set InputType = 'CustomChoice', CustomChoices = 'red' || char(10) || 'green' where ID = " + pick);
				// A list type draws the entries of its lists: Bob stands in the hall.
				long call = Action(game, "Player", "", "Call", "You called [input].");
				game.Execute("update Actions set InputType = 'VisibleCharacter' where ID = " + call);
				game.Execute("update Characters set CurrentRoom = '" + TestGames.Hall + "'");
				foreach (long action in new[] { pick, call })
					game.Add("EnhInputData", "OwnerType", "Action", "OwnerName", action.ToString(), "bUseEnhancedGraphics", 1, "bAllowCancel", 1, "NewImage", "No Change");
				Play(game, h =>
				{
					PictureBox main = h.Get<PictureBox>("pbMainPic");
					string choices = "";
					// While the action waits, click down the picture from the top: the title picks nothing, the next entry is taken.
					// The third time, up from the bottom: Cancel ends the action.
					for (int item = 0; item < 3; item++)
					{
						System.Windows.Forms.Timer clicker = new System.Windows.Forms.Timer { Interval = 200 };
						clicker.Tick += delegate
						{
							// Only once the action waits for the click (the controls below are disabled then).
							if (h.Get<SplitContainer>("scStatusBar").Enabled) return;
							clicker.Stop();
							choices += string.Join(",", ((GamePicture)main.Tag).Choices) + "|";
							for (int y = 1; y < main.Height && h.Get<object>("selectedEnhancedChoice") == null; y += 2)
							{
								// Passes 0 and 1 scan from the top, so the first entry below the
								// title is hit. Pass 2 scans upward from the bottom, so Cancel is
								// hit first.
								Cursor.Position = main.PointToScreen(new Point(main.Width / 2, item == 2 ? main.Height - y : y));
								h.Call("pbMainPic_Click", main, EventArgs.Empty);
							}
						};
						clicker.Start();
						// PerformClick returns only after the action ends, so the timer's clicks
						// happen inside this call.
						PlayerMenu(h).Items[item % 2].PerformClick();
					}
					// Each list has the default title, its entries and Cancel. Call's entries are
					// the characters in the Hall.
					Assert.Equal("Please make a selection:,red,green,Cancel|Please make a selection:,Bob,Cancel|Please make a selection:,red,green,Cancel|", choices);
					// The cancelled third pass leaves the story ending at its echo line.
					Assert.EndsWith("Player - Pick\n", h.Story.Replace("\r\n", "\n"));
					Assert.Contains("You picked red.", h.Story);
					Assert.Contains("Player - Call\nBob\nYou called Bob.", h.Story.Replace("\r\n", "\n"));
				});
			}
		}

		[Fact]
		public void OneRealClickPicksAPictureChoiceOfAnActionStartedFromItsMenu()
		{
			using (TestGames game = TestGames.Example())
			{
				long pick = Action(game, "Player", "", "Pick", "You picked [input].");
				game.Execute("update Actions set InputType = 'CustomChoice', CustomChoices = 'red' || char(10) || 'green' where ID = " + pick);
				game.Add("EnhInputData", "OwnerType", "Action", "OwnerName", pick.ToString(), "bUseEnhancedGraphics", 1, "bAllowCancel", 1, "NewImage", "No Change");
				Play(game, h =>
				{
					// The display's own mouse, as a user clicks: the player's menu, its entry, then once on the first choice.
					PictureBox main = h.Get<PictureBox>("pbMainPic");
					ContextMenuStrip menu = h.Get<ContextMenuStrip>("cmDynamic");
					PictureBox picPlayer = h.Get<PictureBox>("picPlayer");
					Point player = picPlayer.PointToScreen(new Point(picPlayer.Width / 2, picPlayer.Height / 2));
					// Uses the xdotool program to move the real pointer onto the portrait and
					// press the right button. The harness then pumps for up to 5000 ms until the
					// menu is visible.
					FormHarness.Xdotool("mousemove " + player.X + " " + player.Y + " click 3").WaitForExit();
					h.Pump(5000, () => menu.Visible);
					DateTime clicked = DateTime.MaxValue;
					System.Windows.Forms.Timer clicker = new System.Windows.Forms.Timer { Interval = 200 };
					clicker.Tick += delegate
					{
						if (h.Get<SplitContainer>("scStatusBar").Enabled) return; // not yet waiting
						// On the first waiting tick, the position of the first choice is found
						// with the handler, then the selection is cleared so that only the real
						// click can make it.
						if (clicked == DateTime.MaxValue)
						{
							// Where the first choice is drawn, found by the picture's own click handler.
							Point at = Point.Empty;
							for (int y = 1; y < main.Height && h.Get<object>("selectedEnhancedChoice") == null; y += 2)
							{
								Cursor.Position = at = main.PointToScreen(new Point(main.Width / 2, y));
								h.Call("pbMainPic_Click", main, EventArgs.Empty);
							}
							h.Set("selectedEnhancedChoice", null);
							// Sends a real left click at the row that matched. The call is not
							// waited on, because the tick must return for the window to receive
							// the click.
							FormHarness.Xdotool("mousemove " + at.X + " " + at.Y + " click 1");
							clicked = DateTime.Now;
						}
						else if (DateTime.Now - clicked > TimeSpan.FromSeconds(5))
							h.Set("selectedEnhancedChoice", "Cancel"); // the click was lost: end the wait
					};
					clicker.Start();
					Rectangle item = menu.Items[0].Bounds;
					Point entry = menu.PointToScreen(new Point(item.X + item.Width / 2, item.Y + item.Height / 2));
					// A real left click on the menu's first entry starts Pick.
					FormHarness.Xdotool("mousemove " + entry.X + " " + entry.Y + " click 1");
					// Pumps until the timer has sent its click, for up to 30000 ms.
					h.Pump(30000, () => clicked != DateTime.MaxValue);
					clicker.Stop();
					Assert.Contains("You picked red.", h.Story);
				});
			}
		}

		[Fact]
		public void PauseWaitsForContinueAndTheEndOfTheGameIsAnswered()
		{
			using (TestGames game = TestGames.Example())
			{
				// CT_BreakHere pauses between the two texts. CT_GameWin and CT_EndGame should stop
				// the commands that follow them.
				Action(game, "Player", "", "Wait", "Before.", "CT_BreakHere", "After.");
				Action(game, "Player", "", "Win", "CT_GameWin", "Not shown.");
				Action(game, "Player", "", "Die", "CT_EndGame", "Not shown.");
				// The end-game command's CommandText becomes the message expected in the story.
				game.Execute("update Commands set CommandText = 'You died.' where cmdtype = 'CT_EndGame'");
				Play(game, h =>
				{
					System.Windows.Forms.Timer enter = new System.Windows.Forms.Timer { Interval = 300 };
					bool waited = false;
					enter.Tick += delegate
					{
						// The Continue button becomes enabled only while the action is paused.
						// Before that the tick returns.
						if (!h.Get<Button>("btnPause").Enabled) return; // not yet paused
						enter.Stop();
						// Checks that the text after the pause has not been written yet, then
						// presses Enter to continue.
						waited = !h.Story.Contains("After.");
						h.Call("frmMain_KeyDown", h.Form, new KeyEventArgs(Keys.Enter));
					};
					enter.Start();
					PlayerMenu(h).Items[0].PerformClick();
					Assert.True(waited);
					// The pause leaves a dashed line between the texts before and after it.
					Assert.Contains("Before.\n--------------------------------\nAfter.", h.Story.Replace("\r\n", "\n"));
					PlayerMenu(h).Items[1].PerformClick();
					Assert.DoesNotContain("Not shown.", h.Story);
					// Play on regardless: the game is unloaded and the open-game dialog follows.
					h.Answer(DialogResult.Ignore);
					PlayerMenu(h).Items[2].PerformClick();
					// Waits up to 1000 ms for the second dialog.
					h.Pump(1000, () => h.Dialogs.Count > 1);
					Assert.Contains("EndGameDialog:", h.Dialogs[0]);
					Assert.Contains("Open", h.Dialogs[1]);
					Assert.Contains("You died.", h.Story);
					Assert.DoesNotContain("Not shown.", h.Story);
					Assert.Null(G(h));
					// Close the game: unloaded, nothing else is shown.
					h.OpenFromCommandLine(game.FileName);
					// Answering No closes the game: it is unloaded, the panel is disabled, and
					// only the end-game dialog is added, making three.
					h.Answer(DialogResult.No);
					PlayerMenu(h).Items[2].PerformClick();
					h.Pump(300);
					Assert.Null(G(h));
					Assert.False(h.Get<Panel>("panel4").Enabled);
					Assert.Equal(3, h.Dialogs.Count);
					// Quit: the window closes without asking to save.
					h.OpenFromCommandLine(game.FileName);
					// Answering Yes quits: the form is disposed, and only the end-game dialog is
					// added, making four, with no save prompt.
					h.Answer(DialogResult.Yes);
					PlayerMenu(h).Items[2].PerformClick();
					h.Pump(300);
					Assert.True(h.Form.IsDisposed);
					Assert.Equal(4, h.Dialogs.Count);
				});
			}
		}
	}
}
