using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RagsLib;
using Xunit;
using Action = RagsLib.Action;

namespace Rags.Tests
{
	public class ScriptTests
	{
		// The example game with a player action "Go" whose lists the test fills with rows.
		private readonly TestGames g = TestGames.Example();
		private readonly long go;
		private int position;

		public ScriptTests()
		{
			go = g.Add("Actions", "OwnerType", "Player", "OwnerName", "", "name", "Go", "actionparent", "None", "bActive", 1,
				"bConditionFailOnFirst", 1, "InputType", "None");
		}

		private void Cmd(object parent, string branch, string type, string p2, string p3 = "", string p4 = "", string text = "")
		{
			var row = new List<object> { "ActionID", go, "Branch", branch, "Position", ++position, "cmdtype", type,
				"CommandPart2", p2, "CommandPart3", p3, "CommandPart4", p4, "CommandText", text };
			if (parent != null) row.AddRange(new object[] { "ParentID", parent });
			g.Add("Commands", row.ToArray());
		}

		private void Do(string type, string p2, string p3 = "", string p4 = "", string text = "") { Cmd(null, "Pass", type, p2, p3, p4, text); }

		// A condition of checks given as (CondType, CkType, step2, step3, step4) groups; pass writes "+label", fail "-label".
		private long If(string label, params string[] checks)
		{
			long c = g.Add("Conditions", "ActionID", go, "Branch", "Pass", "Position", ++position, "conditionname", label);
			for (int i = 0; i < checks.Length; i += 5)
				g.Add("Checks", "ConditionID", c, "CondType", checks[i], "CkType", checks[i + 1], "ConditionStep2", checks[i + 2],
					"ConditionStep3", checks[i + 3], "ConditionStep4", checks[i + 4]);
			Cmd(c, "Pass", "CT_WriteText", "", text: "+" + label);
			Cmd(c, "Fail", "CT_WriteText", "", text: "-" + label);
			return c;
		}

		private void Play(System.Action<FormHarness> test)
		{
			try
			{
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						h.OpenFromCommandLine(g.FileName);
						test(h);
					}
				});
			}
			finally { g.Dispose(); }
		}

		private static Game Game(FormHarness h) { return h.Get<Game>("game_0"); }

		private static void Run(FormHarness h, string name = "Go")
		{
			h.Get<RichTextBox>("rtMain").Clear();
			object[] args = { Game(h).ThePlayer.GetActionByName(name), null };
			h.Call("method_36", args);
			h.Pump(50);
		}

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
			If("or", "ExpressionIs", "And", "score", "Equals", "4", "PlayerIsInRoom", "Or", TestGames.Hall.ToString(), "", "");
			If("and", "ExpressionIs", "And", "score", "Equals", "5", "PlayerIsInRoom", "And", TestGames.Garden.ToString(), "", "");
			If("subgroup", "ItemInGroup", "And", "torch", "Lights", "");
			If("media", "MediaInGroup", "And", "hall.png", "Lights", "", "MediaInGroup", "Or", "hall.png", "Rooms", "");
			If("text", "ExpressionIs", "And", "name", "Greater Than", "apple", "ExpressionIs", "And", "name", "Contains", "OL");
			If("date", "ExpressionIs", "And", "when", "DayOfWeek Is", "Sunday", "ExpressionIs", "And", "when", "Hour Equals", "10");
			If("prop", "CustomPropOfItemIs", "And", "lamp:fuel", "Greater Than", "empty", "CustomPropOfItemIs", "And", "lamp:fuel", "Equals", "FULL");
			If("varvar", "VariableIs", "And", "score", "Equals", "score");
			If("exit", "PlayerExitIs", "And", "Nowhere", "", "");
			Play(h =>
			{
				Run(h);
				Assert.Equal("+or|-and|+subgroup|+media|+text|+date|+prop|+varvar|+exit|", Out(h));
				// An exit name that is no direction is reported, and the condition keeps its result.
				Assert.Contains("conditon:exit check:PlayerExitIs - Nowhere", Assert.Single(h.Dialogs));
			});
		}
	}
}
