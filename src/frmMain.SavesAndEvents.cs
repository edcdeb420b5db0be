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
        private void method_41()
        {
            try
            {
                string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Rags");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                string path2 = Path.Combine(path, "QuickSave.rsv");
                SaveData saveData2 = new SaveData();
                saveData2.versionnumber = Game.ObjectVersionNumber;
                saveData2.originalfilename = this.string_2;
                saveData2.CharacterList = game_0.CharacterList;
                saveData2.ObjectList = game_0.ObjectList;
                saveData2.RoomList = game_0.RoomList;
                saveData2.ThePlayer = game_0.ThePlayer;
                saveData2.VariableList = game_0.VariableList;
                saveData2.TimerList = game_0.TimerList;
                saveData2.StatusBarList = game_0.StatusBarItems;
                if (System.IO.File.Exists(path2))
                {
                    System.IO.File.Copy(path2, path2 + ".bak", true);
                    System.IO.File.Delete(path2);
                }
                string tempFileName = Path.GetTempFileName();
                StreamWriter streamWriter = new StreamWriter(tempFileName);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(streamWriter.BaseStream, saveData2);
                streamWriter.Close();
                this.string_7 = System.IO.File.ReadAllText(tempFileName);
                EncDec.Encrypt(tempFileName, path2, this.string_0);
                System.IO.File.Delete(tempFileName);
                TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.game_0, "Quicksave...\r\n", Color.Black, FontStyle.Bold);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error saving game." + ex.Message);
            }
        }

        private void menuItem_4_Click(object sender, EventArgs e)
        {
            bool flag = true;
            if (frmMain.game_0 == null)
            {
                flag = false;
            }
            else
            {
                SaveData serializationObject = new SaveData
                {
                    versionnumber = Game.ObjectVersionNumber,
                    originalfilename = this.string_2,
                    CharacterList = frmMain.game_0.CharacterList,
                    ObjectList = frmMain.game_0.ObjectList,
                    RoomList = frmMain.game_0.RoomList,
                    ThePlayer = frmMain.game_0.ThePlayer,
                    VariableList = frmMain.game_0.VariableList,
                    TimerList = frmMain.game_0.TimerList,
                    StatusBarList = frmMain.game_0.StatusBarItems
                };
                MemoryStream memoryStream = new MemoryStream();
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(memoryStream, serializationObject);
                memoryStream.Seek(0L, SeekOrigin.Begin);
                StreamReader streamReader = new StreamReader(memoryStream);
                string strA = streamReader.ReadToEnd();
                if (string.Compare(this.string_7, strA) == 0)
                {
                    flag = false;
                }
                streamReader.Close();
                streamReader.Dispose();
                memoryStream.Close();
                memoryStream.Dispose();
            }
            string[] commandLineArgs = System.Environment.GetCommandLineArgs();
            if (commandLineArgs.Length >= 3 && commandLineArgs[2] == "DEBUG")
            {
                flag = false;
            }
            if (flag)
            {
                DialogResult dialogResult = MessageBox.Show("Would you like to save your current game?", "Save", MessageBoxButtons.YesNoCancel);
                if (dialogResult != DialogResult.Yes)
                {
                    if (dialogResult == DialogResult.Cancel)
                    {
                        return;
                    }
                    this.SavePlayerConfiguration();
                    this.bool_5 = true;
                    this.StopThreads();
                }
                else
                {
                    menuItem_3_Click(null, null);
                    bool_5 = true;
                    this.SavePlayerConfiguration();
                    this.bool_5 = true;
                    this.StopThreads();
                }
            }
            if (this.openFileDialog_1.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            this.bool_5 = true;
            this.btnPause_Click(null, null);
            this.StopThreads();
            MemoryStream memoryStream2 = new MemoryStream();
            CryptoStream cryptoStream = null;
            EncDec.Decrypt(this.openFileDialog_1.FileName, ref memoryStream2, ref cryptoStream, this.string_0);
            if (cryptoStream == null)
            {
                MessageBox.Show("Sorry, this saved game is unreadable.");
                this.bool_5 = false;
                return;
            }
            memoryStream2.Seek(0L, SeekOrigin.Begin);
            StreamReader streamReader2 = new StreamReader(memoryStream2);
            this.string_7 = streamReader2.ReadToEnd();
            streamReader2.BaseStream.Seek(0L, SeekOrigin.Begin);
            BinaryFormatter binaryFormatter2 = new BinaryFormatter();
            binaryFormatter2.Binder = new GameDataBinder();
            SaveData saveData;
            try
            {
                saveData = (SaveData)binaryFormatter2.Deserialize(streamReader2.BaseStream);
            }
            catch
            {
                cryptoStream.Close();
                MessageBox.Show("Sorry, this saved game is unreadable.");
                this.bool_5 = false;
                return;
            }
            streamReader2.Close();
            streamReader2.Dispose();
            cryptoStream.Close();
            cryptoStream.Dispose();
            if (saveData.originalfilename != this.string_2)
            {
                DialogResult dialogResult = DialogResult.No;
                if (this.string_2 != string.Empty)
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
                                this.openFileDialog_0.FileName = Path.GetFileName(saveData.originalfilename);
                                if (this.openFileDialog_0.ShowDialog() != DialogResult.OK)
                                {
                                    return;
                                }
                                saveData.originalfilename = this.openFileDialog_0.FileName;
                            }
                            bool flag2 = false;
                            try
                            {
                                this.string_2 = saveData.originalfilename;
                                Game.DBName = saveData.originalfilename;
                                Game.GetDBConnection();
                                game_0 = new Game(this.string_2);
                                GameObject.TheGame = game_0;
                                Character.TheGame = game_0;
                                while (!Game.bDoneWithWaitDlg)
                                {
                                    Application.DoEvents();
                                }
                                BinaryFormatter binaryFormatter4 = new BinaryFormatter();
                                this.saveData_1 = new SaveData();
                                this.saveData_1.versionnumber = Game.ObjectVersionNumber;
                                this.saveData_1.originalfilename = this.string_2;
                                this.saveData_1.CharacterList = frmMain.game_0.CharacterList;
                                this.saveData_1.ObjectList = frmMain.game_0.ObjectList;
                                this.saveData_1.RoomList = frmMain.game_0.RoomList;
                                this.saveData_1.ThePlayer = frmMain.game_0.ThePlayer;
                                this.saveData_1.VariableList = frmMain.game_0.VariableList;
                                this.saveData_1.TimerList = frmMain.game_0.TimerList;
                                this.memoryStream_1.SetLength(0L);
                                binaryFormatter4.Serialize(this.memoryStream_1, this.saveData_1);
                            }
                            catch
                            {
                                flag2 = true;
                            }
                            if (flag2)
                            {
                                MemoryStream memoryStream3 = new MemoryStream();
                                CryptoStream cryptoStream3 = null;
                                EncDec.Decrypt(saveData.originalfilename, ref memoryStream3, ref cryptoStream3, this.string_0);
                                if (cryptoStream3 == null)
                                {
                                    MessageBox.Show("Sorry, this RAGS game file is unreadable.");
                                    return;
                                }
                                memoryStream3.Seek(0L, SeekOrigin.Begin);
                                frmMain.game_0 = null;
                                if (frmMain.game_0 == null)
                                {
                                    memoryStream3.Seek(0L, SeekOrigin.Begin);
                                    BinaryFormatter binaryFormatter3 = new BinaryFormatter();
                                    binaryFormatter3.Binder = new GameDataBinder();
                                    try
                                    {
                                        frmMain.game_0 = (Game)binaryFormatter3.Deserialize(memoryStream3);
                                    }
                                    catch
                                    {
                                        cryptoStream3.Close();
                                        MessageBox.Show("Sorry, this RAGS game file is unreadable.");
                                        return;
                                    }
                                    GameObject.TheGame = frmMain.game_0;
                                    Character.TheGame = frmMain.game_0;
                                    this.TakeRestartSnapshot();
                                }
                                memoryStream3.Close();
                                memoryStream3.Dispose();
                                cryptoStream3.Close();
                                cryptoStream3.Dispose();
                            }
                            break;
                        }
                }
                if (this.menuItem_14.Checked)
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
                    this.rtMain.Font = frmMain.game_0.GameFont;
                }
                this.method_40();
                frmMain.game_0.CorrectCommandAndConditions();
            }
            this.panel4.Enabled = true;
            if (saveData.originalfilename == this.string_2)
            {
                this.string_2 = saveData.originalfilename;
                frmMain.game_0.CharacterList = saveData.CharacterList;
                frmMain.game_0.ObjectList = saveData.ObjectList;
                frmMain.game_0.RoomList = saveData.RoomList;
                frmMain.game_0.ThePlayer = saveData.ThePlayer;
                frmMain.game_0.VariableList = saveData.VariableList;
                frmMain.game_0.TimerList = saveData.TimerList;
                frmMain.game_0.StatusBarItems = saveData.StatusBarList;
            }
            else
            {
                this.ApplySaveData(ref saveData);
            }

            this.Text = "Rapid Game Development System " + Path.GetFileName(saveData.originalfilename) + " " + Game.CurrentObjectVersionNumber;
            this.SetupStatusBarAndTimers();
            this.RefreshInventory();
            this.RefreshRoomObjects();
            this.method_45(frmMain.game_0.ThePlayer.PlayerPortrait, false);
            this.method_45(frmMain.game_0.ThePlayer.PlayerLayeredImage, true);
            this.RefreshRoom(true, false);
            if (frmMain.game_0.bgMusic != string.Empty)
            {
                object objectValue = frmMain.game_0.GetPictureByName(frmMain.game_0.bgMusic);
                if (objectValue != null)
                {
                    object objectValue2 = objectValue as string;
                    if (objectValue2 != null)
                    {
                        this.axBackgroundMusic.URL = (string)objectValue2;
                    }
                }
            }
            this.bool_5 = false;
        }
        private void method_42()
        {
            try
            {
                this.bool_5 = true;
                this.btnPause_Click(null, null);
                this.StopThreads();
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream cryptoStream = null;
                string path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Rags");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                EncDec.Decrypt(Path.Combine(path, "QuickSave.rsv"), ref memoryStream, ref cryptoStream, this.string_0);
                memoryStream.Seek(0L, SeekOrigin.Begin);
                StreamReader streamReader = new StreamReader(memoryStream);
                this.string_7 = streamReader.ReadToEnd();
                streamReader.BaseStream.Seek(0L, SeekOrigin.Begin);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Binder = new GameDataBinder();
                SaveData saveData = (SaveData)binaryFormatter.Deserialize(streamReader.BaseStream);
                streamReader.Close();
                streamReader.Dispose();
                cryptoStream.Close();
                cryptoStream.Dispose();
                if (saveData.originalfilename != this.string_2)
                {
                    DialogResult dialogResult = DialogResult.No;
                    if (this.string_2 != string.Empty)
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
                                    this.openFileDialog_0.FileName = Path.GetFileName(saveData.originalfilename);
                                    if (this.openFileDialog_0.ShowDialog() != DialogResult.OK)
                                    {
                                        return;
                                    }
                                    saveData.originalfilename = this.openFileDialog_0.FileName;
                                }
                                bool flag2 = false;
                                try
                                {
                                    this.string_2 = saveData.originalfilename;
                                    Game.DBName = saveData.originalfilename;
                                    Game.GetDBConnection();
                                    game_0 = new Game(this.string_2);
                                    GameObject.TheGame = game_0;
                                    Character.TheGame = game_0;
                                    while (!Game.bDoneWithWaitDlg)
                                    {
                                        Application.DoEvents();
                                    }
                                }
                                catch (Exception exc)
                                {
                                    flag2 = true;
                                }
                                if (flag2)
                                {
                                    MemoryStream memoryStream3 = new MemoryStream();
                                    CryptoStream cryptoStream3 = null;
                                    EncDec.Decrypt(saveData.originalfilename, ref memoryStream3, ref cryptoStream3, this.string_0);
                                    memoryStream3.Seek(0L, SeekOrigin.Begin);
                                    frmMain.game_0 = null;
                                    if (frmMain.game_0 == null)
                                    {
                                        memoryStream3.Seek(0L, SeekOrigin.Begin);
                                        BinaryFormatter binaryFormatter3 = new BinaryFormatter();
                                        binaryFormatter3.Binder = new GameDataBinder();
                                        frmMain.game_0 = (Game)binaryFormatter3.Deserialize(memoryStream3);
                                        GameObject.TheGame = game_0;
                                        Character.TheGame = game_0;
                                    }
                                    memoryStream3.Close();
                                    memoryStream3.Dispose();
                                    cryptoStream3.Close();
                                    cryptoStream3.Dispose();
                                }
                                this.TakeRestartSnapshot();
                                break;
                            }
                    }
                    if (this.menuItem_14.Checked)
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
                        this.rtMain.Font = frmMain.game_0.GameFont;
                    }
                    this.method_40();
                    frmMain.game_0.CorrectCommandAndConditions();
                }
                this.panel4.Enabled = true;
                if (saveData.originalfilename == this.string_2)
                {
                    this.string_2 = saveData.originalfilename;
                    frmMain.game_0.CharacterList = saveData.CharacterList;
                    frmMain.game_0.ObjectList = saveData.ObjectList;
                    frmMain.game_0.RoomList = saveData.RoomList;
                    frmMain.game_0.ThePlayer = saveData.ThePlayer;
                    frmMain.game_0.VariableList = saveData.VariableList;
                    frmMain.game_0.TimerList = saveData.TimerList;
                    frmMain.game_0.StatusBarItems = saveData.StatusBarList;
                }
                else
                {
                    this.ApplySaveData(ref saveData);
                }
                this.Text = "Rapid Game Development System " + Path.GetFileName(saveData.originalfilename) + " " + Game.CurrentObjectVersionNumber;
                this.SetupStatusBarAndTimers();
                this.RefreshInventory();
                this.RefreshRoomObjects();
                this.method_45(frmMain.game_0.ThePlayer.PlayerPortrait, false);
                this.method_45(frmMain.game_0.ThePlayer.PlayerLayeredImage, true);
                this.RefreshRoom(true, false);
                if (frmMain.game_0.bgMusic != string.Empty)
                {
                    object objectValue = frmMain.game_0.GetPictureByName(frmMain.game_0.bgMusic);
                    if (objectValue != null)
                    {
                        object objectValue2 = objectValue as string;
                        if (objectValue2 != null)
                        {
                            this.axBackgroundMusic.URL = (string)objectValue2;
                        }
                    }
                }
                TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.game_0, "Quickloaded...\r\n", Color.Black, FontStyle.Bold);
                this.bool_5 = false;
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
                if (frmMain.game_0 != null)
                {
                    this.method_37(frmMain.game_0.ThePlayer.Actions, "None", null);
                    this.enum1_0 = Enum1.const_1;
                    this.cmDynamic.Show(this.picPlayer, e.X, e.Y);
                }
            }
        }
        private void menuItem_6_Click(object sender, EventArgs e)
        {
            AboutBox aboutBox = new AboutBox();
            aboutBox.ShowDialog();
        }

        private void menuItem_2_Click(object sender, EventArgs e)
        {this.Close();}
        private void openFileDialog_1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }
        private void method_43(object sender, EventArgs e)
        {
        }
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.SavePlayerConfiguration();
            bool flag = true;
            if (this.string_7 != string.Empty)
            {
                if (frmMain.game_0 != null)
                {
                    SaveData serializationObject = new SaveData
                    {
                        versionnumber = Game.ObjectVersionNumber,
                        originalfilename = this.string_2,
                        CharacterList = frmMain.game_0.CharacterList,
                        ObjectList = frmMain.game_0.ObjectList,
                        RoomList = frmMain.game_0.RoomList,
                        ThePlayer = frmMain.game_0.ThePlayer,
                        VariableList = frmMain.game_0.VariableList,
                        TimerList = frmMain.game_0.TimerList,
                        StatusBarList = frmMain.game_0.StatusBarItems
                    };
                    MemoryStream memoryStream = new MemoryStream();
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(memoryStream, serializationObject);
                    memoryStream.Seek(0L, SeekOrigin.Begin);
                    StreamReader streamReader = new StreamReader(memoryStream);
                    string strA = streamReader.ReadToEnd();
                    if (string.Compare(this.string_7, strA) == 0)
                    {
                        flag = false;
                    }
                    streamReader.Close();
                    streamReader.Dispose();
                    memoryStream.Close();
                    memoryStream.Dispose();
                }
                else
                {
                    flag = false;
                }
            }
            string[] commandLineArgs = System.Environment.GetCommandLineArgs();
            if (this.bQuitting || commandLineArgs.Length >= 3 && commandLineArgs[2] == "DEBUG")
            {
                flag = false;
            }
            if (flag)
            {
                DialogResult dialogResult = MessageBox.Show("Would you like to save your game before exiting?", "Save", MessageBoxButtons.YesNoCancel);
                if (dialogResult != DialogResult.Yes)
                {
                    if (dialogResult == DialogResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                    else
                    {
                        this.SavePlayerConfiguration();
                        this.bool_5 = true;
                        this.StopThreads();
                    }
                }
                else
                {
                    this.menuItem_3_Click(null, null);
                    this.bool_5 = true;
                    this.bool_5 = true;
                    this.StopThreads();
                }
            }
            else
            {
                this.StopThreads();
            }
            if (frmMain.game_0 != null)
            {
                foreach (GamePicture gamePicture in frmMain.game_0.PictureList)
                {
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
            this.string_0 = ("²µ±±³àòå²²");
            string text = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\Rags", "CheckForUpdates", "true");
            if (text == null)
            {
                text = "true";
            }
            if (string.Compare(text, "true", true) == 0)
            {
                System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(frmMain.smethod_0), frmMain.game_0);
                this.menuItem_8.Checked = true;
            }
            else
            {
                this.menuItem_8.Checked = false;
            }
            text = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\Rags", "OverrideGameFont", "true");
            if (text == null)
            {
                text = "false";
            }
            if (string.Compare(text, "true", true) == 0)
            {
                this.menuItem_14.Checked = true;
                return;
            }
            this.menuItem_14.Checked = false;
        }
        private static void smethod_0(object state)
        {
            try
            {
                CheckUpdates checkUpdates = new CheckUpdates();
                Version version = new Version(checkUpdates.CheckVersion());
                Version version2 = new Version(Game.ObjectVersionNumber);
                if (version > version2)
                {
                    frmMain.bool_0 = true;
                }
            }
            catch
            {
            }
        }
        private void timer_0_Tick(object sender, EventArgs e)
        {
            if (frmMain.bool_0)
            {
                frmMain.bool_0 = false;
                if (MessageBox.Show("There is a newer version of the Rags Suite available.  Would you like to update now?", "Update Available", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    System.Diagnostics.Process.Start("IEXPLORE.EXE", "http://www.adventure-suite.example/Downloads.aspx");
                }
            }
        }
        private void menuItem_8_Click(object sender, EventArgs e)
        {
            this.menuItem_8.Checked = !this.menuItem_8.Checked;
            if (!this.menuItem_8.Checked)
            {
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\Rags", "CheckForUpdates", "false");
                return;
            }
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\Rags", "CheckForUpdates", "true");
        }
        private void method_44()
        {
            this.btnPause.Enabled = true;
            this.btnPause.Focus();
            this.scStatusBar.Enabled = false;
            this.pbMainPic.Enabled = false;
            this.pbRoomThumb.Enabled = false;
            this.picPlayer.Enabled = false;
            while (this.btnPause.Enabled && !this.bool_5)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }
        private void btnPause_Click(object sender, EventArgs e)
        {
            this.pbMainPic.Enabled = true;
            this.btnPause.Enabled = false;
            this.scStatusBar.Enabled = true;
            this.pbRoomThumb.Enabled = true;
            this.picPlayer.Enabled = true;
        }
        private void method_45(string imageName, bool layered)
        {
            if (imageName != string.Empty)
            {
                imageName = frmMain.game_0.PerformTextReplacements(imageName, null, string.Empty);
                object objectValue = frmMain.game_0.GetPictureByName(imageName);
                if (objectValue != null)
                {
                    object objectValue2 = objectValue as Image;
                    if (objectValue2 == null)
                    {
                        this.axPlayerPortrait.Visible = true;
                        this.picPlayer.Visible = false;
                        this.axPlayerPortrait.URL = objectValue as string;
                    }
                    else
                    {
                        this.axPlayerPortrait.Visible = false;
                        this.picPlayer.Visible = true;
                        if (layered)
                        {
                            this.picPlayer.Image = (Image)objectValue2;
                        }
                        else
                        {
                            this.picPlayer.Tag = frmMain.game_0.GetGamePictureByName(imageName);
                            this.picPlayer.BackgroundImage = (Image)objectValue2;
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
        private void menuItem_10_Click(object sender, EventArgs e)
        {
            if (this.saveFileDialog_1.ShowDialog() == DialogResult.OK)
            {
                this.rtMain.SaveFile(this.saveFileDialog_1.FileName);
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
                    this.string_2 = text;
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
                if (commandLineArgs.Length > 2 && commandLineArgs[2] == "DEBUG" && this.debugDataFrm_0 != null)
                {
                    if (this.string_6 != string.Empty)
                    {
                        this.debugDataFrm_0.Height = Convert.ToInt32(this.string_6);
                    }
                    if (this.string_4 != string.Empty)
                    {
                        this.debugDataFrm_0.Left = Convert.ToInt32(this.string_4);
                    }
                    if (this.string_3 != string.Empty)
                    {
                        this.debugDataFrm_0.Top = Convert.ToInt32(this.string_3);
                    }
                    if (this.string_5 != string.Empty)
                    {
                        this.debugDataFrm_0.Width = Convert.ToInt32(this.string_5);
                    }
                }
            }
        }
        private void pbRoomThumb_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.cmDynamic.Items.Clear();
                if (frmMain.game_0 != null)
                {
                    this.method_37(frmMain.game_0.ThePlayer.CurrentRoom.Actions, "None", null);
                    this.enum1_0 = Enum1.const_0;
                    this.cmDynamic.Show(this.pbRoomThumb, e.X, e.Y);
                }
            }
        }
        private void lblCurrentRoom_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.cmDynamic.Items.Clear();
                if (frmMain.game_0 != null)
                {
                    this.method_37(frmMain.game_0.ThePlayer.CurrentRoom.Actions, "None", null);
                    this.enum1_0 = Enum1.const_0;
                    this.cmDynamic.Show(this.lblCurrentRoom, e.X, e.Y);
                }
            }
        }
        private void method_46(object sender, EventArgs e)
        {
            ToolStripMenuItem toolStripMenuItem = (ToolStripMenuItem)sender;
            Action action = toolStripMenuItem.Tag as Action;
            if (action != null)
            {
                this.IncrementTurnCount();
                TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.game_0, "Room: " + frmMain.game_0.ThePlayer.CurrentRoom.GetName() + " - " + toolStripMenuItem.Text + "\r\n", Color.Black, FontStyle.Bold);
                if (this.method_36(ref action, null))
                {
                    if (frmMain.bool_4)
                    {
                        frmMain.bool_4 = false;
                    }
                    else
                    {
                        this.RunTimers();
                        this.RefreshStatusBar();
                    }
                    this.UpdateActionIcons();
                    this.RefreshInventory();
                    this.RefreshRoomObjects();
                    this.method_30();
                }
            }
        }
        private void menuItem_11_Click(object sender, EventArgs e)
        {
            QuickHelp quickHelp = new QuickHelp();
            quickHelp.ShowDialog();
        }
        private void pbN_MouseHover(object sender, EventArgs e)
        {
        }
        private void pbIn_Click(object sender, EventArgs e)
        {
            if (frmMain.game_0 != null)
            {
                this.IncrementTurnCount();
                this.bool_6 = false;
                this.directions_0 = Exit.Directions.const_11;
                TextHandlers.AddTextToRTF(ref this.rtMain, ref frmMain.game_0, "In\r\n", Color.Black, FontStyle.Bold);
                if (frmMain.game_0.ThePlayer.CurrentRoom.bLeaveFirstTime)
                {
                    this.RunRoomEventActions("<<On Player Leave>>");
                    if (this.bool_6)
                    {
                        this.directions_0 = Exit.Directions.const_0;
                        return;
                    }
                }
                else
                {
                    frmMain.game_0.ThePlayer.CurrentRoom.bLeaveFirstTime = true;
                    this.RunRoomEventActions("<<On Player Leave First Time>>");
                    this.RunRoomEventActions("<<On Player Leave>>");
                    if (this.bool_6)
                    {
                        this.directions_0 = Exit.Directions.const_0;
                        return;
                    }
                }
                frmMain.game_0.MovePlayer(Exit.Directions.const_11);
                this.RefreshRoom(true, true);
                this.directions_0 = Exit.Directions.const_0;
            }
        }
    }
}
