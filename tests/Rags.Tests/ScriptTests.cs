/*
 * Runs game scripts end to end. Each test writes rows for actions, conditions, checks, commands,
 * variables, items and timers into the example game through TestGames.Add. It then opens that game
 * in a FormHarness and asserts on the story text, game state, form controls and the dialogs the
 * harness recorded. Cmd, Do and If all append to the action whose id is in go, taking positions
 * from one shared counter, so rows run in the order they were added. Play comes last in each test
 * because the game is opened from its file only then, and the TestGames instance is disposed
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RagsLib;
using RagsLib.Objects;
using Xunit;
using Action = RagsLib.Action;

namespace Rags.Tests
{
	public class ScriptTests
	{
		// The example game with a player action "Go" whose lists the test fills with rows.
		private readonly TestGames g = TestGames.Example();
		/// <summary>
		/// Id of the action that Cmd, Do and If attach rows to; some tests reassign it so later
		/// rows script a room or item action instead of the player's Go.
		/// </summary>
		private long go;
		/// <summary>
		/// Last Position handed out; it is pre-incremented, so the first row gets 1 and each later
		/// condition or command gets a larger number than every row before it.
		/// </summary>
		private int position;

		public ScriptTests()
		{
			// Registers the player's Go action that Run invokes by default; its id seeds go.
			go = g.Add("Actions", "OwnerType", "Player", "OwnerName", "", "name", "Go", "actionparent", "None", "bActive", 1,
				"bConditionFailOnFirst", 1, "InputType", "None");
		}

		private void Cmd(object parent, string branch, string type, string p2, string p3 = "", string p4 = "", string text = "")
		{
			// Position comes from the shared counter, so a command added after a condition sorts
			// after it even when both belong to the same action.
			var row = new List<object> { "ActionID", go, "Branch", branch, "Position", ++position, "cmdtype", type,
				"CommandPart2", p2, "CommandPart3", p3, "CommandPart4", p4, "CommandText", text };
			// With a parent id the command hangs under that condition and Branch picks the pass or
			// fail side; without one it sits directly on the action.
			if (parent != null) row.AddRange(new object[] { "ParentID", parent });
			g.Add("Commands", row.ToArray());
		}

		/// <summary>
		/// Top-level command on the action's pass branch; p3, p4 and text default to empty, so
		/// short commands need only a type and first part.
		/// </summary>
		private void Do(string type, string p2, string p3 = "", string p4 = "", string text = "") { Cmd(null, "Pass", type, p2, p3, p4, text); }

		// A condition of checks given as (CondType, CkType, step2, step3, step4) groups; pass writes "+label", fail "-label".
		private long If(string label, params string[] checks)
		{
			// The condition takes its position before its two commands do, so in a run of If calls
			// each label's output follows the previous label's.
			long c = g.Add("Conditions", "ActionID", go, "Branch", "Pass", "Position", ++position, "conditionname", label);
			// Each group of five strings becomes one check on c; for example If("x", "VariableIs",
			// "And", "score", "Equals", "score") yields one check with steps score, Equals and
			// score.
			for (int i = 0; i < checks.Length; i += 5)
				g.Add("Checks", "ConditionID", c, "CondType", checks[i], "CkType", checks[i + 1], "ConditionStep2", checks[i + 2],
					"ConditionStep3", checks[i + 3], "ConditionStep4", checks[i + 4]);
			// Report the outcome: an empty label writes just "+" or "-", which is why the loop
			// test expects bare "+|" entries.
			Cmd(c, "Pass", "CT_WriteText", "", text: "+" + label);
			Cmd(c, "Fail", "CT_WriteText", "", text: "-" + label);
			// Callers use the returned id to hang extra Pass commands under the condition; for
			// loops these follow the "+label" line on each pass.
			return c;
		}

		private void Play(System.Action<FormHarness> test)
		{
			// Disposes the test game in finally, so it happens even when an assertion inside test
			// throws.
			try
			{
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						// Loads the rows written so far the way a command-line argument would, so
						// every row must be added before Play is called.
						h.OpenFromCommandLine(g.FileName);
						test(h);
					}
				});
			}
			finally { g.Dispose(); }
		}

		/// <summary>
		/// Reads the form's loadedGame field; all the state asserts go through this object.
		/// </summary>
		private static Game Game(FormHarness h) { return h.Get<Game>("loadedGame"); }

		private static void Run(FormHarness h, string name = "Go")
		{
			// Clearing first makes Out show only what this one action wrote.
			h.Get<RichTextBox>("rtMain").Clear();
			// The second argument is null, so the action runs with no object; the self-command
			// test calls RunAction itself to pass the lamp.
			object[] args = { Game(h).ThePlayer.GetActionByName(name), null };
			h.Call("RunAction", args);
			// Gives the window 50 milliseconds to process pending messages before the test reads
			// the results.
			h.Pump(50);
		}

		/// <summary>
		/// CRLF is replaced before LF so it becomes one "|" rather than two; each written paragraph
		/// then ends in a single "|".
		/// </summary>
		private static string Out(FormHarness h) { return h.Story.Replace("\r\n", "|").Replace("\n", "|"); }

		private static GameVariable Var(FormHarness h, string name) { return Game(h).GetVariableByName(name); }

		[Fact]
		public void ConditionsJoinChecksAndTestVariablesGroupsAndProperties()
		{
			g.Add("Variables", "varname", "name", "vartype", "STRING", "sString", "Gold");
			g.Add("Variables", "varname", "when", "vartype", "DATETIME", "dtDateTime", "1/2/2000 10:30:00 AM");
			g.Add("ItemGroups", "Name", "Lamps", "parent", "Lights");
			g.Add("Items", "UniqueIdentifier", Guid.NewGuid().ToString(), "Name", "torch", "GroupName", "Lamps", "locationtype", "InLocation",
				"locationname", TestGames.Garden.ToString(), "bVisible", 1);
			g.Add("MediaGroups", "Name", "Rooms", "parent", "");
			g.Add("Variables", "varname", "nums", "vartype", "DOUBLE_ARRAY", "dNumType", 9.0);
			g.Add("VariableArray", "varname", "nums", "RowIndex", 0, "Value", "5");
			g.Add("Variables", "varname", "days", "vartype", "DATETIME_ARRAY");
			g.Add("VariableArray", "varname", "days", "RowIndex", 0, "ColIndex", 0, "Value", "1/2/2000 10:30:00 AM");
			// Score starts at 5, so Equals 4 fails, but the Or check on the player being in the
			// Hall passes, giving +or.
			If("or", "ExpressionIs", "And", "score", "Equals", "4", "PlayerIsInRoom", "Or", TestGames.Hall.ToString(), "", "");
			// Both checks are joined with And: score 5 passes but the player is in the Hall, not
			// the Garden, so -and.
			If("and", "ExpressionIs", "And", "score", "Equals", "5", "PlayerIsInRoom", "And", TestGames.Garden.ToString(), "", "");
			// The torch is in Lamps, whose parent is Lights; the expected +subgroup shows that
			// membership through a parent group counts.
			If("subgroup", "ItemInGroup", "And", "torch", "Lights", "");
			// The second check is joined with Or and looks for hall.png in Rooms; the condition is
			// expected to pass.
			If("media", "MediaInGroup", "And", "hall.png", "Lights", "", "MediaInGroup", "Or", "hall.png", "Rooms", "");
			// name holds Gold: it is expected to rank above apple and to contain OL, so these text
			// checks are expected to ignore case.
			If("text", "ExpressionIs", "And", "name", "Greater Than", "apple", "ExpressionIs", "And", "name", "Contains", "OL");
			// 2 January 2000 was a Sunday, and 10:30 gives hour 10, so both date checks pass.
			If("date", "ExpressionIs", "And", "when", "DayOfWeek Is", "Sunday", "ExpressionIs", "And", "when", "Hour Equals", "10");
			// The second check expects the lamp's fuel to equal FULL, so the expected +prop means
			// this comparison ignores case.
			If("prop", "CustomPropOfItemIs", "And", "lamp:fuel", "Greater Than", "empty", "CustomPropOfItemIs", "And", "lamp:fuel", "Equals", "FULL");
			// Step 4 names a variable here, so score is compared with score's own value and
			// passes.
			If("varvar", "VariableIs", "And", "score", "Equals", "score");
			If("exit", "PlayerExitIs", "And", "Nowhere", "", "");
			// nums(0) holds 5 while nums itself holds 9; 5 equals score and is below 6, and
			// days(0)(0) is a two-index date element at hour 10, so all three checks pass.
			If("slot", "VariableIs", "And", "nums(0)", "Equals", "score", "ExpressionIs", "And", "nums(0)", "Less Than", "6",
				"ExpressionIs", "And", "days(0)(0)", "Hour Equals", "10");
			Play(h =>
			{
				Run(h);
				Assert.Equal("+or|-and|+subgroup|+media|+text|+date|+prop|+varvar|+exit|+slot|", Out(h));
				// Testing an array element leaves the variable's own number as it was.
				Assert.Equal(9, Var(h, "nums").dNumType);
				// An exit name that is no direction is reported, and the condition keeps its result.
				Assert.Contains("conditon:exit check:PlayerExitIs - Nowhere", Assert.Single(h.Dialogs));
			});
		}

		[Fact]
		public void LoopsRunTheirPassCommandsThemselvesOncePerPass()
		{
			// With the candle added, Lights holds the candle and the lamp, so the group loop makes
			// two passes.
			g.Add("Items", "UniqueIdentifier", Guid.NewGuid().ToString(), "Name", "candle", "GroupName", "Lights", "locationtype", "InLocation",
				"locationname", TestGames.Hall.ToString(), "bVisible", 1);
			// Each pass writes the label and then this command; "[loop]" in its text is expected
			// to become the current object's name.
			long each = If("each", "ForeachObjectInGroupDo", "And", "Lights", "", "");
			Cmd(each, "Pass", "CT_WriteText", "", text: "<[loop]>");
			// Score goes 5, 6, 7, passing Less Than 8 each time, so three +while lines leave score
			// at 8.
			long loop = If("while", "LoopWhile", "And", "score", "Less Than", "8");
			Cmd(loop, "Pass", "CT_SetIntVar", "score", "Add", "1");
			// The other loops visit rooms, a room's exits, characters and the objects in one place.
			foreach (string[] l in new[] { new[] { "ForeachRoomDo", "" }, new[] { "ForeachCharDo", "" },
				new[] { "ForeachObjectInRoomDo", TestGames.Hall.ToString() }, new[] { "ForeachObjectInPlayerDo", "" } })
				Cmd(If("", l[0], "And", l[1], "", ""), "Pass", "CT_WriteText", "", text: "<[loop]>");
			// The expected output shows twelve passes for the Hall's exits, each adding 1, so
			// score ends at 8 + 12 = 20.
			Cmd(If("", "ForeachRoomInRoomExitsDo", "And", "Hall", "", ""), "Pass", "CT_SetIntVar", "score", "Add", "1");
			Play(h =>
			{
				Run(h);
				// After the two rooms, Bob and the Hall's two objects, the player's inventory loop
				// writes nothing; the twelve trailing "+|" come from the exit loop.
				Assert.Equal("+each|<candle>|+each|<lamp>|+while|+while|+while|+|<Hall>|+|<Garden>|+|<Bob>|+|<candle>|+|<lamp>|" + string.Concat(System.Linq.Enumerable.Repeat("+|", 12)), Out(h));
				Assert.Equal(20, Var(h, "score").dNumType);
			});
		}

		[Fact]
		public void VariableCommandsSetNumbersTextDatesArraysAndReplacements()
		{
			// dMax is "[v:score]", which evaluates to 5, and bEnforceRestrictions is set, so the
			// later set to 12 is expected to be held at 5.
			g.Add("Variables", "varname", "hp", "vartype", "DOUBLE", "dNumType", 5.0, "dMin", "0", "dMax", "[v:score]", "bEnforceRestrictions", 1);
			g.Add("Variables", "varname", "name", "vartype", "STRING", "sString", "");
			g.Add("Variables", "varname", "when", "vartype", "DATETIME", "dtDateTime", "1/2/2000 10:30:00 AM");
			g.Add("Variables", "varname", "list", "vartype", "DOUBLE_ARRAY");
			g.Add("Variables", "varname", "grid", "vartype", "STRING_ARRAY");
			g.Add("Variables", "varname", "pick", "vartype", "STRING");
			// Held at dMax, so the next display writes "5".
			Do("CT_SetIntVar", "hp", "Equals", "12");
			Do("CT_DisplayVar", "hp");
			// The expression 2*[v:score]/5 is 2*5/5 = 2, so hp goes from 5 to 3.
			Do("CT_SetIntVarJS", "hp", "Subtract", "2*[v:score]/5");
			// The new value comes from CommandText, where [playername] is replaced, giving "Hi
			// Ann".
			Do("CT_SetIntVar", "name", "Equals", "", "Hi [playername]");
			// 2 January 2000 plus one day is Monday 3 January, which the date-only display writes.
			Do("CT_SetIntVar", "when", "Add Days", "1");
			Do("CT_DisplayVar", "when", "Display Date Only");
			// Numbers stay as written; the expected list shows the non-number 'x' stored as -1.
			Do("CT_SetIntVarJS", "Array:list", "Equals", "[1, 2, 'x']");
			// Element 1 goes from 2 to 7.
			Do("CT_SetIntVar", "list(1)", "Add", "5");
			Do("CT_SetIntVarJS", "Array:grid", "Equals", "", "[['a', 'b'], ['c', 'd']]");
			// The second assignment replaces the whole grid; row 1 column 0 is "c", which the next
			// display writes.
			Do("CT_SetIntVarJS", "Array:grid", "Equals", "", "[[], ['c', 'd']]");
			Do("CT_DisplayVar", "grid(1)(0)");
			// The expression yields a key/value pair; the next text is expected to replace [key]
			// with "v1", writing "v1!".
			Do("CT_EvaluateExpression", "", text: "[['key', 'v' + 1]]");
			Do("CT_WriteText", "", text: "[key]!");
			// Takes a random member of Lights, which is expected to be the lamp here.
			Do("CT_SetVarRndClass", "pick", "Lights");
			// "lots" is no number for a number variable and is reported; the expected dialog count
			// is 2.
			Do("CT_SetIntVar", "hp", "Equals", "lots");
			// No variable is named nothing; the expected dialog count shows it is skipped without
			// a report.
			Do("CT_SetIntVar", "nothing", "Equals", "1");
			// A malformed expression, the second reported command.
			Do("CT_SetIntVarJS", "hp", "Equals", "1 +* 2");
			Play(h =>
			{
				Run(h);
				Assert.Equal("5|Monday, January, 03 2000|c|v1!|", Out(h));
				Assert.Equal("Hi Ann", Var(h, "name").sString);
				Assert.Equal(3, Var(h, "hp").dNumType);
				Assert.Equal(new object[] { 1.0, 7.0, -1 }, Var(h, "list").VarArray.ToArray());
				Assert.Equal("lamp", Var(h, "pick").sString);
				// A non-number into a number variable and a bad expression are reported; an unknown variable is skipped.
				Assert.Equal(2, h.Dialogs.Count);
				Assert.All(h.Dialogs, d => Assert.Contains("please correct the error in this command:CT_SetIntVar", d));
			});
		}

		[Fact]
		public void AVariableIsExportedAndImportedButAFileOfAnotherTypeIsRefused()
		{
			// A fresh temp path so runs do not collide; it is deleted after Play.
			string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".rxp");
			// A custom property on score checks that export and import carry properties along with
			// the value.
			g.Add("CustomProperties", "OwnerType", "Variable", "OwnerName", "score", "Name", "unit", "Value", "points");
			// Exports score while it holds 5, before the next command changes it to 9.
			Do("CT_SaveDataAs", "score");
			Do("CT_SetIntVar", "score", "Equals", "9");
			// Imports the file back, so score is expected to return to 5.
			Do("CT_LoadDataFrom", "");
			// A second action, run after the file is overwritten, to check that a file holding
			// another type is refused.
			long load = g.Add("Actions", "OwnerType", "Player", "name", "Load", "actionparent", "None", "bActive", 1, "InputType", "None");
			g.Add("Commands", "ActionID", load, "Branch", "Pass", "Position", 1, "cmdtype", "CT_LoadDataFrom");
			Play(h =>
			{
				// Two answers are queued, one for the export file dialog and one for the import
				// dialog, in that order.
				h.AnswerFile(file);
				h.AnswerFile(file);
				Run(h);
				GameVariable score = Var(h, "score");
				Assert.Equal(5, score.dNumType);
				Assert.Equal("points", score.CustomProperties[0].Value);
				// The imported variable is expected to be the last entry in VariableList.
				Assert.Same(score, Game(h).VariableList[Game(h).VariableList.Count - 1]);
				Assert.Equal(new[] { "DialogForm:Export Game Data", "DialogForm:Import Game Data" }, h.Dialogs);
				// Overwrites the export with a serialized Version object, a type the import is
				// expected not to accept.
				using (var stream = System.IO.File.Create(file))
					new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, new Version(1, 2));
				// Cleared so the next assertion sees only the refused load's dialogs.
				h.Dialogs.Clear();
				h.AnswerFile(file);
				Run(h, "Load");
				// The failed load leaves score at 5.
				Assert.Equal(5, Var(h, "score").dNumType);
				Assert.Contains("Unable to load your game data.", h.Dialogs);
			});
			System.IO.File.Delete(file);
		}

		// A timer with event actions, each a list of (cmdtype, part2, part3, part4, text) commands.
		private long AddTimer(string name, string type, int active, int restart, int live, int length, int seconds, params string[][] actions)
		{
			g.Add("Timers", "Name", name, "TType", type, "Active", active, "Restart", restart, "LiveTimer", live, "Length", length,
				"TurnNumber", 0, "TimerSeconds", seconds);
			long id = 0;
			// Each array is an action name followed by groups of five strings: cmdtype, part 2,
			// part 3, part 4 and text.
			foreach (string[] a in actions)
			{
				id = g.Add("Actions", "OwnerType", "Timer", "OwnerName", name, "name", a[0], "actionparent", "None", "bActive", 1, "InputType", "None");
				// c starts at 1 and steps by 5, so commands get positions 1, 6, 11 and so on.
				for (int c = 1; c < a.Length; c += 5)
					g.Add("Commands", "ActionID", id, "Branch", "Pass", "Position", c, "cmdtype", a[c], "CommandPart2", a[c + 1],
						"CommandPart3", a[c + 2], "CommandPart4", a[c + 3], "CommandText", a[c + 4]);
			}
			// Returns only the last action's id; the caller uses it to attach more rows to that
			// event.
			return id;
		}

		[Fact]
		public void TurnTimersRunTheirEventActionsCountDownRestartAndAreCommandedFromActions()
		{
			// A countdown of length 2 that starts active and restarts when done.
			AddTimer("clock", "Countdown", 1, 1, 0, 2, 0, new[] { "<<On Each Turn>>", "CT_WriteText", "", "", "", "E" },
				new[] { "<<On Turn 2>>", "CT_WriteText", "", "", "", "T2" }, new[] { "<<On Last Turn>>", "CT_WriteText", "", "", "", "L" });
			// Starts inactive with length 1; each turn it writes O followed by score, then adds 1.
			long once = AddTimer("once", "Countdown", 0, 0, 0, 1, 0, new[] { "<<On Each Turn>>", "CT_WriteText", "", "", "", "O[v:score]",
				"CT_SetIntVar", "score", "Add", "1", "" });
			// Position 20 puts this condition after the two commands at positions 1 and 6.
			long reset = g.Add("Conditions", "ActionID", once, "Branch", "Pass", "Position", 20);
			// Passes once score reaches 6.
			g.Add("Checks", "ConditionID", reset, "CondType", "ExpressionIs", "ConditionStep2", "score", "ConditionStep3", "Equals", "ConditionStep4", "6");
			// Resets "once" from inside its own event; the expected output never shows "never", so
			// the following command is not run.
			g.Add("Commands", "ActionID", once, "ParentID", reset, "Branch", "Pass", "Position", 1, "cmdtype", "CT_ResetTimer", "CommandPart2", "once");
			g.Add("Commands", "ActionID", once, "ParentID", reset, "Branch", "Pass", "Position", 2, "cmdtype", "CT_WriteText", "CommandText", "never");
			g.Add("StatusBarItems", "Name", "score", "Text", "Score: [v:score]", "Width", 120, "bVisisble", 1);
			// Width 0, next to the 120 given above; the asserts read back 120 for the first item.
			g.Add("StatusBarItems", "Name", "hint", "Text", "Hint", "Width", 0, "bVisisble", 1);
			Do("CT_SetTimerActive", "once", "Active");
			Do("CT_ExecuteTimer", "clock");
			// The name is "HINT" while the item is "hint"; the final labels lack Hint, so the
			// lookup ignores case.
			Do("CT_ToggleStatusBarItem", "HINT", "Invisible");
			// The expected "E|" shows nothing after this reset is written.
			Do("CT_ResetTimer", "clock");
			Do("CT_WriteText", "", text: "not reached");
			Play(h =>
			{
				// Read before any action runs, so status text is already expanded when the game
				// opens.
				Assert.Equal(new[] { "Score: 5", "Hint" }, Labels(h));
				Assert.Equal(120, h.Get<StatusStrip>("statusStrip1").Items[0].Width);
				Run(h);
				Assert.Equal("E|", Out(h));
				h.Get<RichTextBox>("rtMain").Clear();
				// Four turns of timers without running any action.
				for (int turn = 0; turn < 4; turn++)
					h.Call("RunTimers");
				// "once" resets itself once and runs that turn again; its countdown then ends it.
				Assert.Equal("E|O5|O6|E|T2|L|E|", Out(h));
				Assert.False(Game(h).GetTimerByName("once").Active);
				// Hint is hidden, and score is 7 after "once" ran twice starting from 5.
				Assert.Equal(new[] { "Score: 7" }, Labels(h));
			});
		}

		private static string[] Labels(FormHarness h)
		{
			var labels = new List<string>();
			foreach (ToolStripItem item in h.Get<StatusStrip>("statusStrip1").Items) labels.Add(item.Text);
			return labels.ToArray();
		}

		[Fact]
		public void ALiveTimerFiresEverySecondsOnTheWindowUntilTheGameIsClosed()
		{
			// A live Continuous timer firing every second that adds 1 to score.
			AddTimer("live", "Continuous", 1, 0, 1, 0, 1, new[] { "<<On Each Turn>>", "CT_SetIntVar", "score", "Add", "1", "" });
			g.Add("StatusBarItems", "Name", "score", "Text", "[v:score]", "Width", 0, "bVisisble", 1);
			// Held outside Play so the thread can be checked after the harness is disposed.
			List<RagsThread> threads = null;
			Play(h =>
			{
				// Copies the list so the thread can still be examined after the game closes.
				threads = new List<RagsThread>(h.Get<List<RagsThread>>("ragsThreads"));
				Assert.Equal("live", Assert.Single(threads).CurTimer.Name);
				// Pumps up to 2500 ms until score has gone from 5 to 7, two ticks.
				h.Pump(2500, () => Var(h, "score").dNumType >= 7);
				Assert.Equal(new[] { "7" }, Labels(h));
			});
			// Once Play returns, the live timer's thread is expected to have stopped.
			Assert.False(threads[0].TheThread.IsAlive);
		}

		[Fact]
		public void WorldCommandsMoveItemsCharactersAndThePlayerAndSetExitsPropertiesAndActions()
		{
			// A player property starting at 3, raised to 7 by the JS command below.
			g.Add("CustomProperties", "OwnerType", "Player", "OwnerName", "", "Name", "hp", "Value", "3");
			Do("CT_SetItemInPlayer", "lamp");
			// No room is named Cellar, so this is reported.
			Do("CT_SetItemInRoom", "lamp", "Cellar");
			// No character is named Nobody; the second reported command.
			Do("CT_SetCharRoom", "Nobody", "Hall");
			Do("CT_SetCharRoom", "Bob", "Hall");
			// Part 3 is the direction and state joined by "-"; the north exit and its pbN button
			// are expected to go inactive and hidden.
			Do("CT_SetExitActive", "Hall", "North-Inactive");
			// Part 4 is expanded, so the fuel becomes "half Ann".
			Do("CT_SetItemProperty", "lamp:fuel", "Equals", "half [playername]");
			// 2*2 is evaluated first, so 3 + 4 = 7.
			Do("CT_SetPlayerPropertyJS", "hp", "Add", "2*2");
			Do("CT_ActionActive", "lamp", "Examine-Inactive");
			// Debug text does not reach the story, which holds only "Tall.|".
			Do("CT_WriteToDebug", "", text: "debug only");
			// The name comes from part 4 with [v:score] expanded: "Zoe 5".
			Do("CT_SetPlayerName", "", "", "Zoe [v:score]");
			Do("CT_SetPlayerGender", "male");
			Do("CT_SetPlayerDesc", "", text: "Tall.");
			Do("CT_ShowPlayerDesc", "");
			// Red twice, blue, then a red removal leave only "blue" in the expected choices.
			foreach (string[] c in new[] { new[] { "CT_AddChoice2", "red" }, new[] { "CT_AddChoice2", "red" }, new[] { "CT_AddChoice2", "blue" }, new[] { "CT_RemoveChoice2", "red" } })
				Do(c[0], "Obj:lamp:Examine", text: c[1]);
			// The expected count is 0, so after these two commands Go has no custom choices.
			Do("CT_AddChoice2", "Player:Go", text: "z");
			Do("CT_AddChoice", "Player:Go");
			// A choice on the unknown character Nobody adds no dialog; the count stays 2.
			Do("CT_AddChoice2", "Chr:Nobody:Talk", text: "x");
			Play(h =>
			{
				Run(h);
				Game game = Game(h);
				GameObject lamp = game.GetObjectByNameOld("lamp");
				Assert.Equal(GameObject.LocationType.InLocation, lamp.locationtype);
				Assert.Equal(TestGames.Hall.ToString(), game.GetCharacterByName("Bob").CurrentRoom);
				Assert.False(((Exit)game.ThePlayer.CurrentRoom.Exits[0]).bActive);
				Assert.False(h.Get<PictureBox>("pbN").Visible);
				Assert.Equal("half Ann", lamp.CustomProperties[0].Value);
				Assert.Equal("7", game.ThePlayer.CustomProperties[0].Value);
				Assert.False(lamp.GetActionByName("Examine").bActive);
				Assert.Equal("Tall.|", Out(h));
				Assert.Equal(new object[] { "Zoe 5", Player.Gender.Male, "blue", 0 }, new object[] { game.ThePlayer.Name, game.ThePlayer.PlayerGender,
					string.Join(",", lamp.GetActionByName("Examine").CustomChoices), game.ThePlayer.GetActionByName("Go").CustomChoices.Count });
				// An unknown room and an unknown character are reported.
				Assert.Equal(2, h.Dialogs.Count);
				Assert.Contains("Could not locate a room called Cellar", h.Dialogs[0]);
				Assert.Contains("error in this command:CT_SetCharRoom", h.Dialogs[1]);
			});
		}

		[Fact]
		public void ConditionsTestPlacesGendersItemStatesTheExitTakenAndTheTypedCommand()
		{
			// here is the current-room marker GUID, used where a condition names the room the
			// player is in.
			string box = Guid.NewGuid().ToString(), here = Room.CurrentRoomGuid.ToString();
			g.Add("Items", "UniqueIdentifier", box, "Name", "box", "locationtype", "InLocation", "locationname", TestGames.Garden.ToString(),
				"bVisible", 1, "bContainer", 1, "bOpen", 1);
			// The coin's location is the box's GUID, so it sits inside the box.
			g.Add("Items", "UniqueIdentifier", Guid.NewGuid().ToString(), "Name", "coin", "locationtype", "InObject", "locationname", box);
			g.Add("Items", "UniqueIdentifier", Guid.NewGuid().ToString(), "Name", "hat", "locationtype", "InCharacter", "locationname", "Bob", "bWorn", 1);
			g.Add("Items", "UniqueIdentifier", Guid.NewGuid().ToString(), "Name", "key", "locationtype", "InPlayer");
			// Sets the override that the Ask action's typed "old bob" is expected to match.
			g.Execute("update Characters set CharnameOverride = 'Old Bob'");
			If("held", "IsInCurPos", "And", "key", "", "");
			// The lamp lies in the Hall rather than being held, so -lying is expected.
			If("lying", "IsInCurPos", "And", "lamp", "", "");
			If("gender", "PlayerGenderIs", "And", "Female", "", "", "CharGenderIs", "And", "Bob", "Male", "");
			If("bob", "CharCurPos", "And", "Bob", TestGames.Garden.ToString(), "", "CharCurPosGroup", "And", "Bob", "Outside", "");
			// Bob stands in the Garden, not the player's room, so -bobhere.
			If("bobhere", "CharCurPos", "And", "Bob", here, "");
			If("items", "ItemInContainer", "And", box, "coin", "", "ItemHeldByChar", "And", "hat", "Bob", "", "ItemNotHeldByChar", "And",
				"lamp", "Bob", "", "ItemNotHeldByPlayer", "And", "lamp", "", "", "ItemInRoom", "And", "lamp", here, "",
				"ItemInRoomGroup", "And", box, "Outside", "");
			// The player is in neither the Outside group nor Bob's room, so -place.
			If("place", "PlayerIsInGroup", "And", "Outside", "", "", "PlayerIsInCharPos", "Or", "Bob", "", "");
			If("state", "ItemStateIs", "And", "box", "Open", "", "ItemStateIs", "And", "box", "Unlocked", "", "ItemStateIs", "And", "hat", "Worn", "",
				"ItemStateIs", "And", "key", "Unread", "", "ItemStateIs", "And", "lamp", "Visible", "");
			// The same property p = 2 on one owner of each kind, tested by the props condition
			// below.
			foreach (string[] o in new[] { new[] { "Room", TestGames.Hall.ToString() }, new[] { "Character", "Bob" }, new[] { "Player", "" }, new[] { "Variable", "score" }, new[] { "Timer", "t" } })
				g.Add("CustomProperties", "OwnerType", o[0], "OwnerName", o[1], "Name", "p", "Value", "2");
			If("props", "CustomPropOfRoomIs", "And", "<CurrentRoom>:p", "Equals", "2", "CustomPropOfCharIs", "And", "Bob:p", "Greater Than", "1",
				"CustomPropOfPlayerIs", "And", "p", "Less Than", "3", "CustomPropOfVariableIs", "And", "score:p", "Not Equals", "3",
				"CustomPropOfTimerIs", "And", "t:p", "Equals", "2");
			// Timer t is added after the property row that names it.
			g.Add("Timers", "Name", "t", "TType", "Countdown", "Length", 1);
			// Reassigning go makes the next If belong to the Hall's <<On Player Leave>> action.
			go = g.Add("Actions", "OwnerType", "Room", "OwnerName", TestGames.Hall.ToString(), "name", "<<On Player Leave>>", "actionparent", "None",
				"bActive", 1, "InputType", "None");
			If("north", "PlayerExitIs", "And", "North", "", "");
			// An action with text input; the two CommandIs conditions compare the typed text with
			// the lamp and with Bob.
			go = g.Add("Actions", "OwnerType", "Player", "name", "Ask", "actionparent", "None", "bActive", 1, "InputType", "Text");
			If("item", "CommandIs", "And", TestGames.Lamp.ToString(), "", "");
			If("char", "CommandIs", "And", "Bob", "", "");
			Play(h =>
			{
				Run(h);
				Assert.Equal("+held|-lying|+gender|+bob|-bobhere|+items|-place|+state|+props|", Out(h));
				// Clicking the north button is expected to write "North" and then run the leave
				// action, adding +north.
				h.Call("pbN_Click", null, EventArgs.Empty);
				Assert.Contains("North|+north|", Out(h));
				foreach (string typed in new[] { "LAMP", "old bob" })
				{
					// The answer is queued before Run, so the input dialog fills in the text and
					// returns OK.
					h.Answer(f => { ((AdditionalInputFrm)f).txtInput.Text = typed; return DialogResult.OK; });
					Run(h, "Ask");
				}
				// Only the second run's output is left because Run clears first; "old bob" matches
				// Bob's override regardless of case but not the lamp.
				Assert.Equal("old bob|-item|+char|", Out(h));
				Assert.Equal(new[] { "AdditionalInputFrm:Input", "AdditionalInputFrm:Input" }, h.Dialogs);
			});
		}
	
		[Fact]
		public void ItemCommandsWearByZoneLevelsSetFlagsAndDescriptionsAndTeleportThePlayer()
		{
			// Layered zones: shirt is Torso 1, cape Torso 3 and Arms 1, coat Torso 2, so cape and
			// coat lie over the shirt.
			foreach (string[] w in new[] { new[] { "shirt", "Torso:1" }, new[] { "cape", "Torso:3\nArms:1" }, new[] { "coat", "Torso:2" } })
				g.Add("Items", "UniqueIdentifier", Guid.NewGuid().ToString(), "Name", w[0], "locationtype", "InPlayer", "bVisible", 1, "bWorn", 1,
					"LayeredZoneLevels", w[1]);
			g.Add("Items", "UniqueIdentifier", Guid.NewGuid().ToString(), "Name", "hoe", "locationtype", "InCharacter", "locationname", "Bob", "bVisible", 1);
			// Blocked because cape and coat lie over the shirt on Torso.
			Do("CT_RemoveItemWorn", "shirt");
			// The cape is the top layer and comes off; the next command puts it back.
			Do("CT_RemoveItemWorn", "cape");
			Do("CT_SetItemWorn", "cape");
			// Blocked again by the cape and coat over the shirt.
			Do("CT_SetItemWorn", "shirt");
			// Gives the cape to Bob, so the info display lists it under wearing and the hoe under
			// carrying.
			Do("CT_SetCharEquipped", "cape", "Bob");
			Do("CT_DisplayCharacterInfo", "Bob");
			// Names the cape again; it is now on Bob, and the expected output is "Bob takes off
			// cape.".
			Do("CT_RemoveItemWorn", "cape");
			Do("CT_SetItemDesc", "lamp", text: "Bright.");
			// The short description comes from part 4, "lantern".
			Do("CT_SetItemSDesc", "lamp", "", "lantern");
			Do("CT_DisplayObject", "lamp");
			Do("CT_SetItemOpen", "lamp", "Open");
			Do("CT_SetItemLocked", "lamp", "Locked");
			Do("CT_SetItemVis", "lamp", "Invisible");
			// The current-room marker GUID stands for the player's room, the Hall.
			Do("CT_SetRoomDesc", Room.CurrentRoomGuid.ToString(), text: "Dusty.");
			// Renames the Garden's short description, read back as RoomList[1].
			Do("CT_SetRoomSDesc", "Garden", "", "Yard");
			Do("CT_SetCharDesc", "Bob", text: "Old.");
			Do("CT_SetCharGender", "Bob", "Female");
			Do("CT_Teleport", "Garden");
			// Bob moves to where the lamp is, the Hall, so the teleport to Bob returns the player
			// there.
			Do("CT_MoveCharToItem", "Bob", TestGames.Lamp.ToString());
			Do("CT_TeleportToChar", "Bob");
			Play(h =>
			{
				Run(h);
				Assert.StartsWith("You cannot remove shirt.  You need to remove cape and coat first.|You take off cape.|You put on cape.|"
					+ "You cannot wear shirt.  You will need to remove cape and coat first.|A gardener.|Bob is wearing:|cape|Bob is carrying:|hoe|"
					+ "Bob takes off cape.|Bright.|", Out(h));
				Game game = Game(h);
				GameObject lamp = game.GetObjectByNameOld("lamp");
				Assert.Equal(new object[] { "lantern", true, true, false }, new object[] { lamp.sdesc, lamp.bOpen, lamp.bLocked, lamp.bVisible });
				Room hall = game.ThePlayer.CurrentRoom;
				Assert.Equal(new object[] { "Hall", "Dusty.", "Yard" }, new object[] { hall.Name, hall.Description, game.RoomList[1].SDesc });
				Character bob = game.GetCharacterByName("Bob");
				Assert.Equal(new object[] { TestGames.Hall.ToString(), "Old.", Player.Gender.Female }, new object[] { bob.CurrentRoom, bob.Description, bob.CharGender });
				// The teleport back to Bob writes the Hall's new description and Bob's presence.
				Assert.EndsWith("Dusty.|Bob is here.|", Out(h));
				Assert.Empty(h.Dialogs);
				// Where a teleport to no room leaves the player, a refresh writes no room.
				game.ThePlayer.CurrentRoom = null;
				h.Call("RefreshRoom", true, true);
				Assert.EndsWith("Bob is here.||", Out(h));
			});
		}
	
		[Fact]
		public void VariableCommandsTakeOtherVariablesPropertiesAndRandomValuesAndDisplayEachFormat()
		{
			g.Add("Variables", "varname", "n", "vartype", "DOUBLE", "dNumType", 2.0);
			g.Add("Variables", "varname", "d", "vartype", "DATETIME", "dtDateTime", "1/2/2000 10:30:00 AM");
			g.Add("Variables", "varname", "days", "vartype", "DATETIME_ARRAY");
			g.Add("VariableArray", "varname", "days", "RowIndex", 0, "Value", "1/2/2000 10:30:00 AM");
			g.Add("Variables", "varname", "m", "vartype", "DOUBLE_ARRAY");
			for (int c = 0; c < 2; c++) g.Add("VariableArray", "varname", "m", "RowIndex", 0, "ColIndex", c, "Value", "1");
			g.Add("Variables", "varname", "r", "vartype", "DOUBLE", "dMin", "3", "dMax", "[v:n]");
			g.Add("Variables", "varname", "f", "vartype", "DOUBLE", "dNumType", 2.5);
			g.Add("Variables", "varname", "v", "vartype", "DOUBLE_ARRAY");
			g.Add("VariableArray", "varname", "v", "RowIndex", 0, "Value", "1");
			g.Add("Variables", "varname", "s", "vartype", "STRING");
			g.Add("Timers", "Name", "t", "TType", "Countdown", "Length", 1);
			foreach (string o in new[] { "Room", "Character", "Timer", "Variable", "Player" })
				g.Add("CustomProperties", "OwnerType", o, "OwnerName", o == "Room" ? TestGames.Hall.ToString() : o == "Character" ? "Bob" : o == "Timer" ? "t" : o == "Variable" ? "n" : "",
					"Name", "p", "Value", "4");
			// Score 5 times n 2 gives 10.
			Do("CT_SetNumVar", "score", "Multiply", "n");
			// 2 January 10:30 minus 2 days is 31 December 1999, and hours set to 2 give 02:30 AM.
			Do("CT_SetNumVar", "d", "Subtract Days", "n");
			Do("CT_SetNumVar", "d", "Set Hours To", "n");
			Do("CT_DisplayVar", "d", "Display Date & Time");
			// m(0)(1) goes from 1 to 3 and is displayed; then Equals f makes it 2.5.
			Do("CT_SetNumVar", "m(0)(1)", "Add", "n");
			Do("CT_DisplayVar", "m(0)(1)");
			Do("CT_SetNumVar", "m(0)(1)", "Equals", "f");
			Do("CT_DisplayVar", "m(0)(1)");
			// A date array's element changes from its own date, not from the variable's single date.
			Do("CT_SetNumVar", "days(0)", "Add Hours", "n");
			Do("CT_SetIntVar", "days(0)", "Set Minutes To", "5");
			Do("CT_DisplayVar", "days(0)", "Display Weekday Only");
			Do("CT_DisplayVar", "days(0)", "Display Time Only");
			Do("CT_DisplayVar", "days(0)", "Display Date Only");
			// Reported as the single dialog; d is left as it was.
			Do("CT_SetNumVar", "d", "Equals", "n");
			// dMin is 3 and dMax expands to n's 2; the value is overwritten by later commands
			// anyway.
			Do("CT_SetVarRndNum", "r");
			// Takes an entry of the Rooms media group, which the display writes as hall.png.
			Do("CT_SetVarRndEnum", "s", "Rooms");
			Do("CT_DisplayVar", "s");
			// Hall's p goes from 4 to 10.
			Do("CT_SetRoomPropertyJS", "Hall:p", "Add", "2*3");
			// Bob's p goes from 4 to 12.
			Do("CT_SetCharPropertyJS", "Bob:p", "Multiply", "2+1");
			// t's p goes from 4 to 3.
			Do("CT_SetTimerPropertyJS", "t:p", "Subtract", "1");
			// 'x' + 1 evaluates to "x1"; subtracting 'y' then leaves it unchanged.
			Do("CT_SetVariablePropertyJS", "n:p", "Equals", "'x' + 1");
			Do("CT_SetVariablePropertyJS", "n:p", "Subtract", "'y'");
			// n takes the current room's p, 10, so score 10 divided by n is 1.
			Do("CT_SetVarFromRoomProperty", "n", "<CurrentRoom>:p");
			Do("CT_SetNumVar", "score", "Divide", "n");
			// r takes the player's p, 4, which the later non-number property does not replace.
			Do("CT_SetVarFromPlayerProperty", "r", "p");
			Do("CT_SetVarFromCharacterProperty", "s", "Bob:p");
			// v(0) takes Bob's 12 and then adds n's 10, giving 22.
			Do("CT_SetVarFromCharacterProperty", "v(0)", "Bob:p");
			Do("CT_SetNumVar", "v(0)", "Add", "n");
			// m(0)(0) takes t's p, 3.
			Do("CT_SetVarFromTimerProperty", "m(0)(0)", "t:p");
			Do("CT_SetVarFromVariableProperty", "r", "n:p");
			Do("CT_WriteText", "", text: "[v:score] [v:n] [v:s] [v:m(0)(0)] [v:r] [v:v(0)]");
			Play(h =>
			{
				Run(h);
				
				// r keeps the player's 4: the property "x1" is no number, which only the debug window would report.
				Assert.Equal("Friday, December, 31 1999 02:30:00 AM|3|2.5|Sunday|12:05:00 PM|Sunday, January, 02 2000|hall.png|1 10 12 3 4 22|", Out(h));
				Assert.Equal("x1", Var(h, "n").CustomProperties[0].Value);
				// A date set "Equals" another variable's number is no cast .NET makes: the command is reported.
				Assert.Contains("error in this command:CT_SetNumVar", Assert.Single(h.Dialogs));
			});
		}
	
		[Fact]
		public void SelfCommandsActOnTheItemTheActionRunsOnAndLocationCommandsMoveItemsThePlayerAndExits()
		{
			const string self = "00000000-0000-0000-0000-000000000004";
			string box = Guid.NewGuid().ToString(), chest = Guid.NewGuid().ToString();
			g.Add("Items", "UniqueIdentifier", box, "Name", "box", "locationtype", "InLocation", "locationname", TestGames.Garden.ToString(), "bContainer", 1, "bOpen", 1);
			g.Add("Items", "UniqueIdentifier", chest, "Name", "chest", "locationtype", "InLocation", "locationname", TestGames.Garden.ToString(), "bContainer", 1);
			g.Add("Items", "UniqueIdentifier", Guid.NewGuid().ToString(), "Name", "coin", "locationtype", "InObject", "locationname", box);
			g.Add("Exits", "RoomID", TestGames.Garden.ToString(), "Direction", "East", "bActive", 0, "DestinationRoom", "", "PortalObjectName", "<None>");
			g.Add("Variables", "varname", "s", "vartype", "STRING");
			g.Execute("update Characters set CharPortrait = 'hall.png'");
			foreach (string[] a in new[] { new[] { "Room", TestGames.Hall.ToString(), "Look-up" }, new[] { "Player", "", "Sing" }, new[] { "Character", "Bob", "Talk" } })
				g.Add("Actions", "OwnerType", a[0], "OwnerName", a[1], "name", a[2], "actionparent", "None", "bActive", 1, "InputType", "None");
			go = g.Add("Actions", "OwnerType", "Item", "OwnerName", TestGames.Lamp.ToString(), "name", "Use", "actionparent", "None", "bActive", 1, "InputType", "None");
			// Passes because <Self> resolves to the lamp RunAction is given, whose fuel is "full".
			If("mine", "CustomPropOfItemIs", "And", "<Self>:fuel", "Equals", "full");
			Do("CT_SetVarFromItemProperty", "s", "<Self>:fuel");
			// self stands for the lamp the action runs on; it is moved into the open box.
			Do("CT_SetItemInWorld", self, "box");
			// Moves the box's contents into the closed chest, so the loop below finds the coin and
			// the lamp there.
			Do("CT_ChangePlayerInToItem", "box", "chest");
			Cmd(If("in", "ForeachObjectInContainerDo", "And", chest, "", ""), "Pass", "CT_WriteText", "", text: "<[loop]>");
			Do("CT_SetItemCarry", self);
			Do("CT_SetAllItemsInRoom", "Bob");
			Cmd(If("bob", "ForeachObjectInCharDo", "And", "Bob", "", ""), "Pass", "CT_WriteText", "", text: "<[loop]>");
			Do("CT_SetAllItemsInCharacter", "Bob");
			// The expected output shows three blank lines between the character loop and "You can
			// see a lamp".
			Do("CT_SetAllItemsInVoid", TestGames.Garden.ToString());
			Do("CT_TeleportToItemInRoom", TestGames.Lamp.ToString());
			Do("CT_SetAllItemsInCurrentRoom", Room.CurrentRoomGuid.ToString());
			// The lamp is then carried by the player and invisible, as the asserts read back.
			Do("CT_SetItemInPlayer", self, "Invisible");
			// Every object in the game is visited: box, chest, coin and lamp.
			Cmd(If("all", "ForeachObjectDo", "And", "", "", ""), "Pass", "CT_WriteText", "", text: "<[loop]>");
			Do("CT_SetShowRoom", "Hall");
			// <None> clears the south exit's destination and leaves it inactive; the east exit
			// then gets the Hall and becomes active.
			Do("CT_SetExitDestination", "Garden", "South", "<None>");
			Do("CT_SetExitDestination", "Garden", "East", TestGames.Hall.ToString());
			// Bob's portrait was set to hall.png, which the main picture is expected to show after
			// this.
			Do("CT_SetPlayerCharacter", "Bob");
			Do("CT_SetCharNameOverride", "Bob", "", "Old Bob");
			Do("CT_SetRoomActionActive", "Hall", "Look-up-Inactive");
			Do("CT_SetPlayerActionActive", "", "Sing-Inactive");
			Do("CT_SetCharActionActive", "Bob", "Talk-Inactive");
			Play(h =>
			{
				Game game = Game(h);
				GameObject lamp = game.GetObjectByNameOld("lamp");
				h.Get<RichTextBox>("rtMain").Clear();
				// The lamp is passed as the action's object so that <Self> commands resolve to it.
				object[] args = { lamp.GetActionByName("Use"), lamp };
				h.Call("RunAction", args);
				h.Pump(50);
				Assert.Equal("+mine|+in|<coin>|+in|<lamp>|+bob|<lamp>|||You can see a lamp|Bob is here.|+all|<box>|+all|<chest>|+all|<coin>|+all|<lamp>|A long hall.|", Out(h));
				GameObject coin = game.GetObjectByNameOld("coin");
				Assert.Equal(new object[] { "full", GameObject.LocationType.InPlayer, false, GameObject.LocationType.InObject, chest, TestGames.Garden },
					new object[] { Var(h, "s").sString, lamp.locationtype, lamp.bVisible, coin.locationtype, coin.locationname, game.ThePlayer.CurrentRoom.UniqueID });
				Func<string, Exit> exit = d => System.Linq.Enumerable.First(System.Linq.Enumerable.Cast<Exit>(game.ThePlayer.CurrentRoom.Exits), e => e.Direction.ToString() == d);
				Exit south = exit("South"), east = exit("East");
				Assert.Equal(new object[] { "", false, TestGames.Hall.ToString(), true }, new object[] { south.DestinationRoom, south.bActive, east.DestinationRoom, east.bActive });
				Assert.Equal(new[] { false, true }, new[] { h.Get<PictureBox>("pbS").Visible, h.Get<PictureBox>("pbE").Visible });
				Assert.Equal("Hall", h.Get<ToolTip>("exitToolTip").GetToolTip(h.Get<PictureBox>("pbE")));
				Assert.Equal("hall.png", ((GamePicture)h.Get<PictureBox>("pbMainPic").Tag).TheName);
				Assert.Contains("Old Bob", h.Get<ListBox>("lbCharacters").Items[0].ToString());
				Assert.Equal(new[] { false, false, false }, new[] { game.RoomList[0].GetActionByName("Look-up").bActive,
					game.ThePlayer.GetActionByName("Sing").bActive, game.GetCharacterByName("Bob").GetActionByName("Talk").bActive });
				Assert.Empty(h.Dialogs);
			});
		}

		[Fact]
		public void InputCommandsAskForANumberUntilOneIsGivenAndChoiceCommandsTakeTheChosenRowOrText()
		{
			foreach (string v in new[] { "a", "b", "c" }) g.Add("Variables", "varname", v, "vartype", "STRING");
			// A text prompt for the number variable score; the first answer "x" is refused.
			Do("CT_GetUserInput", "Text", "score", "How many?");
			// These two read their options from CustomChoices, split on "\n".
			foreach (string[] c in new[] { new[] { "CT_GetUserInput", "Custom", "score", "3\n4" }, new[] { "CT_GetUserChoice", "Custom", "a", "red\nblue" } })
				g.Add("Commands", "ActionID", go, "Branch", "Pass", "Position", ++position, "cmdtype", c[0], "CommandPart2", c[1], "CommandPart3", c[2], "CustomChoices", c[3]);
			Do("CT_GetUserChoice", "Objects", "b", "Which?");
			// The answer "hi" fills c.
			Do("CT_GetUserChoice", "Text", "c");
			// No answer is queued for this dialog, so it is cancelled and the final write never
			// runs.
			Do("CT_GetUserInput", "Text", "score");
			Do("CT_WriteText", "", text: "not reached");
			Play(h =>
			{
				Func<string, int, Func<Form, DialogResult>> answer = (text, row) => f =>
				{
					var d = (AdditionalInputFrm)f;
					if (text == null) d.dgvItems.Rows[row].Selected = true; else d.txtInput.Text = text;
					return DialogResult.OK;
				};
				// Queued in order: "x", OK on the refusal message, "7", row 1 (4) for score, row 1
				// (blue) for a, row 0 (lamp) for b, and "hi" for c.
				foreach (var a in new[] { answer("x", 0), f => DialogResult.OK, answer("7", 0), answer(null, 1), answer(null, 1), answer(null, 0), answer("hi", 0) })
					h.Answer(a);
				Run(h);
				// Score first becomes 7 and is then overwritten by the chosen 4.
				Assert.Equal(new object[] { 4.0, "blue", "lamp", "hi" }, new object[] { Var(h, "score").dNumType, Var(h, "a").sString, Var(h, "b").sString, Var(h, "c").sString });
				// A word is refused until a number is given; the last dialog, cancelled, drops the rest of the list.
				Assert.Equal(new[] { 8, 1 }, new[] { h.Dialogs.Count, h.Dialogs.IndexOf("Sorry, you must enter a valid number.") });
				// No command writes story text, and the final write is dropped.
				Assert.Equal("", Out(h));
			});
		}
}
}
