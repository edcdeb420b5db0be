using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using RagsLib;
using RagsLib.Objects;
using Xunit;

namespace Rags.Tests
{
	/// <summary>Opening games, saves, quick saves, restart and exit, run from the File menu.</summary>
	public class GameFileTests
	{
		private const string SaveCurrent = "Would you like to save your current game?";
		/// <summary>
		/// Quick saves are expected under the harness's home; a second quick save leaves the first
		/// beside it as ".bak".
		/// </summary>
		private static readonly string QuickSave = Path.Combine(FormHarness.Home, ".config", "Rags", "QuickSave.rsv");

		private static Game Game(FormHarness h) { return h.Get<Game>("loadedGame"); }

		private static void Click(FormHarness h, string menuItem) { h.Get<MenuItem>(menuItem).PerformClick(); }

		/// <summary>Plays on: north to the garden, the lamp taken, the score 7.</summary>
		private static void Change(FormHarness h)
		{
			h.Call("pbN_Click", null, null);
			Game(h).GetObjectByName(TestGames.Lamp.ToString()).locationtype = GameObject.LocationType.InPlayer;
			Game(h).GetVariableByName("score").dNumType = 7;
		}

		private static void AssertState(FormHarness h, string room, GameObject.LocationType lamp, double score)
		{
			Assert.Equal(room, Game(h).ThePlayer.CurrentRoom.Name);
			// The label shows GetName(), which is checked apart from Name.
			Assert.Equal(Game(h).ThePlayer.CurrentRoom.GetName(), h.Get<Label>("lblCurrentRoom").Text);
			Assert.Equal(lamp, Game(h).GetObjectByName(TestGames.Lamp.ToString()).locationtype);
			Assert.Equal(score, Game(h).GetVariableByName("score").dNumType);
		}

		/// <summary>The other game format, made as the program makes it: the loaded Game serialized and encrypted with the form's key.</summary>
		private static void WriteEncrypted(FormHarness h, string path)
		{
			// EncDec.Encrypt works from file to file, so the plain form goes through a temporary
			// file that is deleted afterwards.
			string plain = Path.GetTempFileName();
			using (FileStream stream = File.Create(plain)) new BinaryFormatter().Serialize(stream, Game(h));
			EncDec.Encrypt(plain, path, h.Get<string>("strEncryptionKey"));
			File.Delete(plain);
		}

		[Fact]
		public void FileOpenReadsTheGameDatabaseAndTheEncryptedGame()
		{
			using (TestGames game = TestGames.Example())
			{
				string encrypted = Path.Combine(FormHarness.Home, "encrypted.rag");
				string junk = Path.Combine(FormHarness.Home, "junk.rag");
				File.WriteAllText(junk, "not a game");
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						h.Set("loadedGame", null); // as at the program's start, whatever an earlier test left
						h.AnswerFile(game.FileName);
						Click(h, "menuItemOpen");
						Assert.Contains(Path.GetFileName(game.FileName), h.Form.Text);
						Assert.Contains("You wake up in a hall.", h.Story);
						// Written before Change, so this game opens in its starting state.
						WriteEncrypted(h, encrypted);
						Change(h);
						// Answers are queued before the click that raises the dialogs. This No
						// declines saving the changed game.
						h.Answer(DialogResult.No);
						h.AnswerFile(encrypted);
						Click(h, "menuItemOpen");
						Assert.Contains(SaveCurrent, h.Dialogs);
						Assert.Contains("encrypted.rag", h.Form.Text);
						AssertState(h, "Hall", GameObject.LocationType.InLocation, 5);
						// Its save, loaded while the database game is open, opens it again: Restart starts it.
						string save = Path.Combine(FormHarness.Home, "encrypted.rsv");
						Change(h);
						h.AnswerFile(save);
						Click(h, "menuItemSave");
						// The database game is opened again so that the save's own game,
						// encrypted.rag, is not the one loaded.
						h.OpenFromCommandLine(game.FileName);
						h.Answer(DialogResult.No);
						h.AnswerFile(save);
						// This second No declines applying the save to the open game, so the
						// save's own game file is opened with it.
						h.Answer(DialogResult.No);
						Click(h, "menuItemLoadSaved");
						AssertState(h, "Garden", GameObject.LocationType.InPlayer, 7);
						Click(h, "menuItemRestart");
						AssertState(h, "Hall", GameObject.LocationType.InLocation, 5);
						Assert.Equal(encrypted, h.Get<string>("strGameFilePath"));

						h.Answer(DialogResult.No);
						h.AnswerFile(junk);
						Click(h, "menuItemOpen");
						Assert.Equal("Sorry, this RAGS game file is unreadable.", h.Dialogs[h.Dialogs.Count - 1]);
					}
				});
			}
		}

		[Fact]
		public void ASavedGameLoadsBackRoomInventoryAndVariables()
		{
			using (TestGames game = TestGames.Example())
			{
				string save = Path.Combine(FormHarness.Home, "round.rsv");
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						h.OpenFromCommandLine(game.FileName);
						SaveFileDialog saveDialog = h.Get<SaveFileDialog>("saveGameDialog");
						// The dialog's own question about replacing the file is left out.
						saveDialog.OverwritePrompt = false;
						// The second save leaves the first as ".bak".
						for (int i = 0; i < 2; i++)
						{
							h.AnswerFile(save);
							Click(h, "menuItemSave");
						}
						Assert.True(File.Exists(save + ".bak"));
						Change(h);
						h.Answer(DialogResult.No);
						h.AnswerFile(save);
						Click(h, "menuItemLoadSaved");
						Assert.Contains(SaveCurrent, h.Dialogs);
						AssertState(h, "Hall", GameObject.LocationType.InLocation, 5);
						// After the load the lamp is back in the room list.
						Assert.Equal("lamp", h.Get<ListBox>("lbRoomObjects").Items[0].ToString());

						// Unchanged since it was loaded: no question before the next load.
						h.Dialogs.Clear();
						h.AnswerFile(save);
						Click(h, "menuItemLoadSaved");
						Assert.DoesNotContain(SaveCurrent, h.Dialogs);
					}
				});
			}
		}

		[Fact]
		public void QuickSaveAndQuickLoadUseTheApplicationDataFolder()
		{
			using (TestGames game = TestGames.Example())
			{
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						h.OpenFromCommandLine(game.FileName);
						Click(h, "menuItemQuickSave");
						Click(h, "menuItemQuickSave");
						Assert.True(File.Exists(QuickSave + ".bak"));
						Change(h);
						Click(h, "menuItemQuickLoad");
						AssertState(h, "Hall", GameObject.LocationType.InLocation, 5);
						Assert.Contains("Quickloaded...", h.Story);
					}
				});
			}
		}

		[Fact]
		public void RestartGoesBackToTheStartOfTheGameLoadedLast()
		{
			using (TestGames first = TestGames.Example())
			using (TestGames game = TestGames.Example())
			{
				// Add gives the new row's id, which ties the command below to this player action.
				long action = game.Add("Actions", "OwnerType", "Player", "OwnerName", "", "name", "Start over", "actionparent", "None", "bActive", 1, "InputType", "None");
				game.Add("Commands", "ActionID", action, "Branch", "Pass", "Position", 1, "cmdtype", "CT_RestartGame");
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						// As the program starts, with no game: Restart does nothing. Each File entry has a letter of its own.
						h.Set("loadedGame", null);
						Click(h, "menuItemRestart");
						Assert.Null(Game(h));
						Assert.False(h.Form.IsDisposed);
						List<char> letters = new List<char>();
						// Access keys are compared in lower case, so "&S" and "&s" count as the
						// same letter.
						foreach (MenuItem entry in h.Get<MenuItem>("menuItemFile").MenuItems)
							if (entry.Text.Contains("&")) letters.Add(char.ToLower(entry.Text[entry.Text.IndexOf('&') + 1]));
						Assert.Equal(letters.Count, new HashSet<char>(letters).Count);

						h.OpenFromCommandLine(first.FileName);
						Change(h);
						// This quick save holds the first game in the Garden with score 7.
						Click(h, "menuItemQuickSave");
						h.OpenFromCommandLine(game.FileName);
						Change(h);
						Click(h, "menuItemRestart");
						AssertState(h, "Hall", GameObject.LocationType.InLocation, 5);
						Assert.Equal(game.FileName, h.Get<string>("strGameFilePath"));

						Change(h);
						// The player's right-click menu offers "Start over" as its first item; its
						// CT_RestartGame command must act as the menu's Restart.
						h.Call("picPlayer_MouseDown", null, new MouseEventArgs(MouseButtons.Right, 1, 1, 1, 0));
						h.Get<ContextMenuStrip>("cmDynamic").Items[0].PerformClick();
						AssertState(h, "Hall", GameObject.LocationType.InLocation, 5);

						// A quick save of the first game, loaded into its own game file: Restart starts that game.
						h.Answer(DialogResult.No);
						Click(h, "menuItemQuickLoad");
						AssertState(h, "Garden", GameObject.LocationType.InPlayer, 7);
						Click(h, "menuItemRestart");
						AssertState(h, "Hall", GameObject.LocationType.InLocation, 5);
						Assert.Equal(first.FileName, h.Get<string>("strGameFilePath"));
					}
				});
			}
		}

		[Fact]
		public void ASaveOfAnotherGameIsAppliedToItOrLoadsItsOwnMovedGame()
		{
			using (TestGames first = TestGames.Example())
			using (TestGames other = TestGames.Example())
			{
				string save = Path.Combine(FormHarness.Home, "other.rsv");
				string moved = Path.Combine(FormHarness.Home, "moved.rag");
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						h.OpenFromCommandLine(first.FileName);
						Change(h);
						h.AnswerFile(save);
						Click(h, "menuItemSave");
						h.OpenFromCommandLine(other.FileName);
						h.Answer(DialogResult.No);
						h.AnswerFile(save);
						// Yes applies the save to the game already open, not to the game the save
						// names.
						h.Answer(DialogResult.Yes);
						Click(h, "menuItemLoadSaved");
						Assert.Contains("This save is associated with the game file " + first.FileName + ".  Would you like to load the save with the currently loaded game?", h.Dialogs);
						AssertState(h, "Garden", GameObject.LocationType.InPlayer, 7);

						// With the save's game moved, the load must ask for the game's new
						// location.
						File.Move(first.FileName, moved);
						h.OpenFromCommandLine(other.FileName);
						h.Answer(DialogResult.No);
						h.AnswerFile(save);
						// No refuses the open game, OK acknowledges the "Can not find" message,
						// and the picked file becomes the new location.
						h.Answer(DialogResult.No);
						h.Answer(DialogResult.OK);
						h.AnswerFile(moved);
						Click(h, "menuItemLoadSaved");
						Assert.Contains("Can not find the RAGS game " + first.FileName + ".  Please update the game file's location.", h.Dialogs);
						Assert.Equal(moved, h.Get<string>("strGameFilePath"));
						// The static GameObject.TheGame must follow the game that was loaded last.
						Assert.Same(Game(h), GameObject.TheGame);
						AssertState(h, "Garden", GameObject.LocationType.InPlayer, 7);
					}
				});
			}
		}

		[Fact]
		public void ASaveThatDoesNotDecryptEndsInAMessage()
		{
			using (TestGames game = TestGames.Example())
			{
				string junk = Path.Combine(FormHarness.Home, "junk.rsv");
				File.WriteAllText(junk, "not a saved game");
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						h.OpenFromCommandLine(game.FileName);
						h.Answer(DialogResult.No);
						h.AnswerFile(junk);
						Click(h, "menuItemLoadSaved");
						Assert.Equal("Sorry, this saved game is unreadable.", h.Dialogs[h.Dialogs.Count - 1]);
						// The failed load must not leave bBreakHere set.
						Assert.False(h.Get<bool>("bBreakHere"));
						// A game file of the other format picked as a save: it decrypts but is no save.
						string rag = Path.Combine(FormHarness.Home, "picked.rag");
						WriteEncrypted(h, rag);
						h.Answer(DialogResult.No);
						h.AnswerFile(rag);
						Click(h, "menuItemLoadSaved");
						Assert.Equal("Sorry, this saved game is unreadable.", h.Dialogs[h.Dialogs.Count - 1]);
						Assert.False(h.Get<bool>("bBreakHere"));

						// A save whose own game file is no game: the load ends at the unreadable game's message.
						string save = Path.Combine(FormHarness.Home, "lost.rsv"), lost = Path.Combine(FormHarness.Home, "lost.rag");
						// A copy is used, so overwriting it below leaves the test game intact.
						File.Copy(game.FileName, lost, true);
						h.OpenFromCommandLine(lost);
						h.AnswerFile(save);
						Click(h, "menuItemSave");
						File.WriteAllText(lost, "no longer a game");
						h.OpenFromCommandLine(game.FileName);
						h.Answer(DialogResult.No);
						h.AnswerFile(save);
						h.Answer(DialogResult.No);
						Click(h, "menuItemLoadSaved");
						Assert.Equal("Sorry, this RAGS game file is unreadable.", h.Dialogs[h.Dialogs.Count - 1]);

						// In a fresh home the folder may not exist yet.
						Directory.CreateDirectory(Path.GetDirectoryName(QuickSave));
						File.Copy(junk, QuickSave, true);
						Click(h, "menuItemQuickLoad");
						Assert.StartsWith("Error trying to quickload:", h.Dialogs[h.Dialogs.Count - 1]);
						// A failed quickload leaves the running game as it was.
						AssertState(h, "Hall", GameObject.LocationType.InLocation, 5);
					}
				});
			}
		}

		[Fact]
		public void ExitAsksToSaveThenStopsLiveTimersAndRemovesExtractedMedia()
		{
			using (TestGames game = TestGames.Example())
			{
				// A live timer runs on its own thread (ragsThreads[0]), and Exit must end that
				// thread.
				game.Add("Timers", "Name", "clock", "TType", "Continuous", "Active", 1, "LiveTimer", 1, "TimerSeconds", 60);
				// Exit must delete a "gamemedia_" file in the temp folder, even one the test made
				// itself.
				string media = Path.Combine(Path.GetTempPath(), "gamemedia_hall.png");
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						h.OpenFromCommandLine(game.FileName);
						Thread clock = h.Get<System.Collections.Generic.List<RagsThread>>("ragsThreads")[0].TheThread;
						Assert.True(clock.IsAlive);
						File.WriteAllBytes(media, TestGames.Png(1, 1));
						// Cancel on the save question keeps the form open.
						h.Answer(DialogResult.Cancel);
						Click(h, "menuItemExit");
						Assert.Equal("Would you like to save your game before exiting?", h.Dialogs[h.Dialogs.Count - 1]);
						Assert.True(h.Form.Visible);
						h.Answer(DialogResult.No);
						Click(h, "menuItemExit");
						// The thread may end only after the click returns, so messages are pumped
						// until it stops or the limit passes.
						h.Pump(500, () => !clock.IsAlive);
						Assert.False(h.Form.Visible);
						Assert.False(clock.IsAlive);
						Assert.False(File.Exists(media));
					}
				});
			}
		}

		[Fact]
		public void AGameThatAsksForGenderAndNameRefusesAnEmptyName()
		{
			using (TestGames game = new TestGames())
			{
				game.Add("GameData", "Title", "Asking");
				game.Add("Rooms", "UniqueID", TestGames.Hall.ToString(), "Name", "Hall");
				game.Add("Player", "Name", "", "StartingRoom", TestGames.Hall.ToString(), "bPromptForGender", 1, "bPromptForName", 1);
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						h.Answer(f => { ((GetGenderFrm)f).rbFemale.Checked = true; return DialogResult.OK; });
						// One OK leaves the name form empty, and the other dismisses the refusal.
						// The name is then asked for again.
						h.Answer(DialogResult.OK);
						h.Answer(DialogResult.OK);
						h.Answer(f => { ((AdditionalInputFrm)f).txtInput.Text = "Zed"; return DialogResult.OK; });
						h.OpenFromCommandLine(game.FileName);
						Assert.Contains("Sorry, you can not enter an empty player name.", h.Dialogs);
						Assert.Equal(Player.Gender.Female, Game(h).ThePlayer.PlayerGender);
						Assert.Equal("Zed", Game(h).ThePlayer.Name);
					}
				});
			}
		}
	}
}
