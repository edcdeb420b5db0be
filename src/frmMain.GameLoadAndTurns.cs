/*
 * Loads a game file into the main form, restarts it from a start-of-game snapshot, and steps
 * per-turn timers along with the side lists. LoadGame first tries to open the file as a database
 * through Game and, if anything there throws, decrypts the file and deserializes a Game with
 * BinaryFormatter. Either way it serializes the starting lists into restartStream, which
 * RestartGame later reads back. Both then rebuild the status bar, start one thread per live timer,
 * ask for gender and name, print the opening text and run "<<On Game Start>>". RunTimers advances
 * the turn-based timers, and the form shares loadedGame, ragsThreads and bBreakHere across all of
 * these methods.
 */
namespace Rags
{
    using Microsoft.Win32;
    using System;
    using System.Collections;
    using System.Drawing;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Windows.Forms;
    using RagsLib;
    using RagsLib.Objects;
    using Action = RagsLib.Action;
    using Timer = RagsLib.Timer;

    public partial class frmMain : Form
    {
        /// <summary>
        /// Entry point. Windows Forms and the modal dialogs shown here need a single-threaded
        /// apartment on this thread, and Application.Run blocks until the main form closes.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.Run(new frmMain());
        }

        /// <summary>
        /// Blocks the UI thread, apart from DoEvents, until every RagsThread reports its thread as
        /// not alive, and then empties the list. Each pass sets bTerminate on threads in order and
        /// stops at the first one still alive. With threads A (finished), B (alive) and C, the
        /// first pass flags A and B only; C is flagged on a later pass once B has ended.
        /// </summary>
        private void StopThreads()
        {
            this.bBreakHere = true;
            bool allStopped = false;
            while (!allStopped)
            {
                allStopped = true;
                foreach (RagsThread ragsThread in this.ragsThreads)
                {
                    ragsThread.bTerminate = true;
                    if (ragsThread.TheThread.IsAlive)
                    {
                        allStopped = false;
                        break;
                    }
                }
                if (!allStopped)
                {
                    // Keeps the message loop running during the 50 ms waits, so the window still
                    // repaints and handles input while it waits for the threads.
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
            }
            // Clearing only after all threads are dead means SetupStatusBarAndTimers starts new
            // threads for live timers instead of matching stale entries by name.
            this.ragsThreads.Clear();
        }

        /// <summary>
        /// Decides whether unsaved progress exists by serializing the current state the same way as
        /// a save snapshot and comparing it with strLastSavedState. It then asks about saving and,
        /// unless the user cancels, stops timer threads and loads the file chosen in the open
        /// dialog.
        /// </summary>
        private void menuItemOpen_Click(object sender, EventArgs e)
        {
            bool askToSave = true;
            if (loadedGame != null)
            {
                // The snapshot holds the object version, original path and the game lists. Any
                // textual difference from strLastSavedState counts as unsaved changes, so both
                // strings must be produced this same way for an unchanged game to compare equal.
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
                MemoryStream stream = new MemoryStream();
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, saveData);
                stream.Seek(0L, SeekOrigin.Begin);
                // The serialized bytes are read back through a StreamReader as one string, because
                // strLastSavedState is compared as a string rather than as a byte array.
                StreamReader reader = new StreamReader(stream);
                string currentState = reader.ReadToEnd();
                if (string.Compare(this.strLastSavedState, currentState) == 0)
                {
                    askToSave = false;
                }
                reader.Close();
                reader.Dispose();
                stream.Close();
                stream.Dispose();
            }
            else
            {
                // With no game loaded there is nothing to save, so the prompt is skipped.
                askToSave = false;
            }
            // Index 0 is the program path, so this checks the second argument after it. When that
            // argument is "DEBUG", the save prompt is never shown.
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            if ((commandLineArgs.Length >= 3) && (commandLineArgs[2] == "DEBUG"))
            {
                askToSave = false;
            }
            if (askToSave)
            {
                // Yes saves first and No skips saving; both then save the player configuration and
                // stop the timer threads. Cancel returns at once, and the current game keeps
                // running untouched.
                DialogResult result = MessageBox.Show("Would you like to save your current game?", "Save", MessageBoxButtons.YesNoCancel);
                if (result == DialogResult.Yes)
                {
                    this.menuItemSave_Click(null, null);
                    this.bBreakHere = true;
                    this.SavePlayerConfiguration();
                    this.bBreakHere = true;
                    this.StopThreads();
                }
                else if (result != DialogResult.Cancel)
                {
                    this.SavePlayerConfiguration();
                    this.bBreakHere = true;
                    this.StopThreads();
                }
                else
                {
                    return;
                }
            }
            // StopThreads runs again here because the prompt above may have been skipped. A second
            // call after an earlier one finds an empty list and returns immediately.
            if (this.openGameDialog.ShowDialog() == DialogResult.OK)
            {
                this.bBreakHere = true;
                this.StopThreads();
                // The pause handler is called with null sender and arguments, so it must not
                // depend on them.
                this.btnPause_Click(null, null);
                this.panel4.Enabled = true;
                // strGameFilePath is set before LoadGame, so the restart snapshot written there
                // records the new file as its original file name.
                this.strGameFilePath = this.openGameDialog.FileName;
                this.LoadGame(this.openGameDialog.FileName);
            }
        }

        /// <summary>
        /// Rebuilds the status bar labels from StatusBarItems using their raw text;
        /// RefreshStatusBar then replaces them with visibility-filtered, text-replaced labels. It
        /// also ensures that each live timer name has one RagsThread. An existing thread whose
        /// timer has the same name is given the new Timer object, and otherwise a new thread
        /// running RunTimerThread is started with its RagsThread as the argument.
        /// </summary>
        private void SetupStatusBarAndTimers()
        {
            if (loadedGame != null)
            {
                this.statusStrip1.Items.Clear();
                IEnumerator enumerator = loadedGame.StatusBarItems.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        StatusBarItem current = (StatusBarItem)enumerator.Current;
                        // A Width of 0 leaves the label auto-sized to its text. Any other value
                        // turns auto-sizing off and fixes the width to that value.
                        var label = new ToolStripStatusLabel(current.Text) { BorderSides = ToolStripStatusLabelBorderSides.Right };
                        if (current.Width != 0)
                        {
                            label.AutoSize = false;
                            label.Width = current.Width;
                        }
                        this.statusStrip1.Items.Add(label);
                    }
                }
                finally
                {
                    if (enumerator is IDisposable)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                for (int i = 0; i < loadedGame.TimerList.Count; i++)
                {
                    Timer timer = loadedGame.TimerList[i] as Timer;
                    if (timer.LiveTimer)
                    {
                        // A new Thread is created for every live timer, even one that ends up
                        // matched to an existing thread. Only a thread added to ragsThreads is
                        // ever started, and liveTimerThread keeps the last one created.
                        this.liveTimerThread = new Thread(new ParameterizedThreadStart(this.RunTimerThread));
                        bool needsThread = true;
                        foreach (RagsThread thread in this.ragsThreads)
                        {
                            // Matching is by Name only. If two live timers are both named "Clock",
                            // the first starts a thread and the second replaces that thread's
                            // CurTimer, so one thread serves both.
                            if (thread.CurTimer.Name == timer.Name)
                            {
                                needsThread = false;
                                thread.CurTimer = timer;
                                break;
                            }
                        }
                        if (needsThread)
                        {
                            RagsThread ragsThread = new RagsThread(ref this.liveTimerThread, ref timer);
                            this.ragsThreads.Add(ragsThread);
                            this.liveTimerThread.Start(ragsThread);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds every label on each call, skipping items whose bVisisble flag is false. Each
        /// text goes through the game's PerformTextReplacements with a null second argument and an
        /// empty third. This runs after setup and after every step of an active timer.
        /// </summary>
        private void RefreshStatusBar()
        {
            if (loadedGame != null)
            {
                this.statusStrip1.Items.Clear();
                IEnumerator enumerator = loadedGame.StatusBarItems.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        StatusBarItem current = (StatusBarItem)enumerator.Current;
                        if (!current.bVisisble)
                        {
                            continue;
                        }
                        var label = new ToolStripStatusLabel(loadedGame.PerformTextReplacements(current.Text, null, "")) { BorderSides = ToolStripStatusLabelBorderSides.Right };
                        if (current.Width != 0)
                        {
                            label.AutoSize = false;
                            label.Width = current.Width;
                        }
                        this.statusStrip1.Items.Add(label);
                    }
                }
                finally
                {
                    if (enumerator is IDisposable)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Reads a fresh copy of the snapshot LoadGame wrote, so the game gets newly deserialized
        /// lists in place of the ones play has changed. It then repeats LoadGame's start-up
        /// sequence. Status bar items are not part of the snapshot and keep their current objects.
        /// If restartStream is null, the lists are left as they are and only the start-up steps
        /// run.
        /// </summary>
        private void RestartGame()
        {
            if (this.restartStream != null)
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // The stream is left at its end after serializing in LoadGame or an earlier
                // restart, so it must be rewound before reading.
                this.restartStream.Seek(0L, SeekOrigin.Begin);
                SaveData data = (SaveData)formatter.Deserialize(this.restartStream);
                this.strGameFilePath = data.originalfilename;
                loadedGame.CharacterList = data.CharacterList;
                loadedGame.ObjectList = data.ObjectList;
                loadedGame.RoomList = data.RoomList;
                loadedGame.ThePlayer = data.ThePlayer;
                loadedGame.VariableList = data.VariableList;
                loadedGame.TimerList = data.TimerList;
            }
            // RestartGame does not call StopThreads, so existing live-timer threads are matched by
            // name here and handed the restored Timer objects instead of being duplicated.
            this.SetupStatusBarAndTimers();
            this.RefreshStatusBar();
            if (loadedGame.ThePlayer.bPromptForGender)
            {
                // Male is preselected. A result other than OK leaves the gender as loaded, and if
                // several buttons were checked, the last matching check would win.
                GetGenderFrm frm = new GetGenderFrm
                {
                    rbMale = { Checked = true }
                };
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    if (frm.rbMale.Checked)
                    {
                        loadedGame.ThePlayer.PlayerGender = Player.Gender.Male;
                    }
                    if (frm.rbFemale.Checked)
                    {
                        loadedGame.ThePlayer.PlayerGender = Player.Gender.Female;
                    }
                    if (frm.rbOther.Checked)
                    {
                        loadedGame.ThePlayer.PlayerGender = Player.Gender.Other;
                    }
                }
            }
            if (loadedGame.ThePlayer.bPromptForName)
            {
                // The three list boxes are passed by reference to the input form, which is titled
                // for a name and centred on this window.
                AdditionalInputFrm nameForm = new AdditionalInputFrm(Action.ActionInputType.Text, ref this.lbInventory, ref this.lbRoomObjects, ref this.lbCharacters)
                {
                    lblTitle = { Text = "Enter your character's name:" },
                    StartPosition = FormStartPosition.CenterParent
                };
                // A Retry result shows the dialog once more. After that, the loop below keeps
                // reopening it with a warning until the text is non-empty, so closing or
                // cancelling cannot leave the name empty.
                if (nameForm.ShowDialog() == DialogResult.Retry)
                {
                    nameForm.ShowDialog();
                }
                while (nameForm.txtInput.Text == string.Empty)
                {
                    MessageBox.Show("Sorry, you can not enter an empty player name.");
                    nameForm.ShowDialog();
                }
                loadedGame.ThePlayer.Name = nameForm.txtInput.Text;
            }
            // The title is written in bold and the opening message in regular style, each followed
            // by a line break, before the room is drawn.
            TextHandlers.AddTextToRTF(ref this.rtMain, ref loadedGame, loadedGame.Title + "\r\n", Color.Black, FontStyle.Bold);
            TextHandlers.AddTextToRTF(ref this.rtMain, ref loadedGame, loadedGame.OpeningMessage + "\r\n", Color.Black, FontStyle.Regular);
            // The room is looked up by the StartingRoom's UniqueID in the current RoomList rather
            // than taken from the reference. This way, after a restart, the player points at the
            // freshly deserialized room object.
            loadedGame.ThePlayer.CurrentRoom = loadedGame.GetRoomByID(loadedGame.ThePlayer.StartingRoom.UniqueID);
            this.RefreshInventory();
            this.RefreshRoomObjects();
            this.SetPlayerPicture(loadedGame.ThePlayer.PlayerPortrait, false);
            this.SetPlayerPicture(loadedGame.ThePlayer.PlayerLayeredImage, true);
            this.RefreshRoom(true, true);
            // The game-start actions run only after the inventory, room objects, pictures and room
            // display have been refreshed.
            this.RunRoomEventActions("<<On Game Start>>");
            // GetPictureByName returns an object, and only a non-null string result is used as the
            // media URL. FadeSoundEffect is applied to the background player before its URL is
            // replaced.
            if (loadedGame.bgMusic != "")
            {
                object pictureByName = loadedGame.GetPictureByName(loadedGame.bgMusic);
                if (pictureByName != null)
                {
                    string musicUrl = pictureByName as string;
                    if (musicUrl != null)
                    {
                        this.FadeSoundEffect(this.axBackgroundMusic);
                        this.axBackgroundMusic.URL = musicUrl;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the previous game, loads the file through the database path or, if that throws,
        /// through the encrypted binary path. If both fail, it shows a message and returns early
        /// with loadedGame null. On success it sets the window title, font, shared statics, sort
        /// order, panels and prompts, then starts the game the same way RestartGame does.
        /// </summary>
        private void LoadGame(string fileName)
        {
            if (loadedGame != null)
            {
                // restartData still refers to these same list objects, so clearing them empties it
                // as well until it is rebuilt below.
                loadedGame.CharacterList.Clear();
                loadedGame.TimerList.Clear();
                loadedGame.ObjectList.Clear();
                loadedGame.PictureList.Clear();
                loadedGame.RoomList.Clear();
                loadedGame.StatusBarItems.Clear();
                loadedGame.VariableList.Clear();
                loadedGame = null;
            }
            bool loadFailed = false;
            try
            {
                // Game.DBName is set before GetDBConnection and the Game constructor are called
                // with this file.
                Game.DBName = fileName;
                Game.GetDBConnection();
                loadedGame = new Game(fileName);
                // Busy-waits while pumping messages until Game.bDoneWithWaitDlg becomes true. The
                // loop has no other exit.
                while (!Game.bDoneWithWaitDlg)
                {
                    Application.DoEvents();
                }
                BinaryFormatter formatter = new BinaryFormatter();
                // The snapshot is taken right after loading, before any prompts or actions, so it
                // captures the start state. SetLength(0) discards an earlier game's snapshot, and
                // RestartGame rewinds before reading.
                this.restartData = new SaveData();
                this.restartData.versionnumber = Game.ObjectVersionNumber;
                this.restartData.originalfilename = this.strGameFilePath;
                this.restartData.CharacterList = loadedGame.CharacterList;
                this.restartData.ObjectList = loadedGame.ObjectList;
                this.restartData.RoomList = loadedGame.RoomList;
                this.restartData.ThePlayer = loadedGame.ThePlayer;
                this.restartData.VariableList = loadedGame.VariableList;
                this.restartData.TimerList = loadedGame.TimerList;
                this.restartStream.SetLength(0L);
                formatter.Serialize(this.restartStream, this.restartData);
            }
            catch
            {
                // A bare catch means any exception in the database path, including one from
                // writing the snapshot, switches to the encrypted binary path.
                loadFailed = true;
            }
            if (loadFailed)
            {
                MemoryStream serializationStream = new MemoryStream();
                CryptoStream cryptoStream = null;
                // EncDec.Decrypt fills serializationStream using strEncryptionKey and may also
                // return a CryptoStream, which is closed below when it is not null.
                EncDec.Decrypt(fileName, ref serializationStream, ref cryptoStream, this.strEncryptionKey);
                serializationStream.Seek(0L, SeekOrigin.Begin);
                try
                {
                    loadedGame = null;
                    BinaryFormatter formatter = new BinaryFormatter();
                    // GameDataBinder is the formatter's SerializationBinder, so it takes part in
                    // resolving the serialized types into the Game graph being read.
                    formatter.Binder = new GameDataBinder();
                    serializationStream.Seek(0L, SeekOrigin.Begin);
                    loadedGame = (Game)formatter.Deserialize(serializationStream);
                    this.restartData = new SaveData();
                    this.restartData.versionnumber = Game.ObjectVersionNumber;
                    this.restartData.originalfilename = this.strGameFilePath;
                    this.restartData.CharacterList = loadedGame.CharacterList;
                    this.restartData.ObjectList = loadedGame.ObjectList;
                    this.restartData.RoomList = loadedGame.RoomList;
                    this.restartData.ThePlayer = loadedGame.ThePlayer;
                    this.restartData.VariableList = loadedGame.VariableList;
                    this.restartData.TimerList = loadedGame.TimerList;
                    this.restartStream.SetLength(0L);
                    formatter.Serialize(this.restartStream, this.restartData);
                }
                catch
                {
                    // On this failure the method returns before any window or game setup, leaving
                    // loadedGame null.
                    MessageBox.Show("Sorry, this RAGS game file is unreadable.");
                    return;
                }
                serializationStream.Close();
                serializationStream.Dispose();
                if (cryptoStream != null)
                {
                    cryptoStream.Close();
                    cryptoStream.Dispose();
                }
            }
            // The window title shows the file name without its directory, followed by
            // Game.CurrentObjectVersionNumber.
            this.Text = "Rapid Game Development System " + Path.GetFileName(fileName) + " " + Game.CurrentObjectVersionNumber;
            if (Environment.GetCommandLineArgs().Length > 2)
            {
                // The debug window is created only when the second argument after the program path
                // is "DEBUG". RunTimer and RunTimers feed it execution data and variable
                // refreshes.
                if (Environment.GetCommandLineArgs()[2] == "DEBUG")
                {
                    this.debugDataForm = new DebugDataFrm(ref loadedGame);
                    this.debugDataForm.Show(this);
                }
            }
            if (this.menuItemOverrideFont.Checked)
            {
                Font font = null;
                try
                {
                    // Reads the GameFont value from the current user's registry key. A missing
                    // value gives "None", and a missing key gives null, which is also treated as
                    // "None". Both produce 12 pt Times New Roman.
                    string fontSetting = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Rags", "GameFont", "None");
                    if (fontSetting == null)
                    {
                        fontSetting = "None";
                    }
                    if (fontSetting == "None")
                    {
                        font = new Font("Times New Roman", 12f);
                    }
                    else
                    {
                        // Otherwise the setting is split on commas. The family is taken from the
                        // first part after its first 12 characters, and the size from the second
                        // part after its first 6. Any failure in this parsing falls back to the
                        // same default font.
                        string[] fontParts = fontSetting.Split(new string[] { "," }, StringSplitOptions.None);
                        font = new Font(fontParts[0].Substring(12), (float)Convert.ToDouble(fontParts[1].Substring(6)));
                    }
                }
                catch
                {
                    font = new Font("Times New Roman", 12f);
                }
                this.rtMain.Font = font;
            }
            else
            {
                // Without the override, the game's own GameFont is used as stored.
                this.rtMain.Font = loadedGame.GameFont;
            }
            // The static TheGame references on GameObject and Character are pointed at the new
            // game here, before sorting, name resolution and any refresh below.
            GameObject.TheGame = loadedGame;
            Character.TheGame = loadedGame;
            if (loadedGame.SortOrderCharacters == Game.SortOrder.Desc)
            {
                IComparer comparer = new myCharacterSortClass();
                loadedGame.CharacterList.Sort(comparer);
            }
            // Inventory and room objects are both drawn from the single ObjectList. Either setting
            // being Desc therefore reorders that shared list for both list boxes, and in the Asc
            // case the stored order is kept.
            if (loadedGame.SortOrderInventory == Game.SortOrder.Desc)
            {
                IComparer comparer = new myObjectSortClass();
                loadedGame.ObjectList.Sort(comparer);
            }
            if (loadedGame.SortOrderRoomObjects == Game.SortOrder.Desc)
            {
                IComparer comparer = new myObjectSortClass();
                loadedGame.ObjectList.Sort(comparer);
            }
            // Room names are resolved to IDs and commands and conditions are corrected before the
            // timers are set up and any action runs.
            this.ResolveRoomNamesToIds();
            loadedGame.CorrectCommandAndConditions();
            this.SetupStatusBarAndTimers();
            this.RefreshStatusBar();
            if (loadedGame.bHideMainPicDisplay)
            {
                // Each panel is hidden and its side is collapsed together, so the split container
                // gives all the space to the other panel.
                this.splitContainer2.Panel2.Hide();
                this.splitContainer2.Panel2Collapsed = true;
            }
            else
            {
                this.splitContainer2.Panel2.Show();
                this.splitContainer2.Panel2Collapsed = false;
            }
            if (loadedGame.bHidePortrait)
            {
                this.splitContainer3.Panel1.Hide();
                this.splitContainer3.Panel1Collapsed = true;
            }
            else
            {
                this.splitContainer3.Panel1.Show();
                this.splitContainer3.Panel1Collapsed = false;
            }
            // The gender and name prompts are the same as in RestartGame and run after the layout
            // is set but before any text is printed.
            if (loadedGame.ThePlayer.bPromptForGender)
            {
                GetGenderFrm frm = new GetGenderFrm
                {
                    rbMale = { Checked = true }
                };
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    if (frm.rbMale.Checked)
                    {
                        loadedGame.ThePlayer.PlayerGender = Player.Gender.Male;
                    }
                    if (frm.rbFemale.Checked)
                    {
                        loadedGame.ThePlayer.PlayerGender = Player.Gender.Female;
                    }
                    if (frm.rbOther.Checked)
                    {
                        loadedGame.ThePlayer.PlayerGender = Player.Gender.Other;
                    }
                }
            }
            if (loadedGame.ThePlayer.bPromptForName)
            {
                AdditionalInputFrm nameForm = new AdditionalInputFrm(Action.ActionInputType.Text, ref this.lbInventory, ref this.lbRoomObjects, ref this.lbCharacters)
                {
                    lblTitle = { Text = "Enter your character's name:" },
                    StartPosition = FormStartPosition.CenterParent
                };
                if (nameForm.ShowDialog() == DialogResult.Retry)
                {
                    nameForm.ShowDialog();
                }
                while (nameForm.txtInput.Text == string.Empty)
                {
                    MessageBox.Show("Sorry, you can not enter an empty player name.");
                    nameForm.ShowDialog();
                }
                loadedGame.ThePlayer.Name = nameForm.txtInput.Text;
            }
            TextHandlers.AddTextToRTF(ref this.rtMain, ref loadedGame, loadedGame.Title + "\r\n", Color.Black, FontStyle.Bold);
            TextHandlers.AddTextToRTF(ref this.rtMain, ref loadedGame, loadedGame.OpeningMessage + "\r\n", Color.Black, FontStyle.Regular);
            loadedGame.ThePlayer.CurrentRoom = loadedGame.GetRoomByID(loadedGame.ThePlayer.StartingRoom.UniqueID);
            this.RefreshInventory();
            this.RefreshRoomObjects();
            this.SetPlayerPicture(loadedGame.ThePlayer.PlayerPortrait, false);
            this.SetPlayerPicture(loadedGame.ThePlayer.PlayerLayeredImage, true);
            // StopThreads and the open handler leave bBreakHere true; it is cleared here, after
            // the prompts and before the room refresh and the game-start actions.
            this.bBreakHere = false;
            this.RefreshRoom(true, true);
            // The inventory and room-object lists are rebuilt again after RefreshRoom, and the
            // character list is filled for the first time for this game.
            this.RefreshInventory();
            this.RefreshRoomObjects();
            this.RefreshCharacterListSilently();
            this.RunRoomEventActions("<<On Game Start>>");
            if (loadedGame.bgMusic != "")
            {
                object picture = loadedGame.GetPictureByName(loadedGame.bgMusic);
                if (picture != null)
                {
                    string musicUrl = picture as string;
                    if (musicUrl != null)
                    {
                        this.FadeSoundEffect(this.axBackgroundMusic);
                        this.axBackgroundMusic.URL = musicUrl;
                    }
                }
            }
            this.UpdateActionIcons();
            // The story box takes the focus, so the arrow keys reach frmMain_KeyDown at once, and
            // keeps it when the window is activated again.
            this.rtMain.Focus();
            this.ActiveControl = this.rtMain;
        }

        /// <summary>
        /// Adds one to TurnCount. Any exception, including one from a null loadedGame, is
        /// swallowed, so callers never fail here.
        /// </summary>
        private void IncrementTurnCount()
        {
            try
            {
                loadedGame.TurnCount++;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each icon is shown only when at least one active action exists whose name does not start
        /// with "&lt;&lt;", the prefix used by triggers such as "&lt;&lt;On Game Start&gt;&gt;".
        /// The first check covers the player's actions and the second the current room's. The
        /// prefix test is ordinal, so culture settings do not affect it.
        /// </summary>
        private void UpdateActionIcons()
        {
            bool hasActions = false;
            if (loadedGame != null)
            {
                IEnumerator enumerator = loadedGame.ThePlayer.Actions.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Action current = (Action)enumerator.Current;
                        if (!current.name.StartsWith("<<", StringComparison.Ordinal) && current.bActive)
                        {
                            hasActions = true;
                            break;
                        }
                    }
                }
                finally
                {
                    if (enumerator is IDisposable)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                if (hasActions)
                {
                    this.playerActionsIcon.Visible = true;
                }
                else
                {
                    this.playerActionsIcon.Visible = false;
                }
                // The flag is reset so the room's result does not inherit a true value from the
                // player check.
                hasActions = false;
                enumerator = loadedGame.ThePlayer.CurrentRoom.Actions.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Action action = (Action)enumerator.Current;
                        if (!action.name.StartsWith("<<", StringComparison.Ordinal) && action.bActive)
                        {
                            hasActions = true;
                            break;
                        }
                    }
                }
                finally
                {
                    if (enumerator is IDisposable)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                if (hasActions)
                {
                    this.roomActionsIcon.Visible = true;
                }
                else
                {
                    this.roomActionsIcon.Visible = false;
                }
            }
        }

        /// <summary>
        /// bRunningTimer stays true for the whole pass and is cleared in the finally block, even on
        /// an early return or exception. strCurrentTimer names the timer being stepped. Live timers
        /// are skipped because SetupStatusBarAndTimers gives them their own threads. After all
        /// timers, the debug view, icons and lists are refreshed once.
        /// </summary>
        private void RunTimers()
        {
            try
            {
                bRunningTimer = true;
                bResetTimer = false;
                strCurrentTimer = string.Empty;
                if (loadedGame == null)
                {
                    return;
                }
                for (int i = 0; i < loadedGame.TimerList.Count; i++)
                {
                    Timer timer = loadedGame.TimerList[i] as Timer;
                    if (timer != null)
                    {
                        strCurrentTimer = timer.Name;
                        if (!timer.LiveTimer)
                        {
                            // RunTimer returns false only when an action set bResetTimer. The same
                            // timer is then stepped again in the same pass, and this repeats for
                            // as long as its actions keep requesting a reset.
                            bool timerDone = this.RunTimer(timer);
                            while (!timerDone)
                            {
                                timerDone = this.RunTimer(timer);
                            }
                        }
                    }
                    // Stops the pass if loadedGame became null while a timer's actions ran, before
                    // the next timer is read from the list.
                    if (loadedGame == null)
                    {
                        return;
                    }
                }
                if (this.debugDataForm != null)
                {
                    this.debugDataForm.RefreshVars();
                }
                this.UpdateActionIcons();
                this.RefreshInventory();
                this.RefreshRoomObjects();
                this.RefreshCharacterListSilently();
            }
            finally
            {
                bRunningTimer = false;
            }
        }

        /// <summary>
        /// Advances an active timer by one turn and runs its actions for that turn. For a Countdown
        /// timer with Length 3, calls one to three run "&lt;&lt;On Each Turn&gt;&gt;" and
        /// "&lt;&lt;On Turn N&gt;&gt;", and call three also runs "&lt;&lt;On Last Turn&gt;&gt;".
        /// Call four finds 4 &gt; 3, resets TurnNumber to 0, and turns the timer off unless Restart
        /// is set, with no actions that call. Other timer types past Length keep running
        /// "&lt;&lt;On Turn N&gt;&gt;" with larger N.
        /// </summary>
        private bool RunTimer(Timer timer)
        {
            bool result = true;
            // Cleared at the start so that only a reset requested by this timer's own actions is
            // seen below. RunTimers also clears it once per pass.
            bResetTimer = false;
            if (timer.Active)
            {
                if (this.debugDataForm != null)
                {
                    this.debugDataForm.AddExecutionData("TIMER: " + timer.Name, false);
                }
                timer.TurnNumber++;
                if (timer.TurnNumber > timer.Length)
                {
                    Timer.TimerType tType = timer.TType;
                    if (tType == Timer.TimerType.Countdown)
                    {
                        if (!timer.Restart)
                        {
                            timer.Active = false;
                        }
                        timer.TurnNumber = 0;
                        this.RefreshStatusBar();
                        return result;
                    }
                }
                Action actionByName = timer.GetActionByName("<<On Each Turn>>");
                if (actionByName != null)
                {
                    this.RunAction(ref actionByName, null);
                    // Returning false skips the rest of this turn's actions and the status
                    // refresh. RunTimers then calls again, and TurnNumber is incremented from
                    // whatever value it now has.
                    if (bResetTimer)
                    {
                        return false;
                    }
                }
                actionByName = timer.GetActionByName("<<On Turn " + timer.TurnNumber.ToString() + ">>");
                if (actionByName != null)
                {
                    this.RunAction(ref actionByName, null);
                    if (bResetTimer)
                    {
                        return false;
                    }
                }
                // The last-turn action runs after that turn's numbered action. Its bResetTimer is
                // not checked, so the result stays true.
                if (timer.TurnNumber == timer.Length)
                {
                    actionByName = timer.GetActionByName("<<On Last Turn>>");
                    if (actionByName != null)
                    {
                        this.RunAction(ref actionByName, null);
                    }
                }
                this.RefreshStatusBar();
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the inventory from ObjectList using visible objects carried by the player. Each
        /// open or non-openable container is followed by its contents through AddContainedObjects.
        /// The previous selection is remembered by reference and restored if that object is still
        /// listed.
        /// </summary>
        private void RefreshInventory()
        {
            GameObject selectedItem = null;
            if (this.lbInventory.SelectedItem != null)
            {
                selectedItem = this.lbInventory.SelectedItem as GameObject;
            }
            this.lbInventory.Items.Clear();
            if (loadedGame != null)
            {
                IEnumerator enumerator = loadedGame.ObjectList.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        GameObject current = (GameObject)enumerator.Current;
                        if ((current.locationtype != GameObject.LocationType.InPlayer) || !current.bVisible)
                        {
                            continue;
                        }
                        if (current.bImportant)
                        {
                            // Important items are first inserted at index 0, which reverses their
                            // order, and contents are appended at the end. For ObjectList order B,
                            // A (important container holding x), C (important), the box holds C,
                            // A, B, x, and the pass below leaves that order unchanged.
                            this.lbInventory.Items.Insert(0, current);
                        }
                        else
                        {
                            this.lbInventory.Items.Add(current);
                        }
                        if (current == selectedItem)
                        {
                            this.lbInventory.SelectedItem = current;
                        }
                        if (current.bContainer && (!current.bOpenable || current.bOpen))
                        {
                            this.AddContainedObjects(current, ref this.lbInventory, selectedItem);
                        }
                    }
                }
                finally
                {
                    if (enumerator is IDisposable)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                // Important items go to the top in their order, each after those moved before
                // it; moving drops the selection, so it is restored after.
                int moved = 0;
                // Each important item lands at or before its old index, so the items after it keep
                // their positions and none is skipped. Important contained items are also pulled
                // to the top.
                for (int i = 0; i < this.lbInventory.Items.Count; i++)
                {
                    GameObject item = this.lbInventory.Items[i] as GameObject;
                    if ((item != null) && item.bImportant)
                    {
                        this.lbInventory.Items.Remove(item);
                        this.lbInventory.Items.Insert(moved++, item);
                    }
                }
                if ((selectedItem != null) && this.lbInventory.Items.Contains(selectedItem))
                {
                    this.lbInventory.SelectedItem = selectedItem;
                }
            }
        }

        /// <summary>
        /// Lists visible objects whose location is the current room, matched by comparing
        /// locationname with the room's UniqueID as a string. The containers among them are
        /// expanded, and then portal objects of the room's exits are added. Unlike the inventory,
        /// items are appended in ObjectList order, so the important-item pass keeps their relative
        /// order.
        /// </summary>
        private void RefreshRoomObjects()
        {
            GameObject selectedItem = null;
            if (this.lbRoomObjects.SelectedItem != null)
            {
                selectedItem = this.lbRoomObjects.SelectedItem as GameObject;
            }
            this.lbRoomObjects.Items.Clear();
            if (loadedGame != null)
            {
                IEnumerator enumerator = loadedGame.ObjectList.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        GameObject current = (GameObject)enumerator.Current;
                        if (((loadedGame.ThePlayer.CurrentRoom != null) && (current.locationtype == GameObject.LocationType.InLocation)) && ((current.locationname == loadedGame.ThePlayer.CurrentRoom.UniqueID.ToString()) && current.bVisible))
                        {
                            this.lbRoomObjects.Items.Add(current);
                            if (current == selectedItem)
                            {
                                this.lbRoomObjects.SelectedItem = current;
                            }
                            if (current.bContainer && (!current.bOpenable || current.bOpen))
                            {
                                this.AddContainedObjects(current, ref this.lbRoomObjects, selectedItem);
                            }
                        }
                    }
                }
                finally
                {
                    if (enumerator is IDisposable)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
                // Important items go to the top in their order, each after those moved before
                // it; moving drops the selection, so it is restored after.
                int moved = 0;
                for (int i = 0; i < this.lbRoomObjects.Items.Count; i++)
                {
                    GameObject item = this.lbRoomObjects.Items[i] as GameObject;
                    if ((item != null) && item.bImportant)
                    {
                        this.lbRoomObjects.Items.Remove(item);
                        this.lbRoomObjects.Items.Insert(moved++, item);
                    }
                }
                if ((selectedItem != null) && this.lbRoomObjects.Items.Contains(selectedItem))
                {
                    this.lbRoomObjects.SelectedItem = selectedItem;
                }
                // Portals are added after the important-item pass, so a portal and its contents
                // stay at the end of the list even when marked important.
                if (loadedGame.ThePlayer.CurrentRoom != null)
                {
                    enumerator = loadedGame.ThePlayer.CurrentRoom.Exits.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            Exit exit = (Exit)enumerator.Current;
                            // "<None>" marks an exit without a portal object.
                            if (exit.PortalObjectName != "<None>")
                            {
                                bool portalListed = false;
                                IEnumerator itemEnumerator = this.lbRoomObjects.Items.GetEnumerator();
                                try
                                {
                                    while (itemEnumerator.MoveNext())
                                    {
                                        // A portal counts as already listed when any listed
                                        // object's name begins with the portal name, a
                                        // culture-sensitive prefix test. With a portal named
                                        // "Door", a listed "Doorway" also suppresses it.
                                        if (((GameObject)itemEnumerator.Current).name.IndexOf(exit.PortalObjectName) == 0)
                                        {
                                            portalListed = true;
                                            break;
                                        }
                                    }
                                }
                                finally
                                {
                                    if (itemEnumerator is IDisposable)
                                    {
                                        ((IDisposable)itemEnumerator).Dispose();
                                    }
                                }
                                if (!portalListed)
                                {
                                    // Looks the portal up by name first and falls back to
                                    // GetObjectByNameOld. An object found but not visible is left
                                    // out.
                                    GameObject objectByName = loadedGame.GetObjectByName(exit.PortalObjectName);
                                    if (objectByName == null)
                                    {
                                        objectByName = loadedGame.GetObjectByNameOld(exit.PortalObjectName);
                                    }
                                    if ((objectByName != null) && objectByName.bVisible)
                                    {
                                        this.lbRoomObjects.Items.Add(objectByName);
                                        if (objectByName == selectedItem)
                                        {
                                            this.lbRoomObjects.SelectedItem = objectByName;
                                        }
                                        if (objectByName.bContainer && (!objectByName.bOpenable || objectByName.bOpen))
                                        {
                                            this.AddContainedObjects(objectByName, ref this.lbRoomObjects, selectedItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (enumerator is IDisposable)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans the whole ObjectList for visible objects inside the container, matching
        /// locationname against the container's UniqueIdentifier as a string. Each match is
        /// appended, and open or non-openable containers are expanded depth-first, so nested
        /// contents follow their container directly. Every level rescans the full list, and
        /// containment must not form a cycle or the recursion never ends.
        /// </summary>
        private void AddContainedObjects(GameObject container, ref ListBox listBox, GameObject selectedObject)
        {
            for (int i = 0; i < loadedGame.ObjectList.Count; i++)
            {
                GameObject item = loadedGame.ObjectList[i] as GameObject;
                if ((item.locationtype == GameObject.LocationType.InObject) && ((item.locationname == container.UniqueIdentifier.ToString()) && item.bVisible))
                {
                    listBox.Items.Add(item);
                    if (item == selectedObject)
                    {
                        listBox.SelectedItem = item;
                    }
                    if (item.bContainer && (!item.bOpenable || item.bOpen))
                    {
                        this.AddContainedObjects(item, ref listBox, selectedObject);
                    }
                }
            }
        }
    }
}
