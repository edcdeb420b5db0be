/*
 * Two start-up tests of the example game. The first runs inside FormHarness: it adds an item and a
 * start action to the game, checks the start dialog about the host's own first argument, then
 * opens the game file and reads the form's title, story, room label, exit arrows and room list.
 * The second runs Rags.exe under mono, finds its window with xdotool and presses Up, expecting the
 * garden's end-game action to raise a Game over window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Rags.Tests
{
	public class StartTests
	{
		[Fact]
		public void TheFormShowsAGameGivenOnTheCommandLine()
		{
			using (TestGames game = TestGames.Example())
			{
				// The example sorts its objects (descending order: by name); the hall greets the start.
				game.Add("Items", "UniqueIdentifier", Guid.NewGuid().ToString(), "Name", "anvil", "preposition", "an",
					"locationtype", "InLocation", "locationname", TestGames.Hall.ToString(), "bVisible", 1);
				long start = game.Add("Actions", "OwnerType", "Room", "OwnerName", TestGames.Hall.ToString(), "name", "<<On Game Start>>",
					"actionparent", "None", "bActive", 1, "InputType", "None");
				game.Add("Commands", "ActionID", start, "Branch", "Pass", "Position", 1, "cmdtype", "CT_WriteText", "CommandText", "The game begins.");
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						// The test host's first argument is no game file: the start says so.
						Assert.Equal("Sorry, unable to locate the game " + Environment.GetCommandLineArgs()[1] + ".  Please ensure the file exists and try again.", Assert.Single(h.StartDialogs));
						// Loading only happens here, so every check below looks at the form after
						// this game is opened.
						h.OpenFromCommandLine(game.FileName);
						Assert.Contains(Path.GetFileName(game.FileName), h.Form.Text);
						Assert.Contains("The Example", h.Story);
						Assert.Contains("You wake up in a hall.", h.Story);
						Assert.Contains("A long hall.", h.Story);
						Assert.Equal("Hall", h.Get<Label>("lblCurrentRoom").Text);
						Assert.True(h.Get<PictureBox>("pbN").Visible);
						Assert.False(h.Get<PictureBox>("pbS").Visible);
						Assert.Contains("The game begins.", h.Story);
						// The item added above shows up next to the example's lamp, in the order
						// the list shows them.
						Assert.Equal(new[] { "anvil", "lamp" }, h.Get<ListBox>("lbRoomObjects").Items.Cast<object>().Select(o => o.ToString()));
						// No further dialogs may appear once the game is loaded.
						Assert.Empty(h.Dialogs);
					}
				});
			}
		}

		// The first window whose name matches, found within the given seconds, or "".
		private static string Window(string name, int seconds)
		{
			string found = "";
			// Each try sleeps 250 ms before searching, so seconds * 4 tries give roughly that many
			// seconds: 120 gives at most 480 searches. The loop ends at the first non-empty
			// result.
			for (int i = 0; i < seconds * 4 && found == ""; i++)
			{
				System.Threading.Thread.Sleep(250);
				using (Process search = FormHarness.Xdotool("search --name \"" + name + "\""))
				{
					// xdotool prints one window id per line, and only the first is kept; empty
					// output leaves "" so polling goes on.
					found = search.StandardOutput.ReadToEnd().Trim().Split('\n')[0];
					search.WaitForExit();
				}
			}
			return found;
		}

		[Fact]
		public void TheStartCommandOpensTheMainWindowWithTheGameAndTheArrowKeysMoveAtOnce()
		{
			using (TestGames game = TestGames.Example())
			{
				// Entering the garden ends the game: its window shows that the player moved.
				long enter = game.Add("Actions", "OwnerType", "Room", "OwnerName", TestGames.Garden.ToString(), "name", "<<On Player Enter>>",
					"actionparent", "None", "bActive", 1, "InputType", "None");
				game.Add("Commands", "ActionID", enter, "Branch", "Pass", "Position", 1, "cmdtype", "CT_EndGame", "CommandText", "");
				string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Rags.exe");
				using (Process rags = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" \"" + game.FileName + "\"") { UseShellExecute = false }))
				{
					try
					{
						// The window is found by the game file's name, which the first test shows
						// in the form's title.
						string found = Window(Path.GetFileName(game.FileName), 120);
						Assert.NotEqual("", found);
						// Up, with nothing clicked first: the hall's north exit leads to the garden.
						System.Threading.Thread.Sleep(1000);
						FormHarness.Xdotool("mousemove --window " + found + " 200 100 key Up").WaitForExit();
						// Only the end-game command added above gives a reason for this window, so
						// finding it shows the player went north.
						Assert.NotEqual("", Window("Game over", 20));
					}
					finally
					{
						// Killing in finally stops Rags.exe even when an assertion throws.
						rags.Kill();
					}
				}
			}
		}
	}
}
