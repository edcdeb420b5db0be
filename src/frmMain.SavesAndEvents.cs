using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Security.Cryptography;
using System.Drawing;
using WMPLib;
using System.Data.SqlServerCe;
using System.Threading;
using System.Resources;

using Action = RagsLib.Action;
using Condition = RagsLib.Condition;
using FontStyle = System.Drawing.FontStyle;
using File = System.IO.File;
using Application = System.Windows.Forms.Application;
using RagsLib;
using RagsLib.Objects;

namespace Rags
{
    public partial class frmMain : Form
    {
        private void QuickSave()
        {
            try
            {
                // Quick saves always live at %AppData%\Rags\QuickSave.rsv. QuickLoad reads the
                // same path, so the two must stay in step.
                string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Rags");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                string savePath = Path.Combine(path, "QuickSave.rsv");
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
                if (System.IO.File.Exists(savePath))
                {
                    // The previous quick save is kept as .bak before it is replaced, so it
                    // survives if serializing or encrypting below fails.
                    System.IO.File.Copy(savePath, savePath + ".bak", true);
                    System.IO.File.Delete(savePath);
                }
                // The plain data goes to a temp file first, because Encrypt works from file to
                // file. The temp file is deleted once the encrypted copy exists.
                string tempFileName = Path.GetTempFileName();
                StreamWriter streamWriter = new StreamWriter(tempFileName);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(streamWriter.BaseStream, saveData);
                streamWriter.Close();
                // The plain serialized bytes are kept as text so later checks can tell whether the
                // game changed since this save. Both sides read the bytes with the default UTF-8
                // decoding, which keeps the two strings comparable.
                this.strLastSavedState = System.IO.File.ReadAllText(tempFileName);
                EncDec.Encrypt(tempFileName, savePath, this.strEncryptionKey);
                System.IO.File.Delete(tempFileName);
                TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, "Quicksave...\r\n", Color.Black, FontStyle.Bold);
            }
            catch (Exception ex)
            {
                // Any failure, including a failed backup copy, only shows a message, and play goes
                // on.
                MessageBox.Show("Error saving game." + ex.Message);
            }
        }

        private void menuItemLoadSaved_Click(object sender, EventArgs e)
        {
            bool askToSave = true;
            if (frmMain.loadedGame == null)
            {
                askToSave = false;
            }
            else
            {
                SaveData serializationObject = new SaveData
                {
                    versionnumber = Game.ObjectVersionNumber,
                    originalfilename = this.strGameFilePath,
                    CharacterList = frmMain.loadedGame.CharacterList,
                    ObjectList = frmMain.loadedGame.ObjectList,
                    RoomList = frmMain.loadedGame.RoomList,
                    ThePlayer = frmMain.loadedGame.ThePlayer,
                    VariableList = frmMain.loadedGame.VariableList,
                    TimerList = frmMain.loadedGame.TimerList,
                    StatusBarList = frmMain.loadedGame.StatusBarItems
                };
                MemoryStream memoryStream = new MemoryStream();
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(memoryStream, serializationObject);
                memoryStream.Seek(0L, SeekOrigin.Begin);
                StreamReader streamReader = new StreamReader(memoryStream);
                string strA = streamReader.ReadToEnd();
                // An unchanged game serializes to the same text as the last save or load, so no
                // save prompt is shown. Any change to the SaveData fields must be made in every
                // place that builds this snapshot, or the texts will never match again.
                if (string.Compare(this.strLastSavedState, strA) == 0)
                {
                    askToSave = false;
                }
                streamReader.Close();
                streamReader.Dispose();
                memoryStream.Close();
                memoryStream.Dispose();
            }
            string[] commandLineArgs = System.Environment.GetCommandLineArgs();
            // Index 0 is the executable and index 1 the game path, so "DEBUG" must be the third
            // argument. In debug runs the save prompt is skipped.
            if (commandLineArgs.Length >= 3 && commandLineArgs[2] == "DEBUG")
            {
                askToSave = false;
            }
            if (askToSave)
            {
                DialogResult dialogResult = MessageBox.Show("Would you like to save your current game?", "Save", MessageBoxButtons.YesNoCancel);
                // Cancel aborts the whole load. No and Yes both stop running threads before the
                // file dialog, and Yes saves first.
                if (dialogResult != DialogResult.Yes)
                {
                    if (dialogResult == DialogResult.Cancel)
                    {
                        return;
                    }
                    this.SavePlayerConfiguration();
                    this.bBreakHere = true;
                    this.StopThreads();
                }
                else
                {
                    menuItemSave_Click(null, null);
                    bBreakHere = true;
                    this.SavePlayerConfiguration();
                    this.bBreakHere = true;
                    this.StopThreads();
                }
            }
            if (this.openSavedGameDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // bBreakHere and btnPause_Click both end a pending WaitForContinue loop. Threads are
            // stopped before the loaded game is replaced underneath them.
            this.bBreakHere = true;
            this.btnPause_Click(null, null);
            this.StopThreads();
            MemoryStream saveStream = new MemoryStream();
            CryptoStream cryptoStream = null;
            EncDec.Decrypt(this.openSavedGameDialog.FileName, ref saveStream, ref cryptoStream, this.strEncryptionKey);
            // Decrypt leaves cryptoStream null when it cannot read the file. bBreakHere is reset
            // so later WaitForContinue calls block again.
            if (cryptoStream == null)
            {
                MessageBox.Show("Sorry, this saved game is unreadable.");
                this.bBreakHere = false;
                return;
            }
            saveStream.Seek(0L, SeekOrigin.Begin);
            StreamReader saveReader = new StreamReader(saveStream);
            // Recorded before deserializing so that, right after loading, the current state
            // matches and no save prompt is shown. The reader is then rewound so the formatter
            // starts at byte 0.
            this.strLastSavedState = saveReader.ReadToEnd();
            saveReader.BaseStream.Seek(0L, SeekOrigin.Begin);
            BinaryFormatter saveFormatter = new BinaryFormatter();
            saveFormatter.Binder = new GameDataBinder();
            SaveData saveData;
            try
            {
                saveData = (SaveData)saveFormatter.Deserialize(saveReader.BaseStream);
            }
            catch
            {
                // Closed here because the normal close calls below are skipped on this path.
                cryptoStream.Close();
                MessageBox.Show("Sorry, this saved game is unreadable.");
                this.bBreakHere = false;
                return;
            }
            saveReader.Close();
            saveReader.Dispose();
            cryptoStream.Close();
            cryptoStream.Dispose();
            if (saveData.originalfilename != this.strGameFilePath)
            {
                DialogResult dialogResult = DialogResult.No;
                // With no game loaded the answer stays No, so the save's own game file is loaded
                // without asking.
                if (this.strGameFilePath != string.Empty)
                {
                    dialogResult = MessageBox.Show("This save is associated with the game file " + saveData.originalfilename + ".  Would you like to load the save with the currently loaded game?", "Save file mismatch", MessageBoxButtons.YesNoCancel);
                }
                switch (dialogResult)
                {
                    case DialogResult.Cancel:
                        {
                            return;
                        }
                    case DialogResult.No:
                        {
                            // Asks the user to locate a moved game file, prefilling the dialog
                            // with the old file name.
                            if (!File.Exists(saveData.originalfilename))
                            {
                                MessageBox.Show("Can not find the RAGS game " + saveData.originalfilename + ".  Please update the game file's location.", "Error loading RAGS game");
                                this.openGameDialog.FileName = Path.GetFileName(saveData.originalfilename);
                                if (this.openGameDialog.ShowDialog() != DialogResult.OK)
                                {
                                    return;
                                }
                                saveData.originalfilename = this.openGameDialog.FileName;
                            }
                            bool gameFailed = false;
                            try
                            {
                                this.strGameFilePath = saveData.originalfilename;
                                // DBName must be set before GetDBConnection and the Game
                                // constructor, which load from that database.
                                Game.DBName = saveData.originalfilename;
                                Game.GetDBConnection();
                                loadedGame = new Game(this.strGameFilePath);
                                GameObject.TheGame = loadedGame;
                                Character.TheGame = loadedGame;
                                // Pumps messages until the Game constructor reports its wait
                                // dialog is done. The snapshot below needs the lists fully loaded.
                                while (!Game.bDoneWithWaitDlg)
                                {
                                    Application.DoEvents();
                                }
                                BinaryFormatter snapshotFormatter = new BinaryFormatter();
                                this.restartData = new SaveData();
                                this.restartData.versionnumber = Game.ObjectVersionNumber;
                                this.restartData.originalfilename = this.strGameFilePath;
                                this.restartData.CharacterList = frmMain.loadedGame.CharacterList;
                                this.restartData.ObjectList = frmMain.loadedGame.ObjectList;
                                this.restartData.RoomList = frmMain.loadedGame.RoomList;
                                this.restartData.ThePlayer = frmMain.loadedGame.ThePlayer;
                                this.restartData.VariableList = frmMain.loadedGame.VariableList;
                                this.restartData.TimerList = frmMain.loadedGame.TimerList;
                                // Truncates the previous snapshot first. Without this, a shorter
                                // new snapshot would leave old bytes at the end of the stream.
                                this.restartStream.SetLength(0L);
                                snapshotFormatter.Serialize(this.restartStream, this.restartData);
                            }
                            catch
                            {
                                gameFailed = true;
                            }
                            // The database load failed, so the game file is read a second way: as
                            // an encrypted, BinaryFormatter-serialized Game using the same key as
                            // saves.
                            if (gameFailed)
                            {
                                MemoryStream gameStream = new MemoryStream();
                                CryptoStream gameCryptoStream = null;
                                EncDec.Decrypt(saveData.originalfilename, ref gameStream, ref gameCryptoStream, this.strEncryptionKey);
                                if (gameCryptoStream == null)
                                {
                                    MessageBox.Show("Sorry, this RAGS game file is unreadable.");
                                    return;
                                }
                                gameStream.Seek(0L, SeekOrigin.Begin);
                                frmMain.loadedGame = null;
                                if (frmMain.loadedGame == null)
                                {
                                    gameStream.Seek(0L, SeekOrigin.Begin);
                                    BinaryFormatter gameFormatter = new BinaryFormatter();
                                    gameFormatter.Binder = new GameDataBinder();
                                    try
                                    {
                                        frmMain.loadedGame = (Game)gameFormatter.Deserialize(gameStream);
                                    }
                                    catch
                                    {
                                        gameCryptoStream.Close();
                                        MessageBox.Show("Sorry, this RAGS game file is unreadable.");
                                        return;
                                    }
                                    GameObject.TheGame = frmMain.loadedGame;
                                    Character.TheGame = frmMain.loadedGame;
                                    this.TakeRestartSnapshot();
                                }
                                gameStream.Close();
                                gameStream.Dispose();
                                gameCryptoStream.Close();
                                gameCryptoStream.Dispose();
                            }
                            break;
                        }
                }
                if (this.menuItemOverrideFont.Checked)
                {
                    Font font = null;
                    try
                    {
                        // GetValue returns null when the key is missing and "None" when only the
                        // value is missing.
                        string text = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\Rags", "GameFont", "None");
                        if (text != null)
                        {
                            if (text != "None")
                            {
                                string[] array = text.Split(new string[]
                                {
                                    ","
                                }, StringSplitOptions.None);
                                // Skips fixed-length prefixes. For "[Font: Name=Arial, Size=10,
                                // ..." the 12 and 6 skipped characters leave "Arial" and "10". Any
                                // parse error falls back to Times New Roman 12.
                                font = new Font(array[0].Substring(12), (float)Convert.ToDouble(array[1].Substring(6)));
                            }
                            else
                            {
                                font = new Font("Times New Roman", 12f);
                            }
                        }
                        else
                        {
                            text = "None";
                            font = new Font("Times New Roman", 12f);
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
                    this.rtMain.Font = frmMain.loadedGame.GameFont;
                }
                this.ResolveRoomNamesToIds();
                frmMain.loadedGame.CorrectCommandAndConditions();
            }
            this.panel4.Enabled = true;
            // After the No branch, strGameFilePath was set to the save's file, so the lists are
            // replaced directly. After Yes, the paths still differ, and ApplySaveData merges the
            // save into the game that is already loaded.
            if (saveData.originalfilename == this.strGameFilePath)
            {
                this.strGameFilePath = saveData.originalfilename;
                frmMain.loadedGame.CharacterList = saveData.CharacterList;
                frmMain.loadedGame.ObjectList = saveData.ObjectList;
                frmMain.loadedGame.RoomList = saveData.RoomList;
                frmMain.loadedGame.ThePlayer = saveData.ThePlayer;
                frmMain.loadedGame.VariableList = saveData.VariableList;
                frmMain.loadedGame.TimerList = saveData.TimerList;
                frmMain.loadedGame.StatusBarItems = saveData.StatusBarList;
            }
            else
            {
                this.ApplySaveData(ref saveData);
            }

            this.Text = "Rapid Game Development System " + Path.GetFileName(saveData.originalfilename) + " " + Game.CurrentObjectVersionNumber;
            this.SetupStatusBarAndTimers();
            this.RefreshInventory();
            this.RefreshRoomObjects();
            this.SetPlayerPicture(frmMain.loadedGame.ThePlayer.PlayerPortrait, false);
            this.SetPlayerPicture(frmMain.loadedGame.ThePlayer.PlayerLayeredImage, true);
            this.RefreshRoom(true, false);
            if (frmMain.loadedGame.bgMusic != string.Empty)
            {
                object picture = frmMain.loadedGame.GetPictureByName(frmMain.loadedGame.bgMusic);
                if (picture != null)
                {
                    // Picture entries hold either an Image or a string. Only a string is usable as
                    // a media URL for background music.
                    string musicFile = picture as string;
                    if (musicFile != null)
                    {
                        this.axBackgroundMusic.URL = musicFile;
                    }
                }
            }
            // Re-arms WaitForContinue now that the new state is in place.
            this.bBreakHere = false;
        }
        private void QuickLoad()
        {
            try
            {
                this.bBreakHere = true;
                this.btnPause_Click(null, null);
                this.StopThreads();
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream cryptoStream = null;
                string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Rags");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                EncDec.Decrypt(Path.Combine(path, "QuickSave.rsv"), ref memoryStream, ref cryptoStream, this.strEncryptionKey);
                memoryStream.Seek(0L, SeekOrigin.Begin);
                StreamReader streamReader = new StreamReader(memoryStream);
                this.strLastSavedState = streamReader.ReadToEnd();
                streamReader.BaseStream.Seek(0L, SeekOrigin.Begin);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Binder = new GameDataBinder();
                // Unlike the menu load, any failure here lands in the outer catch and shows a
                // single error message.
                SaveData saveData = (SaveData)binaryFormatter.Deserialize(streamReader.BaseStream);
                streamReader.Close();
                streamReader.Dispose();
                cryptoStream.Close();
                cryptoStream.Dispose();
                if (saveData.originalfilename != this.strGameFilePath)
                {
                    DialogResult dialogResult = DialogResult.No;
                    if (this.strGameFilePath != string.Empty)
                    {
                        dialogResult = MessageBox.Show("This save is associated with the game file " + saveData.originalfilename + ".  Would you like to load the save with the currently loaded game?", "Save file mismatch", MessageBoxButtons.YesNoCancel);
                    }
                    switch (dialogResult)
                    {
                        case DialogResult.Cancel:
                            {
                                return;
                            }
                        case DialogResult.No:
                            {
                                if (!File.Exists(saveData.originalfilename))
                                {
                                    MessageBox.Show("Can not find the RAGS game " + saveData.originalfilename + ".  Please update the game file's location.", "Error loading RAGS game");
                                    this.openGameDialog.FileName = Path.GetFileName(saveData.originalfilename);
                                    if (this.openGameDialog.ShowDialog() != DialogResult.OK)
                                    {
                                        return;
                                    }
                                    saveData.originalfilename = this.openGameDialog.FileName;
                                }
                                bool gameFailed = false;
                                try
                                {
                                    this.strGameFilePath = saveData.originalfilename;
                                    Game.DBName = saveData.originalfilename;
                                    Game.GetDBConnection();
                                    loadedGame = new Game(this.strGameFilePath);
                                    GameObject.TheGame = loadedGame;
                                    Character.TheGame = loadedGame;
                                    while (!Game.bDoneWithWaitDlg)
                                    {
                                        Application.DoEvents();
                                    }
                                }
                                catch (Exception exc)
                                {
                                    gameFailed = true;
                                }
                                if (gameFailed)
                                {
                                    MemoryStream gameStream = new MemoryStream();
                                    CryptoStream gameCryptoStream = null;
                                    EncDec.Decrypt(saveData.originalfilename, ref gameStream, ref gameCryptoStream, this.strEncryptionKey);
                                    gameStream.Seek(0L, SeekOrigin.Begin);
                                    frmMain.loadedGame = null;
                                    if (frmMain.loadedGame == null)
                                    {
                                        gameStream.Seek(0L, SeekOrigin.Begin);
                                        BinaryFormatter gameFormatter = new BinaryFormatter();
                                        gameFormatter.Binder = new GameDataBinder();
                                        frmMain.loadedGame = (Game)gameFormatter.Deserialize(gameStream);
                                        GameObject.TheGame = loadedGame;
                                        Character.TheGame = loadedGame;
                                    }
                                    gameStream.Close();
                                    gameStream.Dispose();
                                    gameCryptoStream.Close();
                                    gameCryptoStream.Dispose();
                                }
                                // Taken after either load path, so a restart returns to the state
                                // of the game file that was just loaded.
                                this.TakeRestartSnapshot();
                                break;
                            }
                    }
                    if (this.menuItemOverrideFont.Checked)
                    {
                        Font font = null;
                        try
                        {
                            string text = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\Rags", "GameFont", "None");
                            if (text != null)
                            {
                                if (text != "None")
                                {
                                    string[] array = text.Split(new string[]
                                    {
                                        ","
                                    }, StringSplitOptions.None);
                                    font = new Font(array[0].Substring(12), (float)Convert.ToDouble(array[1].Substring(6)));
                                }
                                else
                                {
                                    font = new Font("Times New Roman", 12f);
                                }
                            }
                            else
                            {
                                text = "None";
                                font = new Font("Times New Roman", 12f);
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
                        this.rtMain.Font = frmMain.loadedGame.GameFont;
                    }
                    this.ResolveRoomNamesToIds();
                    frmMain.loadedGame.CorrectCommandAndConditions();
                }
                this.panel4.Enabled = true;
                if (saveData.originalfilename == this.strGameFilePath)
                {
                    this.strGameFilePath = saveData.originalfilename;
                    frmMain.loadedGame.CharacterList = saveData.CharacterList;
                    frmMain.loadedGame.ObjectList = saveData.ObjectList;
                    frmMain.loadedGame.RoomList = saveData.RoomList;
                    frmMain.loadedGame.ThePlayer = saveData.ThePlayer;
                    frmMain.loadedGame.VariableList = saveData.VariableList;
                    frmMain.loadedGame.TimerList = saveData.TimerList;
                    frmMain.loadedGame.StatusBarItems = saveData.StatusBarList;
                }
                else
                {
                    this.ApplySaveData(ref saveData);
                }
                this.Text = "Rapid Game Development System " + Path.GetFileName(saveData.originalfilename) + " " + Game.CurrentObjectVersionNumber;
                this.SetupStatusBarAndTimers();
                this.RefreshInventory();
                this.RefreshRoomObjects();
                this.SetPlayerPicture(frmMain.loadedGame.ThePlayer.PlayerPortrait, false);
                this.SetPlayerPicture(frmMain.loadedGame.ThePlayer.PlayerLayeredImage, true);
                this.RefreshRoom(true, false);
                if (frmMain.loadedGame.bgMusic != string.Empty)
                {
                    object picture = frmMain.loadedGame.GetPictureByName(frmMain.loadedGame.bgMusic);
                    if (picture != null)
                    {
                        string musicFile = picture as string;
                        if (musicFile != null)
                        {
                            this.axBackgroundMusic.URL = musicFile;
                        }
                    }
                }
                TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, "Quickloaded...\r\n", Color.Black, FontStyle.Bold);
                this.bBreakHere = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error trying to quickload:" + ex.Message);
            }
        }

        private void picPlayer_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.cmDynamic.Items.Clear();
                if (frmMain.loadedGame != null)
                {
                    this.AddDynamicActionsToPopup(frmMain.loadedGame.ThePlayer.Actions, "None", null);
                    // Records which target the popup was opened for, alongside the actions added
                    // to it.
                    this.menuTarget = MenuTarget.Player;
                    this.cmDynamic.Show(this.picPlayer, e.X, e.Y);
                }
            }
        }
        private void menuItemAbout_Click(object sender, EventArgs e)
        {
            AboutBox aboutBox = new AboutBox();
            aboutBox.ShowDialog();
        }

        private void menuItemExit_Click(object sender, EventArgs e)
        {this.Close();}
        private void openSavedGameDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Player configuration is saved on every close, before any prompt can cancel it.
            this.SavePlayerConfiguration();
            bool askToSave = true;
            // The comparison only runs once a save or load has recorded a state. Until then the
            // prompt is shown unless debugging or quitting.
            if (this.strLastSavedState != string.Empty)
            {
                if (frmMain.loadedGame != null)
                {
                    SaveData serializationObject = new SaveData
                    {
                        versionnumber = Game.ObjectVersionNumber,
                        originalfilename = this.strGameFilePath,
                        CharacterList = frmMain.loadedGame.CharacterList,
                        ObjectList = frmMain.loadedGame.ObjectList,
                        RoomList = frmMain.loadedGame.RoomList,
                        ThePlayer = frmMain.loadedGame.ThePlayer,
                        VariableList = frmMain.loadedGame.VariableList,
                        TimerList = frmMain.loadedGame.TimerList,
                        StatusBarList = frmMain.loadedGame.StatusBarItems
                    };
                    MemoryStream memoryStream = new MemoryStream();
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(memoryStream, serializationObject);
                    memoryStream.Seek(0L, SeekOrigin.Begin);
                    StreamReader streamReader = new StreamReader(memoryStream);
                    string strA = streamReader.ReadToEnd();
                    if (string.Compare(this.strLastSavedState, strA) == 0)
                    {
                        askToSave = false;
                    }
                    streamReader.Close();
                    streamReader.Dispose();
                    memoryStream.Close();
                    memoryStream.Dispose();
                }
                else
                {
                    askToSave = false;
                }
            }
            string[] commandLineArgs = System.Environment.GetCommandLineArgs();
            if (this.bQuitting || commandLineArgs.Length >= 3 && commandLineArgs[2] == "DEBUG")
            {
                askToSave = false;
            }
            if (askToSave)
            {
                DialogResult dialogResult = MessageBox.Show("Would you like to save your game before exiting?", "Save", MessageBoxButtons.YesNoCancel);
                if (dialogResult != DialogResult.Yes)
                {
                    if (dialogResult == DialogResult.Cancel)
                    {
                        // Keeps the form open, with threads still running.
                        e.Cancel = true;
                    }
                    else
                    {
                        this.SavePlayerConfiguration();
                        this.bBreakHere = true;
                        this.StopThreads();
                    }
                }
                else
                {
                    this.menuItemSave_Click(null, null);
                    this.bBreakHere = true;
                    this.bBreakHere = true;
                    this.StopThreads();
                }
            }
            else
            {
                this.StopThreads();
            }
            if (frmMain.loadedGame != null)
            {
                foreach (GamePicture gamePicture in frmMain.loadedGame.PictureList)
                {
                    // Deletes every temp file whose name ends with a picture name. Files still in
                    // use are skipped, and the close goes on.
                    string[] files = Directory.GetFiles(Path.GetTempPath(), "*" + gamePicture.TheName);
                    for (int i = 0; i < files.Length; i++)
                    {
                        string text = files[i];
                        try
                        {
                            System.IO.File.Delete(text);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
        private void frmMain_Load(object sender, EventArgs e)
        {  
            this.LoadPlayerConfiguration();
            // Every Encrypt and Decrypt call here uses this key. Changing it leaves existing saves
            // and quick saves unreadable.
            this.strEncryptionKey = ("²µ±±³àòå²²");
            string text = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\Rags", "CheckForUpdates", "true");
            if (text == null)
            {
                text = "true";
            }
            if (string.Compare(text, "true", true) == 0)
            {
                // Runs on a pool thread so the network check cannot hold up the form. The result
                // comes back only through the static bUpdateAvailable flag, which updateTimer_Tick
                // polls on the UI thread.
                System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(frmMain.CheckForNewerVersion), frmMain.loadedGame);
                this.menuItemCheckUpdates.Checked = true;
            }
            else
            {
                this.menuItemCheckUpdates.Checked = false;
            }
            // A missing value defaults to "true", but a missing key (null) counts as "false".
            text = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\Rags", "OverrideGameFont", "true");
            if (text == null)
            {
                text = "false";
            }
            if (string.Compare(text, "true", true) == 0)
            {
                this.menuItemOverrideFont.Checked = true;
                return;
            }
            this.menuItemOverrideFont.Checked = false;
        }
        private static void CheckForNewerVersion(object state)
        {
            try
            {
                CheckUpdates checkUpdates = new CheckUpdates();
                // Version compares each number in turn, so "3.0.10" is newer than "3.0.9", where a
                // string comparison would say otherwise. A malformed or failed check is swallowed
                // and just leaves the flag unset.
                Version latestVersion = new Version(checkUpdates.CheckVersion());
                Version thisVersion = new Version(Game.ObjectVersionNumber);
                if (latestVersion > thisVersion)
                {
                    frmMain.bUpdateAvailable = true;
                }
            }
            catch
            {
            }
        }
        private void updateTimer_Tick(object sender, EventArgs e)
        {
            if (frmMain.bUpdateAvailable)
            {
                frmMain.bUpdateAvailable = false;
                // The flag is cleared before the modal box, because timer ticks keep firing while
                // it is open and would otherwise prompt again.
                if (MessageBox.Show("There is a newer version of the Rags Suite available.  Would you like to update now?", "Update Available", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    System.Diagnostics.Process.Start("IEXPLORE.EXE", "http://www.adventure-suite.example/Downloads.aspx");
                }
            }
        }
        private void menuItemCheckUpdates_Click(object sender, EventArgs e)
        {
            this.menuItemCheckUpdates.Checked = !this.menuItemCheckUpdates.Checked;
            if (!this.menuItemCheckUpdates.Checked)
            {
                // Stored as a string; frmMain_Load compares it case-insensitively on the next
                // start.
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\Rags", "CheckForUpdates", "false");
                return;
            }
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\Rags", "CheckForUpdates", "true");
        }
        private void WaitForContinue()
        {
            // Only the continue button stays usable while waiting. btnPause_Click re-enables the
            // other controls.
            this.btnPause.Enabled = true;
            this.btnPause.Focus();
            this.scStatusBar.Enabled = false;
            this.pbMainPic.Enabled = false;
            this.pbRoomThumb.Enabled = false;
            this.picPlayer.Enabled = false;
            // Blocks until the continue button is clicked (btnPause_Click disables it) or a load
            // sets bBreakHere. DoEvents keeps the UI responsive, so other handlers can run during
            // the wait. The 50 ms sleep keeps the loop from spinning the CPU.
            while (this.btnPause.Enabled && !this.bBreakHere)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }
        /// <summary>
        /// Also called with null arguments by the load paths to release a pending wait.
        /// </summary>
        private void btnPause_Click(object sender, EventArgs e)
        {
            this.pbMainPic.Enabled = true;
            this.btnPause.Enabled = false;
            this.scStatusBar.Enabled = true;
            this.pbRoomThumb.Enabled = true;
            this.picPlayer.Enabled = true;
        }
        private void SetPlayerPicture(string imageName, bool layered)
        {
            // An empty name leaves the current picture untouched. An unknown name clears both
            // images.
            if (imageName != string.Empty)
            {
                imageName = frmMain.loadedGame.PerformTextReplacements(imageName, null, string.Empty);
                object picture = frmMain.loadedGame.GetPictureByName(imageName);
                if (picture != null)
                {
                    // A non-Image entry is treated as a media URL and shown in the player control
                    // instead of the picture box.
                    Image image = picture as Image;
                    if (image == null)
                    {
                        this.axPlayerPortrait.Visible = true;
                        this.picPlayer.Visible = false;
                        this.axPlayerPortrait.URL = picture as string;
                    }
                    else
                    {
                        this.axPlayerPortrait.Visible = false;
                        this.picPlayer.Visible = true;
                        // The layered image is drawn as the foreground over the portrait in
                        // BackgroundImage. Only the portrait records its GamePicture in Tag.
                        if (layered)
                        {
                            this.picPlayer.Image = image;
                        }
                        else
                        {
                            this.picPlayer.Tag = frmMain.loadedGame.GetGamePictureByName(imageName);
                            this.picPlayer.BackgroundImage = image;
                        }
                    }
                }
                else
                {
                    this.axPlayerPortrait.Visible = false;
                    this.picPlayer.Visible = true;
                    this.picPlayer.Image = null;
                    this.picPlayer.BackgroundImage = null;
                }
            }
        }
        private void menuItemTranscript_Click(object sender, EventArgs e)
        {
            if (this.saveTranscriptDialog.ShowDialog() == DialogResult.OK)
            {
                this.rtMain.SaveFile(this.saveTranscriptDialog.FileName);
            }
        }
        private void frmMain_Shown(object sender, EventArgs e)
        {
            string[] commandLineArgs = System.Environment.GetCommandLineArgs();
            if (commandLineArgs.Length > 1)
            {
                string text = commandLineArgs[1];
                if (text != null)
                {
                    this.panel4.Enabled = true;
                    // The path is recorded even when the file is missing, so later save
                    // comparisons use it.
                    this.strGameFilePath = text;
                    if (File.Exists(text))
                    {
                        this.LoadGame(text);
                        this.SetupStatusBarAndTimers();
                        this.RefreshStatusBar();
                    }
                    else
                    {
                        MessageBox.Show("Sorry, unable to locate the game " + text + ".  Please ensure the file exists and try again.");
                    }
                }
                if (commandLineArgs.Length > 2 && commandLineArgs[2] == "DEBUG" && this.debugDataForm != null)
                {
                    if (this.strDebugFrmHeight != string.Empty)
                    {
                        // Empty strings mean no saved geometry. A non-numeric value makes
                        // Convert.ToInt32 throw.
                        this.debugDataForm.Height = Convert.ToInt32(this.strDebugFrmHeight);
                    }
                    if (this.strDebugFrmLeft != string.Empty)
                    {
                        this.debugDataForm.Left = Convert.ToInt32(this.strDebugFrmLeft);
                    }
                    if (this.strDebugFrmTop != string.Empty)
                    {
                        this.debugDataForm.Top = Convert.ToInt32(this.strDebugFrmTop);
                    }
                    if (this.strDebugFrmWidth != string.Empty)
                    {
                        this.debugDataForm.Width = Convert.ToInt32(this.strDebugFrmWidth);
                    }
                }
            }
        }
        private void pbRoomThumb_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.cmDynamic.Items.Clear();
                if (frmMain.loadedGame != null)
                {
                    this.AddDynamicActionsToPopup(frmMain.loadedGame.ThePlayer.CurrentRoom.Actions, "None", null);
                    this.menuTarget = MenuTarget.Room;
                    this.cmDynamic.Show(this.pbRoomThumb, e.X, e.Y);
                }
            }
        }
        private void lblCurrentRoom_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.cmDynamic.Items.Clear();
                if (frmMain.loadedGame != null)
                {
                    // Same as pbRoomThumb_MouseDown, but the popup is anchored to the room label.
                    this.AddDynamicActionsToPopup(frmMain.loadedGame.ThePlayer.CurrentRoom.Actions, "None", null);
                    this.menuTarget = MenuTarget.Room;
                    this.cmDynamic.Show(this.lblCurrentRoom, e.X, e.Y);
                }
            }
        }
        private void RoomActionMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            Action action = toolStripMenuItem.Tag as Action;
            if (action != null)
            {
                // The turn is counted before the action runs. Timers and status refresh happen
                // only when RunAction returns true.
                this.IncrementTurnCount();
                TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, "Room: " + frmMain.loadedGame.ThePlayer.CurrentRoom.GetName() + " - " + toolStripMenuItem.Text + "\r\n", Color.Black, FontStyle.Bold);
                if (this.RunAction(ref action, null))
                {
                    // The skip flag is consumed here, so it suppresses timers for one turn only.
                    if (frmMain.bSkipTurnTimers)
                    {
                        frmMain.bSkipTurnTimers = false;
                    }
                    else
                    {
                        this.RunTimers();
                        this.RefreshStatusBar();
                    }
                    this.UpdateActionIcons();
                    this.RefreshInventory();
                    this.RefreshRoomObjects();
                    this.RefreshCharacterListSilently();
                }
            }
        }
        private void menuItemQuickHelp_Click(object sender, EventArgs e)
        {
            QuickHelp quickHelp = new QuickHelp();
            quickHelp.ShowDialog();
        }
        private void pbN_MouseHover(object sender, EventArgs e)
        {
        }
        private void pbIn_Click(object sender, EventArgs e)
        {
            if (frmMain.loadedGame != null)
            {
                this.IncrementTurnCount();
                // bCancelMove is cleared before the leave events, which may set it to stop the
                // move. moveDirection is set before those events run, and it is reset to None on
                // every exit path.
                this.bCancelMove = false;
                this.moveDirection = Exit.Directions.In;
                TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.loadedGame, "In\r\n", Color.Black, FontStyle.Bold);
                if (frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime)
                {
                    this.RunRoomEventActions("<<On Player Leave>>");
                    if (this.bCancelMove)
                    {
                        this.moveDirection = Exit.Directions.None;
                        return;
                    }
                }
                else
                {
                    // The flag is set before the first-time event runs, so that event fires once.
                    // On a first exit, both leave events run.
                    frmMain.loadedGame.ThePlayer.CurrentRoom.bLeaveFirstTime = true;
                    this.RunRoomEventActions("<<On Player Leave First Time>>");
                    this.RunRoomEventActions("<<On Player Leave>>");
                    if (this.bCancelMove)
                    {
                        this.moveDirection = Exit.Directions.None;
                        return;
                    }
                }
                frmMain.loadedGame.MovePlayer(Exit.Directions.In);
                this.RefreshRoom(true, true);
                this.moveDirection = Exit.Directions.None;
            }
        }
    }
}
