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
        [STAThread]
        private static void Main()
        {
            Application.Run(new frmMain());
        }

        private void StopThreads()
        {
            this.bool_5 = true;
            bool allStopped = false;
            while (!allStopped)
            {
                allStopped = true;
                foreach (RagsThread ragsThread in this.list_0)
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
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
            }
            this.list_0.Clear();
        }

        private void frmMain_Click(object sender, EventArgs e)
        {
            bool flag = true;
            if (game_0 != null)
            {
                SaveData saveData = new SaveData();
                saveData.versionnumber = Game.ObjectVersionNumber;
                saveData.originalfilename = this.string_2;
                saveData.CharacterList = game_0.CharacterList;
                saveData.ObjectList = game_0.ObjectList;
                saveData.RoomList = game_0.RoomList;
                saveData.ThePlayer = game_0.ThePlayer;
                saveData.VariableList = game_0.VariableList;
                saveData.TimerList = game_0.TimerList;
                saveData.StatusBarList = game_0.StatusBarItems;
                MemoryStream stream = new MemoryStream();
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, saveData);
                stream.Seek(0L, SeekOrigin.Begin);
                StreamReader reader = new StreamReader(stream);
                string currentState = reader.ReadToEnd();
                if (string.Compare(this.string_7, currentState) == 0)
                {
                    flag = false;
                }
                reader.Close();
                reader.Dispose();
                stream.Close();
                stream.Dispose();
            }
            else
            {
                flag = false;
            }
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            if ((commandLineArgs.Length >= 3) && (commandLineArgs[2] == "DEBUG"))
            {
                flag = false;
            }
            if (flag)
            {
                DialogResult result = MessageBox.Show("Would you like to save your current game?", "Save", MessageBoxButtons.YesNoCancel);
                if (result == DialogResult.Yes)
                {
                    this.menuItem_3_Click(null, null);
                    this.bool_5 = true;
                    this.SavePlayerConfiguration();
                    this.bool_5 = true;
                    this.StopThreads();
                }
                else if (result != DialogResult.Cancel)
                {
                    this.SavePlayerConfiguration();
                    this.bool_5 = true;
                    this.StopThreads();
                }
                else
                {
                    return;
                }
            }
            if (this.openFileDialog_0.ShowDialog() == DialogResult.OK)
            {
                this.bool_5 = true;
                this.StopThreads();
                this.btnPause_Click(null, null);
                this.panel4.Enabled = true;
                this.string_2 = this.openFileDialog_0.FileName;
                this.LoadGame(this.openFileDialog_0.FileName);
            }
        }

        private void SetupStatusBarAndTimers()
        {
            if (game_0 != null)
            {
                this.statusStrip1.Items.Clear();
                IEnumerator enumerator = game_0.StatusBarItems.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        StatusBarItem current = (StatusBarItem)enumerator.Current;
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
                for (int i = 0; i < game_0.TimerList.Count; i++)
                {
                    Timer timer = game_0.TimerList[i] as Timer;
                    if (timer.LiveTimer)
                    {
                        this.thread_0 = new Thread(new ParameterizedThreadStart(this.RunTestThread));
                        bool flag = true;
                        foreach (RagsThread thread in this.list_0)
                        {
                            if (thread.CurTimer.Name == timer.Name)
                            {
                                flag = false;
                                thread.CurTimer = timer;
                                break;
                            }
                        }
                        if (flag)
                        {
                            RagsThread thread2 = new RagsThread(ref this.thread_0, ref timer);
                            this.list_0.Add(thread2);
                            this.thread_0.Start(thread2);
                        }
                    }
                }
            }
        }

        private void RefreshStatusBar()
        {
            if (game_0 != null)
            {
                this.statusStrip1.Items.Clear();
                IEnumerator enumerator = game_0.StatusBarItems.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        StatusBarItem current = (StatusBarItem)enumerator.Current;
                        if (!current.bVisisble)
                        {
                            continue;
                        }
                        var label = new ToolStripStatusLabel(game_0.PerformTextReplacements(current.Text, null, "")) { BorderSides = ToolStripStatusLabelBorderSides.Right };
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

        private void RestartGame()
        {
            if (this.memoryStream_1 != null)
            {
                BinaryFormatter formatter = new BinaryFormatter();
                this.memoryStream_1.Seek(0L, SeekOrigin.Begin);
                SaveData data = (SaveData)formatter.Deserialize(this.memoryStream_1);
                this.string_2 = data.originalfilename;
                game_0.CharacterList = data.CharacterList;
                game_0.ObjectList = data.ObjectList;
                game_0.RoomList = data.RoomList;
                game_0.ThePlayer = data.ThePlayer;
                game_0.VariableList = data.VariableList;
                game_0.TimerList = data.TimerList;
            }
            this.SetupStatusBarAndTimers();
            this.RefreshStatusBar();
            if (game_0.ThePlayer.bPromptForGender)
            {
                GetGenderFrm frm = new GetGenderFrm
                {
                    radioButton1 = { Checked = true }
                };
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    if (frm.radioButton1.Checked)
                    {
                        game_0.ThePlayer.PlayerGender = Player.Gender.Male;
                    }
                    if (frm.radioButton2.Checked)
                    {
                        game_0.ThePlayer.PlayerGender = Player.Gender.Female;
                    }
                    if (frm.radioButton3.Checked)
                    {
                        game_0.ThePlayer.PlayerGender = Player.Gender.Other;
                    }
                }
            }
            if (game_0.ThePlayer.bPromptForName)
            {
                AdditionalInputFrm frm2 = new AdditionalInputFrm(Action.ActionInputType.Text, ref this.lbInventory, ref this.lbRoomObjects, ref this.lbCharacters)
                {
                    lblTitle = { Text = "Enter your character's name:" },
                    StartPosition = FormStartPosition.CenterParent
                };
                if (frm2.ShowDialog() == DialogResult.Retry)
                {
                    frm2.ShowDialog();
                }
                while (frm2.txtInput.Text == string.Empty)
                {
                    MessageBox.Show("Sorry, you can not enter an empty player name.");
                    frm2.ShowDialog();
                }
                game_0.ThePlayer.Name = frm2.txtInput.Text;
            }
            TextHandlers.AddTextToRTF(ref this.rtMain, ref game_0, game_0.Title + "\r\n", Color.Black, FontStyle.Bold);
            TextHandlers.AddTextToRTF(ref this.rtMain, ref game_0, game_0.OpeningMessage + "\r\n", Color.Black, FontStyle.Regular);
            game_0.ThePlayer.CurrentRoom = game_0.GetRoomByID(game_0.ThePlayer.StartingRoom.UniqueID);
            this.RefreshInventory();
            this.RefreshRoomObjects();
            this.method_45(game_0.ThePlayer.PlayerPortrait, false);
            this.method_45(game_0.ThePlayer.PlayerLayeredImage, true);
            this.RefreshRoom(true, true);
            this.RunRoomEventActions("<<On Game Start>>");
            if (game_0.bgMusic != "")
            {
                object pictureByName = game_0.GetPictureByName(game_0.bgMusic);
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

        private void LoadGame(string fileName)
        {
            if (game_0 != null)
            {
                game_0.CharacterList.Clear();
                game_0.TimerList.Clear();
                game_0.ObjectList.Clear();
                game_0.PictureList.Clear();
                game_0.RoomList.Clear();
                game_0.StatusBarItems.Clear();
                game_0.VariableList.Clear();
                game_0 = null;
            }
            bool loadFailed = false;
            try
            {
                Game.DBName = fileName;
                Game.GetDBConnection();
                game_0 = new Game(fileName);
                while (!Game.bDoneWithWaitDlg)
                {
                    Application.DoEvents();
                }
                BinaryFormatter formatter3 = new BinaryFormatter();
                this.saveData_1 = new SaveData();
                this.saveData_1.versionnumber = Game.ObjectVersionNumber;
                this.saveData_1.originalfilename = this.string_2;
                this.saveData_1.CharacterList = game_0.CharacterList;
                this.saveData_1.ObjectList = game_0.ObjectList;
                this.saveData_1.RoomList = game_0.RoomList;
                this.saveData_1.ThePlayer = game_0.ThePlayer;
                this.saveData_1.VariableList = game_0.VariableList;
                this.saveData_1.TimerList = game_0.TimerList;
                this.memoryStream_1.SetLength(0L);
                formatter3.Serialize(this.memoryStream_1, this.saveData_1);
            }
            catch
            {
                loadFailed = true;
            }
            if (loadFailed)
            {
                MemoryStream serializationStream = new MemoryStream();
                CryptoStream stream2 = null;
                EncDec.Decrypt(fileName, ref serializationStream, ref stream2, this.string_0);
                serializationStream.Seek(0L, SeekOrigin.Begin);
                try
                {
                    game_0 = null;
                    BinaryFormatter formatter2 = new BinaryFormatter();
                    formatter2.Binder = new GameDataBinder();
                    serializationStream.Seek(0L, SeekOrigin.Begin);
                    game_0 = (Game)formatter2.Deserialize(serializationStream);
                    this.saveData_1 = new SaveData();
                    this.saveData_1.versionnumber = Game.ObjectVersionNumber;
                    this.saveData_1.originalfilename = this.string_2;
                    this.saveData_1.CharacterList = game_0.CharacterList;
                    this.saveData_1.ObjectList = game_0.ObjectList;
                    this.saveData_1.RoomList = game_0.RoomList;
                    this.saveData_1.ThePlayer = game_0.ThePlayer;
                    this.saveData_1.VariableList = game_0.VariableList;
                    this.saveData_1.TimerList = game_0.TimerList;
                    this.memoryStream_1.SetLength(0L);
                    formatter2.Serialize(this.memoryStream_1, this.saveData_1);
                }
                catch
                {
                    MessageBox.Show("Sorry, this RAGS game file is unreadable.");
                    return;
                }
                serializationStream.Close();
                serializationStream.Dispose();
                if (stream2 != null)
                {
                    stream2.Close();
                    stream2.Dispose();
                }
            }
            this.Text = "Rapid Game Development System " + Path.GetFileName(fileName) + " " + Game.CurrentObjectVersionNumber;
            if (Environment.GetCommandLineArgs().Length > 2)
            {
                if (Environment.GetCommandLineArgs()[2] == "DEBUG")
                {
                    this.debugDataFrm_0 = new DebugDataFrm(ref game_0);
                    this.debugDataFrm_0.Show(this);
                }
            }
            if (this.menuItem_14.Checked)
            {
                Font font = null;
                try
                {
                    string str = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\Rags", "GameFont", "None");
                    if (str == null)
                    {
                        str = "None";
                    }
                    if (str == "None")
                    {
                        font = new Font("Times New Roman", 12f);
                    }
                    else
                    {
                        string[] strArray = str.Split(new string[] { "," }, StringSplitOptions.None);
                        font = new Font(strArray[0].Substring(12), (float)Convert.ToDouble(strArray[1].Substring(6)));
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
                this.rtMain.Font = game_0.GameFont;
            }
            GameObject.TheGame = game_0;
            Character.TheGame = game_0;
            if (game_0.SortOrderCharacters == Game.SortOrder.Desc)
            {
                IComparer comparer = new myCharacterSortClass();
                game_0.CharacterList.Sort(comparer);
            }
            if (game_0.SortOrderInventory == Game.SortOrder.Desc)
            {
                IComparer comparer2 = new myObjectSortClass();
                game_0.ObjectList.Sort(comparer2);
            }
            if (game_0.SortOrderRoomObjects == Game.SortOrder.Desc)
            {
                IComparer comparer3 = new myObjectSortClass();
                game_0.ObjectList.Sort(comparer3);
            }
            this.method_40();
            game_0.CorrectCommandAndConditions();
            this.SetupStatusBarAndTimers();
            this.RefreshStatusBar();
            if (game_0.bHideMainPicDisplay)
            {
                this.splitContainer2.Panel2.Hide();
                this.splitContainer2.Panel2Collapsed = true;
            }
            else
            {
                this.splitContainer2.Panel2.Show();
                this.splitContainer2.Panel2Collapsed = false;
            }
            if (game_0.bHidePortrait)
            {
                this.splitContainer3.Panel1.Hide();
                this.splitContainer3.Panel1Collapsed = true;
            }
            else
            {
                this.splitContainer3.Panel1.Show();
                this.splitContainer3.Panel1Collapsed = false;
            }
            if (game_0.ThePlayer.bPromptForGender)
            {
                GetGenderFrm frm = new GetGenderFrm
                {
                    radioButton1 = { Checked = true }
                };
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    if (frm.radioButton1.Checked)
                    {
                        game_0.ThePlayer.PlayerGender = Player.Gender.Male;
                    }
                    if (frm.radioButton2.Checked)
                    {
                        game_0.ThePlayer.PlayerGender = Player.Gender.Female;
                    }
                    if (frm.radioButton3.Checked)
                    {
                        game_0.ThePlayer.PlayerGender = Player.Gender.Other;
                    }
                }
            }
            if (game_0.ThePlayer.bPromptForName)
            {
                AdditionalInputFrm frm2 = new AdditionalInputFrm(Action.ActionInputType.Text, ref this.lbInventory, ref this.lbRoomObjects, ref this.lbCharacters)
                {
                    lblTitle = { Text = "Enter your character's name:" },
                    StartPosition = FormStartPosition.CenterParent
                };
                if (frm2.ShowDialog() == DialogResult.Retry)
                {
                    frm2.ShowDialog();
                }
                while (frm2.txtInput.Text == string.Empty)
                {
                    MessageBox.Show("Sorry, you can not enter an empty player name.");
                    frm2.ShowDialog();
                }
                game_0.ThePlayer.Name = frm2.txtInput.Text;
            }
            TextHandlers.AddTextToRTF(ref this.rtMain, ref game_0, game_0.Title + "\r\n", Color.Black, FontStyle.Bold);
            TextHandlers.AddTextToRTF(ref this.rtMain, ref game_0, game_0.OpeningMessage + "\r\n", Color.Black, FontStyle.Regular);
            game_0.ThePlayer.CurrentRoom = game_0.GetRoomByID(game_0.ThePlayer.StartingRoom.UniqueID);
            this.RefreshInventory();
            this.RefreshRoomObjects();
            this.method_45(game_0.ThePlayer.PlayerPortrait, false);
            this.method_45(game_0.ThePlayer.PlayerLayeredImage, true);
            this.bool_5 = false;
            this.RefreshRoom(true, true);
            this.RefreshInventory();
            this.RefreshRoomObjects();
            this.method_30();
            this.RunRoomEventActions("<<On Game Start>>");
            if (game_0.bgMusic != "")
            {
                object obj2 = game_0.GetPictureByName(game_0.bgMusic);
                if (obj2 != null)
                {
                    string musicUrl = obj2 as string;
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

        private void IncrementTurnCount()
        {
            try
            {
                game_0.TurnCount++;
            }
            catch
            {
            }
        }

        private void UpdateActionIcons()
        {
            bool flag = false;
            if (game_0 != null)
            {
                IEnumerator enumerator = game_0.ThePlayer.Actions.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Action current = (Action)enumerator.Current;
                        if (!current.name.StartsWith("<<", StringComparison.Ordinal) && current.bActive)
                        {
                            flag = true;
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
                if (flag)
                {
                    this.pictureBox2.Visible = true;
                }
                else
                {
                    this.pictureBox2.Visible = false;
                }
                flag = false;
                enumerator = game_0.ThePlayer.CurrentRoom.Actions.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        Action action2 = (Action)enumerator.Current;
                        if (!action2.name.StartsWith("<<", StringComparison.Ordinal) && action2.bActive)
                        {
                            flag = true;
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
                if (flag)
                {
                    this.pictureBox1.Visible = true;
                }
                else
                {
                    this.pictureBox1.Visible = false;
                }
            }
        }

        private void RunTimers()
        {
            try
            {
                bool_2 = true;
                bool_3 = false;
                string_1 = string.Empty;
                if (game_0 == null)
                {
                    return;
                }
                for (int i = 0; i < game_0.TimerList.Count; i++)
                {
                    Timer timer = game_0.TimerList[i] as Timer;
                    if (timer != null)
                    {
                        string_1 = timer.Name;
                        if (!timer.LiveTimer)
                        {
                            bool flag2 = this.RunTimer(timer);
                            while (!flag2)
                            {
                                flag2 = this.RunTimer(timer);
                            }
                        }
                    }
                    if (game_0 == null)
                    {
                        return;
                    }
                }
                if (this.debugDataFrm_0 != null)
                {
                    this.debugDataFrm_0.RefreshVars();
                }
                this.UpdateActionIcons();
                this.RefreshInventory();
                this.RefreshRoomObjects();
                this.method_30();
            }
            finally
            {
                bool_2 = false;
            }
        }

        private bool RunTimer(Timer timer)
        {
            bool flag = true;
            bool_3 = false;
            if (timer.Active)
            {
                if (this.debugDataFrm_0 != null)
                {
                    this.debugDataFrm_0.AddExecutionData("TIMER: " + timer.Name, false);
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
                        return flag;
                    }
                }
                Action actionByName = timer.GetActionByName("<<On Each Turn>>");
                if (actionByName != null)
                {
                    this.method_36(ref actionByName, null);
                    if (bool_3)
                    {
                        return false;
                    }
                }
                actionByName = timer.GetActionByName("<<On Turn " + timer.TurnNumber.ToString() + ">>");
                if (actionByName != null)
                {
                    this.method_36(ref actionByName, null);
                    if (bool_3)
                    {
                        return false;
                    }
                }
                if (timer.TurnNumber == timer.Length)
                {
                    actionByName = timer.GetActionByName("<<On Last Turn>>");
                    if (actionByName != null)
                    {
                        this.method_36(ref actionByName, null);
                    }
                }
                this.RefreshStatusBar();
            }
            return flag;
        }

        private void RefreshInventory()
        {
            GameObject selectedItem = null;
            if (this.lbInventory.SelectedItem != null)
            {
                selectedItem = this.lbInventory.SelectedItem as GameObject;
            }
            this.lbInventory.Items.Clear();
            if (game_0 != null)
            {
                IEnumerator enumerator = game_0.ObjectList.GetEnumerator();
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

        private void RefreshRoomObjects()
        {
            GameObject selectedItem = null;
            if (this.lbRoomObjects.SelectedItem != null)
            {
                selectedItem = this.lbRoomObjects.SelectedItem as GameObject;
            }
            this.lbRoomObjects.Items.Clear();
            if (game_0 != null)
            {
                IEnumerator enumerator = game_0.ObjectList.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        GameObject current = (GameObject)enumerator.Current;
                        if (((game_0.ThePlayer.CurrentRoom != null) && (current.locationtype == GameObject.LocationType.InLocation)) && ((current.locationname == game_0.ThePlayer.CurrentRoom.UniqueID.ToString()) && current.bVisible))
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
                if (game_0.ThePlayer.CurrentRoom != null)
                {
                    enumerator = game_0.ThePlayer.CurrentRoom.Exits.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            Exit exit = (Exit)enumerator.Current;
                            if (exit.PortalObjectName != "<None>")
                            {
                                bool flag = false;
                                IEnumerator enumerator2 = this.lbRoomObjects.Items.GetEnumerator();
                                try
                                {
                                    while (enumerator2.MoveNext())
                                    {
                                        if (((GameObject)enumerator2.Current).name.IndexOf(exit.PortalObjectName) == 0)
                                        {
                                            flag = true;
                                            break;
                                        }
                                    }
                                }
                                finally
                                {
                                    if (enumerator2 is IDisposable)
                                    {
                                        ((IDisposable)enumerator2).Dispose();
                                    }
                                }
                                if (!flag)
                                {
                                    GameObject objectByName = game_0.GetObjectByName(exit.PortalObjectName);
                                    if (objectByName == null)
                                    {
                                        objectByName = game_0.GetObjectByNameOld(exit.PortalObjectName);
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

        private void AddContainedObjects(GameObject container, ref ListBox listBox, GameObject selectedObject)
        {
            for (int i = 0; i < game_0.ObjectList.Count; i++)
            {
                GameObject item = game_0.ObjectList[i] as GameObject;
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
