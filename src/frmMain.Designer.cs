namespace Rags
{
    partial class frmMain
    {
        // Controls that frmMain.cs does not declare.
        private System.Windows.Forms.MenuItem menuItemQuickSave;
        private System.Windows.Forms.MenuItem menuItemQuickLoad;
        private System.Windows.Forms.MenuItem menuItemRestart;
        private System.Windows.Forms.MenuItem menuItemShare;
        private System.Windows.Forms.MenuItem menuItemDebug;
        private System.Windows.Forms.Panel panel3;

        /// <summary>
        /// Builds the window. Top: the story text and the main picture. Bottom (panel4, enabled
        /// once a game is loaded): the Continue button over scStatusBar, whose upper part holds
        /// the portrait, the three lists, the room name and thumbnail and the direction buttons,
        /// and whose lower part holds the status bar.
        /// </summary>
        private void InitializeComponent()
        {
            this._components = new System.ComponentModel.Container();
            this._mmMain = new System.Windows.Forms.MainMenu(this._components);
            this.menuItemFile = new System.Windows.Forms.MenuItem();
            this.menuItemOpen = new System.Windows.Forms.MenuItem();
            this.menuItemLoadSaved = new System.Windows.Forms.MenuItem();
            this.menuItemSave = new System.Windows.Forms.MenuItem();
            this.menuItemQuickSave = new System.Windows.Forms.MenuItem();
            this.menuItemQuickLoad = new System.Windows.Forms.MenuItem();
            this.menuItemRestart = new System.Windows.Forms.MenuItem();
            this.menuItemTranscript = new System.Windows.Forms.MenuItem();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
            this.menuItemOptions = new System.Windows.Forms.MenuItem();
            this.menuItemFont = new System.Windows.Forms.MenuItem();
            this.menuItemOverrideFont = new System.Windows.Forms.MenuItem();
            this.menuItemCheckUpdates = new System.Windows.Forms.MenuItem();
            this.menuItemResetPositions = new System.Windows.Forms.MenuItem();
            this.menuItemGame = new System.Windows.Forms.MenuItem();
            this.menuItemGameInfo = new System.Windows.Forms.MenuItem();
            this.menuItemShare = new System.Windows.Forms.MenuItem();
            this.menuItemDebug = new System.Windows.Forms.MenuItem();
            this.menuItemDebugMain = new System.Windows.Forms.MenuItem();
            this.menuItemDebugWindows = new System.Windows.Forms.MenuItem();
            this.menuItemHelp = new System.Windows.Forms.MenuItem();
            this.menuItemQuickHelp = new System.Windows.Forms.MenuItem();
            this.menuItemAbout = new System.Windows.Forms.MenuItem();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.rtMain = new System.Windows.Forms.RichTextBox();
            this.pbMainPic = new System.Windows.Forms.PictureBox();
            this.axMainPicture = new AxWMPLib.AxWindowsMediaPlayer();
            this.panel4 = new System.Windows.Forms.Panel();
            this.btnPause = new System.Windows.Forms.Button();
            this.scStatusBar = new System.Windows.Forms.SplitContainer();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.playerActionsIcon = new System.Windows.Forms.PictureBox();
            this.picPlayer = new System.Windows.Forms.PictureBox();
            this.axPlayerPortrait = new AxWMPLib.AxWindowsMediaPlayer();
            this.splitContainer4 = new System.Windows.Forms.SplitContainer();
            this.lbInventory = new System.Windows.Forms.ListBox();
            this._label1 = new System.Windows.Forms.Label();
            this.splitContainer5 = new System.Windows.Forms.SplitContainer();
            this.lbRoomObjects = new System.Windows.Forms.ListBox();
            this._label2 = new System.Windows.Forms.Label();
            this.lbCharacters = new System.Windows.Forms.ListBox();
            this._label3 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.lblCurrentRoom = new System.Windows.Forms.Label();
            this.roomActionsIcon = new System.Windows.Forms.PictureBox();
            this.pbRoomThumb = new System.Windows.Forms.PictureBox();
            this.axRoomThumb = new AxWMPLib.AxWindowsMediaPlayer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pbNW = new System.Windows.Forms.PictureBox();
            this.pbN = new System.Windows.Forms.PictureBox();
            this.pbNE = new System.Windows.Forms.PictureBox();
            this.pbW = new System.Windows.Forms.PictureBox();
            this.pbE = new System.Windows.Forms.PictureBox();
            this.pbSW = new System.Windows.Forms.PictureBox();
            this.pbS = new System.Windows.Forms.PictureBox();
            this.pbSE = new System.Windows.Forms.PictureBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.pbU = new System.Windows.Forms.PictureBox();
            this.pbD = new System.Windows.Forms.PictureBox();
            this.pbIn = new System.Windows.Forms.PictureBox();
            this.pbOut = new System.Windows.Forms.PictureBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.axBackgroundMusic = new AxWMPLib.AxWindowsMediaPlayer();
            this.axSoundEffect = new AxWMPLib.AxWindowsMediaPlayer();
            this.cmDynamic = new System.Windows.Forms.ContextMenuStrip(this._components);
            this.exitToolTip = new System.Windows.Forms.ToolTip(this._components);
            this.updateTimer = new System.Windows.Forms.Timer(this._components);
            this.openGameDialog = new System.Windows.Forms.OpenFileDialog();
            this.openSavedGameDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveGameDialog = new System.Windows.Forms.SaveFileDialog();
            this.saveTranscriptDialog = new System.Windows.Forms.SaveFileDialog();
            this.fontDialog1 = new System.Windows.Forms.FontDialog();
            // No container lays out before every size below is set, so the splitters keep their distances.
            System.Windows.Forms.Control[] containers = {
                this.splitContainer1, this.splitContainer1.Panel1, this.splitContainer1.Panel2,
                this.splitContainer2, this.splitContainer2.Panel1, this.splitContainer2.Panel2,
                this.panel4, this.scStatusBar, this.scStatusBar.Panel1, this.scStatusBar.Panel2,
                this.splitContainer3, this.splitContainer3.Panel1, this.splitContainer3.Panel2,
                this.splitContainer4, this.splitContainer4.Panel1, this.splitContainer4.Panel2,
                this.splitContainer5, this.splitContainer5.Panel1, this.splitContainer5.Panel2,
                this.panel3, this.panel1, this.panel2 };
            foreach (System.Windows.Forms.Control container in containers)
            {
                container.SuspendLayout();
            }
            this.SuspendLayout();
            //
            // _mmMain
            //
            this._mmMain.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.menuItemFile, this.menuItemOptions, this.menuItemGame, this.menuItemDebug, this.menuItemHelp });
            this.menuItemFile.Text = "&File";
            this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.menuItemOpen, this.menuItemLoadSaved, this.menuItemSave, this.menuItemQuickSave, this.menuItemQuickLoad,
                this.menuItemRestart, new System.Windows.Forms.MenuItem("-"), this.menuItemTranscript,
                new System.Windows.Forms.MenuItem("-"), this.menuItemExit });
            this.menuItemOpen.Text = "&Open game...";
            this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
            this.menuItemLoadSaved.Text = "&Load saved game...";
            this.menuItemLoadSaved.Click += new System.EventHandler(this.menuItemLoadSaved_Click);
            this.menuItemSave.Text = "&Save game...";
            this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
            this.menuItemQuickSave.Text = "&Quick save";
            this.menuItemQuickSave.Click += (s, e) => this.QuickSave();
            this.menuItemQuickLoad.Text = "Quick lo&ad";
            this.menuItemQuickLoad.Click += (s, e) => this.QuickLoad();
            this.menuItemRestart.Text = "&Restart";
            this.menuItemRestart.Click += (s, e) => { if (loadedGame != null) this.RestartGame(); };
            this.menuItemTranscript.Text = "Save &transcript...";
            this.menuItemTranscript.Click += new System.EventHandler(this.menuItemTranscript_Click);
            this.menuItemExit.Text = "E&xit";
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
            this.menuItemOptions.Text = "&Options";
            this.menuItemOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.menuItemFont, this.menuItemOverrideFont, this.menuItemCheckUpdates, this.menuItemResetPositions });
            this.menuItemFont.Text = "&Font...";
            this.menuItemFont.Click += new System.EventHandler(this.menuItemFont_Click);
            this.menuItemOverrideFont.Text = "&Override game font";
            this.menuItemOverrideFont.Click += new System.EventHandler(this.menuItemOverrideFont_Click);
            this.menuItemCheckUpdates.Text = "&Check for updates";
            this.menuItemCheckUpdates.Click += new System.EventHandler(this.menuItemCheckUpdates_Click);
            this.menuItemResetPositions.Text = "&Reset window positions";
            this.menuItemResetPositions.Click += new System.EventHandler(this.menuItemResetPositions_Click);
            this.menuItemGame.Text = "&Game";
            this.menuItemGame.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.menuItemGameInfo, this.menuItemShare });
            this.menuItemGameInfo.Text = "Game &info...";
            this.menuItemGameInfo.Click += new System.EventHandler(this.menuItemGameInfo_Click);
            this.menuItemShare.Text = "&Share games...";
            this.menuItemShare.Click += new System.EventHandler(this.menuItemShare_Click);
            this.menuItemDebug.Text = "&Debug";
            this.menuItemDebug.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.menuItemDebugMain, this.menuItemDebugWindows });
            this.menuItemDebugMain.Text = "Debug main\tF8";
            this.menuItemDebugMain.Click += new System.EventHandler(this.menuItemDebugMain_Click);
            this.menuItemDebugWindows.Text = "Debug windows\tF9";
            this.menuItemDebugWindows.Click += new System.EventHandler(this.menuItemDebugWindows_Click);
            this.menuItemHelp.Text = "&Help";
            this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.menuItemQuickHelp, this.menuItemAbout });
            this.menuItemQuickHelp.Text = "&Quick help";
            this.menuItemQuickHelp.Click += new System.EventHandler(this.menuItemQuickHelp_Click);
            this.menuItemAbout.Text = "&About";
            this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
            //
            // splitContainer1: story and main picture above, game controls below
            //
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel2.Controls.Add(this.panel4);
            this.splitContainer1.Size = new System.Drawing.Size(1000, 700);
            this.splitContainer1.SplitterDistance = 430;
            //
            // splitContainer2: story text left, main picture right (Panel2 collapses when the game hides it)
            //
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Panel1.Controls.Add(this.rtMain);
            this.splitContainer2.Panel2.Controls.Add(this.pbMainPic);
            this.splitContainer2.Panel2.Controls.Add(this.axMainPicture);
            this.splitContainer2.Size = new System.Drawing.Size(1000, 430);
            this.splitContainer2.SplitterDistance = 560;
            //
            // rtMain
            //
            this.rtMain.BackColor = System.Drawing.SystemColors.Window;
            this.rtMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtMain.Name = "rtMain";
            this.rtMain.ReadOnly = true;
            this.rtMain.TextChanged += new System.EventHandler(this.rtMain_TextChanged);
            //
            // pbMainPic
            //
            this.pbMainPic.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbMainPic.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbMainPic.Name = "pbMainPic";
            this.pbMainPic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbMainPic.Paint += new System.Windows.Forms.PaintEventHandler(this.pbMainPic_Paint);
            this.pbMainPic.Click += new System.EventHandler(this.pbMainPic_Click);
            this.pbMainPic.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pbMainPic_MouseMove);
            //
            // axMainPicture
            //
            this.axMainPicture.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axMainPicture.Name = "axMainPicture";
            this.axMainPicture.Visible = false;
            //
            // panel4: the game controls, enabled once a game is loaded
            //
            this.panel4.Controls.Add(this.scStatusBar);
            this.panel4.Controls.Add(this.btnPause);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel4.Enabled = false;
            this.panel4.Name = "panel4";
            //
            // btnPause: outside scStatusBar, which is disabled while a pause waits for it
            //
            this.btnPause.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnPause.Enabled = false;
            this.btnPause.Name = "btnPause";
            this.btnPause.Size = new System.Drawing.Size(1000, 26);
            this.btnPause.Text = "Continue";
            this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
            //
            // scStatusBar: controls above, the status bar below
            //
            this.scStatusBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scStatusBar.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.scStatusBar.Name = "scStatusBar";
            this.scStatusBar.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.scStatusBar.Panel1.Controls.Add(this.splitContainer3);
            this.scStatusBar.Panel2.Controls.Add(this.statusStrip1);
            this.scStatusBar.Size = new System.Drawing.Size(1000, 240);
            this.scStatusBar.SplitterDistance = 210;
            //
            // statusStrip1
            //
            this.statusStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.SizingGrip = false;
            //
            // splitContainer3: portrait left (Panel1 collapses when the game hides it), the rest right
            //
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Panel1.Controls.Add(this.playerActionsIcon);
            this.splitContainer3.Panel1.Controls.Add(this.picPlayer);
            this.splitContainer3.Panel1.Controls.Add(this.axPlayerPortrait);
            this.splitContainer3.Panel2.Controls.Add(this.splitContainer4);
            this.splitContainer3.Panel2.Controls.Add(this.panel3);
            this.splitContainer3.Size = new System.Drawing.Size(1000, 210);
            this.splitContainer3.SplitterDistance = 160;
            //
            // playerActionsIcon: shown when the player has actions
            //
            this.playerActionsIcon.BackColor = System.Drawing.Color.Transparent;
            this.playerActionsIcon.Image = global::Rags.Properties.Resources.transparent_gif_circleex2;
            this.playerActionsIcon.Location = new System.Drawing.Point(2, 2);
            this.playerActionsIcon.Name = "playerActionsIcon";
            this.playerActionsIcon.Size = new System.Drawing.Size(16, 16);
            this.playerActionsIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.playerActionsIcon.Visible = false;
            //
            // picPlayer
            //
            this.picPlayer.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.picPlayer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picPlayer.Name = "picPlayer";
            this.picPlayer.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picPlayer.Paint += new System.Windows.Forms.PaintEventHandler(this.picPlayer_Paint);
            this.picPlayer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picPlayer_MouseDown);
            this.picPlayer.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.picPlayer_MouseDoubleClick);
            //
            // axPlayerPortrait
            //
            this.axPlayerPortrait.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axPlayerPortrait.Name = "axPlayerPortrait";
            this.axPlayerPortrait.Visible = false;
            this.axPlayerPortrait.MouseDownEvent += new AxWMPLib._WMPOCXEvents_MouseDownEventHandler(this.axPlayerPortrait_MouseDownEvent);
            //
            // splitContainer4: inventory left, room objects and characters right
            //
            this.splitContainer4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer4.Name = "splitContainer4";
            this.splitContainer4.Panel1.Controls.Add(this.lbInventory);
            this.splitContainer4.Panel1.Controls.Add(this._label1);
            this.splitContainer4.Panel2.Controls.Add(this.splitContainer5);
            this.splitContainer4.Size = new System.Drawing.Size(446, 210);
            this.splitContainer4.SplitterDistance = 146;
            //
            // splitContainer5
            //
            this.splitContainer5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer5.Name = "splitContainer5";
            this.splitContainer5.Panel1.Controls.Add(this.lbRoomObjects);
            this.splitContainer5.Panel1.Controls.Add(this._label2);
            this.splitContainer5.Panel2.Controls.Add(this.lbCharacters);
            this.splitContainer5.Panel2.Controls.Add(this._label3);
            this.splitContainer5.Size = new System.Drawing.Size(296, 210);
            this.splitContainer5.SplitterDistance = 146;
            //
            // _label1, lbInventory
            //
            this._label1.Dock = System.Windows.Forms.DockStyle.Top;
            this._label1.Name = "_label1";
            this._label1.Size = new System.Drawing.Size(146, 18);
            this._label1.Text = "Inventory";
            this.lbInventory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbInventory.IntegralHeight = false;
            this.lbInventory.Name = "lbInventory";
            this.lbInventory.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbInventory_MouseDown);
            this.lbInventory.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lbInventory_MouseDoubleClick);
            //
            // _label2, lbRoomObjects
            //
            this._label2.Dock = System.Windows.Forms.DockStyle.Top;
            this._label2.Name = "_label2";
            this._label2.Size = new System.Drawing.Size(146, 18);
            this._label2.Text = "Room Objects";
            this.lbRoomObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbRoomObjects.IntegralHeight = false;
            this.lbRoomObjects.Name = "lbRoomObjects";
            this.lbRoomObjects.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbRoomObjects_MouseDown);
            this.lbRoomObjects.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lbRoomObjects_MouseDoubleClick);
            //
            // _label3, lbCharacters
            //
            this._label3.Dock = System.Windows.Forms.DockStyle.Top;
            this._label3.Name = "_label3";
            this._label3.Size = new System.Drawing.Size(146, 18);
            this._label3.Text = "Characters";
            this.lbCharacters.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbCharacters.IntegralHeight = false;
            this.lbCharacters.Name = "lbCharacters";
            this.lbCharacters.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lbCharacters_MouseDown);
            this.lbCharacters.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lbCharacters_MouseDoubleClick);
            //
            // panel3: room name and thumbnail, compass, up/down, in/out
            //
            this.panel3.Controls.Add(this.lblCurrentRoom);
            this.panel3.Controls.Add(this.roomActionsIcon);
            this.panel3.Controls.Add(this.pbRoomThumb);
            this.panel3.Controls.Add(this.axRoomThumb);
            this.panel3.Controls.Add(this.panel1);
            this.panel3.Controls.Add(this.panel2);
            this.panel3.Controls.Add(this.pbIn);
            this.panel3.Controls.Add(this.pbOut);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(390, 210);
            //
            // lblCurrentRoom
            //
            this.lblCurrentRoom.AutoEllipsis = true;
            this.lblCurrentRoom.Location = new System.Drawing.Point(4, 4);
            this.lblCurrentRoom.Name = "lblCurrentRoom";
            this.lblCurrentRoom.Size = new System.Drawing.Size(382, 18);
            this.lblCurrentRoom.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lblCurrentRoom_MouseDown);
            //
            // roomActionsIcon: shown when the room has actions
            //
            this.roomActionsIcon.BackColor = System.Drawing.Color.Transparent;
            this.roomActionsIcon.Image = global::Rags.Properties.Resources.transparent_gif_circleex2;
            this.roomActionsIcon.Location = new System.Drawing.Point(136, 26);
            this.roomActionsIcon.Name = "roomActionsIcon";
            this.roomActionsIcon.Size = new System.Drawing.Size(16, 16);
            this.roomActionsIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.roomActionsIcon.Visible = false;
            //
            // pbRoomThumb, axRoomThumb
            //
            this.pbRoomThumb.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbRoomThumb.Location = new System.Drawing.Point(4, 24);
            this.pbRoomThumb.Name = "pbRoomThumb";
            this.pbRoomThumb.Size = new System.Drawing.Size(150, 150);
            this.pbRoomThumb.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pbRoomThumb.Paint += new System.Windows.Forms.PaintEventHandler(this.picPlayer_Paint);
            this.pbRoomThumb.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbRoomThumb_MouseDown);
            this.pbRoomThumb.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.pbRoomThumb_MouseDoubleClick);
            this.axRoomThumb.Location = new System.Drawing.Point(4, 24);
            this.axRoomThumb.Name = "axRoomThumb";
            this.axRoomThumb.Size = new System.Drawing.Size(150, 150);
            this.axRoomThumb.Visible = false;
            this.axRoomThumb.MouseDownEvent += new AxWMPLib._WMPOCXEvents_MouseDownEventHandler(this.axRoomThumb_MouseDownEvent);
            //
            // panel1: the compass, buttons in a 3x3 grid around the centre
            //
            this.panel1.BackgroundImage = global::Rags.Properties.Resources._300px_Compass_Rose_English_North;
            this.panel1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel1.Controls.Add(this.pbNW);
            this.panel1.Controls.Add(this.pbN);
            this.panel1.Controls.Add(this.pbNE);
            this.panel1.Controls.Add(this.pbW);
            this.panel1.Controls.Add(this.pbE);
            this.panel1.Controls.Add(this.pbSW);
            this.panel1.Controls.Add(this.pbS);
            this.panel1.Controls.Add(this.pbSE);
            this.panel1.Location = new System.Drawing.Point(160, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(132, 132);
            this.SetDirectionButton(this.pbNW, "pbNW", global::Rags.Properties.Resources.nw_yes, 4, 4, this.pbNW_Click);
            this.SetDirectionButton(this.pbN, "pbN", global::Rags.Properties.Resources.n_yes, 46, 4, this.pbN_Click);
            this.SetDirectionButton(this.pbNE, "pbNE", global::Rags.Properties.Resources.ne_yes, 88, 4, this.pbNE_Click);
            this.SetDirectionButton(this.pbW, "pbW", global::Rags.Properties.Resources.w_yes, 4, 46, this.pbW_Click);
            this.SetDirectionButton(this.pbE, "pbE", global::Rags.Properties.Resources.e_yes, 88, 46, this.pbE_Click);
            this.SetDirectionButton(this.pbSW, "pbSW", global::Rags.Properties.Resources.sw_yes, 4, 88, this.pbSW_Click);
            this.SetDirectionButton(this.pbS, "pbS", global::Rags.Properties.Resources.s_yes, 46, 88, this.pbS_Click);
            this.SetDirectionButton(this.pbSE, "pbSE", global::Rags.Properties.Resources.se_yes, 88, 88, this.pbSE_Click);
            this.pbN.MouseHover += new System.EventHandler(this.pbN_MouseHover);
            //
            // panel2: up and down
            //
            this.panel2.BackgroundImage = global::Rags.Properties.Resources._300px_Compass_Rose_UD;
            this.panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.panel2.Controls.Add(this.pbU);
            this.panel2.Controls.Add(this.pbD);
            this.panel2.Location = new System.Drawing.Point(296, 24);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(44, 132);
            this.SetDirectionButton(this.pbU, "pbU", null, 2, 4, this.pbU_Click);
            this.SetDirectionButton(this.pbD, "pbD", null, 2, 88, this.pbD_Click);
            this.pbU.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbD.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            //
            // pbIn, pbOut
            //
            this.SetDirectionButton(this.pbIn, "pbIn", global::Rags.Properties.Resources.in_yes, 344, 24, this.pbIn_Click);
            this.SetDirectionButton(this.pbOut, "pbOut", global::Rags.Properties.Resources.out_yes, 344, 68, this.pbOut_Click);
            //
            // axBackgroundMusic, axSoundEffect: sound only
            //
            this.axBackgroundMusic.Name = "axBackgroundMusic";
            this.axBackgroundMusic.Visible = false;
            this.axBackgroundMusic.PlayStateChange += new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler(this.axBackgroundMusic_PlayStateChange);
            this.axSoundEffect.Name = "axSoundEffect";
            this.axSoundEffect.Visible = false;
            //
            // cmDynamic, updateTimer, dialogs
            //
            this.cmDynamic.Name = "cmDynamic";
            this.updateTimer.Enabled = true;
            this.updateTimer.Interval = 1000;
            this.updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
            this.openGameDialog.Filter = "RAGS Games|*.rag|All Files|*.*";
            this.openSavedGameDialog.Filter = "Saved Games|*.rsv|All Files|*.*";
            this.openSavedGameDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.openSavedGameDialog_FileOk);
            this.saveGameDialog.DefaultExt = "rsv";
            this.saveGameDialog.Filter = "Saved Games|*.rsv|All Files|*.*";
            this.saveTranscriptDialog.Filter = "Rich Text File|*.rtf|All Files|*.*";
            //
            // frmMain
            //
            this.ClientSize = new System.Drawing.Size(1000, 700);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.axBackgroundMusic);
            this.Controls.Add(this.axSoundEffect);
            this.KeyPreview = true;
            this.Menu = this._mmMain;
            this.Name = "frmMain";
            this.Text = "Rags";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.Shown += new System.EventHandler(this.frmMain_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmMain_KeyDown);
            for (int i = containers.Length - 1; i >= 0; i--)
            {
                containers[i].ResumeLayout(false);
            }
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>One direction button: a transparent picture that moves the player when clicked.</summary>
        private void SetDirectionButton(System.Windows.Forms.PictureBox pb, string name, System.Drawing.Image image, int x, int y, System.EventHandler click)
        {
            pb.BackColor = System.Drawing.Color.Transparent;
            pb.Cursor = System.Windows.Forms.Cursors.Hand;
            pb.Image = image;
            pb.Location = new System.Drawing.Point(x, y);
            pb.Name = name;
            pb.Size = new System.Drawing.Size(40, 40);
            pb.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pb.Visible = false;
            pb.Click += click;
        }
    }
}
