/*
 * Drives the game window through a form harness to check how room pictures, layered images,
 * videos, portraits, music and choices drawn on the main picture are shown. Each test builds a
 * game database with Game(), adds player actions whose commands are rows in Commands, then opens
 * the game inside Play and triggers the actions as a user would, through the portrait's
 * right-click menu. Results are read from named controls fetched by the harness, from pixel
 * colours of the painted main picture, and from frmMain's private static loadedGame field read by
 * reflection. Extracted media is expected in the temp folder under a gamemedia_ prefix, and one
 * test checks it is removed when the window closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AxWMPLib;
using RagsLib;
using WMPLib;
using Xunit;

namespace Rags.Tests
{
	/// <summary>
	/// Every test opens its own game file and disposes it at the end, so tests share only the
	/// static drawn field and frmMain's static game.
	/// </summary>
	public class PictureTests
	{
		// The example game with a layered hall picture (green layer, red "hat" drawn over it by Paint),
		// a video as the garden's picture, a portrait with a layer, a character portrait and music.
		private static TestGames Game()
		{
			// Starts from the example database, whose first room is the Hall and whose Garden lies
			// north of it.
			TestGames game = TestGames.Example();
			// Gives the Hall a lime layered room picture, makes the Garden's picture a video,
			// gives the player a portrait with a red layer, sets the music and Bob's portrait, and
			// lays hat.png over hall.png itself.
			game.Execute("update Rooms set LayeredRoomPic = 'layer.png' where Name = 'Hall'; update Rooms set RoomPic = 'film.avi' where Name = 'Garden';"
				+ "update Player set PlayerPortrait = 'ann.png', PlayerLayeredImage = 'hat.png'; update GameData set bgMusic = 'tune.mp3';"
				+ "update Characters set CharPortrait = 'bob.png'; update Media set LayeredImages = 'hat.png' where Name = 'hall.png'");
			// Each colour belongs to one image, so the colour of a painted pixel tells which image
			// ended up on top.
			game.Add("Media", "Name", "layer.png", "FileData", TestGames.Png(2, 5, Color.Lime));
			game.Add("Media", "Name", "hat.png", "FileData", TestGames.Png(5, 5, Color.Red));
			// The portrait has no colour argument; the red the tests expect on it comes from the
			// player's layered hat.png.
			game.Add("Media", "Name", "ann.png", "FileData", TestGames.Png(5, 5));
			game.Add("Media", "Name", "bob.png", "FileData", TestGames.Png(5, 5, Color.Yellow));
			// The media bytes are arbitrary. The first test checks that they are written unchanged
			// to the extracted file.
			game.Add("Media", "Name", "tune.mp3", "FileData", new byte[] { 1, 2, 3 });
			game.Add("Media", "Name", "film.avi", "FileData", new byte[] { 4, 5 });
			return game;
		}

		// A player action whose commands are given as (cmdtype, part2, part3, part4) groups.
		private static void AddAction(TestGames game, string name, params string[] commands)
		{
			// The action belongs to the player and has an empty owner name and no input, so it
			// appears in the menu that Run opens from the portrait.
			long action = game.Add("Actions", "OwnerType", "Player", "OwnerName", "", "name", name, "actionparent", "None", "bActive", 1, "InputType", "None");
			// Commands are read in groups of four, so the count must be a multiple of four or the
			// index runs past the end. Position takes the values 0, 4, 8 and so on, which keeps
			// the commands in the order given.
			for (int i = 0; i < commands.Length; i += 4)
				game.Add("Commands", "ActionID", action, "Branch", "Pass", "Position", i, "cmdtype", commands[i], "CommandPart2", commands[i + 1], "CommandPart3", commands[i + 2], "CommandPart4", commands[i + 3]);
		}

		/// <summary>
		/// The game is opened from its file name as if it were passed on the command line. The
		/// harness is disposed at the end of the using block, and the first test's checks for the
		/// media files after Play rely on that.
		/// </summary>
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

		// As the user does: right-click the portrait and pick the action from the menu.
		private static void Run(FormHarness h, string name)
		{
			// A right-button mouse down on the portrait fills cmDynamic with the player's actions.
			// The point (5, 5) only has to fall inside the box.
			h.Call("picPlayer_MouseDown", h.Get<PictureBox>("picPlayer"), new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
			ContextMenuStrip menu = h.Get<ContextMenuStrip>("cmDynamic");
			// The menu is closed first, and the entries are then clicked through PerformClick.
			menu.Close();
			// Every entry whose text matches is clicked, so two actions with the same name would
			// both run.
			foreach (ToolStripItem item in menu.Items)
				if (item.Text == name) item.PerformClick();
			// Lets the message loop run briefly, so that painting and queued work finish before
			// the caller's assertions.
			h.Pump(50);
		}

		private static PictureBox Box(FormHarness h, string name) { return h.Get<PictureBox>(name); }
		private static AxWindowsMediaPlayer Player(FormHarness h, string name) { return h.Get<AxWindowsMediaPlayer>(name); }
		/// <summary>
		/// For example "tune.mp3" gives the file gamemedia_tune.mp3 in the temp folder, which is
		/// the URL the media players are expected to hold.
		/// </summary>
		private static string Media(string name) { return Path.Combine(Path.GetTempPath(), "gamemedia_" + name); }
		/// <summary>
		/// The box's Tag is expected to hold a GamePicture. Any other value makes the cast throw,
		/// and a null Tag throws when TheName is read.
		/// </summary>
		private static string TagName(FormHarness h, string box) { return ((GamePicture)Box(h, box).Tag).TheName; }

		// The colour at the centre of the main picture as it is painted on screen.
		private static int Centre(FormHarness h)
		{
			// DrawToBitmap paints the background image with the Image over it, so the result is
			// what the user sees, layers included. For a 200 by 100 box the pixel read is (100,
			// 50).
			PictureBox box = Box(h, "pbMainPic");
			using (Bitmap bitmap = new Bitmap(box.Width, box.Height))
			{
				box.DrawToBitmap(bitmap, new Rectangle(0, 0, box.Width, box.Height));
				return bitmap.GetPixel(box.Width / 2, box.Height / 2).ToArgb();
			}
		}

		[Fact]
		public void RoomsShowTheirPicturesLayersAndVideosAndTheMusicPlays()
		{
			using (TestGames game = Game())
			{
				Play(game, h =>
				{
					// The game starts in the Hall, so the main picture is hall.png.
					Assert.Equal("hall.png", TagName(h, "pbMainPic"));
					// The room picture sits in BackgroundImage, and the room's layered picture
					// goes into Image, as the lime pixel on the next line shows.
					Assert.NotNull(Box(h, "pbMainPic").BackgroundImage);
					Assert.Equal(Color.Lime.ToArgb(), ((Bitmap)Box(h, "pbMainPic").Image).GetPixel(0, 0).ToArgb());
					// hall.png's own layer, hat.png, is painted over both, so the centre is red.
					Assert.Equal(Color.Red.ToArgb(), Centre(h));
					Assert.Equal("hall.png", TagName(h, "pbRoomThumb"));
					Assert.NotNull(Box(h, "pbRoomThumb").Image);
					Assert.Equal("ann.png", TagName(h, "picPlayer"));
					// The player's layered image is drawn into the portrait, so its corner pixel
					// is hat.png's red and not the portrait's own colour.
					Assert.Equal(Color.Red.ToArgb(), ((Bitmap)Box(h, "picPlayer").Image).GetPixel(0, 0).ToArgb());
					Assert.Equal(Media("tune.mp3"), Player(h, "axBackgroundMusic").URL);
					Assert.Equal(WMPPlayState.wmppsPlaying, Player(h, "axBackgroundMusic").playState);
					// The extracted file holds the same bytes that the Media row stores.
					Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Media("tune.mp3")));

					// The garden's picture is a video: the players take the picture boxes' places.
					h.Call("pbN_Click", null, EventArgs.Empty);
					Assert.False(Box(h, "pbMainPic").Visible);
					Assert.True(Player(h, "axMainPicture").Visible);
					Assert.Equal(Media("film.avi"), Player(h, "axMainPicture").URL);
					Assert.False(Box(h, "pbRoomThumb").Visible);
					Assert.Equal(Media("film.avi"), Player(h, "axRoomThumb").URL);
					// The layered picture is cleared as well, so the hidden box keeps no stale
					// layer.
					Assert.Null(Box(h, "pbMainPic").Image);

					// Going back south to the Hall swaps the players out again, and the layered
					// hat is painted at the centre once more.
					h.Call("pbS_Click", null, EventArgs.Empty);
					Assert.True(Box(h, "pbMainPic").Visible);
					Assert.False(Player(h, "axMainPicture").Visible);
					Assert.True(Box(h, "pbRoomThumb").Visible);
					Assert.False(Player(h, "axRoomThumb").Visible);
					Assert.Equal(Color.Red.ToArgb(), Centre(h));
				});
				// Closing the window removes the extracted media files.
				Assert.False(File.Exists(Media("tune.mp3")));
				Assert.False(File.Exists(Media("film.avi")));
			}
		}

		[Fact]
		public void PictureCommandsShowPicturesVideosAndPortraits()
		{
			using (TestGames game = Game())
			{
				// Each action holds a single command, so Run can trigger one change at a time and
				// the test can check the displays in between.
				AddAction(game, "video", "CT_PictureDisplay", "film.avi", "", "");
				AddAction(game, "picture", "CT_PictureDisplay", "bob.png", "", "");
				// CT_ShowPicOnly takes the current room's marker GUID and shows that room's
				// picture.
				AddAction(game, "room", "CT_ShowPicOnly", Room.CurrentRoomGuid.ToString(), "", "");
				AddAction(game, "only", "CT_ShowOnlyMainPicture", "bob.png", "", "");
				AddAction(game, "bob", "CT_SetPlayerCharacter", "Bob", "", "");
				// Sets the portrait to the video first and then to bob.png, which leaves the
				// portrait showing a picture when the action ends.
				AddAction(game, "me", "CT_SetPlayerPic", "film.avi", "", "", "CT_SetPlayerPic", "bob.png", "", "");
				// Sets a layered portrait image and then removes it with <None>.
				AddAction(game, "hat", "CT_SetLayeredPlayerPic", "bob.png", "", "", "CT_SetLayeredPlayerPic", "<None>", "", "");
				Play(game, h =>
				{
					// The video replaces the main picture, so the box is hidden and the player
					// holds the extracted film.
					Run(h, "video");
					Assert.False(Box(h, "pbMainPic").Visible);
					Assert.Equal(Media("film.avi"), Player(h, "axMainPicture").URL);
					Run(h, "picture");
					Assert.True(Box(h, "pbMainPic").Visible);
					Assert.False(Player(h, "axMainPicture").Visible);
					Assert.Equal("bob.png", TagName(h, "pbMainPic"));
					// bob.png has no layered images of its own, so no Image is drawn over it.
					Assert.Null(Box(h, "pbMainPic").Image);
					Run(h, "room");
					Assert.Equal("hall.png", TagName(h, "pbMainPic"));
					// The Hall's picture comes back with its red hat layer at the centre.
					Assert.Equal(Color.Red.ToArgb(), Centre(h));
					Run(h, "only");
					// Here bob.png appears in the box's Image, so its yellow is read from the
					// corner pixel.
					Assert.Equal(Color.Yellow.ToArgb(), ((Bitmap)Box(h, "pbMainPic").Image).GetPixel(0, 0).ToArgb());
					Run(h, "bob");
					Assert.Equal("bob.png", TagName(h, "pbMainPic"));
					// Once Bob is the player character, his portrait bob.png becomes the main
					// picture.
					Assert.Equal(Color.Yellow.ToArgb(), Centre(h));
					// The portrait becomes a video and then a picture again: its player and box swap.
					Run(h, "me");
					// The box is back because the last command set a picture. The hidden player
					// still holds the video's URL.
					Assert.True(Box(h, "picPlayer").Visible);
					Assert.False(Player(h, "axPlayerPortrait").Visible);
					Assert.Equal(Media("film.avi"), Player(h, "axPlayerPortrait").URL);
					Assert.Equal("bob.png", TagName(h, "picPlayer"));
					// The command also changes the player's PlayerPortrait in the loaded game, not
					// only the display.
					Assert.Equal("bob.png", loadedGame().ThePlayer.PlayerPortrait);
					Run(h, "hat");
					// After <None>, the portrait has no layer drawn and the stored layered image
					// is the empty string.
					Assert.Null(Box(h, "picPlayer").Image);
					Assert.Equal("", loadedGame().ThePlayer.PlayerLayeredImage);
				});
			}
		}

		[Fact]
		public void LayeredPicturesAreDrawnInOrderOverThePicture()
		{
			using (TestGames game = Game())
			{
				// Add appends bob.png to hall.png's layer list, Remove takes one bob.png out, Swap
				// replaces hat.png with bob.png, and Clear empties the list.
				AddAction(game, "add", "CT_AddLayeredPicToPic", "hall.png", "bob.png", "");
				AddAction(game, "remove", "CT_RemoveLayeredPicToPic", "hall.png", "bob.png", "");
				AddAction(game, "swap", "CT_ReplaceLayeredPicToPic", "hall.png", "hat.png", "bob.png");
				AddAction(game, "clear", "CT_ClearLayeredPictures", "hall.png", "", "");
				Play(game, h =>
				{
					// The same GamePicture object is kept, so the asserts below see each command's
					// change to its LayeredImages list.
					GamePicture hall = loadedGame().GetGamePictureByName("hall.png");
					Run(h, "add");
					Assert.Equal(new[] { "hat.png", "bob.png" }, hall.LayeredImages);
					// Layers are painted in list order, so the last one, bob.png's yellow, ends up
					// at the centre.
					Assert.Equal(Color.Yellow.ToArgb(), Centre(h));
					Run(h, "remove");
					Assert.Equal(new[] { "hat.png" }, hall.LayeredImages);
					Assert.Equal(Color.Red.ToArgb(), Centre(h));
					Run(h, "add");
					Run(h, "add");
					// With hat, bob, bob in the list, one remove takes out only one bob.png and
					// leaves hat, bob.
					Run(h, "remove");
					Assert.Equal(new[] { "hat.png", "bob.png" }, hall.LayeredImages);
					Run(h, "swap");
					// hat.png is replaced with bob.png in its own slot, so the order is kept.
					Assert.Equal(new[] { "bob.png", "bob.png" }, hall.LayeredImages);
					Assert.Equal(Color.Yellow.ToArgb(), Centre(h));
					Run(h, "swap");
					// No hat.png is left, so a second swap changes nothing.
					Assert.Equal(new[] { "bob.png", "bob.png" }, hall.LayeredImages);
					Run(h, "clear");
					Assert.Empty(hall.LayeredImages);
					// Without hall.png's layers, the room's own layered picture, layer.png in
					// lime, is what covers the centre.
					Assert.Equal(Color.Lime.ToArgb(), Centre(h));
				});
			}
		}

		[Fact]
		public void CompassAndUpDownImagesChangeAndGoBackToTheDefault()
		{
			using (TestGames game = Game())
			{
				AddAction(game, "set", "CT_SetCompassImage", "bob.png", "", "", "CT_SetUpDownImage", "hat.png", "", "");
				AddAction(game, "video", "CT_SetCompassImage", "film.avi", "", "", "CT_SetUpDownImage", "nothing.png", "", "");
				AddAction(game, "default", "CT_SetCompassImage", "<Default>", "", "", "CT_SetUpDownImage", "<Default>", "", "");
				Play(game, h =>
				{
					// The compass buttons are drawn on panel1's background, and the up and down
					// buttons on panel2's.
					Panel compass = h.Get<Panel>("panel1"), upDown = h.Get<Panel>("panel2");
					// Kept so the restored default can be compared with it later by size.
					Image defaultCompass = compass.BackgroundImage;
					Run(h, "set");
					// The panels get the very Image objects that the game holds for those names,
					// not copies.
					Assert.Same(loadedGame().GetPictureByName("bob.png"), compass.BackgroundImage);
					Assert.Same(loadedGame().GetPictureByName("hat.png"), upDown.BackgroundImage);
					Run(h, "video");
					// A video and a name with no media row are both ignored, and the previous
					// images stay.
					Assert.Same(loadedGame().GetPictureByName("bob.png"), compass.BackgroundImage);
					Assert.Same(loadedGame().GetPictureByName("hat.png"), upDown.BackgroundImage);
					Run(h, "default");
					Assert.NotSame(loadedGame().GetPictureByName("bob.png"), compass.BackgroundImage);
					// <Default> puts back an image of the original size rather than the game's
					// picture.
					Assert.Equal(defaultCompass.Size, compass.BackgroundImage.Size);
					Assert.NotSame(loadedGame().GetPictureByName("hat.png"), upDown.BackgroundImage);
				});
			}
		}

		[Fact]
		public void MusicAndSoundCommandsPlayStopAndLoop()
		{
			using (TestGames game = Game())
			{
				// A video file can be played as background music.
				AddAction(game, "music", "CT_PlayBackgroundMusic", "film.avi", "", "");
				AddAction(game, "picture", "CT_PlayBackgroundMusic", "bob.png", "", "", "CT_PlaySoundEffect", "bob.png", "", "");
				AddAction(game, "stop", "CT_StopBackgroundMusic", "", "", "");
				AddAction(game, "sound", "CT_PlaySoundEffect", "tune.mp3", "", "");
				Play(game, h =>
				{
					AxWindowsMediaPlayer music = Player(h, "axBackgroundMusic");
					Run(h, "music");
					Assert.Equal(Media("film.avi"), music.URL);
					// The asserted volume of 50 is what playing music leaves on the player.
					Assert.Equal(50, music.settings.volume);
					// A track that ends starts again.
					music.EndOfMedia();
					Assert.Equal(WMPPlayState.wmppsPlaying, music.playState);
					// A picture is no music or sound.
					Run(h, "picture");
					// A picture name given to either music command is ignored, so the music keeps
					// its old URL and the effect player stays empty.
					Assert.Equal(Media("film.avi"), music.URL);
					Assert.Equal("", Player(h, "axSoundEffect").URL);
					Run(h, "stop");
					Assert.Equal(WMPPlayState.wmppsStopped, music.playState);
					Run(h, "sound");
					Assert.Equal(Media("tune.mp3"), Player(h, "axSoundEffect").URL);
					Assert.Equal(WMPPlayState.wmppsPlaying, Player(h, "axSoundEffect").playState);
					// Playing a sound effect does not restart the stopped music.
					Assert.Equal(WMPPlayState.wmppsStopped, music.playState);
				});
			}
		}

		[Fact]
		public void HiddenPanesKeepPicturesOutOfTheirBoxes()
		{
			using (TestGames game = Game())
			{
				// Hides the main picture and portrait panes and turns on inline images.
				game.Execute("update GameData set bHideMainPicDisplay = 1, bHidePortrait = 1, bUseInlineImages = 1");
				AddAction(game, "picture", "CT_PictureDisplay", "bob.png", "", "", "CT_ShowOnlyMainPicture", "bob.png", "", "");
				Play(game, h =>
				{
					// The main picture's pane and the portrait's pane are collapsed.
					Assert.True(h.Get<SplitContainer>("splitContainer2").Panel2Collapsed);
					Assert.True(h.Get<SplitContainer>("splitContainer3").Panel1Collapsed);
					// The room thumbnail still shows; the main picture goes inline into the story
					// (which Mono's clipboard and RichTextBox cannot carry, so only the text is checked).
					Assert.Equal("hall.png", TagName(h, "pbRoomThumb"));
					Assert.Null(Box(h, "pbMainPic").BackgroundImage);
					Run(h, "picture");
					// With the main picture hidden, picture commands put nothing into the main
					// box.
					Assert.Null(Box(h, "pbMainPic").BackgroundImage);
					Assert.Null(Box(h, "pbMainPic").Image);
					// The action's echo line, owner and name joined by " - ", reaches the story.
					Assert.Contains("Player - picture", h.Story);
					// The story box stays read-only even after images have been inserted inline.
					Assert.True(h.Get<RichTextBox>("rtMain").ReadOnly);
				});
			}
		}

		[Fact]
		public void RoomPictureAndPortraitCommandsChangeWhatIsShownNowAndAfterAMove()
		{
			using (TestGames game = Game())
			{
				// Changes Bob's portrait to hat.png and then makes Bob the player character, so
				// the main picture then shows hat.png.
				AddAction(game, "bob", "CT_SetCharPortrait", "Bob", "hat.png", "", "CT_SetPlayerCharacter", "Bob", "", "");
				// The first command targets the current room through its marker GUID, and the
				// second targets the Garden by name.
				AddAction(game, "room", "CT_SetRoomPic", Room.CurrentRoomGuid.ToString(), "bob.png", "", "CT_SetRoomPic", "Garden", "hall.png", "");
				// Names the Hall by its GUID and not by the current-room marker, and it still
				// reaches the room being shown.
				AddAction(game, "layer", "CT_SetLayeredRoomPic", TestGames.Hall.ToString(), "hat.png", "");
				AddAction(game, "none", "CT_SetLayeredRoomPic", Room.CurrentRoomGuid.ToString(), "<None>", "");
				Play(game, h =>
				{
					Run(h, "bob");
					Assert.Equal("hat.png", loadedGame().GetCharacterByName("Bob").CharPortrait);
					// Red because the main picture is now Bob's changed portrait.
					Assert.Equal(Color.Red.ToArgb(), Centre(h));
					// The current room's picture shows at once (the thumbnail's at the next refresh), another room's there.
					Run(h, "room");
					Assert.Equal("bob.png", TagName(h, "pbMainPic"));
					Assert.Same(loadedGame().GetPictureByName("bob.png"), Box(h, "pbMainPic").BackgroundImage);
					// The room's layered picture, layer.png, stays over the new room picture.
					Assert.Same(loadedGame().GetPictureByName("layer.png"), Box(h, "pbMainPic").Image);
					// The thumbnail still holds the old picture; the story comment above says it
					// changes at the next refresh.
					Assert.Equal("hall.png", TagName(h, "pbRoomThumb"));
					h.Call("pbN_Click", null, EventArgs.Empty);
					Assert.True(Box(h, "pbMainPic").Visible);
					// The Garden now shows hall.png, so its video is gone and the box is visible.
					Assert.Equal("hall.png", TagName(h, "pbMainPic"));
					h.Call("pbS_Click", null, EventArgs.Empty);
					Assert.Equal("bob.png", TagName(h, "pbMainPic"));
					// Re-entering the Hall refreshes the thumbnail as well.
					Assert.Equal("bob.png", TagName(h, "pbRoomThumb"));
					Run(h, "layer");
					Assert.Same(loadedGame().GetPictureByName("hat.png"), Box(h, "pbMainPic").Image);
					// Both boxes hold the same hat.png instance as their layer.
					Assert.Same(loadedGame().GetPictureByName("hat.png"), Box(h, "pbRoomThumb").Image);
					Assert.Equal(Color.Red.ToArgb(), Centre(h));
					Run(h, "none");
					Assert.Null(Box(h, "pbMainPic").Image);
					Assert.Null(Box(h, "pbRoomThumb").Image);
					// With no layer, bob.png's yellow shows at the centre.
					Assert.Equal(Color.Yellow.ToArgb(), Centre(h));
				});
			}
		}

		/// <summary>
		/// Written by Choose's timer and read by the test after Choose returns. Being static, it
		/// keeps the last value across tests.
		/// </summary>
		private static int drawn;

		// Runs the action; while it waits, clicks down the main picture until choice is taken. Returns the entries
		// and picture shown; drawn is the colour behind the bottom entry.
		private static string Choose(FormHarness h, string action, string choice)
		{
			// Run blocks while the command waits for a click on the main picture, so the timer's
			// Tick is what reads the picture and clicks it during that wait.
			PictureBox main = Box(h, "pbMainPic");
			string seen = null;
			System.Windows.Forms.Timer clicker = new System.Windows.Forms.Timer { Interval = 200 };
			clicker.Tick += delegate
			{
				// Only once the command waits for the click (the controls below are disabled then).
				if (h.Get<SplitContainer>("scStatusBar").Enabled) return;
				clicker.Stop();
				// Records the drawn entries and the picture name, for example "Which
				// colour?,red,green|bob.png". An empty tag name shows that no picture was set.
				seen = string.Join(",", ((GamePicture)main.Tag).Choices) + "|" + TagName(h, "pbMainPic");
				using (Bitmap bitmap = new Bitmap(main.Width, main.Height))
				{
					main.DrawToBitmap(bitmap, new Rectangle(0, 0, main.Width, main.Height));
					// Samples 14 pixels in from the right and 9 up from the bottom, inside the
					// last entry's box, to read its background colour.
					drawn = bitmap.GetPixel(main.Width - 14, main.Height - 9).ToArgb();
				}
				// Walks down the picture two pixels at a time and stops once an entry has been
				// selected. The cursor is moved before each call because the click handler
				// receives only EventArgs.Empty and no position.
				for (int y = 1; y < main.Height && h.Get<object>("selectedEnhancedChoice") == null; y += 2)
				{
					Cursor.Position = main.PointToScreen(new Point(main.Width / 2, y));
					h.Call("pbMainPic_Click", main, EventArgs.Empty);
					// A hit on an entry other than the wanted one is cleared, so the scan goes on
					// to lower rows. The title row selects nothing.
					if (h.Get<object>("selectedEnhancedChoice") != null && h.Get<object>("selectedEnhancedChoice").ToString() != choice) h.Set("selectedEnhancedChoice", null);
				}
			};
			clicker.Start();
			Run(h, action);
			// Stays null if the command never reached the waiting state.
			return seen;
		}

		[Fact]
		public void InputAndChoiceCommandsAreDrawnOverThePictureAndPickedByAClick()
		{
			using (TestGames game = Game())
			{
				// An empty string variable to receive the choice. score already exists in the
				// example with the value 5.
				game.Add("Variables", "varname", "colour", "vartype", "STRING", "sString", "");
				// Puts Bob in the Hall so he appears among the characters and objects offered by
				// the second action.
				game.Execute("update Characters set CurrentRoom = '" + TestGames.Hall + "'");
				AddAction(game, "colour", "CT_GetUserChoice", "Custom", "colour", "Which colour?", "CT_WriteText", "", "", "");
				AddAction(game, "who", "CT_GetUserChoice", "Characters And Objects", "colour", "", "CT_WriteText", "", "", "");
				AddAction(game, "score", "CT_GetUserInput", "Custom", "score", "", "CT_WriteText", "", "", "");
				// All three actions write "Got [v:colour] [v:score]." afterwards. The SQL gives
				// the choice commands red and green and the input command 3 and 4, and it empties
				// the Garden's picture. Each GetUser command gets enhanced drawing; only the input
				// command allows Cancel, and only the custom choice brings in bob.png as its new
				// image. The commands that allow Cancel get a blue background.
				game.Execute("update Commands set CommandText = 'Got [v:colour] [v:score].' where cmdtype = 'CT_WriteText';"
					+ "update Commands set CustomChoices = 'red' || char(10) || 'green' where cmdtype = 'CT_GetUserChoice';"
					+ "update Rooms set RoomPic = '' where Name = 'Garden';"
					+ "update Commands set CustomChoices = '3' || char(10) || '4' where cmdtype = 'CT_GetUserInput';"
					+ "insert into EnhInputData (OwnerType, OwnerName, bUseEnhancedGraphics, bAllowCancel, NewImage) select 'Command', ID, 1,"
					+ " cmdtype = 'CT_GetUserInput', case when cmdtype || CommandPart2 = 'CT_GetUserChoiceCustom' then 'bob.png' else 'No Change' end from Commands where cmdtype like 'CT_GetUser%';"
					+ "update EnhInputData set BackgroundColor = " + Color.Blue.ToArgb() + " where bAllowCancel = 1");
				Play(game, h =>
				{
					// A new image takes over the main picture while the choices are drawn; no Cancel when it is not allowed.
					Assert.Equal("Which colour?,red,green|bob.png", Choose(h, "colour", "green"));
					Assert.EndsWith("Got green 5.", h.Story.TrimEnd());
					// Once the choice is made, the picture keeps no entries.
					Assert.Empty(((GamePicture)Box(h, "pbMainPic").Tag).Choices);
					// Without a title the default heading is used. The entries are the lamp and
					// Bob in the Hall, and "No Change" keeps bob.png shown.
					Assert.Equal("Please make a selection,lamp,Bob|bob.png", Choose(h, "who", "lamp"));
					Assert.EndsWith("Got lamp 5.", h.Story.TrimEnd());
					Assert.Equal("Please make a selection,lamp,Bob|bob.png", Choose(h, "who", "Bob"));
					Assert.EndsWith("Got Bob 5.", h.Story.TrimEnd());
					// The input command's heading ends with a colon, and Cancel is added last
					// because bAllowCancel is set.
					Assert.Equal("Please make a selection:,3,4,Cancel|bob.png", Choose(h, "score", "4"));
					// The blue BackgroundColor fills the entry boxes, as seen through the pixel
					// sampled by Choose.
					Assert.Equal(Color.Blue.ToArgb(), drawn);
					Assert.EndsWith("Got Bob 4.", h.Story.TrimEnd());
					// Cancel drops the rest of the action.
					Choose(h, "score", "Cancel");
					// After Cancel the story ends at the action's echo line: the CT_WriteText
					// command never runs.
					Assert.EndsWith("Player - score", h.Story.TrimEnd());
					// The cancelled input leaves score at the previous answer, 4.
					Assert.Equal(4, loadedGame().GetVariableByName("score").dNumType);
					// A room without a picture: the choices are drawn on an empty picture made for them.
					h.Call("pbN_Click", null, EventArgs.Empty);
					// The choices are still drawn, but the picture's name is empty, so nothing
					// follows the bar.
					Assert.Equal("Please make a selection:,3,4,Cancel|", Choose(h, "score", "3"));
					Assert.EndsWith("Got Bob 3.", h.Story.TrimEnd());
				});
			}
		}

		/// <summary>
		/// Reads frmMain's private static loadedGame, which is the game the window plays, so
		/// changes made by commands can be checked directly. The result is null when no game is
		/// loaded.
		/// </summary>
		private static Game loadedGame() { return (Game)typeof(frmMain).GetField("loadedGame", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null); }
	}
}
