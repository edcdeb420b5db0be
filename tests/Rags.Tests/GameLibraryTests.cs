/*
 * Checks the game library's rules on small game databases that TestGames builds. Most tests start
 * from TestGames.Example, add rows to its tables with Add, and then Load a Game from it. The tests
 * cover loading a game and its parts, refusing files that are not game databases, the cached
 * connection and recursive group queries, lookups by name or ID, text replacement, player
 * movement, pictures and media, and copying saved state onto a live game. Statics such as
 * Game.DBName, Game.bDoneWithWaitDlg, GameObject.TheGame and Character.TheGame are shared by every
 * test, so the assembly turns off parallel runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Drawing;
using System.IO;
using System.Reflection;
using RagsLib;
using RagsLib.Objects;
using Xunit;
using Action = RagsLib.Action;

namespace Rags.Tests
{
	/// <summary>The rules of the game library, on small games made from the shipped schema (TestGames).</summary>
	public class GameLibraryTests
	{
		/// <summary>Also writes the example game to example.rags beside the test assembly.</summary>
		[Fact]
		public void ExampleGameLoadsFromItsDatabaseWithAllItsParts()
		{
			// The example database is written to a fixed file beside the test assembly. The
			// returned TestGames is disposed at once, so the file on disk is the only thing the
			// steps below open.
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example.rag");
			TestGames.Example(path).Dispose();
			// DBName is set and the static connection is opened before the Game constructor runs,
			// the same order the other tests rely on.
			Game.DBName = path;
			Game.GetDBConnection();
			Game game = new Game(path);

			// The failed-load test expects this flag to stay false, so it shows that this load
			// finished.
			Assert.True(Game.bDoneWithWaitDlg);
			Assert.Equal("2.4.16.0", Game.CurrentObjectVersionNumber);
			Assert.Equal(new[] { "The Example", "You wake up in a hall.", "Tester", "1.2", "A test game." },
				new[] { game.Title, game.OpeningMessage, game.AuthorName, game.GameVersion, game.GameInformation });
			Assert.Equal(11f, game.GameFont.Size);
			Assert.True(game.GameFont.Bold);
			Assert.Equal(Game.SortOrder.Desc, game.SortOrderInventory);
			Assert.Equal(Game.SortOrder.None, game.SortOrderCharacters);

			Assert.Equal(new[] { "Hall", "Garden" }, game.RoomList.ConvertAll(r => r.Name));
			Room hall = game.RoomList[0];
			Assert.Equal("Outside", game.RoomList[1].Group);
			// The hall has 12 exit entries even though only one is used; every entry except North
			// must be inactive and have an empty destination.
			Assert.Equal(12, hall.Exits.Count);
			Exit north = hall.Exits.Find(e => e.Direction == Exit.Directions.North);
			Assert.True(north.bActive);
			// Exit destinations are stored as GUID strings, not as Room references.
			Assert.Equal(TestGames.Garden.ToString(), north.DestinationRoom);
			Assert.All(hall.Exits.FindAll(e => e != north), e => Assert.False(e.bActive || e.DestinationRoom != ""));
			Assert.Equal(TestGames.Hall.ToString(), game.RoomList[1].Exits.Find(e => e.Direction == Exit.Directions.South).DestinationRoom);

			Assert.Equal("Ann", game.ThePlayer.Name);
			Assert.Equal(Player.Gender.Female, game.ThePlayer.PlayerGender);
			// Assert.Same requires both rooms to resolve to the same Room instance held in
			// RoomList, not to copies of it.
			Assert.Same(hall, game.ThePlayer.StartingRoom);
			Assert.Same(hall, game.ThePlayer.CurrentRoom);

			// Assert.Single checks that there is exactly one entry and returns it, so the cast and
			// the checks below act on that entry.
			GameObject lamp = (GameObject)Assert.Single(game.ObjectList);
			// When locationtype is InLocation, locationname holds the room's GUID string. The
			// weight 2.5 is compared as a double.
			Assert.Equal(new object[] { "lamp", "Lights", GameObject.LocationType.InLocation, TestGames.Hall.ToString(), true, 2.5 },
				new object[] { lamp.name, lamp.GroupName, lamp.locationtype, lamp.locationname, lamp.bCarryable, lamp.dWeight });
			Assert.Equal("full", Assert.Single(lamp.CustomProperties).Value);
			Character bob = (Character)Assert.Single(game.CharacterList);
			Assert.Equal(TestGames.Garden.ToString(), bob.CurrentRoom);
			Assert.Equal(5.0, Assert.Single(game.VariableList).dNumType);
			// The stored bytes are compared with a fresh TestGames.Png(4, 3), so the test needs
			// Png to give the same bytes every time.
			Assert.Equal(TestGames.Png(4, 3), Assert.Single(game.PictureList).FileData);

			// The action's lists, with the condition's pass list holding a command and a nested condition.
			Action examine = (Action)Assert.Single(lamp.Actions);
			// A condition's PassCommands list holds both Command and Condition entries, so each
			// entry is cast by its position: index 0 is a Command and index 1 is a nested
			// Condition.
			Condition scoreIs5 = Assert.Single(examine.Conditions);
			Assert.Equal(Condition.ConditionType.ExpressionIs, Assert.Single(scoreIs5.Checks).CondType);
			Assert.Equal("The lamp glows.", ((Command)scoreIs5.PassCommands[0]).CommandText);
			Condition inHall = (Condition)scoreIs5.PassCommands[1];
			// The nested check names its room in ConditionStep2 by the hall's UniqueID string.
			Assert.Equal(hall.UniqueID.ToString(), inHall.Checks[0].ConditionStep2);
			Assert.Equal("It lights the hall.", ((Command)Assert.Single(inHall.PassCommands)).CommandText);
			Assert.Equal("The lamp is dark.", ((Command)Assert.Single(scoreIs5.FailCommands)).CommandText);
			// Outside the condition, the action itself has one write-text pass command and no fail
			// commands.
			Assert.Equal(Command.CommandType.CT_WriteText, ((Command)Assert.Single(examine.PassCommands)).cmdtype);
			Assert.Empty(examine.FailCommands);
		}

		[Fact]
		public void FilesThatAreNotGameDatabasesThrow()
		{
			// junk is a real temp file. missing is a name beside it that is never created.
			string junk = Path.GetTempFileName();
			string missing = junk + ".missing";
			try
			{
				byte[] bytes = new byte[4096];
				// The fixed seed 7 gives the same junk bytes on every run.
				new Random(7).NextBytes(bytes);
				File.WriteAllBytes(junk, bytes);
				Game.DBName = junk;
				// Both the static connection and the constructor throw on the junk file, and
				// bDoneWithWaitDlg stays false after the failed load.
				Assert.ThrowsAny<Exception>(() => Game.GetDBConnection());
				Assert.ThrowsAny<Exception>(() => new Game(junk));
				Assert.False(Game.bDoneWithWaitDlg);
				Assert.ThrowsAny<Exception>(() => new Game(missing));
				// A failed open of a missing path leaves no file behind at that name.
				Assert.False(File.Exists(missing));
			}
			finally
			{
				// Only junk needs deleting, because missing is never created.
				File.Delete(junk);
			}
		}

		/// <summary>The program's group queries (IsInGroup/FillGroupMembers) recurse with a reader still open.</summary>
		[Fact]
		public void GroupQueriesRecurseWithReadersOpenOnTheGamesConnection()
		{
			// other is an empty game. It is loaded last to show that the cached connection is
			// replaced when a different game loads.
			using (TestGames games = TestGames.Example())
			using (TestGames other = new TestGames())
			{
				// The group tree becomes Lights → Lamps → Oil lamps and Lights → Candles. The
				// example's lamp already sits directly in Lights.
				games.Add("ItemGroups", "Name", "Lamps", "parent", "Lights");
				games.Add("ItemGroups", "Name", "Oil lamps", "parent", "Lamps");
				games.Add("ItemGroups", "Name", "Candles", "parent", "Lights");
				games.Add("Items", "UniqueIdentifier", Guid.NewGuid().ToString(), "Name", "oil lamp", "GroupName", "Oil lamps");
				games.Add("Items", "UniqueIdentifier", Guid.NewGuid().ToString(), "Name", "candle", "GroupName", "Candles");
				games.Load();
				// GetDBConnection keeps one connection for the loaded game and returns that same
				// object on every call.
				SqlCeConnection connection = Game.GetDBConnection();
				Assert.Same(connection, Game.GetDBConnection());
				// FillGroupMembers takes the list to fill, the group name and a GroupKind.
				// GroupKind is a non-public enum nested in frmMain, so it is reached by reflection
				// and parsed from "Item". The args array is kept so the filled list can be read
				// after the call.
				object[] args = { new List<string>(), "Lights", Enum.Parse(typeof(frmMain).GetNestedType("GroupKind", BindingFlags.NonPublic), "Item") };
				// FillGroupMembers belongs to frmMain, so it runs on the harness UI thread against
				// a freshly built main form.
				FormHarness.Run(() =>
				{
					using (FormHarness h = new FormHarness())
					{
						h.Call("FillGroupMembers", args);
					}
				});
				// Traced through the tree: lamp sits directly in Lights, oil lamp is reached
				// through Lamps → Oil lamps, and candle is reached through Candles. The list must
				// hold them in that order.
				Assert.Equal(new[] { "lamp", "oil lamp", "candle" }, (List<string>)args[0]);

				// Loading the empty game must replace the cached connection.
				other.Load();
				Assert.NotSame(connection, Game.GetDBConnection());
			}
		}

		[Fact]
		public void LookupsFindTheirEntryOrGiveNull()
		{
			using (TestGames games = TestGames.Example())
			{
				// The timer and the status bar item are added only so that their lookups have an
				// entry to find.
				games.Add("Timers", "Name", "clock", "TType", "Countdown", "Length", 3);
				games.Add("StatusBarItems", "Name", "Score", "Text", "[v:score]", "Width", 80, "bVisisble", 1);
				Game game = games.Load();
				// GetRoomByName takes its name by ref, so the names must be locals. "HALL" still
				// finds the room named Hall.
				string hall = "HALL", cellar = "Cellar";
				Assert.Equal(TestGames.Hall, game.GetRoomByName(ref hall).UniqueID);
				Assert.Null(game.GetRoomByName(ref cellar));
				Assert.Equal("Garden", game.GetRoomByID(TestGames.Garden).Name);
				Assert.Null(game.GetRoomByID(Guid.NewGuid()));
				// "bob" finds the character named Bob.
				Assert.Equal("Bob", game.GetCharacterByName("bob").Charname);
				Assert.Null(game.GetCharacterByName("Carl"));
				// GetObjectByName looks an item up by its UniqueID string, which is why the name
				// "lamp" gives null. GetObjectByNameOld matches the name, and "Lamp" finds it.
				GameObject lamp = game.GetObjectByName(TestGames.Lamp.ToString());
				Assert.Equal("lamp", lamp.name);
				Assert.Null(game.GetObjectByName("lamp"));
				Assert.Null(game.GetObjectByName(Guid.NewGuid().ToString()));
				Assert.Same(lamp, game.GetObjectByNameOld("Lamp"));
				Assert.Null(game.GetObjectByNameOld("torch"));
				// The array indices in "score(3)(7)" are ignored by the lookup, which still finds
				// the variable score.
				Assert.Equal("score", game.GetVariableByName("score(3)(7)").varname);
				Assert.Null(game.GetVariableByName("health"));
				Assert.Equal(3, game.GetTimerByName("clock").Length);
				Assert.Null(game.GetTimerByName("alarm"));
				// "score" finds the item named Score, just as "HALL.PNG" finds hall.png below.
				Assert.Equal(80, game.GetStatusBarItemByName("score").Width);
				Assert.Null(game.GetStatusBarItemByName("Health"));
				Assert.Equal("hall.png", game.GetGamePictureByName("HALL.PNG").TheName);
				Assert.Null(game.GetGamePictureByName("cellar.png"));
				Assert.Equal("Examine", lamp.GetActionByName("Examine").name);
				Assert.Null(lamp.GetActionByName("Light"));
			}
		}

		[Fact]
		public void TextReplacementExpandsVariablesThePlayerInputLoopAndRegisteredKeys()
		{
			using (TestGames games = TestGames.Example())
			{
				// i = 1 serves as an index. names is a one-dimensional array [Cy, Di]. The cells
				// of grid's row 1 are added with column 1 before column 0.
				games.Add("Variables", "varname", "i", "vartype", "DOUBLE", "dNumType", 1.0);
				games.Add("Variables", "varname", "when", "vartype", "DATETIME", "dtDateTime", "1/2/2000 10:30:00 AM");
				games.Add("Variables", "varname", "names", "vartype", "STRING_ARRAY");
				games.Add("VariableArray", "varname", "names", "RowIndex", 0, "Value", "Cy");
				games.Add("VariableArray", "varname", "names", "RowIndex", 1, "Value", "Di");
				games.Add("Variables", "varname", "grid", "vartype", "STRING_ARRAY");
				games.Add("VariableArray", "varname", "grid", "RowIndex", 1, "ColIndex", 1, "Value", "y");
				games.Add("VariableArray", "varname", "grid", "RowIndex", 1, "ColIndex", 0, "Value", "x");
				Game game = games.Load();
				// AdditionalData is the text that [input] expands to.
				game.AdditionalData = "blue";

				// The inner tag is expanded first: [v:i] becomes 1, so [v:names(1)] gives Di.
				Assert.Equal("Ann has 5 and meets Di.", game.PerformTextReplacements("[playername] has [v:score] and meets [v:names([v:i])].", null, ""));
				Assert.Equal("1/2/2000 10:30:00 AM", game.PerformTextReplacements("[v:when]", null, ""));
				// grid(1)(0) gives x and grid(1)(1) gives y, even though the cells were added in
				// reverse column order. VarArray[0] is row 0, which has no cells, so its count
				// adds the trailing 0.
				Assert.Equal("x y 0", game.PerformTextReplacements("[v:grid(1)(0)] [v:grid(1)(1)] " + ((ArrayList)game.GetVariableByName("grid").VarArray[0]).Count, null, ""));
				// [loop] gives the name of the room passed as the loop object, here Garden.
				Assert.Equal("blue Garden", game.PerformTextReplacements("[input] [loop]", game.GetRoomByID(TestGames.Garden), ""));
				// A [loop] with no loop object, an unknown variable and an unknown tag are all
				// left exactly as written.
				Assert.Equal("[loop] [v:none] [what]", game.PerformTextReplacements("[loop] [v:none] [what]", null, ""));
				// After this call, whose third argument is "red", [colour] expands to red in a
				// later call that passes an empty third argument.
				game.PerformTextReplacements("[colour]", null, "red");
				Assert.Equal("a red door", game.PerformTextReplacements("a [colour] door", null, ""));
			}
		}

		[Fact]
		public void MovePlayerFollowsOnlyAnActiveExitWithADestination()
		{
			using (TestGames games = TestGames.Example())
			{
				// This East exit points at the garden but is inactive. West has no destination, so
				// both moves below must leave the player in the hall.
				games.Add("Exits", "RoomID", TestGames.Hall.ToString(), "Direction", "East", "bActive", 0, "DestinationRoom", TestGames.Garden.ToString());
				Game game = games.Load();
				Room hall = game.GetRoomByID(TestGames.Hall), garden = game.GetRoomByID(TestGames.Garden);
				game.MovePlayer(Exit.Directions.East);
				game.MovePlayer(Exit.Directions.West);
				Assert.Same(hall, game.ThePlayer.CurrentRoom);
				game.MovePlayer(Exit.Directions.North);
				// North is active with the garden as its destination, and the garden's South exit
				// leads back to the hall.
				Assert.Same(garden, game.ThePlayer.CurrentRoom);
				game.MovePlayer(Exit.Directions.South);
				Assert.Same(hall, game.ThePlayer.CurrentRoom);
			}
		}

		[Fact]
		public void PicturesGiveImagesAndMediaGiveExtractedFilePaths()
		{
			using (TestGames games = TestGames.Example())
			{
				// song.mp3 is media that is not an image. map.png lists its layered images as
				// names separated by CRLF and has enhanced input data tied to it by owner type and
				// name.
				games.Add("Media", "Name", "song.mp3", "GroupName", "Music", "FileData", new byte[] { 1, 2, 3 });
				games.Add("Media", "Name", "map.png", "FileData", TestGames.Png(2, 2), "LayeredImages", "hall.png\r\nlamp.png");
				games.Add("EnhInputData", "OwnerType", "Media", "OwnerName", "map.png", "bUseEnhancedGraphics", 1, "TextColor", Color.Red.ToArgb());
				Game game = games.Load();

				// GetPictureByName returns an object: an Image for picture data, or a path string
				// for other media.
				Image image = Assert.IsAssignableFrom<Image>(game.GetPictureByName("hall.png"));
				Assert.Equal(new Size(4, 3), image.Size);
				// The media bytes are written to a file whose path ends in the media name. The
				// test deletes that file itself.
				string path = Assert.IsType<string>(game.GetPictureByName("song.mp3"));
				Assert.EndsWith("song.mp3", path);
				Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));
				File.Delete(path);
				Assert.Null(game.GetPictureByName("cellar.png"));
				GamePicture map = game.GetGamePictureByName("map.png");
				// The CRLF-separated text is split into a list of names.
				Assert.Equal(new[] { "hall.png", "lamp.png" }, map.LayeredImages);
				Assert.True(map.enhinputdata.bUseEnhancedGraphics);
				// The colours are compared through ToArgb, because Color equality also compares
				// how a colour was named.
				Assert.Equal(Color.Red.ToArgb(), map.enhinputdata.TextColor.ToArgb());
			}
		}

		/// <summary>As the program applies a save to another copy of its game (ApplySaveData).</summary>
		[Fact]
		public void UpdateFromSaveCopiesTheSavedStateOntoTheLiveGame()
		{
			// Two separate games are loaded from one database. saved is changed, and live receives
			// the changes through UpdateFromSave.
			using (TestGames games = TestGames.Example())
			{
				games.Add("Timers", "Name", "clock", "TType", "Countdown", "Length", 3);
				games.Add("StatusBarItems", "Name", "Score", "Text", "[v:score]", "bVisisble", 1);
				Game saved = games.Load();
				Game live = games.Load();
				// Both statics are set to the live game before any UpdateFromSave call runs.
				GameObject.TheGame = live;
				Character.TheGame = live;
				// Each change below alters one kind of saved state: player room, room visit flag,
				// exit, item location, property, action, character room, variable, timer and
				// status bar item.
				saved.MovePlayer(Exit.Directions.North);
				saved.RoomList[0].bEnterFirstTime = false;
				saved.RoomList[0].Exits.Find(e => e.Direction == Exit.Directions.North).bActive = false;
				GameObject savedLamp = (GameObject)saved.ObjectList[0];
				savedLamp.locationtype = GameObject.LocationType.InPlayer;
				savedLamp.CustomProperties[0].Value = "empty";
				((Action)savedLamp.Actions[0]).bActive = false;
				((Character)saved.CharacterList[0]).CurrentRoom = Room.VoidRoomGuid.ToString();
				saved.VariableList[0].dNumType = 9;
				saved.TimerList[0].TurnNumber = 2;
				saved.StatusBarItems[0].bVisisble = false;

				live.ThePlayer.UpdateFromSave(saved.ThePlayer);
				live.RoomList[0].UpdateFromSave(saved.RoomList[0]);
				GameObject lamp = (GameObject)live.ObjectList[0];
				lamp.UpdateFromSave(savedLamp);
				((Character)live.CharacterList[0]).UpdateFromSave((Character)saved.CharacterList[0]);
				live.VariableList[0].UpdateFromSave(saved.VariableList[0]);
				live.TimerList[0].UpdateFromSave(saved.TimerList[0]);
				live.StatusBarItems[0].UpdateFromSave(saved.StatusBarItems[0]);

				// The player's room must resolve to live's own Garden instance, not to the saved
				// game's Garden.
				Assert.Same(live.GetRoomByID(TestGames.Garden), live.ThePlayer.CurrentRoom);
				Assert.False(live.RoomList[0].bEnterFirstTime);
				Assert.False(live.RoomList[0].Exits.Find(e => e.Direction == Exit.Directions.North).bActive);
				Assert.Equal(GameObject.LocationType.InPlayer, lamp.locationtype);
				Assert.Equal("empty", lamp.CustomProperties[0].Value);
				Assert.False(((Action)lamp.Actions[0]).bActive);
				// The action's state is copied, but the live lamp keeps its own Action object.
				Assert.NotSame(savedLamp.Actions[0], lamp.Actions[0]);
				Assert.Equal(Room.VoidRoomGuid.ToString(), ((Character)live.CharacterList[0]).CurrentRoom);
				Assert.Equal(9, live.VariableList[0].dNumType);
				Assert.Equal(2, live.TimerList[0].TurnNumber);
				Assert.False(live.StatusBarItems[0].bVisisble);
			}
		}
	}
}
