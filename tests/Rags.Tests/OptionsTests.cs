/*
 * Tests user options and windows by driving the main form through FormHarness. It calls menu and
 * key handlers by reflection and answers their modal dialogs with answers queued before each call.
 * Settings go to the registry key Key and to RagsConfig.xml under the harness's temporary home.
 * That state carries from one FormHarness to the next within a test, so a later harness in the
 * same test reads what an earlier one wrote. The debug-argument test also starts Rags.exe in its
 * own process and uses xdotool to read where its debug window appears.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Rags.Tests
{
	public class OptionsTests
	{
		/// <summary>
		/// Registry.GetValue is called with "" as its default, so a value that is missing reads as
		/// "".
		/// </summary>
		private const string Key = @"HKEY_CURRENT_USER\Software\Rags";
		/// <summary>
		/// These are the six splitters whose distances must survive a restart.
		/// </summary>
		private static readonly string[] Splitters = { "splitContainer1", "splitContainer2", "splitContainer3", "splitContainer4", "splitContainer5", "scStatusBar" };

		/// <summary>
		/// Handlers are invoked directly with a null sender and empty EventArgs.
		/// </summary>
		private static void Click(FormHarness h, string handler) { h.Call(handler, null, EventArgs.Empty); }

		/// <summary>
		/// Writes text into column 1, the value column, of a row through the grid's editing
		/// control, as typing would. EndEdit commits the text, so the grid's own handling of edits
		/// runs.
		/// </summary>
		private static void Edit(DataGridView grid, int row, string text)
		{
			grid.CurrentCell = grid[1, row];
			grid.BeginEdit(true);
			grid.EditingControl.Text = text;
			grid.EndEdit();
		}

		/// <summary>
		/// Joins the text of a control and all of its descendants with "|", so Contains can find
		/// text anywhere in a dialog.
		/// </summary>
		private static string Texts(Control c)
		{
			return c.Text + "|" + string.Join("|", c.Controls.Cast<Control>().Select(Texts));
		}

		[Fact]
		public void TheChosenFontIsKeptAndUsedOnlyWhileItOverridesTheGameFont()
		{
			using (TestGames game = TestGames.Example())
			{
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						h.OpenFromCommandLine(game.FileName);
						RichTextBox story = h.Get<RichTextBox>("rtMain");
						MenuItem overrideFont = h.Get<MenuItem>("menuItemOverrideFont");
						// The override flag may already be set in the registry from an earlier
						// run, so it is switched on only if it is off.
						if (!overrideFont.Checked) Click(h, "menuItemOverrideFont_Click");
						// The answer puts the chosen font into the form's font dialog before
						// returning OK, so the handler reads that font.
						h.Answer(f => { h.Get<FontDialog>("fontDialog1").Font = new Font("DejaVu Sans Mono", 14f); return DialogResult.OK; });
						Click(h, "menuItemFont_Click");
						Assert.Equal("DejaVu Sans Mono", story.Font.Name);
						Assert.Contains("DejaVu Sans Mono", (string)Registry.GetValue(Key, "GameFont", ""));

						Click(h, "menuItemOverrideFont_Click");
						Assert.False(overrideFont.Checked);
						// The registry stores the flag as the text "false" or "true", not as a
						// number.
						Assert.Equal("false", Registry.GetValue(Key, "OverrideGameFont", ""));
						Font gameFont = h.Get<RagsLib.Game>("loadedGame").GameFont;
						Assert.Equal(gameFont, story.Font);
						// 11 pt is the example game's own font size. It stays in use after the
						// game is reopened.
						Assert.Equal(11f, story.Font.Size);
						h.OpenFromCommandLine(game.FileName);
						Assert.Equal(11f, story.Font.Size);

						Click(h, "menuItemOverrideFont_Click");
						Assert.Equal("true", Registry.GetValue(Key, "OverrideGameFont", ""));
						// Switching the override back on restores the 14 pt font chosen earlier
						// without asking again. Reopening the game keeps it.
						Assert.Equal(14f, story.Font.Size);
						h.OpenFromCommandLine(game.FileName);
						Assert.Equal("DejaVu Sans Mono", story.Font.Name);
						Assert.Equal(14f, story.Font.Size);
					}
					using (FormHarness h = new FormHarness())
					{
						// A new form reads the override flag back from the registry.
						Assert.True(h.Get<MenuItem>("menuItemOverrideFont").Checked);
					}
				});
			}
		}

		[Fact]
		public void TheWindowLayoutIsWrittenOnExitAndReadBackAtStartUnlessReset()
		{
			FormHarness.Run(() =>
			{
				int[] distances;
				using (FormHarness h = new FormHarness())
				{
					// The window is placed and sized first, and Pump lets the layout settle before
					// the splitters move.
					h.Form.Bounds = new Rectangle(40, 30, 900, 700);
					h.Pump(100);
					h.Get<SplitContainer>("splitContainer1").SplitterDistance += 20;
					h.Get<SplitContainer>("splitContainer2").SplitterDistance -= 30;
					h.Pump(100);
					distances = Splitters.Select(s => h.Get<SplitContainer>(s).SplitterDistance).ToArray();
				}
				// Disposing the harness closes the form, and closing writes RagsConfig.xml under
				// the application data folder. The size appears there in Size's text form.
				string config = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rags", "RagsConfig.xml"));
				Assert.Contains("{Width=900, Height=700}", config);
				using (FormHarness h = new FormHarness())
				{
					Assert.Equal(new Rectangle(40, 30, 900, 700), h.Form.Bounds);
					Assert.Equal(distances, Splitters.Select(s => h.Get<SplitContainer>(s).SplitterDistance).ToArray());

					// The reset shows a message box, so an OK is queued first.
					h.Answer(DialogResult.OK);
					Click(h, "menuItemResetPositions_Click");
					Assert.Contains("Window positions have been reset.  You will need to restart Rags for the changes to take effect.", h.Dialogs);
					// Bounds set after the reset must not be kept: the next start has neither this
					// size nor the earlier one.
					h.Form.Bounds = new Rectangle(60, 50, 800, 600);
				}
				using (FormHarness h = new FormHarness())
				{
					Assert.NotEqual(new Size(800, 600), h.Form.Size);
					Assert.NotEqual(new Size(900, 700), h.Form.Size);
				}
			});
		}

		[Fact]
		public void TheDebugWindowShowsTheGameAndWritesEditedValuesBack()
		{
			using (TestGames game = TestGames.Example())
			{
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						h.OpenFromCommandLine(game.FileName);
						// F8 goes through the form's key handler to open the debug window. Its
						// grids are then found by name.
						h.Call("frmMain_KeyDown", null, new KeyEventArgs(Keys.F8));
						Form debug = h.Get<Form>("debugDataForm");
						Assert.True(debug.Visible);
						DataGridView variables = (DataGridView)debug.Controls.Find("dgvVariables", true)[0];
						Assert.Equal("score", variables[0, 0].Value);
						Assert.Equal("5", variables[1, 0].Value);
						// The value column holds text. Committing "7" writes 7.0 into the score
						// variable.
						variables.CurrentCell = variables[1, 0];
						variables.BeginEdit(true);
						variables.EditingControl.Text = "7";
						variables.EndEdit();
						Assert.Equal(7.0, h.Get<RagsLib.Game>("loadedGame").GetVariableByName("score").dNumType);
						// A word for a number is refused and the stored number shown again.
						Edit(variables, 0, "seven");
						Assert.Equal(7.0, h.Get<RagsLib.Game>("loadedGame").GetVariableByName("score").dNumType);
						// After "seven" is refused, the cell shows the stored 7 again.
						Assert.Equal("7", variables[1, 0].Value);

						DataGridView properties = (DataGridView)debug.Controls.Find("dgvCustProp", true)[0];
						// Property rows are named kind:item:property.
						Assert.Equal("ITEM:lamp:fuel", properties[0, 0].Value);
						properties.CurrentCell = properties[1, 0];
						properties.BeginEdit(true);
						properties.EditingControl.Text = "empty";
						properties.EndEdit();
						Assert.Equal("empty", h.Get<RagsLib.Game>("loadedGame").GetObjectByName(TestGames.Lamp.ToString()).CustomProperties[0].Value);
						// A value typed into the blank new row of either grid names nothing and changes nothing.
						Edit(variables, variables.NewRowIndex, "8");
						// Edits in the new-row position of either grid must leave the game
						// unchanged.
						Edit(properties, properties.NewRowIndex, "full");
						Assert.Equal(7.0, h.Get<RagsLib.Game>("loadedGame").GetVariableByName("score").dNumType);

						// Running an action writes it to the execution log.
						ListBox objects = h.Get<ListBox>("lbRoomObjects");
						// A double click at a point inside the first item's rectangle brings up
						// cmDynamic with the lamp's actions.
						Rectangle lamp = objects.GetItemRectangle(0);
						h.Call("lbRoomObjects_MouseDoubleClick", objects, new MouseEventArgs(MouseButtons.Left, 2, lamp.X + 2, lamp.Y + 2, 0));
						ContextMenuStrip menu = h.Get<ContextMenuStrip>("cmDynamic");
						menu.Items.Cast<ToolStripItem>().First(i => i.Text == "Examine").PerformClick();
						// Closing the menu and pumping let the chosen action run before the log is
						// read.
						menu.Close();
						h.Pump(200);
						DataGridView log = (DataGridView)debug.Controls.Find("dgvExecutionList", true)[0];
						Assert.Contains("ACTION: Examine", log.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value));

						h.Call("frmMain_KeyDown", null, new KeyEventArgs(Keys.F9));
						// F9 hides the window and the menu item shows it again. After Close, the
						// debug menu item builds a new window.
						Assert.False(debug.Visible);
						Click(h, "menuItemDebugWindows_Click");
						Assert.True(debug.Visible);
						debug.Close();
						Click(h, "menuItemDebugMain_Click");
						Assert.NotSame(debug, h.Get<Form>("debugDataForm"));
						Assert.True(h.Get<Form>("debugDataForm").Visible);
					}
				});
			}
		}

		[Fact]
		public void TheDebugArgumentOpensTheDebugWindowWhereItWasLastClosed()
		{
			using (TestGames game = TestGames.Example())
			{
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						h.OpenFromCommandLine(game.FileName);
						Click(h, "menuItemDebugMain_Click");
						Form debug = h.Get<Form>("debugDataForm");
						// Closing the window writes its position to the registry, with the top
						// stored as the text "150".
						debug.Bounds = new Rectangle(500, 150, 400, 300);
						h.Pump(100);
						debug.Close();
					}
				});
				Assert.Equal("150", Registry.GetValue(Key, "DebugFrmTop", ""));
				// Flush writes the values out so that the separate Rags process started below can
				// read them.
				using (RegistryKey rags = Registry.CurrentUser.OpenSubKey(@"Software\Rags")) rags.Flush();

				string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Rags.exe");
				// Rags.exe runs under mono with the game file and a DEBUG argument, as a user
				// would start it.
				using (Process rags = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" \"" + game.FileName + "\" DEBUG") { UseShellExecute = false }))
				{
					try
					{
						string geometry = "";
						// Polls xdotool up to 480 times, 250 ms apart, which is about two minutes,
						// until the window named DebugDataFrm reports the saved position.
						for (int i = 0; i < 480 && !geometry.Contains("Position: 500,150"); i++)
						{
							Thread.Sleep(250);
							Process search = Process.Start(new ProcessStartInfo("xdotool", "search --name DebugDataFrm getwindowgeometry %@") { UseShellExecute = false, RedirectStandardOutput = true });
							geometry = search.StandardOutput.ReadToEnd();
							search.WaitForExit();
						}
						Assert.Contains("Position: 500,150", geometry);
					}
					finally
					{
						// The process is killed in finally, so it never outlives the test.
						rags.Kill();
					}
				}
			}
		}

		[Fact]
		public void TheStoryIsSavedAsATranscript()
		{
			using (TestGames game = TestGames.Example())
			{
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						h.OpenFromCommandLine(game.FileName);
						string transcript = Path.Combine(FormHarness.Home, "story.rtf");
						h.Answer(f =>
						{
							// The save dialog is answered by typing the path into its editable
							// combo box and clicking Save.
							f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = transcript;
							f.Controls.OfType<Button>().First(b => b.Text == "Save").PerformClick();
							return f.DialogResult;
						});
						Click(h, "menuItemTranscript_Click");
						RichTextBox saved = new RichTextBox();
						// The file is loaded back as RTF to check its text, and its raw content
						// must start with the RTF header.
						saved.LoadFile(transcript);
						Assert.Contains("You wake up in a hall.", saved.Text);
						Assert.StartsWith(@"{\rtf1", File.ReadAllText(transcript));
					}
				});
			}
		}

		[Fact]
		public void GameInfoAboutAndQuickHelpShowTheirWindows()
		{
			using (TestGames game = TestGames.Example())
			{
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						string shown = "";
						// Three answers are queued, one for each dialog. Each answer collects all
						// the text of its dialog.
						for (int i = 0; i < 3; i++) h.Answer(f => { shown += Texts(f); return DialogResult.OK; });
						h.OpenFromCommandLine(game.FileName);
						Click(h, "menuItemGameInfo_Click");
						Click(h, "menuItemAbout_Click");
						Click(h, "menuItemQuickHelp_Click");
						// None of these forms has message-box text, so Dialogs records each one as
						// type name and title.
						Assert.Equal(new[] { "GameInfoFrm:Game Information", "AboutBox:About", "QuickHelp:Quick help" }, h.Dialogs);
						Assert.Contains("Author: Tester", shown);
						Assert.Contains("Version: 1.2", shown);
						Assert.Contains("A test game.", shown);
						Assert.Contains("F8 / F9", shown);
					}
				});
			}
		}
	}
}
